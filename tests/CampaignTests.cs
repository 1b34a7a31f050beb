using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The story chapter by chapter: props stand around the start (facing +z); "#mouse 450 0" turns right by 90
    /// degrees, "#mouse 0 -225" looks 45 degrees down.
    /// </summary>
    public class CampaignTests
    {
        static string Loaded(string level) => "Begin loading scenes (Assets/Scenes/" + level + ".unity)";

        // The output split at each "#ui" print of the HUD.
        static string[] Screens(string output) => output.Split("Canvas 'PlayerGUI'").Skip(1).ToArray();

        static int ScreensBefore(string output, string line) => Screens(output.Substring(0, output.IndexOf(line))).Length;

        static string[] Level(string level, params string[] lines) =>
            new[] { "cheats 1", "load_level " + level, "#wait 200" }.Concat(lines).ToArray();

        static string Save(string data) => File.ReadAllText(Path.Combine(data, "save.json"));

        [Fact]
        public void HideoutSetsTheChaptersIntroAndObjectiveAndTheLadderWaitsForIt()
        {
            // Day: ladder (right) refused, diary (ahead), ladder; Dusk: ladder refused, key (behind), ladder.
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 100", "#ui", "#wait 230",
                "#mouse 450 0", "#wait 30", "#key E", "#wait 200", "#mouse -450 0", "#wait 30", "#ui", "#key E", "#wait 5",
                "#mouse 450 0", "#wait 30", "#key E", "#wait 200",
                "load_level HideoutDusk", "#wait 130", "#ui", "#wait 200", "#mouse 450 0", "#wait 30", "#key E", "#wait 200", "#ui",
                "#mouse 450 0", "#wait 30", "#key E", "#wait 5", "#mouse -450 0", "#wait 30", "#key E", "#wait 200");
            string[] s = Screens(output);
            Assert.Contains("'DialogueText': \"Where did White go?\"", s[0]);
            Assert.Contains("Panel 'SkipCutscene'", s[0]);
            Assert.Contains("'InteractionText': \"[E] Take diary\"", s[1]);
            Assert.Contains("'DialogueText': \"The key must be out there.\"", s[2]);
            // Each ladder leaves once, after its chapter's objective was done.
            Assert.Single(Regex.Matches(output, Regex.Escape(Loaded("MainlandDay"))));
            Assert.Equal(2, ScreensBefore(output, Loaded("MainlandDay")));
            Assert.Single(Regex.Matches(output, Regex.Escape(Loaded("MainlandDusk"))));
            Assert.Equal(4, ScreensBefore(output, Loaded("MainlandDusk")));
            Assert.Contains("\"chapter\":1", Save(data));
        }

        [Fact]
        public void DayNotesWakeTinkyKnocksFindWhiteAndTheHatchOpensWhenAllIsDone()
        {
            // Around the start, 45 degrees apart: hatch, three notes, the cave note, White's door, the electric box.
            string[] next = { "#mouse 225 0", "#wait 30" };
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MainlandDay", new[] { "#ui" }
                .Concat(next).Append("#key E").Concat(next).Append("#key E").Concat(next).Append("#key E").Concat(next).Append("#key E")
                .Concat(next).Concat(new[] { "#key E", "#wait 5", "#key E", "#wait 5", "#key E", "#wait 20", "#ui", "#wait 300" })
                .Concat(next).Concat(new[] { "#key E", "#wait 200", "#mouse 450 0", "#wait 30", "#ui", "#key E", "#wait 200" }).ToArray()));
            string[] s = Screens(output);
            Assert.Contains("'InteractionText': \"Escape hatch\"", s[0]);
            // Tinky stays away until the first note, comes sooner after the next and is set at the last.
            int first = output.IndexOf("Tinky AFK MIN: 15"), second = output.IndexOf("Tinky AFK MIN: 4"), last = output.IndexOf("Tinky AFK SET: 5");
            Assert.True(first > 0 && second > first && last > second);
            Assert.Contains("'DialogueText': \"Go away!", s[1]);
            Assert.Contains("'InteractionText': \"[E] Escape hatch\"", s[2]);
            Assert.Contains(Loaded("HideoutDusk"), output);
            Assert.Contains("\"maxChapter\":1,\"chapter\":1", Save(data));
        }

        // Facing back: a trap laid 3 m out from the start, 101.5 degrees right of the way to the door, where the first
        // teleport outside the player's view lands; Tinky, called while the player is back at the start facing the
        // door, runs into it.
        static readonly string[] TrapTinky =
        {
            "#mouse -392 0", "#wait 30", "#key W 40", "give Trap", "#key Digit1", "#wait 40", "#key LeftButton 130", "#wait 30",
            "#mouse 900 0", "#wait 40", "#key W 40", "#mouse 392 0", "#wait 30", "tinky_afk 0 -1", "#wait 200",
        };

        [Fact]
        public void DuskKeyIsTakenOnlyFromATrappedTinkyAndOpensTheBasement()
        {
            // Door ahead, key right.
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MainlandDusk", new[] { "#key E 70", "#wait 10", "#ui", "#mouse 450 0", "#wait 30",
                "#ui", "#mouse 450 0", "#wait 30" }.Concat(TrapTinky).Concat(new[] { "#mouse 450 0", "#wait 40", "#ui", "#key E", "#wait 10",
                "#mouse -450 0", "#wait 40", "#key E 70", "#wait 200" }).ToArray()));
            string[] s = Screens(output);
            // The locked door answers with the missing-key line.
            Assert.Contains("'DialogueText': \"It is locked. I need the key.\"", s[0]);
            Assert.DoesNotContain("Take key", s[1]);
            Assert.Contains("new schedule: Trapped", output);
            Assert.Contains("'InteractionText': \"[E] Take key\"", s[2]);
            Assert.Contains(Loaded("StorageBasementDusk"), output);
        }

        [Fact]
        public void ATrappedTinkyPlaysTheChanceHintBreaksFreeAndRages()
        {
            // The HUD is seen every second from the call on: the hint shows while Tinky is trapped.
            var lines = new[] { "#mouse 900 0", "#wait 30" }.Concat(TrapTinky.SkipLast(1)).Concat(Enumerable.Repeat(new[] { "#wait 60", "#ui" }, 15).SelectMany(l => l));
            string output = GameProcess.Run(GameProcess.NewDataFolder(), Level("MainlandDusk", lines.ToArray()));
            Assert.Contains("'DialogueText': \"That was", output);
            int trapped = output.IndexOf("new schedule: Trapped"), free = output.IndexOf("Completed action GetTrapped");
            Assert.True(trapped > 0 && free > trapped && output.IndexOf("Tinky Next State Trapped->Rage") > free);
            Assert.Contains("new schedule: Rage Begin", output.Substring(free));
        }

        [Fact]
        public void BasementCheckpointRestoresThePoseAfterDeathAndTheFuseOpensTheWayOut()
        {
            // A checkpoint a step ahead, the exit door behind it, the fuse on the floor (look down).
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("StorageBasementDusk", "#key W 45", "#wait 30", "#key E 70", "#wait 10", "#ui",
                "#mouse -450 0", "#wait 40", "#ui", "kill", "#wait 30", "#ui", "#wait 270", "#ui", "#mouse 0 -225", "#wait 40", "#key E",
                "#wait 10", "#mouse 0 225", "#wait 40", "#key E 70", "#wait 200"));
            string[] s = Screens(output);
            Assert.Contains("Setting checkpoint", output);
            Assert.Contains("'DialogueText': \"It will not open without a fuse.\"", s[0]);
            Assert.DoesNotContain("Exit door", s[1]);
            // Death: the screamer, then back at the checkpoint facing the door again.
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[2]);
            Assert.Contains("-- LOAD COMPLETE", output);
            Assert.Contains("'InteractionText': \"[E] Exit door\"", s[3]);
            Assert.DoesNotContain("YOU ARE DEAD", output);
            Assert.Contains(Loaded("HideoutNight"), output);
            Assert.Contains("\"maxChapter\":2,\"chapter\":2", Save(data));
        }

        [Fact]
        public void NightElectricBoxStartsTheKnockoutThatLoadsRedLightGreenLight()
        {
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MainlandNight", "#key E", "#wait 30", "#ui", "#wait 600", "#ui", "#wait 300"));
            string[] s = Screens(output);
            Assert.Contains("'SubtitleText': \"You: The power is back.\"", s[0]);
            // 8 to 10 s later the knockout cutscene, then the minigame.
            Assert.Contains("Panel 'SkipCutscene'", s[1]);
            Assert.Contains(Loaded("MinigameGreenRedLight"), output);
            Assert.Contains("\"maxChapter\":3,\"chapter\":3", Save(data));
        }

        [Fact]
        public void RedLightCatchesAMovingPlayerAndRestartsAndTheWhiteDoorEndsIt()
        {
            // A step ahead starts the round; walking sideways through the first red light (6-8 s) is a jumpscare,
            // which puts the player back at the start; the white door lies 8 m ahead, the way out behind it.
            string data = GameProcess.NewDataFolder();
            var sideways = Enumerable.Repeat(new[] { "#key A 60", "#ui" }, 9).SelectMany(l => l);
            string output = GameProcess.Run(data, Level("MinigameGreenRedLight", new[] { "#key W 30" }.Concat(sideways)
                .Concat(new[] { "#wait 120", "#key W 195", "#wait 60", "#key E", "#wait 200" }).ToArray()));
            Assert.Contains(Screens(output), screen => screen.Contains("Panel 'ScreamerVideo' alpha=1"));
            Assert.Contains("Green Light!", output);
            Assert.Contains(Loaded("MainlandNightCollect"), output);
        }

        [Fact]
        public void CustardObjectiveCountsToTheTargetAndTheLastLoadsTheOrbMinigame()
        {
            // Three custards: ahead, right and behind; the diary (Tab) shows the count.
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MainlandNightCollect", "#key Tab 30", "#ui", "#wait 30", "#key E", "#wait 10",
                "#mouse 450 0", "#wait 30", "#key E", "#wait 10", "#key Tab 30", "#ui", "#wait 30", "#mouse 450 0", "#wait 30", "#key E",
                "#wait 600"));
            string[] diary = output.Split("Text 'DiaryObjectives': ").Skip(1).ToArray();
            Assert.StartsWith("\"Collect Custards: 0/3", diary[0]);
            Assert.StartsWith("\"Collect Custards: 2/3", diary[1]);
            Assert.Contains("Collected all custards!", output);
            Assert.Contains(Loaded("MinigameCollect"), output);
            Assert.Contains("\"maxChapter\":4,\"chapter\":4", Save(data));

            // Custards counted past the target (win takes every custard in the scene, and again) start no second finish.
            output = GameProcess.Run(GameProcess.NewDataFolder(), Level("MainlandNightCollect", "win", "#wait 5", "win", "#wait 600"));
            Assert.Single(Regex.Matches(output, "Collected all custards!"));
            Assert.Single(Regex.Matches(output, Regex.Escape(Loaded("MinigameCollect"))));
        }

        [Fact]
        public void MissedOrbRestartsFromTheCheckpointAndTheFinalOrbStartsVersus()
        {
            // Orbs appear ahead, one moment after the other (3 m, 6 m, the final one at 9 m); each fades out
            // 7 s after it appears unless the player touches it.
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MinigameCollect", "#wait 390", "#ui", "#wait 300",
                "#key W 260", "#wait 60", "#ui", "#wait 300"));
            string[] s = Screens(output);
            Assert.Single(Regex.Matches(output, "Player died!"));
            Assert.Equal(0, ScreensBefore(output, "Player died!"));
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[0]);
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[1]);
            Assert.Contains(Loaded("MainlandVersus"), output);
        }

        [Fact]
        public void TheSecondMomentsShadowCatchesThePlayerAndRestartsFromItsCheckpoint()
        {
            // The first orb taken, the player walks back towards the shadow, which starts 20 m behind; the orbs would
            // fade only later.
            string output = GameProcess.Run(GameProcess.NewDataFolder(), Level("MinigameCollect", "#wait 60", "#key W 80", "#key S 200",
                "#wait 20", "#ui"));
            Assert.Single(Regex.Matches(output, "Player died!"));
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", Screens(output)[0]);
        }

        [Fact]
        public void VersusRestartsWhenTheAiTakesEveryCustardAndItsDeathLoadsTheEpilogue()
        {
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, Level("MainlandVersus", "#key Tab 30", "#ui", "#wait 2300",
                "damwhin", "#wait 60", "damwhin", "#wait 60", "damwhin", "#wait 60", "#ui", "#wait 500"));
            string[] s = Screens(output);
            Assert.Contains("'DiaryObjectives': \"Custards taken: 0/4\\nKILL HIM KILL HIM KILL HIM", output);
            Assert.Equal(2, Regex.Matches(output, Regex.Escape(Loaded("MainlandVersus"))).Count);
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[1]);
            Assert.Contains(Loaded("Epilogue"), output);
        }
    }
}
