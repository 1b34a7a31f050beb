/*
 * Writes a slider value into a text with _format, or with plain conversion when the format is
 * blank. The invariant culture gives "0.4" for 0.42 with "0.0" in every locale.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SliderValueDisplay : MonoBehaviour
{
	public string _format;

	public TMP_Text _text;

	private void OnEnable()
	{
		if (TryGetComponent<Slider>(out var component))
		{
			SetText(component.value);
		}
	}

	public void SetText(float value)
	{
		string text = (string.IsNullOrWhiteSpace(_format) ? value.ToString(CultureInfo.InvariantCulture) : value.ToString(_format, CultureInfo.InvariantCulture));
		_text.text = text;
	}
}
