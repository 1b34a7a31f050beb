// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): adds a persistent call, as the inspector does when a
// scene or prefab is made, so that it is kept when the object is cloned.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.AddPersistentCall(call); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.AddPersistentCall(call); }
    }
}
