/*
 * Pairs an animation clip with its event markup, root-motion curves and warping windows, and
 * provides a lookup from clip to markup. AnimationMarkup samples root translation and rotation at
 * a normalized time by scaling that time by m_MotionTime and evaluating seven curves.
 * AnimationMarkupDB is a lazily loaded singleton asset that turns its serialized markup array into
 * a clip-keyed dictionary the first time Instance is read. FindMarkup goes through that
 * dictionary.
 */
using STR;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SysaNex
{
    // Alt name: ElementalRoots, ActionData, ..,
    //https://docs.unity3d.com/Manual/AnimationEditorCurves.html
    [Serializable]
    public class AnimationMarkup : ScriptableObject
    {
        /// <summary>
        /// Layout of m_RootCurves: translation x, y, z at indices 0 to 2, and rotation x, y, z, w
        /// at 3 to 6, since ROOT_ROTATION_INDEX is 0 + 3.
        /// </summary>
        public const int ROOT_CURVES_COUNT = 7;
        public const int ROOT_MOTION_INDEX = 0;
        public const int ROOT_ROTATION_INDEX = ROOT_MOTION_INDEX + 3;

        /// <summary>
        /// This clip is the key under which AnimationMarkupDB indexes this markup.
        /// </summary>
        public AnimationClip m_Clip;
        [Header("Markup")]
        public AnimationEvent[] m_Events;
        public AnimationEventRange[] m_RangedEvents;

        public float m_MotionTime;
        public AnimationCurve[] m_RootCurves; // 7 curves: primary motion(3), rotation(4)
        /// <summary>
        /// Starts the event arrays empty instead of null; the root curves and m_MotionTime are not
        /// set here.
        /// </summary>
        public static AnimationMarkup Create(AnimationClip clip)
        {
            var markup = CreateInstance<AnimationMarkup>();
            markup.m_Clip = clip;
            markup.m_Events = Array.Empty<AnimationEvent>();
            markup.m_RangedEvents = Array.Empty<AnimationEventRange>();
            return markup;
        }

        public Vector3 SampleRootTranslation(float normalizedTime)
        {
            if (!m_HasExtractedRootMotion)
                return Vector3.zero;
            // Converts normalized time to curve time, e.g. 0.5 with m_MotionTime 2 evaluates the
            // curves at 1.0.
            float time = normalizedTime * m_MotionTime;
            // The translation is stored in the first 3 curves
            float x = m_RootCurves[ROOT_MOTION_INDEX + 0].Evaluate(time);
            float y = m_RootCurves[ROOT_MOTION_INDEX + 1].Evaluate(time);
            float z = m_RootCurves[ROOT_MOTION_INDEX + 2].Evaluate(time);

            return new Vector3(x, y, z);
        }

        // The rotation is stored as a quaternion over 4 curves.
        public Quaternion SampleRootRotation(float normalizedTime)
        {
            if (!m_HasExtractedRootMotion)
                return Quaternion.identity;
            float time = normalizedTime * m_MotionTime;

            float qx = m_RootCurves[ROOT_ROTATION_INDEX + 0].Evaluate(time);
            float qy = m_RootCurves[ROOT_ROTATION_INDEX + 1].Evaluate(time);
            float qz = m_RootCurves[ROOT_ROTATION_INDEX + 2].Evaluate(time);
            float qw = m_RootCurves[ROOT_ROTATION_INDEX + 3].Evaluate(time);

            return new Quaternion(qx, qy, qz, qw);
        }

        [Header("Motion Warping")]
        [MinMax(0f,1f)] public FloatRange m_MotionWarpingTime = (0.0f, 1.0f);
        [MinMax(0.0f, 1.0f)] public FloatRange m_OrientationWarpingTime = (0.0f, 1.0f);

        /// <summary>
        /// While this reads false, both sampling methods return zero translation or identity
        /// rotation without touching m_RootCurves.
        /// </summary>
        public ObservableValue<bool> m_HasExtractedRootMotion = new ObservableValue<bool>();
    }
    [CreateAssetMenu(menuName = "HG/Animation Markup DB")]
    public class AnimationMarkupDB : ScriptableObject
    {
        private static AnimationMarkupDB instance;

        /// <summary>
        /// Runs before the first scene loads so the asset and its map are ready before any
        /// FindMarkup call.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void RuntimeInit() => _ = Instance; //Access to preload

        public static AnimationMarkupDB Instance
        {
            get
            {
                // Unity's bool conversion also treats a destroyed asset as missing, which triggers
                // a reload and rebuilds the map.
                if (instance)
                    return instance;

                instance = Resources.Load<AnimationMarkupDB>("_Local/AnimationMarkupDB");
                // Entries that are null or have no clip are skipped; if two markups share a clip,
                // the later one in the array wins.
                foreach (var markup in instance.m_Markups)
                {
                    if (markup && markup.m_Clip)
                        instance.markupMap[markup.m_Clip] = markup;
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns null when the clip has no markup registered.
        /// </summary>
        public static AnimationMarkup FindMarkup(AnimationClip clip)
        {
            if (Instance.markupMap.TryGetValue(clip, out var markup))
                return markup;
            return null;
        }

        /// <summary>
        /// Unity does not serialize dictionaries, so this map is rebuilt from m_Markups inside the
        /// Instance getter; 128 is only the initial capacity.
        /// </summary>
        public Dictionary<AnimationClip, AnimationMarkup> markupMap = new Dictionary<AnimationClip, AnimationMarkup>(128);
        [SerializeField]
        private AnimationMarkup[] m_Markups;
    }
}
