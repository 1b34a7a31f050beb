/*
 * Scales a light's intensity by the player's distance, from zero up to the intensity it had at
 * start. With `_minFadeDistance` 5 and `_maxFadeDistance` 10, the light is off at a distance of 10
 * or less and reaches full strength at 15 or more.
 */
using UnityEngine;

public class FakeLight : MonoBehaviour
{
    public float _minFadeDistance;
    public float _maxFadeDistance;

    Light lightComponent;
    float startIntensity;

    void Start()
    {
        lightComponent = GetComponent<Light>();
        startIntensity = lightComponent.intensity;
    }

    void Update()
    {
        float dist = Vector3.Distance(Player.Instance.transform.position, transform.position);
        float t = Mathf.InverseLerp(0, 1, (dist - _maxFadeDistance) / (_maxFadeDistance - _minFadeDistance));
        lightComponent.intensity = startIntensity * t;
    }
}
