// Stand-in for Unity Ads (UnityEngine.Advertisements), the video ad service: every shown ad is watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool isInitialized;

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Console.WriteLine("[ad] Unity Ads started");
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string placementId)
        {
            Show(placementId, null);
        }

        /// <summary>Plays the video through and reports Finished (Failed before Initialize).</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            if (isInitialized)
            {
                Console.WriteLine("[ad] video ad '" + placementId + "' shown and watched to the end");
            }
            options?.resultCallback?.Invoke(isInitialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
