/*
 * Fades a full-screen white image in as the player nears this door while facing against its
 * forward direction. When the alpha reaches 0.99, it teleports the player, stops the red-light
 * game, fades the white back out over one second and disables itself.
 */
using System.Collections;
using SysaNex;
using UnityEngine;
using UnityEngine.UI;

public class WhiteDoor : MonoBehaviour
{
    [Space(10)]
    [Tooltip("Minimal distance to start the effect")]
    public float m_MinDistance = 1f;
    [Tooltip("Distance at which effect has full force")]
    public float m_EndDistance = .3f;
    
    public Transform m_TeleportPoint;
    public RedLightGreenLight m_RedLightGreenLight;

    private Collider doorCollider;
    private Image whiteScreen;
    private Color screenColor;

    private float distanceMultiplier;
    private float dotProductMultiplier;
    private float whiteScreenMultiplier;

    private void Start()
    {
        doorCollider = GetComponent<Collider>();
        whiteScreen = WhiteScreen.instance._whiteScreen;   
    }

    private void Update()
    {
        float distance = Vector3.Distance(doorCollider.ClosestPoint(Player.Instance.transform.position), Player.Instance.transform.position);
        // Gives 1 at m_EndDistance or closer and 0 at m_MinDistance or farther, because
        // InverseLerp clamps to 0..1. With the defaults of 1 and 0.3, a distance of 0.65 gives 1 -
        // 0.35/0.7 = 0.5.
        distanceMultiplier = Mathf.InverseLerp(0f, 1f, 1f - (distance - m_EndDistance) / (m_MinDistance - m_EndDistance));
        float dotProduct = Vector3.Dot(transform.forward, Player.Instance.transform.forward);
        // Only a negative dot product counts, meaning the player faces opposite the door's forward
        // direction. Facing straight at it gives 1.
        dotProductMultiplier = dotProduct < 0 ? Mathf.Abs(dotProduct) : 0;
        
        // Combines the two values as a*b/(a+b-a*b), which reaches 1 only when both are 1. For
        // example, 0.5 and 1 give 0.5, and 0.5 and 0.5 give 0.25/0.75 ≈ 0.33. The zero check
        // avoids 0/0.
        whiteScreenMultiplier = distanceMultiplier * dotProductMultiplier == 0 ? 0 : (distanceMultiplier * dotProductMultiplier) / (distanceMultiplier + dotProductMultiplier - (distanceMultiplier * dotProductMultiplier));
        
        screenColor = whiteScreen.color;
        screenColor.a = whiteScreenMultiplier;
        whiteScreen.color = screenColor;

        if (whiteScreenMultiplier >= .99)
        {
            Player.Instance.Motor.SetPosition(m_TeleportPoint.position);
            Player.Instance.transform.rotation = m_TeleportPoint.rotation;
            m_RedLightGreenLight?.Stop();
            StartCoroutine(FadeOut(1));
            // Disabling the component stops Update, but the FadeOut coroutine keeps running.
            enabled = false;
        }
    }

    private IEnumerator FadeOut(float duration)
    {
        float time = 0;
        screenColor = whiteScreen.color;
        while (time < duration)
        {
            screenColor.a = Mathf.Lerp(1, 0, time / duration);
            whiteScreen.color = screenColor;
            time += Time.deltaTime;
            yield return null;
        }

        // The loop ends before t reaches 1, so the alpha is set to exactly 0 here.
        screenColor.a = 0;
        whiteScreen.color = screenColor;
    }
}
