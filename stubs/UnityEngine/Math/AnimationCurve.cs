// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode (Unity engine): cubic Hermite curves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    public enum WeightedMode
    {
        None = 0,
        In = 1,
        Out = 2,
        Both = 3,
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;
        [SerializeField] int m_WeightedMode;
        [SerializeField] float m_InWeight;
        [SerializeField] float m_OutWeight;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_WeightedMode = 0;
            m_InWeight = 1f / 3f;
            m_OutWeight = 1f / 3f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight) : this(time, value, inTangent, outTangent)
        {
            m_WeightedMode = (int)WeightedMode.Both;
            m_InWeight = inWeight;
            m_OutWeight = outWeight;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    // Evaluates plain (unweighted) cubic Hermite segments; an infinite tangent makes a step.
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] Keyframe[] m_Curve;
        [SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Curve = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Sort();
        }

        public AnimationCurve()
        {
            m_Curve = new Keyframe[0];
        }

        Keyframe[] Curve => m_Curve ??= new Keyframe[0];

        public Keyframe[] keys
        {
            get => (Keyframe[])Curve.Clone();
            set
            {
                m_Curve = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
                Sort();
            }
        }

        public int length => Curve.Length;

        void Sort() => Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));

        public float Evaluate(float time)
        {
            Keyframe[] k = Curve;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time, end = k[k.Length - 1].time;
            if (time < start) time = Wrap(time, start, end, m_PreInfinity);
            else if (time > end) time = Wrap(time, start, end, m_PostInfinity);
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            return EvaluateSegment(k[i], k[i + 1], time);
        }

        static float Wrap(float time, float start, float end, WrapMode mode)
        {
            float len = end - start;
            if (len <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, len);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, len);
                default: return time < start ? start : end;
            }
        }

        static float EvaluateSegment(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f) return a.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }

        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(Curve);
            foreach (var k in list)
            {
                if (k.time == key.time) return -1;
            }
            int index = 0;
            while (index < list.Count && list[index].time < key.time) index++;
            list.Insert(index, key);
            m_Curve = list.ToArray();
            return index;
        }

        public int MoveKey(int index, Keyframe key)
        {
            var list = new List<Keyframe>(Curve);
            list.RemoveAt(index);
            m_Curve = list.ToArray();
            int newIndex = AddKey(key);
            // When another key already sits at key.time, this stub puts the key back at its old
            // index but keeps its new time, so two keys then share a time. Unity's MoveKey instead
            // keeps the old key's time in that case.
            if (newIndex < 0)
            {
                list.Insert(index, key);
                m_Curve = list.ToArray();
                return index;
            }
            return newIndex;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public void CopyFrom(AnimationCurve other)
        {
            m_Curve = other.keys;
            m_PreInfinity = other.m_PreInfinity;
            m_PostInfinity = other.m_PostInfinity;
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_PreInfinity != other.m_PreInfinity || m_PostInfinity != other.m_PostInfinity || length != other.length) return false;
            for (int i = 0; i < length; i++)
            {
                Keyframe a = Curve[i], b = other.Curve[i];
                if (a.time != b.time || a.value != b.value || a.inTangent != b.inTangent || a.outTangent != b.outTangent) return false;
            }
            return true;
        }

        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(length, m_PreInfinity, m_PostInfinity);
    }
}
