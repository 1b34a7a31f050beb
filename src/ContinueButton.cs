/*
 * Opens the most recently played level; the button is locked when that level is the menu, and one
 * click disables it so the load starts once.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using STR;

public class ContinueButton : MonoBehaviour
{
    [SerializeField] private Button2 _button;

    void Start()
    {
        _button._lock = GameState.gameplay.latestPlayedLevel == GameLevel.Menu ? true : false;
        _button.onClick.AddListener(delegate
        {
            GameSceneManager.LoadScenesWithFade(GameState.gameplay.latestPlayedLevel).Forget();
            _button.interactable = false;
        });

    }
}
