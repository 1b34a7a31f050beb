/*
 * Scene-level manager that sets up AI actors for the chosen game mode and periodically spawns a
 * figure prefab behind the player. Update accumulates time and, each time it passes the next
 * threshold, calls FigureAppearance and pushes the threshold forward by a random interval from
 * m_SpawnRange. Instance finds the manager lazily, and Awake removes any second copy.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using STR.AI;
using STR.AI2;
using STR.Sessions;


public class GameManager : MonoBehaviour
{
    public float m_SpawnDistance = 36.0f;
    [Range(0f, 360f)]
    public float m_MaxSpawnAngle = 120f;

    [Header("Figure")]
    public GameObject m_FigurePrefab;
    public Vector2 m_SpawnRange;


    [Header("LaaLaa")]
    public GameObject m_LaaLaaAI;

    private float currentTime = 0.0f;
    private float nextFigure;

    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            if (!_instance)
            {
                // The lookup happens only when no instance is cached; if none is found, the getter
                // logs a warning and returns null.
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;

                if (!_instance)
                {
                    Debug.LogWarning("Game Manager is not present on scene");
                }
            }

            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    private void Awake()
    {
        if (_instance && _instance != this)
        {
            Debug.Log("GameManager already exists on scene, destroying self");
            // Only this component is destroyed, not its GameObject; the return keeps a duplicate
            // from overwriting _instance.
            Destroy(this);
            return;
        }

        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        DeathScreenGUI.Hide();
        // Removes one pause block on scene start; RemovePauseBlock ignores the call when the count
        // is already zero.
        GameTime.RemovePauseBlock();

        nextFigure = Random.Range(m_SpawnRange.x, m_SpawnRange.y);

        var vs = STR.Sessions.GameSession.Instance.CurrentSettings.GameMode == GameModes.Versus;
        // TinkyAI is switched off in Ambient and Versus, while CollectAI is active only in Versus.
        if (STR.Sessions.GameSession.Instance.CurrentSettings.GameMode == GameModes.Ambient || vs)
        {
            STR.AI2.TinkyAI.Instance?.gameObject.SetActive(false);
        }
        CollectAI.Instance?.gameObject.SetActive(vs);

        if(m_LaaLaaAI)
            m_LaaLaaAI.SetActive(GameSession.Instance.EnableLaaLaa);
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;

        if (currentTime > nextFigure)
        {
            FigureAppearance();
            // The next time is added to the old threshold rather than to currentTime, so intervals
            // do not drift after a long frame.
            nextFigure += Random.Range(m_SpawnRange.x, m_SpawnRange.y);
        }
    }

    Vector3 GetPosition()
    {
        // The player's forward is rotated about the up axis by a random angle in ±m_MaxSpawnAngle.
        // Subtracting it puts the spawn behind the player: at angle 0 the point is exactly 36
        // units straight back.
        Vector3 spawnDirection = Quaternion.AngleAxis(Random.Range(-m_MaxSpawnAngle, m_MaxSpawnAngle), Vector3.up) * Player.Instance.transform.forward;
        return Player.Instance.transform.position - spawnDirection * m_SpawnDistance;
    }

    void FigureAppearance()
    {
        // A range narrower than one second, such as (5, 5.5), turns spawning off entirely,
        // although thresholds still advance.
        if (Mathf.Abs(m_SpawnRange.x - m_SpawnRange.y) < 1f)
        {
            return;
        }

        var goodefig = Instantiate(m_FigurePrefab, GetPosition(), m_FigurePrefab.transform.rotation);

        // Snaps the figure to the nearest nav mesh point within 10 units; if none is found, it
        // stays at the raw position.
        if (UnityEngine.AI.NavMesh.SamplePosition(goodefig.transform.position, out var hit, 10.0f, UnityEngine.AI.NavMesh.AllAreas))
        {
            goodefig.transform.position = hit.position;
        }
    }
}
