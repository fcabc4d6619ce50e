// Stand-in for UnityEngine.Advertisements (Unity Ads): the ad service is not rebuilt. An ad is never
// ready and a show fails, unless a test's own call sets StandInReady; then a show finishes at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Stand-in only: set by a test to make ads answer ready.</summary>
        public static bool StandInReady;

        public static void Initialize(string gameId, bool testMode = false) { }

        public static bool IsReady(string placementId) { return StandInReady; }

        public static void Show(string placementId, ShowOptions options)
        {
            if(options != null && options.resultCallback != null)
                options.resultCallback(StandInReady ? ShowResult.Finished : ShowResult.Failed);
        }

        internal static void Reset()
        {
            StandInReady = false;
        }
    }
}
