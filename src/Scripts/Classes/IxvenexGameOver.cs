/*
 * Builds the end-of-game summary: one 'Level n' header per cached question set, each followed by a
 * cell for every question the player answered. Start also shows the coins earned in that game and
 * a toast when the game stopped early because of an error. The Next button reveals the next-game
 * panel and destroys this summary object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IxvenexGameOver : MonoBehaviour {
  
  private const string evCat = "GameOver";

  public RectTransform scrollContent;
  public UnityEngine.UI.Text earnedCoins;
  public GameObject songDetailCellPrefab, milestoneHeaderPrefab;
  public IxvenexNextGame nextGame;

  private MonoBehaviour sender;
  
  void Start() {
    LCAnalytics.PageViewEvent (evCat);
    loadCells ();
    if (QuizMain.gameOverDueToError) {
      AlertToast.Show (this, "Game ended earlier\ndue to internet or server unavailability", transform,
        AlertToast.Position.Bottom);
    }
    earnedCoins.text = QuizMain.curGameCoinsEarned.ToString ();
  }
  
  void loadCells() {
    int level_idx = 1;
    // Levels are numbered from 1 in the order of QnsModel.cachedData.
    foreach (QnsModel.Root questions in QnsModel.cachedData) {
      GameObject newItem = Instantiate(milestoneHeaderPrefab);
      MilestoneHeader view = newItem.GetComponent<MilestoneHeader>();
      view.title.text = "Level " + level_idx;
      newItem.transform.SetParent(this.scrollContent.transform, false);
      foreach(QnsModel.Branch qnrow in questions.questions) {
        // Only questions with selectedOption of 0 or more get a cell; the rest are left out under
        // their level header.
        if (qnrow.selectedOption >= 0) {
          GameObject newItem2 = Instantiate(songDetailCellPrefab);
          SongDetailCell view2 = newItem2.GetComponent<SongDetailCell>();
          view2.LoadQnObj(qnrow);
          newItem2.transform.SetParent(this.scrollContent.transform, false);
        }
      }
      level_idx++;
    }
  }

  public void actNext() {
    LCAnalytics.Event (evCat, LCAnalytics.acClick, "Next");
    PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
    nextGame.gameObject.SetActive (true);
    DismissMe ();
  }

  public static void Show() {
    LCAnalytics.Event (evCat, "Show");
    // The category string doubles as the scene name, so the scene must be named to match.
    SceneManager.LoadScene (evCat);
  }

  // Dismiss view finally
  public void DismissMe() {
    this.sender = null;
    Destroy (gameObject);
  }
}
