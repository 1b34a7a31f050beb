// The effects' part: the dialogue and subtitle HUD, the audio system in the menu and every level, the screamer manager
// and the datamosh in every level, and in HideoutDay the pieces a user reaches them by (DialogueTest keys, triggers, music, a zone).
using System;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        /// <summary>
        /// Wires the builders: the HUD goes into the PlayerGUI prefab and the datamosh into the
        /// MainCamera prefab. Every GameLevel gets an audio system, and every level but Menu also
        /// gets the screamer manager.
        /// </summary>
        static partial void RegisterEffects()
        {
            AddPrefabPart("Run/PlayerGUI", BuildEffectsHud);
            AddPrefabPart("Run/MainCamera", BuildDatamosh);
            // Enum.GetValues walks every GameLevel value, so a level added to the enum gets these
            // builders with no change here.
            foreach (GameLevel level in Enum.GetValues(typeof(GameLevel)))
            {
                AddScene(level.ToString(), BuildAudioSystem);
                if (level != GameLevel.Menu)
                    AddScene(level.ToString(), BuildLevelEffects);
            }
            // The test ground adds its own AudioDebugText, so HideoutDay shows the zone values
            // just as the menu does.
            AddScene("HideoutDay", BuildEffectsTestGround);
            // The menu's audio system shows that it runs on the text it looks for.
            AddScene("Menu", AudioDebugText);
        }

        /// <summary>
        /// Searches the camera's children, inactive ones too, for its Datamosh, so the camera
        /// prefab must hold one. The settings are filled first, then the reference is handed to a
        /// DatamoshCoroutine added to the camera itself.
        /// </summary>
        static void BuildDatamosh(GameObject cam)
        {
            var mosh = cam.GetComponentInChildren<Datamosh>(true);
            mosh._datamoshSnapshotRef = EventReference.Find("snapshot:/Datamosh");
            mosh._fadeOutTime = 1f;
            // The fast fade is 0.3, against 1 for the normal fade.
            mosh._fadeOutTimeFast = 0.3f;
            mosh._speedTolerance = 0.5f;
            cam.AddComponent<DatamoshCoroutine>().m_DatamoshScript = mosh;
        }

        static void BuildEffectsHud(GameObject gui)
        {
            // Each of these two HUD objects gets its own text child, named so the dialogue line
            // and its speaker stay apart.
            var dialogue = UI("Dialogue", gui.transform).AddComponent<Dialogue>();
            dialogue._text = Text(dialogue.transform, "DialogueText", "");
            dialogue._characterText = Text(dialogue.transform, "DialogueSpeaker", "");
            // The macro names "short" and "long" map to pauses of 0.25 and 1. These sit beside the
            // 0.2 punctuation pause and the 0.5 default pause below.
            dialogue._macros = new[] { new Dialogue.FloatMacro { macro = "short", value = 0.25f }, new Dialogue.FloatMacro { macro = "long", value = 1f } };
            dialogue._punctuationPause = 0.2f;
            dialogue._defaultPause = 0.5f;
            dialogue._defaultTypingSpeed = 30f;

            var subtitles = UI("Subtitles", gui.transform).AddComponent<SubtitleManager>();
            subtitles.SubtitlesTMP = Text(subtitles.transform, "SubtitleText", "");
        }

        /// <summary>
        /// Each clip carries only a name and a length, and nothing here loads video data.
        /// </summary>
        static VideoClip Clip(string name, double length) => new VideoClip { name = name, length = length };

        static void BuildAudioSystem()
        {
            var audio = Obj("AudioSystem", null).AddComponent<AudioSystem>();
            audio.m_SoundBus = "bus:/SFX";
            audio.m_MusicBus = "bus:/Music";
            audio._environmentBus = "bus:/Environment";
            // Music is the one bus left out of the pause list.
            audio.m_PauseBuses = new[] { "bus:/SFX", "bus:/Environment" };
        }

        // The text that AudioSystem writes its zone values to.
        static void AudioDebugText() => Text(UI("AudioDebug", null, typeof(Canvas)).transform, "DEBUG_TEXT", "");

        static void BuildLevelEffects()
        {
            var screamers = Obj("ScreamerManager", null).AddComponent<ScreamerManager>();
            screamers.m_BlackScreen = Clip("Black", 1);
            VideoClip[] One(string name) => new[] { Clip(name, 2) };
            screamers.m_VideoClips = One("Screamer");
            screamers.m_TinkyFlashVideos = One("TinkyFlash");
            screamers.m_TinkyTeleportVideos = One("TinkyTeleport");
            screamers.m_LaaLaaFlashVideos = One("LaaLaaFlash");
            screamers.m_LaaLaaThanksVideos = One("LaaLaaThanks");
            screamers.m_DipsyFlashVideos = One("DipsyFlash");
            screamers.m_BasementDeathVideos = One("BasementDeath");
            screamers.m_CollectDeathVideos = One("CollectDeath");
            screamers.m_PoAgroVideos = One("PoAgro");
            screamers.m_VersusVideos = One("Versus");
            // This list gets the clip named ShadowtubbyDeath, so the clip name and the field name
            // differ.
            screamers.m_FreddyFazzbearVideos = One("ShadowtubbyDeath");
            screamers.m_SuperSecretEndingVideo = One("SuperSecretEnding");
            screamers.m_Never = One("Never");
        }

        /// <summary>
        /// From the start (origin, facing +z): ahead a danger zone with combat music, right (D) the datamosh
        /// trigger that moves the player into that zone, left (A) a screamer trigger, behind (S) a subtitle trigger;
        /// [ and ] play dialogues.
        /// </summary>
        static void BuildEffectsTestGround()
        {
            // Load runs before the two FindElement lookups that fill the dialogues.
            Localization.Load();
            var test = Obj("DialogueTest", null).AddComponent<DialogueTest>();
            test._dialogue1 = Localization.FindElement("DLG_TEST");
            test._dialogue2 = Localization.FindElement("DLG_NOT_WRITTEN");

            var zone = Obj("DangerZone", null).AddComponent<EnvironmentAudioZone>();
            zone.transform.position = new Vector3(0f, 0f, 12f);
            zone.shape = EnvAudioZoneShapeType.Sphere;
            zone.size = 3f;
            zone.extent = 4f;
            zone.overrides = new[] { new EnvAudioZoneOverride { name = "Danger", value = 1f } };
            Music("BaseMusic", MusicChannel.Base, "event:/Music/Hideout", default, 0);
            Music("CombatMusic", MusicChannel.Combat, "event:/Music/Danger", "Danger", 1);
            AudioDebugText();

            var mosh = Obj("DatamoshTrigger", null, typeof(BoxCollider)).AddComponent<DatamoshTrigger>();
            mosh.transform.position = new Vector3(12f, 1f, 0f);
            Trigger(mosh.gameObject);
            mosh.m_EffectDuration = 1.5f;
            mosh.m_Destination = Obj("DatamoshDestination", null).transform;
            // The zone's position is copied, so moving the zone later leaves the destination at
            // (0, 0, 12).
            mosh.m_Destination.position = zone.transform.position;

            var screamer = Obj("ScreamerTrigger", null, typeof(BoxCollider)).AddComponent<TriggerEventSender>();
            screamer.transform.position = new Vector3(-12f, 1f, 0f);
            Trigger(screamer.gameObject);
            // The listener ignores its argument. It relies on ScreamerManager.Instance, the
            // manager that BuildLevelEffects creates in non-menu levels.
            screamer.m_OnTriggerEnter.AddListener(_ => ScreamerManager.Instance.PlayScreamer(0));

            var subtitle = ScriptableObject.CreateInstance<Subtitle>();
            subtitle.Textos = new[]
            {
                new Subtitle.Texts { Text = "Who is there?", Character = "Tinky", CharacterColor = new Color(0.6f, 0.2f, 0.8f), DelayBeforeContinue = 1.5f },
                new Subtitle.Texts { Text = "", DelayBeforeContinue = 0.5f },
                new Subtitle.Texts { Text = "Run!", Character = "Noo-Noo", CharacterColor = Color.blue, DelayBeforeContinue = 1f },
            };
            var subtitles = Obj("SubtitleTrigger", null, typeof(BoxCollider)).AddComponent<TriggerEventSender>();
            subtitles.transform.position = new Vector3(0f, 1f, -10f);
            Trigger(subtitles.gameObject);
            // This size must be set after Trigger, which would overwrite it. Turning the wall to 8
            // x 2 x 1 makes it span x, since this trigger lies behind the start rather than to one
            // side.
            subtitles.GetComponent<BoxCollider>().size = new Vector3(8f, 2f, 1f);
            subtitles.m_OnTriggerEnter.AddListener(_ => SubtitleManager.Instance.PlaySubtitle(subtitle));
        }

        /// <summary>
        /// The GameObject must already carry a BoxCollider. The collider becomes a trigger 1 wide,
        /// 2 high and 8 deep.
        /// </summary>
        static void Trigger(GameObject go)
        {
            var box = go.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1f, 2f, 8f);
        }

        /// <summary>
        /// Each call creates its own parentless MusicPlayer on the given channel. The randomized
        /// timeline position is always switched on.
        /// </summary>
        static void Music(string name, MusicChannel channel, string path, PropertyName condition, int value)
        {
            var music = Obj(name, null).AddComponent<MusicPlayer>();
            music._channel = channel;
            music._musicEvent = EventReference.Find(path);
            music._conditionName = condition;
            music._conditionValue = value;
            music._randomizeTimelinePosition = true;
        }
    }
}
