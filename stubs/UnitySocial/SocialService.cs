// Stand-in for the Unity Social SDK (UnitySocial): an in-memory social service for one local signed-in user.
// Sessions, their events, leaderboards, payloads and challenges live here; every answer comes on the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnitySocial.Entities;
using UnitySocial.Events;

namespace UnitySocial
{
    public enum GameState { Menu, Gameplay }

    public interface ILeaderboard
    {
        string name { get; }
        string description { get; }
        void GetTopScores(int count, Action<ILeaderboard, LeaderboardEntry[]> callback);
        void GetTopFriendsScores(int count, Action<ILeaderboard, LeaderboardEntry[]> callback);
    }

    public static class SocialCore
    {
        static bool initializing;

        public static bool isSupported => true;
        public static bool isReady { get; private set; }
        public static GameState currentGameState { get; set; }
        public static InitializedEvent onInitialized { get; private set; } = new InitializedEvent();
        public static UnityEvent onGameShouldPause { get; private set; } = new UnityEvent();
        public static UnityEvent onGameShouldResume { get; private set; } = new UnityEvent();
        public static RewardClaimedEvent onRewardClaimed { get; private set; } = new RewardClaimedEvent();

        public static void Initialize()
        {
            if (initializing)
            {
                return;
            }
            initializing = true;
            Service.Print("initialize");
            Service.Next(() =>
            {
                isReady = true;
                Service.Print("ready");
                onInitialized.Invoke(true);
            });
        }

        public static void AnalyticsCustomEvent(string eventName, Dictionary<string, object> parameters)
        {
            Service.Print("analytics " + eventName + UnityEngine.Analytics.Analytics.Data(parameters));
        }

        internal static void Reset()
        {
            initializing = false;
            isReady = false;
            currentGameState = GameState.Menu;
            onInitialized = new InitializedEvent();
            onGameShouldPause = new UnityEvent();
            onGameShouldResume = new UnityEvent();
            onRewardClaimed = new RewardClaimedEvent();
        }
    }

    public class IdentityProvider
    {
        public void GetOrRefreshCredentialAsync(Action<object, UnitySocialCredential> callback)
        {
            User user = Service.LocalUser();
            Service.Print("signed in as " + user.username);
            Service.Next(() => callback(null, new UnitySocialCredential { userId = user.userId, username = user.username }));
        }
    }

    public static class Identity
    {
        public static IdentityProvider defaultProvider { get; } = new IdentityProvider();
    }

    public static class PlaySession
    {
        public static bool isActive => Service.active != null;

        public static void Begin()
        {
            Service.Session s = new Service.Session { id = "session-" + ++Service.sessionCount };
            Service.active = s;
            bool forChallenge = Service.challenge != null && Service.challengeSession == null;
            if (forChallenge)
            {
                Service.challengeSession = s;
            }
            Service.Print("session " + s.id + " begin" + (forChallenge ? " (challenge " + Service.challenge.name + ")" : ""));
        }

        public static void SendEvent(string name, double value)
        {
            SendEvent(name, value, null);
        }

        public static void SendEvent(string name, double value, string[] tags)
        {
            Service.Session s = Service.active;
            if (s == null)
            {
                Service.Print("event " + name + " " + Service.Num(value) + " dropped: no active session");
                return;
            }
            s.best[name] = s.best.TryGetValue(name, out double old) ? Math.Max(old, value) : value;
            Service.Print("event " + name + " " + Service.Num(value));
        }

        public static void End()
        {
            Service.Session s = Service.active;
            if (s == null)
            {
                Service.Print("end: no active session");
                return;
            }
            Service.active = null;
            Service.lastEnded = s;
            Service.sessions.Add(s);
            foreach (KeyValuePair<string, double> e in s.best)
            {
                Service.Board(e.Key).rows.Add(s);
            }
            Service.Print("session " + s.id + " end, best " + Service.Num(s.score));
            if (s == Service.challengeSession)
            {
                ChallengeStatus status = Service.challenge;
                status.opponents[0].bestTry = new ChallengeScore { sessionId = s.id, score = s.score };
                Service.challenge = null;
                Service.challengeSession = null;
                Service.Print("challenge " + status.name + " ended: " + Service.Num(s.score) + " vs " + Service.Num(status.opponents[1].bestTry.score));
                Service.Next(() => Challenges.onChallengeEnded.Invoke(status));
            }
        }

        public static void StorePayload(byte[] data, Action<string> callback)
        {
            Service.Session s = Service.lastEnded;
            string err = s == null ? "no session has been played" : null;
            if (s != null)
            {
                s.payload = data;
            }
            Service.Print(s == null ? "store payload failed: " + err : "store payload " + data.Length + " bytes for " + s.id);
            Service.Next(() => callback?.Invoke(err));
        }

        public static void LoadPayload(string sessionId, Action<string, Payload> callback)
        {
            Service.Session s = Service.sessions.Find(x => x.id == sessionId && x.payload != null);
            string err = s == null ? "no payload stored for session " + sessionId : null;
            Service.Print(s == null ? "load payload failed: " + err : "load payload " + s.payload.Length + " bytes of " + s.id);
            Payload payload = s == null ? null : new Payload { data = (byte[])s.payload.Clone() };
            Service.Next(() => callback(err, payload));
        }
    }

