/*
 * Settings scene, loaded additively over the landing screen, with one toggle: background music.
 * The setting is stored in player prefs as 1 or 0 and reads as on when never set. Toggling saves
 * the flipped value, tells the music player to re-read it and refreshes the label. Closing unloads
 * only this scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IxvenexSettings : MonoBehaviour {

  private const string evCat = "Settings";
  private const string keyGameMusic = "ixvenex.settings.music";

  public const string ShareTitle = "Quisical";
  public const string ShareMsg = "Guess the song! Play Quisical, the music quiz, with me.";

  public UnityEngine.UI.Text txtMusic;

  public static bool shouldPlayGameMusic {
    get {
      // The default of 1 means a fresh install plays music.
      return PlayerPrefs.GetInt (keyGameMusic, 1) == 1;
    }
  }

  public static void Show(Landing sender) {
    LCAnalytics.Event (evCat, "Show");
    SceneManager.LoadScene ("IxvenexSettings", LoadSceneMode.Additive);
  }

  void Start() {
    LCAnalytics.PageViewEvent (evCat);
    updateView ();
  }

  public void actMusic() {
    bool playMusic = !shouldPlayGameMusic;
    LCAnalytics.Event (evCat, LCAnalytics.acClick, playMusic ? "Music On" : "Music Off");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    PlayerPrefs.SetInt (keyGameMusic, playMusic ? 1 : 0);
    PlayerPrefs.Save ();
    PhGameMusic.AudioPrefsUpdated ();
    updateView ();
  }

  public void actClose() {
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Close");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    // Unloading by name removes only this additive scene, so the screen that opened it stays
    // loaded.
    SceneManager.UnloadSceneAsync ("IxvenexSettings");
  }

  void updateView() {
    txtMusic.text = shouldPlayGameMusic ? "Music: On" : "Music: Off";
  }
}
