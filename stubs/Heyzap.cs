// Stand-in for the Heyzap ad SDK, an ad service that is not rebuilt: no network and no real ads.
// A fetched rewarded ad is available until shown and is always watched to the end; each ad shown,
// the banner and the test suite print one line.
using System;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int flags)
        {
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ad] mediation test suite");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            available = true;
            listener?.Invoke("available", null);
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            if (!available)
                return;
            available = false;
            Console.WriteLine("[ad] rewarded video, watched to the end");
            listener?.Invoke("incentivized_result_complete", null);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Show()
        {
            Console.WriteLine("[ad] interstitial");
            listener?.Invoke("show", null);
            listener?.Invoke("hide", null);
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_BOTTOM = "bottom";
        public string Position;
    }

    public static class HZBannerAd
    {
        public static void ShowWithOptions(HZBannerShowOptions showOptions)
        {
            Console.WriteLine("[ad] banner at the " + showOptions.Position);
        }
    }
}
