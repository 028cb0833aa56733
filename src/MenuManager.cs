/*
 * Runs the main menu and one round's lifecycle from a single scene object. Awake shows the start
 * menu. Play hides the menu and starts the game through GameManager. GameOver chooses one of three
 * outcomes: a continue-for-ad popup, the leaderboards scene, or a reload of the play scene. Static
 * state in GlobalValue and GameManager carries a round across scene loads: continueScore and
 * isRestart make the next Start call Play with the old score. Ad library callbacks, subscribed in
 * OnEnable, finish the continue path. When UTDS is supported the class also begins a play session,
 * records the run and replays loaded ghost data.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnitySocial.Entities;
using UnitySocial.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using Tapdaq;
using GhostPlayerFeature;
using UnitySocial;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Play moves the ship and start target back to these positions before each round, so a round
    /// begins from the same layout even after the objects have moved.
    /// </summary>
    private Vector3 startTargetHome = new Vector3 (0f, -1.61f, 0.0f);
    private Vector3 shipHome = new Vector3 (0f, -1.56f, -1f);

    public GameObject StartMenu;
    public GameObject UI;
    public GameObject MediaButtons;
    public GameObject SettingsButton;
    public GameObject noAdsButton;
    public GameObject ship;
    public GameObject startTarget;
	public GameObject utdsQuickMatch;

    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI ghostScoreText;

    public Image soundImg;

    public Sprite soundOn;
    public Sprite soundOff;

    /// <summary>
    /// Set in Awake only while still null, so the first MenuManager to wake keeps the slot and a
    /// later one does not replace it.
    /// </summary>
    public static MenuManager instance;

    // Continue Logic
    private float countdownTimer;
    public TextMeshProUGUI countdownDisplay;
    /// <summary>
    /// countdownTimer holds the Time.time at which the continue offer ends; it is set this many
    /// seconds ahead when the popup appears.
    /// </summary>
    int countDownSeconds = 6;
    public GameObject continueGamePopUp;
    /// <summary>
    /// True while the continue popup is up; Update ticks the countdown only then, and every path
    /// that closes the popup clears it.
    /// </summary>
    bool continueGamePopUpActive;

    /// <summary>
    /// Set only by a valid reward callback and read when the ad closes; ContinueGame clears it so a
    /// later ad must be validated again.
    /// </summary>
    bool videoRewardValidated;

	// UTDS Replay Data
	private bool replayDataAvailable = false;
	/// <summary>
	/// Guards playerLaunched so the ghost replay is started at most once per MenuManager.
	/// </summary>
	private bool replayPlaying = false;
	private bool replayRecording = false;

    void OnDestroy()
    {
        // Mirrors the listener added in Start, under the same UTDS check, so the initialization
        // event no longer calls into a destroyed menu.
        if (SocialCore.isSupported)
            SocialCore.onInitialized.RemoveListener (HandleInitialized);
    }

    // Awake is called earlier than Start
    // Awake is called even when script is disabled at game start, Start is not
    void Awake()
    {
        if (instance == null)
            instance = this;

        // Clears the stored final score on every menu load; GameOver writes it again when a round
        // ends.
        ObscuredPrefs.SetInt (GlobalValue.finalScore, 0);

        GameManager.CurrentState = GameManager.GameState.Menu;        
        newGameStart ();
    }

// Use this for initialization
    void Start ()
    {
        if (SocialCore.isSupported)
            SocialCore.onInitialized.AddListener (HandleInitialized);

		// A restart or continue skips the menu and starts the round at once. Otherwise the quick
		// match button shows only when UTDS is supported and ScoreManager.newGame has counted at
		// least one game.
		if (GlobalValue.isRestart) {
			Play ();
		} 
        else if (SocialCore.isSupported && ObscuredPrefs.GetInt(GlobalValue.totalGamesPlayed) >= 1) {
			utdsQuickMatch.SetActive (true);
		}
        else {
			utdsQuickMatch.SetActive (false);
		}

        if (GameManager.CurrentState == GameManager.GameState.Menu) {
            if (GlobalValue.isSound)
                soundImg.sprite = soundOn; 
            else
                soundImg.sprite = soundOff;
        }
            
        // Cleared each time this scene starts, so canWatchAdToContinue may offer the continue
        // popup again.
        GlobalValue.voluntaryAdShownLastGame = false;
    }
        


    public void newGameStart()
    {
        StartMenu.SetActive (true);
        UI.SetActive (false);
        SettingsButton.SetActive (true);
        MediaButtons.SetActive (true);            
    }


    // Update is called once per frame
    void Update () 
{
        // UTDS quickplay playback check - start replay when the player launches
        if(GameManager.CurrentState == GameManager.GameState.Playing){
			// The first key press of a round with replay data starts the ghost; playerLaunched
			// ignores later calls.
			if (replayDataAvailable && !replayPlaying && Input.anyKeyDown) {
                playerLaunched ();
			}
			// Both labels show GameManager.Score as digit sprites, rebuilt every frame while
			// playing.
			scoreText.text = ScoreManager.Instance.getScoreInTMSprite (GameManager.Score);
			ghostScoreText.text = ScoreManager.Instance.getScoreInTMSprite (GameManager.Score);
		}
        if (continueGamePopUpActive) {
			// The cast truncates toward zero. With the timer 6 s ahead, 2.4 s later this gives
			// (int)3.6 = 3. A remaining time of -0.5 still gives 0, so the timeout below fires
			// only about a full second past zero, roughly 7 s after the popup appears.
			int currentTime = (int)(countdownTimer - Time.time);
            if (currentTime < 0) {
				currentTime = 0;
                // The timeout passes true to skip the click sound; it also clears
                // continueGamePopUpActive, so this branch runs once.
                ContinueNoPressed (true);
            }
			countdownDisplay.text = ScoreManager.Instance.getScoreInTMSprite (currentTime);
        }
    }

	public void Play ()
	{
        Animator anim = ship.GetComponent<Animator> ();

        if (anim != null) {            
            anim.SetTrigger ("ShipEvolve");
            anim.SetTrigger ("ShipLevelUpFlash");
        }

        // A positive continueScore left by an ad continue is restored once and then zeroed; any
        // other start resets the music and the score to 0.
        if (GlobalValue.continueScore > 0) {
            GameManager.Score = GlobalValue.continueScore;
            GlobalValue.continueScore = 0;
        }
        else {
            // RESET MUSIC
            SoundManager.Instance.resetGameMusic ();
            GameManager.Score = 0;
        }

        SoundManager.Instance.PlayButtonClick ();
        AnalyticsManager.Instance.LogEvent (GlobalValue.PLAY_UI_PLAY);

        // Until the tutorial is marked complete, every Play goes to the tutorial scene and none of
        // the setup below runs.
        if (ObscuredPrefs.GetBool(GlobalValue.tutorialComplete) == false)
        {
					GameManager.CurrentState = GameManager.GameState.Tutorial;
					SceneManager.LoadScene("tutorial");
        }
        else
        {		
			ship.transform.position = shipHome;
			startTarget.transform.position = startTargetHome;

			// play start sound always when playing from the menu
			SoundManager.Instance.PlayRandomStartSound();
			GameManager.Instance.Play ();

			StartMenu.SetActive (false);
			UI.SetActive (true);
			SettingsButton.SetActive (false);
			MediaButtons.SetActive (false);

			// Counts this round in the stored games-played total, which Start reads to decide
			// whether to show quick match.
			ScoreManager.Instance.newGame ();

			// Each UTDS step checks the current state first, so a repeated Play does not begin a
			// second session or recording.
			if (SocialCore.isSupported) {
				
				if (PlaySession.isActive == false) {
					Debug.Log ("UTDS: MenuManager: play session not active, starting one");
					PlaySession.Begin();
				}

				// if we have already loaded replay data, set it to play on the first launch
				if (GhostManager.replaying.hasReplayData) {
					Debug.Log ("UTDS: GameManager: ghost manager has replay data, starting replay");
					// Only marks the replay as ready; Update starts it on the player's first key
					// press.
					replayDataAvailable = true;
				} else {
					Debug.Log ("UTDS: GameManager: ghost manager has NO replay data");
				}

				// start recording
				if (GhostManager.recording.isRecording == false) {
					Debug.Log ("UTDS: GameManager: ghost manager is not recording, starting");
					GhostManager.recording.Start ();
				}

			}

		}
	}



	public void PlayerHasDied()
	{
		GameOver();
	}

	public void GameOver ()
	{
		// Stores the last score as the final score. It shows the continue popup only if an ad can
		// be shown and this round was not already continued. Otherwise it goes to the leaderboards
		// for a new high score, or else plays the game-over sound and reloads the play scene after
		// a delay.
		GameManager.CurrentState = GameManager.GameState.Dead;

		ObscuredPrefs.SetInt(GlobalValue.finalScore, ScoreManager.Instance.getLastScore ()); 
        GlobalValue.forcedAdCounter++;

        Debug.Log ("Debug: can watch add to continue: " + canWatchAdToContinue ());

		if (canWatchAdToContinue() && !GameManager.GameContinued) {
            Debug.Log ("Debug: show ad pop up");
            StartCoroutine(showPopUpAfterDelay());
		} 
		else
        {
            // No continue will follow, so both flags are reset before the scene changes; with
            // isRestart still true, the next Start would call Play straight away.
            GameManager.GameContinued = false;
            GlobalValue.isRestart = false;

            if (didGetNewHighScore ())
            {
                Debug.Log ("Debug: did get a new high score - loading startcoroutine");
                StartCoroutine (loadHighScores ());
            } 
            else
            {
                GameManager.Instance.endHeyPlaySession ();
                Debug.Log ("Debug: can't show ad, ending game");
                SoundManager.Instance.PlaySfx ("VO_Game over");
                StartCoroutine (GameoverDelay (1.75f));
            }
        }
    }


    /// <summary>
    /// Waits the same 1.75 s as the other end paths, then arms the countdown that Update reads.
    /// </summary>
    IEnumerator showPopUpAfterDelay()
    {
        yield return new WaitForSeconds (1.75f);


        countdownTimer = Time.time + countDownSeconds;
        countdownDisplay.text = ScoreManager.Instance.getScoreInTMSprite(countDownSeconds);
        continueGamePopUp.SetActive (true);

        continueGamePopUpActive = true;
        Debug.Log ("Debug: pop up displayed");
    }

	IEnumerator loadHighScores ()
	{
		yield return new WaitForSeconds (1.75f);
        SoundManager.Instance.playMenuMusic();
        AnalyticsManager.Instance.LogEvent(GlobalValue.GAME_OVER_UI_LEADERBOARDS);
        GameManager.CurrentState = GameManager.GameState.Leaderboards;
        SceneManager.LoadScene ("leaderboards");
    }


	/// <summary>
	/// Ends the UTDS session and switches to menu music at once. After the given seconds it hides
	/// the in-game UI and reloads the play scene in the Menu state.
	/// </summary>
	IEnumerator GameoverDelay (float time)
	{
        // End UTDS session 
        if (SocialCore.isSupported) {
            if (PlaySession.isActive) {
                // send death event as ghost manager must be recording
                if (GhostManager.recording.isRecording) {
                    // The death event is sent before endHeyPlaySession, while a session is still
                    // active.
                    GhostManager.recording.SendEvent ("player_death");
                }
                GameManager.Instance.endHeyPlaySession ();
            }
        }

        SoundManager.Instance.playMenuMusic();

        yield return new WaitForSeconds(time);
        UI.SetActive (false);

        // Load Menu Scene from here at the end to reset all services/managers
        GameManager.GameContinued = false;
        GameManager.CurrentState = GameManager.GameState.Menu;  
        SceneManager.LoadScene("play");
	}

	/// <summary>
	/// Toggles first and then reads GlobalValue.isSound, so the icon and the analytics event
	/// reflect the new setting; the click plays only when sound is now on.
	/// </summary>
	public void Sound ()
	{
		SoundManager.Instance.toggleSoundOnOff();
        if (GlobalValue.isSound)
        {
            soundImg.sprite = soundOn;
            SoundManager.Instance.PlayButtonClick();
            AnalyticsManager.Instance.LogEvent (GlobalValue.PLAY_UI_VOLUME_ON);
        }
        else
        {
            soundImg.sprite = soundOff;
            AnalyticsManager.Instance.LogEvent (GlobalValue.PLAY_UI_VOLUME_OFF);
        }
	}

    public void OpenFacebook()
    {
        SoundManager.Instance.PlayButtonClick();
        Application.OpenURL(GlobalValue.facebookLink);
    }

    public void OpenStoreLink()
    {
        SoundManager.Instance.PlayButtonClick();
        Application.OpenURL(GlobalValue.storeLink);
    }

	public void RateUs()
	{
		// Opens the store page for this app's identifier.
		Application.OpenURL ("market://details?id=" + Application.identifier);

	}

	/// <summary>
	/// Only logs which choice was made in the rating dialog.
	/// </summary>
	void onRatePopUpClose(IOSDialogResult result)
	{
		switch (result)
		{
		case IOSDialogResult.RATED:
			Debug.Log("Rate button pressed");
			break;
		case IOSDialogResult.REMIND:
			Debug.Log("Remind button pressed");
			break;
		case IOSDialogResult.DECLINED:
			Debug.Log("Decline button pressed");
			break;
		}
	}


    public void OpenSettings()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.PLAY_UI_SETTINGS);
        SoundManager.Instance.PlayButtonClick();
        GameManager.CurrentState = GameManager.GameState.Settings;
        SceneManager.LoadScene("settings");
    }

    public void OpenLeaderboards()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.PLAY_UI_LEADERBOARDS);
        SoundManager.Instance.PlayButtonClick();
        GameManager.CurrentState = GameManager.GameState.Leaderboards;
        SoundManager.Instance.playMenuMusic();
        SceneManager.LoadScene("leaderboards");
    }

    /// <summary>
    /// True only when no ad continue has been taken since the flag was last cleared and a rewarded
    /// video is ready. Otherwise it requests a video load so one may be ready later.
    /// </summary>
    bool canWatchAdToContinue()
    {
        Debug.Log ("Debug: GlobalValue.voluntaryAdShownLastGame returns " + GlobalValue.voluntaryAdShownLastGame);
        Debug.Log ("Debug: AdsManager.Instance.isRewardedVideoReady() returns "+ AdsManager.Instance.isRewardedVideoReady());


        if (GlobalValue.voluntaryAdShownLastGame == false && AdsManager.Instance.isRewardedVideoReady()) {
            return true;
        }

        else {
            AdManager.LoadRewardedVideo ("rewarded-video");
            return false;
        }
    }

	bool didGetNewHighScore()
	{
		// Needs an LB_Leaderboard on this same GameObject; it refreshes the stored scores before
		// testing the last saved score against them.
		LB_Leaderboard leaderboard = this.gameObject.GetComponent<LB_Leaderboard> ();
        leaderboard.CheckScores ();
        return leaderboard.DidGetHighScore (ScoreManager.Instance.getLastScore ());
	}


	// When player pressed no
	public void ContinueNoPressed ()
	{
        // The public overload serves the popup's No button and plays the click; the timeout in
        // Update calls the private one with true.
        ContinueNoPressed (false);
	}

    // When player pressed no
    private void ContinueNoPressed(bool suppressClick)
    {
        // Declining drops the continue state so the next Play starts from zero and Start does not
        // restart automatically.
        GlobalValue.continueScore = 0;

        GlobalValue.isRestart = false;

        if (!suppressClick) {
            SoundManager.Instance.PlayButtonClick ();
        }
        SoundManager.Instance.playMenuMusic ();
        GlobalValue.voluntaryAdShownLastGame = false;
        GameManager.GameContinued = false;
        continueGamePopUp.SetActive (false);
        continueGamePopUpActive = false;




        // A new high score goes straight to the leaderboards scene with no delay; otherwise the
        // session ends and the play scene reloads after 0.75 s.
        if (didGetNewHighScore ()) {
            SoundManager.Instance.playMenuMusic ();

            GameManager.CurrentState = GameManager.GameState.Leaderboards;
            SceneManager.LoadScene ("leaderboards");
        }
        else {
            SoundManager.Instance.PlaySfx ("VO_Game over");
            GameManager.Instance.endHeyPlaySession ();
            StartCoroutine(continueToMainMenuAfterDelay());
        }
    }

    IEnumerator continueToMainMenuAfterDelay()
    {
        yield return new WaitForSeconds(0.75f);

        GlobalValue.isRestart = false;
        GameManager.CurrentState = GameManager.GameState.Menu;  
        SceneManager.LoadScene("play");
        
    }


	// When player pressed yes
	public void ContinueYesPressed ()
	{
        // CONTINUE GAME START
        AnalyticsManager.Instance.LogEvent(GlobalValue.GAME_OVER_UI_PLAY_CONTINUE);

        // The score is kept in GlobalValue so it survives the restart; setting
        // voluntaryAdShownLastGame makes canWatchAdToContinue refuse another offer.
        GlobalValue.continueScore = ScoreManager.Instance.getLastScore ();
        GlobalValue.voluntaryAdShownLastGame = true;
        GameManager.GameContinued = true;

        continueGamePopUp.SetActive (false);
		continueGamePopUpActive = false;
        // CONTINUE GAME END

		if (Application.isEditor) {
			// In the editor no ad is shown, and the validation handler is called directly with a
			// fresh TDVideoReward.
			SoundManager.Instance.PauseForAd ();
			OnRewardVideoValidated (new TDVideoReward ());
		} else if (AdsManager.Instance.isRewardedVideoReady ()) {
			SoundManager.Instance.PauseForAd ();
			// The continue finishes in AdClosed once the ad is dismissed.
			AdManager.ShowRewardVideo ("rewarded-video");
        } 
        else if (!AdsManager.Instance.isRewardedVideoReady()) {
            // With no video ready, the round restarts without an ad and a load is requested for
            // next time.
            AdManager.LoadRewardedVideo ("rewarded-video");
            GameManager.Instance.Restart ();
        }
        else {
            GameManager.Instance.Restart ();
        }
    }

    /// <summary>
    /// Runs on the ad library's validation callback; an invalid reward leaves the flag false, so
    /// AdClosed treats the ad as declined.
    /// </summary>
    void OnRewardVideoValidated(TDVideoReward videoReward)
    {
        if (videoReward.RewardValid)
        {
            videoRewardValidated = true;
        }
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so only an enabled menu reacts to ad events.
        TDCallbacks.RewardVideoValidated += OnRewardVideoValidated;
        TDCallbacks.AdClosed += AdClosed;
    }

    void AdClosed (TDAdEvent obj)
    {
        // Every ad close lands here; without a validated reward the player is treated as having
        // pressed No.
        if (videoRewardValidated)
        {
            ContinueGame ();
        } else
        {
            ContinueNoPressed (false);
        }
    }

    void OnDisable()
    {
        TDCallbacks.RewardVideoValidated -= OnRewardVideoValidated;
        TDCallbacks.AdClosed -= AdClosed;
    }

    void ContinueGame()
    {
        // Clears the flag first so a later ad close without validation is not taken as a reward.
        videoRewardValidated = false;
        continueGamePopUpActive = false;

        SoundManager.Instance.ResumeFromAd();

        // Sets continueScore again from the last saved score; Play restores it and then clears it.
        GlobalValue.continueScore = ScoreManager.Instance.getLastScore();

        GameManager.Instance.Restart ();
    }

	///////////////////////////////////
	////        UTDS                 //
	///////////////////////////////////

	public void playerLaunched()
	{
		if (replayPlaying == false) {
			GhostManager.replaying.Start ();
			replayPlaying = true;
		}
	}

	void HandleInitialized (bool success)
	{
		Debug.Log ("UTDS: MenuManager: Unity Social Initialized, success: " + success);

		// On failed initialization the quick match button is hidden; a successful one changes
		// nothing here.
		if (success == false) {
			// hide the utds ui
			utdsQuickMatch.SetActive(success);
		}
	}


}
