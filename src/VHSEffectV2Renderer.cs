/*
 * Each frame, blits the camera image through a VHS shader that is given the current frame of
 * VHSEffectVideo's video and moving scanline positions. It does nothing outside play mode or
 * before the video is prepared.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

internal class VHSEffectV2Renderer : PostProcessEffectRenderer<VHSEffectV2> {
	public override void Render(PostProcessRenderContext ctx) {
		if (!Application.isPlaying) {
			return;
		}
		VHSEffectVideo effect = VHSEffectVideo.instance;
		if (!effect) {
			return;
		}
		var video = effect._video;
		if (!video || !video.isPrepared || video.frame < 0) {
			return;
		}
		// VHSPostProcessEffect
		var sheet = ctx.propertySheets.Get("Hidden/VHSPostProcessEffect");
		sheet.material.SetTexture("_VHSTex", video.texture);

		// Horizontal Scanlines
		_yScanline += Time.unscaledDeltaTime * 0.01f;
		_xScanline -= Time.unscaledDeltaTime * 0.1f;
		// The vertical scanline drifts slowly and restarts at a random spot on reaching 1; the
		// horizontal one jumps randomly at 0 or on a 5% chance per frame.
		if (_yScanline >= 1) {
			_yScanline = Random.value;
		}
		if (_xScanline <= 0 || Random.value < 0.05) {
			_xScanline = Random.value;
		}
		sheet.material.SetFloat("_yScanline", _yScanline);
		sheet.material.SetFloat("_xScanline", _xScanline);

		// VHS
		ctx.command.Blit(ctx.source, ctx.destination, sheet.material);
	}

	float _yScanline;
	float _xScanline;
}
