// Stand-in for the SagoEasing library: the usual easing curves from start to end for t from 0 to 1.
// A small working replacement written from SoundBox's calls.
using System;
using UnityEngine;

namespace SagoEasing
{
    public static class Sine
    {
        public static float EaseIn(float start, float end, float t)
        {
            return start + (end - start) * (1f - (float)Math.Cos(t * Math.PI / 2.0));
        }

        public static Vector3 EaseInOut(Vector3 start, Vector3 end, float t)
        {
            return start + (end - start) * (float)((1.0 - Math.Cos(t * Math.PI)) / 2.0);
        }
    }

    public static class Quadratic
    {
        public static Vector3 EaseOut(Vector3 start, Vector3 end, float t)
        {
            return start + (end - start) * (1f - (1f - t) * (1f - t));
        }
    }

    public static class Back
    {
        /// <summary>
        /// Pulls back a little before moving toward the end.
        /// </summary>
        public static Vector3 EaseIn(Vector3 start, Vector3 end, float t)
        {
            const float overshoot = 1.70158f;
            return start + (end - start) * (t * t * ((overshoot + 1f) * t - overshoot));
        }
    }
}
