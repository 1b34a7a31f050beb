// Stand-in for PostProcessVolume (Unity Post Processing v2): weight, priority and profile are stored; nothing is blended.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal = false;
        public float weight = 1f;

        [SerializeField]
        private float m_Priority;

        private PostProcessProfile m_InternalProfile;

        public float priority
        {
            get => m_Priority;
            set => m_Priority = value;
        }

        /// <summary>Like the stock volume, the first read makes this volume its own copy of the shared profile.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = ScriptableObject.CreateInstance<PostProcessProfile>();
                    if (sharedProfile != null)
                    {
                        foreach (PostProcessEffectSettings item in sharedProfile.settings)
                        {
                            if (item != null)
                            {
                                m_InternalProfile.settings.Add(Instantiate(item));
                            }
                        }
                    }
                }
                return m_InternalProfile;
            }
            set => m_InternalProfile = value;
        }
    }
}
