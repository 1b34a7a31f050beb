/*
 * Makes a Light flicker and bob. It samples a Cinemachine noise profile over accumulated time,
 * using the y channel as the light intensity and the x channel as a vertical offset from the
 * starting position.
 */
using Cinemachine;
using UnityEngine;

public class CampfireLight : MonoBehaviour
{
    public NoiseSettings _intensityNoise;
    /// <summary>
    /// Taken from this GameObject in Start, so a Light component must be on the same object.
    /// </summary>
    Light lightComponent;
    private Vector3 originalPosition;
    /// <summary>
    /// Despite its name, this holds the total time elapsed, which is used as the noise sample time.
    /// </summary>
    private float deltaTime;
    
    // Start is called before the first frame update
    void Start()
    {
        lightComponent = GetComponent<Light>();
        originalPosition = lightComponent.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        deltaTime += Time.deltaTime;
        float intensity = NoiseSettings.GetCombinedFilterResults(_intensityNoise.PositionNoise, deltaTime, Vector3.zero).y;
        // The noise value is used directly as the intensity, so the profile's amplitudes set the
        // brightness range.
        lightComponent.intensity = intensity;
        float postion = NoiseSettings.GetCombinedFilterResults(_intensityNoise.PositionNoise, deltaTime, Vector3.zero).x;
        lightComponent.transform.position =  originalPosition + new Vector3(0f, postion, 0f);
    }
}
