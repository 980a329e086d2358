// Stand-in for the Heyzap ad service: no ad network is here, so an ad is "available" once fetched,
// showing it uses it up, and a rewarded (incentivized) ad always counts as watched to its end.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
            Debug.Log("HeyzapAds.Start " + publisherId + " " + flags);
        }
    }

    public static class HZInterstitialAd
    {
        private static bool available;

        public static void Fetch() => available = true;

        public static bool IsAvailable() => available;

        public static void Show()
        {
            if (!available)
            {
                Debug.Log("HZInterstitialAd.Show: no ad available, nothing shown");
                return;
            }
            available = false;
            Debug.Log("HZInterstitialAd.Show: interstitial shown");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        private static bool available;
        private static AdDisplayListener listener;

        public static void Fetch() => available = true;

        public static bool IsAvailable() => available;

        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        /// <summary>
        /// Uses up the fetched ad and reports "incentivized_result_complete" (watched to the end)
        /// to the listener. With no ad available it only logs.
        /// </summary>
        public static void Show()
        {
            if (!available)
            {
                Debug.Log("HZIncentivizedAd.Show: no ad available, nothing shown");
                return;
            }
            // Marked used before the callback, which may fetch a new ad.
            available = false;
            Debug.Log("HZIncentivizedAd.Show: incentivized ad shown and watched to the end");
            listener?.Invoke("incentivized_result_complete", "");
        }
    }
}
