/*
 * Shows a pause overlay by cloning the quiz's pause prefab under the quiz; resuming clears the
 * quiz's pause flag, resumes its audio and destroys the overlay.
 */
using UnityEngine;

public class IxvenexPause : MonoBehaviour {

  private const string evCat = "Pause";

  public static void Show(QuizMain sender) {
    LCAnalytics.Event (evCat, "Show");
    Instantiate (sender.pausePrefab, sender.transform);
  }

  public void actResume() {
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Resume");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    QuizMain.isPauseScreenVisible = false;
    QuizMain.ResumeAudio ();
    Destroy (gameObject);
  }
}
