// The sample screens, run through the host's sample scenes and typed commands.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnitySocial;
using Xunit;

[Collection("World")]
public class SampleScenesTests
{
    public SampleScenesTests()
    {
        Harness.Fresh();
    }

    /// <summary>
    /// Both helpers look for a plain substring anywhere in the screen dump.
    /// </summary>
    static void Shows(string text) => Assert.Contains(text, Harness.Screen());

    static void Hides(string text) => Assert.DoesNotContain(text, Harness.Screen());

    [Fact]
    public void GhostSampleRecordsScoresAndReplaysThemAtTheirTimes()
    {
        Harness.Start("GhostSample");
        Hides("Canvas/Replay:");
        // Begin, then "Add Score" at about 0.5 s and 1.0 s, End at about 1.5 s. Each press adds
        // 10, giving "Score: 20".
        Harness.Do("click Begin", "wait 0.5", "click Add Score", "wait 0.5", "click Add Score", "wait 0.5", "click End", "wait 0.1");
        Shows("RecordingScore: text=\"Score: 20\"");
        Shows("Canvas/Replay: [button]");
        Hides("Add Score");
        // The color of the ReplayEnd image marks the replay state: green (0,180,0) while it runs
        // and red (180,0,0) once it has finished.
        Image end = GameObject.Find("ReplayEnd").GetComponent<Image>();

        Harness.Do("click Replay", "wait 0.2");
        Assert.True(end.color == new Color32(0, 180, 0, 255));
        Shows("ReplayingScore: text=\"Score: 0\"");
        // At about 0.7 s the first recorded score (0.5 s) has been replayed, and at about 1.2 s
        // the second.
        Harness.Do("wait 0.5");
        Shows("ReplayingScore: text=\"Score: 10\"");
        Harness.Do("wait 0.5");
        Shows("ReplayingScore: text=\"Score: 20\"");
        Shows("ReplayingTime: text=\"Time: 1\"");
        // At about 1.8 s the replay has passed the recorded end near 1.5 s.
        Harness.Do("wait 0.6");
        Assert.True(end.color == new Color32(180, 0, 0, 255));
    }

    [Fact]
    public void GettingStartedPlaysASessionAndAQuickMatch()
    {
        Harness.Start("GettingStarted");
        Assert.Contains("Unity Social Initialized, success: True", Harness.Output);
        Hides("End Game");
        Harness.Do("click Start New Game");
        Assert.True(PlaySession.isActive);
        Shows("Canvas/End Game: [button]");
        // A typed command calls the controller's GameRoundEnded with 250, which ends the session
        // and sends the score event.
        Harness.Do("GettingStartedSampleController.GameRoundEnded 250");
        Assert.False(PlaySession.isActive);
        Assert.Contains("[social] event score 250", Harness.Output);
        Hides("End Game");

        Harness.Do("click Start Quickmatch");
        Assert.Contains("Got a challenge!", Harness.Output);
        Assert.True(PlaySession.isActive);
        Shows("Canvas/End Game: [button]");
    }

    [Fact]
    public void ChallengeQuickMatchWaitsForTheServiceAndPlaysAgainstTheScore()
    {
        // The scene is loaded with SceneManager instead of Harness.Start, and OnQuickMatch is
        // called after one frame, when Quick Match is reported unavailable.
        SampleScenes.Register();
        SceneManager.LoadScene("Challenge");
        Engine.Frame();
        Harness.Do("ChallengeSampleController.OnQuickMatch");
        Shows("Warning: text=\"Quick Match is not available\"");
        Harness.Do("click Quick Match");
        // No session has been played yet, so the challenge has nothing to play against and the
        // menu stays.
        Shows("Warning: text=\"Failed to start challenge: no earlier session to play against\"");
        Shows("MainMenu/Start Game");

        // Two presses give "Score: 2", and ending the game stores that session.
        Harness.Do("click Start Game", "click Add Score", "click Add Score");
        Shows("GamePlay/Score: text=\"Score: 2\"");
        Hides("Warning");
        Harness.Do("click End Game");
        Assert.Contains("[social] event score 2", Harness.Output);
        Assert.False(PlaySession.isActive);

        // Now there is an earlier session, so Quick Match begins a new session with the score back
        // at 0.
        Harness.Do("click Quick Match");
        Assert.True(PlaySession.isActive);
        Shows("GamePlay/Score: text=\"Score: 0\"");
    }

    /// <summary>
    /// Returns "Game seed: N" followed by the positions of the active items, after checking that
    /// there are ten items at ten distinct positions.
    /// </summary>
    static string Layout()
    {
        string seed = Regex.Match(Harness.Screen(), "Game seed: \\d+").Value;
        var items = Engine.AllGameObjects.Where(g => g.name == "Item(Clone)" && g.activeInHierarchy)
            .Select(g => g.transform.localPosition.ToString()).ToList();
        Assert.Equal(10, items.Distinct().Count());
        return seed + " " + string.Join(" ", items);
    }

