// Runs the host as ./play does, in its own process, with a command script, and returns what it printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using game;
using UnityEngine;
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

        /// <summary>A HOME holding player "Tom" with these raw profile properties (keys carry the
        /// difficulty) and settings, written by the game's own saving (CProfileManager).</summary>
        public static string Home(DIFFICULTY_NAMES difficulty, Dictionary<string, int> properties = null, params string[] settings) {
            string home = Play.NewHome();
            Type t = typeof(CProfileManager);
            const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            FieldInfo path = t.GetField("full_path", S), instance = t.GetField("Instance", S);
            object oldPath = path.GetValue(null), oldInstance = instance.GetValue(null), oldPrefs = CProfileManager.playerPrefs;
            try {
                string dir = Path.Combine(home, "DalvetraEntertainment", Application.companyName, Application.productName);
                Directory.CreateDirectory(dir);
                path.SetValue(null, dir);
                var manager = new CProfileManager();
                var profile = new CUserProfile { User_name = "Tom", Difficulty = difficulty };
                foreach (var p in properties ?? new Dictionary<string, int>()) profile.setProperty(p.Key, p.Value);
                t.GetField("current_profile", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, profile);
                instance.SetValue(null, manager);
                CProfileManager.saveProfile();
                CProfileManager.playerPrefs = new XmlSerializableDictionary<string, string>();
                CProfileManager.SetString("PlayerName0", "Tom");
                CProfileManager.SetString("last_player_name", "Tom");
                for (int i = 0; i < settings.Length; i += 2) CProfileManager.SetString(settings[i], settings[i + 1]);
            } finally {
                path.SetValue(null, oldPath); instance.SetValue(null, oldInstance); CProfileManager.playerPrefs = (XmlSerializableDictionary<string, string>)oldPrefs;
            }
            return home;
        }

        /// <summary>Runs body with the game in this process, for state no printed output shows (audio, a worker's
        /// flags). Mono reads HOME once, so its files go under the real HOME in a product folder of their own,
        /// removed at the end with the OST copies and the parents left empty.</summary>
        public static void InProcess(string name, Action body) {
            string dir = Environment.CurrentDirectory, product = Application.productName;
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Application.productName = name + Guid.NewGuid().ToString("N");
            Environment.CurrentDirectory = Root;
            try {
                body();
            } finally {
                Engine.Reset();
                ForgetProfileManager();
                Environment.CurrentDirectory = dir;
                string folder = Path.Combine(home, "DalvetraEntertainment", Application.companyName, Application.productName);
                foreach (string d in new[] { folder, Path.Combine(home, Application.productName + "_OST") })
                    if (Directory.Exists(d)) Directory.Delete(d, true);
                for (string d = Path.GetDirectoryName(folder); d != home && Directory.Exists(d) && !Directory.EnumerateFileSystemEntries(d).Any(); d = Path.GetDirectoryName(d))
                    Directory.Delete(d);
                Application.productName = product;
            }
        }

        /// <summary>InProcess, with what the game logs meanwhile gathered into log instead of printed.</summary>
        public static void InProcess(string name, List<string> log, Action body) {
            Action<string> print = Engine.Log;
            Engine.Log = log.Add;
            try { InProcess(name, body); } finally { Engine.Log = print; }
        }

        /// <summary>In process: a start as in a new process, where the profile manager claims its instance again.</summary>
        public static void Start(string scene) { ForgetProfileManager(); Host.Program.Start(scene); }
        static void ForgetProfileManager() {
            typeof(CProfileManager).GetField("isInstance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        /// <summary>In process: runs host commands, one a string.</summary>
        public static void Commands(params string[] commands) { foreach (string c in commands) Host.Program.Run(c); }

        /// <summary>What a run printed, cut at each "scene " line that show prints.</summary>
        public static string[] Shows(string output) { return output.Split(new[] { "scene " }, StringSplitOptions.None); }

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
