/*
 * Checks player behaviour end to end on fresh data folders: saving the level on entry, movement
 * speeds and falls, stamina, crouching, footstep surfaces, noclip, the intro cutscene, damage and
 * death, and console commands. Each test scripts console commands, key holds lasting a number of
 * frames, and mouse moves. It then splits the output on the PlayerGUI canvas name or on console
 * echoes, to look at one dump or one command at a time. Speed checks are timed so that one dump
 * falls just before a fatal fall off the ground's edge and the next just after it.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        /// <summary>
        /// Counting this log line gives the number of times the hideout level was loaded.
        /// </summary>
        const string Hideout = "Begin loading scenes (Assets/Scenes/HideoutDay.unity)";

        /// <summary>
        /// Regex.Escape makes parentheses and dots in part match literally.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void EnteringALevelSavesItAndContinueReturnsThere()
        {
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 300");
            // Loading HideoutDay must record level 1 in the save before the process ends.
            Assert.Contains("\"level\":1", File.ReadAllText(Path.Combine(data, "save.json")));

            // The second run reuses the same folder, so Continue must find the saved level and
            // enter it with the player HUD.
            output = GameProcess.Run(data, "#wait 200", "#click Continue", "#wait 200", "#ui");
            Assert.Contains(Hideout, output);
            Assert.Contains("Canvas 'PlayerGUI'", output);
        }

        [Fact]
        public void WalkingCoversWalkSpeedTimesTimeAndOffTheGroundEdgeIsAFatalFall()
        {
            // 2.5 m/s (reached in 1/3 s): 39 s end 2.9 m before the ground's edge at 100 m, 41 s 2.1 m past it.
            string data = GameProcess.NewDataFolder();
            // At 60 frames per second the 2340-frame hold is 39 s of walking, and the extra 120
            // frames bring the total to 41 s; each 420-frame wait lets a fall finish before the
            // dump.
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 300", "#key W 2340", "#wait 420", "#ui",
                "#key W 120", "#wait 420", "#ui");
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            Assert.DoesNotContain("YOU ARE DEAD", screens[1]);
            Assert.Contains("YOU ARE DEAD", screens[2]);
        }

        [Fact]
        public void RunningDrainsStaminaThatRechargesAfterTheDelayButCrouchingCannotRun()
        {
            string data = GameProcess.NewDataFolder();
            // The first hold is crouched, so Shift does not run and the stamina bar stays faded;
            // the second is a real 2 s run that shows it; after a 400-frame rest it must have
            // faded again.
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 300", "#key LeftCtrl+LeftShift+W 120", "#ui",
                "#key LeftShift+W 120", "#ui", "#wait 400", "#ui");
            MatchCollection bars = Regex.Matches(output, @"Panel 'StaminaGUI' alpha=([0-9.]+)");
            Assert.Equal(3, bars.Count);
            Assert.True(float.Parse(bars[0].Groups[1].Value, CultureInfo.InvariantCulture) < 0.2f);
            Assert.True(float.Parse(bars[1].Groups[1].Value, CultureInfo.InvariantCulture) > 0.8f);
            Assert.True(float.Parse(bars[2].Groups[1].Value, CultureInfo.InvariantCulture) < 0.2f);
        }

        [Fact]
        public void UnderALowCeilingReleasingCtrlKeepsThePlayerCrouchedUntilOutFromUnderIt()
        {
            // The hideout's low ceiling is 3-5 m back-left: crouched under it the player cannot run; out from under it, it
            // stands and runs.
            string output = GameProcess.Run(GameProcess.NewDataFolder(), "cheats 1", "load_level HideoutDay", "#wait 300",
                "#mouse 1125 0", "#key LeftCtrl+W 150", "#wait 60", "#key LeftShift+W 60", "#ui", "#key LeftShift+W 150", "#ui");
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            // screens[1] is the Shift hold while still under the ceiling, so no stamina bar
            // appears; screens[2] comes after moving out, where running shows it.
            Assert.DoesNotContain("StaminaGUI", screens[1]);
            Assert.Contains("StaminaGUI", screens[2]);
        }

        [Fact]
        public void StepsOnMainlandDusksTerrainCarryTheSurfaceOfTheLayerUnderThem()
        {
            // Sand about the start, grass from 6 m behind it on.
            string[] parts = GameProcess.Run(GameProcess.NewDataFolder(), "cheats 1", "load_level MainlandDusk", "#wait 200", "#key W 60",
                "bind_clear", "#sounds", "#mouse 900 0", "#key W 300", "bind_clear", "#sounds").Split("> bind_clear");
            // parts[1] covers the walk at the start and parts[2] the walk after turning around,
            // with bind_clear echoes marking the boundaries.
            Assert.Contains("Sound 'event:/Player/Footsteps' Is2D=1 Surface=2", parts[1]);
            Assert.DoesNotContain("Surface=0", parts[1]);
            Assert.Contains("Sound 'event:/Player/Footsteps' Is2D=1 Surface=0", parts[2]);
        }

        [Fact]
        public void NoclipFlightAlongTheViewFallsBelowTheWorldAtItsSpeed()
        {
            // noclip flies at 1.5 x run speed (11.25 m/s) along the view; the pitch is clamped to 80 degrees,
            // so the fall is 11.08 m/s and y = -200 (death) is reached after 18.05 s = 1083 frames.
            string data = GameProcess.NewDataFolder();
            // 1050 frames is 17.5 s, short of the 18.05 s to reach y = -200; the extra 60 frames
            // bring it to 18.5 s, past it.
            string[] dive = { "cheats 1", "load_level HideoutDay", "#wait 300", "noclip", "#mouse 0 -1000", "#key W 1050", "#ui", "#key W 60", "#wait 40", "#ui" };
            string output = GameProcess.Run(data, dive);
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            Assert.Equal(3, screens.Length);
            Assert.DoesNotContain("YOU ARE DEAD", screens[1]);
            Assert.Contains("YOU ARE DEAD", screens[2]);

            // A tenth of the sensitivity turns the view by 8 degrees only: the flight stays near the ground.
            string settings = Path.Combine(data, "settings.json");
            // Replace matches only the exact indented form written on the first run; if that text
            // differs, nothing changes and the second run repeats the dive.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"mouseSensitivity\": 1.0", "\"mouseSensitivity\": 0.04"));
            output = GameProcess.Run(data, dive);
            Assert.DoesNotContain("YOU ARE DEAD", output);
        }

        [Fact]
        public void TheHideoutIntroCutsceneHidesTheHudForItsLengthAndHoldingSpaceSkipsIt()
        {
            // The 2 s intro starts with the scene (about frame 65); the health bar shows only when no cutscene plays.
            string data = GameProcess.NewDataFolder();
            // The first dump falls inside the intro, the second after it ends; the level is then
            // loaded again and Space is held 65 frames before the third dump.
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 80", "dam 10", "#ui", "#wait 150", "#ui",
                "load_level HideoutDay", "#wait 80", "dam 10", "#key Space 65", "#ui");
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            Assert.Contains("Slider 'SkipSlider' value=0", screens[1]);
            Assert.DoesNotContain("HealthBar", screens[1]);
            Assert.Contains("Panel 'HealthBar' alpha=", screens[2]);
            Assert.DoesNotContain("SkipCutscene", screens[2]);
            Assert.Contains("Slider 'SkipSlider' value=1", screens[3]);
            Assert.Contains("Panel 'HealthBar' alpha=", screens[3]);
        }

        [Fact]
        public void DamageShowsTheHealthBarAndDeathOffersRestartAndQuit()
        {
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 300", "#ui", "dam 30", "#wait 10", "#ui",
                "heal 10", "kill", "#wait 60", "#ui", "#click Restart", "#wait 200", "#ui", "kill", "#wait 60", "#ui", "#click Quit", "#wait 200", "#ui");
            // Screens are: before damage, after dam 30, after the first kill, after Restart, then
            // after the second kill, with the menu dump after Quit kept inside screens[5] because
            // it has no PlayerGUI canvas.
            string[] screens = output.Split("Canvas 'PlayerGUI'");
            Assert.DoesNotContain("HealthBar", screens[1]);
            Assert.Contains("Panel 'HealthBar' alpha=", screens[2]);
            Assert.Contains("Text 'DeadText': \"YOU ARE DEAD\"", screens[3]);
            Assert.Contains("Text 'HintText': \"Hint: damage fades", screens[3]);
            // One load at the start and one from Restart.
            Assert.Equal(2, Count(output, Hideout));
            Assert.DoesNotContain("YOU ARE DEAD", screens[4]);
            // Only the first death after start gets the damage hint; the next one a normal hint.
            Assert.Contains("Text 'HintText': \"Hint: keep moving", screens[5]);
            Assert.Contains("Begin loading scenes (Assets/Scenes/Menu.unity)", output);
            // Searching from the Menu load inside screens[5] checks that Quit reached the main
            // menu.
            Assert.Contains("Button2 'Continue'", screens[5].Substring(screens[5].IndexOf("Menu.unity")));
        }

        [Fact]
        public void PlayerUiTogglesTheHudGgfTriplesTheSpeedAndAWrongArgumentIsRefused()
        {
            string data = GameProcess.NewDataFolder();
            string output = GameProcess.Run(data, "cheats 1", "load_level HideoutDay", "#wait 300", "player_ui", "#ui", "player_ui",
                "player_hands", "dam", "load_level Nowhere", "#wait 10", "#ui", "ggf", "#key W 780", "#ui", "#key W 60", "#wait 420", "#ui");
            // Splitting on the "> " echo prefix gives one part per command: parts[3] holds the
            // first player_ui and its dump, parts[6] holds dam, parts[7] holds load_level Nowhere
            // and its dump, and parts[8] holds ggf.
            string[] parts = output.Split("> ");
            Assert.DoesNotContain("Canvas 'PlayerGUI'", parts[3]);
            Assert.StartsWith("dam\n<color=red>Arguments are invalid", parts[6].Replace("\r", ""));
            Assert.StartsWith("load_level Nowhere\n<color=red>Arguments are invalid", parts[7].Replace("\r", ""));
            Assert.Contains("Canvas 'PlayerGUI'", parts[7]);
            Assert.DoesNotContain("HealthBar", parts[7]);
            // Only the first load counts, so the refused load_level Nowhere loaded nothing.
            Assert.Equal(1, Count(output, Hideout));
            Assert.DoesNotContain("Error during command", output);
            // 3 x 2.5 m/s: 13 s end short of the ground's edge at 100 m, 14 s past it (a fatal fall).
            string[] screens = parts[8].Split("Canvas 'PlayerGUI'");
            Assert.DoesNotContain("YOU ARE DEAD", screens[1]);
            Assert.Contains("YOU ARE DEAD", screens[2]);
        }
    }
}
