/*
 * Drives the game end to end through its arcade mode and the epilogue. Each test builds a data
 * folder with a save JSON and runs the game with a script of console commands and '#' input steps.
 * It then searches the returned output and the rewritten save.json. The '#ui' steps print dumps of
 * canvases and texts, so assertions slice the output at an echoed command or a canvas name and
 * match inside each slice.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ArcadeTests
    {
        /// <summary>
        /// A later start in English with the given save, up to the menu, then the lines.
        /// </summary>
        static string Start(out string data, string save, params string[] lines)
        {
            // The settings only fix the language to English, so the label texts asserted below are
            // the English ones; the save string sets the starting arcade block.
            data = GameProcess.DataFolder("{\"language\":\"en\"}", save);
            // The wait goes first so the caller's lines start only after it: the array is one
            // longer and the lines are copied in from index 1.
            var all = new string[lines.Length + 1];
            all[0] = "#wait 70";
            lines.CopyTo(all, 1);
            return GameProcess.Run(data, all);
        }

        /// <summary>
        /// All whitespace is removed, so compact patterns such as "custardCount":7, match however
        /// the game indents the file.
        /// </summary>
        static string Save(string data) => Regex.Replace(File.ReadAllText(Path.Combine(data, "save.json")), "\\s", "");

        // Everything printed after a line typed into the console.
        static string After(string output, string line) => output.Substring(output.IndexOf("> " + line));

        [Fact]
        public void SetupSelectorsWriteTheArcadeBlockAndBeginLoadsTheChosenLevel()
        {
            // From a save with no arcade block, one step on each selector gives Dusk, Hard,
            // Disabled and 7. The block stores them as timeOfDay 1, tinkyDifficulty 2,
            // poDifficulty 0 and custardCount 7.
            string output = Start(out string data, "{\"unlockExtras\":true}", "#click Arcade", "#click TimeOfDayNext",
                "#click TinkyDifficultyNext", "#click PoPrev", "#click LaaLaaPrev", "#click CustardCountPrev", "#ui", "#click Begin", "#wait 150");

            Assert.Contains("HorizontalSelectorPanel 'TimeOfDay' \"Dusk\"", output);
            Assert.Contains("HorizontalSelectorPanel 'TinkyDifficulty' \"Hard\"", output);
            Assert.Contains("HorizontalSelectorPanel 'Po' \"Disabled\"", output);
            Assert.Contains("HorizontalSelectorPanel 'CustardCount' \"7\"", output);
            Assert.Contains("active scene: ArcadeDusk", output);
            Assert.Contains("\"custardCount\":7,\"tinkyDifficulty\":2,\"poDifficulty\":0,\"laaLaaDifficulty\":0,\"timeOfDay\":1", Save(data));
        }

        [Fact]
        public void CustardCountPastTenWrapsToOne()
        {
            // Next from 10 shows 1, so the count wraps at the top instead of going on to 11.
            string output = Start(out string data, "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":10}}",
                "#click Arcade", "#click CustardCountNext", "#ui", "#click Begin", "#wait 150");

            Assert.Contains("HorizontalSelectorPanel 'CustardCount' \"1\"", output);
            Assert.Contains("\"custardCount\":1,", Save(data));
        }

        [Fact]
        public void RunWithEveryEnemyOffBringsSergeiAndWinFinishesWithTheAddedTime()
        {
            string output = Start(out _, "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":3,\"tinkyDifficulty\":0,\"poDifficulty\":0,\"laaLaaDifficulty\":0,\"timeOfDay\":2}}",
                "#click Arcade", "#click Begin", "#wait 200", "#ui", "atime 100", "win", "#wait 480", "#ui");

            // The slice runs from the level load to the echoed atime command, so it holds only the
            // dump taken during the level and none of the score screens.
            string run = output.Substring(output.IndexOf("active scene: ArcadeNight"));
            string level = run.Substring(0, run.IndexOf("> atime"));
            Assert.Contains("Canvas 'SergeiTag'", level);
            Assert.DoesNotContain("'PoTag'", level);
            Assert.DoesNotContain("'LaaLaaTag'", level);
            Assert.DoesNotContain("'TinkyTag'", level);
            string score = After(output, "win");
            Assert.Contains("'Summary': \"Arcade run\\nNight, 3 custards, Disabled\"", score);
            Assert.Contains("'TimeValue': \"01:40.", score);
        }

        [Fact]
        public void ScoreCountsTimeAndCustardsThenStoresTheBestsAndAchievements()
        {
            string output = Start(out string data,
                "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":8,\"tinkyDifficulty\":4,\"bestTime\":{\"timeMap\":[0,0,0,0,0,0,0,0,500,0,0,0]}}}",
                "#click Arcade", "#ui", "#click Begin", "#wait 200", "#ui", "atime 100", "win", "#wait 540", "#ui", "#click ScoreContinue", "#ui");

            // The stored best of 500 at index 8 shows on the menu as 08:20, matching the selected
            // count of 8 custards.
            Assert.Contains("Text 'BestTime': \"08:20\"", output);
            string run = output.Substring(output.IndexOf("active scene: ArcadeDay"));
            string level = run.Substring(0, run.IndexOf("> atime"));
            Assert.Contains("Canvas 'TinkyDemonTag'", level);
            Assert.DoesNotContain("'TinkyTag'", level);
            // screens[0] is the text before the first dump after win, screens[1] the tally of
            // score events and screens[2] the totals shown after ScoreContinue.
            string[] screens = After(output, "win").Split("Canvas 'MenuCanvas'");
            Assert.Contains("'ScoreEventLabel': \"Time Score\"\n  Text 'ScoreEventValue': \"800\"", screens[1]);
            // 800 for the time, 8 custards at 100 x 3 (Demon).
            Assert.Contains("'ScoreValue': \"3200\"", screens[2]);
            Assert.Contains("'BestTimeValue': \"01:40.", screens[2]);
            string save = Save(data);
            Assert.Contains("\"bestScore\":3200", save);
            // Twelve entries where only index 8 changed, from 500 to the run's 100 seconds; values
            // come back written as decimals such as 0.0.
            Assert.Matches("\"timeMap\":\\[(0\\.0,){8}100\\.0\\d*,0\\.0,0\\.0,0\\.0\\]", save);
            Assert.Contains("\"achievements\":66", save);
        }

        [Fact]
        public void LiveCounterShowsTheDeathAndRecordingStopsAfterIt()
        {
            string output = Start(out _, "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":3}}",
                "#click Arcade", "#click Begin", "#wait 200", "cheats 1", "kill", "#wait 30", "#ui", "win", "#wait 150", "#ui", "#wait 330");

            // After the kill the counter shows -1000 for the death and custard events are ignored,
            // so the end score stays -1000 and the Menu scene does not load within the remaining
            // waits.
            string death = After(output, "kill");
            Assert.Contains("'ArcadeEventScore': \"-1000\"\n  Text 'ArcadeEventLabel': \"Died\"", death);
            Assert.Contains("Ignoring game event 'CustardCollected' because player has already died!", death);
            string end = After(output, "win");
            Assert.Contains("'ArcadeScore': \"-1000\"", end);
            Assert.DoesNotContain("active scene: Menu", end);
        }

        [Fact]
        public void ACheatCommandVoidsTheRun()
        {
            string output = Start(out _, "{\"unlockExtras\":true,\"arcade\":{\"custardCount\":3}}",
                "#click Arcade", "#click Begin", "#wait 200", "cheats 1", "heal 10", "win", "#wait 880", "#ui", "#wait 100", "#ui");

            string[] screens = After(output, "win").Split("Canvas 'MenuCanvas'");
            // With cheats on, heal adds a Cheats event of -600, and the summary's total reads 0.
            Assert.Contains("'ScoreEventLabel': \"Cheats\"\n  Text 'ScoreEventValue': \"-600\"", screens[1]);
            Assert.Contains("'ScoreValue': \"0\"", screens[2]);
        }

        [Fact]
        public void EpilogueRollsTheCreditsThenUnlocksExtrasAndItsMenuButtonReturns()
        {
            string output = Start(out string data, "{}", "cheats 1", "load_level Epilogue", "#wait 240", "#ui", "#wait 360", "#ui",
                "#click Menu", "#wait 150");

            string[] screens = After(output, "load_level Epilogue").Split("Canvas 'Credits'");
            // Assert.Matches takes a regex, so the character class accepts either Developer A or
            // Developer B.
            Assert.Matches("'DevName': \"Developer [AB]\"", screens[1]);
            Assert.Contains("Button 'Menu' \"Menu\"", screens[2]);
            Assert.Contains("\"unlockExtras\":true", Save(data));
            Assert.Contains("active scene: Menu", screens[2]);
        }

        [Fact]
        public void EpilogueCameraClockJumpsForwardStopsAndRewindsOnItsTimelineSignals()
        {
            string output = Start(out _, "{}", "cheats 1", "load_level Epilogue", "#wait 800", "#ui", "#wait 60", "#ui", "#wait 200", "#ui");

            var marks = Regex.Matches(output, "'TimeMark': \"([^\"]*)\"");
            // The first two dumps, 60 waits apart, show the same mark, so the clock stood still;
            // the third shows it rewound to zero.
            Assert.StartsWith("03:02:3", marks[0].Groups[1].Value);
            Assert.Equal(marks[0].Groups[1].Value, marks[1].Groups[1].Value);
            Assert.Equal("00:00:00", marks[2].Groups[1].Value);
        }
    }
}
