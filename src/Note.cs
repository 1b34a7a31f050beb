/*
 * Captures the object's starting world position once and holds an ExcelElement reference.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    public Vector3 noteDefaultPosition { get; private set; }
    public ExcelElement _transcriptionElement;

    private void Start()
    {
        noteDefaultPosition = transform.position;
    }
}
