// Stand-in for PostProcessProfile (Unity Post Processing v2): a list of effect settings.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>
    /// TryGetSettings here goes through GetSetting and so also matches subclasses of T; the stock
    /// method matches only the exact type.
    /// </summary>
    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        [NonSerialized]
        public bool isDirty = true;

        public T AddSettings<T>() where T : PostProcessEffectSettings => (T)AddSettings(typeof(T));

        public PostProcessEffectSettings AddSettings(Type type)
        {
            if (HasSettings(type))
            {
                throw new InvalidOperationException("Effect already exists in the stack");
            }
            var effect = (PostProcessEffectSettings)CreateInstance(type);
            effect.hideFlags = HideFlags.HideInInspector | HideFlags.HideInHierarchy;
            effect.name = type.Name;
            effect.enabled.value = true;
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            if (HasSettings(effect.GetType()))
            {
                throw new InvalidOperationException("Effect already exists in the stack");
            }
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public bool HasSettings(Type type) => settings.Exists(s => s != null && s.GetType() == type);

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }
    }
}
