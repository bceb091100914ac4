// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), the analytics service: events are printed, not sent.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        /// <summary>
        /// Empty here, whereas the real SDK starts its session on Initialize.
        /// </summary>
        public static void Initialize()
        {
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression)
        {
            Console.WriteLine("[analytics] " + status + " " + progression);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression, int score)
        {
            Console.WriteLine("[analytics] " + status + " " + progression + " score " + score);
        }
    }
}
