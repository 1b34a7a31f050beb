/*
 * Keeps keyboard or gamepad focus on a UI element. Each non-main stealer joins a static shared
 * list when enabled and takes focus at once. A main stealer checks every frame. When nothing is
 * selected, or the selection is inactive, it gives focus to the registered stealer with the
 * highest _priority. A stealer with a VerticalLayoutGroup focuses the first Selectable found in
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FocusStealer : MonoBehaviour
{
	public int _priority;

	public bool _mainStealer;

	private static List<FocusStealer> stealers = new List<FocusStealer>();

	private void Update()
	{
		if (_mainStealer && (!EventSystem.current.currentSelectedGameObject || !EventSystem.current.currentSelectedGameObject.activeInHierarchy) && stealers.Count > 0)
		{
			// The negated comparison sorts in descending order, so index 0 holds the highest
			// priority.
			stealers.Sort((FocusStealer c0, FocusStealer c1) => -c0._priority.CompareTo(c1._priority));
			stealers[0].Steal();
		}
	}

	private void OnEnable()
	{
		if (!_mainStealer)
		{
			stealers.Add(this);
			Steal();
		}
	}

	private void Steal()
	{
		if (TryGetComponent<VerticalLayoutGroup>(out var component))
		{
			Selectable componentInChildren = component.transform.GetComponentInChildren<Selectable>();
			if ((bool)componentInChildren)
			{
				EventSystem.current.SetSelectedGameObject(componentInChildren.gameObject);
			}
		}
		else
		{
			EventSystem.current.SetSelectedGameObject(base.gameObject);
		}
	}

	private void OnDisable()
	{
		if (!_mainStealer)
		{
			stealers.Remove(this);
		}
	}
}
