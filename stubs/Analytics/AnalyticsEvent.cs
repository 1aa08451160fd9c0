// Stand-in for UnityEngine.Analytics.Experimental.AnalyticsEvent (Unity Analytics standard events): every call returns without sending anything.
using System.Collections.Generic;

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        public static void Custom(string customEventName, IDictionary<string, object> eventData) { }

        public static void GameStart(IDictionary<string, object> eventData) { }

        public static void LevelStart(int levelIndex, IDictionary<string, object> eventData) { }

        public static void LevelComplete(string levelName, IDictionary<string, object> eventData) { }

        public static void TutorialComplete() { }
    }
}
