/*
 * Holds a sprite set in the inspector and does nothing else.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ExtractTexture : MonoBehaviour
{
    public Sprite _sprite;
}
