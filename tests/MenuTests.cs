/*
 * Drives the menu scene through the scripted player. Each test types touch and wait commands, then
 * checks button scale, the sound lines printed and whether "scene Game" was printed. Printed and
 * Sounds empty the captured output on every call, so each assertion sees only what happened since
 * the previous read.
 */
using System.Linq;
using SagoNavigation;
using SagoTouch;
using UnityEngine;
using Xunit;

namespace SoundBox.Tests
{
    public class MenuTests : Play
    {
        [Fact]
        public void AttractLoopGrowsAndPlaysTheNextButtonEveryTwoSeconds()
        {
            // Single also requires exactly one sound within the first 2.25 s.
            Type("wait 2.25");
            Assert.StartsWith("Xylophone", Sounds().Single());
            Assert.Equal(1.25f, Named<MenuButton>("Xylophone").transform.localScale.x, 3);
            Type("wait 2");
            Assert.StartsWith("Horns", Sounds().Single());
            Assert.Equal(1.25f, Named<MenuButton>("Horns").transform.localScale.x, 3);
            Assert.Equal(1f, Named<MenuButton>("Xylophone").transform.localScale.x, 3);
        }

        [Fact]
        public void PressGrowsAndPlaysTheButtonForGoodAndSlidingOffShrinksIt()
        {
            // Pixels(0, 0) gives 960 540, the screen centre, which is where the Dog button sits.
            Type("down 1 " + Pixels(0f, 0f), "wait 0.3");
            Assert.StartsWith("Dog", Sounds().Single());
            Assert.Equal(1.25f, Named<MenuButton>("Dog").transform.localScale.x, 3);
            // While the finger stays down, the attract loop must play nothing more.
            Type("wait 2");
            Assert.Empty(Sounds());
            // Pixels(2.6, 0) is about 1241 540, which is off Dog, so releasing there must not
            // choose it.
            Type("move 1 " + Pixels(2.6f, 0f), "wait 0.3");
            Assert.Equal(1f, Named<MenuButton>("Dog").transform.localScale.x, 3);
            Type("up 1", "wait 1.5");
            Assert.DoesNotContain("scene Game", Printed());
        }

        [Fact]
        public void ChoosingAButtonFadesIntoTheGameWithItsBalls()
        {
            Type("down 1 " + Pixels(0f, 3f), "wait 0.1", "up 1", "wait 0.1");
            Assert.False(TouchDispatcher.Instance.gameObject.activeSelf);
            // The scene change must land between 0.4 s and 0.7 s after release, and touch input
            // stays off in the meantime.
            Type("wait 0.3");
            Assert.DoesNotContain("scene Game", Printed());
            Type("wait 0.3");
            Assert.Contains("scene Game", Printed());
            Assert.Null(Find<AudioSelection>());
            Assert.All(Find<BallPool>().Balls, ball => Assert.Equal("HornsGreen", Get<AudioClip[]>(ball, "m_Sounds")[0].name));
            Assert.False(SceneNavigator.Instance.IsReady);
            Type("wait 0.5");
            Assert.True(SceneNavigator.Instance.IsReady);
            Assert.True(TouchDispatcher.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void ASecondFingerOrACancelledTouchCancelsThePress()
        {
            Type("down 1 " + Pixels(0f, 0f), "wait 0.05", "down 2 " + Pixels(2.6f, 0f), "wait 0.05", "up 2", "wait 0.3");
            Assert.Equal(1f, Named<MenuButton>("Dog").transform.localScale.x, 3);
            Type("up 1", "wait 1");
            Assert.DoesNotContain("scene Game", Printed());

            Type("down 3 " + Pixels(5f, 0f), "wait 0.3");
            // The Canceled phase is written straight into Input.touches, and the host is stepped
            // once so the cancelled touch is seen.
            Input.touches = new[] { new UnityEngine.Touch { fingerId = 3, phase = TouchPhase.Canceled } };
            Host.Step();
            Type("wait 0.3");
            Assert.Equal(1f, Named<MenuButton>("Farm").transform.localScale.x, 3);
        }
    }
}
