// Runs the host as ./play does, in its own process, with a command script, and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Play
    {
        public static readonly string Root = FindRoot();

        static string FindRoot() {
            foreach (var a in typeof(Play).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
                if (((AssemblyMetadataAttribute)a).Key == "RepoRoot") return Path.GetFullPath(((AssemblyMetadataAttribute)a).Value);
            return Environment.CurrentDirectory;
        }

        public static string NewHome() {
            string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        /// <summary>Starts the host at scene (null: the first scene) with HOME at home, feeds the commands.
        /// buildType sets GAME_BUILD_TYPE (e.g. "CHEATS"), which the first scene reads into GameController.</summary>
        public static string Run(string commands, string scene = null, string home = null, string buildType = null) {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe") + "\"" + (scene == null ? "" : " " + scene)) {
                WorkingDirectory = Root, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            info.EnvironmentVariables["HOME"] = home ?? NewHome();
            if (buildType != null) info.EnvironmentVariables["GAME_BUILD_TYPE"] = buildType;
            else info.EnvironmentVariables.Remove("GAME_BUILD_TYPE");
            using (var p = Process.Start(info)) {
                var err = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(commands.Replace("\r", ""));
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the host did not stop");
                return output + err.Result;
            }
        }
    }
}
