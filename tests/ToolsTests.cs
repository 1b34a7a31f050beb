/*
 * Checks the developer tools: opening the console window and keeping its command history across
 * runs, the README list of files removed from the build, and the beta overlay and tester button.
 * Most tests start the game with a new data folder and scripted input, then search the text
 * output. The README test reads Game.csproj and README.md from the repository root, found through
 * this file's compile-time path.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void ConsoleWindowOpensWithF12AndBackquoteAndKeepsItsHistoryAcrossStarts()
        {
            string data = GameProcess.NewDataFolder();
            // The backquote alone does nothing while UImGui is off; then F12, the backquote, a typed command and Enter.
            string first = GameProcess.Run(data, "#key Backquote", "#type cheats 1", "#key Enter",
                "#key F12", "#key Backquote", "#type cheats 1", "#key Enter", "enum_help GameLevel", "#ui");
            // ImGui's native library ships for linux-x64 only: elsewhere the window never opens and cheats stay off.
            if (!(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && RuntimeInformation.ProcessArchitecture == Architecture.X64))
            {
                // With cheats never enabled, the gated level must be missing from the enum_help
                // listing.
                Assert.DoesNotContain("MainlandVersus - 11", first);
                return;
            }
            Assert.Contains("MainlandVersus - 11", first);
            // Without the beta version argument no debug panel is built.
            Assert.DoesNotContain("DEBUG_PANEL", first);
            // The history is saved as an escaped JSON string inside PlayerPrefs.json, hence the
            // backslashes.
            Assert.Contains("[\\\"cheats 1\\\"]", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));

            // Cheats are off in a new start until the window's history (Up, Enter) runs "cheats 1" again.
            string second = GameProcess.Run(data, "enum_help GameLevel", "#key F12", "#key Backquote", "#key UpArrow", "#key Enter",
                "enum_help GameLevel");
            int cheatsOn = second.IndexOf("ENABLED CHEAT CODES");
            // The range fails if the cheat message is missing (-1), or if the first enum_help, run
            // before the history replay, already listed the level.
            Assert.InRange(cheatsOn, 0, second.IndexOf("MainlandVersus - 11"));
        }

        [Fact]
        public void ReadmeNamesExactlyTheFilesLeftOutOfTheBuild()
        {
            // Two GetDirectoryName calls climb from tests/ToolsTests.cs to the repository root.
            string root = Path.GetDirectoryName(Path.GetDirectoryName(SourceFile()));
            string project = File.ReadAllText(Path.Combine(root, "src", "Game.csproj"));
            // Collects every Compile Remove value, splits lists on ';', normalizes backslashes to
            // '/', and drops empty entries and the obj and bin globs; e.g. "Foo\Bar.cs" becomes
            // "Foo/Bar.cs".
            var removed = Regex.Matches(project, "<Compile Remove=\"([^\"]*)\"")
                .SelectMany(m => m.Groups[1].Value.Split(';'))
                .Select(p => p.Trim().Replace('\\', '/'))
                .Where(p => p.Length > 0 && p != "obj/**" && p != "bin/**")
                .OrderBy(p => p).ToList();

            string readme = File.ReadAllText(Path.Combine(root, "README.md"));
            string section = readme.Substring(readme.IndexOf("## Files left out of the build"));
            // The search starts after the section's own heading; with no later heading the section
            // runs to the end of the file.
            int next = section.IndexOf("\n## ", 1);
            section = next > 0 ? section.Substring(0, next) : section;
            // Only bullets that start with a backticked path count; "src/" is removed so they
            // compare with project-relative paths.
            var named = Regex.Matches(section, "^- `([^`]+)`", RegexOptions.Multiline)
                .Select(m => m.Groups[1].Value.Replace("src/", "")).OrderBy(p => p).ToList();

            Assert.Equal(removed, named);
            // Both sorted lists must match exactly, duplicates included, and every entry without a
            // wildcard must exist under src.
            Assert.All(removed, p => Assert.True(p.Contains('*') || File.Exists(Path.Combine(root, "src", p)), p));
        }

        [Fact]
        public void BetaBuildShowsTheOverlayWithFrameRateLevelChapterInventoryAndInteraction()
        {
            string output = GameProcess.Run(new[] { "--version", "1.0 BETA" }, GameProcess.NewDataFolder(),
                "cheats 1", "load_level HideoutDay", "#wait 200", "#ui");
            // Searching from the first debug panel keeps the assertions on the overlay's own
            // fields.
            string panel = output.Substring(output.IndexOf("Canvas 'DEBUG_PANEL"));
            Assert.Contains("'Framerate': \"60.00\"", panel);
            Assert.Contains("'Level': \"HideoutDay\"", panel);
            Assert.Contains("'Chapter': \"Day\"", panel);
            Assert.Contains("'Inventory': \"NULL; EmptyHands; TakeIn_Wait\"", panel);
            Assert.Contains("'Interaction': \"f: {}; l:WhitesDiary;", panel);
        }

        [Fact]
        public void BetaTesterReturnsToMenuOnRightClickOnlyAndTheTestToolsRunWithoutErrors()
        {
            string output = GameProcess.Run(new[] { "--version", "1.0 BETA" }, GameProcess.NewDataFolder(),
                "cheats 1", "load_level HideoutDay", "#wait 200", "#key F12", "#wait 10", "#click BetaStupidTester", "#wait 100",
                "#ui", "#rclick BetaStupidTester", "#wait 300", "#ui");
            // screens[1] runs from the dump after the left click up to the dump after the right
            // click; screens[2] holds that second dump.
            string[] screens = output.Split("Canvas 'DEBUG_PANEL");
            // A left click is the harmless mistake: the base click never runs, the level stays.
            Assert.Contains("'Level': \"HideoutDay\"", screens[1]);
            // "{0}" is a composite format placeholder, so this text must not appear with the
            // placeholder still unfilled.
            Assert.DoesNotContain("\"BETA {0}", screens[1]);
            // The scene change falls before the second dump, so it comes from the right click.
            Assert.Contains("active scene: Menu", screens[1]);
            Assert.Contains("'Level': \"Menu\"", screens[2]);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>
        /// CallerFilePath fills in the caller's source path at compile time, so the sources must
        /// still exist where they were built.
        /// </summary>
        static string SourceFile([CallerFilePath] string path = "") => path;
    }
}
