// Stand-in for PostProcessEffectSettings (Unity Post Processing v2): an effect's parameters, found by reflection as the stock class does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { overrideState = true, value = false };

        private ReadOnlyCollection<ParameterOverride> m_Parameters;

        /// <summary>The public ParameterOverride fields, in declaration order.</summary>
        public ReadOnlyCollection<ParameterOverride> parameters
        {
            get
            {
                // The stock class fills this list in OnEnable; here it is built on first read and
                // cached, so later field swaps go unseen.
                if (m_Parameters == null)
                {
                    var list = new List<ParameterOverride>();
                    foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (typeof(ParameterOverride).IsAssignableFrom(f.FieldType) && f.GetValue(this) is ParameterOverride p)
                        {
                            list.Add(p);
                        }
                    }
                    m_Parameters = list.AsReadOnly();
                }
                return m_Parameters;
            }
        }

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }
    }
}
