/*
 * Checks the main menu end to end by running the game through GameProcess with scripted lines and
 * reading what it prints: UI dumps from "#ui", scene-loading logs, and the save.json and
 * settings.json files left in the data folder. Each test builds a data folder from a settings JSON
 * and an optional save JSON, waits for the menu, then clicks, sets or presses controls by object
 * name. Assertions search the combined output, often narrowed with Between or Substring so that a
 * check sees only one menu entry or one phase of the run.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// A later start (settings.json present, so no setup slides) with the given save, up to the menu.
        /// </summary>
        static string StartMenu(out string data, string save, string settings, params string[] lines)
        {
            // The data folder path goes back through the out parameter so that a test can read the
            // files the game wrote there after the run.
            data = GameProcess.DataFolder(settings, save);
            var all = new string[lines.Length + 1];
            // A fixed 70-frame wait comes before the caller's lines so that they run once the menu
            // is up; for example, lines { "#ui" } become { "#wait 70", "#ui" }.
            all[0] = "#wait 70";
            lines.CopyTo(all, 1);
            return GameProcess.Run(data, all);
        }

        /// <summary>
        /// Settings that fix the language, so that the English button labels asserted below apply.
        /// </summary>
        const string English = "{\"language\":\"en\"}";

        /// <summary>
        /// This overload uses the English settings and discards the folder path, for tests that
        /// only inspect output.
        /// </summary>
        static string StartMenu(string save, params string[] lines) => StartMenu(out _, save, English, lines);

        static string Between(string output, string from, string to)
        {
            // If from is missing, start is -1 and Substring throws, so the test fails at once
            // instead of checking the wrong text.
            int start = output.IndexOf(from);
            // The search for to begins after from, so to cannot match inside from itself; the
            // result keeps from and stops just before to, and throws if to never follows.
            return output.Substring(start, output.IndexOf(to, start + from.Length) - start);
        }

        [Fact]
        public void ContinueIsLockedOnAFreshSaveAndLoadsTheLatestPlayedLevel()
        {
            // Without a save, Continue carries its lock text and the click must not load any
            // level.
            string fresh = StartMenu(null, "#ui", "#click Continue", "#wait 70");
            Assert.Contains("Button2 'Continue' (selected) \"Continue\"\n  Text 'Lock': \"(locked)\"", fresh);
            Assert.Contains("Button 'Options' \"Options\"", fresh);
            Assert.DoesNotContain("Assets/Scenes/HideoutDay", fresh);

            // latestPlayedLevel 3 unlocks Continue; the lock check is limited to the dump between
            // the Continue and NewGame entries, and the click must make HideoutDusk the active
            // scene.
            string later = StartMenu("{\"latestPlayedLevel\":3}", "#ui", "#click Continue", "#wait 150");
            Assert.DoesNotContain("Text 'Lock'", Between(later, "'Continue'", "'NewGame'"));
            Assert.Contains("active scene: HideoutDusk", later);
        }

        [Fact]
        public void ChapterSelectListsChaptersUpToMaxChapterAndLoadsTheFirstChaptersLevel()
        {
            // maxChapter 4 must give five chapter buttons, so the list runs from chapter 0 through
            // 4 inclusive; the click lands on the first one, and entering it must record level 1
            // in the save.
            string output = StartMenu(out string data, "{\"maxChapter\":4}", English, "#click NewGame", "#ui", "#click ChapterButton(Clone)", "#wait 150");

            // The optional "(selected)" group lets the focused button match as well; group 1
            // captures the quoted label, and the matches keep the order of the dump.
            var labels = Regex.Matches(output, "Button 'ChapterButton\\(Clone\\)'(?: \\(selected\\))? \"([^\"]*)\"");
            Assert.Equal(new[] { "Day", "Dusk", "Night", "Nightmare I", "Nightmare II" }, System.Linq.Enumerable.Select(labels, m => m.Groups[1].Value));
            Assert.Contains("active scene: HideoutDay", output);
            Assert.Contains("\"latestPlayedLevel\":1", File.ReadAllText(Path.Combine(data, "save.json")));
        }

        [Fact]
        public void OptionsChangeTheSettingsAndClosingWritesThem()
        {
            // Each Prev or Next click moves a selector by one step, and each #set puts a slider at
            // an exact value; clicking OptionsBack must then write all of them to settings.json.
            string output = StartMenu(out string data, null, English, "#click Options",
                "#click ShadowsPrev", "#click FogPrev", "#click DrawDistanceNext", "#click AntialiasingPrev", "#click AONext",
                "#click MotionBlurNext", "#click VSyncNext", "#set Gamma 0.75", "#set MasterVolume 0.3", "#set SoundVolume 0.4",
                "#set MusicVolume 0.6", "#set Sensitivity 1.5", "#ui", "#click OptionsBack");

            Assert.Contains("HorizontalSelectorPanel 'Antialiasing' \"FXAA\"", output);
            // Whitespace is stripped so that the key/value checks below work however the file is
            // indented.
            string settings = Regex.Replace(File.ReadAllText(Path.Combine(data, "settings.json")), "\\s", "");
            foreach (string value in new[] { "\"shadowQuality\":1", "\"vsync\":false", "\"antialiasing\":1", "\"ambientOcclusion\":false",
                "\"motionBlur\":false", "\"fogQuality\":0", "\"drawDistance\":2", "\"gamma\":0.75", "\"masterVolume\":0.3",
                "\"soundVolume\":0.4", "\"musicVolume\":0.6", "\"mouseSensitivity\":1.5" })
                Assert.Contains(value, settings);
        }

        [Fact]
        public void ChoosingALanguageRelabelsTheMenuAndTheSecretOneNeedsItsAchievement()
        {
            // One LanguageNext step from English gives the Russian labels after closing; reopening
            // and stepping once more must land back on English, because without the achievement
            // the secret language is not in the cycle.
            string output = StartMenu(null, "#click Options", "#click LanguageNext", "#click OptionsBack", "#ui",
                "#click Options", "#click LanguageNext", "#ui");
            Assert.Contains("Button 'NewGame' \"Новая игра\"", output);
            Assert.Contains("HorizontalSelectorPanel 'Language' \"English\"", output);
            Assert.Contains("Button 'OptionsBack' \"Back\"", output);

            // With the arcade achievements value of 8 in the save, the second step after English
            // lands on the secret language instead of wrapping round.
            string secret = StartMenu("{\"arcade\":{\"achievements\":8}}", "#click Options", "#click LanguageNext", "#click LanguageNext", "#ui");
            Assert.Contains("HorizontalSelectorPanel 'Language' \"dg\"", secret);
        }

        [Fact]
        public void ExtrasUnlockWithTheSaveAndShowUnlockConditionsAndTranslatorCredits()
        {
            // With no save, Extras stays locked, and clicking it must create no extra buttons.
            string locked = StartMenu(null, "#ui", "#click Extras", "#ui");
            Assert.Contains("Button2 'Extras' \"Extras\"\n  Text 'Lock'", locked);
            Assert.DoesNotContain("ExtraButton", locked);

            // unlockExtras removes the lock; the first extra is still shown as "???", and
            // selecting it shows its unlock condition.
            string output = StartMenu("{\"unlockExtras\":true}", "#ui", "#click Extras", "#click ExtraButton(Clone)", "#ui");
            Assert.DoesNotContain("Text 'Lock'", Between(output, "'Extras'", "'Exit'"));
            Assert.Contains("Button 'ExtraButton(Clone)' (selected) \"???\"\n  Button 'ExtraButton(Clone)' \"Tapes\"", output);
            Assert.Contains("Text 'ExtraLockedInfo': \"Score 500 points in the arcade to unlock\"", output);
            // Russian and the secret language share one translator.
            Assert.Single(Regex.Matches(Between(output, "ExtraLockedInfo", "ExtrasBack"), "Russian translation"));
        }

        [Fact]
        public void EscPausesAndTheButtonsResumeOrGoToTheMenuButNotWhileLoading()
        {
            // One run covers three phases: pausing and resuming inside a chapter, pausing and
            // returning to the menu, then starting again and pressing Escape while a console
            // load_level is still loading. maxChapter 0 leaves a single chapter button to click.
            string output = StartMenu("{\"maxChapter\":0}", "#click NewGame", "#click ChapterButton(Clone)", "#wait 150",
                "#key Escape", "#ui", "#click PauseContinue", "#key Escape", "#click PauseMainMenu", "#wait 150", "#ui",
                "#click NewGame", "#click ChapterButton(Clone)", "#wait 150", "cheats 1", "load_level HideoutDusk", "#key Escape", "#wait 150");

            // The first pause window, from the pause being set to True until it is set back to
            // False, must switch input to the UI layout and show the pause buttons.
            string paused = Between(output, "Setting game pause to True", "Setting game pause to False");
            Assert.Contains("SET INPUT LAYOUT:: [Pause] = 'UI'", paused);
            Assert.Contains("Button 'PauseContinue' \"Resume\"", paused);
            Assert.Contains("Begin loading scenes (Assets/Scenes/Menu.unity)", output);
            // Searching from the last Menu activation checks the menu that PauseMainMenu returned
            // to, not the one from startup.
            Assert.Contains("Button 'NewGame'", output.Substring(output.LastIndexOf("active scene: Menu")));
            // Everything after the load_level echo must show the level arriving with no pause
            // change, so the Escape pressed while it loads is ignored.
            string loading = output.Substring(output.IndexOf("> load_level"));
            Assert.Contains("active scene: HideoutDusk", loading);
            Assert.DoesNotContain("Setting game pause", loading);
        }

        [Fact]
        public void ASessionLevelsPauseMenuResumesAndRestartsTheLevel()
        {
            // MainlandVersus uses a session menu in place of the regular pause menu. Two loads of
            // the level show that Restart reloaded it, and nothing after the last activation may
            // show the regular pause buttons.
            string output = StartMenu(null, "cheats 1", "load_level MainlandVersus", "#wait 150", "#key Escape", "#ui",
                "#click SessionResume", "#key Escape", "#click SessionRestart", "#wait 200", "#ui");

            Assert.Contains("Canvas 'SessionMenu'\n  Button 'SessionRestart' \"Restart\"\n  Button 'SessionResume' \"Resume\"", output);
            Assert.DoesNotContain("nothing to click", output);
            Assert.Equal(2, Regex.Matches(output, Regex.Escape("Begin loading scenes (Assets/Scenes/MainlandVersus.unity)")).Count);
            Assert.DoesNotContain("PauseContinue", output.Substring(output.LastIndexOf("active scene: MainlandVersus")));
        }

        [Fact]
        public void AnUnknownLanguageInSettingsFallsBackToTheDefaultLanguage()
        {
            // An unknown language code must still give English labels without any exception, and
            // after closing the options the rewritten settings file must hold "en".
            string output = StartMenu(out string data, null, "{\"language\":\"xx\"}", "#ui", "#click Options", "#click LanguageNext", "#click OptionsBack");

            Assert.Contains("Button 'NewGame' \"New game\"", output);
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("\"language\": \"en\"", File.ReadAllText(Path.Combine(data, "settings.json")));
        }

        [Fact]
        public void AppliedResolutionAndWindowModeShowWhenTheOptionsReopenButAreNotSaved()
        {
            // The resolution and window mode are changed and applied, then the options are closed
            // and opened again before the dump.
            string output = StartMenu(out string data, null, English, "#click Options", "#click ScreenSizePrev", "#click WindowModeNext",
                "#click ApplyResolution", "#click OptionsBack", "#click Options", "#ui");

            // The last ScreenSize panel in the output belongs to the reopened options, so the
            // check starts there.
            string reopened = output.Substring(output.LastIndexOf("HorizontalSelectorPanel 'ScreenSize'"));
            Assert.StartsWith("HorizontalSelectorPanel 'ScreenSize' \"1600x900\"", reopened);
            Assert.Contains("HorizontalSelectorPanel 'WindowMode' \"Windowed\"", reopened);
            // The applied size is shown but must not appear anywhere in settings.json.
            Assert.DoesNotContain("1600", File.ReadAllText(Path.Combine(data, "settings.json")));
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            // After Exit the run stops: the later dump has no menu canvas, and the console command
            // after it is never echoed.
            string output = StartMenu(null, "#click Exit", "#ui", "cheats 1");

            Assert.DoesNotContain("Canvas 'MenuCanvas'", output);
            Assert.DoesNotContain("> cheats 1", output);
        }

        [Fact]
        public void TeaserLoadsItsScenes()
        {
            // Only five frames pass before the dump, and by then the teaser's scene must be active
            // with no menu canvas left.
            string output = StartMenu(null, "#click Teaser", "#wait 5", "#ui");

            Assert.Contains("active scene: NightLighting", output);
            Assert.DoesNotContain("Canvas 'MenuCanvas'", output.Substring(output.IndexOf("active scene: NightLighting")));
        }
    }
}
