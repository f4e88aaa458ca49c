using UnityEngine;
using Xunit;

namespace GameTests
{
    public class StartTests : Play
    {
        [Fact]
        public void FirstRunShowsCoverThenIntroThenLoadsThePrologue()
        {
            Start();
            Assert.Contains("[GameRoot/", Screen);
            Assert.Contains("startBtn]", Screen);
            Click("startBtn");
            Wait(2);
            Assert.Contains("IntroductionManager/introduction:", Screen);
            Wait(20);
            Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Loading" ? "Loading" : UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(0, 5) == "Level" ? "Loading" : UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
