// Stand-in for UnityEngine.Animator (Unity engine): Play/CrossFade set the state of a layer, normalizedTime advances
// with time (scaled by speed), cross-fades last their duration, parameters are stored, StateMachineBehaviours of
// the declared states get enter/update/exit, their declared transitions (exit time, a bool) are taken, a declared
// child's activity follows its state's time. No pose is evaluated: no root motion, bones or IK.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Animations;

namespace UnityEngine
{
    /// <summary>
    /// The Animator's state timing and StateMachineBehaviour callbacks run without evaluating
    /// clips. Play, CrossFade and declared transitions change the layer's state inside the call,
    /// whereas Unity applies them on its next update. Lookups of states and layers never fail here:
    /// an unknown name, hash or index gets a new state or layer where Unity warns or returns -1.
    /// </summary>
    public class Animator : Behaviour, IEngineTicked
    {
        sealed class StateRun
        {
            internal int shortHash;
            internal int fullHash;
            internal int tagHash;
            internal string name;
            internal float time;
            internal float length = 1f;
            internal float speed = 1f;
            internal bool loop;
            internal bool entered;
            internal RuntimeAnimatorController.State decl;
        }

        sealed class Layer
        {
            internal string name;
            internal float weight;
            internal StateRun current;
            internal StateRun next;
            internal float transitionElapsed;
            internal float transitionDuration;
            internal readonly List<StateRun> exited = new List<StateRun>();
        }

        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        RuntimeAnimatorController m_Controller;
        [NonSerialized] readonly List<Layer> m_Layers = new List<Layer>();
        [NonSerialized] readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, bool> m_Triggers = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<StateMachineBehaviour, StateMachineBehaviour> m_BehaviourCopies = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>();

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool isInitialized { get { return m_Layers.Count > 0; } }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion deltaRotation { get { return Quaternion.identity; } }
        public Vector3 velocity { get { return Vector3.zero; } }
        public Vector3 angularVelocity { get { return Vector3.zero; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_BehaviourCopies.Clear();
                Rebind();
            }
        }

        internal override void EngineEnable()
        {
            base.EngineEnable();
            EnsureLayers();
            TickedBehaviours.Add(this);
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            TickedBehaviours.Remove(this);
            if (!keepAnimatorStateOnDisable)
                Rebind();
        }

        // ----- hashes -----

        // CRC-32 of the UTF-8 name, as Unity's hash.
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            // Unlike Unity, every hashed name is also recorded in a process-wide table, so NameOf
            // can later turn a hash back into a state name for MakeState.
            lock (s_Names)
                s_Names[hash] = name;
            return hash;
        }

        static string NameOf(int hash)
        {
            lock (s_Names)
                return s_Names.TryGetValue(hash, out string n) ? n : null;
        }

        internal static string LayerName(RuntimeAnimatorController c, int layer)
        {
            if (c != null && layer >= 0 && layer < c.layers.Count)
                return c.layers[layer];
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }

        // ----- layers -----

        void EnsureLayers()
        {
            if (m_Layers.Count > 0)
                return;
            int count = m_Controller != null ? Math.Max(1, m_Controller.layers.Count) : 1;
            for (int i = 0; i < count; i++)
                AddLayer(LayerName(m_Controller, i));
        }

        Layer AddLayer(string name)
        {
            var l = new Layer { name = name, weight = m_Layers.Count == 0 ? 1f : 0f };
            m_Layers.Add(l);
            l.current = DefaultState(m_Layers.Count - 1);
            return l;
        }

        StateRun DefaultState(int layer)
        {
            if (m_Controller != null)
            {
                foreach (RuntimeAnimatorController.State s in m_Controller.states)
                {
                    if (s.layer == layer)
                        return MakeState(layer, StringToHash(s.name));
                }
            }
            return new StateRun { entered = true };
        }

