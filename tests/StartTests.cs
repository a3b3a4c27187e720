/*
 * Starts the game with the console redirected into a buffer, runs frames until the logic exists
 * and the intro screen's panel is active, and then checks four things: the captured log holds the
 * init line, the platform handler reported a successful init, the handler is the Steam one, and
 * the splash scene at build index 0 is no longer loaded.
 */
using System;
using System.IO;
using Alvitec.FarLoneSails;
using UnityEngine;
using Xunit;

namespace FarLoneSails.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsFromTheSplashToTheIntro()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            bool handlerReady = false;
            try
            {
                Game.Start();
                Assert.True(Game.RunUntil(() => API.Logic != null));
                // The listener can only be added once the logic exists, so the wait above must
                // come first.
                API.Logic.GetPlatformHandler().AddOnInitListener((handler, success) => handlerReady = success);
                GameObject introPanel = (GameObject)Host.SceneKit.Get(API.UIManager.GetScreenIntro(), "panel");
                Assert.True(Game.RunUntil(() => introPanel.activeInHierarchy));
            }
            finally
            {
                // Restored in finally so that a failed wait does not leave later tests writing
                // into this buffer.
                Console.SetOut(console);
            }
            string log = output.ToString();
            Assert.Contains("Logic: Init done (v1.0.0)", log);
            Assert.True(handlerReady);
            Assert.IsType<PlatformHandlerSteam>(API.Logic.GetPlatformHandler());
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(0).isLoaded);
        }
    }
}
