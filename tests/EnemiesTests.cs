using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player starts at the origin facing +z; "#mouse 450 0" turns 90 degrees right, "#mouse 0 -225" looks 45 degrees
    /// down. MainlandNight: left Dipsy, ahead Po's custard (12 m), right NooNoo and Dipsy's body. MainlandNightCollect:
    /// the session Tinky 40 m ahead, LaaLaa's custard 20 m ahead. MainlandVersus: the collecting AI 30 m ahead, Po's
    /// threat zone 15 m behind. Basement: left the evil ghost, back-right Clawy, behind the shadow's spawn trigger.
    /// </summary>
    public class EnemiesTests
    {
        const string Mark = "bind_clear";

        // The campaign Tinky is switched off; each Mark line starts a new part of the output.
        static string[] Level(string level, params string[] lines) =>
            GameProcess.Run(GameProcess.NewDataFolder(), new[] { "cheats 1", "load_level " + level, "#wait 200", "tinky_set_active 0" }.Concat(lines).ToArray())
                .Split("> " + Mark);

        static int At(string output, string part)
        {
            int i = output.IndexOf(part);
            Assert.True(i >= 0, "missing: " + part);
            return i;
        }

        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        const string Dead = "YOU ARE DEAD";
        const string Screamer = "Panel 'ScreamerVideo' alpha=1";

        [Fact]
        public void SessionTinkySetsATrapBreaksOutOfOneHearsTheWalkerChasesAndAxesHimToDeath()
        {
            // Tinky sets its one trap, walks into it and breaks free; the player walks up to 8 m and steps sideways:
            // the footsteps are heard or Tinky, walking back that way, sees the player: it chases and swings until he dies.
            string output = Level("MainlandNightCollect", "#wait 640", "#key W 780", "#key D 200", "#wait 900", "#ui")[0];
            int setup = At(output, "Completed action 'SetupTrap'");
            int free = At(output, "Completed action 'BreakFreeEnd'");
            int chase = At(output, "Completed action 'ChasePlayer'");
            Assert.True(At(output, "Completed action 'BreakFreeOfTrap'") < free);
            Assert.True(setup < chase && free < chase && chase < At(output, "Completed action 'DoAttack'"));
            Assert.Equal(1, Count(output, "Completed action 'SetupTrap'"));
            Assert.Contains(Dead, output);

            // In Versus GameManager switches the session Tinky off: it never sets a trap.
            Assert.DoesNotContain("'SetupTrap'", Level("MainlandVersus", "#wait 600")[0]);
        }

        [Fact]
        public void FiguresAppearOnTheSessionTimerAndFadeAway()
        {
            // FigureTimeRange 10-11 s, standing 3-4 s: none before, one at 11-13.5 s, gone again from 15.5 s to 20 s.
            string[] s = Level("MainlandNightCollect", "#wait 100", Mark, "#ui", "#wait 480", Mark, "#ui", "#wait 330", Mark, "#ui");
            Assert.DoesNotContain("FigureTag", s[1]);
            Assert.Contains("Canvas 'FigureTag'", s[2]);
            Assert.DoesNotContain("FigureTag", s[3]);
        }

        [Fact]
        public void DipsyTakesThreeBunniesLaaLaaStrikesForHerCustardAndThanksForABunnyWithOne()
        {
            // Dipsy: the first bunny plays the screamer, holds Tinky AFK and heals 50 (100 - 60 + 50 - 80 lives);
            // the second and third play their own bunny once each, the fourth is taken for nothing.
            string[] give = { "give Bunny", "#key E", "#wait 500" };
            string[] s = Level("MainlandNight", new[] { "#mouse -450 0", "#key W 100", "dam 60", "give Bunny", "#key E", "#wait 5", Mark, "#ui",
                "#wait 200", "dam 80", "#wait 30", Mark, "#ui" }.Concat(give).Concat(give).Concat(new[] { Mark }).Concat(give).ToArray());
            Assert.Contains(Screamer, s[1]);
            Assert.DoesNotContain(Dead, s[2]);
            Assert.Equal(3, Count(s[0] + s[1] + s[2], "Tinky add <color=green>DIPSY</color> AFK: 45"));
            Assert.DoesNotContain("DIPSY", s[3]);

            // LaaLaa cries by the custard 20 m ahead; taking it makes her strike for 35 (65 - 64 lives, - 2 dies).
            s = Level("MainlandNightCollect", "laalaa_time soon", "#key W 465", "#mouse 0 -225", "#wait 30", "#key E 90", "#wait 100", Mark, "#ui",
                "#wait 150", "dam 64", "#wait 30", Mark, "#ui", "dam 2", "#wait 30", Mark, "#ui");
            Assert.Contains("laalaa_time soon\n<color=red>Arguments are invalid", s[0].Replace("\r", ""));
            Assert.Contains(Screamer, s[1]);
            Assert.DoesNotContain(Dead, s[2]);
            Assert.Contains(Dead, s[3]);
            Assert.Contains("Hint: stay out of their sight.", s[3]);

            // Given a bunny she thanks with a screamer, heals 10 (50 + 10 - 59 lives, - 2 dies) and leaves a bunny, which
            // E takes.
            s = Level("MainlandNightCollect", "#key W 500", "dam 50", "give Bunny", "#wait 60", "#key E", "#wait 80", Mark, "#ui", "#wait 200",
                Mark, "#ui", "#key E 70", "#wait 10", Mark, "#ui", "dam 59", "#wait 30", Mark, "#ui", "dam 2", "#wait 30", Mark, "#ui");
            Assert.Contains(Screamer, s[1]);
            Assert.Contains("'InteractionText': \"[E] Bunny\"", s[2]);
            Assert.DoesNotContain("Bunny", s[3]);
            Assert.DoesNotContain(Dead, s[4]);
            Assert.Contains(Dead, s[5]);
        }

        [Fact]
        public void PoGuardsItsCustardDiesInTheNightVisionRayAndStrikesWhenItIsTakenAndStalksInItsZone()
        {
            // Looking at Po through the night-vision camera for its 2 s kills it: it hides, with no screamer.
            string[] s = Level("MainlandNight", "#key W 233", "#key R", "#wait 60", Mark, "#key LeftButton", "#mouse 0 -225", "#wait 200", "#ui");
            At(s[0], "PO SET STATE END: GuardCustard");
            At(s[1], "PO SET STATE END: Hidden");
            Assert.DoesNotContain("ScreamerVideo", s[1]);

            // Taking the guarded custard: the Po screamer and 20 damage (80 - 79 lives, - 2 dies).
            s = Level("MainlandNight", "#key W 270", "#wait 30", "#key E 90", "#wait 5", Mark, "#ui", "#wait 200", "dam 79", "#wait 30", Mark, "#ui",
                "dam 2", "#wait 30", Mark, "#ui");
            Assert.Contains(Screamer, s[1]);
            Assert.DoesNotContain(Dead, s[2]);
            Assert.Contains(Dead, s[3]);

            // In Versus the stalker's anger builds in its zone (max 3 s, the session's Po agro time): a screamer, then
            // it stands in front and touching it screams again.
            s = Level("MainlandVersus", "#key S 420", Mark, "#ui", "#wait 150", Mark, "#ui", "#wait 150", Mark, "#ui", "#key W 40", "#wait 2", Mark, "#ui");
            Assert.DoesNotContain("ScreamerVideo", s[1]);
            Assert.Contains(Screamer, s[2]);
            Assert.DoesNotContain("ScreamerVideo", s[3]);
            Assert.Contains(Screamer, s[4]);
        }

        [Fact]
        public void ClawyHidesWhenSeenAndTheBasementGhostRestartsFromTheCheckpointUnlessTheCameraKilledIt()
        {
            const string Restart = "BASEMENT: Restoring checkpoint";
            string[] s = Level("StorageBasementDusk", Mark, "#ui", "#mouse 675 0", "#wait 30", Mark, "#ui", "#mouse -1125 0", "#key W 140", "#wait 10");
            Assert.Contains("Canvas 'ClawyTag'", s[1]);
            Assert.DoesNotContain("ClawyTag", s[2]);
            At(s[2], Restart);

            s = Level("StorageBasementDusk", "#mouse -450 0", "#key W 40", "#key R", "#wait 60", "#key LeftButton", "#wait 260", "#key W 140", "#wait 10");
            Assert.DoesNotContain(Restart, s[0]);
        }

        [Fact]
        public void TheShadowComesFromItsSpawnAndKillsAndSergeiDrainsStaminaThenHealth()
        {
            // Stepping back onto the basement's Tinky spawn turns the shadow on 20 m behind: it takes seconds to reach.
            string[] s = Level("StorageBasementDusk", "#key S 240", Mark, "#wait 360");
            Assert.DoesNotContain("BASEMENT", s[0]);
            At(s[1], "BASEMENT: Restoring checkpoint");

            // Arcade with every enemy off brings Sergei from 50 m behind; faced, he drains stamina, then kills.
            string data = GameProcess.DataFolder("{\"language\":\"en\"}",
                "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":3,\"tinkyDifficulty\":0,\"poDifficulty\":0,\"laaLaaDifficulty\":0,\"timeOfDay\":2}}");
            s = GameProcess.Run(data, "#wait 70", "#click Arcade", "#click Begin", "#wait 200", "#mouse 900 0", "#wait 600", Mark, "#ui",
                "#wait 420", Mark, "#ui", "#wait 420", Mark, "#ui").Split("> " + Mark);
            Assert.DoesNotContain("StaminaGUI' alpha=1", s[1]);
            Assert.Contains("StaminaGUI' alpha=1", s[2]);
            Assert.DoesNotContain(Dead, s[2]);
            Assert.Contains(Dead, s[3]);
        }

        [Fact]
        public void CollectingAiTakesACustardFlashesTheWatcherAndDiesOfThreeAxeHits()
        {
            string[] parts = Level("MainlandVersus", "#key W 150", "#wait 600", "damwhin", "#wait 200", "damwhin", "#wait 200", "damwhin", "#wait 60")
                .Single().Split("> damwhin");
            int took = At(parts[0], "Completed action 'WaitOnPoint'");
            int flash = At(parts[0], "Begin Attack");
            Assert.True(took < flash && flash < At(parts[0], "Completed action 'Teleport'"));
            Assert.Contains("Flash Player", parts[2]);
            Assert.DoesNotContain("Tinky died", parts[0] + parts[1]);
            Assert.Contains("Tinky died", parts[2]);
        }

        [Fact]
        public void NooNooHintsAboutTheBunnyUntilItBrakesAndPhilShowsOnlyWhenFlagged()
        {
            string[] walk = { "#mouse 450 0", "#key W 165", "give Bunny" };
            string[] s = Level("MainlandNight", walk.Concat(new[] { "#wait 320", Mark, "#ui" }).ToArray());
            Assert.Contains("'DialogueText': \"Give", s[1]);

            // Giving the bunny to Dipsy's body stops NooNoo: once braked it hints no more.
            s = Level("MainlandNight", walk.Concat(new[] { "#wait 30", "#key E", "give Bunny", "#wait 400", Mark, "#ui" }).ToArray());
            Assert.DoesNotContain("DialogueText", s[1]);

            // Phil stands back-right in MainlandDusk only after "087" on the hideout's PC; between his lines his screamer plays.
            // Tinky is switched off there, so that no spawn hint talks over him.
            string[] phil = { "load_level MainlandDusk", "#wait 300", "tinky_set_active 0", "#mouse 675 0", "#wait 30", Mark, "#ui", "#key E", "#wait 60",
                Mark, "#ui", "#wait 150", Mark, "#ui", "#wait 150", Mark, "#ui", "#wait 300", Mark, "#ui" };
            s = Level("HideoutDusk", new[] { "#wait 100", "#mouse 675 0", "#wait 30", "#key E", "#wait 60", "#click Key0", "#click Key8", "#click Key7", "#click KeyEnter" }
                .Concat(phil).Concat(phil.Take(7)).ToArray());
            Assert.Contains("'InteractionText': \"[E] Phil\"", s[1]);
            Assert.Contains("'DialogueText': \"I have", s[2]);
            Assert.Contains(Screamer, s[3]);
            Assert.Contains("'DialogueText': \"Never come back.\"", s[4]);
            Assert.Contains("Tinky AFK +ADD: 20", s[1] + s[2]);
            Assert.DoesNotContain("Phil", s[5]);
            Assert.DoesNotContain("Phil", s[6]);
        }
    }
}
