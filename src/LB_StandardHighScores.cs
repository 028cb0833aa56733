using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnitySocial;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;
using Facebook.Unity;

/// <summary>
/// Shows the local leaderboard after a game and lets the player enter a name when a new high score was made.
/// 
/// 1) the "Submit" button (in the enterNameInputField) triggers - through the inspector - the NameSubmit() function
/// 2) SetUpScores() is called in the Start function, so as to set the variables
/// 3) It may be necessary to change the UpdateUIText() function to produce the list in the format you desire
/// </summary>
public class LB_StandardHighScores : MonoBehaviour {
    /// <summary>Panel ui holding all leaderboard stuff</summary>
    public GameObject AllLeaderboardsContainer;

    /// <summary>Reference to the leaderboard</summary>
    public LB_Leaderboard _scoreManager;
    /// <summary>Determines whether our player got a new high score.  Is set in the Start function.</summary>
    private bool newHighScore;
    /// <summary>Stores the player's final gameplay score.  
    /// Set in the Start function.</summary>
    private ObscuredInt finalGameScore;
    /// <summary>Stores the name from a previous game play.  Set in the Start function.</summary>
    private ObscuredString highScoreName;

    // UI References

	/// <summary>
	/// This controls whether or not the joystick-version of the enter Name is used.  I.e. instead of using keyboard, use finger tapping to choose letters/numbers.
	/// </summary>
	public bool useJoystickEnterNameBox=false;

	/// <summary>
	/// Toggles between using integer values or floats for the scores
	/// </summary>
	public bool useFloatScoresInsteadofInts=false;

    /// <summary>
    /// Three parallel columns; UpdateUIText adds one line per rank to each, so rows line up only
    /// while all three use the same line height.
    /// </summary>
    public Text leaderboardUIText_rank;
    public Text leaderboardUIText_name;
    public Text leaderboardUIText_score;
    
    /// <summary>reference to the continue button</summary>
    public GameObject continueMenuButton;

    [Space(10)]
    /// <summary>the UI input field used to enter a new name</summary>
    public InputField playerNameInputField;

	/// <summary>
	/// Alternative for the enterName input box when using a joystick (instead of keyboard) to input name.
	/// </summary>
	public Text playerNameInputField_Joystick;

    [Space(10)]
    public GameObject enterNamePanel;// note this is a child of this game object

	public GameObject enterNamePanel_joystick;// note this is a child of this game object

	public GameObject leaderboardScrollView;

    [Space(10)]
    /// <summary>Used when we want a reset button exposed (e.g. for testing in builds)</summary>
    public bool showResetButton;

	/// <summary>
	/// Text that is used for post to Twitter and Facebook
	/// </summary>
	private string shareText;
	/// <summary>
	/// String showing the player's high score for display in sharing.
	/// </summary>
	private string highScore;
	/// <summary>
	/// This is the text that is show in an empty name entry box.
	/// </summary>
	[Space(10)]
	public string emptyName="Anon E. Mouse";


    /// <summary>
    /// Attaches an event listener for when an ad is closed.
    /// </summary>
    void OnEnable ()
    {
        // AdClosed is a static event, so this must be paired with the removal in OnDisable or a
        // destroyed screen would still handle ad closes.
        Tapdaq.TDCallbacks.AdClosed += OnAdClosed;
    }

    /// <summary>
    /// Removes the ad closed event listener.
    /// </summary>
    void OnDisable ()
    {
        Tapdaq.TDCallbacks.AdClosed -= OnAdClosed;
    }

    /// <summary>
    /// When an interstitial ad closes, resumes the sound, loads the next interstitial and returns to the main menu.
    /// </summary>
    private void OnAdClosed (Tapdaq.TDAdEvent e)
    {
        // Closes of other ad types are ignored and do not leave the screen.
        if (e.IsInterstitialEvent())
        {
            // Matches the PauseForAd call made just before ShowInterstitial.
            SoundManager.Instance.ResumeFromAd ();
            // Preloads the next interstitial with the same tag so isInterstitialReady can pass on
            // a later visit.
            Tapdaq.AdManager.LoadInterstitial (e.tag);
			// When the ad is shown, ContinueButton skips this and goToMainMenu, so they run here
			// once the ad closes.
			GameManager.Instance.endHeyPlaySession ();
			goToMainMenu ();
        }

    }