        Layer GetLayer(int layerIndex)
        {
            EnsureLayers();
            // A negative index, including the -1 default of Play and CrossFade, means layer 0
            // here, while Unity searches all layers for the state; an index past the end adds
            // layers.
            if (layerIndex < 0)
                layerIndex = 0;
            while (layerIndex >= m_Layers.Count)
                AddLayer(LayerName(m_Controller, m_Layers.Count));
            return m_Layers[layerIndex];
        }

        public string GetLayerName(int layerIndex) { return GetLayer(layerIndex).name; }

        // Layers are known by name only from the stand-in controller; an unknown name gets a new layer.
        public int GetLayerIndex(string layerName)
        {
            EnsureLayers();
            for (int i = 0; i < m_Layers.Count; i++)
            {
                if (m_Layers[i].name == layerName)
                    return i;
            }
            // Unity returns -1 for a layer name it does not know.
            AddLayer(layerName);
            return m_Layers.Count - 1;
        }

        public void SetLayerWeight(int layerIndex, float weight) { GetLayer(layerIndex).weight = weight; }

        // ----- states -----

        StateRun MakeState(int layer, int hash)
        {
            var run = new StateRun { shortHash = hash, fullHash = hash };
            RuntimeAnimatorController.State decl = m_Controller != null ? m_Controller.FindState(layer, hash) : null;
            string name = decl != null ? decl.name : NameOf(hash);
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                if (dot >= 0 && StringToHash(name) == hash)
                {
                    run.fullHash = hash;
                    name = name.Substring(dot + 1);
                    run.shortHash = StringToHash(name);
                }
                else
                {
                    run.shortHash = StringToHash(name);
                    run.fullHash = StringToHash(LayerName(m_Controller, layer) + "." + name);
                }
                if (decl == null && m_Controller != null)
                    decl = m_Controller.FindState(layer, run.shortHash);
            }
            run.name = name;
            run.decl = decl;
            if (decl != null)
            {
                run.length = decl.length > 0f ? decl.length : 1f;
                run.loop = decl.loop;
                run.speed = decl.speed;
                run.tagHash = StringToHash(decl.tag);
            }
            AnimationClip clip = m_Controller != null ? m_Controller.FindClip(name) : null;
            if (decl == null && clip != null)
            {
                run.length = clip.length > 0f ? clip.length : 1f;
                run.loop = clip.isLooping;
            }
            return run;
        }

        static float StartTime(StateRun run, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime))
                return 0f;
            return normalizedTime * run.length;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Layer l = GetLayer(layer);
            int index = m_Layers.IndexOf(l);
            bool same = l.next == null && l.current != null && (l.current.shortHash == stateNameHash || l.current.fullHash == stateNameHash);
            if (same)
            {
                if (!float.IsNegativeInfinity(normalizedTime))
                    l.current.time = StartTime(l.current, normalizedTime);
                return;
            }
            // A hash that no layer declares still becomes the current state here, with length 1
            // unless a clip of that name exists, where Unity warns and keeps the current state.
            StateRun run = MakeState(index, stateNameHash);
            run.time = StartTime(run, normalizedTime);
            Leave(l, l.current);
            Leave(l, l.next);
            l.next = null;
            l.current = run;
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) { PlayInFixedTime(StringToHash(stateName), layer, fixedTime); }

        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, layer, float.NegativeInfinity);
            if (!float.IsNegativeInfinity(fixedTime))
                GetLayer(layer).current.time = fixedTime;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset, normalizedTransitionTime);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            Layer l = GetLayer(layer);
            float from = l.current != null ? l.current.length : 1f;
            // normalizedTransitionTime is ignored in this stub, unlike Unity, which uses it as the
            // time within the transition.
            StartFade(l, stateHashName, normalizedTransitionDuration * from, normalizedTimeOffset, false);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset, normalizedTransitionTime);
        }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            StartFade(GetLayer(layer), stateHashName, fixedTransitionDuration, fixedTimeOffset, true);
        }

        void StartFade(Layer l, int hash, float seconds, float offset, bool fixedOffset)
        {
            int index = m_Layers.IndexOf(l);
            if (l.next != null && (l.next.shortHash == hash || l.next.fullHash == hash))
                return;
            StateRun run = MakeState(index, hash);
            if (fixedOffset)
                run.time = offset;
            else
                run.time = StartTime(run, offset);
            if (seconds <= 0f)
            {
                Leave(l, l.current);
                Leave(l, l.next);
                l.next = null;
                l.current = run;
                return;
            }
            if (l.next != null)
            {
                // A new fade while fading: the state being faded in becomes the one faded out.
                Leave(l, l.current);
                l.current = l.next;
            }
            l.next = run;
            l.transitionElapsed = 0f;
            l.transitionDuration = seconds;
        }

        void Leave(Layer l, StateRun run)
        {
            Show(run, true);
            if (run != null && run.entered && run.decl != null && run.decl.behaviours.Count > 0)
                l.exited.Add(run);
        }

        AnimatorStateInfo Info(StateRun run)
        {
            if (run == null)
                return default;
            // speedMultiplier is always 1 here, while Unity reports the value of the state's
            // multiplier parameter.
            return new AnimatorStateInfo
            {
                m_FullPath = run.fullHash,
                m_Name = run.shortHash,
                m_Tag = run.tagHash,
                m_NormalizedTime = run.time / run.length,
                m_Length = run.length,
                m_Speed = run.speed,
                m_SpeedMultiplier = 1f,
                m_Loop = run.loop
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(GetLayer(layerIndex).current); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return Info(GetLayer(layerIndex).next); }
        public bool IsInTransition(int layerIndex) { return GetLayer(layerIndex).next != null; }

        AnimatorClipInfo[] Clips(Layer l, StateRun run, bool isNext)
        {
            AnimationClip clip = run != null && m_Controller != null ? m_Controller.FindClip(run.name) : null;
            if (clip == null)
                return new AnimatorClipInfo[0];
            float blend = l.next != null ? Mathf.Clamp01(l.transitionElapsed / l.transitionDuration) : 0f;
            return new[] { new AnimatorClipInfo { m_Clip = clip, m_Weight = isNext ? blend : 1f - blend } };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { Layer l = GetLayer(layerIndex); return Clips(l, l.current, false); }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { Layer l = GetLayer(layerIndex); return Clips(l, l.next, true); }

        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
        {
            clips.Clear();
            clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex));
        }

        public void GetNextAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
        {
            clips.Clear();
            clips.AddRange(GetNextAnimatorClipInfo(layerIndex));
        }

        // ----- parameters -----

        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return m_Floats.TryGetValue(id, out float v) ? v : DefaultParam(id).defaultFloat; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            m_Floats[id] = dampTime > 0f ? current + (value - current) * Mathf.Clamp01(deltaTime / (dampTime + deltaTime)) : value;
        }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return m_Bools.TryGetValue(id, out bool v) ? v : DefaultParam(id).defaultBool; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }

        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return m_Ints.TryGetValue(id, out int v) ? v : DefaultParam(id).defaultInt; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }

        // A trigger stays set until reset (there are no transitions to consume it).
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Triggers[id] = true; }

        AnimatorControllerParameter DefaultParam(int id)
        {
            if (m_Controller != null)
            {
                foreach (AnimatorControllerParameter p in m_Controller.parameters)
                {
                    if (p.nameHash == id)
                        return p;
                }
            }
            return s_NoParam;
        }

        static readonly AnimatorControllerParameter s_NoParam = new AnimatorControllerParameter();

        public AnimatorControllerParameter[] parameters
        {
            get { return m_Controller != null ? m_Controller.parameters.ToArray() : new AnimatorControllerParameter[0]; }
        }

        // Each Animator works on its own copies of the controller's behaviours, as in Unity.
        StateMachineBehaviour Copy(StateMachineBehaviour b)
        {
            if (b == null)
                return null;
            if (!m_BehaviourCopies.TryGetValue(b, out StateMachineBehaviour copy) || copy == null)
            {
                copy = Object.Instantiate(b);
                m_BehaviourCopies[b] = copy;
            }
            return copy;
        }

        // Back to the default states and parameter values.
        public void Rebind()
        {
            m_Layers.Clear();
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Triggers.Clear();
        }

        // ----- time -----

        public void Update(float deltaTime) { Advance(deltaTime); }

        void IEngineTicked.EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            // In this stub, AnimatePhysics advances on every engine tick with the scaled delta,
            // just like Normal, whereas Unity steps it in the fixed-timestep physics loop.
            if (updateMode == AnimatorUpdateMode.AnimatePhysics)
                Advance(deltaTime);
            else
                Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime);
        }

        void Advance(float deltaTime)
        {
            EnsureLayers();
            float dt = deltaTime * speed;
            for (int i = 0; i < m_Layers.Count; i++)
            {
                Layer l = m_Layers[i];
                if (l.current != null)
                    l.current.time += dt * l.current.speed;
                if (l.next == null && l.current != null && l.current.decl != null)
                {
                    foreach (RuntimeAnimatorController.Transition t in l.current.decl.transitions)
                    {
                        // Only one bool parameter is tested, and the switch is an instant Play
                        // with no blend, while Unity transitions can test floats, ints and
                        // triggers and fade over their duration.
                        if (GetBool(t.ifBool) == t.value)
                        {
                            Play(StringToHash(t.to), i);
                            break;
                        }
                    }
                }
                if (l.next == null && l.current?.decl?.exitTo != null && !l.current.loop && l.current.time >= l.current.length)
                    Play(StringToHash(l.current.decl.exitTo), i);
                if (l.next != null)
                {
                    l.next.time += dt * l.next.speed;
                    l.transitionElapsed += Mathf.Abs(dt);
                    if (l.transitionElapsed >= l.transitionDuration)
                    {
                        Leave(l, l.current);
                        l.current = l.next;
                        l.next = null;
                    }
                }
                Show(l.current, false);
                Show(l.next, false);
                RunBehaviours(i, l);
            }
        }

        void Show(StateRun run, bool left)
        {
            Transform child = run?.decl?.activePath != null ? transform.Find(run.decl.activePath) : null;
            if (child == null)
                return;
            float t = run.time / run.length;
            child.gameObject.SetActive(!left && t >= run.decl.activeFrom && t < run.decl.activeTo);
        }

        void RunBehaviours(int index, Layer l)
        {
            if (l.exited.Count > 0)
            {
                StateRun[] exited = l.exited.ToArray();
                l.exited.Clear();
                foreach (StateRun run in exited)
                    Call(run, index, 2);
            }
            foreach (StateRun run in new[] { l.current, l.next })
            {
                if (run == null)
                    continue;
                if (!run.entered)
                {
                    run.entered = true;
                    Call(run, index, 0);
                }
                Call(run, index, 1);
            }
        }

        void Call(StateRun run, int layerIndex, int phase)
        {
            if (run.decl == null || run.decl.behaviours.Count == 0)
                return;
            AnimatorStateInfo info = Info(run);
            foreach (StateMachineBehaviour source in run.decl.behaviours.ToArray())
            {
                StateMachineBehaviour b = Copy(source);
                if (b == null)
                    continue;
                switch (phase)
                {
                    case 0:
                        b.OnStateEnter(this, info, layerIndex);
                        b.OnStateEnter(this, info, layerIndex, default(AnimatorControllerPlayable));
                        break;
                    case 1:
                        b.OnStateUpdate(this, info, layerIndex);
                        b.OnStateUpdate(this, info, layerIndex, default(AnimatorControllerPlayable));
                        break;
                    default:
                        b.OnStateExit(this, info, layerIndex);
                        b.OnStateExit(this, info, layerIndex, default(AnimatorControllerPlayable));
                        break;
                }
            }
        }
    }
}
