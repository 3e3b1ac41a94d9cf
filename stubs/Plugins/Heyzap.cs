// Stand-in for the Heyzap ad SDK (not its code): a plain stand-in, no ad is shown. Fetch makes an
// ad available, Show uses it up and tells the listener "show"; a shown rewarded ad then tells its
// listener "incentivized_result_complete", or "incentivized_result_incomplete" when a test's own
// call has the player skip it (HZIncentivizedAd.NextSkipped).
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public static void Start(string publisherId, int options) => Debug.Log("[Heyzap] started for " + publisherId);
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static bool available;
        static AdDisplayListener listener;

        public static void Fetch() => available = true;
        public static bool IsAvailable() => available;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Show()
        {
            if (!available) return;
            available = false;
            Debug.Log("[Heyzap] interstitial shown");
            listener?.Invoke("show", "default");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);
        static bool available;
        static AdDisplayListener listener;
        /// <summary>Set by a test: the player skips the next video shown.</summary>
        public static bool NextSkipped;

        public static void Fetch() => available = true;
        public static bool IsAvailable() => available;
        public static void SetDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

        public static void Show()
        {
            if (!available) return;
            available = false;
            Debug.Log("[Heyzap] rewarded video shown");
            listener?.Invoke("show", "default");
            listener?.Invoke(NextSkipped ? "incentivized_result_incomplete" : "incentivized_result_complete", "default");
            NextSkipped = false;
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        /// <summary>Where the banner stands, or null while hidden.</summary>
        public static string ShownAt { get; private set; }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            ShownAt = options.Position;
            Debug.Log("[Heyzap] banner shown at the " + ShownAt);
        }

        public static void Hide() => ShownAt = null;
    }
}
