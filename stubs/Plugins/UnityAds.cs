// Stand-in for the Unity Ads plug-in: an interstitial that is ready once initialized, prints that it shows and finishes.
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
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public enum DebugLevel
        {
            None,
            Info
        }

        public static bool isSupported = true;
        public static DebugLevel debugLevel;
        public static bool allowPrecache;
        private static bool _initialized;

        static Advertisement()
        {
            Engine.OnReset += delegate
            {
                isSupported = true;
                _initialized = false;
            };
        }

        public static void Initialize(string appId, bool testMode)
        {
            _initialized = true;
        }

        public static bool isReady(string zoneId)
        {
            return _initialized;
        }

        /// <summary>
        /// Shows nothing and always reports Finished in this stub; real Unity Ads plays an ad and
        /// can report Skipped or Failed.
        /// </summary>
        public static void Show(string zoneId, ShowOptions options)
        {
            Engine.Print("ad interstitial shown");
            if (options.resultCallback != null)
            {
                options.resultCallback(ShowResult.Finished);
            }
        }
    }
}
