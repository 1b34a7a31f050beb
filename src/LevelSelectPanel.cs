/*
 * Builds one button per story chapter, from Day up to the highest chapter reached. In the editor
 * with _unlockAllInEditor set, it goes up to NightmareVersus. The loop relies on the chapter enum
 * values being in order. Each button loads its chapter's level with a fade and shows a localized
 * name.
 */
using Cysharp.Threading.Tasks;
using SysaNex;
using STR;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectPanel : MonoBehaviour
{
	[SerializeField]
	private bool _unlockAllInEditor;

	[SerializeField]
	private Button _buttonPrefab;

	[SerializeField]
	private Button _backButton;

	private void Awake()
	{
		GameStoryChapter gameStoryChapter = ((Application.isEditor && _unlockAllInEditor) ? GameStoryChapter.NightmareVersus : GameState.gameplay.maxChapter);
		for (GameStoryChapter gameStoryChapter2 = GameStoryChapter.Day; gameStoryChapter2 <= gameStoryChapter; gameStoryChapter2++)
		{
			Button button = Object.Instantiate(_buttonPrefab, base.transform);
			button.gameObject.SetActive(value: true);
			// A copy made per iteration, so each click handler captures its own chapter.
			GameStoryChapter chapter = gameStoryChapter2;
			button.onClick.AddListener(delegate
			{
				GameSceneManager.LoadScenesWithFade(GameLevelUtility.LevelFromChapter(chapter), 1f, 1f).Forget();
			});
			LocalizeLabel componentInChildren = button.GetComponentInChildren<LocalizeLabel>();
			GameLevelUtility.GetLocalizedNames(gameStoryChapter2, out var wordKey, out componentInChildren._format);
			componentInChildren._label = Localization.FindElement(wordKey, null);
			componentInChildren.Refresh();
		}
		_backButton.transform.SetAsLastSibling();
	}
}
