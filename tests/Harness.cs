// Test harness: a fresh engine world per test, the host's start and its typed commands.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using GhostPlayerFeature;
using Host;
using UnityEngine;
using Xunit;

[CollectionDefinition("World", DisableParallelization = true)]
public class WorldCollection
{
}

public static class Harness
{
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
    static string prefsFile;
    static (FieldInfo, object)[] defaults;

    // restart = true: a new run of the program on the prefs saved by the last one
    public static void Fresh(bool restart = false)
    {
        if (prefsFile == null)
        {
            prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".prefs");
            Environment.SetEnvironmentVariable("PLAYERPREFS", prefsFile);
        }
        Engine.NewWorld(1, restart);
        // the type initializer can't be run again, so the flags go back to the values kept at the first call
        defaults ??= Array.ConvertAll(typeof(GlobalValue).GetFields(BindingFlags.Public | BindingFlags.Static), f => (f, f.IsLiteral ? null : f.GetValue(null)));
        foreach (var (field, value) in defaults)
        {
            if (!field.IsLiteral && !field.IsInitOnly)
            {
                field.SetValue(null, value);
            }
        }
        GhostSampleRecordingScoreManager.score = 0;
        GhostSampleReplayingScoreManager.score = 0;
        foreach (string name in new[] { "_highScore", "_lastScore" })
        {
            typeof(ScoreManager).GetField(name, Hidden).SetValue(null, (ObscuredInt)0);
        }
        // listeners that the ghost library keeps for a scene without a GhostManager
        object fake = typeof(GhostManager).GetField("s_FakeImplementation", Hidden).GetValue(null);
        ((IList)fake.GetType().GetField("subscriptions").GetValue(fake)).Clear();
        ((IDictionary)typeof(GhostManager).GetField("s_FakeMap", Hidden).GetValue(null)).Clear();
    }

    public static void Start(string scene = null)
    {
        GameHost.Start(scene);
    }

    // a returning player (tutorial done) at the menu; hard difficulty if asked
    public static void Launch(bool hard = false, bool restart = false)
    {
        Fresh(restart);
        ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, true);
        ObscuredPrefs.SetBool(GlobalValue.difficulty, hard);
        Start();
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            GameHost.Execute(line);
        }
    }

    // what the commands printed
    public static string Run(params string[] lines)
    {
        int mark = Engine.Transcript.Count;
        Do(lines);
        return string.Join("\n", Engine.Transcript.Skip(mark));
    }

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public static string Output => string.Join("\n", Engine.Transcript);

    public static string Screen()
    {
        return Engine.ScreenDump();
    }
}
