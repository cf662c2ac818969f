/*
 * Turns touches into ball spawns and drags and keeps the list of live balls. A touch that lands on
 * a ball starts dragging it. A touch on empty space takes a ball from the BallPool, configures it
 * from the touch's horizontal slot (or as fancy when several touches begin together), keeps it
 * inside the camera view and starts dragging it. When the pool is empty, the oldest live ball is
 * popped and recycled first. Ending touches stop their drags and restart the hint timer once
 * nothing is being dragged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SagoEasing;
using SagoTouch;
using UnityEngine;

namespace SoundBox {

	public class TouchCanvas : MonoBehaviour, IMultiTouchObserver {

		[System.NonSerialized] protected Camera m_Camera;
		[System.NonSerialized] protected Transform m_Transform;
		[System.NonSerialized] protected BallPool m_BallPool;
		/// <summary>
		/// Live balls in spawn order; index 0 is the oldest and is the one recycled when the pool
		/// runs dry.
		/// </summary>
		[System.NonSerialized] protected List<Ball> m_Balls;
		[System.NonSerialized] protected List<Ball> m_DraggingBalls;
		[System.NonSerialized] protected Hint m_Hint;

		public List<Ball> Balls { get {
			m_Balls = m_Balls ?? new List<Ball>();
			return m_Balls;
		}}

		public List<Ball> DraggingBalls { get {
			m_DraggingBalls = m_DraggingBalls ?? new List<Ball>();
			return m_DraggingBalls;
		}}

		public bool IsPoppingAllBalls { get; set; }

		public void SpawnBall (Vector2 position, BallSize size) {
			// Recycling reads Balls[0], so this path requires at least one live ball whenever the
			// pool is empty.
			if (BallPool.Balls.Count == 0) {
				Ball ball = Balls[0];
				ball.Pop(true);
				Balls.Remove(ball);
				BallPool.Balls.Add(ball);
			}
			if (BallPool.Balls.Count > 0) {
				Ball ball = BallPool.Balls[0];
				BallPool.Balls.Remove(ball);
				ball.GameObject.SetActive(true);
				ball.Transform.position = position;
				ball.ConfigureRegularBall(size);
				ball.PlayNote(1.0f);
				ball.Transform.parent = Transform;
				ball.Transform.localScale = Vector3.one * Game.Instance.ScaleMod.Value;
				Balls.Add(ball);
			}
		}

		public IEnumerator PopAllBalls () {
			IsPoppingAllBalls = true;

			float popDelay = 0.1f;
			int numberOfBallsToPopTogether = 5;

			// Copies the list so that changes to Balls while the coroutine yields don't disturb
			// the loop.
			Ball[] savedBalls = Balls.ToArray();
			for (int idx = 0; idx < savedBalls.Length; idx++) {
				Ball ball = savedBalls[idx];
				if (ball != null) {
					// Every fifth ball (indices 0, 5, 10...) pops with true and is followed by a
					// 0.1 s wait, so 12 balls pause three times, about 0.3 s in total.
					if (idx % numberOfBallsToPopTogether == 0) {
						ball.Pop(true);
						yield return new WaitForSeconds(popDelay);
					}
					else {
						ball.Pop(false);
					}
					ball.ReturnToPool();
				}
			}
			
			IsPoppingAllBalls = false;
		}
		
		public void OnTouchesBegan (SagoTouch.Touch[] touches) {
			TouchCheck(touches);
		}

		public void OnTouchesMoved (SagoTouch.Touch[] touches) {
		}

		public void OnTouchesEnded (SagoTouch.Touch[] touches) {
			EndDragging(touches);

			// Restarts the hint countdown only after the last dragged ball is released, so the
			// hint stays hidden during multi-finger play.
			if (DraggingBalls.Count == 0) {
				Hint.ResetTimer();
			}
		}

		public void OnTouchesCancelled (SagoTouch.Touch[] touches) {
			OnTouchesEnded(touches);
		}

		protected void OnEnable () {
			// Registers on enable and unregisters on disable, so a disabled canvas receives no
			// touch callbacks.
			if (TouchDispatcher.Instance != null) {
				TouchDispatcher.Instance.Add(this, 0);
			}
		}

		protected void OnDisable () {
			if (TouchDispatcher.Instance != null) {
				TouchDispatcher.Instance.Remove(this);
			}
		}

		protected Camera Camera { get {
			m_Camera = m_Camera ?? CameraUtils.FindRootCamera(Transform);
			return m_Camera;
		}}

		protected Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}

		protected BallPool BallPool { get {
			m_BallPool = m_BallPool ?? Transform.root.GetComponentInChildren<BallPool>();
			return m_BallPool;
		}}
		
		protected Hint Hint { get {
			m_Hint = m_Hint ?? Transform.parent.GetComponentInChildren<Hint>();
			return m_Hint;
		}}
		
		protected BallSize DetermineBallSize (SagoTouch.Touch touch) {
			// Get the x position percentage
			int numSlots = 8; // The number of different sizes determined by the x axis
			// Splits the screen width into 8 slots by the touch's starting x. For example, x = 700
			// on a 1920-wide screen gives 0.365 × 8 = 2.9, which is slot 2. Slots past the last
			// BallSize value are clamped to it.
			float xPercent = touch.InitialPosition.x / Screen.width;
			int index = Mathf.FloorToInt(xPercent * numSlots);

			// Make sure the index falls within the Enum count
			int maxEnumIndex = Enum.GetNames(typeof(BallSize)).Length - 1;
			index = Mathf.Clamp(index, 0, maxEnumIndex);
			
			return (BallSize)index;
		}

		protected Ball SpawnTouchBall (SagoTouch.Touch touch, bool isFancy) {
			Ball ball = null;
			if (BallPool.Balls.Count == 0) {
				Ball oldBall = Balls[0];
				oldBall.Pop(true);
				Balls.Remove(oldBall);
				BallPool.Balls.Add(oldBall);

				// Just in case, clean this out
				if (DraggingBalls.Contains(oldBall)) {
					DraggingBalls.Remove(oldBall);
				}
			}
			if (BallPool.Balls.Count > 0) {
				ball = BallPool.Balls[0];
				BallPool.Balls.Remove(ball);

				// Configure
				BallSize size = DetermineBallSize(touch);
				if (isFancy) {
					ball.ConfigureFancyBall();
				}
				else if (!isFancy) {
					ball.ConfigureRegularBall(size);
				}
				
				// Set default properties
				ball.Transform.parent = Transform;
				ball.Transform.localScale = Vector3.one * Game.Instance.ScaleMod.Value; // Done because of ball configuration
				ball.RigidBody.velocity = Vector2.zero;
				ball.Touch = null; // Just in case it got hung up
				
				// Set position and add
				ball.GameObject.SetActive(true);
				Vector2 spawnPos = CameraUtils.TouchToWorldPoint(touch, Transform);
				spawnPos = EdgeProximityCheck(spawnPos, ball.Radius);
				ball.Transform.position = spawnPos;
				Balls.Add(ball);
			}
			return ball;
		}
		
		protected Ball CheckForBall (SagoTouch.Touch touch) {
			Vector3 worldPoint = CameraUtils.TouchToWorldPoint(touch, Transform);
			// Moves the ray origin 1 unit back along z and casts forward, so colliders at the
			// touch point's depth lie ahead of the origin instead of around it.
			worldPoint = new Vector3(worldPoint.x, worldPoint.y, worldPoint.z - 1.0f);
			RaycastHit hit = new RaycastHit();
			Physics.Raycast(worldPoint, Vector3.forward, out hit);
			// On a miss, hit keeps its default value with a null collider.
			if (hit.collider == null) {
				return null;
			}

			Ball ball = hit.collider.GetComponent<Ball>();
			if (ball != null) {
				return ball;
			}

			return null;
		}

		protected Vector2 EdgeProximityCheck (Vector2 position, float radius) {
			// For some reason using the Touch canvas size doesn't work, so we'll just use the camera view.
			float width = Camera.orthographicSize * Screen.width / Screen.height;
			float height = width * Screen.height / Screen.width;
			
			float xMax = Camera.transform.position.x + width;
			float xMin = Camera.transform.position.x - width;
			float yMax = Camera.transform.position.y + height;
			float yMin = Camera.transform.position.y - height;
			// Margin that keeps an edge ball 0.025 inside the view edge.
			float margin = 0.025f;

			// Example: camera x 0, half-width 8.89, radius 1 and x 8.5 give a right edge of 9.5,
			// which is 0.61 past xMax, so x becomes 8.5 - 0.61 - 0.025 = 7.865.
			if (position.x + radius > xMax) { // Max X
				float xAdjust = (position.x + radius) - xMax;
				position = new Vector2(position.x - xAdjust - margin, position.y);
			}
			if (position.y + radius > yMax) { // Max Y
				float yAdjust = (position.y + radius) - yMax;
				position = new Vector2(position.x, position.y - yAdjust - margin);
			}
			// The min checks run after the max checks, so for a ball larger than the view, the
			// left and bottom edges win.
			if (position.x - radius < xMin) { // Min X
				float xAdjust = xMin - (position.x - radius);
				position = new Vector2(position.x + xAdjust + margin, position.y);
			}
			if (position.y - radius < yMin) { // Min Y
				float yAdjust = yMin - (position.y - radius);
				position = new Vector2(position.x, position.y + yAdjust + margin);
			}

			return position;
		}

		protected void EndDragging (SagoTouch.Touch[] touches) {
			foreach (SagoTouch.Touch touch in touches) {
				foreach (Ball ball in Balls) {
					if (ball.Touch == touch) {
						ball.StopDrag();
					}
				}
			}
		}

		protected void TouchCheck (SagoTouch.Touch[] touches) {
			foreach (SagoTouch.Touch touch in touches) {
				Ball ball = CheckForBall(touch);
				if (ball == null) {
					// When several touches begin in the same event, each one spawns a fancy ball;
					// a single touch spawns a regular ball sized by its position.
					ball = SpawnTouchBall(touch, touches.Length > 1);
					ball.StartDrag(touch);
				}
				else {
					ball.StartDrag(touch);
				}
			}
		}
		
	} // class TouchCanvas

} // namespace SoundBox
