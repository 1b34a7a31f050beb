// Stand-in for UnityEngine.Animations.Rigging (Animation Rigging package): plain; rigs and constraints keep their
// weights and data, Build() does nothing (no pose is evaluated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Animations.Rigging
{
    [Serializable]
    public struct WeightedTransform
    {
        public Transform transform;
        public float weight;

        public WeightedTransform(Transform transform, float weight)
        {
            this.transform = transform;
            this.weight = weight;
        }

        public static WeightedTransform Default(float weight) { return new WeightedTransform(null, weight); }
    }

    // Unity's holds up to 8 entries inline; this one keeps them in an array of that capacity.
    [Serializable]
    public struct WeightedTransformArray : IList<WeightedTransform>, IList
    {
        public static readonly int k_MaxLength = 8;

        /// <summary>
        /// Unity's inline entries are copied with the struct, but this array is shared by every
        /// copy of the struct while each copy keeps its own m_Length, so an element written through
        /// one copy shows in the others.
        /// </summary>
        WeightedTransform[] m_Items;
        int m_Length;

        public WeightedTransformArray(int size)
        {
            m_Items = new WeightedTransform[k_MaxLength];
            m_Length = Math.Clamp(size, 0, k_MaxLength);
        }

        WeightedTransform[] Items { get { return m_Items ??= new WeightedTransform[k_MaxLength]; } }

        public int Count { get { return m_Length; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        bool ICollection.IsSynchronized { get { return false; } }
        object ICollection.SyncRoot { get { return null; } }

        public WeightedTransform this[int index]
        {
            get { Check(index); return Items[index]; }
            set { Check(index); Items[index] = value; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (WeightedTransform)value; }
        }

        void Check(int index)
        {
            if (index < 0 || index >= m_Length)
                throw new IndexOutOfRangeException();
        }

        public void Add(WeightedTransform value)
        {
            if (m_Length >= k_MaxLength)
                throw new ArgumentException("This array cannot have more than '" + k_MaxLength + "' items.");
            Items[m_Length++] = value;
        }

        int IList.Add(object value)
        {
            Add((WeightedTransform)value);
            return m_Length - 1;
        }

        public void Clear() { m_Length = 0; }
        public bool Contains(WeightedTransform value) { return IndexOf(value) >= 0; }
        bool IList.Contains(object value) { return value is WeightedTransform w && Contains(w); }

        public int IndexOf(WeightedTransform value)
        {
            for (int i = 0; i < m_Length; i++)
            {
                if (Items[i].transform == value.transform && Items[i].weight == value.weight)
                    return i;
            }
            return -1;
        }

        int IList.IndexOf(object value) { return value is WeightedTransform w ? IndexOf(w) : -1; }

        public void Insert(int index, WeightedTransform value)
        {
            if (m_Length >= k_MaxLength)
                throw new ArgumentException("This array cannot have more than '" + k_MaxLength + "' items.");
            WeightedTransform[] items = Items;
            Array.Copy(items, index, items, index + 1, m_Length - index);
            items[index] = value;
            m_Length++;
        }

        void IList.Insert(int index, object value) { Insert(index, (WeightedTransform)value); }

        public bool Remove(WeightedTransform value)
        {
            int i = IndexOf(value);
            if (i < 0)
                return false;
            RemoveAt(i);
            return true;
        }

        void IList.Remove(object value)
        {
            if (value is WeightedTransform w)
                Remove(w);
        }

        public void RemoveAt(int index)
        {
            Check(index);
            WeightedTransform[] items = Items;
            Array.Copy(items, index + 1, items, index, m_Length - index - 1);
            m_Length--;
        }

        public void CopyTo(WeightedTransform[] array, int arrayIndex) { Array.Copy(Items, 0, array, arrayIndex, m_Length); }
        void ICollection.CopyTo(Array array, int index) { Array.Copy(Items, 0, array, index, m_Length); }

        public IEnumerator<WeightedTransform> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++)
                yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Rig : MonoBehaviour
    {
        [SerializeField] float m_Weight = 1f;

        public float weight
        {
            get { return m_Weight; }
            set { m_Weight = Mathf.Clamp01(value); }
        }
    }

    [Serializable]
    public class RigLayer
    {
        public Rig rig;
        public bool active = true;

        public RigLayer(Rig rig, bool active = true)
        {
            this.rig = rig;
            this.active = active;
        }
    }

    public class RigBuilder : MonoBehaviour
    {
        [SerializeField] List<RigLayer> m_RigLayers = new List<RigLayer>();

        public List<RigLayer> layers
        {
            get { return m_RigLayers; }
            set { m_RigLayers = value; }
        }

        /// <summary>
        /// Build reports success every time and Evaluate poses nothing here, whereas the package's
        /// Build returns false when it cannot create its playable graph and Evaluate advances that
        /// graph by the given time.
        /// </summary>
        public bool Build() { return true; }
        public void Clear() { }
        public void Evaluate(float deltaTime) { }
    }

    public enum Axis
    {
        X,
        X_NEG,
        Y,
        Y_NEG,
        Z,
        Z_NEG
    }

    public class RigConstraint<TData> : MonoBehaviour where TData : struct
    {
        [SerializeField] float m_Weight = 1f;
        [SerializeField] protected TData m_Data;

        public float weight
        {
            get { return m_Weight; }
            set { m_Weight = Mathf.Clamp01(value); }
        }

        public ref TData data { get { return ref m_Data; } }
    }

    [Serializable]
    public struct MultiAimConstraintData
    {
        public WeightedTransformArray sourceObjects;
        public Vector3 offset;
        public Vector2 limits;
    }

    [Serializable]
    public struct TwoBoneIKConstraintData
    {
        public Transform root;
        public Transform mid;
        public Transform target;
        public Transform hint;
    }

    public class MultiAimConstraint : RigConstraint<MultiAimConstraintData>
    {
    }

    public class TwoBoneIKConstraint : RigConstraint<TwoBoneIKConstraintData>
    {
    }
}
