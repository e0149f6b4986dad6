/*
 * Resurrect offer panel that shows the owned potion count every frame while it is visible. Its
 * resurrect, exit and store buttons log events, and the first two steer the main game by setting
 * its next screen state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResurrectPanel : MonoBehaviour
{
    public Button resBtn;

    public Text ownedText;
    public Text cost;


    private string evName = "QuizMain";
    private string evCat = "ResurrectPanel";

    private bool isActive = true;

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            ownedText.text = IxvenexData.totalPotions().ToString();
        }
    }

    public void Show()
    {
        LCAnalytics.Event(evName, evCat, "Show");
        UpdateInteractions(true);
    }

    public void actResurrect()
    {
        // At least the current cost is enough, e.g. 3 owned against a cost of 3 succeeds. This
        // only requests the resurrect state and does not change the potion count here.
        if (IxvenexData.totalPotions() >= QuizMain.nextResurrectCost)
        {
            LCAnalytics.Event(evName, evCat, "Success");
            PhAudioEffects.Play(PhAudioEffects.EffectID.RESURRECT_1);
            UpdateInteractions(false);
            QuizMain.nextState = QuizMain.ScreenState.RESURRECT_BEGIN;
        }
        else
        {
            LCAnalytics.Event(evName, evCat, "Unavailable");
            PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
            AlertToast.Show(this, "Buy more potions\nfrom store for\nnext game", transform, AlertToast.Position.Top);
        }


    }

    public void actStore()
    {
        LCAnalytics.Event(evName, evCat, "Store");
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);
        IxvenexStore.Show(LoadSceneMode.Additive, 3);
    }

    public void actExit()
    {
        LCAnalytics.Event(evName, evCat, "Exit");
        PhAudioEffects.Play(PhAudioEffects.EffectID.BTN_1);

        UpdateInteractions(false);

        QuizMain.nextState = QuizMain.ScreenState.GAME_OVER;
    }

    /// <summary>
    /// Hides the whole panel and its button together, and stops the per-frame count update while
    /// inactive.
    /// </summary>
    public void UpdateInteractions(bool active)
    {
        gameObject.SetActive(active);
        resBtn.gameObject.SetActive(active);
        isActive = active;
    }
}
