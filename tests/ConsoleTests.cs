/*
 * Checks that cheats unlock enum_help in help, that enum_help prints enum values or rejects a
 * missing argument, and that a bound key runs its command.
 */
using Xunit;

namespace Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void CheatsGateTheCommandsAndBindsRunOnTypedKeys()
        {
            string data = GameProcess.NewDataFolder();

            string output = GameProcess.Run(data,
                "help", "#ui", "cheats 1", "help", "enum_help GameLevel", "enum_help", "bind k \"enum_help SceneLoadFlags\"", "#type k");

            // Each prompt echo starts a new part, so part 3 is the second help and parts 4 and 5
            // are the two enum_help calls.
            string[] parts = output.Split("> ");
            Assert.DoesNotContain("enum_help", parts[1].Replace("help", ""));
            Assert.Contains("enum_help", parts[3]);
            Assert.Contains("MainlandVersus - 11", parts[4]);
            Assert.Contains("Arguments are invalid", parts[5]);
            Assert.Contains("IgnoreLoaded", output.Substring(output.IndexOf("> bind")));
        }
    }
}
