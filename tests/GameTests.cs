/*
 * End-to-end tests that start the game and drive it with typed input commands ("down", "move" and
 * "up" for fingers, "tilt" for the device, "wait" for game time). After that input they check the
 * scene's objects, the ball pool, the played sounds and the printed output. Every test calls
 * StartGame first, and game state is only checked after a "wait" that gives the scene time to
 * handle the input. Ball counts rest on one pool of 35 balls, one of which the intro has already
 * dropped when play starts.
 */
using System.Linq;
using System.Threading;
using SagoMesh;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace SoundBox.Tests
{
    public class GameTests : Play
    {
        [Fact]
        public void IntroCharacterDropsABallOfItsOwnSizeThenHides()
        {
            // The intro is chosen at random; one whose size is not a fresh ball's first tells the
            // notes apart.
            IntroCharacter character;
            do
            {
                StartGame(waitForIntro: false);
                character = Find<IntroCharacter>();
            }
            while (Get<BallSize>(character, "m_Size") == BallSize.Green);
            var size = Get<BallSize>(character, "m_Size");
            Assert.True(Find<Intro>().IsPlaying);
            // The 1.2 seconds must cover both the drop and the end of the intro, because the ball,
            // its note, the intro state and the hidden character are all checked after this one
            // wait.
            Type("wait 1.2");
            Assert.Equal(size, Canvas.Balls.Single().BallSize);
            Assert.Contains("Xylophone" + size + " volume 1.00", Sounds());
            Assert.False(Find<Intro>().IsPlaying);
            Assert.False(character.gameObject.activeSelf);
        }

        [Fact]
        public void TouchOnEmptySpaceMakesAHeldBallOfItsColumnAndTwoFingersMakeFancyOnes()
        {
            StartGame();
            // Pixels turns the world point into the pixel coordinates the "down" command expects,
            // and the 0.05 wait lets the touch be handled before the new ball is read.
            Type("down 1 " + Pixels(-6f, -3f), "wait 0.05");
            var ball = Canvas.Balls.Last();
            Assert.Equal(BallSize.Brown, ball.BallSize);
            Assert.Equal(-6f, ball.Transform.position.x, 1);
            Assert.Contains("XylophoneBrown volume 1.00", Sounds());
            Assert.Contains(ball, Canvas.DraggingBalls);
            // There are 35 balls in all: one is already in play from the intro and this touch
            // takes another, which leaves 33.
            Assert.Equal(33, Find<BallPool>().Balls.Count);
            Type("down 2 " + Pixels(3f, -3f), "down 3 " + Pixels(6f, 3f), "wait 0.05");
            // Skip(2) leaves out the intro's ball and the one made by finger 1, which is still
            // down, so only the balls from fingers 2 and 3 are checked for being fancy.
            Assert.All(Canvas.Balls.Skip(2), fancy => Assert.True(fancy.IsFancy));
        }

        [Fact]
        public void HeldBallFollowsTheFingerHeavyAndDullAndReleaseRestartsTheHint()
        {
            StartGame();
            Type("down 1 " + Pixels(-4f, -3f), "wait 0.05", "move 1 " + Pixels(-2f, -2f), "wait 0.2");
            var ball = Canvas.Balls.Last();
            Assert.InRange((ball.Transform.position - new Vector3(-2f, -2f, 0f)).magnitude, 0f, 0.1f);
            Assert.Equal(5f, ball.RigidBody.mass);
            // While the ball is held it weighs 5 and has no physic material; after release it goes
            // back to mass 1 and the Bouncy material.
            Assert.Null(ball.GetComponent<Collider>().material);
            Type("up 1", "wait 4.9");
            Assert.Equal(1f, ball.RigidBody.mass);
            Assert.Equal("Bouncy", ball.GetComponent<Collider>().material.name);
            // The hint is still hidden 4.9 seconds after release and shows by 5.3, so the idle
            // timer must restart at release and fire between those two times.
            Assert.Equal(0f, Find<Hint>().transform.localScale.x);
            Type("wait 0.4");
            Assert.True(Find<Hint>().transform.localScale.x > 0f);
        }

        [Fact]
        public void TouchOnABallGrabsIt()
        {
            StartGame();
            var ball = Tap(1, -4f, -3f);
            Type("down 2 " + Pixels(-4f, -3f), "wait 0.05");
            // Two balls means the intro's and the tapped one, so the second touch grabbed the
            // existing ball instead of making a new one.
            Assert.Equal(2, Canvas.Balls.Count);
            Assert.Same(ball, Canvas.DraggingBalls.Single());
        }

        [Fact]
        public void WithEveryBallInPlayATouchPopsAndReusesTheOldest()
        {
            StartGame();
            var oldest = Canvas.Balls.Single();
            // The grid has 5 rows by 9 columns, 45 spots. It drops the two with x exactly 0 and y
            // of -0.3 or 1.6, which leaves 43. Taking 34 of them, one per finger, uses up the 34
            // balls left in the pool.
            var spots = from y in new[] { -4.1f, -2.2f, -0.3f, 1.6f, 3.5f } from x in Enumerable.Range(0, 9).Select(i => -7.6f + 1.9f * i) where x != 0f || y < -1f || y > 3f select new Vector2(x, y);
            var finger = 0;
            foreach (var spot in spots.Take(34))
            {
                Tap(++finger, spot.x, spot.y);
            }
            Assert.Empty(Find<BallPool>().Balls);
            Printed();
            // With the pool empty, this tap pops the oldest ball and reuses it. That keeps 35 in
            // play and moves the reused ball to the end of the list.
            Tap(99, 7.6f, 3.5f);
            Assert.Equal(35, Canvas.Balls.Count);
            Assert.Same(oldest, Canvas.Balls.Last());
            Assert.Contains("Pop volume 1.00", Sounds());
            Assert.Single(Game.Instance.PopAudioPlayers);
            // One of the 20 pooled particle systems is out for this pop, which leaves 19.
            Assert.Equal(19, Find<PopParticlesController>().PooledParticleSystems.Count);
        }

        [Fact]
        public void CollisionPlaysTheNoteBySpeed()
        {
            StartGame();
            var a = Tap(1, -6f, -3f);
            Tap(2, -3f, -3f);
            Thread.Sleep(300);
            Printed();
            a.RigidBody.velocity = new Vector3(3f, 0f, 0f);
            // Both balls expect the same volume because the physics step sends the same relative
            // speed to each side, once as relative and once as -relative.
            Type("wait 1");
            var sounds = Sounds();
            Assert.Contains("XylophoneBrown volume 0.30", sounds);
            Assert.Contains("XylophoneOrange volume 0.30", sounds);
        }

        [Fact]
        public void BallHeldStillHatchesIntoTheOutro()
        {
            StartGame();
            // Holding still for 0.5 seconds starts the slide whistle. The outro starts only after
            // 1.5 seconds in all, and the ball then goes back to the pool.
            Type("down 1 " + Pixels(-4f, -3f), "wait 0.5");
            var ball = Canvas.Balls.Last();
            Assert.Contains("SlideWhistle volume 1.00", Sounds());
            Assert.False(Find<Outro>().IsPlaying);
            Type("wait 1");
            Assert.True(Find<Outro>().IsPlaying);
            Assert.False(ball.gameObject.activeSelf);
            Assert.Contains(ball, Find<BallPool>().Balls);
            Assert.DoesNotContain(ball, Canvas.Balls);
        }

        [Fact]
        public void OutroHatchesTheEggThenACharacterAppearsAndExits()
        {
            StartGame();
            var outro = Find<Outro>();
            var appear = Find<OutroAppear>();
            outro.StartOutro(BallSize.Green, new Vector2(7.5f, 0f), false);
            Type("wait 0.05");
            Assert.Equal("EggGreen", Named<MeshRenderer>("Egg").material.name);
            Assert.Contains("Hatch volume 1.00", Sounds());
            Assert.DoesNotContain("Fins", appear.GetComponent<MeshAnimationSource>().Animation.name);
            Type("wait 0.4");
            Assert.Equal(Vector3.one, appear.Transform.localScale);
            // The character appears at 0.6 of the outro position's x, so 7.5 gives 4.5.
            Assert.Equal(7.5f * 0.6f, appear.Transform.position.x, 1);
            Type("wait 4");
            Assert.False(outro.IsPlaying);
            outro.StartOutro(BallSize.Red, Vector2.zero, true);
            // Passing true for the last argument picks the fancy egg material for the given
            // colour.
            Assert.Equal("FancyEggRed", Named<MeshRenderer>("Egg").material.name);
        }

        [Fact]
        public void ShakePopsEveryBallBackFiveAtATime()
        {
            StartGame();
            for (int finger = 1; finger <= 5; finger++)
            {
                Tap(finger, -7f + 2f * finger, -3f);
            }
            Printed();
            // Six balls are in play, the intro's and five taps. Popping five at a time leaves one
            // after the second wait and none after the third, so two batches give exactly two Pop
            // sounds.
            Type("tilt 3 0 -1", "wait 0.05");
            Assert.Equal(6, Canvas.Balls.Count);
            Type("wait 0.1");
            Assert.Single(Canvas.Balls);
            Type("wait 0.5");
            Assert.Empty(Canvas.Balls);
            Assert.Equal(35, Find<BallPool>().Balls.Count);
            Assert.Equal(2, Sounds().Count(sound => sound.StartsWith("Pop ")));
        }

        [Fact]
        public void TiltTurnsGravity()
        {
            StartGame();
            Type("tilt 0.5 -0.2 -0.8", "wait 0.1");
            Assert.Equal(13f, Physics.gravity.x, 3);
            Assert.Equal(32.5f, Physics.gravity.y, 3);
        }

        [Fact]
        public void HintAppearsAfterFiveIdleSecondsAndAGrabShrinksIt()
        {
            StartGame(waitForIntro: false);
            var hint = Find<Hint>().transform;
            Type("wait 4.9");
            Assert.Equal(0f, hint.localScale.x);
            Type("wait 0.6");
            Assert.True(hint.localScale.x > 0.9f);
            Assert.NotEqual(0f, hint.rotation.z);
            Type("wait 0.5");
            Assert.InRange(hint.localScale.x, 0.97f, 1.03f);
            Type("down 1 " + Pixels(-4f, -3f), "wait 0.5");
            Assert.Equal(0f, hint.localScale.x);
        }

        [Fact]
        public void WallsLineTheViewAndABallFarPastOneComesBack()
        {
            StartGame();
            var edges = Object.FindObjectsOfType<EdgeBuilder>().ToDictionary(edge => edge.m_Type, edge => edge.Transform.position);
            // Top and bottom at ±5 match the camera's orthographic size of 5. Sides at ±8.889 are
            // 5 times 16/9, the screen aspect the camera's view is built from.
            Assert.Equal(5f, edges[EdgeBuilder.EdgeType.Top].y, 3);
            Assert.Equal(-5f, edges[EdgeBuilder.EdgeType.Bottom].y, 3);
            Assert.Equal(-8.889f, edges[EdgeBuilder.EdgeType.Left].x, 3);
            Assert.Equal(8.889f, edges[EdgeBuilder.EdgeType.Right].x, 3);
            var ball = Tap(1, -7.5f, -3f);
            ball.Transform.position = new Vector3(10f, -3f, 0f);
            Type("wait 0.05");
            // A ball placed past the right wall is pushed back inside it within one short wait.
            Assert.Equal(8.889f - 0.3f - 0.125f, ball.Transform.position.x, 2);
            Type("tilt 0 0.9 0", "wait 1");
            Assert.InRange(ball.Transform.position.x, -8.889f, 8.889f);
        }

        [Fact]
        public void PopParticlesServeTwentyBurstsAndReturnWhenStopped()
        {
            StartGame();
            var controller = Find<PopParticlesController>();
            // There are 21 requests but only 20 systems, so the pool empties and exactly 20
            // PopParticles exist. Each returns to the pool once its duration has passed and it
            // reports stopped.
            for (int burst = 0; burst < 21; burst++)
            {
                controller.Play(Vector2.zero);
            }
            Assert.Empty(controller.PooledParticleSystems);
            Assert.Equal(20, Object.FindObjectsOfType<PopParticles>().Length);
            Type("wait 0.6");
            Assert.Equal(20, controller.PooledParticleSystems.Count);
            Assert.Empty(Object.FindObjectsOfType<PopParticles>());
        }

        [Fact]
        public void HomeFadesBackToTheMenuAndTheGameSceneClearsItsPlayers()
        {
            StartGame();
            Type("down 1 " + Pixels(-8.2f, 4.3f), "wait 0.05");
            var note = Game.Instance.BallAudioPlayers.Values.First().player;
            Type("up 1", "wait 0.4");
            // The menu scene loads only after the fade, which ends somewhere between 0.4 and 0.7
            // seconds after the finger lifts.
            Assert.DoesNotContain("scene Menu", Printed());
            Type("wait 0.3");
            Assert.Contains("scene Menu", Printed());
            SceneManager.LoadScene("Game");
            Assert.Empty(Game.Instance.BallAudioPlayers);
            Type("wait 0.02");
            // The check uses == instead of Assert.Null, so it goes through UnityEngine.Object's
            // own equality operator after the reload has destroyed the old player.
            Assert.True(note == null);
        }
    }
}
