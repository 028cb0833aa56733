/*
 * Persistent singleton that owns the game state, the score and the score-based level thresholds.
 * It also handles session counters in ObscuredPrefs, analytics on pause, local notifications,
 * shield sprite lookup, gem-collect animations and the social play session. The static Score and
 * CurrentState properties wrap the instance. Setting Score raises ScoreChanged, and setting
 * CurrentState keeps the previous value in lastState. Play, GameOver and Restart move between
 * Playing and Dead. The level numbers derived from the score drive both the sprite selection and
 * the level-up checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnitySocial;
using GhostPlayerFeature;

using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : SingletonPersistent<GameManager> {

    public GameObject Leaderboard;
    [HideInInspector]
    public enum GameState { Menu, Playing, Pause, Dead, Launching, Tutorial, ContinueWithAd, Leaderboards, Settings}
    
    public GameObject pointGem;

    [HideInInspector]
    public enum HeyPlayChallenge { NONE, BEATMYSCORE, BEATMYHARDSCORE }
    /// <summary>
    /// Only the CurrentState setter copies this into lastState; Start, Play and GameOver assign
    /// state directly, so those changes leave LastGameState as it was.
    /// </summary>
    GameState state;
    GameState lastState;
    int score;
    bool gameContinued;
    bool  isPaused;
    int shipLevel;
    int musicLevel;

    Object[] spriteResources;
    /// <summary>
    /// Sprites from Resources/RotatingAssets keyed by asset name, filled in Awake before any
    /// lookup.
    /// </summary>
    Dictionary<string, Sprite> shieldSprites;

    //EVENT: score changed event


    public delegate void ScoreChangedEventHandler();
    public event ScoreChangedEventHandler ScoreChanged;
    public static bool GameContinued
    {
        get { return Instance.gameContinued; }
        set { Instance.gameContinued = value; }
    }

    public static GameState CurrentState
    {
        get { return Instance.state; }
        set
        {
            Instance.lastState = Instance.state;
            Instance.state = value;
        }
    }

    public static GameState LastGameState
    {
        get { return Instance.lastState; }
    }

    //I do this so the score changed event gets called when score gets changed
    public static int Score
    {
        get { return Instance.score; }
        set
        {
            Instance.score = value;
            // Every assignment raises ScoreChanged, even when the value is unchanged.
            Instance.OnScoreChanged();
        }
    }

    //method fires the event
    protected void OnScoreChanged()
    {
        // The event is null when nothing has subscribed, so it is checked before invoking.
        if (ScoreChanged != null)
            ScoreChanged();
    }

    public static int HighScore
    {
        get { return ScoreManager.Instance.getHighScore(); }
        set { ScoreManager.Instance.saveHighScore(value); }
    }

    // Use this for initialization

    void Awake()
    {
        // Notifications are scheduled on every Awake, but only once the stored total of games
        // played is above 2.
        if (ObscuredPrefs.GetInt(GlobalValue.totalGamesPlayed) > 2)
        {
            setUpLocalAndroidNotifications();
        }

        LoadShieldAssets();

    }
	void Start () {
        state = GameState.Launching;
        // Assigned through the property so subscribers hear the reset to 0; musicLevel on the next
        // line is then computed from 0 and comes out as 0.
        Score = 0;
        shipLevel = 1;
        musicLevel = GetCurrentMusicLevel();
        GlobalValue.continueScore = 0;

        InitObscuredPrefs();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // The pause state is passed on to the ad SDK before any local handling.
        Tapdaq.AdManager.OnApplicationPause(pauseStatus);
        // isPaused makes the analytics run once per pause, even if the pause callback repeats; a
        // resume clears it through the else branch.
        if (pauseStatus == true && isPaused != true)
        {
            isPaused = true;

            int gamesPlayedInSession = ObscuredPrefs.GetInt(GlobalValue.gamesPlayedThisSession);
            Dictionary<string, object> eventDataSession = new Dictionary<string, object>();
            eventDataSession.Add("value", gamesPlayedInSession);
            AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_GAMES_PLAYED_SESSION, eventDataSession);


            int gamesPlayedInTotal = ObscuredPrefs.GetInt(GlobalValue.totalGamesPlayed);
            Dictionary<string, object> eventDataTotal = new Dictionary<string, object>();
            eventDataTotal.Add("value", gamesPlayedInTotal);
            AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_GAMES_PLAYED_TOTAL, eventDataTotal);
        }
        else
        {
            isPaused = pauseStatus;
        }
        
    }

    void LoadShieldAssets()
    {
        // Loads every asset in the folder, but keeps only those whose runtime type name contains
        // "Sprite". Two sprites with the same name would make Dictionary.Add throw.
        spriteResources = Resources.LoadAll("RotatingAssets");
        shieldSprites = new Dictionary<string, Sprite>();
        foreach (Object resource in spriteResources)
        {
            if (resource.GetType().Name.Contains("Sprite"))
            {
                shieldSprites.Add(resource.name, (Sprite)resource);
            }
        }
    }

    //NEW user save: this method checks if the game launched for the first time, and initializes the prefs
    void InitObscuredPrefs()
    {
        // Each key is written only when absent, so existing player data is kept and only a first
        // launch gets the defaults.
        if (!ObscuredPrefs.HasKey(GlobalValue.highScoreKey))
        {
            ObscuredPrefs.SetLong(GlobalValue.highScoreKey, 0);
        }

        if (!ObscuredPrefs.HasKey(GlobalValue.lastScoreKey))
        {
            ObscuredPrefs.SetLong(GlobalValue.lastScoreKey, 0);
        }

        if (!ObscuredPrefs.HasKey(GlobalValue.noAdsPurchasedKey))
        {
            ObscuredPrefs.SetBool(GlobalValue.noAdsPurchasedKey, false);
        }

        if (!ObscuredPrefs.HasKey(GlobalValue.tutorialComplete))
        {
            ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, false);
        }

        if (!ObscuredPrefs.HasKey(GlobalValue.difficulty))
        {
            ObscuredPrefs.SetBool(GlobalValue.difficulty, false);
        }

        // Unlike the keys above, the per-session counter is reset to 0 on every launch.
        ObscuredPrefs.SetInt(GlobalValue.gamesPlayedThisSession, 0);

        ObscuredPrefs.Save();
    }
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back/Escape quits the app from any state except Playing.
            if (CurrentState != GameState.Playing)
            {
                Application.Quit();
            }
        }
	}

    public void Play()
    {
        state = GameState.Playing;

        SoundManager.Instance.SwitchToGamePlayLoop();
        // Reset to 1 each game so that didShipLevelUp reports every level reached from 2 upward.
        shipLevel = 1;

        int sessionCount = ObscuredPrefs.GetInt(GlobalValue.gamesPlayedThisSession);
        // This counter is what OnApplicationPause reports as games played this session.
        ObscuredPrefs.SetInt(GlobalValue.gamesPlayedThisSession, sessionCount + 1);
    }

    public void GameOver()
    {
        state = GameState.Dead;

        if(score > HighScore)
        {
            HighScore = score;
        }

        ScoreManager.Instance.saveLastScore(score);

        // The death event goes to the ghost recording only when the social platform is supported
        // and a recording is running.
        if (UnitySocial.SocialCore.isSupported && GhostManager.recording.isRecording)
        {
            Debug.Log("UTDS: GameManager: sending dead event to ghost manager");
            GhostManager.recording.SendEvent("player_death");
        }
        else
        {
            Debug.Log("UTDS: GameManager: either UTDS is not supported or ghostmanager isn't recording so can't send dead event");
        }

        
        MenuManager.instance.GameOver();

    }

    public void Restart()
    {
        ScoreManager.Instance.newGame();
        // Zeroed so that didMusicLevelUp can report again from the first threshold. CurrentState
        // is used here, unlike in Play, so LastGameState records the state before the restart.
        musicLevel = 0;
        GlobalValue.isRestart = true;
        CurrentState = GameState.Playing;
        SceneManager.LoadScene("play");
    }

    public bool hasPlayerPurchasedNoAds()
    {
        return ObscuredPrefs.GetBool(GlobalValue.noAdsPurchasedKey);
    }

    void setUpLocalIOSNotifications()
    {
    }

    void setUpLocalAndroidNotifications()
    {
        UTNotifications.Manager.Instance.ScheduleNotification(System.DateTime.Now.AddDays(1), "Another Space Game", GlobalValue.notificationDayOne, 1);
        UTNotifications.Manager.Instance.ScheduleNotification(System.DateTime.Now.AddDays(3), "Another Space Game", GlobalValue.notificationDayThree, 2);
        UTNotifications.Manager.Instance.ScheduleNotification(System.DateTime.Now.AddDays(7), "Another Space Game", GlobalValue.notificationDaySeven, 3);
    }

    public int GetCurrentMusicLevel()
    {
        int currentScore = Score;

        // Score below 60 gives 0, 60 to 129 gives 1, and 130 and above gives 2. For example, 100
        // gives 1.
        if (currentScore < 60)
        {
            return 0;
        }
        else if(currentScore < 130)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    public string GetCurrentLevel()
    {
        int currentScore = Score;
        // Bounds are 40, 85, 140 and 200, giving "1" to "5"; a score of 140 gives "4". The string
        // is joined into sprite names, and didShipLevelUp parses it back to an int.
        if(currentScore < 40)
        {
            return "1";
        }
        else if(currentScore < 85)
        {
            return "2";
        }
        else if (currentScore < 140)
        {
            return "3";
        }
        else if (currentScore < 200)
        {
            return "4";
        }
        else
        {
            return "5";
        }
    }

    /// <summary>
    /// Maps a shield sprite name to the current level's sprite. For example, "Out_2.3_Dead" becomes
    /// "In_2.3_Dead"; it contains "Dead", so post is "_Dead"; the group-2 match gives stage "3"; at
    /// score 50 the result is "In_2.3_Dead". The level digit in the input is discarded, and only
    /// single digits match the pattern. With no match, stage is empty. A missing key is logged, and
    /// then the indexer throws KeyNotFoundException.
    /// </summary>
    public Sprite GetShieldSpriteForName(string spriteName)
    {
        string debug = "Sprite name was " + spriteName;

        string removeDead = "Dead";
        string pattern = "In_(\\d)\\.(\\d)";
        string replaceOutString = "Out_";
        string replaceInString = "In_";

        System.Text.RegularExpressions.Regex replaceFromOut = new System.Text.RegularExpressions.Regex(replaceOutString);
        spriteName = replaceFromOut.Replace(spriteName, replaceInString);

        string stage = string.Empty;
        string post = string.Empty;

        if(System.Text.RegularExpressions.Regex.IsMatch(spriteName, removeDead))
        {
            post = "_Dead";
        }


        System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(pattern, options);
        System.Text.RegularExpressions.Match m = reg.Match(spriteName);
        
        stage = m.Groups[2].Value;

        string correctSpriteName = "In_" + GetCurrentLevel() + "." + stage + post;

        debug = debug + " - name is now " + correctSpriteName;
        Debug.Log(debug);

        if(!shieldSprites.ContainsKey(correctSpriteName))
        {
            Debug.Log("Error: shieldSprites does not contain key " + correctSpriteName);
        }

        return shieldSprites[correctSpriteName];
    }

    public bool didShipLevelUp()
    {
        // Returns true once per new level: with shipLevel 1 and score 45, the level is 2, so
        // shipLevel becomes 2 and the next call returns false.
        if(shipLevel < int.Parse(GetCurrentLevel()))
        {
            shipLevel = int.Parse(GetCurrentLevel());
            return true;
        }

        return false;
    }

    public bool didMusicLevelUp()
    {
        // Same one-shot pattern as didShipLevelUp, using the music thresholds.
        if(musicLevel < GetCurrentMusicLevel())
        {
            musicLevel = GetCurrentMusicLevel();
            return true;
        }

        return false;
    }

    public void CollectGemsAnimation(int points, Target originatingTarget)
    {
        // No gems are animated during the tutorial.
        if (CurrentState == GameState.Tutorial)
        {
            return;
        }
        float delayTime = 0.05f;
        GameObject gemTarget = GameObject.Find("MainMenu");

        GameObject gemTargetPlaceHolder = GameObject.Find("GemTargetPlaceHolder");

        // If either scene object is missing, the method quits with no animation.
        if(gemTarget == null || gemTargetPlaceHolder == null)
        {
            return;
        }
        
        // One gem per point, each released 0.05s after the previous: 3 points start at 0.05, 0.10
        // and 0.15 seconds.
        for (int i = 0; i < points; i ++)
        {
            GameObject newPoint = GameObject.Instantiate(pointGem, originatingTarget.transform);
            // Spawned at the target, then reparented under MainMenu; SetParent keeps the world
            // position by default, so the gem starts where the target is.
            newPoint.transform.SetParent(gemTarget.transform);
            StartCoroutine(ReleaseTheGem(newPoint, delayTime, gemTargetPlaceHolder.transform));
            delayTime += 0.05f;
        }
    }

    IEnumerator ReleaseTheGem(GameObject point, float delay, Transform target)
    {
        yield return new WaitForSeconds(delay);
        // The pointGem prefab must carry a Point component, or this throws.
        point.GetComponent<Point>().moveTo(target);
    }

    private Vector2 CalculateScreenSizeInWorldCoords()
    {
        Camera theCam = Camera.main;
        // Width and height are the world-space distances between viewport corners at the near clip
        // plane.
        Vector2 bottomLeft = theCam.ViewportToWorldPoint(new Vector3(0, 0, theCam.nearClipPlane));
        Vector2 bottomRight = theCam.ViewportToWorldPoint(new Vector3(1, 0, theCam.nearClipPlane));
        Vector2 topRight = theCam.ViewportToWorldPoint(new Vector3(1, 1, theCam.nearClipPlane));
        float width = (bottomRight - bottomLeft).magnitude;
        float height = (topRight - bottomRight).magnitude;

        return new Vector2(width, height);
    }


    /// <summary>
    /// Runs only while the social platform is supported and a play session is active. A challenge
    /// sends the hard-score event only for BEATMYHARDSCORE and then clears the challenge. Outside a
    /// challenge, that event is sent when the difficulty pref is true. The ghost recording and
    /// replay are then stopped, and the beat-my-score and leaderboard scores go out before the
    /// session ends.
    /// </summary>
    public void endHeyPlaySession()
    {
        if (UnitySocial.SocialCore.isSupported && UnitySocial.PlaySession.isActive)
        {
            //handle challenge mode events first
            if (GlobalValue.isChallengeMode)
            {
                switch (GlobalValue.challengeType)
                {
                    case HeyPlayChallenge.BEATMYHARDSCORE:
                        Debug.Log("UTDS: GameManager: challenge mode: beat my hard score points: " + Score);
                        UnitySocial.PlaySession.SendEvent(GlobalValue.heyPlayBeatMyHardScoreValue,Score);
                        break;
                    case HeyPlayChallenge.BEATMYSCORE:
                    default:
                        break;
                }
                endChallengeState();
            }
            else
            {
                if (ObscuredPrefs.GetBool(GlobalValue.difficulty))
                {
                    Debug.Log("UTDS: GameManager: non-challenge mode: beat my hard score points: " + Score);
                    UnitySocial.PlaySession.SendEvent(GlobalValue.heyPlayBeatMyHardScoreValue, Score);
                }
            }

            if (GhostManager.recording.isRecording)
            {
                // The death event is sent before stopping, so it ends up inside the recording.
                GhostManager.recording.SendEvent("player_death");
                Debug.Log("UTDS: GameManager: ghost manager is recording, stopping and saving payload");
                // The recorded bytes are handed to HandleStopGhostRecording, which stores them as
                // the session payload.
                GhostManager.recording.Stop(HandleStopGhostRecording);
            }
            else
            {
                Debug.Log("UTDS: GameManager: ghost manager NOT recording");
            }

            if (GhostManager.replaying.isReplaying)
            {
                GhostManager.replaying.Stop();
            }

            if (GhostManager.replaying.hasReplayData)
            {
                GhostManager.replaying.Reset();
            }

            UnityEngine.Debug.Log("UTDS: GameManager: sending scores to beat my score and general leaderboard");
            UnitySocial.PlaySession.SendEvent(GlobalValue.heyPlayBeatMyScoreValue, Score);
            UnitySocial.PlaySession.SendEvent(GlobalValue.heyPlayLeaderboardValue, Score);

            UnitySocial.PlaySession.End();

            Debug.Log("UTDS: GameManager: play session ended");
        }
        else
        {
            Debug.Log("UTDS: GameManager: no play session active");
        }
    }

    private void endChallengeState()
    {
        Debug.Log("UTDS: GameManager: ending challenge mode");
        GlobalValue.isChallengeMode = false;
        GlobalValue.challengeType = HeyPlayChallenge.NONE;
    }

    void HandlePayloadStored(string error)
    {
        // A null or empty error string means the payload was stored.
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log("UTDS: GameManager: store payload complete. Error: " + error);
        }
        else
        {
            Debug.Log("UTDS: GameManager: store payload complete.");
        }
    }

    void HandleStopGhostRecording(byte[] data)
    {
        // The replay bytes and recording time are packed under the keys "replay" and "time"; the
        // store result goes to HandlePayloadStored.
        ByteArrayDictionary d = new ByteArrayDictionary();
        d.SetArray("replay", data);
        d.SetFloat("time", GhostManager.recording.currentTime);
        PlaySession.StorePayload(d.ToArray(), HandlePayloadStored);
    }
}
