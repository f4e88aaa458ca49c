/*
 * Plays a first run from the cover page through the intro and the Loading scene into Level0_1,
 * checking the screen text and the active scene's name after fixed waits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    public class StartTests : Play
    {
        [Fact]
        public void FirstRunShowsCoverThenIntroThenLoadsThePrologue()
        {
            Start();
            Assert.Contains("CoverPagePanel(Clone)/startBtn]", Screen);
            Click("startBtn");
            // The waits add up after the click: 2 s into the intro, 10 s to Loading, 20 s to the
            // prologue level.
            Wait(2);
            Assert.Contains("IntroductionManager/introduction: ", Screen);
            Wait(8);
            Assert.Equal("Loading", SceneManager.GetActiveScene().name);
            Wait(10);
            Assert.Equal("Level0_1", SceneManager.GetActiveScene().name);
            // GameStart ran; the hero prefab is the scene's, so only the start dialogue shows
            Assert.False(GameManager.Instance.gameComplete);
            Assert.Contains("Dialogues/speakAsideDetail: ", Screen);
        }
    }
}
