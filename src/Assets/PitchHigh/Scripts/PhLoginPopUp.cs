/*
 * Shows a login pop-up scene on top of the current one when LCFirebase has no signed-in user id,
 * and closes it after a Facebook login attempt or a skip. AskLoginIfNeeded loads the scene
 * additively. Both button actions log a click, play the button sound and end in DismissMe, which
 * unloads the scene by the same name it was loaded with.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PhLoginPopUp : MonoBehaviour
{
    private const string evCat = "LoginPopUp";
    private const string sceneName = "PhLoginPopUp";

    public static void AskLoginIfNeeded(Landing sender)
    {
        if (string.IsNullOrEmpty(LCFirebase.AuthUserID()))
        {
            LCAnalytics.Event(evCat, "Show");
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
        else
        {
            LCAnalytics.Event(evCat, "Already Logged In");
        }
    }

    public void actFacebookLogin()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Facebook");
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        // The callback checks FB.IsLoggedIn rather than the result, and dismisses on success and
        // failure alike.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, (ILoginResult result) =>
        {
            if (FB.IsLoggedIn)
            {
                LCAnalytics.Event(evCat, "Facebook", "Logged In");
                // Made here on the main thread: the sign-in continuation asks it for the devices' data
                LCFireDBRest db = LCFireDBRest.LCFDBRInstance;
                LCFirebase.AuthLogin();
            }
            else
            {
                LCAnalytics.Event(evCat, "Facebook", "Failed");
            }
            DismissMe();
        });
    }

    public void actSkip()
    {
        LCAnalytics.Event(evCat, LCAnalytics.acClick, "Skip");
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        DismissMe();
    }

    private void DismissMe()
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }
}
