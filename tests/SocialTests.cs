// The game's social paths, run through the host's scenes and commands on the Unity Social stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using GhostPlayerFeature;
using UnitySocial;
using Xunit;

[Collection("World")]
public class SocialTests
{
    // one game from the menu: land `taps` times, let the planet time out, say no to the continue
    // offer, enter the prefilled name when asked, and back to the menu
    static void PlayGame(int taps)
    {
        Harness.Do("click Play");
        for (int i = 0; i < taps; i++)
        {
            Harness.Do("tap", "wait 1");
        }
        EndGame();
    }

    // the planet times out, no continue, the prefilled name entered when asked, back to the menu
    static void EndGame()
    {
        Harness.Do("wait 15");
        // The name prompt shows up only on some games, so its clicks run only when NameSubmit is
        // on screen.
        if (Harness.Screen().Contains("NameSubmit"))
        {
            Harness.Do("click NameSubmit", "click ContinueButton", "wait 3");
        }
    }

    static string[] Column(string screen, string path)
    {
        // Captures the quoted text of the element at the given path.
        string text = Regex.Match(screen, Regex.Escape(path) + ": text=\"(.*)\"").Groups[1].Value;
        return text.Split("\\n", System.StringSplitOptions.RemoveEmptyEntries);
    }

    [Fact]
    public void LaunchSignsInPrefillsTheNameAndShowsTheSocialButtonAfterAGame()
    {
        Harness.Launch();
        Assert.Contains("[social] signed in as Player1234", Harness.Output);
        Assert.Equal("Player1234", GlobalValue.user.username);
        // The quick-match button is hidden until a game has been played.
        Assert.DoesNotContain("utdsQuickMatch", Harness.Screen());

        Harness.Do("click Play", "tap", "wait 1", "wait 15");
        // The name field is filled with "Player", not the full signed-in username.
        Assert.Contains("NameInput: text=\"Player\"", Harness.Screen());

        Harness.Do("click NameSubmit", "click ContinueButton", "wait 3");
        Assert.Contains("StartMenu/utdsQuickMatch: [button]", Harness.Screen());
    }

    [Fact]
    public void GameEndSendsTheScoreEventsEndsTheSessionAndStoresTheGhost()
    {
        Harness.Launch(hard: true);
        PlayGame(1);

        string output = Harness.Output;
        foreach (string name in new[] { "beat_my_hard_score", "beat_my_score", "high_score" })
        {
            // Every one of the three score events carries a value whose first digit is 1–9.
            Assert.Matches(@"\[social\] event " + name + @" [1-9]", output);
        }
        Assert.Contains("[social] session session-1 end", output);
        Assert.Matches(@"\[social\] store payload \d+ bytes for session-1", output);
        Assert.False(PlaySession.isActive);

        byte[] replay = null;
        // The stored payload is a ByteArrayDictionary whose "replay" entry holds the ghost
        // recording. The wait lets the load callback run before the bytes are decoded.
        PlaySession.LoadPayload("session-1", (err, payload) => replay = ByteArrayDictionary.FromArray(payload.data).GetArray("replay"));
        Harness.Do("wait 0.1");
        string[] events = EventEntry.FromByteArray(replay).Select(e => e.eventName).ToArray();
        Assert.Equal("begin", events.First());
        Assert.Equal("end", events.Last());
    }

    [Fact]
    public void LeaderboardTabsListEarlierSessionsRankedWithFormattedNames()
    {
        Harness.Launch();
        PlayGame(1);
        PlayGame(3);
        Harness.Do("click Leaderboards", "wait 1");
        Assert.Contains("GlobalTab: [button]", Harness.Screen());

        Harness.Do("click GlobalTab", "wait 0.1");
        string screen = Harness.Screen();
        // Two games give two entries, listed with the higher score first.
        int[] scores = Column(screen, "Global/Score").Select(int.Parse).ToArray();
        Assert.Equal(2, scores.Length);
        Assert.True(scores[0] > scores[1]);
        Assert.Equal(new[] { "1.", "2." }, Column(screen, "Global/Rank"));
        Assert.Equal(new[] { "Player", "Player" }, Column(screen, "Global/Name"));

        Harness.Do("click SocialTab", "wait 0.1");
        // The friends tab lists the same scores in the same order.
        Assert.Equal(scores.Select(s => s.ToString()), Column(Harness.Screen(), "Friends/Score"));
    }

    [Fact]
    public void QuickMatchReplaysTheStoredGhostOrFailsWithoutAStoredGame()
    {
        Harness.Launch();
        PlayGame(2);
        Harness.Do("click utdsQuickMatch", "wait 0.5");
        // The quick match plays against the first stored session, and the new game runs as
        // session-2.
        Assert.Contains("[social] quick match against session-1", Harness.Output);
        Assert.Contains("Payload has been loaded", Harness.Output);
        Assert.Contains("[social] session session-2 begin (challenge", Harness.Output);
        Assert.True(GlobalValue.isChallengeMode);

        // The first tap of the challenge game starts replaying the stored ghost.
        Harness.Do("tap");
        Assert.True(GhostManager.replaying.isReplaying);
        Harness.Do("wait 1");
        EndGame();
        Assert.Contains("[social] challenge Beat my score ended", Harness.Output);
        Assert.False(GlobalValue.isChallengeMode);

        Harness.Fresh(restart: true); // a new run: the games played are kept, no session is stored
        Harness.Start(null);
        Harness.Do("click utdsQuickMatch", "wait 0.5");
        // With no session stored in this run, quick match fails and the start menu stays, not in
        // challenge mode.
        Assert.Contains("[social] quick match failed", Harness.Output);
        Assert.Contains("StartMenu/Play: [button]", Harness.Screen());
        Assert.False(GlobalValue.isChallengeMode);
    }
}
