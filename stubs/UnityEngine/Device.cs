// Stand-in for the Unity engine's device and time classes (UnityEngine): Screen, Input, Time,
// Application and SystemInfo, whose readings the host sets. A plain stand-in of what SoundBox calls.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public sealed class Gyroscope
    {
        public bool enabled;
        public Vector3 gravity;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
    }

    public static class Input
    {
        /// <summary>
        /// Lying flat until the host says otherwise.
        /// </summary>
        public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
        public static Gyroscope gyro = new Gyroscope();
        public static bool compensateSensors = true;
        public static Touch[] touches = new Touch[0];
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate = 60;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope;
    }
}
