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
            try
            {
                Game.Start();
                Assert.True(Game.RunUntil(() => API.Logic != null && !UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(0).isLoaded));
            }
            finally
            {
                Console.SetOut(console);
            }
            string log = output.ToString();
            Assert.Contains("Logic: Init done (v1.0.0)", log);
            Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByBuildIndex(0).isLoaded);
        }
    }
}