    /// <summary>
    /// Clicks each of the ten items once, then checks that none is left and that the main menu is
    /// back.
    /// </summary>
    static void TapAll()
    {
        Harness.Do(Enumerable.Repeat("click Item(Clone)", 10).ToArray());
        Harness.Do("wait 0.1");
        Hides("Item(Clone)");
        Shows("MainMenu/Start Game");
    }

    [Fact]
    public void SessionPayloadChallengeReplaysTheStoredSeedOrFallsBack()
    {
        Harness.Start("SessionPayload");
        Harness.Do("click Start Game");
        string played = Layout();
        TapAll();
        // A quick match against the game just played reproduces its seed and item layout.
        Harness.Do("click Quick Match", "wait 0.1");
        Assert.Equal(played, Layout());

        TapAll();
        PlaySession.Begin();
        // A session that sends only a "time" event and stores nothing for the challenge to load.
        PlaySession.SendEvent("time", 1e9);
        PlaySession.End();
        Harness.Do("click Quick Match", "wait 0.1");
        Assert.Contains("load payload failed", Harness.Output);
        // Splitting "Game seed: N …" on spaces puts the seed number at index 2, so this compares
        // the two seeds.
        Assert.NotEqual(played.Split(' ')[2], Layout().Split(' ')[2]);
    }

    [Fact]
    public void ItemsListsAClaimedReward()
    {
        Harness.Start("Items");
        // The screen lists each key and value of the claimed reward on its own line, in the
        // dictionary's insertion order.
        SocialCore.onRewardClaimed.Invoke(new Dictionary<string, object> { { "rewardIdentifier", "gold" }, { "amount", 5 } });
        Shows("ItemInfo: text=\"rewardIdentifier: gold\\namount: 5\\n\"");
    }

    [Fact]
    public void CloudSaveKeepsTheNumberAndTheConflictDialogSetsItsPolicy()
    {
        Harness.Start("CloudSave");
        // "quit" and then Fresh with restart: true start a new run on the saved prefs, so Load
        // shows the same number again.
        Harness.Do("click Generate New Number", "click Save", "quit");
        string shown = Regex.Match(Harness.Screen(), "User Data: \\d+").Value;
        Assert.NotEqual("User Data: 0", shown);
        Harness.Fresh(restart: true);
        Harness.Start("CloudSave");
        Harness.Do("click Load");
        Shows(shown);

        ConflictController cc = Object.FindObjectOfType<ConflictController>();
        int raised = 0;
        cc.onResolutionPolicySelected.AddListener(() => raised++);
        Hides("ConflictModal");
        // Each button press sets ResolutionPolicy, closes the modal and raises the event once, so
        // three policies give three calls.
        foreach (var policy in new[] { ConflictController.ConflictPolicy.Remote, ConflictController.ConflictPolicy.Local, ConflictController.ConflictPolicy.Latest })
        {
            Harness.Do("click Show Message");
            Shows("ConflictModal/Use " + policy);
            Harness.Do("click Use " + policy);
            Assert.Equal(policy, cc.ResolutionPolicy);
            Hides("ConflictModal");
        }
        Assert.Equal(3, raised);
    }

    [Fact]
    public void InAppBrowserOpensThePageAndAnswersOnlyAPing()
    {
        Harness.Start("InAppBrowser");
        Harness.Do("click Open Page", "click Clear Cache", "InAppBrowserBridge.onJSCallback Ping", "InAppBrowserBridge.onJSCallback hello");
        Assert.Contains("[browser] open http://www.google.com title=InAppBrowser example", Harness.Output);
        Assert.Contains("[browser] cache cleared", Harness.Output);
        Assert.DoesNotContain("[browser] js", Harness.Output);
        Harness.Do("InAppBrowserBridge.onJSCallback ping");
        Assert.Contains("[browser] js alert('pong!')", Harness.Output);
    }

    [Fact]
    public void LeaderboardKitMenuPlaysAGameAsksANameShowsTheListAndExits()
    {
        Harness.Start("LB_Menu");
        Harness.Do("click Play", "wait 0.1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // The score shown during the game must be the one stored under finalScore once Game Over
        // leads to the name entry.
        int score = int.Parse(Regex.Match(Harness.Screen(), "Canvas/Score: text=\"(\\d+)\"").Groups[1].Value);
        Harness.Do("click Game Over", "wait 0.1");
        Assert.Equal("leaderboards", SceneManager.GetActiveScene().name);
        Assert.Equal(score, ObscuredPrefs.GetInt(GlobalValue.finalScore));
        Shows("EnterName/NameInput");

        // Each part of the test starts from a new world and a new start of the host.
        Harness.Fresh();
        Harness.Start("LB_Menu");
        Harness.Do("click View Leaderboard", "wait 0.1");
        Assert.Equal("ShowLeaderboard", SceneManager.GetActiveScene().name);
        Shows("Local/Rank");
        Hides("NameInput");

        Harness.Fresh();
        Harness.Start("LB_Menu");
        Harness.Do("click Exit");
        Assert.True(Engine.QuitRequested);
    }
}
