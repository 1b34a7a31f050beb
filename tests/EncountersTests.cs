using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The player starts at the origin facing +z; "#mouse 450 0" turns 90 degrees right. MainlandVersus: the berserk
    /// Tinky's dome 12 m right. MainlandDay: 6 m behind Tinky's idle-time zone, 10 m behind the scary maze (exit at 20 m).
    /// MainlandNight: silhouettes, 8 m behind two bunny spots; StorageBasementDusk: 4 m right the teleport; HideoutDay: the
    /// F1/F2 teleport test tool.
    /// </summary>
    public class EncountersTests
    {
        const string Mark = "bind_clear";

        // Each Mark line starts a new part of the output (part 0 is everything before the first).
        static string[] Level(string level, params string[] lines) =>
            GameProcess.Run(GameProcess.NewDataFolder(), new[] { "cheats 1", "load_level " + level, "#wait 300" }.Concat(lines).ToArray())
                .Split("> " + Mark);

        static string[] Swings(int n) => Enumerable.Repeat(new[] { "#key LeftButton 60", "#wait 40" }, n).SelectMany(s => s).ToArray();

        [Fact]
        public void TheBerserkTinkyHidesAfterThreeAxeHitsAndIsKnockedOutForGoodAfterTwoMore()
        {
            // Phase 1: it lunges and stalls in reach; three hits bring the datamosh that moves both to the phase-2 points.
            string[] s = Level("MainlandVersus", new[] { "#mouse 450 0", "#key 2", "#wait 60", "#key W 330", Mark }.Concat(Swings(4))
                .Concat(new[] { Mark, "#mouse 900 0", "#wait 60", "#mouse -900 0", "#key W 170", Mark }).Concat(Swings(4))
                .Concat(new[] { "#key W 30", "#wait 120", Mark, "#wait 300" }).ToArray());
            Assert.Contains("Completed action 'EvadePlayer'", s[0]);
            Assert.DoesNotContain("Enable datamosh", s[0]);
            Assert.Contains("Completed action 'AttackWindow'", s[1]);
            Assert.Contains("Enable datamosh", s[1]);
            // Phase 2: out of sight it hides on the cover 8-12 m away; two more hits knock it out, and once the player
            // stands by it the datamosh takes the player to the ending. It stays down.
            Assert.Contains("Completed action 'MoveToHidingSpot'", s[2]);
            Assert.DoesNotContain("'Death'", s[2]);
            Assert.Contains("Enable datamosh", s[3]);
            Assert.Contains("Completed action 'Death'", s[3]);
            Assert.DoesNotContain("'MoveToHidingSpot'", s[3].Substring(s[3].IndexOf("'Death'")) + s[4]);
        }

        [Fact]
        public void TheScaryMazeScreamsWhenItsTimeRunsOutRestartsAndItsExitLeadsToTheVersus()
        {
            // On the way the zone gives the idle Tinky 20 s more; standing in the maze for 5 s ends its time.
            string[] s = Level("MainlandDay", "#mouse 900 0", "#key W 250", "#wait 200", Mark, "#ui", "#wait 200", Mark, "#ui",
                "#wait 200", Mark, "#ui", "#key W 260", "#wait 300");
            Assert.Contains("Tinky AFK +ADD: 20", s[0]);
            Assert.DoesNotContain("ScreamerVideo", s[1]);
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[2]);
            Assert.DoesNotContain("ScreamerVideo", s[3]);
            Assert.Contains("active scene: MainlandVersus", s[3]);
        }

        [Fact]
        public void SilhouettesAppearBehindThePlayerOnTheSpawnersTimerAndFade()
        {
            // Every 10-11 s a figure stands for 3-4 s.
            string[] s = Level("MainlandNight", Mark, "#ui", "#wait 480", Mark, "#ui", "#wait 330", Mark, "#ui");
            Assert.DoesNotContain("FigureTag", s[1]);
            Assert.Contains("Canvas 'FigureTag'", s[2]);
            Assert.DoesNotContain("FigureTag", s[3]);
        }

        [Fact]
        public void ABunnyTheSpawnerLeftInMainlandNightCanBeGivenToDipsy()
        {
            // Taken from the spot 8 m behind (slightly right), then carried to Dipsy 6 m left of the start.
            string[] s = Level("MainlandNight", "tinky_set_active 0", "#mouse 865 0", "#key W 160", "#wait 20", "#mouse 0 -225", "#wait 30",
                "#key E 70", "#wait 30", "#mouse 700 225", "#wait 20", "#key W 190", "#wait 20", Mark, "#ui", "#key E", "#wait 30");
            Assert.Contains("'InteractionText': \"[E] Give the bunny\"", s[1]);
            Assert.Contains("Tinky add <color=green>DIPSY</color> AFK", s[1]);
        }

        [Fact]
        public void TheAvoidAttacksHintShowsFiveSecondsAfterTheSecondChaseEndsAtLowHealth()
        {
            // Out of Tinky's reach (noclip, 12 m up) two chases end in AFK; below 60 health the hint follows 5 s later.
            string[] s = Level("MainlandNight", "noclip", "#mouse 0 -1000", "#key W 300", "tinky_afk 0 -1", "#wait 300", "tinky_despawn 10",
                "#wait 30", "tinky_afk 0 0", "#wait 600", "tinky_despawn 10", "#wait 10", Mark, "#ui", "dam 50", "#wait 240", Mark, "#ui",
                "#wait 120", Mark, "#ui");
            Assert.Equal(2, s[0].Split("BeginEncounter->Chase").Length - 1);
            Assert.DoesNotContain("HelpText", s[1]);
            Assert.DoesNotContain("HelpText", s[2]);
            Assert.Contains("'HelpText': \"He is faster than you: hide or break his line of sight.\"", s[3]);
        }

        [Fact]
        public void F1LeavesTheTestTinkysGhostForASecond()
        {
            string[] s = Level("HideoutDay", "#key F1", "#wait 10", Mark, "#ui", "#wait 70", Mark, "#ui");
            Assert.Contains("Canvas 'TeleportGhostTag'", s[1]);
            Assert.DoesNotContain("TeleportGhostTag", s[2]);
        }

        [Fact]
        public void TheBasementTeleportShowsTheVideoAndPutsThePlayerBeforeTheFuse()
        {
            string[] s = Level("StorageBasementDusk", "#mouse 450 0", "#key W 120", "#wait 10", Mark, "#ui", "#wait 200", "#mouse -450 -225",
                "#wait 60", Mark, "#ui");
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[1]);
            Assert.Contains("'InteractionText': \"[E] Take fuse\"", s[2]);
        }
    }
}
