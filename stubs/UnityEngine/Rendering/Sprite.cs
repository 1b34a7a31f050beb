// Stand-in for UnityEngine.Sprite (Unity engine): a texture region with a pivot.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }

        public Bounds bounds
        {
            get
            {
                float w = rect.width / pixelsPerUnit;
                float h = rect.height / pixelsPerUnit;
                var center = new Vector3((0.5f - pivot.x / rect.width) * w, (0.5f - pivot.y / rect.height) * h, 0f);
                return new Bounds(center, new Vector3(w, h, 0.2f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, default);
        }

        /// <summary>
        /// extrude and meshType are ignored here; in Unity they set how far the mesh extends
        /// outward in pixels and whether it is tight or a full rectangle.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // Unity's pivot argument is normalized; the property is in pixels.
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                border = border,
                name = texture != null ? texture.name : ""
            };
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }
}
