/*
 * Tests that drive whole games through Harness: Launch starts the game, Do runs typed commands
 * such as clicks, taps and waits, Run returns the text those commands print, and Screen and Scene
 * report what is on view. Scores, the continue popup, leaderboards, settings and pause are checked
 * against that printed text, the screen dump, GameManager and GlobalValue state and ObscuredPrefs
 * values. Prefs outlive "quit" followed by Launch(restart: true), which is how saved scores are
 * checked after a restart. The shared "World" collection keeps xUnit from running these classes in
 * parallel, since they all use one game world.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// Game over, continue, leaderboards, settings and pause, through the host's scenes and typed commands.
[Collection("World")]
public class GameOverTests
{
    // plays from the menu, lands until points are scored, then waits on that planet for the
    // time-out death and the continue popup (a rewarded video is ready after launch)
    static int ScoreAndTimeOut()
    {
        // Each tap is followed by 1.5 s to land, for at most 10 tries; the loop stops on the first
        // landing that scores, so the ship sits on that planet.
        Harness.Do("wait 0.5", "click Play");
        for (int i = 0; i < 10 && GameManager.Score == 0; i++)
        {
            Harness.Do("tap", "wait 1.5");
        }
        int score = GameManager.Score;
        Assert.True(score > 0);
        // With the default timer base a low score gives the planet about 4.5 s, so 7 s without a
        // tap always ends in the time-out death.
        Harness.Do("wait 7");
        Assert.Equal(GameManager.GameState.Dead, GameManager.CurrentState);
        return score;
    }

    static string Countdown()
    {
        // Group 1 is the quoted text of the countdown line in the screen dump, or an empty string
        // when the popup is not on screen.
        return Regex.Match(Harness.Screen(), "ContinuePopUp/Countdown: text=\"(.*)\"").Groups[1].Value;
    }

    [Fact]
    public void GameOverSavesScoresOffersContinueThenNameEntryOrGameOver()
    {
        Harness.Launch();
        int score = ScoreAndTimeOut();
        // Both the high score and the last score are saved at the death, before the player answers
        // the popup.
        Assert.Equal(score, ObscuredPrefs.GetInt(GlobalValue.highScoreKey));
        Assert.Equal(score, ObscuredPrefs.GetInt(GlobalValue.lastScoreKey));
        string countdown = Countdown();
        Harness.Do("wait 1");
        // One second later the text has changed, so the countdown is ticking, and it is drawn as
        // sprite markup rather than plain digits.
        Assert.NotEqual(countdown, Countdown());
        Assert.StartsWith("<sprite=", Countdown());

        // continued once, the next death offers no continue: a new local high score asks a name
        Harness.Do("click Yes", "wait 0.5", "tap", "wait 7");
        // Continuing kept the score and added one more landing, which beat the saved best, so the
        // name entry opens instead of the popup.
        Assert.Equal("leaderboards", Harness.Scene);
        Assert.Contains("Leaderboards/EnterName/NameInput", Harness.Screen());
        int best = GameManager.Score;

        // Quitting and relaunching keeps the prefs, so the new best is read back as both the high
        // score and the last score.
        Harness.Do("quit");
        Harness.Launch(restart: true);
        Assert.Equal(best, ScoreManager.Instance.getHighScore());
        Assert.Equal(best, ObscuredPrefs.GetInt(GlobalValue.lastScoreKey));

        // no new high score: "Game over" and back to the menu
        Harness.Do("click Play", "Player.DeathComesForUsAll", "wait 2", "click Yes", "wait 0.5");
        string over = Harness.Run("Player.DeathComesForUsAll", "wait 2");
        Assert.Contains("[audio] VO_Game over", over);
        Assert.DoesNotContain("pop up displayed", over);
        Assert.Contains("MainMenu/StartMenu/Play: [button]", Harness.Screen());
        Assert.Equal(best, ObscuredPrefs.GetInt(GlobalValue.highScoreKey));
        // The last score is the 0 of that final game, while the best score stays as it was.
        Assert.Equal(0, ObscuredPrefs.GetInt(GlobalValue.lastScoreKey));
    }

    [Theory]
    [InlineData("click Yes")]
    [InlineData("click No")]
    [InlineData("wait 7.5")]
    public void ContinueYesRestartsWithTheScoreNoOrTimeOutEndsTheGame(string answer)
    {
        Harness.Launch();
        int score = ScoreAndTimeOut();
        bool yes = answer == "click Yes";
        // Set to true before No or a time-out, so the assertion at the end shows that the end of
        // the game cleared it; Yes leaves it false and it is not checked.
        GlobalValue.isRestart = !yes; // the end of the game clears it
        string shown = Harness.Run(answer, "wait 0.5");
        // Only Yes plays the rewarded video, and the game then resumes with the score it had.
        Assert.Equal(yes, shown.Contains("[ad] rewarded video rewarded-video"));
        if (yes)
        {
            Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
            Assert.Equal(score, GameManager.Score);
            Assert.Contains("MainMenu/UI/Score: text=\"" + ScoreManager.Instance.getScoreInTMSprite(score) + "\"", Harness.Screen());
        }
        else
        {
            Assert.Equal("leaderboards", Harness.Scene);
            Assert.False(GlobalValue.isRestart);
            // Both No and the time-out reach the leaderboards, but only a click plays the click
            // sound.
            Assert.Equal(answer == "click No", shown.Contains("[audio] sfx_click")); // no click when the time runs out
        }
    }

    [Fact]
    public void LeaderboardsTakeNamesRankThemShareAndForceAnAdAfterEnoughGames()
    {
        Harness.Launch();
        GlobalValue.user = null; // not signed in: no social name to prefill
        int first = ScoreAndTimeOut();
        // No continue, so the leaderboard opens and the first score is entered under the typed
        // name.
        Harness.Do("click No", "wait 0.5", "LB_StandardHighScores.playerNameInputField = Ace", "click NameSubmit");
        Assert.Contains("Local/Name: text=\"Ace\\n", Harness.Screen());
        Assert.Contains("Local/Score: text=\"" + first + "\\n", Harness.Screen());
        // The first finished game is not enough for a forced interstitial.
        Assert.DoesNotContain("[ad] interstitial", Harness.Run("click ContinueButton", "wait 0.5"));
        Assert.Equal("play", Harness.Scene);

        int second = ScoreAndTimeOut();
        Harness.Do("click No", "wait 0.5");
        // The field is filled in with the last name entered.
        Assert.Contains("EnterName/NameInput: text=\"Ace\"", Harness.Screen());
        Harness.Do("LB_StandardHighScores.playerNameInputField =", "click NameSubmit");
        // An empty name is saved as the default name, and rows are ranked by score, highest first.
        // For example, if second is 12 and first is 8, the default name comes before Ace.
        string names = second > first ? "Anon E. Mouse\\nAce\\n" : "Ace\\nAnon E. Mouse\\n";
        Assert.Contains("Local/Name: text=\"" + names, Harness.Screen());
        string shared = Harness.Run("click ShareTwitter", "click ShareFacebook", "click ResetLeaderboard");
        Assert.Contains("[share] twitter", shared);
        Assert.Contains("[share] facebook", shared);
        Assert.Contains("[analytics] leaderboards_ui_reset_local", shared);
        Harness.Do("click ContinueButton");

        // Two finished games leave the counter one short of the maximum, so finishing the third
        // game forces the interstitial and sets the counter back to 0.
        Assert.Equal(GlobalValue.maxGamesBeforeForcedAd - 1, GlobalValue.forcedAdCounter);
        ScoreAndTimeOut();
        Harness.Do("click No", "wait 0.5", "click NameSubmit");
        Assert.Contains("[ad] interstitial interstitial", Harness.Run("click ContinueButton", "wait 0.5"));
        Assert.Equal("play", Harness.Scene);
        Assert.Equal(0, GlobalValue.forcedAdCounter);
    }

    [Fact]
    public void SettingsButtonsDoTheirWork()
    {
        Harness.Launch();
        Harness.Do("click Settings", "wait 0.1");
        // Easy is the default, so a single Difficulty click switches to hard and a single Sound
        // click turns the sound off.
        Assert.Contains("Difficulty: sprite=difficulty_easy", Harness.Screen());
        string done = Harness.Run("click Difficulty", "click Sound", "click MoreGames", "click Privacy", "click Terms",
            "click Twitter", "click Facebook", "click Support", "click Restore");
        Assert.True(ObscuredPrefs.GetBool(GlobalValue.difficulty));
        Assert.False(GlobalValue.isSound);
        Assert.Contains("Difficulty: sprite=difficulty_hard", Harness.Screen());
        Assert.Contains("Sound: sprite=sound_off", Harness.Screen());
        foreach (string line in new[] { "[analytics] settings_ui_level_hard", "[analytics] settings_ui_volume_off",
            "[ad] more apps", "[browser] open " + GlobalValue.privacyURL, "[browser] open " + GlobalValue.tosURL,
            "[url] twitter:///user?screen_name=pelneza", "[url] fb://page/pelneza",
            "[url] mailto:" + GlobalValue.mailTo, "[analytics] settings_ui_restore" })
        {
            Assert.Contains(line, done);
        }

        // The debug time-out is saved as timerBase, and Back returns from the debug screen to the
        // settings screen.
        Harness.Do("click Debug", "SettingsScene.timeoutInputField = 1.5", "click SaveTimeout", "click Back");
        Assert.Equal(1.5f, GlobalValue.timerBase);
        Assert.Contains("SettingsScreen/Debug: [button]", Harness.Screen());
        Assert.DoesNotContain("DebugScreen", Harness.Screen());
        Harness.Do("click Credits", "wait 0.1");
        Assert.Equal("credits", Harness.Scene);
        Harness.Do("click Back", "wait 0.1");
        Assert.Contains("[analytics] settings_ui_home", Harness.Run("click Close", "wait 0.1"));
        Assert.Contains("MainMenu/StartMenu/Play: [button]", Harness.Screen());

        // The saved start score begins a game at 42. Below 50 the timer is the base plus 2, so
        // with base 1.5 the timer is 3.5 s.
        Harness.Do("click Settings", "wait 0.1", "click Debug", "SettingsScene.startScoreInputField = 42", "click SaveStartScore", "wait 0.1");
        Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);
        Assert.Equal(42, GameManager.Score);
        Assert.Equal(3.5f, TargetManager.instance.getTimerDuration(), 3);
    }

    [Fact]
    public void PauseSendsGamesPlayedAndResumeReconnects()
    {
        Harness.Launch();
        // The first launch counts one game; after the restart the new game makes two in total but
        // only one in this session.
        Harness.Do("click Play", "quit");
        Harness.Launch(restart: true);
        Harness.Do("click Play");
        string paused = Harness.Run("pause");
        Assert.Contains("[analytics] event_games_played_session {value=1}", paused);
        Assert.Contains("[analytics] event_games_played_total {value=2}", paused);
        Assert.Contains("[analytics] tenjin connect", Harness.Run("resume"));
    }
}
