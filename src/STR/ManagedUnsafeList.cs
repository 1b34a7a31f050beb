/*
 * Keeps elements in a plain array with a separate count and hands them out by reference, so
 * callers can change struct elements in place. Add and Insert double the array when it is full.
 * RemoveAt shifts the later elements down, while RemoveAtBySwapping does not, and both clear the
 * slot they free. The enumerator yields only the first Count elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace STR
{
    /// <summary>
    /// Growable array list that hands out its elements by ref. The indexer does not check against
    /// the count (only the array's own bounds apply), hence "unsafe".
    /// </summary>
    public class ManagedUnsafeList<T> : IEnumerable<T>
    {
        internal T[] _array;
        internal int _count;

        public ManagedUnsafeList(int capacity)
        {
            // Capacity is at least 1, because doubling an empty array would give 0 × 2 = 0 and Add
            // would fail.
            _array = new T[Math.Max(capacity, 1)];
            _count = 0;
        }

        public int Count => _count;
        public int Length => _count;
        public int Capacity => _array.Length;

        /// <summary>
        /// A returned ref points into the current array and goes stale once Add or Insert resizes
        /// it.
        /// </summary>
        public ref T this[int index] => ref _array[index];

        public void Add(T item)
        {
            if (_count == _array.Length)
                Array.Resize(ref _array, _array.Length * 2);
            _array[_count++] = item;
        }

        public void Insert(int index, in T item)
        {
            if ((uint)index > (uint)_count)
                throw new ArgumentOutOfRangeException(nameof(index));
            if (_count == _array.Length)
                Array.Resize(ref _array, _array.Length * 2);
            // Moves _count - index elements up by one; with index equal to _count nothing moves
            // and the item is appended.
            Array.Copy(_array, index, _array, index + 1, _count - index);
            _array[index] = item;
            _count++;
        }

        public void RemoveAt(int index)
        {
            if ((uint)index >= (uint)_count)
                throw new ArgumentOutOfRangeException(nameof(index));
            _count--;
            Array.Copy(_array, index + 1, _array, index, _count - index);
            // Clearing the freed slot drops the list's reference to the old last element.
            _array[_count] = default;
        }

        /// <summary>
        /// Moves the last element into the hole: O(1), but the order changes.
        /// </summary>
        public void RemoveAtBySwapping(int index)
        {
            if ((uint)index >= (uint)_count)
                throw new ArgumentOutOfRangeException(nameof(index));
            _count--;
            _array[index] = _array[_count];
            _array[_count] = default;
        }

        public void Clear()
        {
            Array.Clear(_array, 0, _count);
            _count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _count; i++)
                yield return _array[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
