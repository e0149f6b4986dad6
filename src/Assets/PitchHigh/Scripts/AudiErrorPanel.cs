/*
 * Error-pause panel buttons: both log a click and lift the game's error pause. Exit also queues
 * the EXIT screen state for the main game.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudiErrorPanel : MonoBehaviour
{
    public Text msgTitle;
    public Text msgDesc;

    static string evName = "AudiErrorPanel";

    /**
     * clk handlers forwards to game main
     * */
    public void TryToResume()
    {
        LCAnalytics.Event(evName, LCAnalytics.acClick, "Resume");
        QuizMain.UnPauseFromError();
    }

    public void GoForExit()
    {
        LCAnalytics.Event(evName, LCAnalytics.acClick, "Exit");
        QuizMain.UnPauseFromError();
        QuizMain.nextState = QuizMain.ScreenState.EXIT;
    }
}
