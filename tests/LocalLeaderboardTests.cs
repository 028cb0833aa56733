/*
 * Tests LB_Leaderboard's local score list: how a submitted score is placed by rank, where ties go,
 * how the list is read back by a new board and cleared by reset, and when DidGetHighScore reports
 * a high score. Each test starts from Harness.Fresh and builds boards with NewBoard. Ranks passed
 * to the getters start at 1, and empty places read as an empty name and a score of 0.
 */
using UnityEngine;
using Xunit;

[Collection("World")]
public class LocalLeaderboardTests
{
    static LB_Leaderboard NewBoard(int places)
    {
        LB_Leaderboard board = new GameObject("Leaderboard").AddComponent<LB_Leaderboard>();
        board.numberOfScores = places;
        board.SetUpScores();
        return board;
    }

    static void Submit(LB_Leaderboard board, params (string name, int score)[] entries)
    {
        foreach (var (name, score) in entries)
        {
            board.SubmitLocalScore(name, score);
        }
    }

    [Fact]
    public void ScoreIsInsertedAtItsRankAndTheLowestDropped()
    {
        Harness.Fresh();
        LB_Leaderboard board = NewBoard(3);
        // After these three submissions the order is Ann 30, Cid 20, Bob 10.
        Submit(board, ("Ann", 30), ("Bob", 10), ("Cid", 20));
        // Dee's 25 lands at rank 2 and pushes Bob off the three places. Eve's 5 is below the
        // lowest score and is dropped.
        Submit(board, ("Dee", 25), ("Eve", 5));

        Assert.Equal(new[] { "Ann", "Dee", "Cid" }, new[] { board.GetNameAt(1), board.GetNameAt(2), board.GetNameAt(3) });
        Assert.Equal(new[] { 30, 25, 20 }, new[] { board.GetScoreAt(1), board.GetScoreAt(2), board.GetScoreAt(3) });
        Assert.Equal(25f, board.GetScoreAsFloatAt(2));
    }

    [Fact]
    public void EqualScoreGoesBelowTheOneAlreadyListed()
    {
        Harness.Fresh();
        LB_Leaderboard board = NewBoard(3);
        Submit(board, ("Ann", 20), ("Bob", 20));

        Assert.Equal("Ann", board.GetNameAt(1));
        Assert.Equal("Bob", board.GetNameAt(2));
        Assert.Equal(string.Empty, board.GetNameAt(3));
        Assert.Equal(0, board.GetScoreAt(3));
    }

    [Fact]
    public void ListIsKeptInPrefsAndReadBackUntilReset()
    {
        Harness.Fresh();
        Submit(NewBoard(10), ("Ann", 30), ("Bob", 10));

        LB_Leaderboard again = NewBoard(10);
        Assert.Equal("Ann", again.GetNameAt(1));
        Assert.Equal(10, again.GetScoreAt(2));
        Assert.Equal(0, again.GetScoreAt(3));

        again.ResetAllScores();
        LB_Leaderboard afterReset = NewBoard(10);
        Assert.Equal(string.Empty, afterReset.GetNameAt(1));
        Assert.Equal(0, afterReset.GetScoreAt(1));
        // On an empty list 0 does not count as a high score, but 1 does.
        Assert.False(afterReset.DidGetHighScore(0));
        Assert.True(afterReset.DidGetHighScore(1));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(20, false)]
    [InlineData(21, true)]
    [InlineData(60, true)]
    public void HighScoreOnAFullListMustBeatTheLowest(int score, bool expected)
    {
        Harness.Fresh();
        // Full list with a lowest score of 20: a score has to beat it, so 20 fails and 21 passes.
        LB_Leaderboard board = NewBoard(2);
        Submit(board, ("Ann", 50), ("Bob", 20));

        Assert.Equal(expected, board.DidGetHighScore(score));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(-3, false)]
    [InlineData(1, true)]
    public void HighScoreWithAFreePlaceNeedsOnlyAboveZero(int score, bool expected)
    {
        Harness.Fresh();
        // One place is still free, so any score above zero qualifies.
        LB_Leaderboard board = NewBoard(2);
        Submit(board, ("Ann", 50));

        Assert.Equal(expected, board.DidGetHighScore(score));
    }
}