	/// <summary>
	/// Commonly triggered from the button on the leaderboard screen that returns the player to the Main Menu screen.
	/// Decides whether a forced interstitial ad should be shown first.
	/// </summary>
	public void ContinueButton ()
    {
		SoundManager.Instance.PlayButtonClick ();

        // All three must hold: no voluntary ad last game, enough games counted, and an
        // interstitial already loaded. Otherwise go straight to the menu.
        if (!GlobalValue.voluntaryAdShownLastGame && GlobalValue.forcedAdCounter >= GlobalValue.maxGamesBeforeForcedAd && AdsManager.Instance.isInterstitialReady ())
        {
            // The counter restarts only when a forced ad is actually shown.
            GlobalValue.forcedAdCounter = 0;
            SoundManager.Instance.PauseForAd ();
            Tapdaq.AdManager.ShowInterstitial ("interstitial");
        } else
        {
			GameManager.Instance.endHeyPlaySession ();
			goToMainMenu ();
		}
    }

	/// <summary>
	/// Logs an analytics event, sets the game state to the Menu, resets the restart flag then redirects to the Play scene.
	/// </summary>
	void goToMainMenu ()
    {
        // The restart flag and the Menu state are set before the load so the next scene starts in
        // menu mode.
        AnalyticsManager.Instance.LogEvent (GlobalValue.LEADERBOARDS_UI_HOME, null);

        GlobalValue.isRestart = false;
        GameManager.CurrentState = GameManager.GameState.Menu;
        UnityEngine.SceneManagement.SceneManager.LoadScene ("play");
    }

    void Start ()
    {

        // Must run before DidGetHighScore and UpdateUIText, which both read the leaderboard.
        _scoreManager.SetUpScores ();
        // This is a score from the player who just played.
        finalGameScore = ObscuredPrefs.GetInt (GlobalValue.finalScore);
        // Name from the previous entry, used to prefill the input field.
        highScoreName = ScoreManager.LastHighScoreName;

        newHighScore = _scoreManager.DidGetHighScore (finalGameScore);
 

        Debug.Log (">StandardHighScores.cs>This is a high score? " + newHighScore);

        UpdateUIText ();

        // The shared text uses the stored best score from the ScoreManager singleton, not this
        // game's score.
        highScore = ScoreManager.Instance.getHighScore ().ToString ();
        shareText = "I got a new high score of "+highScore+" in Another Space Game.  Can you beat it?";



        // NameSubmit writes 0 to finalScore, so reopening this scene after a submit, or coming
        // straight from the launch, shows the list without asking for a name again.
        if (newHighScore && finalGameScore != 0 && !GlobalValue.isRestart && GameManager.LastGameState != GameManager.GameState.Launching)
        {
			SoundManager.Instance.PlaySfx ("VO_new high score");

            // Stays hidden until NameSubmit turns it back on, so the player cannot leave before
            // submitting.
            continueMenuButton.SetActive (false);

			// determine what panel will show enter name screen.
			if (useJoystickEnterNameBox) {
				// HideEnterNamePanel also turns AllLeaderboardsContainer back on.
				ShowEnterNamePanel_Joystick ();
				HideEnterNamePanel ();
			} else {
				ShowEnterNamePanel ();
				HideEnterNamePanelJoystick ();
			}

        } else
        {
            // no highscore: so allow for "Return"
            continueMenuButton.SetActive (true);
            HideEnterNamePanel ();

			HideEnterNamePanelJoystick ();
        }

    }

