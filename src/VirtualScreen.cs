/*
 * Forwards UI pointer raycasts onto a render-texture screen shown on a 3D surface, using the
 * physics hit's texture coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VirtualScreen : GraphicRaycaster
{
    public Camera m_ScreenCamera;
    public GraphicRaycaster m_ScreenCaster;

    public override void Raycast(UnityEngine.EventSystems.PointerEventData eventData, List<UnityEngine.EventSystems.RaycastResult> resultAppendList)
    {
        if (Physics.Raycast(eventCamera.ScreenPointToRay(eventData.position), out var hit))
        {
            // Unity fills textureCoord only for mesh colliders; the UV is scaled to render-texture
            // pixels, so (0.5, 0.25) on 1024x512 gives (512, 128).
            Vector3 virtualScreenPoint = new Vector3(hit.textureCoord.x, hit.textureCoord.y);
            virtualScreenPoint.x *= m_ScreenCamera.targetTexture.width;
            virtualScreenPoint.y *= m_ScreenCamera.targetTexture.height;

            // The event's position is overwritten in place, so later users of eventData see the
            // converted coordinates.
            eventData.position = virtualScreenPoint;

            // When the physics ray misses, nothing is added to the result list.
            m_ScreenCaster.Raycast(eventData, resultAppendList);
        }
    }
}
