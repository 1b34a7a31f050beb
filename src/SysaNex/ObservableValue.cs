/*
 * Wraps a serialized value and raises OnValueChanged only when a write changes it according to
 * EqualityComparer<T>.Default. The untyped interface lets code set boxed values and force a
 * notification. SetValueNoNotify writes without raising the event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SysaNex {
    [Serializable]
    public class ObservableValue<T> : IObservableValue
    {
        [SerializeField]
        private T value;

        private static EqualityComparer<T> s_EqualityComparer = EqualityComparer<T>.Default;

        public ObservableValue() {
            value = default(T);
        }

        public ObservableValue(T val)
        {
            value = val;
        }

        public event Action<T> OnValueChanged;

        public T Value
        {
            get => value;
            set
            {
                // Writing an equal value does nothing; for example, setting 5 over 5 raises no
                // event.
                if (!s_EqualityComparer.Equals(value, this.value))
                {
                    this.value = value;
                    OnValueChanged?.Invoke(value);
                }
            }
        }

        object IObservableValue.BoxedValue
        {
            get => value;
            // The cast throws InvalidCastException when the boxed value is not a T.
            set => Value = (T)value;
        }

        void IObservableValue.NotifyChanged_Editor()
        {
            OnValueChanged?.Invoke(value);
        }

        /// <summary>
        /// Converting a null wrapper throws NullReferenceException.
        /// </summary>
        public static implicit operator T(ObservableValue<T> val) => val.value;

        public void SetValueNoNotify(T value)
        {
            this.value = value;
        }
    }
}
