/*
 * Animates the highlight of a dragged ball and turns a steady hold into an outro. Ball.StartDrag
 * shows it in Waiting, Ball.UpdateHighlight calls StartGrow or StartShrink depending on touch
 * movement, and Ball.StopDrag calls Reset. A completed grow starts the outro for the parent ball,
 * returns that ball to the pool and resets. A completed shrink returns to Waiting so a grow can
 * start again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SagoLayout;
using SagoTouch;
using SagoBiz;
using SagoAudio;

namespace SoundBox
{
    public class Highlight : MonoBehaviour 
    {
        [SerializeField] protected AudioClip m_SlideWhistle;

        public MeshRenderer MeshRenderer
        {
            get
            {
                m_MeshRenderer = m_MeshRenderer ?? GetComponentInChildren<MeshRenderer>();
                return m_MeshRenderer;
            }
        }
        [NonSerialized] protected MeshRenderer m_MeshRenderer;

        protected Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        [NonSerialized] protected Transform m_Transform;

        public HighlightState State { get; set; }
        
        public enum HighlightState
        {
            Hidden,
            Waiting,
            Growing,
            Shrinking
        }

        protected Vector3 InitialScale { get; set; }

        protected Outro Outro
        {
            get
            {
                if(m_Outro == null)
                {
                    var artboard = Transform.GetComponentInParent<Artboard>().Transform;
                    m_Outro = artboard.GetComponentInChildren<Outro>();
                }
                return m_Outro;
            }
        }
        [NonSerialized] protected Outro m_Outro;

        protected Ball Ball
        {
            get
            {
                m_Ball = m_Ball ?? Transform.GetComponentInParent<Ball>();
                return m_Ball;
            }
        }
        [NonSerialized] protected Ball m_Ball;

        /// <summary>
        /// Set when a grow starts playing the whistle; Shrink and Reset stop it.
        /// </summary>
        [NonSerialized] protected AudioPlayer m_SlideWhistlePlayer;

        public void StartGrow()
        {
            // Stopping all coroutines first ensures a grow and a shrink never run together.
            StopAllCoroutines();
            StartCoroutine(Grow());
        }

        public void StartShrink()
        {
            StopAllCoroutines();
            StartCoroutine(Shrink());
        }

        /// <summary>
        /// Returns to the state set in Awake, hides the renderer and silences any whistle still
        /// playing.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            MeshRenderer.enabled = false;
            Transform.localScale = InitialScale;
            State = HighlightState.Hidden;

            if (m_SlideWhistlePlayer != null)
            {
                m_SlideWhistlePlayer.Stop();
            }
        }

        protected void Awake()
        {
            // The scale that both Shrink and Reset return to.
            InitialScale = Transform.localScale;
            State = HighlightState.Hidden;
        }

        /// <summary>
        /// After a 0.25 s delay, plays the whistle and scales from the current size toward 1.75
        /// times the initial scale over one second. The loop exits just before lerp reaches 1, so
        /// the last frame sits slightly short of the maximum.
        /// </summary>
        protected IEnumerator Grow()
        {
            State = HighlightState.Growing;

            var maxSize = InitialScale * 1.75f;
            var currentSize = Transform.localScale;
            var duration = 1f;
            var elapsedTime = 0f;
            var delayStartTime = 0.25f;
            yield return new WaitForSeconds(delayStartTime);

            m_SlideWhistlePlayer = AudioManager.Instance.Play(m_SlideWhistle);
            while (elapsedTime < duration)
            {
                var lerp = elapsedTime/duration;
                var newScale = Vector3.Lerp(currentSize, maxSize, lerp);
                Transform.localScale = newScale;
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // Reached only if StartShrink, Reset or StopDrag did not interrupt the 1.25 s grow.
            Outro.StartOutro(Ball.BallSize, transform.position, Ball.IsFancy);
            Ball.ReturnToPool();

            // Called after ReturnToPool so the highlight is hidden and back at its initial size
            // when the ball is reused.
            Reset();
        }

        /// <summary>
        /// Runs for a quarter second from whatever size the grow reached back to the initial scale.
        /// It then snaps exactly to that scale and sets Waiting, which lets UpdateHighlight start a
        /// new grow once the touch slows below 15.
        /// </summary>
        protected IEnumerator Shrink()
        {
            if (m_SlideWhistlePlayer != null)
            {
                m_SlideWhistlePlayer.Stop();
            }
            State = HighlightState.Shrinking;

            var currentSize = Transform.localScale;
            var target = InitialScale;
            var duration = 0.25f;
            var elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                var lerp = elapsedTime/duration;
                var newScale = Vector3.Lerp(currentSize, target, lerp);
                Transform.localScale = newScale;
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            Transform.localScale = InitialScale;
            State = HighlightState.Waiting;
        }
    }
}
