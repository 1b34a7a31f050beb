/*
 * On scene wake, records `_level` as the last level played, derives its chapter and raises the
 * stored maximum chapter if needed, then saves campaign progress to disk.
 */
using UnityEngine;
using STR;

public class LevelSetter : MonoBehaviour
{
    public GameLevel _level;

    private void Awake()
    {
        GameState.gameplay.SetLastLevel(_level);        
        GameState.gameplay.chapter = GameLevelUtility.ChapterFromLevel(_level);
        GameState.gameplay.TrySetMaxChapter(GameState.gameplay.chapter);
        GameState.SaveCampaignProgressToDisk();
    }
}
