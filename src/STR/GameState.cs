/*
 * Holds the game's global static state: campaign progress and user settings as ScriptableObjects
 * saved as JSON under persistentDataPath, plus a per-frame ghost block and menu and arcade fields.
 * Before the first scene loads, InitGameState creates the defaults, then loads any existing files
 * or writes new ones, and applies graphics settings. Loading swaps the static reference for a
 * fresh copy overwritten from JSON. Saving snapshots the object, serializes it on the thread pool,
 * and uses a per-path sequence number so a save superseded by a newer one is not written.
 */
using System;
using Cysharp.Threading.Tasks;
using Unity.Burst;
using UnityEngine;

namespace STR
{
    public class GameState
    {
        public static int blockGhostsFrame = 0;

        /// <summary>
        /// Blocks ghosts through the next frame. Called at frame 100, it sets 101, so
        /// GhostIsBlocked is true at frames 100 and 101 and, other conditions aside, false from
        /// 102.
        /// </summary>
        public static void BlockGhosts()
        {
            blockGhostsFrame = Time.frameCount + 1;
        }
        
        public static bool GhostIsBlocked(UnityEngine.Object obj)
        {
            // Blocked when the object is destroyed or null, within the block window, with no
            // player, with the player's health at zero or below, or during a scene load.
            return !obj || Time.frameCount <= blockGhostsFrame || !Player.Instance || Player.Instance.Health.currentHealth <= 0 || GameSceneManager.IsLoading;
        }

        public static string campaignSavePath, settingsSavePath;
        
        public static GameStateCampaign gameplay;
        public static GameStateSettings userSettings;

        public static ArcadeReport lastArcadeReport = new ArcadeReport();

        public static MenuDestination menuDestination;

        /// <summary>
        /// Keeps these runtime-created objects from being freed when unused assets are unloaded.
        /// </summary>
        public const HideFlags DontUnloadInBuild = HideFlags.DontUnloadUnusedAsset;
        
        [BurstCompile]
        public static void GetSystemInfoBurst(out int avx, out int avx2, out int bmi1)
        {
            avx  = Unity.Burst.Intrinsics.X86.Avx.IsAvxSupported ? 1 : 0;
            avx2 = Unity.Burst.Intrinsics.X86.Avx2.IsAvx2Supported ? 1 : 0;
            bmi1 = Unity.Burst.Intrinsics.X86.Bmi1.IsBmi1Supported ? 1 : 0;
        }
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void InitGameState()
        {
            campaignSavePath = GetCampaignSavePath();
            settingsSavePath = GetSettingsSavePath();
            
            bool hasSavedProgress = System.IO.File.Exists(campaignSavePath);
            bool hasSavedSettings = System.IO.File.Exists(settingsSavePath);

            // Recorded before anything below can create the settings file.
            wasMissingSettingsFile = !hasSavedSettings;

            // Defaults are created first so LoadObject has an object to copy, and fields missing
            // from the JSON keep their default values.
            userSettings = GameStateSettings.CreateDefault();

            gameplay = ScriptableObject.CreateInstance<GameStateCampaign>();

            userSettings.hideFlags |= DontUnloadInBuild;
            gameplay.hideFlags |= DontUnloadInBuild;
            
            if (hasSavedSettings)
                LoadUserSettings();

            if (!hasSavedSettings)
            {
                SysaNex.Debugging.DevConsole.Print("User settings file does not exist, creating new");
                SaveUserSettingsToDisk();
            }

            // Graphics settings are applied only in play mode, after any saved settings have been
            // loaded.
            if (Application.isPlaying)
                GameGraphics.ApplyAllSettings();

            if (hasSavedProgress)
            {
                LoadCampaignProgress();
                return;
            }

            SysaNex.Debugging.DevConsole.Print("Campaign progress file does not exist, creating new");
            SaveCampaignProgressToDisk();
        }
        
        public static bool wasMissingSettingsFile;

        public static void LoadCampaignProgress()
        {
            LoadObject(ref gameplay, campaignSavePath);
        }
        
        public static void LoadUserSettings()
        {
            // Recreates the defaults if the object is null or destroyed, since LoadObject needs it
            // as a template.
            if (!userSettings)
                userSettings = GameStateSettings.CreateDefault();

            LoadObject(ref userSettings, settingsSavePath);
        }

        static string GetSettingsSavePath()
        {
            return Application.persistentDataPath + "/settings.json";
        }
        
        static string GetCampaignSavePath()
        {
            return Application.persistentDataPath + "/save.json";
        }
        
        public static void SaveCampaignProgressToDisk()
        {
            // The caller does not wait for the file to be written.
            SaveObject(gameplay, campaignSavePath, false).Forget();
        }
        
        public static void SaveUserSettingsToDisk()
        {
            // Stamps the running version before each save; settings are written pretty-printed,
            // while campaign progress is written compact.
            userSettings.version = Application.version;
            SaveObject(userSettings, settingsSavePath, true).Forget();
        }

        /// <summary>
        /// Copies the current object and overwrites the copy from JSON, then replaces the reference
        /// only on success. A missing file or an exception leaves obj unchanged and returns false.
        /// </summary>
        static bool LoadObject<T>(ref T obj, string path) where T : ScriptableObject
        {
            if (!System.IO.File.Exists(path))
                return false;
            
            try
            {
                string json = System.IO.File.ReadAllText(path);
                
                var newObj = UnityEngine.Object.Instantiate(obj);
                JsonUtility.FromJsonOverwrite(json, newObj);

                obj = newObj;
                
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);

                return false;
            }
        }

        static readonly object saveLock = new object();
        static readonly System.Collections.Generic.Dictionary<string, int> saveSequence = new System.Collections.Generic.Dictionary<string, int>();

        static async UniTask SaveObject(ScriptableObject obj, string path, bool pretty)
        {
            if (!obj)
            {
                Debug.LogError("Trying to save null object to disk, aborting");
                return;
            }
            
            // The snapshot is taken on the calling thread, so later edits to obj do not change
            // what this call writes.
            var copy = UnityEngine.Object.Instantiate(obj);

            int seq;
            lock (saveLock)
            {
                // Each save to a path gets the next number. If two saves are in flight with
                // numbers 1 and 2, save 1 sees the counter at 2 and skips its write, and only save
                // 2's JSON reaches the file.
                saveSequence.TryGetValue(path, out seq);
                saveSequence[path] = ++seq;
            }

            // Serialization and the file write run on the thread pool.
            await UniTask.SwitchToThreadPool();

            var json = JsonUtility.ToJson(copy, pretty);
            lock (saveLock)
            {
                if (saveSequence[path] == seq)
                    System.IO.File.WriteAllText(path, json);
            }
        }
    }
}
