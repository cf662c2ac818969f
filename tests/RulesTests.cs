/*
 * Checks game-scene rules. Each test starts the game with StartGame, drives touches, tilts and
 * waits through the script, then reads state from the balls, Canvas, Game.Instance and the outro
 * objects, with private members reached through Get and Set. Thread.Sleep is used where a rule is
 * expected to count real time rather than scripted time. A few tests change static Screen,
 * platform and gyro values and restore them in finally.
 */
using System;
using System.Linq;
using System.Threading;
using SagoMesh;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SoundBox.Tests
{
    public class RulesTests : Play
    {
        [Fact]
        public void EightColumnsFoldIntoTheFiveSizes()
        {
            // One finger taps the middle of each 240-pixel column at pixel y 216, and Skip(1)
            // leaves out the ball the game starts with. Column 0 at x 120 gives Green, and columns
            // 4 to 7 all give Pink.
            StartGame();
            for (int column = 0; column < 8; column++)
            {
                Type("down " + (column + 1) + " " + (120 + 240 * column) + " 216", "wait 0.05", "up " + (column + 1), "wait 0.05");
            }
            var sizes = Canvas.Balls.Skip(1).Select(ball => ball.BallSize);
            Assert.Equal(new[] { BallSize.Green, BallSize.Brown, BallSize.Orange, BallSize.Red, BallSize.Pink, BallSize.Pink, BallSize.Pink, BallSize.Pink }, sizes);
        }

        [Fact]
        public void ABallTouchedAtAnEdgeStartsWhollyInsideTheView()
        {
            StartGame();
            // Pixel 5 5 is nearly the bottom-left corner. The ball is pulled inside the view by
            // 0.3 at that corner and by 0.7 at the top-right one, plus 0.025 each time.
            Type("down 1 5 5", "wait 0.01");
            var low = Canvas.Balls.Last().Transform.position;
            Assert.Equal(-8.889f + 0.3f + 0.025f, low.x, 3);
            Assert.Equal(-5f + 0.3f + 0.025f, low.y, 3);
            Type("down 2 1915 1075", "wait 0.01");
            var high = Canvas.Balls.Last().Transform.position;
            Assert.Equal(8.889f - 0.7f - 0.025f, high.x, 3);
            Assert.Equal(5f - 0.7f - 0.025f, high.y, 3);
        }

        [Fact]
        public void OnlyAFreeBallIsHeldToTwentyFive()
        {
            StartGame();
            var free = Tap(1, -4f, -3f);
            free.RigidBody.velocity = new Vector3(0f, 100f, 0f);
            // Dragging 6 units in 0.05 s moves the held ball at about 120 per second. The free
            // ball, pushed to 100, must come down to 25.
            Type("down 2 " + Pixels(4f, -3f), "wait 0.02", "move 2 " + Pixels(4f, 3f), "wait 0.05");
            Assert.InRange(free.RigidBody.velocity.magnitude, 0f, 25.001f);
            Assert.True(Canvas.DraggingBalls.Single().RigidBody.velocity.magnitude > 25f);
        }

        [Fact]
        public void PopAndNotePlayersWaitAQuarterSecond()
        {
            StartGame();
            var ball = Canvas.Balls.Single();
            // Six pops in one step print only five sounds, so a sixth pop finds no player ready.
            for (int pop = 0; pop < 6; pop++)
            {
                ball.Pop(true);
            }
            Type("wait 0.02");
            Assert.Equal(5, Sounds().Length);
            var oldest = Game.Instance.PopAudioPlayers[0].player;
            // After 300 ms of real time the pop reuses the oldest player, which then moves to the
            // end of the list. The second note, only just after the first, stays silent.
            Thread.Sleep(300);
            ball.Pop(true);
            ball.PlayNote(0.5f);
            ball.PlayNote(0.7f);
            Type("wait 0.02");
            Assert.Equal(new[] { "Pop volume 1.00", "Xylophone" + ball.BallSize + " volume 0.50" }, Sounds());
            Assert.Same(oldest, Game.Instance.PopAudioPlayers.Last().player);
        }

        [Fact]
        public void CollisionsBelowTheThresholdAreSilentAndHardOnesBurst()
        {
            StartGame();
            // Ball a at x -6 falls in pixel column 1 (Brown), and ball b at x 2 falls near pixel
            // 1176, column 4 (Pink). Sleeping and then calling Printed clears the sounds from the
            // taps.
            var a = Tap(1, -6f, -3f);
            var b = Tap(2, 2f, -3f);
            Thread.Sleep(300);
            Printed();
            a.RigidBody.velocity = new Vector3(2f, 0f, 0f);
            Type("wait 1");
            Assert.Empty(Sounds());
            Assert.False(Get<ParticleSystem>(a, "ParticleSystem").isPlaying);
            Thread.Sleep(300);
            // The hard hit must sound b's size, Pink, at full volume.
            b.RigidBody.velocity = new Vector3(-12f, 0f, 0f);
            Type("wait 0.5");
            Assert.Contains("XylophonePink volume 1.00", Sounds());
            Assert.True(Get<ParticleSystem>(b, "ParticleSystem").isPlaying);
        }

        [Fact]
        public void MovingTheFingerShrinksAGrowingHighlight()
        {
            StartGame();
            // After a 0.5 s hold, five moves in 0.5 steps from x -3.5 to -1.5 must set the growing
            // highlight shrinking, with no outro.
            Type("down 1 " + Pixels(-4f, -3f), "wait 0.5");
            for (float x = -3.5f; x < -1f; x += 0.5f)
            {
                Type("move 1 " + Pixels(x, -3f), "wait 0.02");
            }
            var highlight = Canvas.Balls.Last().GetComponentInChildren<Highlight>();
            Assert.Equal(Highlight.HighlightState.Shrinking, highlight.State);
            Type("wait 0.3");
            Assert.Equal(1f, highlight.transform.localScale.x, 3);
            Assert.False(Find<Outro>().IsPlaying);
        }

        [Fact]
        public void OutroCharacterNeverHasTheBallsColour()
        {
            StartGame();
            var appear = Find<OutroAppear>().GetComponent<MeshAnimationSource>();
            // The list is indexed by BallSize in enum order, so Robin is left out for two sizes.
            // Twenty tries per size cover the random choice.
            var excluded = new[] { "Fins", "Harvey", "Jinja", "Robin", "Robin" };
            foreach (BallSize size in Enum.GetValues(typeof(BallSize)))
            {
                for (int attempt = 0; attempt < 20; attempt++)
                {
                    Find<Outro>().StartOutro(size, Vector2.zero, false);
                    Assert.DoesNotContain(excluded[(int)size], appear.Animation.name);
                }
            }
        }

        [Fact]
        public void RobinAndHarveyFaceAboutOnTheLeftHalf()
        {
            StartGame();
            var outro = Find<Outro>();
            // The debug fields force the character. A turn of 180° about y gives a rotation.y of
            // magnitude 1.
            Set(outro, "m_DebugOn", true);
            Set(outro, "m_DebugCharacter", Outro.OutroCharacter.Harvey1);
            outro.StartOutro(BallSize.Green, new Vector2(-3f, 0f), false);
            Assert.Equal(1f, Math.Abs(outro.Transform.rotation.y), 3);
            outro.StartOutro(BallSize.Green, new Vector2(3f, 0f), false);
            Assert.Equal(0f, outro.Transform.rotation.y, 3);
            Set(outro, "m_DebugCharacter", Outro.OutroCharacter.Fins1);
            outro.StartOutro(BallSize.Green, new Vector2(-3f, 0f), false);
            Assert.Equal(0f, outro.Transform.rotation.y, 3);
        }

        [Fact]
        public void AnOutroNearAnyEdgeMovesFortyPercentTowardTheCentre()
        {
            StartGame();
            var exit = Find<OutroExit>();
            foreach (var start in new[] { new Vector2(0f, 3.5f), new Vector2(0f, -3.5f), new Vector2(-7.5f, 0f), Vector2.zero })
            {
                Find<Outro>().StartOutro(BallSize.Green, start, false);
                // For example, (0, 3.5) ends at (0, 2.1) and (-7.5, 0) at (-4.5, 0), while the
                // origin stays put.
                var expected = start.magnitude == 0f ? start : start * 0.6f;
                Assert.Equal(expected.x, exit.Transform.position.x, 3);
                Assert.Equal(expected.y, exit.Transform.position.y, 3);
            }
        }

        [Fact]
        public void EachCharacterLeavesItsOwnWay()
        {
            StartGame();
            var outro = Find<Outro>();
            var exit = Find<OutroExit>().Transform;
            Set(outro, "m_DebugOn", true);
            // Robin first pulls back a little, so its way shows over a longer stretch.
            foreach (var character in new[] { Outro.OutroCharacter.Fins1, Outro.OutroCharacter.Harvey2, Outro.OutroCharacter.Jinja1, Outro.OutroCharacter.Robin2 })
            {
                Set(outro, "m_DebugCharacter", character);
                outro.StartOutro(BallSize.Green, new Vector2(2f, 0f), false);
                // The exit's step is measured after 0.6 s and must point exactly along each
                // character's way: up-left for Harvey2, left for Robin2, down otherwise.
                Type("wait 0.6");
                var start = exit.position;
                Type(character == Outro.OutroCharacter.Robin2 ? "wait 0.7" : "wait 0.1");
                var step = exit.position - start;
                var direction = character == Outro.OutroCharacter.Harvey2 ? new Vector3(-1f, 1f, 0f) : character == Outro.OutroCharacter.Robin2 ? new Vector3(-1f, 0f, 0f) : Vector3.down;
                Assert.Equal(1f, Vector3.Dot(step.normalized, direction.normalized), 3);
                Type("wait 3");
                Assert.False(outro.IsPlaying);
                if (character == Outro.OutroCharacter.Fins1)
                {
                    // Fins' splash lands at y -5, the bottom edge of a size-5 view.
                    Assert.Equal(-5f, Named<MeshRenderer>("FinsSplash").transform.position.y, 3);
                }
            }
        }

        [Fact]
        public void OnlyADepartureOfFiveOrMoreIsAShake()
        {
            StartGame();
            // A tilt of 2.2 keeps the ball. After the reading settles for 3 s, a tilt of 2.3
            // clears every ball.
            Type("tilt 2.2 0 -1", "wait 0.1");
            Assert.Single(Canvas.Balls);
            Type("tilt 0 0 -1", "wait 3", "tilt 2.3 0 -1", "wait 0.2");
            Assert.Empty(Canvas.Balls);
        }

        [Theory]
        [InlineData(ScreenOrientation.LandscapeRight, RuntimePlatform.IPhonePlayer, false, 6.5f, -13f)]
        [InlineData(ScreenOrientation.Portrait, RuntimePlatform.Android, false, 6.5f, 13f)]
        [InlineData(ScreenOrientation.LandscapeLeft, RuntimePlatform.Android, true, 65f, 0f)]
        public void GravityFollowsTheOrientationOrTheGyroscope(ScreenOrientation orientation, RuntimePlatform platform, bool gyroscope, float x, float y)
        {
            // Tilt (0.2, 0.1) times 65 gives (6.5, -13) for LandscapeRight on iPhone and (6.5, 13)
            // for Portrait on Android. With a gyroscope, its gravity (1, 0, 0) times 65 gives (65,
            // 0).
            var defaults = (Screen.orientation, Application.platform);
            Screen.orientation = orientation;
            Application.platform = platform;
            SystemInfo.supportsGyroscope = gyroscope;
            Input.gyro.gravity = new Vector3(1f, 0f, 0f);
            try
            {
                StartGame(waitForIntro: false);
                Type("tilt 0.2 0.1 -1", "wait 0.05");
                Assert.Equal(x, Physics.gravity.x, 3);
                Assert.Equal(y, Physics.gravity.y, 3);
                Assert.Equal(gyroscope, Input.gyro.enabled);
            }
            finally
            {
                (Screen.orientation, Application.platform) = defaults;
                SystemInfo.supportsGyroscope = false;
                Input.gyro.enabled = false;
            }
        }
    }
}
