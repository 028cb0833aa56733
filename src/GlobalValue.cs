/*
 * Holds the game's shared constants and process-wide mutable state in one static class: key names
 * for saved preferences, run-time flags that scripts read and set across scene loads, notification
 * and support texts, social event names, and analytics event keys. The key constants feed the AL
 * table, which Names builds once when the class is first used. That table gives each event key a
 * lower-case name and a colon-separated name for the two analytics services. Because these are
 * static fields rather than scene objects, the flags keep their values when a scene is reloaded
 * and return to their initial values only when the process restarts.
 */
using System.Collections.Generic;
using UnitySocial.Entities;

public static class GlobalValue
{
    // pref keys
    public const string highScoreKey = "highScore";
    public const string lastScoreKey = "lastScore";
    public const string finalScore = "finalScore";
    public const string noAdsPurchasedKey = "noAdsPurchased";
    /// <summary>
    /// TutorialManager sets this to true through ObscuredPrefs.SetBool once its last step is
    /// reached, and saves it straight away.
    /// </summary>
    public const string tutorialComplete = "tutorialComplete";
    public const string difficulty = "difficulty";
    public const string gamesPlayedThisSession = "gamesPlayedThisSession";
    public const string totalGamesPlayed = "totalGamesPlayed";

    // run-time flags
    public static bool isRestart = false;
    public static int continueScore = 0;
    public static bool isSound = true;
    public static bool isMusic = true;
    /// <summary>
    /// Countdown length in seconds that Timer falls back on when TargetManager.instance is null.
    /// Otherwise Timer asks TargetManager for the duration.
    /// </summary>
    public static float timerBase = 2.5f;
    public static bool voluntaryAdShownLastGame = false;
    public static int forcedAdCounter = 0;
    public static int maxGamesBeforeForcedAd = 3;
    public static bool isChallengeMode = false;
    public static GameManager.HeyPlayChallenge challengeType = GameManager.HeyPlayChallenge.NONE;
    /// <summary>
    /// This field and the three below start as null, which means nothing has been assigned since
    /// the process started, so a reader has to allow for null.
    /// </summary>
    public static UnitySocialCredential user = null;
    public static ChallengeOpponent[] opponents = null;
    public static string heyPlayPlayerAvatarURL = null;
    public static string heyPlayOpponentAvatarURL = null;

    // links and texts
    public const string facebookLink = "https://www.example.com/anotherspacegame/facebook";
    public const string storeLink = "https://store.example.com/anotherspacegame";
    public const string privacyURL = "https://www.example.com/anotherspacegame/privacy";
    public const string tosURL = "https://www.example.com/anotherspacegame/terms";
    public const string fbShareLink = "https://www.example.com/anotherspacegame";
    public const string mailTo = "support@example.com";
    /// <summary>
    /// Already percent-encoded (%20 for each space), so it can be placed in a URL query as it is.
    /// </summary>
    public const string mailSubject = "Another%20Space%20Game%20support";
    public const string notificationDayOne = "Your ship is fuelled up. Come back and jump!";
    public const string notificationDayThree = "The planets miss you. Can you beat your high score?";
    public const string notificationDaySeven = "A week in orbit! Come back and play Another Space Game.";
    public const string tenjinAPIKey = "TENJIN_API_KEY_PLACEHOLDER";

    // social events; a leaderboard is named by the event that feeds it
    public const string heyPlayBeatMyScoreValue = "beat_my_score";
    public const string heyPlayBeatMyHardScoreValue = "beat_my_hard_score";
    public const string heyPlayLeaderboardValue = "high_score";
    public const string heyPlayLeaderboardKey = heyPlayLeaderboardValue;

