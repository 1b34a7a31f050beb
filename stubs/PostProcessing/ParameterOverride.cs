// Stand-in for ParameterOverride and the stock parameter types (Unity Post Processing v2): a value plus its override flag.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride
    {
        public bool overrideState;

        internal abstract void Interp(ParameterOverride from, ParameterOverride to, float t);
        internal abstract void SetValue(ParameterOverride parameter);
        public abstract int GetHash();

        public T GetValue<T>() => ((ParameterOverride<T>)this).value;
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default, false)
        {
        }

        public ParameterOverride(T value) : this(value, false)
        {
        }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        internal override void Interp(ParameterOverride from, ParameterOverride to, float t)
        {
            Interp(from.GetValue<T>(), to.GetValue<T>(), t);
        }

        /// <summary>Steps from one value to the other at half way, as the stock base class does.</summary>
        public virtual void Interp(T from, T to, float t)
        {
            value = t > 0f ? to : from;
        }

        internal override void SetValue(ParameterOverride parameter) => value = parameter.GetValue<T>();

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public override int GetHash() => HashCode.Combine(overrideState, value);

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
        public override void Interp(float from, float to, float t) => value = from + (to - from) * t;
    }

    [Serializable]
    public sealed class IntParameter : ParameterOverride<int>
    {
        public override void Interp(int from, int to, float t) => value = (int)(from + (to - from) * t);
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color>
    {
        public override void Interp(Color from, Color to, float t)
        {
            value = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    [Serializable]
    public sealed class Vector2Parameter : ParameterOverride<Vector2>
    {
        public override void Interp(Vector2 from, Vector2 to, float t) => value = from + (to - from) * t;
    }

    [Serializable]
    public sealed class Vector3Parameter : ParameterOverride<Vector3>
    {
        public override void Interp(Vector3 from, Vector3 to, float t) => value = from + (to - from) * t;
    }

    [Serializable]
    public sealed class Vector4Parameter : ParameterOverride<Vector4>
    {
        public override void Interp(Vector4 from, Vector4 to, float t)
        {
            value = new Vector4(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t, from.w + (to.w - from.w) * t);
        }
    }

    [Serializable]
    public sealed class TextureParameter : ParameterOverride<Texture>
    {
        public TextureParameterDefault defaultState = TextureParameterDefault.Black;
    }

    public enum TextureParameterDefault
    {
        None,
        Black,
        White,
        Transparent,
        Lut2D
    }
}
