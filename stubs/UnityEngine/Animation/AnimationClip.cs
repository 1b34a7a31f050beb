// Stand-in for UnityEngine.AnimationClip and Motion (Unity engine): plain data; a clip has a length (1 s unless set),
// used as the length of the Animator state of the same name. (UnityEngine.AnimationEvent is left out: src means
// SysaNex.AnimationEvent by that name.)
namespace UnityEngine
{
    public class Motion : Object
    {
        public bool isLooping { get; set; }
        public bool legacy { get; set; }
    }

    public sealed class AnimationClip : Motion
    {
        public float length = 1f;
        public Bounds localBounds;

        public bool empty { get { return false; } }
    }
}