    // analytics event keys
    public const string PLAY_UI_PLAY = "PLAY_UI_PLAY";
    public const string PLAY_UI_VOLUME_ON = "PLAY_UI_VOLUME_ON";
    public const string PLAY_UI_VOLUME_OFF = "PLAY_UI_VOLUME_OFF";
    public const string PLAY_UI_SETTINGS = "PLAY_UI_SETTINGS";
    public const string PLAY_UI_LEADERBOARDS = "PLAY_UI_LEADERBOARDS";
    public const string SETTINGS_UI_HOME = "SETTINGS_UI_HOME";
    public const string SETTINGS_UI_RESTORE = "SETTINGS_UI_RESTORE";
    public const string SETTINGS_UI_MORE_GAMES = "SETTINGS_UI_MORE_GAMES";
    public const string SETTINGS_UI_CREDITS = "SETTINGS_UI_CREDITS";
    public const string SETTINGS_UI_PRIVACY = "SETTINGS_UI_PRIVACY";
    public const string SETTINGS_UI_TOS = "SETTINGS_UI_TOS";
    public const string SETTINGS_UI_TW = "SETTINGS_UI_TW";
    public const string SETTINGS_UI_FB = "SETTINGS_UI_FB";
    public const string SETTINGS_UI_TUTORIAL = "SETTINGS_UI_TUTORIAL";
    public const string SETTINGS_UI_LEVEL_EASY = "SETTINGS_UI_LEVEL_EASY";
    public const string SETTINGS_UI_LEVEL_HARD = "SETTINGS_UI_LEVEL_HARD";
    public const string SETTINGS_UI_VOLUME_ON = "SETTINGS_UI_VOLUME_ON";
    public const string SETTINGS_UI_VOLUME_OFF = "SETTINGS_UI_VOLUME_OFF";
    public const string LEADERBOARDS_UI_HOME = "LEADERBOARDS_UI_HOME";
    public const string LEADERBOARDS_UI_RESET_LOCAL = "LEADERBOARDS_UI_RESET_LOCAL";
    public const string GAME_OVER_UI_LEADERBOARDS = "GAME_OVER_UI_LEADERBOARDS";
    public const string GAME_OVER_UI_PLAY_CONTINUE = "GAME_OVER_UI_PLAY_CONTINUE";
    public const string EVENT_DEATH_SPIKE = "EVENT_DEATH_SPIKE";
    public const string EVENT_DEATH_SPINOUT = "EVENT_DEATH_SPINOUT";
    public const string EVENT_GAMES_PLAYED_SESSION = "EVENT_GAMES_PLAYED_SESSION";
    public const string EVENT_GAMES_PLAYED_TOTAL = "EVENT_GAMES_PLAYED_TOTAL";
    public const string EVENT_NEW_HIGH_SCORE = "EVENT_NEW_HIGH_SCORE";
    public const string EVENT_HIGH_SCORE_NAME_ENTERED = "EVENT_HIGH_SCORE_NAME_ENTERED";
    public const string EVENT_RESET_LOCAL_YES = "EVENT_RESET_LOCAL_YES";
    public const string EVENT_RESET_LOCAL_NO = "EVENT_RESET_LOCAL_NO";
    public const string EVENT_PLAY_FB_SCORE_SHARED = "EVENT_PLAY_FB_SCORE_SHARED";
    public const string EVENT_PLAY_TW_SCORE_SHARED = "EVENT_PLAY_TW_SCORE_SHARED";
    public const string EVENT_GO_FB_SCORE_SHARED = "EVENT_GO_FB_SCORE_SHARED";
    public const string EVENT_GO_TW_SCORE_SHARED = "EVENT_GO_TW_SCORE_SHARED";
    public const string EVENT_UNITY_SOCIAL_CHALLENGE_ACCEPTED = "EVENT_UNITY_SOCIAL_CHALLENGE_ACCEPTED";

