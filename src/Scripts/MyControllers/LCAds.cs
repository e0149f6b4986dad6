/*
 * Shows a rewarded video through Unity Ads in a coroutine run on the caller. It first starts the
 * SDK when needed and waits for the placement to be ready. A view that finishes grants two
 * potions, records the ad date and sends UnityAdCompleted to the caller's game object, and each
 * outcome is logged under the same zone parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public static class LCAds {

    private const string eventCategory = "Ads";
    private const string eventAction = "UnityAd";
    private const string adZoneName = "rewardedVideo";

    public static void ShowUnityRewardedAd(MonoBehaviour sender) {
        sender.StartCoroutine(ShowRewardedAd(sender));
    }

    static IEnumerator ShowRewardedAd(MonoBehaviour sender) {
        Dictionary<string, object> logParams = new Dictionary<string, object>();
        logParams.Add("zoneID", adZoneName);
        LCAnalytics.Event(eventCategory, eventAction, "Show", logParams);

        if (!Advertisement.isSupported) {
            LCAnalytics.Event(eventCategory, eventAction, "Unsupported", logParams);
            yield break;
        }
        if (!Advertisement.isInitialized) {
            string gameID = (Application.platform == RuntimePlatform.IPhonePlayer) ? "UNITY_ADS_IOS_GAME_ID" : "UNITY_ADS_ANDROID_GAME_ID";
            Advertisement.Initialize(gameID);
        }

        float waitTime = 0.0f;
        // Polls every half second; waitTime reaches 15.5 after 31 waits, so the ad is given up
        // after about 15.5 s if it is not ready.
        while (!(Advertisement.isInitialized && Advertisement.IsReady(adZoneName))) {
            if (waitTime > 15.0f) {
                LCAnalytics.Event(eventCategory, eventAction, "TimeOut", logParams);
                yield break;
            }
            waitTime += 0.5f;
            yield return new WaitForSeconds(0.5f);
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = (result) => {
            LCAnalytics.Event(eventCategory, eventAction, result.ToString(), logParams);
            if (result == ShowResult.Finished) {
                LCAnalytics.Event(eventCategory, eventAction, "Rewarded", logParams);
                // Only Finished pays; skipped or failed views are just logged.
                IxvenexData.rewardPotions(2);
                LCAdsPreferences.UpdateLastAdDateToCurrent();
                // The caller may have been destroyed while the ad played.
                if (sender != null) {
                    sender.gameObject.SendMessage("UnityAdCompleted");
                }
            }
        };
        Advertisement.Show(adZoneName, options);
    }
}
