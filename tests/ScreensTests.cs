/*
 * Runs the game with scripted input and checks the UI tree dumps taken at chosen points, covering
 * the options sliders, the PC windows and the epilogue tape. Play turns each Look line into Look
 * followed by "#ui", so every dump follows an echoed marker. Screens cuts the output at those
 * markers, so s[i] is the i-th marked screen.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ScreensTests
    {
        /// <summary>
        /// Marker line; its echo "&gt; bind_clear" in the output separates the screens.
        /// </summary>
        const string Look = "bind_clear";

        /// <summary>
        /// Skip(1) drops the text before the first marker, so index 0 is the first screen; each
        /// piece runs until the next marker.
        /// </summary>
        static string[] Screens(string output) => output.Split("> " + Look).Skip(1).ToArray();

        static string[] Play(string data, params string[] lines)
        {
            // Look and "#ui" share one entry with a newline between them, so the dump comes
            // straight after the marker; other lines pass through unchanged.
            return Screens(GameProcess.Run(data, lines.Select(l => l == Look ? Look + "\n#ui" : l).ToArray()));
        }

        [Fact]
        public void OptionSlidersShowTheirValuesJumpToAClickAndEachPanelTakesTheFocus()
        {
            // Starting at 0.8 makes the first screen show "80%"; the file is read again at the end
            // to check the saved value.
            string data = GameProcess.DataFolder("{\"language\":\"en\",\"masterVolume\":0.8}");
            // Four screens: options open, after setting 0.37, after clicking the slider (0.5), and
            // after Back.
            string[] s = Play(data, "#wait 70", "cheats 1", "#click Options", Look, "#set MasterVolume 0.37", Look,
                "#click MasterVolume", Look, "#click OptionsBack", Look);

            // Each slider formats its value differently: percent for volume, two decimals for
            // gamma, one decimal for sensitivity over [0..2].
            Assert.Contains("HorizontalSelectorPanel 'Shadows' (selected)", s[0]);
            Assert.Contains("HorizontalStealingSlider 'Gamma' value=0.5 [0..1] \"0.50\"", s[0]);
            Assert.Contains("HorizontalStealingSlider 'MasterVolume' value=0.8 [0..1] \"80%\"", s[0]);
            Assert.Contains("HorizontalStealingSlider 'Sensitivity' value=1 [0..2] \"1.0\"", s[0]);
            Assert.Contains("'MasterVolume' (selected) value=0.37 [0..1] \"37%\"", s[1]);
            Assert.Contains("'MasterVolume' (selected) value=0.5 [0..1] \"50%\"", s[2]);
            // After Back, Continue holds the selection, so the returned-to panel takes the focus.
            Assert.Contains("Button2 'Continue' (selected)", s[3]);
            Assert.Contains("\"masterVolume\": 0.5,", File.ReadAllText(Path.Combine(data, "settings.json")));
        }

        [Fact]
        public void PCWindowsComeToTheFrontCloseByTheirButtonAndWhenLeavingThePC()
        {
            // Three screens: after both keypad entries, after DossierClose, and after pressing E
            // twice to leave and re-enter the PC.
            string[] s = Play(GameProcess.NewDataFolder(), "cheats 1", "load_level HideoutDusk", "#wait 300", "#mouse 675 0", "#wait 30",
                "#key E", "#wait 60", "#click Key6", "#click Key6", "#click Key6", "#click KeyEnter", "#click Key0", "#click Key8",
                "#click Key7", "#click KeyEnter", Look, "#click DossierClose", Look, "#key E", "#wait 60", "#key E", "#wait 60", Look);

            // The exact substring fixes the order: the Dossier text and its close button sit
            // directly before PhilText.
            Assert.Contains("'DossierText': \"Dossier\"\n  Button 'DossierClose' \"X\"\n  Text 'PhilText'", s[0]);
            Assert.DoesNotContain("Dossier", s[1]);
            Assert.Contains("PhilText", s[1]);
            Assert.Contains("Button 'KeyEnter'", s[2]);
            Assert.DoesNotContain("PhilText", s[2]);
        }

        [Fact]
        public void SpaceOnTheEpilogueTapeReturnsToTheMenuButNotDuringTheCredits()
        {
            string output = GameProcess.Run(GameProcess.NewDataFolder(), "cheats 1", "load_level Epilogue", "#wait 240", "#key Space",
                "#wait 360", "#ui", "#key Space", "#wait 60");

            // If the Epilogue scene line is missing, IndexOf gives -1 and Substring throws,
            // failing the test.
            string tape = output.Substring(output.IndexOf("active scene: Epilogue"));
            Assert.Contains("Canvas 'EpilogueCamera'", tape);
            // The Menu scene must appear after the dump showing the epilogue canvas, not before
            // it.
            Assert.Contains("active scene: Menu", tape.Substring(tape.IndexOf("Canvas 'EpilogueCamera'")));
        }
    }
}