	/// <summary>
	/// Shows the enter name panel.  Is called from the Start function if the game just ended and the player got a high score.
	/// Also sets the appropriate character limit and makes use of the previous game's name if applicable.
	/// </summary>
    public void ShowEnterNamePanel ()
    {
 
		// Hidden while a name is entered; HideEnterNamePanel shows it again.
		AllLeaderboardsContainer.SetActive (false);

        // enter setting prev player's name here.
        playerNameInputField.characterLimit = _scoreManager.maxNameLength;

        // A social username, when there is one, replaces the previous game's name.
        if (SocialCore.isSupported && GlobalValue.user != null && !string.IsNullOrEmpty (GlobalValue.user.username) && GlobalValue.user.username.Length > 0)
        {          
            highScoreName = FormatUserName (GlobalValue.user.username);
        }

        // this sets the text in the input field.
        playerNameInputField.text = highScoreName;

        enterNamePanel.SetActive (true);


        // The field is focused and the keyboard opened only when nothing was prefilled.
        if (highScoreName == null || highScoreName.ToString ().Length <= 0)
        {
            // this ln highlights the input field, causing the keyboard to come up on mobile devices
            playerNameInputField.Select ();//also need below!
            playerNameInputField.ActivateInputField ();
        }
    }

	/// <summary>
	/// Formats the name of the username.
	/// </summary>
	/// <returns>The user name. This value is returned into the calling function.</returns>
	/// <param name="username">Username.</param>
	string FormatUserName (string username)
    {
        // Drops the last 4 characters, keeps only word characters, dots and underscores, then caps
        // at 18. Example: "ab cd!1234" becomes "ab cd!", then "abcd". Names of 4 characters or
        // fewer keep all their characters.
        if (!string.IsNullOrEmpty (username) && username.Length > 4)
        {
            username = username.Substring (0, username.Length - 4);
        }
        username = Regex.Replace (username, @"[^\w\._]", string.Empty);

        if (username.Length > 18)
        {
            username = username.Substring (0, 18);
        }
        return username;
    }

	/// <summary>
	/// Shows the enter name panel joystick which effectively allows the player to use their finger to select characters from a joystick instead of using a keyboard.
	/// </summary>
	public void ShowEnterNamePanel_Joystick(){

		enterNamePanel_joystick.SetActive (true);

		HideEnterNamePanel ();
	}

	/// <summary>
	/// Hides the enter name panel.
	/// </summary>
    public void HideEnterNamePanel ()
    {
		AllLeaderboardsContainer.SetActive (true);
        enterNamePanel.SetActive (false);
    }

	/// <summary>
	/// Hides the enter Name Panel Joystick option.  
	/// </summary>
	public void HideEnterNamePanelJoystick(){

		enterNamePanel_joystick.SetActive (false);
	}

    /// <summary>
    /// Updates the UI text with the scores held by the leaderboard.
    ///
    /// This function may need to be changed, based on how you will format the leaderboard.  We inserted newLine chars to get the displayed format.
    /// </summary>
    public void UpdateUIText ()
    {
        Debug.Log (">StandardHighScores.cs>Updating UI text for " + _scoreManager.numberOfScores + " scores.");

        // clear the text
        leaderboardUIText_rank.text = string.Empty;
        leaderboardUIText_name.text = string.Empty;
        leaderboardUIText_score.text = string.Empty;

        // loop thru the scores
        for (int i = 1; i <= _scoreManager.numberOfScores; i++)
        {
            // Ranks are 1-based, and index i is passed to GetNameAt and GetScoreAt as is.
            leaderboardUIText_rank.text += i.ToString () + ".\n";
            leaderboardUIText_name.text += _scoreManager.GetNameAt (i) + "\n";

			// The flag picks the format for every row, so all scores share one format.
			if (useFloatScoresInsteadofInts) {
				leaderboardUIText_score.text += _scoreManager.GetScoreAsFloatAt (i) + "\n";
			} else {
				leaderboardUIText_score.text += _scoreManager.GetScoreAt (i) + "\n";
			}

        }
    }

