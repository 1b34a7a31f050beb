using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        [Fact]
        public void TheTimeOfDayPicksTheRemarkAndTreeCountAndAFallingTreeHitsOnceFor20()
        {
            // The mainland: a remark trigger 4 m ahead (Day or Dusk/Night line), a tree at (-5, 0, 16) that falls across
            // the path when the player is within 5.2 m; 2 trees stay live by Day, 1 by Night.
            string output = GameProcess.Run(GameProcess.NewDataFolder(), "cheats 1", "load_level MainlandNight", "#wait 300", "#key W 130", "#ui",
                "load_level MainlandDay", "#wait 300", "#key W 130", "#ui", "#key W 265", "#wait 60", "#ui", "dam 79", "#wait 30", "#ui", "dam 1", "#wait 60", "#ui");
            string[] s = output.Split("Canvas 'PlayerGUI'");

            Assert.Matches("Attempts to enable '1' trees, to disable: 1(.|\n)*Attempts to enable '2' trees, to disable: 0", output);
            Assert.Contains("'DialogueText': \"It is getting", s[1]);
            Assert.Contains("'DialogueText': \"Quiet out here", s[2]);
            Assert.DoesNotContain("Panel 'HealthBar'", s[2]);
            Assert.Contains("Panel 'HealthBar'", s[3]);
            Assert.DoesNotContain("YOU ARE DEAD", s[4]);
            Assert.Contains("YOU ARE DEAD", s[5]);
        }

        [Fact]
        public void CrouchingStillOnTheBenchRefillsStaminaFasterThanResting()
        {
            // Turned right, a 4 s run leaves 0.2 stamina and stops 27 m out, inside the bench (20-45 m). Resting crouched
            // refills it in 2.9 s; the bench within 1.5 s, so by 2.3 s the bar has faded.
            string output = GameProcess.Run(GameProcess.NewDataFolder(), "cheats 1", "load_level MainlandDay", "#wait 300", "#mouse 450 0",
                "#wait 30", "#key LeftShift+W 240", "#ui", "#key LeftCtrl 140", "#ui");
            MatchCollection bars = Regex.Matches(output, @"Panel 'StaminaGUI' alpha=([0-9.]+)");

            Assert.Equal(2, bars.Count);
            Assert.True(float.Parse(bars[0].Groups[1].Value, CultureInfo.InvariantCulture) > 0.8f);
            Assert.True(float.Parse(bars[1].Groups[1].Value, CultureInfo.InvariantCulture) < 0.3f);
        }
    }
}
