// Stand-in for UnityEngine.UI.GraphicRaycaster (Unity UI): raycasts test the rects of a canvas's graphics.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [NonSerialized] private Canvas m_Canvas;

        protected GraphicRaycaster() { }

        public override int sortOrderPriority
        {
            get { return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority; }
        }

        public override int renderOrderPriority
        {
            get { return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority; }
        }

        private Canvas canvas
        {
            get
            {
                if (m_Canvas == null)
                    m_Canvas = GetComponent<Canvas>();
                return m_Canvas;
            }
        }

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null))
                    return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        /// <summary>
        /// Unlike Unity's GraphicRaycaster, reversed graphics are not skipped, nothing 2D or 3D can
        /// block, and the display and camera viewport go unchecked.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null)
                return;
            Camera cam = eventCamera;
            Vector2 pos = eventData.position;
            var hits = new List<Graphic>();
            foreach (var g in GraphicRegistry.GetRaycastableGraphicsForCanvas(c))
            {
                if (g.depth == -1 || g.canvasRenderer.cull)
                    continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, pos, cam, g.raycastPadding))
                    continue;
                if (g.Raycast(pos, cam))
                    hits.Add(g);
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var g in hits)
            {
                float distance = 0f;
                // Depth along the camera's forward axis; Unity instead intersects the ray with the
                // graphic's plane and drops hits behind the camera.
                if (cam != null)
                    distance = Vector3.Dot(g.transform.position - cam.transform.position, cam.transform.forward);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = pos,
                    index = resultAppendList.Count,
                    depth = g.depth,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = g.transform.position,
                    worldNormal = -g.transform.forward
                });
            }
        }
    }
}
