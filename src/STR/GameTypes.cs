/*
 * Story chapters with an Invalid sentinel, menu destinations and combinable scene-load flags.
 */
using System;

namespace STR
{
    public enum GameStoryChapter
    {
        Invalid = -1,

        Day = 0,

        Dusk = 1,

        Night = 2,

        NightmareCollect = 3,

        NightmareVersus = 4,

        /// <summary>
        /// Count is 5, one past NightmareVersus, which matches the number of real chapters.
        /// </summary>
        Count = 5
    }

    public enum MenuDestination
    {
        Normal,

        ArcadeScoreCounting
    }

    [Flags]
    public enum SceneLoadFlags
    {
        None = 0,

        IgnoreLoaded = 1 << 0,

        DestroyPlayer = 1 << 1
    }
}
