/*
 * Shows one picture from a list at a time and steps through the list with next and previous
 * buttons, hiding whichever button would move past either end.
 */
using System.Collections.Generic;
using UnityEngine;

public class CyclePictures : MonoBehaviour
{
    public List<GameObject> _pictures = new();
    public GameObject _nextButton;
    public GameObject _prevButton;

    private int picIndex;

    private void Start()
    {
        _prevButton.SetActive(false);

        ChangePicture();
    }

    public void Next()
    {
        picIndex++;
        _prevButton.SetActive(true);

        // With three pictures, moving from index 1 to 2 meets 2 >= 2 and hides the next button.
        if (picIndex >= _pictures.Count - 1)
        {
            _nextButton.SetActive(false);
        }

        ChangePicture();
    }

    public void Previous()
    {
        picIndex--;
        _nextButton.SetActive(true);

        if (picIndex <= 0)
        {
            _prevButton.SetActive(false);
        }

        ChangePicture();
    }

    /// <summary>
    /// Hides every picture, then shows only the one at picIndex.
    /// </summary>
    private void ChangePicture()
    {
        for (int i = 0; i < _pictures.Count; ++i)
        {
            _pictures[i].SetActive(false);
        }

        _pictures[picIndex].SetActive(true);
    }
}
