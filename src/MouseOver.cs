/*
 * Tints this object's TextMeshPro text with m_HoverColor while the pointer is over it. The color
 * read in Awake is restored on exit and on disable, so text hidden mid-hover comes back in its
 * normal color.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Color m_HoverColor = Color.blue;
    private TMP_Text text;
    private Color basicColor;
    
    void Awake()
    {
        text = GetComponent<TMP_Text>();
        basicColor = text.color;
    }

    void OnDisable()
    {
        text.color = basicColor;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.color = m_HoverColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.color = basicColor;
    }
}
