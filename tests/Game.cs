// Test helper: starts the game through the host's own scenes and runs frames.
using System;
using System.IO;
using Alvitec.FarLoneSails;
using FarLoneSails.Host;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FarLoneSails.Tests
{
    public static class Game
    {
        static readonly object Gate = new object();

        /// <summary>Resets the engine, points the data folder at a fresh temp folder and loads the splash scene.</summary>
        public static void Start(string dataPath = null)
        {
            // The engine is reset first so nothing from an earlier test reaches the new scenes.
            EngineLoop.Reset();
            // Each start gets its own temp data folder unless a path is passed, so saves and
            // settings never carry over by chance.
            Application.persistentDataPath = dataPath ?? TempPath("test");
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        }

        /// <summary>A fresh path under the temp folder ("fls-name-guid").</summary>
        public static string TempPath(string name) => Path.Combine(Path.GetTempPath(), "fls-" + name + "-" + Guid.NewGuid().ToString("N"));

        /// <summary>Starts the game and runs until the vehicle is ready with the character in it.</summary>
        public static void StartInVehicle()
        {
            Start();
            // Waits up to 1500 frames for the vehicle to be ready with the character present.
            Assert.True(RunUntil(() => API.Vehicle != null && API.Vehicle.IsReady() && API.Character != null, 1500));
        }

        /// <summary>Runs input lines as the host reads them from standard input.</summary>
        public static void Input(params string[] lines)
        {
            foreach (string line in lines) Program.Run(line);
        }

        /// <summary>
        /// Checks before every frame and once after the last, so a condition already true costs no
        /// frame; on timeout it returns false instead of throwing.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                EngineLoop.RunFrame();
            }
            return condition();
        }
    }
}
