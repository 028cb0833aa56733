// The player's part: placeholder art and sound, the launch, scene loads and
// the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnitySocial;

namespace Host
{
    /// <summary>
    /// Makes placeholder sprites and audio clips, starts the game in a named scene, and turns each
    /// typed line into a tap, a button click, a text edit, a reflected method or event call, or a
    /// social library callback. Start registers the rotating-asset sprites and the scene builders,
    /// builds the launch managers only for scenes in withManagers, then requests the scene and
    /// advances frames. Execute passes a line to Run and advances one frame when Run asks for it,
    /// plus one more when a scene load happened meanwhile. It prints any exception instead of
    /// letting it escape. Sprites are cached by name in shared state that Start empties.
    /// </summary>
    public static class GameHost
    {
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        // scenes that run on the game's managers; the library samples bring their own objects
        static readonly string[] withManagers = { "play", "tutorial", "leaderboards", "ShowLeaderboard", "settings", "credits", "LB_Menu", "Game" };

        public static void Start(string scene)
        {
            sprites.Clear();
            // Registers 5 levels times MaxStage stages, each as a plain and a _Dead sprite: 30
            // sprites with MaxStage 3, such as In_2.3 and In_2.3_Dead.
            for (int level = 1; level <= 5; level++)
            {
                for (int stage = 1; stage <= GameScenes.MaxStage; stage++)
                {
                    Engine.RegisterResource("RotatingAssets", Sprite("In_" + level + "." + stage));
                    Engine.RegisterResource("RotatingAssets", Sprite("In_" + level + "." + stage + "_Dead"));
                }
            }
            GameScenes.Register();
            SampleScenes.Register();
            // A null scene later loads play, which is in the list, so a bare start gets the
            // managers; sample scenes such as GhostSample are built without them.
            if (scene == null || withManagers.Contains(scene))
            {
                Engine.Build(GameScenes.Launch);
                Engine.Frame();
            }
            SceneManager.LoadScene(scene ?? "play");
            Engine.Frame(); // the load happens at the end of this frame
            Engine.Frame(); // the scene's Start
        }

        public static Sprite Sprite(string name)
        {
            // The first request for a name creates the sprite, and later requests return that same
            // object.
            if (!sprites.TryGetValue(name, out Sprite sprite))
            {
                sprites[name] = sprite = new Sprite { name = name };
            }
            return sprite;
        }

        public static AudioClip[] Clips(float seconds, params string[] names)
        {
            // Each clip has seconds * 1000 mono samples at 1000 Hz, so its length in seconds
            // equals the argument: 60f gives 60000 samples, one minute.
            return names.Select(n => AudioClip.Create(n, (int)(seconds * 1000), 1, 1000, false)).ToArray();
        }

        public static bool Execute(string line)
        {
            // A null line becomes empty, and an empty line splits into no parts, which Run treats
            // as a tap.
            line = (line ?? "").Trim();
            try
            {
                // The load count before the command is compared afterwards to see whether the
                // command caused a scene load.
                int loads = Engine.ScenesLoaded;
                if (Run(line))
                {
                    Engine.Frame();
                }
                if (Engine.ScenesLoaded != loads)
                {
                    Engine.Frame(); // the new scene's Start runs before the next input, as in the engine
                }
            }
            catch (Exception e)
            {
                // Methods run through MethodInfo.Invoke wrap their exceptions in
                // TargetInvocationException, so the inner one is reported when present.
                e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Engine.Print("error: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
            }
            // Turns false once a quit was requested, which stops the console loop.
            return !Engine.QuitRequested;
        }

        // runs one command; true when a frame should follow
        static bool Run(string line)
        {
            // Matches Type.field = text: SettingsScene.timeoutInputField = 30 gives SettingsScene,
            // timeoutInputField and 30. At most one space after the equals sign is dropped, so any
            // further leading spaces stay in the text.
            Match typed = Regex.Match(line, @"^(\w+)\.(\w+)\s*=\s?(.*)$");
            if (typed.Success)
            {
                return TypeText(typed.Groups[1].Value, typed.Groups[2].Value, typed.Groups[3].Value);
            }
            // Only the first word is split off; the trimmed rest is one argument, so click Start
            // New Game passes Start New Game whole.
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts.Length > 0 ? parts[0] : "tap";
            string arg = parts.Length > 1 ? parts[1].Trim() : null;
            switch (command)
            {
                case "tap":
                    Engine.Tap();
                    return true;
                case "back":
                    Engine.Back();
                    return true;
                case "pause":
                case "resume":
                    Engine.ApplicationPause(command == "pause");
                    return true;
                case "wait":
                    // Without an argument one second is run; invariant-culture parsing reads 0.5
                    // the same in every locale, and bad text throws into Execute's handler.
                    Engine.Run(float.Parse(arg ?? "1", CultureInfo.InvariantCulture));
                    return false;
                case "screen":
                    Engine.Print(Engine.ScreenDump().TrimEnd());
                    return false;
                case "quit":
                    Application.Quit();
                    return false;
                case "click":
                    return Click(arg);
                case "social":
                    if (arg != "open" && arg != "close")
                    {
                        return Fail("usage: social open|close");
                    }
                    (arg == "open" ? SocialCore.onGameShouldPause : SocialCore.onGameShouldResume).Invoke();
                    return true;
                case "reward":
                    // Turns reward coins=5 bonus into coins -> "5" and bonus -> "", all values
                    // strings; a repeated key makes ToDictionary throw, which Execute prints.
                    SocialCore.onRewardClaimed.Invoke((arg ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : "")));
                    return true;
            }
            // Any other word with an inner dot, such as MenuManager.Play, names a component type
            // and a member; a leading dot gives 0 and falls through to the error.
            int dot = command.IndexOf('.');
            if (dot > 0)
            {
                return Call(command.Substring(0, dot), command.Substring(dot + 1), arg);
            }
            return Fail("unknown command: " + line);
        }

