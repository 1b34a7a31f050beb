/*
 * Applies _scale to both the width and height of scalable buffers every frame, so 0.5 halves both.
 */
using UnityEngine;

public class ResolutionScaling : MonoBehaviour
{
    [Range(0f, 1f)]
    public float _scale = 1f;

    private void Update()
    {
        ScalableBufferManager.ResizeBuffers(_scale, _scale);
    }
}
