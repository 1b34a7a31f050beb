// Stand-in for UnityEngine.RectTransformUtility (Unity engine): screen/rect geometry; overlay canvases use screen pixels as world units.
using UnityEngine;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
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
    }
}
