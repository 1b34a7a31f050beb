// The world's part: in the mainland levels the time-of-day props, falling trees, a remark trigger, a bench, a river,
// ambient audio and lights; the player's body renderer, the VHS video on the camera, the legacy screamer GUI, and the
// menu's legacy music manager.
using System;
using Cinemachine;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterWorld()
        {
            foreach (GameLevel level in new[] { GameLevel.MainlandDay, GameLevel.MainlandDusk, GameLevel.MainlandNight })
                AddScene(level.ToString(), BuildMainlandWorld);
            AddScene("Menu", () => Set(Obj("MusicManager", null).AddComponent<MusicManager>(), "m_MusicReference", EventReference.Find("event:/Music/Menu")));
            AddPrefabPart("Run/Player", BuildBodyRenderer);
            AddPrefabPart("Run/MainCamera", cam =>
            {
                var vhs = Obj("VHSVideo", cam.transform, typeof(VideoPlayer)).AddComponent<VHSEffectVideo>();
                vhs._video = vhs.GetComponent<VideoPlayer>();
                vhs._video.clip = Clip("VHS", 10);
                vhs._video.isLooping = true;
            });
            AddPrefabPart("Run/PlayerGUI", gui =>
            {
                var screamer = gui.transform.Find("ScreamerVideo");
                screamer.gameObject.AddComponent<ScreamerGUI>().vp = screamer.GetComponent<VideoPlayer>();
            });
        }

        static void BuildBodyRenderer(GameObject player)
        {
            var body = player.transform.Find("BodyFirstPerson");
            var mesh = body.gameObject.AddComponent<SkinnedMeshRenderer>();
            mesh.sharedMaterial = new Material(Shader.Find("Standard")) { name = "PlayerBody" };
            var bodyRenderer = player.AddComponent<BodyRenderer>();
            bodyRenderer.m_Renderers = new Renderer[] { mesh };
            bodyRenderer.m_ZClearMaterial = new Material(Shader.Find("Hidden/ZClear")) { name = "ZClear" };
        }

        static GameObject At(string name, Vector3 position, params Type[] types)
        {
            var go = Obj(name, null, types);
            go.transform.position = position;
            return go;
        }

        static BoxCollider Zone(GameObject go, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return box;
        }

        /// <summary>
        /// From the spawn (origin, facing +z): a remark trigger 4 m ahead, a tree at (-5, 0, 16) that falls across the
        /// path, a bench 20-45 m to the right (+x), a river 40 m to the left, a shack behind.
        /// </summary>
        static void BuildMainlandWorld()
        {
            var rain = At("Rain", Vector3.zero).AddComponent<RainController>();
            rain.gameObject.SetActive(false);
            var fire = At("Campfire", new Vector3(-8f, 0.5f, 6f), typeof(Light));
            fire.GetComponent<Light>().intensity = 1f;
            var noise = ScriptableObject.CreateInstance<NoiseSettings>();
            noise.PositionNoise = new[] { new NoiseSettings.TransformNoiseParams
            {
                X = new NoiseSettings.NoiseParams { Frequency = 1.5f, Amplitude = 0.05f },
                Y = new NoiseSettings.NoiseParams { Frequency = 3f, Amplitude = 0.3f },
            } };
            fire.AddComponent<CampfireLight>()._intensityNoise = noise;
            fire.SetActive(false);
            var bucket = At("Bucket", new Vector3(-7f, 0.2f, 6f), typeof(Rigidbody), typeof(BoxCollider)).AddComponent<RigidbodyVoice>();
            bucket._rigidbody = bucket.GetComponent<Rigidbody>();
            bucket._soundsEventRef = EventReference.Find("event:/Props/Bucket");

            var dayRemark = Remark("DayRemark", "DLG_REMARK_DAY");
            var darkRemark = Remark("DarkRemark", "DLG_REMARK_DARK");
            var timeOfDay = Obj("TimeOfDay", null).AddComponent<TimeOfDayEvent>();
            timeOfDay._events = new[]
            {
                Event(new[] { GameLevel.MainlandDay }, dayRemark),
                Event(new[] { GameLevel.MainlandDusk, GameLevel.MainlandNight }, darkRemark, rain.gameObject),
                Event(new[] { GameLevel.MainlandNight }, fire),
            };
            timeOfDay._onFail = new UnityEvent();

            var trees = Obj("FallingTrees", null).AddComponent<FallingTreesInit>();
            Set(trees, "m_Trees", new[] { Tree("FallingTree", new Vector3(-5f, 0f, 16f)), Tree("FallingTree2", new Vector3(-30f, 0f, 60f)) });
            Set(trees, "_dayTreeCountRange", new Vector2Int(2, 2));
            Set(trees, "_duskTreeCountRange", new Vector2Int(1, 2));
            Set(trees, "_nightTreeCountRange", new Vector2Int(1, 1));

            Zone(At("Bench", new Vector3(32f, 1f, 0f), typeof(Bench)), new Vector3(26f, 2f, 6f));

            var river = At("River", new Vector3(-40f, -0.5f, 0f)).AddComponent<WaterSurface>();
            Zone(river.gameObject, new Vector3(8f, 3f, 200f));
            river.m_WaterPushOrigin = Obj("RiverBed", river.transform).transform;
            river.m_WaterPushOrigin.localPosition = new Vector3(0f, -1.5f, 0f);
            river.m_PushDirection = Vector3.forward;
            var riverSound = Obj("RiverSound", river.transform).AddComponent<EnvironmentAudio>();
            riverSound.sound = EventReference.Find("event:/Ambience/River");
            riverSound.parameters = new[] { new AudioPropertyHook { audioProperty = "Reverb", fmodParameterName = "Reverb" } };
            riverSound.snapSoundToLine = true;
            riverSound.soundBeginLine = At("RiverBegin", new Vector3(-40f, 0f, -100f)).transform;
            riverSound.soundEndLine = At("RiverEnd", new Vector3(-40f, 0f, 100f)).transform;

            var shack = At("Shack", new Vector3(0f, 1f, -30f)).AddComponent<ReverbController>();
            Zone(shack.gameObject, new Vector3(6f, 3f, 6f));
            shack.m_ReverbSnapshot = EventReference.Find("snapshot:/Reverb/Shack");
            var shackZone = shack.gameObject.AddComponent<EnvironmentAudioZone>();
            shackZone.shape = EnvAudioZoneShapeType.Sphere;
            shackZone.size = 3f;
            shackZone.extent = 2f;
            shackZone.overrides = new[] { new EnvAudioZoneOverride { name = "Reverb", value = 1f } };
            var reverb = Obj("Reverb", null).AddComponent<ReverbPriorityController>();
            reverb._propertyName = "Reverb";
            reverb._snapshots = new[] { EventReference.Find("snapshot:/Reverb/Outdoor"), EventReference.Find("snapshot:/Reverb/Indoor") };

            var crows = Obj("Crows", null).AddComponent<RandomAudioPlayer>();
            crows.sound = EventReference.Find("event:/Ambience/Crow");
            crows.positions = new[] { new RandomAudioPlayer.Point { point = At("CrowTree", new Vector3(-15f, 0f, 10f)).transform, radius = 5f, height = 8f } };
            crows.minTimeToPlay = 10f;
            crows.maxTimeToPlay = 30f;
            var music = Obj("MainlandMusic", null).AddComponent<TestMusicSystem>();
            music.music0 = EventReference.Find("event:/Music/Mainland");
            music.music1 = EventReference.Find("event:/Music/MainlandCalm");
            music.tinkyMusic = EventReference.Find("event:/Music/Danger");
            var window = At("HideoutWindowLight", new Vector3(0f, 3f, -60f), typeof(Light));
            window.GetComponent<Light>().intensity = 2f;
            var fake = window.AddComponent<FakeLight>();
            fake._minFadeDistance = 10f;
            fake._maxFadeDistance = 20f;

            // A scarecrow whose head follows a point in front of the player's view; its hat is carried to the head bone.
            var scarecrow = At("Scarecrow", new Vector3(8f, 0f, 4f));
            var head = Obj("Head", scarecrow.transform).transform;
            head.localPosition = new Vector3(0f, 1.8f, 0f);
            var gaze = Obj("ScarecrowGaze", null).AddComponent<ScriptedParent>();
            gaze.parent = Object.FindObjectOfType<PlayerLook>().m_CameraHolder;
            gaze.offset = new Vector3(0f, 0f, 2f);
            var look = scarecrow.AddComponent<LookAt>();
            look.Target = gaze.transform;
            look.Bones = new[] { head };
            var props = Obj("ScarecrowProps", null).AddComponent<ObjectTransfer>();
            props.m_TransferModel = scarecrow.transform;
            Obj("Hat", Obj("Head", props.transform).transform);
        }

        static TimeOfDayEvent.EvtData Event(GameLevel[] levels, params GameObject[] targets)
        {
            var evt = new UnityEvent();
            foreach (GameObject target in targets)
                evt.AddListener(() => target.SetActive(true));
            return new TimeOfDayEvent.EvtData { levels = levels, @event = evt };
        }

        /// <summary>
        /// A one-time trigger 4 m ahead of the spawn that plays a remark; off until the time of day turns it on.
        /// </summary>
        static GameObject Remark(string name, string dialogue)
        {
            var go = At(name, new Vector3(0f, 1f, 4f));
            Zone(go, new Vector3(6f, 2f, 1f));
            var chance = go.AddComponent<RandomChanceEvent>();
            chance._onChanceTriggered = new UnityEvent();
            var play = go.AddComponent<PlayDialog>();
            ExcelElement line = Localization.FindElement(dialogue);
            chance._onChanceTriggered.AddListener(() => play.StartDialog(line));
            var stop = go.AddComponent<OnDestroyEvent>();
            stop.m_InvokeEvents = new UnityEvent();
            stop.m_InvokeEvents.AddListener(Dialogue.StopAllDialogue);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A tree that falls toward +x: its trunk (on its own layer, which the sweep skips) pivots at 0.7 m above ground.
        /// </summary>
        static FallingTree Tree(string name, Vector3 position)
        {
            var tree = At(name, position).AddComponent<FallingTree>();
            var trunk = Obj("Trunk", tree.transform, typeof(CapsuleCollider));
            trunk.layer = 9;
            trunk.transform.localPosition = new Vector3(0f, 0.7f, 0f);
            tree.capsule = trunk.GetComponent<CapsuleCollider>();
            tree.capsule.radius = 0.6f;
            tree.capsule.height = 9.4f;
            tree.capsule.center = new Vector3(0f, 4.7f, 0f);
            tree.m_Trunk = trunk.transform;
            tree.m_LayerMask = 1;
            tree.m_FallDistance = 5.2f;
            tree.m_TreeSounds = EventReference.Find("event:/Props/FallingTree");
            tree.m_AccelerationCurve = Line(0.2f, 1f);
            return tree;
        }
    }
}
