using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SysaNex.CoreAI;
using Unity.Collections;
using UnityEngine;

namespace STR
{
    public static class Extensions
    {
        /// <summary>
        /// True if the array holds the value.
        /// </summary>
        public static bool Find<T>(this T[] array, in T value)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < array.Length; i++)
            {
                if (comparer.Equals(array[i], value))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Instance IDs of every collider on the component's object and its children, to compare
        /// with a hit's collider instance ID.
        /// </summary>
        public static int[] GetAllColliders(this Component component, bool includeInactive = true)
        {
            Collider[] colliders = component.GetComponentsInChildren<Collider>(includeInactive);
            int[] ids = new int[colliders.Length];
            for (int i = 0; i < colliders.Length; i++)
                ids[i] = colliders[i].GetInstanceID();
            return ids;
        }

        /// <summary>
        /// The direct children, in order.
        /// </summary>
        public static IEnumerable<Transform> GetChildren(this Transform transform)
        {
            for (int i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i);
        }

        /// <summary>
        /// The elements joined by ", " for log text.
        /// </summary>
        public static string ToElementString<T>(this IEnumerable<T> elements)
        {
            return string.Join(", ", elements);
        }

        /// <summary>
        /// A random int from x to y, both included (the inspector edits both ends as a min/max
        /// slider).
        /// </summary>
        public static int Random(this Vector2Int range)
        {
            return UnityEngine.Random.Range(range.x, range.y + 1);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ref T At<T>(this NativeList<T> list, int index) where T : unmanaged
        {
            return ref list.ElementAt(index);
        }

        /// <summary>
        /// HasFlag without boxing: true if every bit of test is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasSafeFlags(this TeleportFlags flags, TeleportFlags test)
        {
            return (flags & test) == test;
        }
    }
}