        static bool Fail(string message)
        {
            Engine.Print("error: " + message);
            return false;
        }

        static Component Find(string type)
        {
            // Returns the first match in Engine.AllGameObjects order among active objects,
            // matching the short class name; components that are not Behaviours, such as
            // Transform, match whether or not they are enabled.
            foreach (GameObject go in Engine.AllGameObjects.Where(g => g.activeInHierarchy))
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c.GetType().Name == type && (!(c is Behaviour b) || b.enabled))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        static bool Click(string name)
        {
            // Several objects may share a name; the first active one with an enabled, interactable
            // Button wins.
            Button button = Engine.AllGameObjects
                .Where(g => g.name == name && g.activeInHierarchy)
                .Select(g => g.GetComponent<Button>())
                .FirstOrDefault(b => b != null && b.enabled && b.interactable);
            if (button == null)
            {
                return Fail("no active button " + name);
            }
            button.onClick.Invoke();
            return true;
        }

        static bool TypeText(string type, string field, string text)
        {
            Component c = Find(type);
            // Needs a public instance field holding an InputField; a missing component, a missing
            // field or a null value all end in the same error.
            if (!(c?.GetType().GetField(field)?.GetValue(c) is InputField input))
            {
                return Fail("no input field " + type + "." + field);
            }
            input.text = text; // the field keeps to its characterLimit
            return true;
        }

        static bool Call(string type, string member, string arg)
        {
            Component c = Find(type);
            if (c == null)
            {
                return Fail("no active " + type);
            }
            int given = arg == null ? 0 : 1;
            // Among public instance methods named member, keeps those that take the given count
            // with the rest optional, and prefers the fewest parameters: with no argument, Foo()
            // wins over Foo(int n = 3).
            MethodInfo method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == member && m.GetParameters().Length >= given
                    && m.GetParameters().Skip(given).All(p => p.IsOptional))
                .OrderBy(m => m.GetParameters().Length)
                .FirstOrDefault();
            if (method != null)
            {
                ParameterInfo[] ps = method.GetParameters();
                // The argument text is converted for the first parameter; the remaining ones take
                // their declared defaults.
                object[] args = ps.Select((p, i) => i < given ? Convert(arg, p.ParameterType) : p.DefaultValue).ToArray();
                object result = method.Invoke(c, args);
                if (method.ReturnType != typeof(void))
                {
                    Engine.Print(type + "." + member + " = " + result);
                }
                return true;
            }
            // Falls back to a public UnityEvent field, invoked through its Invoke overload of the
            // same arity; if no overload has that arity, First throws and Execute prints it.
            if (c.GetType().GetField(member)?.GetValue(c) is UnityEventBase unityEvent)
            {
                MethodInfo invoke = unityEvent.GetType().GetMethods().First(m => m.Name == "Invoke" && m.GetParameters().Length == given);
                invoke.Invoke(unityEvent, given == 0 ? null : new[] { Convert(arg, invoke.GetParameters()[0].ParameterType) });
                return true;
            }
            return Fail(type + " has no public method or event " + member + " taking " + given + " argument(s)");
        }

        /// <summary>
        /// Strings pass unchanged, enums parse by name without regard to case, and other types go
        /// through ChangeType with invariant culture, so 1.5 becomes a float 1.5; unparsable text
        /// throws.
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