    public static class Leaderboards
    {
        public static void GetLeaderboards(Action<ILeaderboard[]> callback)
        {
            ILeaderboard[] all = Service.boards.ToArray();
            Service.Print("leaderboards: " + all.Length);
            Service.Next(() => callback(all));
        }

        public static void GetLeaderboardWithId(string id, Action<ILeaderboard> callback)
        {
            ILeaderboard board = Service.boards.Find(b => b.name == id);
            Service.Print("leaderboard " + id + (board == null ? ": none" : ""));
            Service.Next(() => callback(board));
        }
    }

    public static class Challenges
    {
        public static ChallengeEvent onChallengeStarted { get; private set; } = new ChallengeEvent();
        public static ChallengeFailedEvent onChallengeFailedToStart { get; private set; } = new ChallengeFailedEvent();
        public static ChallengeEvent onChallengeEnded { get; private set; } = new ChallengeEvent();

        internal static void Reset()
        {
            onChallengeStarted = new ChallengeEvent();
            onChallengeFailedToStart = new ChallengeFailedEvent();
            onChallengeEnded = new ChallengeEvent();
        }
    }

    public static class QuickMatch
    {
        // HeyPlayChallenge.BEATMYSCORE in the game: beat the best ended session's score (its payload may be missing).
        const int BeatMyScore = 1;

        /// <summary>
        /// Matches the player against their own highest-scoring ended session in this stub, not
        /// against another player found by the service.
        /// </summary>
        public static void Start()
        {
            Service.Session best = Service.sessions.OrderByDescending(s => s.score).FirstOrDefault();
            if (best == null)
            {
                const string reason = "no earlier session to play against";
                Service.Print("quick match failed: " + reason);
                Service.Next(() => Challenges.onChallengeFailedToStart.Invoke(reason));
                return;
            }
            ChallengeStatus status = new ChallengeStatus
            {
                name = "Beat my score",
                opponents = new[]
                {
                    new ChallengeOpponent { user = Service.LocalUser() },
                    new ChallengeOpponent { user = Service.LocalUser(), bestTry = new ChallengeScore { sessionId = best.id, score = best.score } }
                }
            };
            status.metadata["ChallengeType"] = BeatMyScore;
            Service.Print("quick match against " + best.id + " score " + Service.Num(best.score));
            Service.Next(() =>
            {
                Service.challenge = status;
                Service.challengeSession = null;
                Challenges.onChallengeStarted.Invoke(status);
            });
        }
    }

    internal static class Service
    {
        internal class Session
        {
            public string id;
            public Dictionary<string, double> best = new Dictionary<string, double>();
            public byte[] payload;
            public double score => best.Count == 0 ? 0 : best.Values.Max();
        }

        internal class Leaderboard : ILeaderboard
        {
            public List<Session> rows = new List<Session>();
            public string name { get; set; }
            public string description => name;

            public void GetTopScores(int count, Action<ILeaderboard, LeaderboardEntry[]> callback)
            {
                User user = LocalUser();
                LeaderboardEntry[] entries = rows.OrderByDescending(s => s.best[name]).Take(count)
                    .Select((s, i) => new LeaderboardEntry { rank = i, score = s.best[name], username = user.username, userId = user.userId, region = "local" })
                    .ToArray();
                Print("leaderboard " + name + " top " + count + ": " + entries.Length + " entries");
                Next(() => callback(this, entries));
            }

            // Every row belongs to the local user, the only friend there is.
            public void GetTopFriendsScores(int count, Action<ILeaderboard, LeaderboardEntry[]> callback) => GetTopScores(count, callback);
        }

        internal static int sessionCount;
        internal static Session active;
        internal static Session lastEnded;
        internal static readonly List<Session> sessions = new List<Session>();
        internal static readonly List<Leaderboard> boards = new List<Leaderboard>();
        internal static ChallengeStatus challenge;
        internal static Session challengeSession;

        /// <summary>
        /// Gives the same fixed user on every call in this stub, not an account from a real
        /// sign-in.
        /// </summary>
        internal static User LocalUser() => new User { userId = "local-user", username = "Player1234" };

        internal static void Print(string line) => Engine.Print("[social] " + line);

        internal static string Num(double value) => value.ToString(CultureInfo.InvariantCulture);

        internal static void Next(Action action) => Engine.Later(action);

        internal static Leaderboard Board(string name)
        {
            Leaderboard board = boards.Find(b => b.name == name);
            if (board == null)
            {
                board = new Leaderboard { name = name };
                boards.Add(board);
            }
            return board;
        }

        internal static void Reset()
        {
            sessionCount = 0;
            active = lastEnded = challengeSession = null;
            challenge = null;
            sessions.Clear();
            boards.Clear();
            SocialCore.Reset();
            Challenges.Reset();
        }
    }
}
