// Stand-in for UnityEngine.RectTransformUtility (Unity engine): screen/rect geometry; overlay canvases use screen pixels as world units.
using UnityEngine;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        private static readonly Vector3[] s_Corners = new Vector3[4];

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null)
                return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
                return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null)
                return false;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            Vector3 origin = rect.position;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(denom, 0f))
                return false;
            float dist = Vector3.Dot(origin - ray.origin, normal) / denom;
            if (dist < 0f)
                return false;
            worldPoint = ray.origin + ray.direction * dist;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world))
            {
                Vector3 l = rect.InverseTransformPoint(world);
                localPoint = new Vector2(l.x, l.y);
                return true;
            }
            return false;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null, Vector4.zero);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, cam, Vector4.zero);
        }

        // offset is the padding (left, bottom, right, top) that shrinks the rect.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam, Vector4 offset)
        {
            if (rect == null)
                return false;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p))
                return false;
            Rect r = rect.rect;
            return p.x >= r.x + offset.x && p.x <= r.x + r.width - offset.z
                && p.y >= r.y + offset.y && p.y <= r.y + r.height - offset.w;
        }

        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
        {
            return point;
        }

        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            return rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child != null ? child.GetComponentsInChildren<RectTransform>(false) : new RectTransform[0];
            if (rects.Length == 0 || root == null)
                return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var r in rects)
            {
                r.GetWorldCorners(s_Corners);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 p = root.InverseTransformPoint(s_Corners[i]);
                    min = Vector3.Min(p, min);
                    max = Vector3.Max(p, max);
                }
            }
            var b = new Bounds(min, Vector3.zero);
            b.Encapsulate(max);
            return b;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform trans)
        {
            return CalculateRelativeRectTransformBounds(trans, trans);
        }

        public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive)
        {
            if (rect == null)
                return;
            if (recursive)
                for (int i = 0; i < rect.childCount; i++)
                    FlipLayoutOnAxis(rect.GetChild(i) as RectTransform, axis, false, true);
            Vector2 pivot = rect.pivot;
            Vector2 pos = rect.anchoredPosition;
            Vector2 amin = rect.anchorMin, amax = rect.anchorMax;
            if (axis == 0)
            {
                pivot.x = 1f - pivot.x;
                pos.x = -pos.x;
                float t = amin.x;
                amin.x = 1f - amax.x;
                amax.x = 1f - t;
            }
            else
            {
                pivot.y = 1f - pivot.y;
                pos.y = -pos.y;
                float t = amin.y;
                amin.y = 1f - amax.y;
                amax.y = 1f - t;
            }
            rect.pivot = pivot;
            rect.anchorMin = amin;
            rect.anchorMax = amax;
            if (keepPositioning)
                rect.anchoredPosition = pos;
        }

        public static void FlipLayoutAxes(RectTransform rect, bool keepPositioning, bool recursive)
        {
            if (rect == null)
                return;
            if (recursive)
                for (int i = 0; i < rect.childCount; i++)
                    FlipLayoutAxes(rect.GetChild(i) as RectTransform, false, true);
            rect.pivot = new Vector2(rect.pivot.y, rect.pivot.x);
            rect.sizeDelta = new Vector2(rect.sizeDelta.y, rect.sizeDelta.x);
            rect.anchorMin = new Vector2(rect.anchorMin.y, rect.anchorMin.x);
            rect.anchorMax = new Vector2(rect.anchorMax.y, rect.anchorMax.x);
            if (keepPositioning)
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.y, rect.anchoredPosition.x);
        }
    }
}
