/*
 * A debug component where the [ key plays the first dialogue and the ] key plays the second.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class DialogueTest : MonoBehaviour
{
    public ExcelElement _dialogue1;
    public ExcelElement _dialogue2;

    private void Update()
    {
        if (Keyboard.current.leftBracketKey.wasPressedThisFrame)
        {
            Dialogue.Play(_dialogue1, 0f);
        }
        else if(Keyboard.current.rightBracketKey.wasPressedThisFrame)
        {
            Dialogue.Play(_dialogue2, 0f);
        }
    }
}
