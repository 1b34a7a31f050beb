/*
 * A silhouette figure picks a material by weighted chance, points its rig's aim constraints at the
 * player's camera holder and rebuilds the rig. Each frame it turns toward the player. After a
 * random standing time, or when the player touches it, it fades its material out and destroys
 * itself.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using Unity.Mathematics;

public class Figure : MonoBehaviour
{
    [Space(10.0f)]
    public float m_TurnSpeed = 5.0f;
    public float m_FadeOutDuration = 0.5f;
    public float m_StandingTimeMin = 10.0f;
    public float m_StandingTimeMax = 25.0f;

    private const float GOLDEN_RATIO = 1.618034f;
    /// <summary>
    /// Shared by all figures: the first draws a random value, and each later one adds the golden
    /// ratio and keeps the fraction. So 0.2 becomes 0.818 and then 0.436, spreading picks across
    /// [0, 1).
    /// </summary>
    private static float silhouetteRandom = float.NaN;
    private static readonly int Fade = Shader.PropertyToID("_Fade");

    /// <summary>
    /// The time to start fading; set to NaN once fading begins.
    /// </summary>
    private float timeOfDeath; 

    public List<Material> m_Silhouettes = new List<Material>();
    public bool m_NoLogic = false;

    public float[] m_Chances;

    private Rig _rig;
    private SkinnedMeshRenderer _meshRenderer;

    void Start()
    {
        timeOfDeath = Time.time + Random.Range(m_StandingTimeMin, m_StandingTimeMax);
        if (float.IsNaN(silhouetteRandom))
            silhouetteRandom = Random.Range(0f, 1f);
        else
            silhouetteRandom = math.frac(silhouetteRandom + GOLDEN_RATIO);

        float totalChance = 0f;

        for (int i = 0; i < m_Chances.Length; i++)
        {
            totalChance += m_Chances[i];
        }

        int silhouetteIndex = 0;

        // Dividing the first value on the list by the totalChance for the math to work
        m_Chances[0] /= totalChance;

        // m_Chances is turned into cumulative fractions in place: weights 1, 1, 2 give 0.25, 0.5,
        // 1.0, so a value of 0.6 selects index 2. Any value below 0.25 skips the loop and keeps
        // index 0.
        for (int i = 1; i < m_Chances.Length && silhouetteRandom >= m_Chances[0]; i++)
        {
            m_Chances[i] = m_Chances[i - 1] + (m_Chances[i] / totalChance);

            if (silhouetteRandom < m_Chances[i])
            {
                silhouetteIndex = i;
                break;
            }
        }

        _rig = GetComponentInChildren<Rig>();
        _meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        // The index wraps when there are fewer materials than chances.
        _meshRenderer.material = m_Silhouettes[silhouetteIndex % m_Silhouettes.Count];

        WeightedTransform headTransform = new WeightedTransform(Player.Instance.CameraHolder, 1);
        WeightedTransformArray arrayOfTransforms = new WeightedTransformArray() { headTransform };

        foreach (var constraint in _rig.GetComponentsInChildren<MultiAimConstraint>())
        {
            constraint.data.sourceObjects = arrayOfTransforms;
        }
        GetComponent<RigBuilder>().Build();
    }

    void Update()
    {
        Vector3 _Player = (Player.Instance.transform.position - transform.position).normalized;
        // Turns only when the player is more than about 57 degrees off the facing direction, and
        // only around the vertical axis.
        if (Vector3.Dot(_Player, transform.forward) < 0.55f)
        {
            var correctRotation = Quaternion.LookRotation(new Vector3(_Player.x, 0f, _Player.z));
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, correctRotation, m_TurnSpeed * Time.deltaTime);
        }

        // Called every frame once the time passes; the NaN set in FadeSilhouette makes the
        // comparison false afterwards.
        if (Time.time > timeOfDeath)
            FadeSilhouette().Forget();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
            FadeSilhouette().Forget();
    }

    private async UniTask FadeSilhouette()
    {
        // NaN marks a fade already running, so the trigger and the timer can't start a second one.
        if (float.IsNaN(timeOfDeath))
            return;
        timeOfDeath = float.NaN;

        float fadeValue = _meshRenderer.material.GetFloat(Fade);
        float elapsedTime = 0;
        while (elapsedTime < m_FadeOutDuration)
        {
            // Stops early if the renderer has been destroyed; the object is destroyed either way.
            if (!_meshRenderer)
                break;
            // Each frame lerps the current value toward 0 by elapsed / duration, so the fade
            // speeds up as it goes.
            fadeValue = Mathf.Lerp(fadeValue, 0, elapsedTime / m_FadeOutDuration);
            _meshRenderer.material.SetFloat(Fade, fadeValue);
            elapsedTime += Time.deltaTime;
            await UniTask.Yield();
        }
        Destroy(this.gameObject);
    }
}
