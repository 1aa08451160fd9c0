// Stand-in for UnityEngine.Time (Unity engine): the frame loop advances it by a fixed simulated step of
// 1/Application.targetFrameRate seconds (1/60 while that is unset), so runs are deterministic.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime => deltaTime;

        public static int frameCount { get; internal set; }
    }
}
