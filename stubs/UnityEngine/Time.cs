// Stand-in for Unity's Time: frame times set by the engine loop (Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime, s_FixedTime;
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static bool s_InFixed;

        public static float timeScale { get; set; } = 1f;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        // Inside FixedUpdate these are the fixed step and its time, as in Unity.
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }

        public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        internal static void BeginFrame(float seconds)
        {
            s_UnscaledDeltaTime = seconds;
            // Nothing is capped here: Unity clamps deltaTime to Time.maximumDeltaTime, a third of
            // a second by default, while this stub scales any step as given.
            s_DeltaTime = seconds * timeScale;
        }

        internal static void EndFrame()
        {
            s_Time += s_DeltaTime;
            s_UnscaledTime += s_UnscaledDeltaTime;
        }

        internal static void BeginFixed() { s_InFixed = true; }

        internal static void EndFixed()
        {
            s_InFixed = false;
            s_FixedTime += fixedDeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
