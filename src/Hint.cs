/*
 * Animates a hint that appears after a period with no interaction. Awake stores the authored
 * scale, collapses the scale to zero and starts a 5-second delay. When the delay elapses, the hint
 * grows back to the authored scale while slowly spinning, then pulses around that scale until
 * ResetTimer or StopTimer shrinks it to zero. State records the phase, so those two calls only
 * shrink a hint that is growing or shown. ResetTimer also restarts the delay, while StopTimer
 * leaves it stopped.
 */
using System.Collections;
using UnityEngine;
using SagoEasing;
using UnityEngine.UI;
using System;
using SagoMesh;

namespace SoundBox {

	public class Hint : MonoBehaviour {

		protected enum HintState {
			Waiting,
			Growing,
			Shrinking,
			Active,
			Hidden
		}

		[System.NonSerialized] protected Transform m_Transform;

		public void ResetTimer () {
			if (State == HintState.Active || State == HintState.Growing) {
				// Stops the grow, rotate and pulse coroutines before shrinking, so nothing else
				// writes the scale while it shrinks.
				StopAllCoroutines();
				StartCoroutine(Shrink());
			}

			StopCoroutine(DelayedStartRoutine);
			DelayedStartRoutine = StartCoroutine(DelayedStart());
		}

		public void StopTimer () {
			if (State == HintState.Active || State == HintState.Growing) {
				StopAllCoroutines();
				StartCoroutine(Shrink());
			}

			StopCoroutine(DelayedStartRoutine);
		}

		protected void Awake () {
			InitialScale = Transform.localScale;
			Transform.localScale = Vector2.zero;
			DelayedStartRoutine = StartCoroutine(DelayedStart());
		}

		protected Transform Transform { get {
			m_Transform = m_Transform ?? GetComponent<Transform>();
			return m_Transform;
		}}

		protected HintState State { get; set; }

		protected Vector2 InitialScale { get; set; }

		protected Coroutine DelayedStartRoutine { get; set; }

		protected IEnumerator DelayedStart () {
			State = HintState.Waiting;
			float delayStartTime = 5.0f;
			yield return new WaitForSeconds(delayStartTime);

			StartCoroutine(Grow());
			StartCoroutine(Rotate());
		}

		protected IEnumerator Grow () {
			State = HintState.Growing;
			
			Vector2 targetScale = InitialScale;
			Vector2 startScale = Transform.localScale;

			float lerpIncrement = 0.05f;
			float lerp = 0.0f;
			// Steps lerp by 0.05 each frame, roughly 20 frames in total. The last sample may fall
			// just short of the target, but the first frame of Pulse (sin 0 = 0) sets the authored
			// scale exactly.
			while (lerp <= 1.0f) {
				Vector2 newScale = Sine.EaseInOut(startScale, targetScale, lerp);
				Transform.localScale = newScale;
				lerp += lerpIncrement;
				yield return null;
			}

			StartCoroutine(Pulse());
		}

		protected IEnumerator Rotate () {
			Vector3 rotationIncrement = new Vector3(0.0f, 0.0f, -0.1f);
			while (true) {
				Transform.Rotate(rotationIncrement);
				yield return null;
			}
		}

		protected IEnumerator Pulse () {
			State = HintState.Active;
			float elapsedTime = 0.0f;
			float pulseScale = 0.02f;
			float pulseSpeed = 5.0f;
			while (true) {
				float pulseAmount = Mathf.Sin(elapsedTime * pulseSpeed);
				pulseAmount *= pulseScale;
				
				// The pulse swings the grown scale 0.02 either way.
				Vector2 newScale = new Vector2(InitialScale.x + pulseAmount, InitialScale.y + pulseAmount);
				Transform.localScale = newScale;
				
				elapsedTime += Time.deltaTime;
				yield return null;
			}
		}

		protected IEnumerator Shrink () {
			State = HintState.Shrinking;

			Vector2 targetScale = Vector2.zero;
			Vector2 startScale = Transform.localScale;

			float lerpIncrement = 0.05f;
			float lerp = 0.0f;
			while (lerp <= 1.0f) {
				Vector2 newScale = Sine.EaseInOut(startScale, targetScale, lerp);
				Transform.localScale = newScale;
				lerp += lerpIncrement;
				yield return null;
			}

			// Snaps to zero because the stepped lerp can stop just short of 1.
			Transform.localScale = targetScale;
			State = HintState.Hidden;
		}

	} // class Hint

} // namespace SoundBox
