/*
 * Picks how many of the listed trees stay enabled from a per-chapter range, with arcade levels
 * always using the night range. It then disables randomly chosen trees until only that many
 * remain.
 */
using System.Collections.Generic;
using SysaNex;
using STR;
using UnityEngine;

public class FallingTreesInit : MonoBehaviour
{
    [SerializeField] private FallingTree[] m_Trees;

    [Space]
    [MinMax(0, 10)]
    [SerializeField] private Vector2Int _dayTreeCountRange = new Vector2Int(1, 3);
    [MinMax(0, 10)]
    [SerializeField] private Vector2Int _duskTreeCountRange = new Vector2Int(1, 3);
    [MinMax(0, 10)]
    [SerializeField] private Vector2Int _nightTreeCountRange = new Vector2Int(1, 3);

    int CountFallingTrees()
    {
        var timeOfDay = GameLevelUtility.TimeOfDayFromLevel(GameState.gameplay.level);
        if (GameLevelUtility.IsArcade(GameState.gameplay.level))
            timeOfDay = GameStoryChapter.Night;
        switch (timeOfDay)
        {
            // Random.Range on ints excludes the upper bound, so y + 1 makes it inclusive: a range
            // of (1, 3) yields 1, 2 or 3.
            case GameStoryChapter.Day: return Random.Range(_dayTreeCountRange.x, _dayTreeCountRange.y + 1);
            case GameStoryChapter.Night: return Random.Range(_nightTreeCountRange.x, _nightTreeCountRange.y + 1);
            case GameStoryChapter.Dusk: default: return Random.Range(_duskTreeCountRange.x, _duskTreeCountRange.y + 1);
        }
    }

    void Start()
    {
        var treesList = new List<FallingTree>(m_Trees);
        int treesToEnable = CountFallingTrees();
        // If the count reaches the list size, this is zero or negative and nothing is disabled.
        int treesToDisable = treesList.Count - treesToEnable;
        Debug.Log($"Attempts to enable '{treesToEnable}' trees, to disable: {treesToDisable}");
        for (int i = 0; i < treesToDisable; i++)
        {
            var idx = Random.Range(0, treesList.Count);
            // Removing the chosen tree keeps it from being picked twice; only its FallingTree
            // component is disabled.
            treesList[idx].enabled = false;
            treesList.RemoveAt(idx);
        }
    }
}
