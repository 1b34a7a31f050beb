/*
 * Tests enemy AI and pathfinding in two ways. Scripted game runs load a level, switch on
 * tinky_debug, and read Tinky's state, schedule and distance from UI dumps and logs. Direct tests
 * call the path-to-spline post-processor and the RVO helpers, and run navigation agents in the
 * in-process EngineHost. The scripted tests share Run, which takes the first note so that Tinky is
 * released from AFK, and Snapshots, which samples the overlay at fixed intervals. The direct tests
 * build their inputs by hand and set private fields through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SysaNex;
using SysaNex.CoreAI;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Experimental.AI;
using Xunit;

namespace Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Builds count pairs of a wait and a dump; Snapshots(2, 30) gives "#wait 30", "#ui",
        /// "#wait 30", "#ui", so the dumps come 30 frames apart.
        /// </summary>
        static string[] Snapshots(int count, int frames) =>
            Enumerable.Range(0, count).SelectMany(_ => new[] { "#wait " + frames, "#ui" }).ToArray();

        /// <summary>
        /// MainlandDay holds Tinky AFK until the first note: the player turns to the note beside the start and takes it.
        /// </summary>
        static string Run(params string[] lines) =>
            GameProcess.Run(GameProcess.NewDataFolder(),
                new[] { "cheats 1", "load_level MainlandDay", "#wait 100", "tinky_debug", "#mouse 225 0", "#wait 30", "#key E", "#wait 10" }.Concat(lines).ToArray());

        /// <summary>
        /// Reads the Player Distance value from one dump; invariant culture keeps '.' as the
        /// decimal point whatever locale the tests run under.
        /// </summary>
        static float Distance(string screen) =>
            float.Parse(Regex.Match(screen, @"Player Distance: ([\d.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void AfterTheAfkTimeTinkyAmbushesAndWalksToThePlayerAlongItsPath()
        {
            // One dump is taken before tinky_afk 0 -1 is issued, and twelve more follow at
            // 30-frame intervals to track the encounter.
            string output = Run(new[] { "#ui", "tinky_afk 0 -1" }.Concat(Snapshots(12, 30)).ToArray());

            // Splitting on the PlayerGUI canvas name gives one piece per dump from index 1 on;
            // screens[1] is the dump taken before tinky_afk.
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            // The overlay lines appear in the dump with a literal backslash-n between them, hence
            // \\n in the pattern; "AFK: 1\d\.\d" expects a countdown from 10.0 to 19.9.
            Assert.Matches(@"State: AFK\\nSchedule: Enter AFK \(Tihonko\)\\nAFK: 1\d\.\d", screens[1]);
            Assert.Contains("Tinky Next State AFK->BeginEncounter", output);
            // The quest asks for the ambush from behind as the first encounter.
            Assert.Contains("new schedule: Ambush\n", output.Replace("\r", ""));
            Assert.Contains("Tinky Next State BeginEncounter->Chase", output);
            // While following, the path (two corners from the server, smoothed) brings Tinky closer.
            var follow = screens.Where(s => s.Contains("Schedule: Player Follow (Chase)") && s.Contains("Path: Moving, 2 corners")).ToList();
            // At least two following dumps are needed so that a first and a last distance can be
            // compared.
            Assert.True(follow.Count >= 2, output);
            Assert.True(Distance(follow.Last()) < Distance(follow.First()), output);
        }

        [Fact]
        public void InReachTinkyAttacksThroughItsAxeAndThePlayerDies()
        {
            // 1500 frames without any movement give Tinky time to reach the player, attack and
            // kill.
            string output = Run("tinky_afk 0 -1", "#wait 1500", "#ui");

            Assert.Matches("Tinky attack 'Attack_\\w+' ended, hit: True", output);
            Assert.Contains("Selecting new schedule because interrupt 'InStationaryAttackRange'", output);
            Assert.Contains("Text 'DeadText': \"YOU ARE DEAD\"", output);
        }

        // A command's own log lines come before the console's "> command" echo.
        static string Between(string output, string from, string to)
        {
            int start = output.IndexOf(from);
            // The search for to starts at start itself, not after from, which gives the same slice
            // as long as to differs from from.
            return output.Substring(start, output.IndexOf(to, start) - start);
        }

        [Fact]
        public void DespawnSetActiveAndAfkCommandsDriveTinky()
        {
            // Despawning sends Tinky back to AFK. While it is set inactive, tinky_afk 0 0 must not
            // change its state; once it is active again, it must leave AFK.
            string output = Run("tinky_afk 0 -1", "#wait 120", "tinky_despawn 10", "#wait 30", "#ui",
                "tinky_set_active false", "tinky_afk 0 0", "#wait 60", "tinky_set_active true", "#wait 5");

            Assert.Contains("Tinky add <color=green>DIPSY</color> AFK: 10", Between(output, "> tinky_afk 0 -1", "> tinky_despawn"));
            string despawned = Between(output, "> tinky_despawn", "> tinky_set_active false");
            Assert.Matches("Tinky Next State \\w+->AFK", despawned);
            // After tinky_despawn 10, the overlay must show exactly these AFK and Dipsy values,
            // with any schedule detail allowed in between.
            Assert.Matches(@"State: AFK\\nSchedule: Enter AFK[^\\]*\\nAFK: 5.0 Dipsy: 4.5", despawned);
            // Inactive, Tinky keeps its AFK; active again, it leaves it at once.
            Assert.DoesNotContain("Tinky Next State", Between(output, "> tinky_set_active false", "> tinky_set_active true"));
            Assert.Contains("Tinky Next State AFK->BeginEncounter", output.Substring(output.IndexOf("> tinky_set_active true")));
        }

        [Fact]
        public void AHigherArcadeDifficultyIsTheLevelTinkyChasesWith()
        {
            string data = GameProcess.NewDataFolder();
            // The save's arcade block sets tinkyDifficulty 3 and the other enemies' difficulties
            // to 0, so only Tinky's level is raised.
            System.IO.File.WriteAllText(System.IO.Path.Combine(data, "save.json"),
                "{\"arcade\":{\"custardCount\":3,\"tinkyDifficulty\":3,\"poDifficulty\":0,\"laaLaaDifficulty\":0,\"timeOfDay\":0}}");

            string output = GameProcess.Run(data, "cheats 1", "load_level ArcadeDay", "#wait 100", "tinky_debug", "tinky_afk 0 -1", "#wait 300", "#ui");

            // The "\\n" here is the literal backslash-n of the overlay text, so difficulty and
            // state must be adjacent lines of it.
            Assert.Contains("Difficulty Level: Difficulty_VeryHard\\nState: Chase", output);
        }

        [Fact]
        public void ASpawnCueSpeaksItsHintBeforeTinkyComesAndAHardTinkyComesAsAStalker()
        {
            // Day (the first step): the cue 1-2 s before the AFK ends speaks its hint.
            string day = Run(new[] { "tinky_afk 6 -1" }.Concat(Snapshots(11, 30)).Append("#wait 100").ToArray());
            // A DialogueText beginning "He i" must come before the AFK->BeginEncounter transition;
            // "(.|\n)*" lets the match run across lines.
            Assert.Matches("'DialogueText': \"He i[^\n]*\n(.|\n)*Tinky Next State AFK->BeginEncounter", day);

            // Hard: within five AFK exits one spawn is a stalker's, which closes in and stands still.
            string data = GameProcess.NewDataFolder();
            System.IO.File.WriteAllText(System.IO.Path.Combine(data, "save.json"),
                "{\"arcade\":{\"custardCount\":3,\"tinkyDifficulty\":2,\"poDifficulty\":0,\"laaLaaDifficulty\":0,\"timeOfDay\":0}}");
            // Repeat and SelectMany flatten five rounds of "tinky_afk 1 -1" and an 80-frame wait,
            // giving five AFK exits, and at least one of them must turn into the stalker state.
            string hard = GameProcess.Run(data, new[] { "cheats 1", "load_level ArcadeDay", "#wait 100" }
                .Concat(Enumerable.Repeat(new[] { "tinky_afk 1 -1", "#wait 80" }, 5).SelectMany(l => l)).Concat(new[] { "#wait 60" }).ToArray());
            Assert.Contains("Tinky Next State AFK->Stalker", hard);
            Assert.Contains("new schedule: Stalker Movement", hard);
        }

        [Fact]
        public void AfkWithoutItsSecondArgumentIsRefusedAndTinkyStaysAfk()
        {
            string output = Run("tinky_afk 0", "#wait 60", "#ui");

            // Carriage returns are removed so that the expected "\n" matches on any line-ending
            // style.
            Assert.Contains("tinky_afk 0\n<color=red>Arguments are invalid", output.Replace("\r", ""));
            Assert.DoesNotContain("Tinky AFK SET", output);
            // Only the text after the refused command is checked, and there Tinky must still
            // report AFK.
            Assert.Contains("State: AFK", output.Substring(output.IndexOf("> tinky_afk")));
        }

        [Fact]
        public void TheCorridorBecomesCornersAndASplineThatRoundsTheBendAndKeepsLegsStraight()
        {
            // A three-point L-shaped path: 10 m along x, then a 90-degree turn to 10 m along z.
            // The bend vertex has side -1, and that must come out as a Left corner.
            var processor = new PathToSplinePostProcess();
            processor.Init(10f, 1f);
            var data = new PathfindingJobData
            {
                path = new NativeList<NavMeshLocation>(4, Allocator.Temp),
                vertexSide = new NativeList<float>(4, Allocator.Temp),
            };
            foreach (var (p, side) in new[] { (new Vector3(0, 0, 0), 0f), (new Vector3(10, 0, 0), -1f), (new Vector3(10, 0, 10), 0f) })
            {
                // Each location is created with a default polygon reference from the data's
                // default query, so the test needs no navmesh.
                data.path.Add(data.query.CreateLocation(p, default));
                data.vertexSide.Add(side);
            }

            processor.PostProcessPathV2(ref data);

            Assert.Equal(3, processor.corners.Length);
            Assert.Equal(NavPathCornerFlags.Left, processor.corners[1].flags);
            Assert.Equal(90f, processor.corners[1].Angle, 2);
            Assert.True((processor.corners[0].type & NavPathCornerType.Start) != 0 && (processor.corners[2].type & NavPathCornerType.End) != 0);
            Assert.Equal(3, processor.spline.knotCount);
            // The two straight legs add up to 20 m, so rounding the corner may lengthen the curve
            // by up to 2 m and no more.
            Assert.True(processor.spline.length > 20f && processor.spline.length < 22f, processor.spline.length.ToString());
            // The curve goes through the corner and rounds it on the outer side, by less than the
            // smoothing allows: it never cuts into the inner side of the bend.
            processor.spline.FindClosestPoint(new Vector3(10, 0, 0), out var closest);
            Assert.True(Vector3.Distance(new Vector3(10, 0, 0), closest.position) < 0.01f, closest.position.ToString());
            // A sample with x below 9.99 and z above 0.01 would lie inside the bend; the outer
            // bounds keep the swing within 1.5 m of the legs.
            for (float t = 0; t <= 1f; t += 0.02f)
            {
                var p = processor.spline.SamplePosition(t);
                Assert.False(p.x < 9.99f && p.z > 0.01f, p.ToString());
                Assert.True(p.x < 11.5f && p.z > -1.5f, p.ToString());
            }

            // Without the third point the path is a single 10 m leg along x, so every sample of
            // the rebuilt spline must stay at z = 0.
            data.path.RemoveAt(2);
            processor.PostProcessPathV2(ref data);
            for (float t = 0; t <= 1f; t += 0.1f)
                Assert.Equal(0f, processor.spline.SamplePosition(t).z, 4);
        }

        [Fact]
        public void AgentsOnACollisionCourseGetAConeAndSteerOutOfIt()
        {
            // The field of view is given as a cosine, so 0 covers the whole half-plane ahead;
            // maxSpeed 2 matches each agent's speed of 2 in the tests below.
            AgentObstacle Agent(Vector2 position, Vector2 velocity) => new AgentObstacle
            {
                position = position, velocity = velocity, goalVelocity = velocity, radius = 0.5f,
                avoidanceTime = 3f, fieldOfView = 0f, maxSpeed = 2f, timeUntilEndOfPath = 10f,
            };
            // a heads along +x toward b, which comes the other way 0.2 m off the line; c crosses
            // a's path going down from (3, 3); behind follows a from 4 m back.
            var a = Agent(new Vector2(0, 0), new Vector2(2, 0));
            var b = Agent(new Vector2(4, 0.2f), new Vector2(-2, 0));
            var c = Agent(new Vector2(3, 3), new Vector2(0, -2));
            var behind = Agent(new Vector2(-4, 0), new Vector2(2, 0));

            // a and b close at 4 m/s across a 4 m gap, less 1 m of combined radius, so they touch
            // after roughly 0.75 s, well inside the 3 s avoidance time.
            Assert.True(RVO.ComputeConservativeTimeToCollision(in a, a.radius, in b, b.radius) < a.avoidanceTime);
            // An agent behind is out of the field of view and gives no cone.
            Assert.Null(RVO.CreateRVO(in a, in behind));
            // .Value would throw if either cone were missing, so b and c must both produce a cone.
            var cones = new[] { RVO.CreateRVO(in a, in b).Value, RVO.CreateRVO(in a, in c).Value };

            // Heading straight on runs into b's cone, and past it into c's, whose path crosses it; a velocity turned
            // away is in none.
            Assert.Equal(0, RVO.IsInAnyCone(a.position + a.goalVelocity, cones, -1));
            Assert.Equal(-1, RVO.IsInAnyCone(a.position + new Vector2(0, -2), cones, -1));
            Assert.Equal(1, RVO.IsInAnyCone(a.position + a.goalVelocity, cones, 0));

            // The other cone's edges split b's left edge into pieces: sorted, from 0 to the range.
            var t = new NativeList<float>(8, Allocator.Temp);
            // The ray runs along b's left edge out to a range of 20; the results include both
            // ends, 0 and 20, with the crossings of the other cone in between.
            RVO.FindAllIntersections(cones[0].LeftRay, 20f, cones, 0, ref t);
            Assert.True(t.Length >= 3, t.Length.ToString());
            Assert.Equal(0f, t[0]);
            Assert.Equal(20f, t[t.Length - 1]);
            for (int i = 1; i < t.Length; i++)
                Assert.True(t[i] >= t[i - 1]);
            // Temp allocations must be disposed by the caller.
            t.Dispose();
        }

        /// <summary>
        /// Sets a private instance field by name; an unknown name makes GetField return null and
        /// SetValue throw.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        static NavigationAgent Walker(Vector3 position, bool avoidance)
        {
            var go = new GameObject("Walker");
            // The object stays inactive while components and private fields are set and is
            // activated last, so that Unity's Awake and OnEnable run with motor and setup already
            // in place.
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<CapsuleCollider>();
            var agent = go.AddComponent<NavigationAgent>();
            Set(agent, "motor", go.AddComponent<KinematicCharacterMotor>());
            var setup = ScriptableObject.CreateInstance<NavigationAgentSetup>();
            // The field of view is a cosine: 0 watches the whole half-plane ahead.
            setup.m_DefaultAvoidanceParameters.fieldOfView = 0f;
            Set(agent, "m_Setup", setup);
            // The private flag disables avoidance, so it is the inverse of the argument.
            Set(agent, "m_DisableObstacleAvoidance", !avoidance);
            go.SetActive(true);
            return agent;
        }

        /// <summary>
        /// Two agents walk head-on through each other's start along the same line; the closest they come.
        /// </summary>
        static float ClosestApproach(bool avoidance)
        {
            // Each measurement starts from a reset host, the navigation server's private Init, and
            // a fresh NavigationAgentSystem, so the two runs do not share agents.
            EngineHost.Reset();
            typeof(NavigationServer).GetMethod("Init", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            new GameObject("SINGLETONS").AddComponent<NavigationAgentSystem>();
            var a = Walker(new Vector3(-6, 0, 0), avoidance);
            // b starts 0.1 m off a's line, so the two are not exactly head-on.
            var b = Walker(new Vector3(6, 0, 0.1f), avoidance);
            EngineHost.Frame();
            a.SetDestination(new Vector3(6, 0, 0));
            b.SetDestination(new Vector3(-6, 0, 0.1f));
            float closest = float.MaxValue;
            // 480 frames of movement; the smallest centre distance seen is kept, and both agents
            // must end up past x = ±5, near each other's start.
            for (int i = 0; i < 480; i++)
            {
                EngineHost.Frame();
                closest = Mathf.Min(closest, Vector3.Distance(a.transform.position, b.transform.position));
            }
            Assert.True(a.transform.position.x > 5f && b.transform.position.x < -5f, a.transform.position + " " + b.transform.position);
            return closest;
        }

        [Fact]
        public void TwoAgentsWalkingAtEachOtherStepAsideThroughRvo()
        {
            // Without avoidance they pass within 0.2 m, close to the 0.1 m offset; with it, they
            // must stay more than 0.9 m apart.
            Assert.True(ClosestApproach(false) < 0.2f);
            float closest = ClosestApproach(true);
            Assert.True(closest > 0.9f, closest.ToString());
        }
    }
}
