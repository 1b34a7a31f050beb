/*
 * Starts a knockout cutscene after a random delay once StartSequence is called, unless
 * BlockCutscene holds it back. It also offers a light fade-in and a jump to the red-light
 * minigame.
 */
using System;
using Cysharp.Threading.Tasks;
using STR;
using UnityEngine;

public class WelcomeToTheFamily : MonoBehaviour
{
	public Vector2 _spawnDelay = new Vector2(8, 10);
	public GameObject _KnockOutCutscene;

	[Header("Light On Animation")]
	public Light _targetLight;
	public float _targetIntensity = 1f;
	public float _duration = 0.03f;
	private bool isBlocked;

	private bool hasStarted;
	private float delayTimer;

	public void StartSequence()
	{
		// Random float between x and y, e.g. 8 to 10 seconds with the defaults.
		delayTimer = UnityEngine.Random.Range(_spawnDelay.x, _spawnDelay.y);
		hasStarted = true;
	}

	public void ToMiniGame() => GameSceneManager.LoadScenesWithFade(GameLevel.MinigameGreenRedLight, 0f, 0f).Forget();

	public void BlockCutscene(bool blockStatus)
	{
		isBlocked = blockStatus;
	}

	public void PlayLightAnimation()
	{
		LightAnimation().Forget();
	}

	private async UniTask LightAnimation()
	{
		var time = 0f;
		while (time < _duration)
		{
			time += Time.deltaTime;
			// Clamping makes the last frame land exactly on the target intensity; a _duration of 0
			// or less skips the loop.
			var lerpT = Mathf.Clamp01(time / _duration);
			_targetLight.intensity = Mathf.Lerp(0, _targetIntensity, lerpT);
			await UniTask.Yield();
		}
	}

	private void Update()
	{
		if (!hasStarted)
			return;

		if (delayTimer <= 0f)
		{
			// Checked every frame after the delay, so lifting the block later still starts the
			// cutscene.
			if (!_KnockOutCutscene.activeSelf && !isBlocked)
			{
				_KnockOutCutscene.SetActive(true);
			}
		}
		else
		{
			delayTimer -= Time.deltaTime;
		}
	}
}
