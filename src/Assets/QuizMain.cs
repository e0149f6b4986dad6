/*
 * Runs one music quiz session as a frame-driven state machine. Each Update reads the static
 * nextState, copies it into curState when it differs, and runs that state's step, with
 * onEnterState true only on the first frame. A session fetches a level of questions over HTTP,
 * then for each question plays its song through the native bridge on iOS and Android or an
 * AudioSource in the editor, and shows options while the song plays. The remaining time sets the
 * coins on offer. Answers, time-outs, hearts, wands and mirrors feed back into the loop, and
 * failures lead to resurrection or game over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuizMain : MonoBehaviour {

	public enum ScreenState {
		NONE,
		IDLE,
		SPLASH,
		START,
		FETCH_LEVEL,
		FETCH_LEVEL_INPROG,
		FETCH_LEVEL_FAILED,
		FETCH_LEVEL_SUCCESS,
		ANSWER_SELECTED_ANIMATION,
		ANSWER_STATUS_ANIMATION,
		ANSWER_STATUS_WAIT,
		MOVE_TO_NEXT_QUESTION,
		MOVE_TO_NEXT_QN_AUDIO,
		AUDIO_LOAD_PLAYER_STREAM,
		AUDIO_LOAD_MANAGEMENT,
		AUDIO_PLAYING,
		AUDIO_FINISHED,
		AUDIO_ERROR,
		NEXT_QUESTION_LOAD,
		NEXT_QUESTION_LOADING,
		RESURRECT,
		RESURRECT_BEGIN,
		GAME_OVER,
		NEXT_GAME,
		EXIT,
	}

	/// <summary>
	/// Category name passed to the analytics calls made from this screen.
	/// </summary>
	public static string evName = "QuizMain";

	public GameObject progressFilterContainer;
	public GameObject prefabProgresFillerBlue;
	public GameObject prefabProgresFillerRed;
    public Text coinsTxt;
	public Text pointsTxt;
	public Text coinsPossText;

	/// <summary>
	/// Coins on offer for an answer given at the very start of a song; grows by 2 with each level
	/// stored in QnsModel.cachedData, so one level gives 11 and three levels give 15.
	/// </summary>
	int maxCoinsCurLevel {
		get {
			return 9 + 2*QnsModel.cachedData.Count;
		}
	}
	//PowerDrop

	public int mirrorLeft;
	/// <summary>
	/// Power-up counts for this session: seeded in the START state from upgrade levels, raised by
	/// power drops and lowered when each power is used.
	/// </summary>
	public int heartLeft;
	public int wandLeft;

	public Text mirrorCount;
	public Text heartCount;
	public Text wandCount;

	public Text timeLeft;

	//Tools
	public Image imgHeart;
	public Image imgWand;
	public Image imgMirror;

	public bl_LoadingEffect effectHeart;
	public bl_LoadingEffect effectWand;
	public bl_LoadingEffect effectMirror;

	/// <summary>
	/// Seconds left before the three power icons are shown again after a power is used; counted
	/// down in Update.
	/// </summary>
	float effectDuration;

	/// <summary>
	/// Shared across the class so that static helpers and other screens can move the machine;
	/// Update applies nextState at the start of the next frame it runs.
	/// </summary>
	public static ScreenState curState;
	public static ScreenState nextState;

	public GameObject panelSplash;

	public GameObject pausePrefab;

	//Question panel
	public Transform btn1;
	public Transform btn2;
	public Transform btn3;
	public Transform btn4;
	public AudioSource audioPlayer;
	public Text curGameText;
	public Text qnTitle;
	public Text qnText;
	public Text qn1;
	public Text qn2;
	public Text qn3;
	public Text qn4;

	//Default
	public TextAsset qnsSampleData;

	int qnCount = 4;
	/// <summary>
	/// Index of the question on screen within myListData; -1 means no question of the current level
	/// has been shown yet.
	/// </summary>
	int qnIndex = -1;
	/// <summary>
	/// Number of answers resolved this session across all levels; compared with the drop fields to
	/// award powers.
	/// </summary>
	int finQnsCount;
	/// <summary>
	/// One progress unit per question of the current level, filled in reverse: with 4 questions,
	/// question 0 uses unit 3 and question 3 uses unit 0.
	/// </summary>
	List<GameObject> progressFillerUnits = new List<GameObject>();
	/// <summary>
	/// Set in Start so the static pause, resume and error helpers can reach the live screen.
	/// </summary>
	static QuizMain _curInstance;

	int curQuestionPossCoins;
	public static int curGameCoinsEarned;

	/// <summary>
	/// Any of these three flags being true makes Update return at once, freezing every state, timer
	/// and countdown.
	/// </summary>
	bool isAppPaused;
	bool isErrorPauseScreenVisible;
	public static bool isPauseScreenVisible;
	public AudiErrorPanel audioErrorPanel;

	/// <summary>
	/// Set when level fetching gives up after retries, so game over came from an error and not from
	/// play.
	/// </summary>
	public static bool gameOverDueToError;

    /// <summary>
    /// Destroys an active existing screen before reloading the scene, so only one instance drives
    /// the static state.
    /// </summary>
    public static void Show() {
		LCAnalytics.Event(LCAnalytics.catPageView, "Show");
		if (_curInstance != null && _curInstance.gameObject.activeSelf) {
			GameObject.Destroy (_curInstance.gameObject);
			_curInstance = null;
		}

        SceneManager.LoadScene("QuizMain");
    }

	float waitAnswerStatus = 0f;
	/// <summary>
	/// Doubles as the flash flag: FlashButton keeps flashing while this is above zero, so setting
	/// it to -1 stops every flash.
	/// </summary>
	double answerSelAnimDur = 0f;
	string defAudioUrl = "https://media.example/tune/default-tune.mp3";

	void Start () {
		LCAnalytics.PageViewEvent (LCAnalytics.catPageView);
		PhGameMusic.Cleanup ();
		LCFirebase.initSetup ();

		ChangeOptionsVisibility (false);
		// Starting from NONE with nextState START makes the first Update enter START, which resets
		// the session.
		curState = ScreenState.NONE;
		nextState = ScreenState.START;

		// Keeps the resurrect panel non-interactive until a resurrection is offered.
		resPanel.UpdateInteractions (false);

        _curInstance = this;
    }

	/// <summary>
	/// Unity calls this when the app goes to the background or returns; returning only clears
	/// isAppPaused, and the pause screen opened here stays until closed.
	/// </summary>
	void OnApplicationPause(bool paused) {
		LCAnalytics.Event (LCAnalytics.catPageView, "AppPause");
		isAppPaused = paused;
		if (paused) {
			PauseApp ();
		}
	}

	public void actPause() {
		LCAnalytics.Event (evName, LCAnalytics.acClick, "Pause");
		PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);
		PauseApp();
	}

	/// <summary>
	/// The pause screen opens only when neither it nor the error panel nor the resurrect panel is
	/// already up, so these screens never stack.
	/// </summary>
	void PauseApp() {
		if (!isPauseScreenVisible && !isErrorPauseScreenVisible && !resPanel.gameObject.activeSelf) {
			isPauseScreenVisible = true;
			PauseAudio ();
			IxvenexPause.Show (this);
		}
	}

	/// <summary>
	/// Shows the audio error panel once and stops playback; Update halts while
	/// isErrorPauseScreenVisible is true.
	/// </summary>
	void PauseDueToError() {
		UnityEngine.Debug.Log ("PauseDueToError()");
		if (!isErrorPauseScreenVisible) {
			isErrorPauseScreenVisible = true;
			audioErrorPanel.gameObject.SetActive (true);
			PauseAudio ();
		}
	}

	/// <summary>
	/// Closing the error panel retries the current question's audio by sending the machine back to
	/// AUDIO_LOAD_PLAYER_STREAM.
	/// </summary>
	public static void UnPauseFromError() {
		if (_curInstance != null) {
			nextState = QuizMain.ScreenState.AUDIO_LOAD_PLAYER_STREAM;
			_curInstance.audioErrorPanel.gameObject.SetActive (false);
			_curInstance.isErrorPauseScreenVisible = false;
		}
	}

	/// <summary>
	/// A negative value clears both the offer and its label; zero or more is shown as "+ n" and
	/// kept for the answer award.
	/// </summary>
	void UpdateCoinsPoss (int possCoins) {
		if (possCoins < 0) {
			curQuestionPossCoins = 0;
			this.coinsPossText.text = string.Empty;
		} else {
			curQuestionPossCoins = possCoins;
			this.coinsPossText.text = "+ " + possCoins;
		}
	}
	/// <summary>
	/// Banks the coins on offer into the session total; called only for a correct answer.
	/// </summary>
	void AddCoinsEarnedInCurQuestion() {
		curGameCoinsEarned += curQuestionPossCoins;
		this.coinsTxt.text = curGameCoinsEarned.ToString ();
	}

	/// <summary>
	/// Seconds spent waiting on the current level request; after 25 the request is dropped.
	/// </summary>
	float apiResponseWaiting;
	int failRetries;
	/// <summary>
	/// Potion cost of the next resurrection; reset to 1 each session and doubled after each use.
	/// </summary>
	public static int nextResurrectCost;
    public ResurrectPanel resPanel;
    public bl_LoadingEffect apiLoader;
	public bl_LoadingEffect musicLoader;
	/// <summary>
	/// Smallest remaining song time seen during this question; a large upward jump from it is taken
	/// as the song having ended and restarted.
	/// </summary>
	double audioPendingHackTrack = 0;

	float flashSpeed = 0.1f;
	float maxEffectDur = 1f;

    public GameObject GenerateTextEffectPoint; //The target ui object the text effect is going to be generated on
    public GameObject GameStartTextEffectPrefab; //Text effect prefab 1
    public GameObject LevelUpTextEffectPrefab; //Text effect prefab 2

    QnsModel.Root myListData;

	/// <summary>
	/// Runs one step of the current state per frame. States that set nextState are left on the next
	/// frame, not at once.
	/// </summary>
	void Update () {
		if (isAppPaused || isPauseScreenVisible || isErrorPauseScreenVisible) {
			return;
		}

		ScreenState tmpState = nextState;
		bool onEnterState = false;
		if (tmpState != curState) {
			UnityEngine.Debug.Log ("State Change: " + curState + " -> " + nextState);
			curState = nextState;
			onEnterState = true;
		}
		// Restores the power icons and stops their loading effects once the one-second effect time
		// has run out.
		if (effectDuration > 0) {
			effectDuration -= Time.deltaTime;
			if (effectDuration <= 0) {
				effectHeart.isLoading = false;
				effectWand.isLoading = false;
				effectMirror.isLoading = false;
				imgHeart.gameObject.SetActive (true);
				imgWand.gameObject.SetActive (true);
				imgMirror.gameObject.SetActive (true);
			}
		}
		switch (tmpState) {
		case ScreenState.NONE:
			break;
		case ScreenState.START:
			isPauseScreenVisible = false;
			isErrorPauseScreenVisible = false;
            ShowTextEffectGameStart();
            // Any exception while building the language, era and topic caption falls back to a
            // fixed title.
            try {
				this.curGameText.text = LanguageModel.selData.value + " | " + EraModel.selErasText () + " | " + TopicModel.selData.title;
			} catch {
				this.curGameText.text = "Quisical";
			}

			nextResurrectCost = 1;
			UpdateCoinsPoss (-1);
			curGameCoinsEarned = 0;
			this.coinsTxt.text = "0";

			this.finQnsCount = 0;
			UpdateDropCache ();

			gameOverDueToError = false;
			// Each power count comes from the player's purchased upgrade level for it, mapped by
			// InAppCons.
			heartLeft = InAppCons.SpecialUpgradeRewardCount (IxvenexData.curLevel (InAppCons.PID_HEART));
			heartCount.text = heartLeft.ToString();
			mirrorLeft = InAppCons.SpecialUpgradeRewardCount (IxvenexData.curLevel (InAppCons.PID_MIRROR));
			mirrorCount.text = mirrorLeft.ToString();
			wandLeft = InAppCons.SpecialUpgradeRewardCount (IxvenexData.curLevel (InAppCons.PID_WAND));
			wandCount.text = wandLeft.ToString();

			failRetries = 0;
			// Clearing the level cache restarts level numbering and the coin scale at the first
			// level.
			QnsModel.cachedData = new List<QnsModel.Root> ();
			nextState = ScreenState.FETCH_LEVEL;
			qnIndex = -1;
			break;
		case ScreenState.FETCH_LEVEL:
			ChangeOptionsVisibility (false);
			qnIndex = -1;

			// The first level is 1; later levels use nextLevelId from the last stored level, and
			// -1 there means no level follows, which sends the player to the resurrect offer.
			int nextLevel = 1;
			if (QnsModel.cachedData.Count > 0) {
				QnsModel.Root rt = QnsModel.cachedData[QnsModel.cachedData.Count - 1];
				nextLevel = rt.nextLevelId;
			}
			if (nextLevel != -1) {
                // Level number shown is one more than the levels already stored, so the first
                // fetch shows Level 1.
                qnTitle.text = "Level " + (QnsModel.cachedData.Count + 1);
				base.StartCoroutine (DownloadSongsForCurrentLevel (nextLevel));
				nextState = ScreenState.FETCH_LEVEL_INPROG;

                if (nextLevel > 1)
                {
                    PhAudioEffects.Play(PhAudioEffects.EffectID.LEVEL_UP);
                    ShowTextEffectLevelUp();
                }
            } else {
				nextState = ScreenState.RESURRECT;
			}
			break;
		case ScreenState.FETCH_LEVEL_INPROG:
			if (onEnterState) {
				apiResponseWaiting = 0f;
			} else {
				apiResponseWaiting += Time.deltaTime;
			}
			// After more than 25 seconds the download coroutine is stopped and the fetch counts as
			// a failure.
			if (apiResponseWaiting > 25f) {
				base.StopAllCoroutines();
				apiResponseWaiting = 0f;
				nextState = ScreenState.FETCH_LEVEL_FAILED;
			}
			break;
		case ScreenState.FETCH_LEVEL_FAILED:
			// Acting only on entry counts each failure once; the third failure in a row ends the
			// game, earlier ones retry the fetch.
			if (onEnterState) {
				failRetries++;
				UnityEngine.Debug.Log ("Failed to load songs: " + failRetries);
				if (failRetries >= 3) {
					gameOverDueToError = true;
					nextState = ScreenState.GAME_OVER;
				} else {
					nextState = ScreenState.FETCH_LEVEL;
				}
			}
            break;
		case ScreenState.FETCH_LEVEL_SUCCESS:
			failRetries = 0;
            nextState = ScreenState.MOVE_TO_NEXT_QUESTION;
			break;
		case ScreenState.ANSWER_SELECTED_ANIMATION:
			// On entry this sets the flash flag above zero, counts the answer, and starts the
			// flashes: the right button only on a time-out, green on a correct pick, or green on
			// the right button and red on the picked one.
			if (onEnterState) {
				answerSelAnimDur = 0.1;
				finQnsCount++;
				Color wrongAnsCol = new Color (1f, 0.7f, 0.5f, 0.7f);
				Color wrongCol = new Color (0.82f, 0.3f, 0.3f, 0.7f);
				Color correctCol = new Color (0.44f, 0.82f, 0.44f, 0.7f);

                QnsModel.Branch qnBranch = myListData.questions[qnIndex];
                // 10 is the time-out marker passed to actAnswerSelected; it maps to no button, so
                // only the correct button flashes.
                if (qnBranch.selectedOption == 10) {
                    Transform tBtn = getButtonAt(qnBranch.correctOptionId);
					if (tBtn != null) {
						base.StartCoroutine (FlashButton (tBtn, wrongAnsCol));
					}
				} else if (qnBranch.correctOptionId == qnBranch.selectedOption) {
                    Transform tBtn = getButtonAt (qnBranch.selectedOption);
					if (tBtn != null) {
						// Coins are only awarded when the picked index maps to one of the four
						// buttons.
						AddCoinsEarnedInCurQuestion();
						base.StartCoroutine (FlashButton (tBtn, correctCol));
					}
				} else {
                    Transform tBtnC = getButtonAt(qnBranch.correctOptionId);
					if (tBtnC != null) {
						base.StartCoroutine (FlashButton (tBtnC, correctCol));
					}
                    Transform tBt = getButtonAt(qnBranch.selectedOption);
					if (tBt != null) {
						base.StartCoroutine (FlashButton (tBt, wrongCol));
					}
				}
			}
			// Starting at 0.1 and ending above 2, the feedback lasts about 1.9 seconds before -1
			// stops the flashes.
			answerSelAnimDur += Time.deltaTime;
			if (answerSelAnimDur > 2) {
				answerSelAnimDur = -1;
			 	QnsModel.Branch tq = myListData.questions [qnIndex];
                // A wrong answer or time-out spends a heart to carry on; with no hearts left the
                // resurrect panel is offered.
                if (tq.correctOptionId == tq.selectedOption) {
					nextState = ScreenState.MOVE_TO_NEXT_QUESTION;
				} else {
					if (useHeart ()) {
						nextState = ScreenState.MOVE_TO_NEXT_QUESTION;
					} else {
						//Offer Resurrect
						nextState = ScreenState.RESURRECT;
					}
				}
			}
			break;
		case ScreenState.ANSWER_STATUS_ANIMATION:
            nextState = ScreenState.ANSWER_STATUS_WAIT;
			break;
		case ScreenState.ANSWER_STATUS_WAIT:
			if (onEnterState) {
                waitAnswerStatus = 0f;
			} else {
				waitAnswerStatus += Time.deltaTime;
			}
			// Holds the answer status for three seconds, counted from entry, before moving on.
			if (waitAnswerStatus > 3f) {
				nextState = ScreenState.MOVE_TO_NEXT_QUESTION;
			}
            break;
		case ScreenState.MOVE_TO_NEXT_QUESTION:
			ChangeOptionsVisibility(false);
			UpdateAMusicLoadingIndicator (true);
			// Options stay hidden and the music loader spins until the next song actually starts.
			nextState = ScreenState.MOVE_TO_NEXT_QN_AUDIO;
			break;
		case ScreenState.MOVE_TO_NEXT_QN_AUDIO:
            // nextState is set before ShowNextQuestion because that method overrides it with
            // FETCH_LEVEL after the last question of a level.
            nextState = ScreenState.AUDIO_LOAD_PLAYER_STREAM;
            ShowNextQuestion();
			break;
		case ScreenState.AUDIO_LOAD_PLAYER_STREAM:
            // Set before PlayQuizMusic because an invalid song URL makes it answer at once, which
            // replaces nextState with ANSWER_SELECTED_ANIMATION.
            nextState = ScreenState.AUDIO_LOAD_MANAGEMENT;
			PlayQuizMusic (qnIndex);
			break;
		case ScreenState.AUDIO_LOAD_MANAGEMENT:
			UpdateAudioStarting ();
			break;
		case ScreenState.AUDIO_ERROR:
			// Stopping audio and showing the error panel happen once; the panel's retry leaves
			// this state.
			if (onEnterState) {
				UnityEngine.Debug.Log ("Audio Error: Show error screen");
				PauseAudio ();
				PauseDueToError ();
			}
			break;
		case ScreenState.AUDIO_PLAYING:
			if (onEnterState) {
				// 1000 seconds exceeds any real remaining time, so the first reading always
				// becomes the tracked minimum.
				audioPendingHackTrack = 1000f;
				ChangeOptionsVisibility (true);
			}
			bool isTimedOut = false;
			string timeOutMsg = "\n-- Time Out !! --\n";
			// On devices the song has timed out when less than 0.2 s remains or when the remaining
			// time rises more than 2 s above the lowest seen. For example, with a lowest of 3.0, a
			// reading of 5.5 gives 3.5 > 3.0 and counts as a restart.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				string pErrMsg = PhNativeAudioBridge.PlayerErrorMsgIfAny ();
				if (pErrMsg != null) {
					UnityEngine.Debug.Log ("Audio Error: " + pErrMsg);
					LCAnalytics.Event (evName, "AudioPlay Error");
					nextState = ScreenState.AUDIO_ERROR;
					audioErrorPanel.msgDesc.text = pErrMsg;
					return;
				} else {
					double curPendingDur = PhNativeAudioBridge.PendingDuration();
					if (curPendingDur < 0.2) {
						isTimedOut = true;
					} else if (curPendingDur <= audioPendingHackTrack){
						audioPendingHackTrack = curPendingDur;
					} else if (curPendingDur - 2 > audioPendingHackTrack) {
						isTimedOut = true;
					}
					if (isTimedOut) {
						timeLeft.text = "Time Out";
						UpdateCoinsPoss (0);
						// A time-out clears the coin offer and submits 10, which matches no option
						// and is scored as wrong.
						actAnswerSelected (10);
						AlertToast.Show (this, timeOutMsg, base.transform, AlertToast.Position.Middle);
					} else {
						if (PhNativeAudioBridge.TotalDuration () > 0) {
							// Coins on offer fall in proportion to time left: with 11 maximum and
							// 15 of 30 seconds left, the offer is (int)(11 × 0.5) = 5.
							UpdateCoinsPoss ((int)(maxCoinsCurLevel*curPendingDur/PhNativeAudioBridge.TotalDuration ()));
						}
						timeLeft.text = PhNativeAudioBridge.PendingDuration().ToString("F2");
					}
				}
			} else if (Application.isEditor) {
				if (this.audioPlayer.clip.loadState == AudioDataLoadState.Failed) {
					LCAnalytics.Event (evName, "AudioPlay Error");
					nextState = ScreenState.AUDIO_ERROR;
					audioErrorPanel.msgDesc.text = "AudioPlay Error";
					return;
				} else {
					double curPendingDur = this.audioPlayer.clip.length - this.audioPlayer.time;
					if (curPendingDur <= audioPendingHackTrack){
						audioPendingHackTrack = curPendingDur;
					} else if (curPendingDur - 2 > audioPendingHackTrack) {
						isTimedOut = true;
					}
					if (isTimedOut) {
						timeLeft.text = "Time Out";
						UpdateCoinsPoss (0);
						actAnswerSelected (10);
						AlertToast.Show (this, timeOutMsg, base.transform, AlertToast.Position.Middle);
					} else {
						if (this.audioPlayer.clip.length > 0) {
							UpdateCoinsPoss ((int)(maxCoinsCurLevel * curPendingDur / this.audioPlayer.clip.length));
						}
						timeLeft.text = (this.audioPlayer.clip.length - this.audioPlayer.time).ToString("F2");
					}
				}
			}
			break;
		case ScreenState.RESURRECT:
			// Pauses the song and shows the resurrect panel with its current cost once, then waits
			// here.
			if (onEnterState) {
				PauseAudio ();
				resPanel.Show ();
				resPanel.cost.text = nextResurrectCost.ToString ();
			}
			break;
		case ScreenState.RESURRECT_BEGIN:
			if (onEnterState) {
				// Spends the current cost, doubles it so resurrections cost 1, 2, 4, 8 potions,
				// and carries on with the next question.
				IxvenexData.spendPotions (nextResurrectCost);
				nextResurrectCost *= 2;
				nextState = ScreenState.MOVE_TO_NEXT_QUESTION;
			}
			break;
		case ScreenState.GAME_OVER:
			// An owned coin-doubling upgrade doubles the session's coins before they are saved;
			// this step runs for one frame because it moves straight to EXIT.
			if (IxvenexData.curLevel (InAppCons.PID_COINS_DOUBLE) > 0) {
				curGameCoinsEarned *= 2;
			}
			IxvenexData.earnedCoins (curGameCoinsEarned);
			nextState = ScreenState.EXIT;
			break;
		case ScreenState.NEXT_GAME:
			if (onEnterState) {
			}
			break;
		case ScreenState.EXIT:
			// Stops the song and opens the game over screen once.
			if (onEnterState) {
				LCAnalytics.Event (LCAnalytics.catPageView, "Exit");
				ClearPlayingAudio ();
				IxvenexGameOver.Show ();
			}
			break;
		}
	}

	//UI Activities
	void ChangeOptionsVisibility(bool isVisible) {
        // Shows or hides the question text and all four answer buttons together.
        qnText.gameObject.SetActive(isVisible);
        btn1.gameObject.SetActive(isVisible);
        btn2.gameObject.SetActive(isVisible);
        btn3.gameObject.SetActive(isVisible);
        btn4.gameObject.SetActive(isVisible);
    }

	void UpdateAPILoadingIndicator(bool show) {
		this.apiLoader.isLoading = show;
	}

	void UpdateAMusicLoadingIndicator(bool show) {
		this.musicLoader.isLoading = show;
	}

    /// <summary>
    /// Removes any text effect still shown so that a new one does not overlap it.
    /// </summary>
    void CleanGeneratePoint()
    {
        if (GenerateTextEffectPoint.transform.childCount >= 1)
        {
            foreach (Transform child in GenerateTextEffectPoint.transform)
            {
                Destroy(child.gameObject);
            }
        }
	}
	/// <summary>
	/// The level-up and game-start effects are placed under the same anchor at 0.3 scale.
	/// </summary>
	void ShowTextEffectLevelUp()
    {
        CleanGeneratePoint();
        GameObject textEffect = Instantiate(LevelUpTextEffectPrefab);
        textEffect.transform.parent = GenerateTextEffectPoint.transform;
        textEffect.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
    }
    void ShowTextEffectGameStart()
    {
        CleanGeneratePoint();
        GameObject textEffect = Instantiate(GameStartTextEffectPrefab);
        textEffect.transform.parent = GenerateTextEffectPoint.transform;
        textEffect.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
    }

	/// <summary>
	/// Maps option indices 0 to 3 to the four buttons; any other index, such as the time-out marker
	/// 10, gives null.
	/// </summary>
	Transform getButtonAt(int index){
		switch (index){
		case 0:
			return this.btn1;
		case 1:
			return this.btn2;
		case 2:
			return this.btn3;
		case 3:
			return this.btn4;
		}
		return null;
	}

	/// <summary>
	/// Pauses through whichever player the platform uses; does nothing when no screen is active.
	/// </summary>
	public static void PauseAudio(){
		if (_curInstance != null && _curInstance.gameObject.activeSelf) {
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				PhNativeAudioBridge.PauseAudio ();
			} else if (Application.isEditor) {
				_curInstance.audioPlayer.Pause ();
			}
		}
	}

	/// <summary>
	/// Resuming is refused while the audio error panel is up, so a retry from that panel controls
	/// playback.
	/// </summary>
	public static void ResumeAudio(){
		if (_curInstance != null && _curInstance.gameObject.activeSelf && !_curInstance.isErrorPauseScreenVisible) {
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				PhNativeAudioBridge.ResumeAudio ();
			} else if (Application.isEditor) {
				_curInstance.audioPlayer.Play ();
			}
		}
	}

	/// <summary>
	/// Stops the current song fully, unlike PauseAudio, so the next song starts fresh.
	/// </summary>
	void ClearPlayingAudio() {
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			PhNativeAudioBridge.StopAndCleanAudio ();
		} else if (Application.isEditor) {
			this.audioPlayer.Stop ();
		}
	}

	/// <summary>
	/// After the last question of a level this sends the machine back to fetch the next level;
	/// otherwise it advances the index, may award a power, and fills in the question and its four
	/// options.
	/// </summary>
	void ShowNextQuestion()	{
		ClearPlayingAudio ();
		if (qnIndex == qnCount - 1) {
			UpdateAMusicLoadingIndicator (false);
			nextState = ScreenState.FETCH_LEVEL;
			return;
		} else {
			qnIndex++;
		}

		PowerDrop ();

        // The question branch must hold at least four options, one for each button.
        QnsModel.Branch qnBranch = myListData.questions[qnIndex];

        this.qnText.text = qnBranch.question;
        this.qn1.text = qnBranch.options[0];
        this.qn2.text = qnBranch.options[1];
        this.qn3.text = qnBranch.options[2];
        this.qn4.text = qnBranch.options[3];
    }

    void PlayQuizMusic(int index) {
		UnityEngine.Debug.Log ("PlayQuizMusic()");
		QnsModel.Branch qnBranch = myListData.questions [index];
        // A missing URL or one not starting with "http" counts as already played: the offer is
        // cleared and the correct answer is submitted.
        if (qnBranch.url == null || !qnBranch.url.StartsWith("http")) { //Validation
            LCAnalytics.Event(evName, "Music URL INVALID");
			UpdateCoinsPoss (0);
			// Forcing AUDIO_FINISHED here lets actAnswerSelected pass its state check within this
			// same frame.
			curState = ScreenState.AUDIO_FINISHED; // nothing to play: answered as after the song
			actAnswerSelected (qnBranch.correctOptionId);
			return;
		}

		UpdateAMusicLoadingIndicator (true);
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			// The native player streams the URL; UpdateAudioStarting then polls it to see when
			// playback has begun.
			PhNativeAudioBridge.PlayAudioStream (qnBranch.url);
		} else if (Application.isEditor) {
			string envNdSpecUrl = qnBranch.url;
			// In the editor only URLs ending in "mp3" are loaded; others are replaced by
			// defAudioUrl.
			if (!qnBranch.url.EndsWith ("mp3")) {
				UnityEngine.Debug.Log ("Unsupported audio type. Load default audio URL");
				envNdSpecUrl = defAudioUrl;
			}
			WWW wwwLocalUrl = new WWW (envNdSpecUrl);
			// The clip loads in the background; UpdateAudioStarting watches its loadState and
			// starts playing once it is loaded.
			this.audioPlayer.clip = wwwLocalUrl.audioClip;
			UnityEngine.Debug.Log ("PlayQuizMusic(): " + envNdSpecUrl);
		}
	}

	/// <summary>
	/// Polled each frame in AUDIO_LOAD_MANAGEMENT: on devices it waits until more than 0.1 s has
	/// played, in the editor until the clip is loaded, then hides the loader and moves to
	/// AUDIO_PLAYING; a player error goes to AUDIO_ERROR.
	/// </summary>
	void UpdateAudioStarting() {
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
			string pErrMsg = PhNativeAudioBridge.PlayerErrorMsgIfAny ();
			if (pErrMsg != null) {
				UnityEngine.Debug.Log ("Audio Error: " + pErrMsg);
				LCAnalytics.Event (evName, "AudioStart Error");
				nextState = ScreenState.AUDIO_ERROR;
                audioErrorPanel.msgDesc.text = pErrMsg;
                return;
			} else {
				if (PhNativeAudioBridge.PlayedDuration () > 0.1) {
					UpdateAMusicLoadingIndicator (false);
					nextState = ScreenState.AUDIO_PLAYING;
				}
			}
		} else if (Application.isEditor) {
			// Loading and Unloaded only log, so the machine stays in this state and polls again
			// next frame.
			if (this.audioPlayer.clip != null) {
                switch (this.audioPlayer.clip.loadState)
                {
                case AudioDataLoadState.Loaded:
                    UnityEngine.Debug.Log ("AudioPlay: Loaded");
                    if (!audioPlayer.isPlaying) {
                        UnityEngine.Debug.Log ("AudioPlay: Loaded: Play");
                        audioPlayer.Play();
                        nextState = ScreenState.AUDIO_PLAYING;
                    }
                    else {
                        UnityEngine.Debug.Log ("AudioPlay: Loaded: Already playing");
                    }
                    UpdateAMusicLoadingIndicator(false);
					break;
                case AudioDataLoadState.Failed:
                    LCAnalytics.Event(evName, "AudioStart Error");
                    UpdateAMusicLoadingIndicator(false);
                    nextState = ScreenState.AUDIO_ERROR;
					audioErrorPanel.msgDesc.text = "AudioStart Error";
                    break;
                case AudioDataLoadState.Loading:
                    UnityEngine.Debug.Log("AudioPlay: Loading");
                    break;
                case AudioDataLoadState.Unloaded:
                    UnityEngine.Debug.Log("AudioPlay: Unloaded");
                    break;
                default:
                    LCAnalytics.Event(LCAnalytics.catPageView, "AudioPlay", "Unknown");
                    break;
                }
            } else {
				UnityEngine.Debug.Log ("AudioPlay: No Clip");
			}
		}
    }

    void DisplayMusicDownloadFailure() {
		UnityEngine.Debug.Log ("DisplayMusicDownloadFailure()");
    }

	/// <summary>
	/// Started by FETCH_LEVEL; it requests one level, signs the request, and sets nextState to
	/// FETCH_LEVEL_SUCCESS or a failure path. The 25-second timeout in FETCH_LEVEL_INPROG can stop
	/// it at the yield.
	/// </summary>
	IEnumerator DownloadSongsForCurrentLevel(int level) {
		UnityEngine.Debug.Log("DownloadSongsList()");
		this.UpdateAPILoadingIndicator (true);
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		// Any failure reading the selected language, eras or topic only drops analytics
		// parameters; the request still goes out.
		try {
			eventParams.Add ("level", level.ToString ());
			eventParams.Add ("lang", LanguageModel.selData.id.ToString ());
			eventParams.Add ("eras", EraModel.eraids ());
			eventParams.Add ("topic", TopicModel.selData.id.ToString ());
		} catch {
            UnityEngine.Debug.Log("FetchSongs: Param Error");
		}
		LCAnalytics.Event (evName, "FetchSongs", "Start", eventParams);
		string url = CrudUtil.GENERAL(QnsModel.buildFetchApi(level));

		DateTime curDateInUTC = DateTime.UtcNow;
		string nonce = "585850e1ac051";

		// The signature covers the URL, this UTC timestamp and the nonce, and the same timestamp
		// string is sent as the Date header, so both must match exactly.
		string curUTCString = curDateInUTC.ToString("MM'/'dd'/'yy HH:mm:ss") + " GMT";
		string base64Hash = CrudUtil.encryptedVal(new Uri(url), curUTCString, nonce);
		Dictionary<string,string> headers = new Dictionary<string,string>();
		headers.Add("Accept", "application/json");
		headers.Add ("Date", curUTCString);
		// The Authorization header names the HmacSHA512 scheme followed by the nonce and the
		// Base64 hash, separated by colons.
		headers.Add ("Authorization", "HmacSHA512 Ixvenex:"+nonce+":"+base64Hash);

		WWW www = new WWW (url, null, headers);
		yield return www;

        if (www.error == null) {
            LCAnalytics.Event (evName, "FetchSongs", "Start");
            if (www != null) {
				// A response that parses into at least one question is a success; bad data, a
				// missing response or a network error all go to the fallback.
				if (ProcessDownloadedSongsForMilestone (www.text)) {
					LCAnalytics.ApiEvent (evName, "Success", eventParams);
					nextState = ScreenState.FETCH_LEVEL_SUCCESS;
				} else {
					LCAnalytics.ApiEvent (evName, "Error Data", eventParams);
                    HandleEditorStateFallBackCase();
                }
            } else {
				LCAnalytics.ApiEvent (evName, "Error No WWW", eventParams);
				HandleEditorStateFallBackCase();
			}
        } else {
			LCAnalytics.ApiEvent (evName, "Error WWW", eventParams);
			HandleEditorStateFallBackCase();
		}
		www.Dispose();
		this.UpdateAPILoadingIndicator (false);
	}

	/// <summary>
	/// In the editor a failed fetch falls back to the bundled sample questions; on devices it
	/// always counts as a failure.
	/// </summary>
	void HandleEditorStateFallBackCase() {
		if (Application.isEditor) {
			if (ProcessDownloadedSongsForMilestone(qnsSampleData.text)) {
				nextState = ScreenState.FETCH_LEVEL_SUCCESS;
			} else {
				nextState = ScreenState.FETCH_LEVEL_FAILED;
			}
		} else {
			nextState = ScreenState.FETCH_LEVEL_FAILED;
		}
	}

	/// <summary>
	/// Records the picked option and starts the answer feedback. Picks are only taken while a song
	/// plays or has been marked finished, so taps once the machine is in the feedback state are
	/// ignored. It also marks the question's progress unit as correct or incorrect.
	/// </summary>
	public void actAnswerSelected(int option) {
		PhAudioEffects.Play (PhAudioEffects.EffectID.BTN_1);

        QnsModel.Branch qnBranch = null;
        if (curState == ScreenState.AUDIO_PLAYING || curState == ScreenState.AUDIO_FINISHED) {
            qnBranch = myListData.questions[qnIndex];
            qnBranch.selectedOption = option;
            nextState = ScreenState.ANSWER_SELECTED_ANIMATION;
        }
        else {
            UnityEngine.Debug.Log("actAnswerSelected(): Invalid state change");
            return;
        }

		GameObject tmpUnit = (progressFillerUnits[progressFillerUnits.Count - qnIndex - 1]);
		LevelProgressFiller mp = (LevelProgressFiller)tmpUnit.gameObject.GetComponent (typeof(LevelProgressFiller));
		if (qnBranch.correctOptionId == qnBranch.selectedOption) {
			mp.UpdateIcon (LevelProgressFiller.IconStatus.CORRECT);
		} else {
			mp.UpdateIcon (LevelProgressFiller.IconStatus.INCORRECT);
		}
	}

	/// <summary>
	/// Parses a level from JSON. The old progress units are destroyed even when parsing fails. On
	/// success the level is added to QnsModel.cachedData, which raises the level number and coin
	/// scale, and one blue unit is made per question.
	/// </summary>
	bool ProcessDownloadedSongsForMilestone(string textData) {
		UnityEngine.Debug.Log ("Songs read: " + textData);
		if (textData == null) {
			UnityEngine.Debug.Log ("ProcessDownloadedSongsForMilestone: Null");
			return false;
		}
        myListData = JsonUtility.FromJson<QnsModel.Root> (textData);
		foreach (GameObject tObj in progressFillerUnits) {
			Destroy (tObj);
		}
		progressFillerUnits = new List<GameObject> ();
		if (myListData != null && myListData.questions.Count > 0) {
			// The question count per level comes from the data, replacing the default of 4.
			qnCount = myListData.questions.Count;
			QnsModel.cachedData.Add (myListData);
			UnityEngine.Debug.Log ("ProcessDownloadedSongsForMilestone: Success");
			for (int index = 0; index < myListData.questions.Count; index ++) {
				GameObject fillUnit = Instantiate (prefabProgresFillerBlue, progressFilterContainer.transform);
				progressFillerUnits.Add (fillUnit);
			}
			return true;
		} else {
			UnityEngine.Debug.Log ("ProcessDownloadedSongsForMilestone: Failed");
		}
		return false;
	}

	/// <summary>
	/// Toggles the button's first child image between the given colour and a fully transparent copy
	/// every flashSpeed seconds until answerSelAnimDur drops to zero or below, then leaves it
	/// transparent.
	/// </summary>
	IEnumerator FlashButton(Transform flashCard, Color firstColour) {
		UnityEngine.Debug.Log ("FlashButton");
		Image imgBtn = flashCard.GetChild (0).GetComponent<Image> ();
		float curDuration = 0;
		bool flashState = true;
		Color disabledColour = new Color (firstColour.r, firstColour.g, firstColour.b, 0);
		while (answerSelAnimDur > 0) {
			if (flashState) {
				imgBtn.color = firstColour;
				yield return new WaitForSeconds (flashSpeed);
			} else {
				imgBtn.color = disabledColour;
				yield return new WaitForSeconds (flashSpeed);
			}
			curDuration += Time.deltaTime;
			flashState = !flashState;
		}
		imgBtn.color = disabledColour;
		yield return null;
	}

	public void showHeartUsageMsg() {
		AlertToast.Show (this, "Heart automatically prevents\nyou from wrong answer", base.transform, AlertToast.Position.Bottom);
	}

	/// <summary>
	/// Spends one heart to accept a wrong answer: it marks the question's progress unit, hides the
	/// heart icon for maxEffectDur, and updates the count; it returns false with no hearts left.
	/// </summary>
	bool useHeart() {
		if (heartLeft <= 0) {
			LCAnalytics.Event (LCAnalytics.catPageView, "UseHeart", "Failed");
			return false;
		} else {
			LCAnalytics.Event (LCAnalytics.catPageView, "UseHeart", "Success");
			PhAudioEffects.Play (PhAudioEffects.EffectID.POWER_1);
			
			GameObject tmpUnit = (progressFillerUnits[progressFillerUnits.Count - qnIndex - 1]);
			LevelProgressFiller mp = (LevelProgressFiller)tmpUnit.gameObject.GetComponent (typeof(LevelProgressFiller));
			mp.showPowerUsed (mp.iconHeart);
			effectDuration = maxEffectDur;
			effectHeart.isLoading = true;
			imgHeart.gameObject.SetActive (false);

			heartLeft--;
			updateHeartsDisplay ();
			return true;
		}
	}

	void updateHeartsDisplay() {
		this.heartCount.text = heartLeft.ToString ();
	}

	/// <summary>
	/// Hides two wrong options. It only works while the song plays, with wands left, and while all
	/// four buttons are visible, so it can be used once per question.
	/// </summary>
	public void useWand() {
		if (curState != ScreenState.AUDIO_PLAYING && curState != ScreenState.AUDIO_FINISHED) {
			UnityEngine.Debug.Log("Wand Cant be used(): Incorrect State: " + curState);
			LCAnalytics.Event (LCAnalytics.catPageView, "UseWand", "Failed");
			return;
		}
		if (wandLeft <= 0) {
			LCAnalytics.Event (LCAnalytics.catPageView, "UseWand", "Unavailable");
			return;
		}

		if (!btn1.gameObject.activeSelf || !btn2.gameObject.activeSelf || !btn3.gameObject.activeSelf || !btn4.gameObject.activeSelf) {
			UnityEngine.Debug.Log ("useWand: Already used");
			return;
		}

		LCAnalytics.Event (LCAnalytics.catPageView, "UseWand", "Success");
		PhAudioEffects.Play (PhAudioEffects.EffectID.POWER_1);
		wandLeft--;
		updateWandsDisplay ();

        QnsModel.Branch qnBranch = myListData.questions[qnIndex];

		GameObject tmpUnit = (progressFillerUnits[progressFillerUnits.Count - qnIndex - 1]);
		LevelProgressFiller mp = (LevelProgressFiller)tmpUnit.gameObject.GetComponent (typeof(LevelProgressFiller));
		mp.showPowerUsed (mp.iconWand);
		effectDuration = maxEffectDur;
		effectWand.isLoading = true;
		imgWand.gameObject.SetActive (false);
		AlertToast.Show (this, "Magic wand removed\n2 incorrect answer", base.transform, AlertToast.Position.Bottom);

		// Hides non-correct buttons in order and stops after two: correct 0 hides buttons 2 and 3;
		// correct 1 hides buttons 1 and 3; correct 3 hides buttons 1 and 2.
		int count = 0;
		if (qnBranch.correctOptionId != 0) {
			btn1.gameObject.SetActive (false);
			count += 1;
		}
        
		if (qnBranch.correctOptionId != 1) {
			btn2.gameObject.SetActive(false);
			count++;
		}
		if (count == 2) {
			return;
		}
        if (qnBranch.correctOptionId != 2)
        {
			btn3.gameObject.SetActive(false);
			count++;
        }
		if (count == 2) {
			return;
		}
        if (qnBranch.correctOptionId != 3)
        {
			btn4.gameObject.SetActive(false);
			count++;
        }
	}

	void updateWandsDisplay() {
		this.wandCount.text = wandLeft.ToString ();
	}

	/// <summary>
	/// Answers the question correctly for the player, in the same states the wand allows, and
	/// spends one mirror.
	/// </summary>
	public void useMirror() {
		if (curState != ScreenState.AUDIO_PLAYING && curState != ScreenState.AUDIO_FINISHED) {
			UnityEngine.Debug.Log("Mirror Cant be used(): Incorrect State: " + curState);
			LCAnalytics.Event (LCAnalytics.catPageView, "UseMirror", "Failed");
			return;
		}

		if (mirrorLeft <= 0) {
			LCAnalytics.Event (LCAnalytics.catPageView, "UseMirror", "Unavailable");
			return;
		}
		LCAnalytics.Event (LCAnalytics.catPageView, "UseMirror", "Success");
		PhAudioEffects.Play (PhAudioEffects.EffectID.POWER_1);

        GameObject tmpUnit = (progressFillerUnits[progressFillerUnits.Count - qnIndex - 1]);
		LevelProgressFiller mp = (LevelProgressFiller)tmpUnit.gameObject.GetComponent (typeof(LevelProgressFiller));
		mp.showPowerUsed (mp.iconMirror);
		effectDuration = maxEffectDur;
		effectMirror.isLoading = true;
		imgMirror.gameObject.SetActive (false);

        QnsModel.Branch qnBranch = myListData.questions[qnIndex];
        // Goes through the normal answer path, so the offered coins are still awarded and the
        // progress unit shows correct.
        actAnswerSelected(qnBranch.correctOptionId);

		mirrorLeft--;
		updateMirrorDisplay ();

		AlertToast.Show (this, "Magic mirror answered\nyour question", base.transform, AlertToast.Position.Bottom);
	}

	void updateMirrorDisplay() {
		this.mirrorCount.text = mirrorLeft.ToString ();
	}

	/// <summary>
	/// Values of finQnsCount at which a random power is awarded; UpdateDropCache adjusts them at
	/// session start.
	/// </summary>
	int drop1 = 15;
	int drop2 = 29;
	int drop3 = 42;
	int drop4 = 52;
	int drop5 = 60;
	int drop6 = 68;
	int drop7 = 75;
	int drop8 = 81;

	/// <summary>
	/// With no upgrades at all, three of the eight drops are disabled by setting them to -1, which
	/// the answer count never reaches. With a level sum of 3 or more the drops come earlier: a sum
	/// of 4 gives perc 2, so drops fall at 13, 27, 38, 47, 54, 62, 68 and 74. Sums of 1 or 2 keep
	/// the defaults.
	/// </summary>
	void UpdateDropCache() {
		long heartLvl = IxvenexData.curLevel (InAppCons.PID_HEART);
		long wandLvl = IxvenexData.curLevel (InAppCons.PID_WAND);
		long mirrLvl = IxvenexData.curLevel (InAppCons.PID_MIRROR);
		long sum = heartLvl + wandLvl + mirrLvl;
		if (sum <= 0) {
			drop1 = -1;
			drop3 = -1;
			drop5 = -1;
		} else if (sum >= 3) {
			int perc = (int)(sum / 2);
			drop1 -= perc;
			drop2 -= perc;
			drop3 -= (perc + 2);
			drop4 -= (perc + 3);
			drop5 -= (perc + 4);
			drop6 -= (perc + 4);
			drop7 -= (perc + 5);
			drop8 -= (perc + 5);
		}
	}

	/// <summary>
	/// Called before each new question is shown; when the answers given so far hit a drop value,
	/// one power picked at random is awarded.
	/// </summary>
	void PowerDrop() {
		// Range with int bounds excludes the upper one, so powerID is 1, 2 or 3.
		int powerID = UnityEngine.Random.Range (1, 4);
		UnityEngine.Debug.Log ("# PowerDrop(): " + this.finQnsCount + " : " +drop1);
		if (this.finQnsCount == drop1 || this.finQnsCount == drop2 || this.finQnsCount == drop3 || this.finQnsCount == drop4
			|| this.finQnsCount == drop5 || this.finQnsCount == drop6 || this.finQnsCount == drop7 || this.finQnsCount == drop8) {
			string powerString = FinalPowerDrop (powerID);
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add ("qnindex", this.finQnsCount.ToString ());
			LCAnalytics.Event (LCAnalytics.catPageView, "PowerDrop", powerString);
		}
	}
	/// <summary>
	/// Awards one power by ID, 1 or less a heart, 2 a wand, anything higher a mirror, shows a
	/// toast, updates its count, and returns its name for analytics.
	/// </summary>
	string FinalPowerDrop(int powerID) {
		if (powerID <= 1) {
			AlertToast.Show (this, "+1 Heart Awarded", base.transform, AlertToast.Position.Top);
			this.heartLeft++;
			updateHeartsDisplay ();
			return "Heart";
		} else if (powerID == 2) {
			AlertToast.Show (this, "+1 Magic Wand Awarded", base.transform, AlertToast.Position.Top);
			this.wandLeft++;
			updateWandsDisplay ();
			return "Wand";
		} else {
			AlertToast.Show (this, "+1 Magic Mirror Awarded", base.transform, AlertToast.Position.Top);
			this.mirrorLeft++;
			updateMirrorDisplay ();
			return "Mirror";
		}
	}
}
