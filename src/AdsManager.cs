/*
 * Shows banner, interstitial and rewarded video ads through the Heyzap SDK and reports ad events
 * to Unity Analytics. Start starts the SDK via Set and fetches ads, then after short waits shows
 * the bottom banner and an optional interstitial. At game over, GameController calls
 * ShowAdsGameOver, which shows an interstitial either after a span of real time or after a number
 * of plays counted in PlayerPrefs under "numberOfPlayToShowInterstitial", a key that several
 * methods here reset to 0. Every rewarded path goes through ShowRewardedVideoGameOverHeyzap, whose
 * display listener hands the outcome to the caller's callback, and OnGameOver uses rewarded
 * readiness to decide whether to offer the coin-doubling button.
 */
using Heyzap;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Filled by the instance property on first use through a scene lookup; stays null when no
    /// AdsManager exists.
    /// </summary>
    private static AdsManager _instance;
    public bool basedTimeInterstitialAtGameOver;
    /// <summary>
    /// Real-time reference point for the time-based interstitial, set when the SDK starts and again
    /// each time that interstitial is shown.
    /// </summary>
    private float realTimeSinceStartup;
    public GameObject WatchADButton;
    /// <summary>
    /// When true, banners and interstitials are skipped, including the ones Start would show; the
    /// rewarded video methods do not check it.
    /// </summary>
    public bool NO_ADS;
    public Text MultiplierText;
    public Text UIAds;

    /// <summary>
    /// In the editor these decide whether rewarded video counts as ready and which result the
    /// callback gets; Awake clears both outside the editor.
    /// </summary>
    public bool rewardedVideoAlwaysReadyInSimulator = true;
    public bool rewardedVideoAlwaysSuccessInSimulator = true;
    public int numberOfPlayToShowInterstitial = 5;
    public float numberOfMinutesToShowAnInterstitialAtGameOver = 2f;

    public bool ShowIntertitialAtStart = true;
    /// <summary>
    /// Starts true and is cleared by Start after its first frame, so showPendingRewarded only does
    /// anything when called before then.
    /// </summary>
    private bool hasPendingRewardedAds = true;
    static HZInterstitialAd.AdDisplayListener pb;

    public static AdsManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AdsManager)) as AdsManager;
            }
            return _instance;
        }
    }

    private void Awake()
    {
        // Subscribed once in Awake; because this object persists across scene loads, the handler
        // keeps running for each game over.
        EventManager.OnGameOver += OnGameOver;
        if (!Application.isEditor)
        {
            rewardedVideoAlwaysReadyInSimulator = false;
            rewardedVideoAlwaysSuccessInSimulator = false;

            // Outside the editor, if the stored play count is at most half the threshold, the
            // count is raised by a quarter of the threshold (at least 1).
            int numberOfPlaysBeforeInterstitial = PlayerPrefs.GetInt("numberOfPlayToShowInterstitial",0);

            // With the default threshold 5, integer division gives 2 and 1, so a stored 0, 1 or 2
            // goes up by 1; with a threshold of 3 the quarter is 0 and the minimum of 1 is added
            // instead.
            if(numberOfPlaysBeforeInterstitial <= numberOfPlayToShowInterstitial/2)
            {

                int value = numberOfPlayToShowInterstitial/4;
                numberOfPlaysBeforeInterstitial += value >= 1 ? value : 1;
                PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", numberOfPlaysBeforeInterstitial);
            }
        }
        // Keeps this object, its banner and its timing state alive when GameController reloads the
        // scene.
        DontDestroyOnLoad(this.gameObject);
    }

    private IEnumerator Start()
    {
        Set();
        Heyzap.HZIncentivizedAd.Fetch();
        Heyzap.HZInterstitialAd.Fetch();
        // Waits one frame before collecting garbage, unloading unused assets and capping the frame
        // rate at 60.
        yield return 0;

        GC.Collect();
        Resources.UnloadUnusedAssets();
        Application.targetFrameRate = 60;
        hasPendingRewardedAds = false;
        if (NO_ADS == false)
        {
            Heyzap.HZIncentivizedAd.Fetch();
            // One second before the banner and another before the start interstitial, which still
            // passes through the availability check in _ShowInterstitial.
            yield return new WaitForSeconds(1f);
            ShowBanner();
            yield return new WaitForSeconds(1f);
            if (ShowIntertitialAtStart == true)
            {
                _ShowInterstitial();
            }
        }
    }

    public void Set()
    {
        realTimeSinceStartup = Time.realtimeSinceStartup;
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    public void ShowBanner()
    {
        if (NO_ADS == true) { return; }
        HZBannerAd.ShowWithOptions(new HZBannerShowOptions
        {
            Position = HZBannerShowOptions.POSITION_BOTTOM
        });
    }

    public void HideBanner()
    {
        HZBannerAd.Hide();
    }

    public void ShowAdsGameOver()
    {
        if (NO_ADS == true) { return; }
        bool shouldshow = false;
        bool displayIntertitial = false;
        // With the default 2 minutes the limit is 120 s; a game over 130 s after the reference
        // shows an interstitial and moves the reference to now, so the next one needs another 120
        // s.
        if (basedTimeInterstitialAtGameOver)
        {
            float realTimeSinceStartupNow = Time.realtimeSinceStartup;
            float seconds = numberOfMinutesToShowAnInterstitialAtGameOver * 60;
            if (realTimeSinceStartupNow - realTimeSinceStartup > seconds)
            {
                _ShowInterstitial();
                realTimeSinceStartup = realTimeSinceStartupNow;
                displayIntertitial = true;
                Debug.Log("display time ");
            }
        }

        // Count path with threshold 5: a stored 4 becomes 5 and _ShowInterstitial runs, which
        // resets the stored count to 0 only when an ad was available, otherwise the stored 4 stays
        // and the next game over tries again; a stored 2 becomes 3 and is saved.
        if (displayIntertitial == false)
        {
            int numberOfPlayed = PlayerPrefs.GetInt("numberOfPlayToShowInterstitial", 0);
            numberOfPlayed++;
            // Shows the play count and the current interstitial availability on screen.
            UIAds.text = "" + numberOfPlayed + " - " + Heyzap.HZInterstitialAd.IsAvailable();
            shouldshow = numberOfPlayed >= numberOfPlayToShowInterstitial;
            Debug.Log("" + numberOfPlayed + " : " + numberOfPlayToShowInterstitial);
            if (shouldshow && numberOfPlayed >= numberOfPlayToShowInterstitial)
            {
                _ShowInterstitial();
            }
            else
            {
                PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", numberOfPlayed);
                PlayerPrefs.Save();
            }
        }
        else
        {
            // After a time-based ad, the play count starts over.
            PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", 0);
        }
    }

    void _ShowInterstitial()
    {
        if (NO_ADS == true) { return; }
        // The presentation event is logged on every attempt, before availability is known.
        Analytics.CustomEvent("Ad Presentation - Interestial");
        if (Heyzap.HZInterstitialAd.IsAvailable() == true)
        {
            Debug.Log(Heyzap.HZInterstitialAd.IsAvailable());

            // Installed before Show so that clicks on this interstitial are reported; other
            // display states are ignored.
            HZInterstitialAd.AdDisplayListener listener = delegate (string adState, string adTag)
            {
                if (adState.Equals("click"))
                {
                    string kind = "Ads";
                    var data = new Dictionary<string, object>();
                    data.Add("Click", "Interstial");
                    Analytics.CustomEvent(kind, data);
                }
            };
            HZInterstitialAd.SetDisplayListener(listener);

            Heyzap.HZInterstitialAd.Show();
            // A shown interstitial restarts the play count at 0.
            PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", 0);
            PlayerPrefs.Save();
        }
        else
        {
            // Requests a new ad so a later call can succeed, then logs the failed view.
            Heyzap.HZInterstitialAd.Fetch();
            string kind = "Ads";
            var data = new Dictionary<string, object>();
            data.Add("View", "Interstial - fail");
            Analytics.CustomEvent(kind, data);
        }
    }

    /// <summary>
    /// In the editor the result is the simulator flag or SDK availability; outside it, SDK
    /// availability only, with a fetch started first when nothing is available and availability
    /// checked again afterwards.
    /// </summary>
    public bool RewardedVideoIsInitialized()
    {
        print("RewardedVideoIsInitialized method check");

        bool adsReady = false;

        if (Application.isEditor)
        {
            adsReady = rewardedVideoAlwaysReadyInSimulator;
        }

        if (Heyzap.HZIncentivizedAd.IsAvailable() == false)
        {
            Heyzap.HZIncentivizedAd.Fetch();
        }


        adsReady = adsReady || (Heyzap.HZIncentivizedAd.IsAvailable());
        print("RewardedVideoIsInitialized method check finished, adsReady = " + adsReady);
        return adsReady;
    }

    public void ShowRewardedVideoGameOver(Action<bool> success)
    {
        print("ShowRewardedVideoGameOver");

        // Any rewarded attempt clears the play count.
        PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", 0);
        // In the editor no ad is shown and the callback fires at once with the simulator flag.
        if (Application.isEditor)
        {
            if (success != null)
            {
                success(rewardedVideoAlwaysSuccessInSimulator);
            }
            return;
        }

        bool adsReady = false;

        // When an ad is shown the callback is left to the display listener; otherwise it receives
        // false at once.
        if (ShowRewardedVideoGameOverHeyzap(success))
            {
                return;
            }

        if (success != null)
        {
            success(adsReady);
        }
    }

  /// <summary>
  /// Returns true only when an ad was available and shown. The listener set here replaces the
  /// previous incentivized listener, so only the latest caller's callback receives results: a
  /// complete view passes true, a failed or incomplete one passes false, each with its own
  /// analytics event, and clicks are only logged. When no ad is available it starts a fetch and
  /// returns false without calling the callback.
  /// </summary>
  private bool ShowRewardedVideoGameOverHeyzap(Action<bool> success)
    {

       

        if (Heyzap.HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.SetDisplayListener(delegate (string adState, string adTag)
            {
                if (adState.Equals("incentivized_result_complete"))
                {
                    string kind = "Ads";
                    var data = new Dictionary<string, object>();
                    data.Add("View", "Rewarded - Complete");
                    Analytics.CustomEvent(kind, data);

                    if (success != null)
                    {
                        success(true);
                    }
                }
                if (adState.Equals("failed") || adState.Equals("incentivized_result_incomplete"))
                {
                    if (adState.Equals("failed"))
                    {
                        string kind = "Ads";
                        var data = new Dictionary<string, object>();
                        data.Add("View", "Rewarded - fail");
                        Analytics.CustomEvent(kind, data);
                    }
                    else
                    {
                        string kind = "Ads";
                        var data = new Dictionary<string, object>();
                        data.Add("View", "Rewarded - Completed");
                        Analytics.CustomEvent(kind, data);
                    }
                    if (success != null)
                    {
                        success(false);
                    }
                }
                if (adState.Equals("click"))
                {
                        string kind = "Ads";
                        var data = new Dictionary<string, object>();
                        data.Add("Click", "Rewarded");
                        Analytics.CustomEvent(kind, data);
                }
            });
            Analytics.CustomEvent("Ads presentation - Rewarded");
            Heyzap.HZIncentivizedAd.Show();
            return true;
        }
        else
        {
            Heyzap.HZIncentivizedAd.Fetch();
            return false;
        }
    }

    public void showPendingRewarded()
    {
        if (hasPendingRewardedAds == true)
        {
            // The callback clears the flag whatever the outcome.
            ShowRewardedVideoGameOverHeyzap((bool success) =>
            {
                hasPendingRewardedAds = false;
            });
        }
    }

    /// <summary>
    /// On a complete view, credits twice the round's coins to Bank, saves, and notifies OpenChest
    /// and UIManager by message; with 20 coins earned it credits 40, matching the "20x2" label set
    /// in OnGameOver. Without an available ad it only starts a fetch.
    /// </summary>
    public void ShowReward()
    {
        if (Heyzap.HZIncentivizedAd.IsAvailable())
        {
            Debug.Log("Video Reward");
            ShowRewardedVideoGameOverHeyzap((bool success) =>
            {
                Debug.Log("Video Reward - finished");
                if (!success) return;
                Bank.bank.CreditCoin(GameController.instance.CurrentCoins * 2);
                Bank.bank.SaveState();
                FindObjectOfType<OpenChest>().SendMessage("PlayParticlesBG", SendMessageOptions.DontRequireReceiver);
                FindObjectOfType<UIManager>().SendMessage("GameOverPrizeChecker", SendMessageOptions.DontRequireReceiver);
                PlayerPrefs.GetInt("numberOfPlayToShowInterstitial", 0);
                // Sent with RequireReceiver, so UIManager must define CountSlotmachine, while the
                // two messages above may go unanswered.
                FindObjectOfType<UIManager>().SendMessage("CountSlotmachine", Bank.bank.coins, SendMessageOptions.RequireReceiver);
                DisableAdButton();
            });
        }else
        {
            HZIncentivizedAd.Fetch();
        }
    }


    

    void OnDestroy()
    {
        HideBanner();
    }




    /// <summary>
    /// The button appears only when rewarded video is ready, the round earned at least 15 coins and
    /// the banked coins are below the SpinMachine's price. Example: 20 earned, 50 banked, price 100
    /// shows "20x2"; 10 earned hides the button.
    /// </summary>
    void OnGameOver()
    {
        Debug.Log("OnGameOver_AD_1");
        if (RewardedVideoIsInitialized() && GameController.instance.CurrentCoins >= 15 && Bank.bank.coins < FindObjectOfType<SpinMachine>().CurrentPrice)
        {
            Debug.Log("OnGameOver_AD");
            MultiplierText.text = GameController.instance.CurrentCoins + "x2";
            WatchADButton.SetActive(true);
        }
        else
        {
            WatchADButton.SetActive(false);
        }
    }

    private void DisableAdButton()
    {
        WatchADButton.SetActive(false);
    }

}
