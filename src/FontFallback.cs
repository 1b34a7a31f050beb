/*
 * Each frame uses _mainFont if it has every character of the text, or else the first fallback that
 * does; if none match, the font stays.
 */
using TMPro;
using UnityEngine;

public class FontFallback : MonoBehaviour
{
	private TMP_Text text;

	public TMP_FontAsset _mainFont;

	public TMP_FontAsset[] _fallbacks;

	private void OnEnable()
	{
		text = GetComponent<TMP_Text>();
	}

	private void Update()
	{
		if (_mainFont.HasCharacters(text.text))
		{
			text.font = _mainFont;
			return;
		}
		for (int i = 0; i < _fallbacks.Length; i++)
		{
			if (_fallbacks[i].HasCharacters(text.text))
			{
				text.font = _fallbacks[i];
				break;
			}
		}
	}
}
