/*
 * Redraws the body renderers into the player camera after the G-buffer pass using a per-frame
 * command buffer. The buffer is attached in OnEnable, detached in OnDisable, and refilled in
 * LateUpdate.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class BodyRenderer : MonoBehaviour
{
    public Renderer[] m_Renderers;
    public Material m_ZClearMaterial;
    public Camera m_BodyCamera;

    private CommandBuffer _commandBuffer;

    private void OnEnable()
    {
        _commandBuffer = new CommandBuffer();
        Player.Instance.Camera.AddCommandBuffer(CameraEvent.AfterGBuffer, _commandBuffer);
    }

    private void OnDisable()
    {
        Player.Instance.Camera.RemoveCommandBuffer(CameraEvent.AfterGBuffer, _commandBuffer);
    }

    private void LateUpdate()
    {
        // Cleared first so that commands do not pile up across frames.
        _commandBuffer.Clear();

        // Every clear-material draw is recorded before any normal redraw, using submesh 0 and pass
        // 0.
        foreach (var renderer in m_Renderers)
        {
            _commandBuffer.DrawRenderer(renderer, m_ZClearMaterial, 0, 0);
        }

        foreach (var renderer in m_Renderers)
        {
            // Each renderer is redrawn with its own shared material's DEFERRED pass, on submesh 0
            // only.
            var pass = renderer.sharedMaterial.FindPass("DEFERRED");
            ShadowCastingMode shadowCasting = renderer.shadowCastingMode;

            // Shadow casting is switched off around the recorded draw and then restored, so the
            // renderer's own setting is unchanged afterwards.
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            _commandBuffer.DrawRenderer(renderer, renderer.sharedMaterial, 0, pass);
            renderer.shadowCastingMode = shadowCasting;
        }
    }
}
