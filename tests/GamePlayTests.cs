/*
 * Tests that run the game through typed commands, starting either from Fresh and Start on a given
 * scene or from Launch with the tutorial done, and then check the transcript (Harness.Output), the
 * screen dump, the prefs and the live objects. Launch, the menu, the tutorial, scoring, level-ups
 * and every kind of death are covered. Outcomes that depend on when the player taps, such as
 * bounces and spike deaths, are found by GameWhere, which replays games with a fixed sequence of
 * tap delays until a predicate matches the transcript.
 */
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using UnityEngine;
using Xunit;

// The game run from the host's start with typed commands: launch, menu, tutorial, play and deaths.
[Collection("World")]
public class GamePlayTests
{
    // a launch with the tutorial done (and hard difficulty if asked), then Play
    static void NewGame(bool hard = false)
    {
        Harness.Launch(hard);
        Harness.Do("click Play");
    }

    // Games with different tap timings (each jump a short pause after the last, far below the
    // planet's time-out) until one's transcript shows the marker; that transcript.
    static string GameWith(string marker, bool hard = false)
    {
        // When no game matches, the returned message lacks every marker the caller checks, so the
        // caller's later Assert.Contains fails and shows that message.
        return GameWhere(output => output.Contains(marker), hard) ?? "no game with " + marker;
    }

