/*
 * Keeps a fixed-length local top list in two parallel arrays, best first, loaded from
 * ObscuredPrefs the first time a method needs them. SubmitLocalScore inserts a score at its place,
 * pushes lower entries down and drops the last one; Save then writes every place back and flushes.
 * The getters take ranks counted from 1. CheckScores and ResetAllScores rebuild the arrays
 * directly instead of going through Load.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The local top list, kept in ObscuredPrefs as "LB_name_1".."LB_score_1".. (rank 1 is the best).
/// An empty place has the name "" and the score 0.
/// </summary>
public class LB_Leaderboard : MonoBehaviour
{
    public int numberOfScores = 10;
    public int maxNameLength = 18;

    private string[] names;
    private int[] scores;

    public void SetUpScores()
    {
        names = new string[numberOfScores];
        scores = new int[numberOfScores];
        for (int i = 0; i < numberOfScores; i++)
        {
            names[i] = ObscuredPrefs.GetString("LB_name_" + (i + 1));
            scores[i] = ObscuredPrefs.GetInt("LB_score_" + (i + 1));
        }
    }

    public void CheckScores()
    {
        SetUpScores();
    }

    // a free place holds 0, so any score above 0 gets in while one remains
    public bool DidGetHighScore(int score)
    {
        // GetScoreAt(numberOfScores) is the lowest kept score, so a score equal to it does not
        // qualify. This matches SubmitLocalScore, which ranks a tie below the existing entry.
        return score > 0 && score > GetScoreAt(numberOfScores);
    }

    public void SubmitLocalScore(string name, int score)
    {
        Load();
        int rank = 0;
        // Skips every score greater than or equal to the new one. With 50, 30, 30, 0 and a new 30,
        // rank stops at index 3, the fourth place.
        while (rank < numberOfScores && scores[rank] >= score)
        {
            rank++;
        }
        if (rank == numberOfScores)
        {
            return;
        }
        // Copies from the bottom up so that each entry is moved before the one above overwrites
        // it, and the entry in the last place is lost.
        for (int i = numberOfScores - 1; i > rank; i--)
        {
            names[i] = names[i - 1];
            scores[i] = scores[i - 1];
        }
        names[rank] = name;
        scores[rank] = score;
        Save();
    }

    public string GetNameAt(int rank)
    {
        Load();
        // Rank 1 is index 0, so a rank of 0 or above numberOfScores throws
        // IndexOutOfRangeException.
        return names[rank - 1];
    }

    public int GetScoreAt(int rank)
    {
        Load();
        return scores[rank - 1];
    }

    public float GetScoreAsFloatAt(int rank)
    {
        return GetScoreAt(rank);
    }

    public void ResetAllScores()
    {
        names = new string[numberOfScores];
        scores = new int[numberOfScores];
        for (int i = 0; i < numberOfScores; i++)
        {
            names[i] = string.Empty;
        }
        Save();
    }

    private void Load()
    {
        if (names == null)
        {
            SetUpScores();
        }
    }

    private void Save()
    {
        for (int i = 0; i < numberOfScores; i++)
        {
            ObscuredPrefs.SetString("LB_name_" + (i + 1), names[i]);
            ObscuredPrefs.SetInt("LB_score_" + (i + 1), scores[i]);
        }
        ObscuredPrefs.Save();
    }
}
