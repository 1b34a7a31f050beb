// Stand-in for ParameterOverride and the stock parameter types (Unity Post Processing v2): a value plus its override flag.
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// Unlike the stock classes, no Interp or hash exists here, so values are stored but never
    /// blended between volumes.
    /// </summary>
    public abstract class ParameterOverride
    {
        public bool overrideState;

        internal abstract void SetValue(ParameterOverride parameter);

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

        internal override void SetValue(ParameterOverride parameter) => value = parameter.GetValue<T>();

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }
}
