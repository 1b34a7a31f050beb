/*
 * Runs the game in HideoutDay with scripted input and checks timed effects on screen: typed
 * dialogue with language fallbacks, subtitles, the screamer freeze, music and zone overrides, the
 * load overlay with the datamosh trigger, and the menu's audio text. Screens returns one UI dump
 * per #ui, so the waits between #ui lines pick the moments each assert checks.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class EffectsTests
    {
        // Runs HideoutDay after the given lines; each "#ui" there prints the DEBUG_TEXT canvas first, so the
        // screens come back one per "#ui".
        static string[] Screens(string output) => output.Split("Text 'DEBUG_TEXT'").Skip(1).ToArray();

        /// <summary>
        /// The start waits run before the test's own lines, so each test's timings count from after
        /// load_level.
        /// </summary>
        static string RunHideout(string data, params string[] lines)
        {
            return GameProcess.Run(data, new[] { "#wait 120", "cheats 1", "load_level HideoutDay", "#wait 200" }.Concat(lines).ToArray());
        }

        [Fact]
        public void DialogueTypesRowsInTheLanguageWithFallbacksStopsOnLoadAndRefusesAMissingOne()
        {
            string data = GameProcess.DataFolder("{\"language\":\"ru\"}");

            // Seven #ui lines give s[0] to s[6]; the last one follows a restarted dialogue and a
            // reload, and RightBracket comes after it.
            string output = RunHideout(data, "#key LeftBracket", "#wait 20", "#ui", "#wait 70", "#ui", "#wait 90", "#ui",
                "#wait 60", "#ui", "#wait 50", "#ui", "#wait 60", "#ui",
                "#key LeftBracket", "load_level HideoutDay", "#wait 200", "#ui", "#key RightBracket");
            string[] s = Screens(output);

            Assert.Contains("'DialogueText': \"Эй.\"", s[0]);
            Assert.Contains("'DialogueSpeaker': \"Тинки\"", s[0]);
            // Only the start of the second line is checked, since it is still being typed at this
            // screen.
            Assert.Contains("'DialogueText': \"Эй. И", s[1]);
            Assert.Contains("'DialogueText': \"...\"", s[2]);
            Assert.DoesNotContain("DialogueSpeaker", s[2]);
            Assert.Contains("'DialogueText': \"Bye\"", s[3]);
            Assert.Contains("'DialogueSpeaker': \"NOONOO\"", s[3]);
            Assert.Contains("'DialogueText': \"MIS//EL\"", s[4]);
            Assert.DoesNotContain("DialogueText", s[5]);
            Assert.DoesNotContain("DialogueText", s[6]);
            Assert.Contains("Can't play null dialogue", output);
        }

        [Fact]
        public void SubtitleLinesShowForTheirTimes()
        {
            // After S is held for 250, waits of 80, 30 and 60 sample the first line, a gap, the
            // second line and the end.
            string[] s = Screens(RunHideout(GameProcess.NewDataFolder(), "#key S 250", "#ui", "#wait 80", "#ui", "#wait 30", "#ui", "#wait 60", "#ui"));

            Assert.Contains("'SubtitleText': \"Tinky: Who is there?\"", s[0]);
            Assert.DoesNotContain("SubtitleText", s[1]);
            Assert.Contains("'SubtitleText': \"Noo-Noo: Run!\"", s[2]);
            Assert.DoesNotContain("SubtitleText", s[3]);
        }

        [Fact]
        public void ScreamerFreezesTimeForItsLengthThenEnds()
        {
            string[] s = Screens(RunHideout(GameProcess.NewDataFolder(),
                "#key A 200", "#key LeftBracket", "#key A 100", "#ui", "#wait 60", "#ui", "#wait 90", "#ui"));

            // Snapshots the dialogue text as typed at the first screen, up to its line end.
            string typed = s[0].Split("'DialogueText': ")[1].Split('\n')[0];
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[0]);
            Assert.Contains("Panel 'ScreamerVideo' alpha=1", s[1]);
            // The text is unchanged 60 later while the screamer shows, so typing was frozen; once
            // the screamer ends, the snapshot is gone.
            Assert.Contains("'DialogueText': " + typed, s[1]);
            Assert.DoesNotContain("ScreamerVideo", s[2]);
            Assert.DoesNotContain("'DialogueText': " + typed, s[2]);
        }

        [Fact]
        public void MusicAndZoneOverridesFollowThePlayer()
        {
            string output = RunHideout(GameProcess.NewDataFolder(), "#ui", "#key W 260", "#ui", "#key S 100", "#ui", "#key S 100", "#ui");
            string[] s = Screens(output);

            Assert.DoesNotContain("Danger", s[0]);
            Assert.Contains("Danger:", s[1]);
            // Deep in the zone its value reads 1, followed by the escaped newline of the printed
            // text; s[2], on the way back out, shows a fraction.
            Assert.Contains(": 1\\n", s[1].Split("Danger")[1]);
            Assert.Matches(@"Danger:-?\d+: 0\.\d+", s[2]);
            Assert.DoesNotContain("Danger", s[3]);
            // Takes the third word of each MUSIC TRACK line in order, so the track changes are
            // checked as one sequence.
            string music = string.Join(",", output.Split('\n').Where(l => l.StartsWith("MUSIC TRACK")).Select(l => l.Split(' ')[2]));
            Assert.Equal("BaseMusic,CombatMusic,BaseMusic", music);
        }

        [Fact]
        public void OverlayCoversTheLoadAndDatamoshTriggerPlaysAndTeleportsThePlayer()
        {
            string output = GameProcess.Run(GameProcess.NewDataFolder(), "#wait 120", "cheats 1", "load_level HideoutDay", "#wait 20", "#ui",
                "#wait 180", "#key D 300", "#wait 60", "#ui");
            string last = Screens(output)[0];

            // Searching only between the load_level echo and the active scene line requires the
            // overlay to be up during the load itself.
            Assert.Contains("Canvas 'ScreenOverlay", output.Substring(output.IndexOf("> load_level")).Split("active scene: HideoutDay")[0]);
            Assert.DoesNotContain("ScreenOverlay", last);
            Assert.Contains("Enable datamosh", output);
            Assert.Contains("Danger:", last);
            Assert.True(output.IndexOf("MUSIC TRACK CombatMusic") > output.IndexOf("Enable datamosh"));
        }

        [Fact]
        public void TheMenuRunsItsAudioSystem()
        {
            // With a settings.json of {}, the game starts at the menu, and 70 later its debug text
            // already lists audio zone variables.
            string output = GameProcess.Run(GameProcess.DataFolder("{}"), "#wait 70", "#ui");

            Assert.Contains("'DEBUG_TEXT': \"Audio zone variables:\\nMusicTrack", output);
        }
    }
}
