// Stand-in-only (not Unity API): how the text host clicks, fills and reads the UI through the stand-in EventSystem.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIHost
    {
        private static GameObject s_Hovered;

        private static EventSystem EnsureEventSystem()
        {
            var es = EventSystem.current;
            if (es == null)
                es = new GameObject("EventSystem").AddComponent<EventSystem>();
            return es;
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var l = new List<GameObject>();
            if (go == null)
                return l;
            for (var t = go.transform; t != null; t = t.parent)
                l.Add(t.gameObject);
            return l;
        }

        // CanvasGroups with blocksRaycasts off (up to one that ignores its parents) stop the pointer.
        private static bool BlocksPointer(GameObject go)
        {
            foreach (var g in CanvasGroup.GroupsAbove(go.transform))
                if (!g.blocksRaycasts)
                    return true;
            return false;
        }

        private static RaycastResult RaycastAt(GameObject go)
        {
            var module = go.GetComponentInParent<BaseRaycaster>();
            Camera cam = module != null ? module.eventCamera : null;
            Vector3 center = go.transform.position;
            var rt = go.transform as RectTransform;
            if (rt != null)
            {
                Rect r = rt.rect;
                center = rt.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
            }
            return new RaycastResult
            {
                gameObject = go,
                module = module,
                screenPosition = RectTransformUtility.WorldToScreenPoint(cam, center),
                worldPosition = center,
                worldNormal = -go.transform.forward
            };
        }

        // Pointer exit for what the pointer leaves and enter for what it reaches, as Unity's input module does.
        private static void HoverTo(GameObject target, PointerEventData data)
        {
            var oldChain = Chain(s_Hovered);
            var newChain = Chain(target);
            foreach (var go in oldChain)
                if (!newChain.Contains(go))
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            foreach (var go in newChain)
                if (!oldChain.Contains(go))
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            data.hovered.Clear();
            data.hovered.AddRange(newChain);
            data.pointerEnter = target;
            s_Hovered = target;
        }

        // A click (left unless told) on go: enter, down, up and click go to the first object at or above go that handles clicks
        // (or, as a slider, only presses).
        public static bool Click(GameObject go, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var handler = clickHandler ?? ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            if (handler == null || BlocksPointer(go))
                return false;
            var selectable = handler.GetComponent<Selectable>();
            if (selectable != null && (!selectable.IsActive() || !selectable.IsInteractable()))
                return false;

            var es = EnsureEventSystem();
            // Unity's input modules pick the target with a raycast; here none is made, so go gets
            // the events even if another graphic covers it, at its rect's centre.
            var hit = RaycastAt(go);
            var data = new PointerEventData(es)
            {
                pointerId = -1,
                button = button,
                position = hit.screenPosition,
                pressPosition = hit.screenPosition,
                pointerCurrentRaycast = hit,
                pointerPressRaycast = hit,
                clickTime = Time.unscaledTime,
                clickCount = 1,
                eligibleForClick = true,
                useDragThreshold = true
            };

            HoverTo(go, data);

            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
            if (selectHandler != es.currentSelectedGameObject)
                es.SetSelectedGameObject(null, data);

            // Unlike Unity's StandaloneInputModule, no initializePotentialDrag, drag or drop
            // events are sent, and clickCount stays 1 however fast clicks follow.
            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
                pressed = clickHandler;
            data.pointerPress = pressed;
            data.rawPointerPress = go;
            data.pointerClick = clickHandler;

            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            return true;
        }

        // Moves a Slider as a user would, firing onValueChanged.
        public static bool SetValue(GameObject go, string value)
        {
            if (go == null || !go.activeInHierarchy || BlocksPointer(go))
                return false;
            value = value ?? string.Empty;

            var slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                if (!slider.IsActive() || !slider.IsInteractable())
                    return false;
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                    return false;
                Select(slider.gameObject);
                slider.value = f;
                return true;
            }
            return false;
        }

        private static void Select(GameObject go)
        {
            var es = EnsureEventSystem();
            if (es.currentSelectedGameObject != go && !es.alreadySelecting)
                es.SetSelectedGameObject(go);
        }

        // Every shown root canvas with its selectables and texts, one indented line each.
        public static string Describe()
        {
            var sb = new StringBuilder();
            var canvases = new List<Canvas>();
            foreach (var c in Object.FindObjectsOfType<Canvas>())
                if (c.isActiveAndEnabled && c.isRootCanvas && GroupAlpha(c.transform) > 0f)
                    canvases.Add(c);
            canvases.Sort((a, b) => a.sortingOrder != b.sortingOrder ? a.sortingOrder.CompareTo(b.sortingOrder) : string.CompareOrdinal(a.name, b.name));
            var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            foreach (var c in canvases)
            {
                sb.Append("Canvas '").Append(c.name).Append('\'').AppendLine();
                var labels = new HashSet<Object>();
                Walk(c.transform, 1f, sb, labels, selected);
            }
            return sb.ToString();
        }

        private static float GroupAlpha(Transform t)
        {
            float a = 1f;
            foreach (var g in CanvasGroup.GroupsAbove(t))
                a *= g.alpha;
            return a;
        }

        private static void Walk(Transform t, float parentAlpha, StringBuilder sb, HashSet<Object> labels, GameObject selected)
        {
            if (!t.gameObject.activeSelf)
                return;
            var nested = t.GetComponent<Canvas>();
            if (nested != null && !nested.enabled)
                return;
            float alpha = parentAlpha;
            foreach (var g in t.GetComponents<CanvasGroup>())
            {
                if (!g.enabled)
                    continue;
                alpha = g.ignoreParentGroups ? g.alpha : alpha * g.alpha;
            }
            if (alpha <= 0f)
                return;

            // A faded panel (a CanvasGroup below the canvas) is shown with its visibility.
            if (t.GetComponent<Canvas>() == null && t.GetComponent<CanvasGroup>() != null)
                sb.Append("  Panel '").Append(t.name).Append("' alpha=").Append(alpha.ToString("0.##", CultureInfo.InvariantCulture)).AppendLine();

            foreach (var s in t.GetComponents<Selectable>())
            {
                if (!s.isActiveAndEnabled)
                    continue;
                sb.Append("  ").Append(s.GetType().Name).Append(" '").Append(s.name).Append('\'');
                if (!s.IsInteractable())
                    sb.Append(" (not interactable)");
                if (selected != null && selected == s.gameObject)
                    sb.Append(" (selected)");
                AppendState(s, sb);
                string label = Label(s, labels);
                if (label != null)
                    sb.Append(" \"").Append(label).Append('"');
                sb.AppendLine();
            }

            foreach (var g in t.GetComponents<Graphic>())
            {
                if (!g.isActiveAndEnabled || labels.Contains(g))
                    continue;
                string shown = Shown(g);
                if (string.IsNullOrWhiteSpace(shown))
                    continue;
                sb.Append("  Text '").Append(g.name).Append("': \"").Append(shown).Append('"').AppendLine();
            }

            for (int i = 0; i < t.childCount; i++)
                Walk(t.GetChild(i), alpha, sb, labels, selected);
        }

        private static void AppendState(Selectable s, StringBuilder sb)
        {
            if (s is Slider slider)
                sb.Append(" value=").Append(slider.value.ToString(CultureInfo.InvariantCulture))
                  .Append(" [").Append(slider.minValue.ToString(CultureInfo.InvariantCulture))
                  .Append("..").Append(slider.maxValue.ToString(CultureInfo.InvariantCulture)).Append(']');
        }

        // The first active TMP_Text/Text at or under the selectable; it is not listed again as a text.
        private static string Label(Selectable s, HashSet<Object> labels)
        {
            Graphic label = s.GetComponentInChildren<TMP_Text>();
            if (label == null)
                label = s.GetComponentInChildren<Text>();
            if (label == null)
                return null;
            labels.Add(label);
            return Shown(label);
        }

        // What a text graphic shows: tags parsed out, only the first maxVisibleCharacters; null when it is transparent.
        private static string Shown(Graphic g)
        {
            if (g.color.a <= 0f || g.canvasRenderer.GetAlpha() <= 0f)
                return null;
            if (g is TMP_Text tmp)
            {
                var info = tmp.textInfo;
                int first = Math.Max(0, tmp.firstVisibleCharacter);
                int last = Math.Min(info.characterCount, tmp.maxVisibleCharacters);
                var sb = new StringBuilder();
                for (int i = first; i < last; i++)
                    sb.Append(info.characterInfo[i].character);
                return OneLine(sb.ToString());
            }
            if (g is Text text)
                return OneLine(text.text);
            return null;
        }

        private static string OneLine(string s)
        {
            return s == null ? string.Empty : s.Replace("\r", "").Replace("\n", "\\n").Trim();
        }
    }
}
