/*
 * Runs a countdown bar: each frame adds elapsed time until totalDuration is reached, shows the
 * remaining whole seconds and drives a radial or linear fill. At the end it clears the animator
 * flag, hides the object if hideOnDeactivate is set, and fires the registered callback once per
 * start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LCProgressBar : MonoBehaviour {
	
	public Text mainText;
	public Text subText;
	public Image loadingBar;

	public Animator cdAnimator;
	
	System.Action timeFinishedCallback;
	bool isTimeFinishedCalled;
	public float startTime;

	public enum ProgreeBarType
	{		
		CIRCLE1=1,
		RECTANGLE1=2
	}
	
	public ProgreeBarType barType=ProgreeBarType.CIRCLE1;
	public bool hideOnDeactivate=true;
	
	[SerializeField]
	float currentAmount;
	
	public float totalDuration=60f;
	
	public void TimerFinished(System.Action callback){
		timeFinishedCallback=callback;
	}
	
	void Start () {
		mainText.text="Waiting";
	}

	public void Stop()
	{
		// Because both values become zero, an active bar takes the finished branch on its next
		// Update, so a registered callback still fires; restart with the float overload, since the
		// parameterless ShowAndStart keeps the zero duration.
		currentAmount = 0;
		totalDuration = 0.0f;
		cdAnimator.SetBool ("isCDAnimating", false);
	}
	
	void Update () {
		if (currentAmount<totalDuration) {
			currentAmount+=Time.deltaTime;
			
			// Remaining time is truncated: with 60 total and 12.7 elapsed, it shows 47.
			mainText.text=(int)(totalDuration-currentAmount)+string.Empty;
			cdAnimator.SetBool("isCDAnimating", true);
		}else{
			mainText.text="0";

			if(cdAnimator != null)
				cdAnimator.SetBool("isCDAnimating", false);

			if(hideOnDeactivate){				
				this.gameObject.SetActive(false);				
			}

			// isTimeFinishedCalled limits the callback to one call until ShowAndStart resets it.
			if(timeFinishedCallback!=null && !isTimeFinishedCalled){
				isTimeFinishedCalled = true;
				timeFinishedCallback();
			}
		}

		// A totalDuration above zero avoids dividing by zero; with 15 of 60 seconds gone, CIRCLE1
		// fills 0.75 and RECTANGLE1 fills 0.25.
		if(loadingBar.isActiveAndEnabled && totalDuration > 0)
		{
			if(barType==ProgreeBarType.CIRCLE1){
				loadingBar.fillAmount= (totalDuration-currentAmount)/totalDuration;
			}else if(barType==ProgreeBarType.RECTANGLE1){
				loadingBar.fillAmount=currentAmount/totalDuration;
			}
		}
	}
	
	public void ShowAndStart(){
		currentAmount=0;
		isTimeFinishedCalled = false;
		gameObject.SetActive(true);
	}

	public void ShowAndStart(float duration){
		totalDuration = duration;
		currentAmount=0;
		isTimeFinishedCalled = false;
		gameObject.SetActive(true);
	}
	
	public void Deactivate(){
		// With the callback cleared, a bar deactivated early never reports completion, even after
		// a restart, until TimerFinished is called again.
		timeFinishedCallback=null;
		if(hideOnDeactivate){
			this.gameObject.SetActive(false);
		}
		if(cdAnimator != null)
			cdAnimator.SetBool("isCDAnimating", false);
	}
}
