/*
 * Lists the game's scenes as numbered levels and provides helpers that convert between levels and
 * story chapters, test level ranges and give display names for chapters. Range checks compare the
 * numeric values directly, so the order of the enum matters.
 */
using System;
using STR;

/// <summary>
/// Indexes every scene that will be loaded into the game
/// </summary>
public enum GameLevel
{
    /// <summary>
    /// === Hideout ===
    /// </summary>
    Menu                = 0,
    /// <summary>
    /// The Day, Dusk and Night hideout and mainland levels are grouped by chapter in
    /// ChapterFromLevel.
    /// </summary>
    HideoutDay          = 1,
    MainlandDay         = 2,
    HideoutDusk         = 3,
    MainlandDusk        = 4,
    StorageBasementDusk = 5,
    HideoutNight        = 6,
    MainlandNight       = 7,

    /// <summary>
    /// === Minigames ===
    /// </summary>
    MinigameGreenRedLight    = 8,
    MainlandNightCollect     = 9,
    MinigameCollect          = 10,
    MainlandVersus           = 11,

    /// <summary>
    /// === Credits ===
    /// </summary>
    Epilogue = 12,


    /// <summary>
    /// === Arcade ===
    /// </summary>
    ArcadeDay = 13,
    /// <summary>
    /// The arcade levels must stay contiguous and numbered above Epilogue, because IsArcade checks
    /// the range 13 to 15 and IsValidLevel stops at Epilogue.
    /// </summary>
    ArcadeDusk = 14,
    ArcadeNight = 15,
}

namespace STR
{
    public static class GameLevelUtility
    {
        /// <summary>
        /// Gives the entry level for each playable chapter. Invalid and any other value throw.
        /// </summary>
        public static GameLevel LevelFromChapter(GameStoryChapter chapter)
        {
            return chapter switch
            {
                GameStoryChapter.Day => GameLevel.HideoutDay,
                GameStoryChapter.Dusk => GameLevel.HideoutDusk,
                GameStoryChapter.Night => GameLevel.HideoutNight,

                GameStoryChapter.NightmareCollect => GameLevel.MinigameGreenRedLight,
                GameStoryChapter.NightmareVersus  => GameLevel.MinigameCollect,

                _ => throw new ArgumentOutOfRangeException(nameof(chapter), chapter, null),
            };
        }

        /// <summary>
        /// Accepts levels 1 to 12 only, which leaves out Menu and all three arcade levels.
        /// </summary>
        public static bool IsValidLevel(this GameLevel level)
        {
            return level > 0 && level <= GameLevel.Epilogue;
        }

        /// <summary>
        /// Returns a fixed English label, and "Invalid" for anything else.
        /// </summary>
        public static string ToNiceString(this GameStoryChapter chapter)
        {
            switch (chapter)
            {
                case GameStoryChapter.Day: return "Day";
                case GameStoryChapter.Dusk: return "Dusk";
                case GameStoryChapter.Night: return "Night";

                case GameStoryChapter.NightmareCollect: return "Nightmare I";
                case GameStoryChapter.NightmareVersus: return "Nightmare II";
                default:
                    return "Invalid";
            }
        }

        /// <summary>
        /// Gives a localization id and an optional format string for the caller to combine. For
        /// example, NightmareVersus yields "UI_CHAP_NIGHTMARE" with "{0} II". Invalid leaves both
        /// strings empty, and undefined values throw.
        /// </summary>
        public static void GetLocalizedNames(this GameStoryChapter chapter, out string id, out string format)
        {
            format = "";
            id     = "";
            switch (chapter)
            {
                case GameStoryChapter.Day: id = "UI_CHAP_DAY"; break;
                case GameStoryChapter.Dusk: id = "UI_CHAP_DUSK"; break;
                case GameStoryChapter.Night: id = "UI_CHAP_NIGHT"; break;
                case GameStoryChapter.NightmareCollect:
                    id     = "UI_CHAP_NIGHTMARE";
                    format = "{0} I";
                    break;
                case GameStoryChapter.NightmareVersus:
                    id     = "UI_CHAP_NIGHTMARE";
                    format = "{0} II";
                    break;
                case GameStoryChapter.Invalid: break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(chapter), chapter, null);
            }
        }

        public static bool IsArcade(this GameLevel level)
        {
            return level >= GameLevel.ArcadeDay && level <= GameLevel.ArcadeNight;
        }
        
        /// <summary>
        /// Menu, Epilogue, the arcade levels and undefined values all map to Invalid.
        /// </summary>
        public static GameStoryChapter ChapterFromLevel(GameLevel level)
        {
            switch (level)
            {
                case GameLevel.Menu: break;

                case GameLevel.HideoutDay:
                case GameLevel.MainlandDay:
                    return GameStoryChapter.Day;
                
                case GameLevel.HideoutDusk:
                case GameLevel.StorageBasementDusk:
                case GameLevel.MainlandDusk:
                    return GameStoryChapter.Dusk;
                
                case GameLevel.HideoutNight:
                case GameLevel.MainlandNight:
                    return GameStoryChapter.Night;
                
                case GameLevel.MinigameGreenRedLight:
                case GameLevel.MainlandNightCollect:
                    return GameStoryChapter.NightmareCollect;

                case GameLevel.MinigameCollect:
                case GameLevel.MainlandVersus:
                    return GameStoryChapter.NightmareVersus;

                case GameLevel.Epilogue: break;
                
                case GameLevel.ArcadeDay:
                case GameLevel.ArcadeDusk:
                case GameLevel.ArcadeNight:
                    break;
            }

            return GameStoryChapter.Invalid;
        }

        /// <summary>
        /// Works like ChapterFromLevel, except that all three arcade levels fall into the Night
        /// group.
        /// </summary>
        public static GameStoryChapter TimeOfDayFromLevel(GameLevel level)
        {
            switch (level)
            {
                case GameLevel.Menu: break;

                case GameLevel.HideoutDay:
                case GameLevel.MainlandDay:
                    return GameStoryChapter.Day;
                
                case GameLevel.HideoutDusk:
                case GameLevel.StorageBasementDusk:
                case GameLevel.MainlandDusk:
                    return GameStoryChapter.Dusk;
                
                case GameLevel.HideoutNight:
                case GameLevel.MainlandNight:
                
                case GameLevel.ArcadeDay:
                case GameLevel.ArcadeDusk:
                case GameLevel.ArcadeNight:
                    return GameStoryChapter.Night;
                
                case GameLevel.MinigameGreenRedLight:
                case GameLevel.MainlandNightCollect:
                    return GameStoryChapter.NightmareCollect;

                case GameLevel.MinigameCollect:
                case GameLevel.MainlandVersus:
                    return GameStoryChapter.NightmareVersus;

                case GameLevel.Epilogue: break;
            }

            return GameStoryChapter.Invalid;
        }
    }
}
