/*
 * Starts the Heyzap SDK, shows a bottom banner, registers listeners for interstitial and rewarded
 * ads, and limits how often interstitials can appear using a timer flag. timeCheckStart clears
 * timeCheck and schedules timeCheckActivate through Invoke to set it again. showAd shows an
 * interstitial only while the flag is set, then restarts the timer.
 * ShowIncentivizedAdForExtraBalls stores a one-shot reward action. When the rewarded listener
 * reports a complete result, onIncentivizedAdSuccess runs that action, delays the next
 * interstitial and fetches another rewarded ad. Other scripts reach the instance through the
 * static current, which is set in Awake.
 */
using UnityEngine;
using System;
using Heyzap;

public class adController : MonoBehaviour
{
    [HideInInspector]
    public static adController current;

    /// <summary>
    /// Seconds after Start before the first interstitial is allowed.
    /// </summary>
    int startGameDelayTime = 30;
    /// <summary>
    /// Seconds after an interstitial before another one is allowed.
    /// </summary>
    int ad2adDelayTime = 45;
    /// <summary>
    /// Seconds that interstitials stay blocked after a rewarded ad completes.
    /// </summary>
    int afterIncentivizedDelayForIncentivized = 90;

    [HideInInspector]
    public bool showAds = true;

    int gameStartCounter = 0;

    public bool timeCheck = false;

    /// <summary>
    /// Pending reward for the current rewarded ad. It is cleared after it runs so that a later
    /// completion does not pay out twice.
    /// </summary>
    Action adSuccess;

    /// <summary>
    /// Holds DateTime.MaxValue until a rewarded extra-balls ad completes.
    /// </summary>
    public DateTime lastAdWatchDateTime;

    void Awake()
    {
        current = this;
    }

    // Use this for initialization
    void Start()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        timeCheckStart(startGameDelayTime);

        // Only the complete result grants a reward; the other states do nothing.
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                // The user has watched the entire video and should be given a reward.
                onIncentivizedAdSuccess();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                // The user did not watch the complete video and should not be given a reward.
            }
            if (adState.Equals("available"))
            {
                // An ad was received from the server.
            }
        };
        HZInterstitialAd.AdDisplayListener al = delegate (string adState, string tag)
        {
            if (adState.Equals("show"))
            {

            }
            if (adState.Equals("hide"))
            {
                // The user has finished watching the current video.

            }
            if (adState.Equals("click"))
            {

            }
            if (adState.Equals("failed"))
            {

            }
            if (adState.Equals("available"))
            {

            }
            if (adState.Equals("fetch_failed"))
            {

            }
            if (adState.Equals("audio_starting"))
            {

            }
            if (adState.Equals("audio_finished"))
            {

            }
        };

        HZInterstitialAd.SetDisplayListener(al);
        HZIncentivizedAd.SetDisplayListener(listener);
        // Prefetches so a rewarded ad can already be loaded when the player asks for one.
        fetchIncentivizedAd();

        HZBannerShowOptions showOptions = new HZBannerShowOptions();
        showOptions.Position = HZBannerShowOptions.POSITION_BOTTOM;
        HZBannerAd.ShowWithOptions(showOptions);

        lastAdWatchDateTime = DateTime.MaxValue;
    }

    public void onGameStart()
    {
    }

    public void timeCheckStart(int delayTime)
    {
        timeCheck = false;
        // Dropping any pending activation lets a new delay replace the old one, so an earlier
        // timer cannot unblock interstitials too soon.
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }

    void timeCheckActivate()
    {
        timeCheck = true;
    }

    void timeCheckActivateForIncentivized()
    {
    }

    public void showAd()
    {
        // A request made while blocked is dropped, not queued.
        if (timeCheck)
        {
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }

    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {

        return HZIncentivizedAd.IsAvailable();

    }

    public void showIncentivizedAd()
    {
        // If no ad is loaded nothing is shown, and adSuccess stays set until some later
        // completion.
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
    }
    public void onIncentivizedAdSuccess()
    {
        // Blocks interstitials for 90 seconds so that one does not follow straight after the
        // reward.
        timeCheckStart(afterIncentivizedDelayForIncentivized);
        if (adSuccess != null)
        {
            adSuccess();
            adSuccess = null;
        }
        HZIncentivizedAd.Fetch();
    }

    public void ShowIncentivizedAdForExtraBalls()
    {
        // Replaces any reward that was still pending from an earlier request.
        adSuccess = () => {
            lastAdWatchDateTime = DateTime.Now;
            UImanager.instance.continueGameWithExtraBalls();
        };
        showIncentivizedAd();
    }


    public void TestHeyzap()
    {
        HeyzapAds.ShowMediationTestSuite();
    }
}
