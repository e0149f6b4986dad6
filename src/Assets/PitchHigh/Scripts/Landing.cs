/*
 * Runs the landing screen. On start it sets up the analytics and backend SDKs, logs a page view,
 * prompts for login once per app run, preloads a rewarded video ad and pre-caches languages. Coin
 * and potion counters are rewritten from saved data every frame, so rewards or purchases made
 * elsewhere show up without a separate refresh. Buttons log a click, and some also play a sound
 * and open another scene or overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Landing : MonoBehaviour
{
    private const string evCat = "Landing";

    public Text coinsText;
    public Text potionsText;
    public Text getPotionsText;

    // Use this for initialization
    void Start()
    {
        LCFirebase.initSetup();
        LCAnalytics.initSDKs();

        LCAnalytics.Event(LCAnalytics.catPageView, evCat, "Start");

        UpdateCoinsAndPotionsDisplay();

        // The flag is static, so it survives scene reloads. Coming back to this scene through
        // Show() skips the prompt for the rest of the app run.
        if (!loginPromptedOnce)
        {
            LCAnalytics.Event(evCat, "Login Prompt Start");
            loginPromptedOnce = true;
            PhLoginPopUp.AskLoginIfNeeded(this);
        }
        else
        {
            LCAnalytics.Event(evCat, "Login Prompt Skip");
        }

        // Passing false only initialises the SDK and waits for the ad; nothing is shown here.
        StartCoroutine(LoadUnityAd(false));

        LanguageModel.PreCacheLangs(this);
    }
    // Update is called once per frame
    void Update()
    {
        UpdateCoinsAndPotionsDisplay();
    }

    public void UpdateCoinsAndPotionsDisplay()
    {
        coinsText.text = IxvenexData.totalCoins().ToString();
        potionsText.text = IxvenexData.totalPotions().ToString();
    }

    /// <summary>
    /// Shared by every Landing instance and across scene loads; it is set as soon as the login
    /// prompt has been started.
    /// </summary>
    static bool loginPromptedOnce = false;

    public static void Show()
    {
        SceneManager.LoadScene("PhLanding");
        LCAnalytics.Event(evCat, "Show");
    }

    public void actStart(Transform sender)
    {
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Start");
        GameBuilder.Show();
    }

    public void actInvite()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Invite");
    }

    public void actChallenge()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Challenge");
    }

    public void actStore()
    {
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Store");
        UpdateCoinsAndPotionsDisplay();
        IxvenexStore.Show(LoadSceneMode.Additive);
    }


    public void actSettings()
    {
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Settings");
        UpdateCoinsAndPotionsDisplay();
        IxvenexSettings.Show(this);
    }

    public void actPointsTest()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Point Test");
        CoinsTest.Show();
    }

    public void actFreePotions()
    {
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        UpdateCoinsAndPotionsDisplay();
        LCAds.ShowUnityRewardedAd(this);
    }

    public void actLeaderboard()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Leaderboard");
    }

    public void actAchievements()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Achievement");
    }

    public void actRateUs()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "RateUs");
    }

    public void actContactUs()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "ContactUs");
    }

    /**
	 * Unity Video Ad: Rewarded
	 */
    public void UnityAdCompleted()
    {
        // Only refreshes the displayed counters after a rewarded ad; it grants nothing itself.
        Debug.Log("UnityAdCompleted: Landing");
        UpdateCoinsAndPotionsDisplay();
    }

    /// <summary>
    /// Coroutine that logs the request, picks a platform game ID, then polls every 0.5 s. Example:
    /// waitTime goes 0, 0.5, … 15.0, giving 31 checks. If the zone is still not ready, waitTime
    /// reaches 15.5, the loop ends and TimeOut is logged. When the zone is ready, the loop breaks
    /// early with waitTime at most 15, so no timeout is logged.
    /// </summary>
    private IEnumerator LoadUnityAd(bool shouldShowToo)
    {
        var eventCategory = "Ads";
        var eventAction = "UnityAd";
        var adZoneName = "rewardedVideo";
        var logParams = new Dictionary<string, object>();
        logParams.Add("zoneID", adZoneName);
        if (shouldShowToo)
        {
            LCAnalytics.Event(eventCategory, eventAction, "Show", logParams);
        }
        else
        {
            LCAnalytics.Event(eventCategory, eventAction, "Preload", logParams);
        }

        float waitTime = 0.0f;
        string gameID = null;
        if (Application.platform == RuntimePlatform.Android)
        {
            gameID = "UNITY_ADS_ANDROID_GAME_ID";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameID = "UNITY_ADS_IOS_GAME_ID";
        }

        // Any platform other than Android or iOS gets no ID, so the coroutine logs No GameID and
        // ends.
        if (gameID == null)
        {
            LCAnalytics.Event(eventCategory, eventAction, "No GameID", logParams);
            yield break;
        }

        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(gameID);

            while (waitTime <= 15.0f)
            {
                if (Advertisement.isInitialized)
                {
                    if (Advertisement.IsReady(adZoneName))
                    {
                        if (shouldShowToo)
                        {
                            LCAnalytics.Event(eventCategory, eventAction, "Show", logParams);
                            var options = new ShowOptions();
                            // Runs when the ad closes. Only a Finished result grants 2 potions and
                            // refreshes the counters; other results are just logged.
                            options.resultCallback = (result) =>
                            {
                                LCAnalytics.Event(eventCategory, eventAction, result.ToString(), logParams);
                                if (result == ShowResult.Finished)
                                {
                                    LCAnalytics.Event(eventCategory, eventAction, "Rewarded", logParams);
                                    IxvenexData.rewardPotions(2);
                                    this.UpdateCoinsAndPotionsDisplay();
                                }
                            };

                            Advertisement.Show(adZoneName, options);
                            // Records the ad time right after Show is requested, whatever the
                            // later result.
                            LCAdsPreferences.UpdateLastAdDateToCurrent();
                        }

                        // Leaves the poll as soon as the zone is ready, whether or not the ad was
                        // shown.
                        break;
                    }
                }

                waitTime += 0.5f;
                yield return new WaitForSeconds(0.5f);
            }

            if (waitTime > 15.0f)
            {
                LCAnalytics.Event(eventCategory, eventAction, "TimeOut", logParams);
            }
        }
        else
        {
            LCAnalytics.Event(eventCategory, eventAction, "Unsupported", logParams);
        }
    }
}
