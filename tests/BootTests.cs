/*
 * Checks first and later starts of the game. A fresh data folder gets an indented settings.json
 * with masterVolume 0.8, a save.json and the slides. A volume edited to 0.25 between runs is kept,
 * and the game goes to the Menu without slides.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstStartWritesSettingsAndSaveAndShowsTheSlides()
        {
            string data = GameProcess.NewDataFolder();

            string output = GameProcess.Run(data, "#wait 90", "#ui", "#wait 600", "#click SetupContinue", "#wait 240");

            string settings = File.ReadAllText(Path.Combine(data, "settings.json"));
            Assert.Contains("\n", settings);
            Assert.Contains("\"masterVolume\": 0.8", settings);
            Assert.True(File.Exists(Path.Combine(data, "save.json")));
            Assert.Contains("Slide_Warning", output);
            // The last slide's button leaves for the menu.
            Assert.Contains("active scene: Menu", output);
        }

        [Fact]
        public void LaterStartReadsSettingsAndLoadsTheMenu()
        {
            string data = GameProcess.NewDataFolder();
            GameProcess.Run(data);
            string path = Path.Combine(data, "settings.json");
            // The Replace needs the exact text the first run wrote, including the space after the
            // colon; without a match the file keeps 0.8 and the 0.25 check fails.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"masterVolume\": 0.8", "\"masterVolume\": 0.25"));

            string output = GameProcess.Run(data, "#wait 240");

            Assert.Contains("\"masterVolume\": 0.25", File.ReadAllText(path));
            Assert.Contains("active scene: Menu", output);
            Assert.DoesNotContain("Slide_Warning", output);
        }
    }
}
