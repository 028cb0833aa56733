/*
 * Keeps the high score and last score in protected player prefs and caches both in static fields,
 * which Start fills at launch and the save methods update. It also counts games played and turns
 * integers into TextMeshPro sprite tags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



using CodeStage.AntiCheat.ObscuredTypes;


public class ScoreManager : SingletonPersistent<ScoreManager>
{
    /// <summary>
    /// Storage keys are taken from GlobalValue and kept obscured in memory.
    /// </summary>
    ObscuredString mUserScoreKey = GlobalValue.highScoreKey;
    ObscuredString mUserLastScoreKey = GlobalValue.lastScoreKey;
    ObscuredString mUserTotalGamesPlayedKey = GlobalValue.totalGamesPlayed;

    private string mLastHighScoreName;
    public static string LastHighScoreName { get { return Instance.mLastHighScoreName; } set { Instance.mLastHighScoreName = value; } }

    /// <summary>
    /// Static, so every instance reads the same cached values; they stay 0 until Start loads them.
    /// </summary>
    private static ObscuredInt _highScore;
    private static ObscuredInt _lastScore;

    private void Start()
    {
        Debug.Log("ScoreManager: Instantiating ScoreManager");
        if (ObscuredPrefs.HasKey(mUserScoreKey))
        {
            _highScore = ObscuredPrefs.GetInt(mUserScoreKey);
        } else
        {
            _highScore = 0;
        }
        _lastScore = ObscuredPrefs.GetInt(mUserLastScoreKey, 0);
    }

    public int getHighScore()
    {
        return _highScore;
    }

    /// <summary>
    /// Also saves hs as the last score, and that method's Save call writes both keys out.
    /// </summary>
    public void saveHighScore(int hs)
    {
        ObscuredPrefs.SetInt(mUserScoreKey, hs);  
        _highScore = hs;
        saveLastScore (hs);
    }

    public int getLastScore()
    {
        return _lastScore;
    }

    public void saveLastScore(int ls)
    {
        _lastScore = ls;  
        ObscuredPrefs.SetInt(mUserLastScoreKey, ls);  
        ObscuredPrefs.Save ();
    }

    /// <summary>
    /// Increments the stored counter; unlike saveLastScore, it does not call Save.
    /// </summary>
    public void newGame()
    {
        int globalGamesPlayed = ObscuredPrefs.GetInt (mUserTotalGamesPlayedKey, 0);
        globalGamesPlayed++;
        ObscuredPrefs.SetInt (mUserTotalGamesPlayedKey, globalGamesPlayed);
    }

    public int getTotalGamesPlayed()
    {
        return ObscuredPrefs.GetInt (mUserTotalGamesPlayedKey, 0);
    }

    /// <summary>
    /// Builds one sprite tag per decimal digit, most significant first. For 305 the loop collects
    /// 5, 0, 3, which are reversed to 3, 0, 5, giving
    /// &lt;sprite=3&gt;&lt;sprite=0&gt;&lt;sprite=5&gt;. Zero is handled first because the loop
    /// would otherwise produce an empty string.
    /// </summary>
    public string getScoreInTMSprite(int score)
    {
        if(score == 0)
        {
            return "<sprite=0>";
        }

        string scoreInSpriteAsc = string.Empty;
       
        List<int> numbers = new List<int>();

        while (score != 0)
        {
            numbers.Add(score % 10);
            score /= 10;
        }

        var scoreInSprites = numbers.ToArray();
        Array.Reverse(scoreInSprites);

        for (int i = 0; i < scoreInSprites.Length; i++)
        {
            scoreInSpriteAsc += "<sprite="+scoreInSprites[i]+">";
        }

        return scoreInSpriteAsc;
    }
}
