/*
 * A UI button that puts the OS user name into its label and returns to the menu scene on a right
 * click.
 */
using Cysharp.Threading.Tasks;
using STR;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BetaStupidTester : Button
{
    public TMP_Text _txt;

    protected override void Awake()
    {
        base.Awake();
        // Selectables also run Awake in edit mode, and this guard keeps those calls from rewriting
        // the saved "{0}" text.
        if (Application.isPlaying)
        {
            _txt.text = _txt.text.Replace("{0}", System.Environment.UserName);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // base.OnPointerClick is not called, so the inherited onClick never fires. Only a right
        // click does anything.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            GameSceneManager.LoadScenesWithFade(GameLevel.Menu).Forget();
        }
    }
}
