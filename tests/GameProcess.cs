using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts the game as a user does (the start program with --data), feeds it input lines and
    /// returns what it printed.
    /// </summary>
    public static class GameProcess
    {
        public static string NewDataFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A data folder as a later start finds it: settings.json (so no setup slides) and, if given, save.json.
        /// </summary>
        public static string DataFolder(string settings, string save = null)
        {
            string dir = NewDataFolder();
            File.WriteAllText(Path.Combine(dir, "settings.json"), settings);
            if (save != null)
                File.WriteAllText(Path.Combine(dir, "save.json"), save);
            return dir;
        }

        public static string Run(string dataFolder, params string[] lines)
        {
            return Run(new string[0], dataFolder, lines);
        }

        /// <summary>
        /// The same with more arguments for the start program (e.g. --version).
        /// </summary>
        public static string Run(string[] args, string dataFolder, params string[] lines)
        {
            string runDll = Path.Combine(AppContext.BaseDirectory, "Run.dll");
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.ArgumentList.Add(runDll);
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(dataFolder);
            foreach (string arg in args)
                info.ArgumentList.Add(arg);

            using var process = Process.Start(info);
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEndAsync();
            foreach (string line in lines)
                process.StandardInput.WriteLine(line);
            process.StandardInput.Close();

            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
                throw new TimeoutException("the game did not end");
            }
            return stdout.Result + stderr.Result;
        }
    }
}
