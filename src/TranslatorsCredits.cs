/*
 * Adds one credit entry per distinct non-empty translator credit, taking the first language that
 * lists it. Beside it, shows the first space-separated word of that language's native name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TranslatorsCredits : MonoBehaviour
{
	public string _format;

	public TMPro.TMP_Text _text;

	public TMPro.TMP_Text _nativs;

	public int _alignLeft;

	public int _alignRight;

	public Transform _verticalLayout;

	public CreditElement _prefab;

	private void Start()
	{
		LanguageDescriptor[] languages = Localization.Load()._languages;
		List<string> list = new List<string>();
		for (int i = 0; i < languages.Length; i++)
		{
			LanguageDescriptor languageDescriptor = languages[i];
			if (!string.IsNullOrEmpty(languageDescriptor.credit) && !list.Contains(languageDescriptor.credit))
			{
				list.Add(languageDescriptor.credit);
				string text = languageDescriptor.nativeName.Split(' ')[0];
				CreditElement creditElement = Object.Instantiate(_prefab, _verticalLayout);
				creditElement._credit.text = languageDescriptor.credit + " -\n";
				creditElement._native.text = " " + text + "\n";
				// Activating each copy shows it even when the prefab itself is inactive.
				creditElement.gameObject.SetActive(value: true);
			}
		}
	}
}