    static string GameWhere(System.Func<string, bool> found, bool hard = false)
    {
        // At most 60 games; each attempt calls NewGame, so the game restarts from a new launch.
        for (int attempt = 0; attempt < 60; attempt++)
        {
            NewGame(hard);
            // At most 8 jumps, and the loop stops early once the game leaves the Playing state.
            for (int jump = 0; jump < 8 && GameManager.CurrentState == GameManager.GameState.Playing; jump++)
            {
                // The delay stays between 0.2 and 1.15 s. For example, attempt 1 and jump 2 give
                // (7 + 6) % 20 = 13, so 0.2 + 0.65 = 0.85 s.
                float pause = 0.2f + (attempt * 7 + jump * 3) % 20 * 0.05f;
                // The invariant culture keeps a dot as the decimal separator in the typed command.
                Harness.Do("wait " + pause.ToString(CultureInfo.InvariantCulture), "tap", "wait 1.6");
            }
            if (found(Harness.Output))
            {
                return Harness.Output;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts the lines of the text that contain part, not the total number of matches.
    /// </summary>
    static int Count(string text, string part) => text.Split('\n').Count(l => l.Contains(part));

    [Fact]
    public void LaunchSetsUpPrefsSoundAdsAndAnalyticsAndLaterTheReminders()
    {
        Harness.Fresh();
        Harness.Start();
        // After 3.5 s of startup, the sprite lookup command prints its result to the transcript.
        Harness.Do("wait 3.5", "GameManager.GetShieldSpriteForName In_1.2_Dead");

        // The first start writes all four keys to the prefs.
        foreach (string key in new[] { GlobalValue.highScoreKey, GlobalValue.lastScoreKey, GlobalValue.tutorialComplete, GlobalValue.difficulty })
        {
            Assert.True(PlayerPrefs.HasKey(key), key);
        }
        string output = Harness.Output;
        Assert.Contains("GameManager.GetShieldSpriteForName = In_1.2_Dead", output);
        Assert.Contains("[audio] VO_welcome", output);
        Assert.Contains("[audio] music_menu_1", output);
        Assert.Contains("TapDaq: ad available REWARD_AD", output);
        Assert.Contains("TapDaq: ad available INTERSTITIAL", output);
        Assert.Contains("[analytics] tenjin connect", output);
        // A fresh install with no games played schedules no reminders.
        Assert.DoesNotContain("[notification]", output);

        // three games played, kept in the prefs: the next run schedules the reminders
        ObscuredPrefs.SetInt(GlobalValue.totalGamesPlayed, 3);
        Harness.Do("quit");
        Harness.Fresh(restart: true);
        Harness.Start();
        Assert.Equal(3, Count(Harness.Output, "[notification]"));
    }

    [Fact]
    public void MenuTogglesSoundOpensLinksAndScreensAndBackQuitsOnlyOutsideAGame()
    {
        Harness.Fresh();
        Harness.Start();
        Harness.Do("click Sound");
        Assert.Contains("MainMenu/StartMenu/Sound: sprite=sound_off", Harness.Screen());
        Assert.False(GlobalValue.isSound);
        Harness.Do("click Sound", "click Facebook", "click Store", "click Rate");
        Assert.Contains("MainMenu/StartMenu/Sound: sprite=sound_on", Harness.Screen());
        string output = Harness.Output;
        Assert.Contains("[url] " + GlobalValue.facebookLink, output);
        Assert.Contains("[url] " + GlobalValue.storeLink, output);
        // Rate opens the store page built from this app's identifier.
        Assert.Contains("[url] market://details?id=" + Application.identifier, output);

        Harness.Do("click Leaderboards", "wait 0.1");
        Assert.Equal("leaderboards", Harness.Scene);
        Harness.Do("click ContinueButton", "wait 0.1", "click Settings", "wait 0.1");
        Assert.Equal("settings", Harness.Scene);
        Harness.Do("click Close", "wait 0.1");
        Assert.Equal("play", Harness.Scene);
        // In the menu the back command returns false; in a game it returns true and does not
        // request a quit.
        Assert.False(GameHost.Execute("back"));

        NewGame();
        Assert.True(GameHost.Execute("back"));
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void FirstPlayRunsTheTutorialThroughADeathIntoTheGame()
    {
        Harness.Fresh();
        Harness.Start();
        Harness.Do("click Play", "wait 0.1");
        Assert.Equal("tutorial", Harness.Scene);

        Harness.Do("tap", "wait 1.5", "wait 5");    // landed, then stayed until the planet shrank
        Assert.Contains("[audio] sfx_timeoutDeath", Harness.Output);
        // The time-out death shows the explosion and hides the ship; 3 s later the tutorial puts
        // the ship back instead of ending the game.
        Assert.Contains("DeadFx(Clone): sprite=explosion", Harness.Screen());
        Assert.DoesNotContain("Ship/ShipSprite", Harness.Screen());
        Harness.Do("wait 3");
        Assert.Contains("Ship/ShipSprite", Harness.Screen());

        // Up to 10 more jumps, stopping as soon as the tutorial hands over to the play scene.
        for (int i = 0; i < 10 && Harness.Scene == "tutorial"; i++)
        {
            Harness.Do("tap", "wait 1.5");
        }
        Assert.Equal("play", Harness.Scene);
        Assert.True(ObscuredPrefs.GetBool(GlobalValue.tutorialComplete));
        Assert.Equal(GameManager.GameState.Playing, GameManager.CurrentState);

        // out of bounds before any planet was caught: the ship comes back to its start and stays there
        Harness.Fresh();
        Harness.Start("tutorial");
        Player ship = Object.FindObjectOfType<Player>();
        Vector3 start = ship.transform.position;
        // Moving the first tutorial planet far to the right makes the jump miss and fly out of
        // bounds.
        GameObject.Find("Step1").transform.position = new Vector3(100f, start.y, 0f);
        Harness.Do("wait 0.1", "tap", "wait 1");
        Assert.Contains("[audio] sfx_bounceDeath", Harness.Output);
        Harness.Do("wait 2.5");
        Assert.True(ship.enabled);
        Assert.Contains("Ship/ShipSprite", Harness.Screen());
        // The ship comes back at rest, exactly where it started.
        Assert.Equal(Vector2.zero, ship.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(start, ship.transform.position);

        Harness.Fresh();
        Harness.Start("settings");
        // Choosing the tutorial again from settings clears the completed flag.
        Harness.Do("click Tutorial", "wait 0.1");
        Assert.Equal("tutorial", Harness.Scene);
        Assert.False(ObscuredPrefs.GetBool(GlobalValue.tutorialComplete));
    }

    [Fact]
    public void PlayScoresLandingsSpawnsTargetsAndRaisesLevels()
    {
        NewGame();
        float cameraY = Camera.main.transform.position.y;
        Harness.Do("tap", "wait 0.7");
        // A landing spawns a point gem.
        Assert.Contains("MainMenu/PointGem(Clone): sprite=gem", Harness.Screen());
        Harness.Do("wait 1", "TargetManager.getTimerDuration");
        Assert.Contains("UTDS: Target: sending score event", Harness.Output);
        // At a low score the planet timer is 4.5 s, which is the default base plus 2.
        Assert.Contains("TargetManager.getTimerDuration = 4.5", Harness.Output);
        Assert.True(GameManager.Score > 0);
        Assert.Contains("MainMenu/UI/Score: text=\"" + ScoreManager.Instance.getScoreInTMSprite(GameManager.Score) + "\"", Harness.Screen());
        // Seven planets are on screen, all drawn from Group1 at this score.
        Assert.Equal(7, Count(Harness.Screen(), "/Circle: sprite=planet"));
        Assert.Equal(Count(Harness.Screen(), "Contain Targets/"), Count(Harness.Screen(), "Contain Targets/Group1"));
        // The camera follows the ship upward after the landing.
        Assert.True(Camera.main.transform.position.y > cameraY + 2);
        Assert.True(Object.FindObjectOfType<Timer>().transform.localScale.x < 1f);
        Assert.DoesNotContain("StartPlanet", Harness.Screen());

        // a bounce off a shield: the ship goes back to its planet and plays on
        Assert.NotNull(GameWhere(output => output.Split("[audio] sfx_bounce_").Skip(1).Any(after =>
        {
            // For each bounce, everything up to the next jump must have no death, landing or
            // score. If no jump follows, the "Death" placeholder makes that bounce fail.
            int jump = after.IndexOf("[audio] sfx_jump");
            string between = jump > 0 ? after.Substring(0, jump) : "Death";
            return !between.Contains("Death") && !between.Contains("sfx_land") && !between.Contains("score event");
        })));

        NewGame(hard: true);
        Harness.Do("wait 0.2");
        // In hard mode every target comes from the Free group, even at score 0.
        Assert.Contains("Contain Targets/Free", Harness.Screen());
        Assert.DoesNotContain("Contain Targets/Group", Harness.Screen());

        // the debug start score restarts the game at 60: ship and music level up, level 2 shields
        Harness.Fresh();
        ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, true);
        Harness.Start("settings");
        Harness.Do("click Debug", "SettingsScene.startScoreInputField = 60", "click SaveStartScore", "wait 0.5");
        Assert.Equal(60, GameManager.Score);
        Assert.Contains("[audio] music_game_2", Harness.Output);
        // At 60 the shields use level 2 sprites and the ship animator is at level 2.
        Assert.Contains("RotateLeft: sprite=In_2.", Harness.Screen());
        Assert.Equal(2, Object.FindObjectOfType<Player>().GetComponent<Animator>().GetInteger("ShipLevel"));

        // with the sound off the next level's music stays silent
        Harness.Fresh();
        ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, true);
        Harness.Start("settings");
        Harness.Do("click Sound", "click Debug", "SettingsScene.startScoreInputField = 60", "click SaveStartScore", "wait 0.5");
        Assert.Equal(60, GameManager.Score);
        Assert.DoesNotContain("[audio] music_game_", Harness.Output);
    }

    [Fact]
    public void EachDeathEndsTheGameWithItsSoundAndEffect()
    {
        NewGame();
        // No second tap, so the planet's timer runs out.
        Harness.Do("tap", "wait 1.5", "wait 5");
        Assert.Contains("[audio] sfx_timeoutDeath", Harness.Output);
        Assert.Equal(GameManager.GameState.Dead, GameManager.CurrentState);
        Assert.Contains("DeadFx(Clone): sprite=explosion", Harness.Screen());

        // Only hard games are searched for a spike death.
        string spike = GameWith("[audio] sfx_spikeDeath", hard: true);
        Assert.Contains("[analytics] event_death_spike", spike);
        Assert.Contains("DeadFx(Clone): sprite=explosion", Harness.Screen());

        string spinOut = GameWith("[audio] sfx_bounceDeath");
        Assert.Contains("[analytics] event_death_spinout", spinOut);
        Assert.Contains("DeadFx(Clone): sprite=explosion", Harness.Screen());

        // hang time: the ship flies on into nothing after a bounce (no jump waits long enough to time out)
        string hangTime = GameWith("[audio] sfx_timeoutDeath");
        Assert.Contains("[audio] sfx_bounce_", hangTime);
        // There is exactly one time-out death line, so the ship did not time out on a planet
        // earlier.
        Assert.Equal(1, Count(hangTime, "[audio] sfx_timeoutDeath"));
        Assert.Equal(GameManager.GameState.Dead, GameManager.CurrentState);
        Harness.Do("wait 1");
        Assert.Contains("DeadFx(Clone): sprite=explosion", Harness.Screen());
    }
}