    // analytics names of each event key: "UA" (Unity Analytics, the key in lower case) and "GA" (GameAnalytics design event)
    public static Dictionary<string, Dictionary<string, string>> AL = Names(
        PLAY_UI_PLAY, "PlayUI:Play",
        PLAY_UI_VOLUME_ON, "PlayUI:VolumeOn",
        PLAY_UI_VOLUME_OFF, "PlayUI:VolumeOff",
        PLAY_UI_SETTINGS, "PlayUI:Settings",
        PLAY_UI_LEADERBOARDS, "PlayUI:Leaderboards",
        SETTINGS_UI_HOME, "SettingsUI:Home",
        SETTINGS_UI_RESTORE, "SettingsUI:Restore",
        SETTINGS_UI_MORE_GAMES, "SettingsUI:MoreGames",
        SETTINGS_UI_CREDITS, "SettingsUI:Credits",
        SETTINGS_UI_PRIVACY, "SettingsUI:Privacy",
        SETTINGS_UI_TOS, "SettingsUI:TOS",
        SETTINGS_UI_TW, "SettingsUI:Twitter",
        SETTINGS_UI_FB, "SettingsUI:Facebook",
        SETTINGS_UI_TUTORIAL, "SettingsUI:Tutorial",
        SETTINGS_UI_LEVEL_EASY, "SettingsUI:LevelEasy",
        SETTINGS_UI_LEVEL_HARD, "SettingsUI:LevelHard",
        SETTINGS_UI_VOLUME_ON, "SettingsUI:VolumeOn",
        SETTINGS_UI_VOLUME_OFF, "SettingsUI:VolumeOff",
        LEADERBOARDS_UI_HOME, "LeaderboardsUI:Home",
        LEADERBOARDS_UI_RESET_LOCAL, "LeaderboardsUI:ResetLocal",
        GAME_OVER_UI_LEADERBOARDS, "GameOverUI:Leaderboards",
        GAME_OVER_UI_PLAY_CONTINUE, "GameOverUI:PlayContinue",
        EVENT_DEATH_SPIKE, "Death:Spike",
        EVENT_DEATH_SPINOUT, "Death:Spinout",
        EVENT_GAMES_PLAYED_SESSION, "GamesPlayed:Session",
        EVENT_GAMES_PLAYED_TOTAL, "GamesPlayed:Total",
        EVENT_NEW_HIGH_SCORE, "HighScore:New",
        EVENT_HIGH_SCORE_NAME_ENTERED, "HighScore:NameEntered",
        EVENT_RESET_LOCAL_YES, "ResetLocal:Yes",
        EVENT_RESET_LOCAL_NO, "ResetLocal:No",
        EVENT_PLAY_FB_SCORE_SHARED, "ScoreShared:PlayFacebook",
        EVENT_PLAY_TW_SCORE_SHARED, "ScoreShared:PlayTwitter",
        EVENT_GO_FB_SCORE_SHARED, "ScoreShared:GameOverFacebook",
        EVENT_GO_TW_SCORE_SHARED, "ScoreShared:GameOverTwitter",
        EVENT_UNITY_SOCIAL_CHALLENGE_ACCEPTED, "UnitySocial:ChallengeAccepted");

    /// <summary>
    /// Builds AL from a flat argument list of alternating event keys and design event names. For
    /// each pair it stores an inner dictionary whose "UA" entry is the key in lower case and whose
    /// "GA" entry is the given name. For example, PLAY_UI_PLAY with "PlayUI:Play" yields
    /// AL["PLAY_UI_PLAY"]["UA"] == "play_ui_play" and ["GA"] == "PlayUI:Play". Arguments must come
    /// in pairs: an odd count makes the read at i + 1 fall outside the array and throw
    /// IndexOutOfRangeException.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> Names(params string[] keysAndGANames)
    {
        Dictionary<string, Dictionary<string, string>> names = new Dictionary<string, Dictionary<string, string>>();
        // Steps by two so that i always points at a key and i + 1 at its name.
        for (int i = 0; i < keysAndGANames.Length; i += 2)
        {
            string key = keysAndGANames[i];
            names.Add(key, new Dictionary<string, string> { { "UA", key.ToLowerInvariant() }, { "GA", keysAndGANames[i + 1] } });
        }
        return names;
    }
}
