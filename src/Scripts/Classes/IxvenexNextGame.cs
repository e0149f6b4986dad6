/*
 * Offers the choices after a game: back to the landing screen, replay the quiz, open the store, or
 * share. The store scene loads additively, so this scene stays loaded beneath it. All three share
 * buttons run the same ShareGeneric call with the message and title from IxvenexSettings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IxvenexNextGame : MonoBehaviour {
  
  private const string evCat = "NextGame";
  
  public UnityEngine.UI.Text txtTitle;
  public UnityEngine.UI.Button btnCancel;
  
  void Start() {
    LCAnalytics.PageViewEvent (evCat);
  }

  public void DismissMe() {
  }
  
  public void actMainMenu() {
    LCAnalytics.Event(evCat, LCAnalytics.acClick, "MainMenu");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    Landing.Show ();
  }
  
  public void actRetry() {
    LCAnalytics.Event(evCat, LCAnalytics.acClick, "Retry");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    QuizMain.Show ();
  }
  
  public void actUpgrade() {
    LCAnalytics.Event(evCat, LCAnalytics.acClick, "Upgrade");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    IxvenexStore.Show (LoadSceneMode.Additive);
  }

  public void actSendAsChallenge() {
    DismissMe ();
  }
  
  //-------------------------------------- Sharing
  
  public void shareFB() {
    ShareGeneric ();
  }
  
  public void shareTwitter() {
    ShareGeneric ();
  }
  
  public void shareInstagram() {
    ShareGeneric ();
  }
  
  public void ShareGeneric() {
    LCAnalytics.Event(evCat, LCAnalytics.acClick, "Share");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    NativeShare curShare = new NativeShare();
    // A new NativeShare is built for each tap and given the shared message and title.
    curShare.Share (IxvenexSettings.ShareMsg, IxvenexSettings.ShareTitle);
  }
}
