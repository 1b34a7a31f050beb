using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Pool;
using UnityEngine.UI;

// Raycaster for world-space UI drawn onto a mesh.
// It works like normal UI with the input system, but uses a mesh collider to do raycasting instead of normal graphic panels.
// You still get the UI events, pointer enter, exit, up, down, click, etc

[RequireComponent(typeof(Canvas))]
public class MeshRaycaster : BaseRaycaster
{
    /// <summary>
    /// UI events treat the mesh camera as their event camera.
    /// </summary>
    public override Camera eventCamera => m_MainCamera;

    public Camera m_MainCamera;
    public MeshCollider m_MeshCollider;

    private Canvas _canvas;

    protected override void Awake()
    {
        base.Awake();

        if (m_MainCamera == null)
        {
            m_MainCamera = Camera.main;
        }

        _canvas = GetComponent<Canvas>();
    }

    public override void Raycast(PointerEventData eventData, List<RaycastResult> results)
    {
        // Without a collider or camera, this raycaster reports no hits and other raycasters still
        // run.
        if (m_MeshCollider == null || m_MainCamera == null)
        {
            return;
        }

        // Create a ray from the wanted camera
        Ray ray = m_MainCamera.ScreenPointToRay(eventData.position);

        // If mesh collider wasn't hit, skip to the next UI to raycast
        // Max distance doesn't matter, set it arbitrarily high
        if (!m_MeshCollider.Raycast(ray, out var hit, float.MaxValue))
        {
            return;
        }

        // The texture coordinate is converted to an integer pixel position on the canvas
        // Raycast to check for Graphic components (buttons, images, anything clickable in UI)

        // This is an adaptation of Unity's GraphicRaycaster, for use with MeshColliders.
        // https://github.com/Unity-Technologies/uGUI/blob/master/UnityEngine.UI/UI/Core/GraphicRaycaster.cs
        Vector2 canvasSize = _canvas.pixelRect.size;
        // UV 0..1 times canvas pixel size gives a canvas pixel; for example UV (0.5, 0.25) on
        // 1920x1080 is (960, 270).
        var pointerPosition = new Vector2Int(
            (int)(hit.textureCoord.x * canvasSize.x),
            (int)(hit.textureCoord.y * canvasSize.y));

        // Pooled list; it is taken from the pool each call.
        var canvasGraphics = CollectionPool<List<Graphic>, Graphic>.Get();
        Raycast(_canvas, pointerPosition, canvasGraphics);

        // Results keep the depth order from the sort, and index continues from entries other
        // raycasters already added.
        foreach (var canvasGraphic in canvasGraphics)
        {
            // Add raycast results for every overlapping mesh UI element.
            var result = new RaycastResult
            {
                index = results.Count,
                gameObject = canvasGraphic.gameObject,
                screenPosition = pointerPosition,
                worldPosition = hit.point,
                worldNormal = hit.normal,
                sortingLayer = _canvas.sortingLayerID,
                sortingOrder = _canvas.sortingOrder,
                module = this,
            };

            results.Add(result);
        }
    }

    /// <summary>
    /// Perform a raycast into the canvas and collect all graphics underneath
    /// the given pointer position.
    /// </summary>
    private static void Raycast(Canvas canvas, Vector2 pointerPosition, List<Graphic> results)
    {
        // Necessary for the event system
        IList<Graphic> graphics = GraphicRegistry.GetRaycastableGraphicsForCanvas(canvas);
        // Graphics are tested in canvas pixel space with the canvas camera, not the mesh camera.
        Camera eventCamera = canvas.worldCamera;

        for (int i = 0; i < graphics.Count; ++i)
        {
            var graphic = graphics[i];

            // Skips graphics that ignore raycasts, are culled, not yet drawn (depth -1), outside
            // the pointer rectangle, or past the far clip plane.
            if (graphic.raycastTarget == false ||
                graphic.canvasRenderer.cull ||
                graphic.depth == -1 ||
                RectTransformUtility.RectangleContainsScreenPoint(
                    graphic.rectTransform,
                    pointerPosition,
                    eventCamera,
                    graphic.raycastPadding) == false ||
                eventCamera != null && eventCamera.WorldToScreenPoint(graphic.rectTransform.position).z > eventCamera.farClipPlane)
            {
                continue;
            }

            if (graphic.Raycast(pointerPosition, eventCamera))
            {
                results.Add(graphic);
            }
        }

        // graphics are sorted in order, so descending sorting is needed otherwise our results get flipped
        results.Sort((g1, g2) => g2.depth.CompareTo(g1.depth));
    }
}
