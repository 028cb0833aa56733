/*
 * Checks the rules behind play and game over by setting the score, the timer base, the difficulty
 * and the ad state directly, then reading the results from TargetManager, GameManager, the screen
 * and the transcript. The planet timer, the target groups, the levels, the shield sprite names,
 * when a continue is offered and when an interstitial is forced are each tested against a table of
 * boundary cases. UseUp leaves an ad type not ready by showing its loaded ad while the components
 * that would react to it are disabled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that play and game over rest on, through the game's own classes in a fresh world.
[Collection("World")]
public class GameRulesTests
{
    // the loaded ad of that kind is used up while no listener reloads it or acts on its close
    static void UseUp(System.Action show, params Behaviour[] listeners)
    {
        foreach (Behaviour b in listeners)
        {
            // While disabled, these listeners neither reload the ad nor act on its close, so no ad
            // of that type is ready afterwards.
            b.enabled = false;
        }
        show();
        foreach (Behaviour b in listeners)
        {
            b.enabled = true;
        }
    }

    [Theory]
    [InlineData(2.5f, 49, 4.5f)]
    [InlineData(2.5f, 50, 4.5f)]
    [InlineData(2.5f, 75, 3.5f)]
    [InlineData(2.5f, 100, 2.5f)]
    [InlineData(2.5f, 101, 2.5f)]
    [InlineData(1f, 75, 2f)]
    public void TimerDurationFallsAcrossTheScoreRangeFromTheTimerBase(float timerBase, int score, float seconds)
    {
        Harness.Fresh();
        // Set between Fresh and Start, so the started world uses this base.
        GlobalValue.timerBase = timerBase;
        Harness.Start(null);
        GameManager.Score = score;
        // The timer falls by 2 s over scores 50 to 100 and is clamped outside that range. For
        // example, base 2.5 at score 75 gives 3.5, and base 1 at 75 gives 2.
        Assert.Equal(seconds, TargetManager.instance.getTimerDuration(), 3);
    }

    [Theory]
    [InlineData(15, false, "Group1")]
    [InlineData(16, false, "Group2")]
    [InlineData(35, false, "Group2")]
    [InlineData(36, false, "Group3")]
    [InlineData(55, false, "Group3")]
    [InlineData(56, false, "Group4")]
    [InlineData(80, false, "Group4")]
    [InlineData(81, false, "Free")]
    [InlineData(0, true, "Free")]
    public void SpawnedTargetsComeFromTheGroupForScoreAndDifficulty(int score, bool hard, string group)
    {
        Harness.Launch(hard);
        // continueScore makes Play start at this score, so the targets spawned first match its
        // group.
        GlobalValue.continueScore = score;
        Harness.Do("click Play", "wait 0.2");
        Assert.Equal(score, GameManager.Score);
        string[] spawned = GameObject.Find("Contain Targets").GetComponentsInChildren<Target>().Select(t => t.name).ToArray();
        Assert.Equal(TargetManager.instance.maxTargets, spawned.Length);
        // Groups change at 16, 36, 56 and 81, and in hard mode every target comes from Free.
        Assert.All(spawned, name => Assert.StartsWith(group, name));
    }

    [Theory]
    [InlineData(39, "1", 0)]
    [InlineData(40, "2", 0)]
    [InlineData(59, "2", 0)]
    [InlineData(60, "2", 1)]
    [InlineData(84, "2", 1)]
    [InlineData(85, "3", 1)]
    [InlineData(129, "3", 1)]
    [InlineData(130, "3", 2)]
    [InlineData(139, "3", 2)]
    [InlineData(140, "4", 2)]
    [InlineData(199, "4", 2)]
    [InlineData(200, "5", 2)]
    public void LevelAndMusicLevelRiseAtTheirScores(int score, string level, int musicLevel)
    {
        Harness.Fresh();
        // Only Fresh is used, so the level methods read the score with no scene started.
        GameManager.Score = score;
        Assert.Equal(level, GameManager.Instance.GetCurrentLevel());
        Assert.Equal(musicLevel, GameManager.Instance.GetCurrentMusicLevel());
    }

    [Theory]
    [InlineData(39, "In_1.2", "In_1.3_Dead")]
    [InlineData(40, "In_2.2", "In_2.3_Dead")]
    [InlineData(200, "In_5.2", "In_5.3_Dead")]
    public void ShieldSpritesAreNamedForTheLevel(int score, string shield, string spikes)
    {
        Harness.Launch();
        GameManager.Score = score;
        Assert.Equal(shield, TargetManager.instance.GetShieldNameForLevelTypeAndSize("In", "2"));
        Assert.Equal(spikes, TargetManager.instance.GetShieldNameForLevelTypeAndSize("Dead", "3"));
        // A name requested for level 1 comes back as the sprite for the current level.
        Assert.Equal(shield, GameManager.Instance.GetShieldSpriteForName("Out_1.2").name);
        Assert.Equal(spikes, GameManager.Instance.GetShieldSpriteForName("In_1.3_Dead").name);
    }

    [Theory]
    [InlineData(true, false, false, true)]
    [InlineData(true, true, false, false)]
    [InlineData(false, false, false, false)]
    [InlineData(true, false, true, false)]
    public void ContinueIsOfferedOnlyWithAVideoReadyAndNoneWatched(bool ready, bool voluntary, bool continued, bool offered)
    {
        Harness.Launch();
        Harness.Do("click Play");
        if (!ready)
        {
            // Showing the loaded video with these listeners disabled leaves no rewarded video
            // ready.
            UseUp(() => Tapdaq.AdManager.ShowRewardVideo("rewarded-video"), AdsManager.Instance, MenuManager.instance);
        }
        GlobalValue.voluntaryAdShownLastGame = voluntary;
        GameManager.GameContinued = continued;
        Harness.Do("Player.DeathComesForUsAll", "wait 2");
        Assert.Equal(offered, Harness.Screen().Contains("MainMenu/ContinuePopUp/Yes: [button]"));
        // Whenever the continue is not offered, the "Game over" voice plays instead.
        Assert.Equal(!offered, Harness.Output.Contains("[audio] VO_Game over"));
    }

    [Theory]
    [InlineData(0, false, true, true)]
    [InlineData(-1, false, true, false)]
    [InlineData(0, true, true, false)]
    [InlineData(0, false, false, false)]
    public void ForcedInterstitialAfterEnoughGamesResetsTheCounter(int gamesOverMax, bool voluntary, bool ready, bool shown)
    {
        Harness.Launch();
        Harness.Do("click Leaderboards", "wait 0.1");
        LB_StandardHighScores screen = Object.FindObjectOfType<LB_StandardHighScores>();
        if (!ready)
        {
            UseUp(() => Tapdaq.AdManager.ShowInterstitial("interstitial"), screen);
        }
        // The ad is due only when the counter has reached the maximum; one game short (-1) shows
        // nothing.
        int counter = GlobalValue.maxGamesBeforeForcedAd + gamesOverMax;
        GlobalValue.forcedAdCounter = counter;
        GlobalValue.voluntaryAdShownLastGame = voluntary;
        string printed = Harness.Run("click ContinueButton", "wait 0.1");
        Assert.Equal(shown, printed.Split('\n').Contains("[ad] interstitial interstitial"));
        // Only a shown interstitial resets the counter; otherwise the counter keeps its value and
        // the game still goes to play.
        Assert.Equal(shown ? 0 : counter, GlobalValue.forcedAdCounter);
        Assert.Equal("play", Harness.Scene);
    }
}
