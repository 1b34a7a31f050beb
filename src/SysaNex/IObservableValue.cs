/*
 * Value holder exposing its content boxed as object, plus an editor change notification.
 */
using UnityEngine;

namespace SysaNex
{
    public interface IObservableValue
    {
        object BoxedValue { get; set; }
        void NotifyChanged_Editor();
    }

   
}
