/*
 * Keeps one static instance that runs a datamosh transition: full opacity for the first third of
 * the duration, then the DatamoshFadeOut event, then a linear fade to zero over the remaining two
 * thirds before the effect is disabled. A 3 second duration gives 1 second held and 2 seconds of
 * fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DatamoshCoroutine : MonoBehaviour
{
	public Datamosh m_DatamoshScript;

	public static DatamoshCoroutine Instance;

	public event UnityAction DatamoshFadeOut;


	// Use this for initialization
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			// A second instance removes only this component, not its GameObject.
			Destroy(this);
		}
		else
		{
			Instance = this;
		}

		if (!m_DatamoshScript) { return; }
		m_DatamoshScript.enabled = false;
	}

	public void PlayDatamosh(float duration)
	{
		StartCoroutine(DatamoshTransition(duration));
	}

	/// <summary>
	/// Runs datamosh transition coroutine.
	/// </summary>
	/// <returns>Datamosh transition.</returns>
	/// <param name="duration">Duration of datamosh.</param>
	IEnumerator DatamoshTransition(float duration)
	{
		m_DatamoshScript.enabled = true;
		m_DatamoshScript.Opacity = 1;

		yield return new WaitForSeconds(duration * 1f/3f);

		DatamoshFadeOut?.Invoke();

		float time = 0;
		while (time < duration * 2f / 3f)
		{
			m_DatamoshScript.Opacity = Mathf.Lerp(1, 0, time / (duration * 2f / 3f));
			time += Time.deltaTime;
			yield return null;
		}

		m_DatamoshScript.enabled = false;
	}

}
