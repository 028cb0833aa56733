// Stand-in for the iOS native kit: Twitter share and Game Center print; the dialog, Game Center leaderboard
// and result types are bare declarations for code paths that nothing calls.
using UnityEngine;

public enum IOSDialogResult { RATED, REMIND, DECLINED, YES, NO }

public enum GK_TimeSpan { ALL_TIME }

public enum GK_CollectionType { FRIENDS }

public class GK_Score
{
}

public class GK_Leaderboard
{
    public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan, GK_CollectionType collection) => null;
}

public class GK_LeaderboardResult
{
    public bool IsSucceeded;
    public GK_Leaderboard Leaderboard;
}

public class IOSSocialManager
{
    public static IOSSocialManager Instance { get; } = new IOSSocialManager();

    public void TwitterPost(string text, string url, object texture) => Engine.Print("[share] twitter " + text + " " + url);
}

public static class GameCenterManager
{
    public static void Init() => Engine.Print("[social] game center init");
}

namespace SA.Common.Models
{
    public class Result
    {
    }
}
