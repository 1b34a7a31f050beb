using UnityEngine;
using UnityEngine.EventSystems;

public class DragWindow : MonoBehaviour, IDragHandler
{
    public RectTransform rectTransform;
    private Canvas canvas;

    private void Start()
    {
        // This converts the window drag position to screen space, accounting for resolution changes
        canvas = GetComponentInParent<Canvas>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Pointer delta is in screen pixels; dividing by the canvas scale keeps the window under
        // the cursor at any resolution.
        rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
    }
}
