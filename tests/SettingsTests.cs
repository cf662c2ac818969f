/*
 * Checks settings read without the game scene. Layer lookups come from fixed names. Device speed
 * rules are read from new Game instances before and after a Controller reports an OS version. The
 * 16:9 check follows Screen size, which is restored in finally.
 */
using SagoBiz;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace SoundBox.Tests
{
    public class SettingsTests : Play
    {
        [Fact]
        public void LayersAnswerFromTheContentInfoAsset()
        {
            // Default is layer 0 (bit 1) and UI is layer 5 (bit 32), which make 33. An unknown
            // name adds no bit.
            Assert.Equal(33, LayerMask.GetMask("Default", "UI"));
            Assert.Equal(16, LayerMask.GetMask("Water", "Nowhere"));
            Assert.Equal(4, LayerMask.NameToLayer("Water"));
            Assert.Equal(-1, LayerMask.NameToLayer("Nowhere"));
            Assert.Equal("UI", LayerMask.LayerToName(5));
        }

        [Fact]
        public void ASlowDeviceGetsFewerBallsFramesAndFasterExits()
        {
            // The game's own Game keeps the count it first computed, so it is taken before the
            // controller exists.
            Assert.Equal(35, Game.Instance.MaxBalls);
            Assert.False(new Game().IsSlowDevice);
            Assert.Equal(1.25f, new Game().ScaleMod);
            var controller = new GameObject("Controller").AddComponent<Controller>();
            Object.DontDestroyOnLoad(controller.gameObject);
            // Version 16 is not slow, while version 15 cuts balls from 35 to 20, sets 30 frames
            // per second and sets an exit speed modifier of 2.
            controller.Native.OperatingSystemVersion = "16";
            Assert.False(new Game().IsSlowDevice);
            controller.Native.OperatingSystemVersion = "15";
            Assert.Equal(20, new Game().MaxBalls);
            StartGame(waitForIntro: false);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(2f, Get<float?>(Find<OutroExit>(), "SpeedModifier"));
        }

        [Fact]
        public void SixteenByNineHoldsForThatScreenAlone()
        {
            Assert.True(new Game().Is16x9());
            // 1024 by 768 is 4:3, and the default 1920 by 1080 must be restored afterwards.
            Screen.width = 1024;
            Screen.height = 768;
            try
            {
                Assert.False(new Game().Is16x9());
            }
            finally
            {
                Screen.width = 1920;
                Screen.height = 1080;
            }
        }
    }
}
