// Stand-in for UnityEngine.RuntimeAnimatorController and StateMachineBehaviour (Unity engine). There are no controller
// assets, so the controller carries a stand-in-only list of layers and states (name, length, loop, tag, exit state, bool
// transitions, behaviours, a child's activity) that run/ may fill; states not declared are 1 s long, not looping and untagged.
using System;
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        // Stand-in only: a declared state.
        public sealed class State
        {
            public string name;
            public int layer;
            public float length = 1f;
            public bool loop;
            public string tag;
            public float speed = 1f;
            // Stand-in only: an exit-time transition to this state when a non-looping state ends.
            public string exitTo;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            public List<Transition> transitions = new List<Transition>();
            // Stand-in only: a child (a path from the animator) that the state shows between two normalized times and
            // hides otherwise and once left, as a clip's GameObject.m_IsActive curve does.
            public string activePath;
            public float activeFrom, activeTo;
        }

        // Stand-in only: a transition to another state of the layer, taken when the bool parameter has the value.
        public sealed class Transition
        {
            public string to;
            public string ifBool;
            public bool value = true;
        }

        // Stand-in only: layer names by index (layer 0 is "Base Layer" when empty).
        public List<string> layers = new List<string>();
        public List<State> states = new List<State>();
        public List<AnimationClip> clips = new List<AnimationClip>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public AnimationClip[] animationClips { get { return clips.ToArray(); } }

        public State AddState(string name, float length = 1f, bool loop = false, string tag = null, int layer = 0, params StateMachineBehaviour[] behaviours)
        {
            var s = new State { name = name, length = length, loop = loop, tag = tag, layer = layer };
            if (behaviours != null)
                s.behaviours.AddRange(behaviours);
            states.Add(s);
            return s;
        }

        internal State FindState(int layer, int hash)
        {
            foreach (State s in states)
            {
                if (s.layer == layer && (Animator.StringToHash(s.name) == hash || Animator.StringToHash(Animator.LayerName(this, layer) + "." + s.name) == hash))
                    return s;
            }
            return null;
        }

        internal AnimationClip FindClip(string name)
        {
            if (name == null)
                return null;
            foreach (AnimationClip c in clips)
            {
                if (c != null && c.name == name)
                    return c;
            }
            return null;
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
    }
}
