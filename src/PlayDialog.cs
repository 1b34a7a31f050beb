/*
 * Wraps Dialogue.Play in a public instance method that takes the dialogue element to start.
 */
using UnityEngine;

public class PlayDialog : MonoBehaviour
{
    public void StartDialog(ExcelElement dialogElement)
    {
        Dialogue.Play(dialogElement);
    }
}