    /// <summary>
    /// Triggered by the Submit button of the enter name panel.  
    /// Note: depending on the behavior you'd like when the Submit button is pressed, you may want refresh the leaderboard AND set a new playerScore
    /// </summary>
    public void NameSubmit ()
    {

		SoundManager.Instance.PlayButtonClick ();

        HideEnterNamePanel ();

		HideEnterNamePanelJoystick ();

        continueMenuButton.SetActive (true);

		string playerName = playerNameInputField.text;

		// substitute if joystick is used for name entry.
		if (useJoystickEnterNameBox) {
			playerName = playerNameInputField_Joystick.text;
		}
			
		// injects a default name if for some reason the name is empty.
		if (playerName == string.Empty) {
			playerName = emptyName;
		}
 

       // Submitted before UpdateUIText so the new entry shows in the refreshed list.
       _scoreManager.SubmitLocalScore ( playerName , finalGameScore );
       ScoreManager.LastHighScoreName = playerName;

		if (playerName.Length > 0) {

			// track that a player entered a high score name
			AnalyticsManager.Instance.LogEvent (GlobalValue.EVENT_HIGH_SCORE_NAME_ENTERED, new System.Collections.Generic.Dictionary<string, object> {
				{"highScoreName", playerName}
			});
		}

		// track that a player tried to save a new high score
		AnalyticsManager.Instance.LogEvent (GlobalValue.EVENT_NEW_HIGH_SCORE, new System.Collections.Generic.Dictionary<string, object> {
			{ "highScoreValue", finalGameScore }
		});

        UpdateUIText ();

		// Reset the finalScore in Playerprefs, which was set at the end of a game play session.
		ObscuredPrefs.SetInt (GlobalValue.finalScore, 0);

        // From the CodeStage API: Saves all your obscured values to a disk, works only if Auto Save is disabled. 
        ObscuredPrefs.Save ();
    }

	/// <summary>
	/// Logs that the player asked to reset the local leaderboard.
	/// </summary>
	public void ResetLeaderboard(){
 
		// Only logs the event; no scores are cleared here.
		AnalyticsManager.Instance.LogEvent(GlobalValue.LEADERBOARDS_UI_RESET_LOCAL);

	}//end of ResetLeaderboard func

	public void ResetLeaderboardNoUI(){

		SoundManager.Instance.PlayButtonClick ();
	}

    private void ResetLdbNoUI (IOSDialogResult result)
    {
        switch (result)
        {
            case IOSDialogResult.YES:
                // Scores are cleared without refreshing the shown text.
                _scoreManager.ResetAllScores ();
                AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_RESET_LOCAL_YES);
                break;
            case IOSDialogResult.NO:
                AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_RESET_LOCAL_NO);
                break;
        }
    }

    private void ProcessLeaderboardReset (IOSDialogResult result)
    {
        switch (result)
        {
            case IOSDialogResult.YES:
                // Refreshes after clearing so the removed entries disappear from the screen.
                _scoreManager.ResetAllScores ();
                UpdateUIText ();
                AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_RESET_LOCAL_YES);
                break;
            case IOSDialogResult.NO:
                AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_RESET_LOCAL_NO);
                break;
        }
    }

    private void OnScoreSubmitted (GK_LeaderboardResult result)
    {
        if (result.IsSucceeded)
        {
            GK_Score score = result.Leaderboard.GetCurrentPlayerScore (GK_TimeSpan.ALL_TIME, GK_CollectionType.FRIENDS);
        }
    }
		
	/// <summary>
	/// Shares the game play experience on twitter
	/// </summary>
	public void ShareTwitter(){
		
		SoundManager.Instance.PlayButtonClick();

		// track events
		AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_PLAY_TW_SCORE_SHARED);

        IOSSocialManager.Instance.TwitterPost (shareText, "http://www.game-studio.example", null);
	}

	/// <summary>
	/// Shares the game play experience on facebook
	/// </summary>
	public void ShareFacebook(){
		
		SoundManager.Instance.PlayButtonClick();

		// track events
		AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_PLAY_FB_SCORE_SHARED);
		
        // System.Uri throws if fbShareLink is not an absolute URI.
        FB.ShareLink (new System.Uri (GlobalValue.fbShareLink), "Another Space Game", shareText, null, null);

	}

}
