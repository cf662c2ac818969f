/*
 * Pops every ball when the device is shaken, by comparing each fixed step's raw acceleration with
 * a slowly following low-pass value and starting TouchCanvas.PopAllBalls when they differ enough.
 */
using System;
using UnityEngine;

namespace SoundBox
{
    public class DeviceShakeController : MonoBehaviour
    {

        protected float ShakeAllowance { get; set; }
        protected float LowPassFilterFactor { get; set; }
        protected Vector3 LowPassValue { get; set; }

        [NonSerialized] protected TouchCanvas m_TouchCanvas;

        protected TouchCanvas TouchCanvas
        {
            get
            {
                m_TouchCanvas = m_TouchCanvas ?? GetComponentInChildren<TouchCanvas>();
                return m_TouchCanvas;
            }
        }

        protected void Start()
        {
            ShakeAllowance = 5f;
            var deltaTime = 1f/60f;
            var shakeResponseTime = 1f;
            // Each filter step moves (1/60) / 1 ≈ 1.7% of the way toward the current acceleration.
            LowPassFilterFactor = deltaTime / shakeResponseTime;
            LowPassValue = Input.acceleration;
        }

        protected void FixedUpdate()
        {
            var acceleration = Input.acceleration;
            var delta = acceleration - LowPassFilter();
            var sqrMag = Vector3.SqrMagnitude(delta);

            // Triggers when the squared deviation reaches 5, a magnitude of about 2.24, and no
            // pop-all is already running.
            if( TouchCanvas.IsPoppingAllBalls == false &&
                sqrMag >= ShakeAllowance)
            {
              StartCoroutine(TouchCanvas.PopAllBalls());   
            }
        }

        protected Vector3 LowPassFilter()
        {
            // Updated on every call, so the filter advances once per FixedUpdate.
            LowPassValue = Vector3.Lerp(LowPassValue, Input.acceleration, LowPassFilterFactor);
            return LowPassValue;
        }
    }
}
