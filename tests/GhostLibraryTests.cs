// The ghost library's calls (recording, replay, players, fallback, byte formats,
// SimpleCollector) and UTNotifications.JSON.Parse.
using System;
using System.Collections.Generic;
using System.Linq;
using GhostPlayerFeature;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests in this class change static engine and ghost-library state. The "World" collection
/// turns off parallel runs, so the tests run one at a time.
/// </summary>
[Collection("World")]
public class GhostLibraryTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts on a new world. Harness.Fresh
    /// also clears the listeners that the ghost library holds for a scene with no GhostManager.
    /// </summary>
    public GhostLibraryTests()
    {
        Harness.Fresh();
    }

    /// <summary>
    /// Builds a GameObject that carries a GhostManager with the given player count. It then lets
    /// one frame pass before the tests call the static GhostManager entry points.
    /// </summary>
    static void NewGhostManager(int players = 1)
    {
        Engine.Build(() => new GameObject("GhostManager").AddComponent<GhostManager>().playersCount = players);
        Engine.Frame();
    }

    /// <summary>
    /// Starts recording and lets one frame pass. For each step it then advances engine time by the
    /// step's wait before calling its action, so the waits add up. For example, steps (0.5, a) and
    /// (0.5, b) send a at about 0.5 s and b at about 1.0 s after the start.
    /// </summary>
    static byte[] Record(params (float wait, Action send)[] steps)
    {
        GhostManager.recording.Start();
        Engine.Frame();
        foreach (var s in steps)
        {
            Engine.Run(s.wait);
            s.send();
        }
        return StopRecording();
    }

    /// <summary>
    /// Stop hands the bytes to a callback instead of returning them. This loop runs up to five
    /// frames until the callback has fired, and returns null if it never does.
    /// </summary>
    static byte[] StopRecording()
    {
        byte[] data = null;
        GhostManager.recording.Stop(d => data = d);
        for (int i = 0; i < 5 && data == null; i++)
        {
            Engine.Frame();
        }
        return data;
    }

    [Fact]
    public void RecordingTakesEventsOnlyWhileOnWithOneTypePerKeyBetweenBeginAndEnd()
    {
        NewGhostManager();
        IRecordingManager rec = GhostManager.recording;
        // Sending before Start is refused.
        Assert.Throws<InvalidOperationException>(() => rec.SendEvent("score", 1));
        rec.Start();
        Assert.True(rec.isRecording);
        Assert.Throws<InvalidOperationException>(() => rec.Start());
        rec.SendEvent("score", 10);
        // The key "score" already carries an int, so a double for the same key throws.
        Assert.Throws<InvalidOperationException>(() => rec.SendEvent("score", 2.5));
        Engine.Frame();
        Engine.Run(1f);
        rec.SendEvent("jump");
        Assert.Throws<InvalidOperationException>(() => rec.SendEvent("jump", true));
        rec.SendEvent("name", "ace");
        byte[] data = StopRecording();
        Assert.False(rec.isRecording);
        Assert.Throws<InvalidOperationException>(() => rec.SendEvent("score", 10));

        // The decoded entries frame the sent events with "begin" and "end", in the order they were
        // sent.
        EventEntry[] e = EventEntry.FromByteArray(data);
        Assert.Equal(new[] { "begin", "score", "jump", "name", "end" }, e.Select(x => x.eventName));
        // "score" was sent before any frame passed, so it shares time 0 with "begin".
        Assert.Equal(new[] { 0f, 0f }, e.Take(2).Select(x => x.time));
        Assert.Equal(10, e[1].valueInt);
        // An entry holding an int can't be read as a double.
        Assert.Throws<InvalidOperationException>(() => e[1].valueDouble);
        Assert.InRange(e[2].time, 0.98f, 1.02f);
        Assert.Equal("ace", e[3].valueString);
        // "end" is stamped within a couple of frames of the last event, because StopRecording
        // returns as soon as the data arrives.
        Assert.InRange(e[4].time, e[3].time, e[3].time + 0.02f);

        GhostManager.replaying.Load(data);
        Assert.True(GhostManager.replaying.hasReplayData);
        // The replay's duration is the time of the final "end" entry.
        Assert.Equal(e[4].time, GhostManager.replaying.duration);
        GhostManager.replaying.Reset();
        Assert.False(GhostManager.replaying.hasReplayData);
        // Eight zero bytes decode to no entries. An encoded empty array then loads as "no replay
        // data" with a duration of 0.
        Assert.Empty(EventEntry.FromByteArray(new byte[8]));
        GhostManager.replaying.Load(EventEntry.ToByteArray(new EventEntry[0]));
        Assert.False(GhostManager.replaying.hasReplayData);
        Assert.Equal(0f, GhostManager.replaying.duration);
    }

    [Fact]
    public void ReplayFiresEventsWhenItsClockReachesTheirRecordedTimes()
    {
        NewGhostManager();
        byte[] data = Record((0.5f, () => GhostManager.recording.SendEvent("score", 10)),
            (0.5f, () => GhostManager.recording.SendEvent("score", 20)));
        EventEntry[] recorded = EventEntry.FromByteArray(data);
        IReplayingManager rep = GhostManager.replaying;
        var fired = new List<(string name, float at, float time)>();
        // Each listener records the event name, the replay clock when it fired, and the entry's
        // recorded time, so firing time can be compared with recorded time.
        foreach (string name in new[] { "begin", "score", "end" })
        {
            rep.Subscribe(name, e => fired.Add((e.eventName, rep.currentTime, e.time)));
        }
        rep.Load(data);
        rep.Start();
        Assert.True(rep.isReplaying);
        // Data can't be swapped while a replay runs.
        Assert.Throws<InvalidOperationException>(() => rep.Load(data));
        // At 0.3 s only "begin" (time 0) is due; the first "score" sits near 0.5 s.
        Engine.Run(0.3f);
        Assert.Equal(new[] { "begin" }, fired.Select(f => f.name));
        Engine.Run(2f);
        Assert.False(rep.isReplaying);
        Assert.Equal(recorded.Select(r => r.eventName), fired.Select(f => f.name));
        Assert.Equal(recorded.Select(r => r.time), fired.Select(f => f.time));
        // Each event fires no earlier than its recorded time and at most one frame after it.
        Assert.All(fired, f => Assert.InRange(f.at, f.time, f.time + Engine.FrameTime + 0.001f));
    }

    [Fact]
    public void ReplayInterpolatesRecordedValueStreamsBetweenSamples()
    {
        NewGhostManager();
        IRecordingManager rec = GhostManager.recording;
        // Three samples of "pos" at about 0, 1 and 2 s: (0,0), (10,0), (10,20).
        byte[] data = Record((0f, () => rec.RecordValue("pos", new Vector2(0, 0))),
            (1f, () => rec.RecordValue("pos", new Vector2(10, 0))),
            (1f, () => rec.RecordValue("pos", new Vector2(10, 20))));
        // Only the stream samples are kept, dropping "begin" and "end", so s[0..2] are the three
        // recorded points.
        EventEntry[] s = EventEntry.FromByteArray(data).Where(e => e.valueStream).ToArray();
        Assert.Equal(3, s.Length);
        var got = new List<EventEntry>();
        GhostManager.replaying.Subscribe("pos", got.Add);
        GhostManager.replaying.Load(data);
        GhostManager.replaying.Start();
        Engine.Run(3f);
        // Over 3 s the listener receives far more values than the three samples, so values are
        // produced between samples.
        Assert.True(got.Count > 100);
        foreach (EventEntry e in got)
        {
            // Picks the segment that holds the value's time: the first if the time is at or before
            // the second sample, otherwise the second.
            int i = e.time <= s[1].time ? 0 : 1;
            // k is the fraction of the way through the segment. For example, time 0.5 on the
            // segment from 0 to 1 gives k = 0.5, so the expected value is Lerp((0,0),(10,0),0.5) =
            // (5,0).
            float k = (e.time - s[i].time) / (s[i + 1].time - s[i].time);
            Vector2 expected = Vector2.Lerp(s[i].valueVector2, s[i + 1].valueVector2, k);
            Assert.True(Vector2.Distance(expected, e.valueVector2) < 0.01f, e.time + ": " + e.valueVector2);
        }
        // At least one value lies strictly inside the first segment, not only at its ends.
        Assert.Contains(got, e => e.valueVector2.x > 2f && e.valueVector2.x < 8f);
        // The last value delivered is the last sample itself, at its recorded time.
        Assert.Equal(new Vector2(10, 20), got.Last().valueVector2);
        Assert.Equal(s[2].time, got.Last().time);
    }

    [Fact]
    public void SeveralPlayersReplayTheirOwnDataThroughGetPlayer()
    {
        NewGhostManager();
        // Two separate recordings: "coin" 1 at about 0.2 s and "coin" 2 at about 0.4 s.
        byte[] a = Record((0.2f, () => GhostManager.recording.SendEvent("coin", 1)));
        byte[] b = Record((0.4f, () => GhostManager.recording.SendEvent("coin", 2)));
        // After this call, GetPlayer returns two distinct players for indices 0 and 1 and null for
        // index 2.
        GhostManager.UpdateSettings(64, 8, 4, 2);
        IReplayingManager p0 = GhostManager.GetPlayer(0), p1 = GhostManager.GetPlayer(1);
        Assert.NotSame(p0, p1);
        Assert.Null(GhostManager.GetPlayer(2));
        // With several players, data can't be loaded through replaying; it must go to one player
        // from GetPlayer.
        Assert.Throws<NotSupportedException>(() => GhostManager.replaying.Load(a));
        var got = new List<string>();
        p0.Subscribe("coin", e => got.Add("p0:" + e.valueInt));
        p1.Subscribe("coin", e => got.Add("p1:" + e.valueInt));
        p0.Load(a);
        p1.Load(b);
        // A single Start through replaying runs both players, and replaying reports true until
        // both have finished.
        GhostManager.replaying.Start();
        Assert.True(GhostManager.replaying.isReplaying);
        Engine.Run(1f);
        Assert.False(GhostManager.replaying.isReplaying);
        // Each player fires only its own data, and player 0's event at 0.2 s comes before player
        // 1's at 0.4 s.
        Assert.Equal(new[] { "p0:1", "p1:2" }, got);

        GhostManager.recording.Start();
        // The settings can't change while a recording runs.
        Assert.Throws<InvalidOperationException>(() => GhostManager.UpdateSettings(64, 8, 4, 1));
    }

    [Fact]
    public void WithoutAGhostManagerCallsFailSafelyAndSubscriptionsWaitForIt()
    {
        // No GhostManager exists yet, so recording and replaying calls throw
        // NotSupportedException, and UpdateSettings throws InvalidOperationException.
        Assert.Throws<NotSupportedException>(() => GhostManager.recording.Start());
        Assert.Throws<NotSupportedException>(() => GhostManager.replaying.isReplaying);
        Assert.Throws<InvalidOperationException>(() => GhostManager.UpdateSettings(1, 1, 1, 1));
        // Asking twice for the same index gives the same object, so a listener attached to it is
        // still there later.
        Assert.Same(GhostManager.GetPlayer(3), GhostManager.GetPlayer(3));
        var got = new List<int>();
        // Both listeners are registered before any GhostManager exists and are still reached once
        // one is built.
        GhostManager.replaying.Subscribe("gem", e => got.Add(e.valueInt));
        GhostManager.GetPlayer(0).Subscribe("gem", e => got.Add(-e.valueInt));

        NewGhostManager();
        byte[] data = Record((0.1f, () => GhostManager.recording.SendEvent("gem", 5)));
        GhostManager.replaying.Load(data);
        GhostManager.replaying.Start();
        Engine.Run(0.5f);
        // Each listener fires once: player 0's listener (-5) before the one added through
        // replaying (5).
        Assert.Equal(new[] { -5, 5 }, got);

        // two players: a player's waiting listener reaches that player, one made through replaying reaches each
        Harness.Fresh();
        var two = new List<string>();
        GhostManager.GetPlayer(1).Subscribe("gem", e => two.Add("p1:" + e.valueInt));
        GhostManager.replaying.Subscribe("gem", e => two.Add("all:" + e.valueInt));
        NewGhostManager(2);
        data = Record((0.1f, () => GhostManager.recording.SendEvent("gem", 7)));
        GhostManager.GetPlayer(0).Load(data);
        GhostManager.GetPlayer(1).Load(data);
        GhostManager.replaying.Start();
        Engine.Run(0.5f);
        // The order between the two players is not checked, so the list is sorted. The listener
        // added through replaying fires for both players, and player 1's listener fires once.
        Assert.Equal(new[] { "all:7", "all:7", "p1:7" }, two.OrderBy(s => s));
    }

    [Fact]
    public void ByteArrayDictionaryKeepsTypedValuesAndRefusesForeignData()
    {
        var d = new ByteArrayDictionary();
        d.SetInt("level", 7);
        d.SetFloat("time", 1.5f);
        d.SetString("name", "ace");
        d.SetArray("replay", new byte[] { 1, 2, 3 });
        d.SetArray("short", new byte[] { 9 });
        // The dictionary survives a round trip through its byte form with each value keeping its
        // type.
        ByteArrayDictionary back = ByteArrayDictionary.FromArray(d.ToArray());
        Assert.Equal(7, back.GetInt("level", 0));
        Assert.Equal(1.5f, back.GetFloat("time", 0f));
        Assert.Equal("ace", back.GetString("name", null));
        Assert.Equal(new byte[] { 1, 2, 3 }, back.GetArray("replay"));
        Assert.True(back.HasKey("short"));
        // "short" exists but holds a one-byte array, so GetInt falls back to the default of -1,
        // exactly as it does for a key that is missing.
        Assert.Equal(-1, back.GetInt("short", -1));
        Assert.Equal(-1, back.GetInt("missing", -1));
        Assert.Null(back.GetArray("missing"));
        // Bytes not written by ToArray give null instead of a dictionary.
        Assert.Null(ByteArrayDictionary.FromArray(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0 }));
    }

    [Fact]
    public void SimpleCollectorTouchedByThePlayerReportsAndIsRemoved()
    {
        NewGhostManager();
        SimpleCollector coin = null;
        // A trigger coin sits at the origin. An untagged rock starts at x = -3 and a
        // "Player"-tagged ship at x = -6, both moving right at 10 units/s. The rock reaches the
        // coin at about 0.3 s and the ship at about 0.6 s.
        Engine.Build(() =>
        {
            GameObject go = new GameObject("Coin");
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            coin = go.AddComponent<SimpleCollector>();
            coin.eventName = "coin";
            coin.value = 5;
            Body("Rock", "Untagged", -3f);
            Body("Ship", "Player", -6f);
        });
        var got = new List<string>();
        coin.Collected.AddListener((n, v) => got.Add(n + "=" + v));
        // A play session is begun so that the collector's social event shows in the output.
        UnitySocial.PlaySession.Begin();
        GhostManager.recording.Start();
        Engine.Run(0.4f);
        // At 0.4 s only the untagged rock has reached the coin, and that contact is not collected.
        Assert.Empty(got);
        Engine.Run(0.4f);
        Assert.Equal(new[] { "coin=5" }, got);
        // Unity's overloaded == compares a destroyed component as null, showing the coin object
        // was removed.
        Assert.True(coin == null);
        Assert.Contains("[social] event coin 5", Harness.Output);
        Assert.Contains(EventEntry.FromByteArray(StopRecording()), e => e.eventName == "coin" && e.valueDouble == 5);
    }

    /// <summary>
    /// Builds a moving physics body with a 0.3 collider radius, placed on the x axis at the given x
    /// with the given tag.
    /// </summary>
    static void Body(string name, string tag, float x)
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<CircleCollider2D>().radius = 0.3f;
        go.AddComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
    }

    [Fact]
    public void JsonParseReadsAJsonText()
    {
        var node = UTNotifications.JSON.Parse("{\"title\":\"Come back\",\"days\":[1,3,7]}");
        Assert.Equal("Come back", node["title"].Value);
        Assert.Equal(3, node["days"].Count);
        Assert.Equal(7, node["days"][2].AsInt);
    }
}
