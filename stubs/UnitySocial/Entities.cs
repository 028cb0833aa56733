// Stand-in for the Unity Social SDK's entity and event types (UnitySocial.Entities, ChallengeStatus, UnitySocial.Events).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnitySocial.Entities;

namespace UnitySocial.Entities
{
    public class User
    {
        public string userId;
        public string username;
        public string avatarURL;
    }

    public class UnitySocialCredential
    {
        public string userId;
        public string username;
    }

    public class ChallengeScore
    {
        public string sessionId;
        public double score;
    }

    public class ChallengeOpponent
    {
        public User user;
        public ChallengeScore bestTry;
    }

    public class LeaderboardEntry
    {
        public int rank;
        public double score;
        public string username;
        public string userId;
        public string region;
    }

    public class Payload
    {
        public byte[] data;
    }
}

namespace UnitySocial
{
    // In UnitySocial itself: GettingStartedSampleController names it with only `using UnitySocial;`.
    public class ChallengeStatus
    {
        public string name;
        public ChallengeOpponent[] opponents;
        public Dictionary<string, object> metadata = new Dictionary<string, object>();
    }
}

namespace UnitySocial.Events
{
    [Serializable] public class InitializedEvent : UnityEvent<bool> { }
    [Serializable] public class ChallengeEvent : UnityEvent<ChallengeStatus> { }
    [Serializable] public class ChallengeFailedEvent : UnityEvent<string> { }
    [Serializable] public class RewardClaimedEvent : UnityEvent<Dictionary<string, object>> { }
}
