// Stand-in for PostProcessEffectRenderer (Unity Post Processing v2): the renderer base classes; the stand-in never renders.
namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class PostProcessEffectRenderer
    {
        protected bool m_ResetHistory = true;

        public virtual void Init() { }
        public virtual void ResetHistory() => m_ResetHistory = true;
        public virtual void Release() => ResetHistory();
        public abstract void Render(PostProcessRenderContext context);
    }

    public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }
    }
}
