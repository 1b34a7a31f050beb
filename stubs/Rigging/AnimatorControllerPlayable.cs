// Stand-in for UnityEngine.Animations.AnimatorControllerPlayable (Unity engine): a plain handle passed to StateMachineBehaviour callbacks.
namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
        public static AnimatorControllerPlayable Null { get { return default; } }

        public bool IsValid() { return false; }
        public float GetFloat(int id) { return 0f; }
        public int GetInteger(int id) { return 0; }
    }
}
