/*
 * Fills the pool with inactive balls when it wakes. If an AudioSelection exists, the scene's
 * starter ball is destroyed and replaced by an instance of the selected prefab, and the selection
 * object is destroyed once the pool is filled. The starter is cloned to fill the pool and then
 * joins the pool itself. Ball.ReturnToPool later adds balls back into Balls.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using SagoTouch;
using SagoLayout;
using SagoAnimation;
using SagoLeapIO;
using SagoAudio;
using SagoDebug;

namespace SoundBox
{
    public class BallPool : MonoBehaviour
    {
        [NonSerialized] protected Ball m_StarterBall;
        [NonSerialized] protected Transform m_Transform;
        [NonSerialized] protected List<Ball> m_Balls;
        [NonSerialized] protected AudioSelection m_AudioSelection;

        public Transform Transform
        {
            get
            {
                m_Transform = m_Transform ?? GetComponent<Transform>();
                return m_Transform;
            }
        }
        
        public List<Ball> Balls
        {
            get
            {
                m_Balls = m_Balls ?? new List<Ball>();
                return m_Balls;
            }
        }
        
        protected void Awake()
        {
            PopulatePool();
        }

        protected Ball StarterBall
        {
            get
            {
                m_StarterBall = m_StarterBall ?? FindObjectOfType<Ball>();
                return m_StarterBall;
            }
            set
            {
                m_StarterBall = value;
            }
        }

        protected AudioSelection AudioSelection
        {
            get
            {
                m_AudioSelection = m_AudioSelection ?? FindObjectOfType<AudioSelection>();
                return m_AudioSelection;
            }
            set
            {
                m_AudioSelection = value;
            }
        }

        protected void PopulatePool()
        {
            if (AudioSelection != null)
            {
                DestroyImmediate(StarterBall.gameObject);
                var selectedStarterBall = Instantiate(AudioSelection.m_Selected);
                selectedStarterBall.transform.parent = Transform;
                StarterBall = selectedStarterBall.GetComponent<Ball>();
            }
            
            // Runs MaxBalls times in total. Every pass but the last adds a clone of the starter,
            // and the last adds the starter itself, so with MaxBalls 20 the pool holds 19 clones
            // plus the starter.
            for( var i = 0; i < Game.Instance.MaxBalls; ++i)
            {
                var ball = i == Game.Instance.MaxBalls - 1 ? StarterBall : Instantiate(StarterBall);
                ball.Transform.parent = Transform;
                // The starter is switched off only on the last pass, so each earlier clone copies
                // an active starter and is deactivated here.
                ball.GameObject.SetActive(false);
                // Replaces the "(Clone)" suffix that Instantiate adds to names.
                ball.name = "Ball";
                Balls.Add(ball);
            }
            if (AudioSelection != null)
            {
                DestroyImmediate(AudioSelection.gameObject);
                AudioSelection = null;
            }
        }
    }
}
