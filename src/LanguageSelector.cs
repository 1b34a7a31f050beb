/*
 * Fills the sibling selector with the native names of the languages and switches the game language
 * when one is picked. The language with id "dg" is hidden until the NegativeScore2 arcade
 * achievement is set. The shown list keeps the filtered order, so selector indices match it.
 */
using System;
using System.Collections.Generic;
using STR;
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(HorizontalSelectorPanel))]
public class LanguageSelector : MonoBehaviour
{
	private HorizontalSelectorPanel selector;

	private List<LanguageDescriptor> shown;

	private void OnEnable()
	{
		selector = GetComponent<HorizontalSelectorPanel>();
		selector.OnSelectionChanged += ChangeLanguage;
		Refresh();
	}

	private void OnValidate()
	{
		Refresh();
	}

	private void Refresh()
	{
		selector = GetComponent<HorizontalSelectorPanel>();
		List<LanguageDescriptor> list = new List<LanguageDescriptor>(Localization.Load()._languages);
		for (int i = 0; i < list.Count; i++)
		{
			if (!GameState.gameplay.arcade.achievements.HasFlag(ArcadeAchievement.NegativeScore2) && list[i].id == "dg")
			{
				list.RemoveAt(i);
				break;
			}
		}
		string[] array = new string[list.Count];
		for (int j = 0; j < list.Count; j++)
		{
			array[j] = list[j].nativeName;
		}
		selector.SetOptions(array);
		shown = list;
		// Converts the active language's index in the full list into its index in the filtered
		// list by matching ids.
		int current = Localization.Load().IndexOf(Localization.Language);
		if (current >= 0)
		{
			string currentId = Localization.Load()._languages[current].id;
			current = list.FindIndex(d => d.id == currentId);
		}
		selector.SelectOption(current, silent: true);
	}

	private void OnDisable()
	{
		selector.OnSelectionChanged -= ChangeLanguage;
	}

	private void ChangeLanguage(int obj)
	{
		// The index is into the filtered language list shown in the selector.
		Localization.SetLanguage(shown[obj].id);
	}
}
