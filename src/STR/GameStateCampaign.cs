/*
 * Stores campaign progress that GameState saves and loads as JSON: current and latest story level,
 * the extras flag, chapter progress and arcade state.
 */
using UnityEngine;

namespace STR
{
    [System.Serializable]
    public class GameStateCampaign : ScriptableObject
    {
        public GameLevel level;
        public GameLevel latestPlayedLevel;
        
        public bool unlockExtras;

        public GameStoryChapter maxChapter;
        public GameStoryChapter chapter = GameStoryChapter.Invalid;
        
        public GameStateArcade arcade = new GameStateArcade();

        /// <summary>
        /// Always updates level, but updates latestPlayedLevel only for levels that map to a valid
        /// story chapter.
        /// </summary>
        public void SetLastLevel(GameLevel lvl)
        {
            level = lvl;
            
            if (GameLevelUtility.ChapterFromLevel(lvl) != GameStoryChapter.Invalid)
                latestPlayedLevel = lvl;
        }

        /// <summary>
        /// maxChapter only ever rises; given chapter 2 while it holds 3, it stays 3.
        /// </summary>
        public void TrySetMaxChapter(GameStoryChapter chapter)
        {
            maxChapter = (GameStoryChapter)Mathf.Max((int)chapter, (int)maxChapter);
        }
    }
}
