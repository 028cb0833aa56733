// Scene builders for the library sample screens: the objects, components and
// button wiring each sample's scripts read.
using GhostPlayerFeature;
using UnityEngine;
using UnityEngine.UI;
using UnitySocial;
using static Host.GameScenes;

namespace Host
{
    /// <summary>
    /// Registers nine library sample scenes and builds each in code, mostly as one Canvas object.
    /// That object carries the sample's controller, buttons whose clicks call its methods, and the
    /// labels, panels and templates its public fields reference. The helpers come from GameScenes
    /// through the static import. Of these, only LB_Menu and Game are in GameHost's withManagers
    /// list, so only they get the launch managers when started directly; GhostSample builds its own
    /// GhostManager.
    /// </summary>
    public static class SampleScenes
    {
        public static void Register()
        {
            Engine.RegisterScene("GhostSample", GhostSample);
            Engine.RegisterScene("GettingStarted", GettingStarted);
            Engine.RegisterScene("Challenge", Challenge);
            Engine.RegisterScene("SessionPayload", SessionPayload);
            Engine.RegisterScene("Items", Items);
            Engine.RegisterScene("CloudSave", CloudSave);
            // The scene is named InAppBrowser, while its builder is InAppBrowserSample.
            Engine.RegisterScene("InAppBrowser", InAppBrowserSample);
            Engine.RegisterScene("LB_Menu", LbMenu);
            Engine.RegisterScene("Game", LbGame);
        }

        /// <summary>
        /// A label whose text is set at build time.
        /// </summary>
        static Text Caption(GameObject parent, string name, string text)
        {
            Text label = Label(parent, name);
            label.text = text;
            return label;
        }

        static void GhostSample()
        {
            Obj("GhostManager").AddComponent<GhostManager>();
            GameObject canvas = Obj("Canvas");
            GhostSampleCanvasManager m = canvas.AddComponent<GhostSampleCanvasManager>();
            // recordingText takes the label's GameObject, not the Text component.
            m.recordingText = Label(canvas, "RecordingText").gameObject;
            Button(canvas, "Begin", m.OnBeginClicked);
            // Add Score and Replay are also kept as controller fields, while Begin and End are
            // only wired to clicks.
            m.addScore = Button(canvas, "Add Score", m.OnAddScoreClicked);
            Button(canvas, "End", m.OnEndClicked);
            m.replay = Button(canvas, "Replay", m.OnReplayClicked);
            Label(canvas, "RecordingScore").gameObject.AddComponent<GhostSampleRecordingScoreManager>();
            // The two GhostSampleTimeManager labels differ only in isRecording: true for the
            // recording time, false for the replay time.
            Label(canvas, "RecordingTime").gameObject.AddComponent<GhostSampleTimeManager>().isRecording = true;
            Label(canvas, "ReplayingScore").gameObject.AddComponent<GhostSampleReplayingScoreManager>();
            Label(canvas, "ReplayingTime").gameObject.AddComponent<GhostSampleTimeManager>().isRecording = false;
            // ReplayEnd carries an Image and the replay-end controller on one object.
            Obj("ReplayEnd", canvas).AddComponent<Image>().gameObject.AddComponent<GhostSampleReplayEndController>();
        }

        static void GettingStarted()
        {
            GameObject canvas = Obj("Canvas");
            GettingStartedSampleController c = canvas.AddComponent<GettingStartedSampleController>();
            Button(canvas, "Start New Game", c.StartNewGame);
            Button(canvas, "Start Quickmatch", c.StartQuickmatch);
            // End Game reports a fixed score of 100 through GameRoundEnded.
            c.endGameButton = Button(canvas, "End Game", () => c.GameRoundEnded(100f));
        }

        static void Challenge()
        {
            GameObject canvas = Obj("Canvas");
            ChallengeSampleController c = canvas.AddComponent<ChallengeSampleController>();
            // entryPoint is the captioned label's GameObject.
            c.entryPoint = Caption(canvas, "EntryPoint", "Unity Social").gameObject;
            c.mainMenu = Obj("MainMenu", canvas);
            Button(c.mainMenu, "Quick Match", c.OnQuickMatch);
            Button(c.mainMenu, "Start Game", c.OnStartGameSession);
            c.gamePlay = Obj("GamePlay", canvas);
            c.gameScore = Label(c.gamePlay, "Score");
            Button(c.gamePlay, "Add Score", c.OnAddScore);
            Button(c.gamePlay, "End Game", c.OnEndGameSession);
            c.warning = Label(canvas, "Warning").gameObject;
            // loading is a captioned Loading... label, kept as a GameObject field.
            c.loading = Caption(canvas, "Loading", "Loading...").gameObject;
        }

        static void SessionPayload()
        {
            GameObject canvas = Obj("Canvas");
            SessionPayloadSampleController c = canvas.AddComponent<SessionPayloadSampleController>();
            c.entryPoint = Obj("EntryPoint", canvas);
            // Quick Match calls the library's QuickMatch.Start directly, not a controller method.
            Button(c.entryPoint, "Quick Match", () => QuickMatch.Start());
            c.mainMenu = Obj("MainMenu", canvas);
            Button(c.mainMenu, "Start Game", () => c.OnStartGameSession());
            c.gamePlay = Obj("GamePlay", canvas);
            c.gameTime = Label(c.gamePlay, "Time");
            c.gameSeed = Label(c.gamePlay, "Seed");
            // The game field is a child of GamePlay.
            c.gamefield = Obj("GameField", c.gamePlay);
            c.pleasewait = Caption(canvas, "PleaseWait", "Please wait...").gameObject;
            // active itself, so its clones are, but kept under an inactive holder
            c.gameItem = new GameObject("Item", typeof(RectTransform), typeof(Image), typeof(Button));
            c.gameItem.transform.SetParent(Prefabs(canvas).transform);
        }

        static void Items()
        {
            GameObject canvas = Obj("Canvas");
            // The items sample needs only its controller and one info label.
            canvas.AddComponent<ItemsSampleController>().itemInfo = Label(canvas, "ItemInfo");
        }

        static void CloudSave()
        {
            GameObject canvas = Obj("Canvas");
            ConflictController cc = canvas.AddComponent<ConflictController>();
            UserData u = canvas.AddComponent<UserData>();
            // UserData reaches the conflict handler through this field; both sit on the Canvas
            // object.
            u.conflictController = cc;
            u.userData = Caption(canvas, "UserData", "User Data: ");
            Button(canvas, "Load", u.Load);
            Button(canvas, "Save", u.Save);
            Button(canvas, "Generate New Number", u.GenerateNewNumber);
            Button(canvas, "Show Message", cc.ShowMessage);
            // The conflict modal holds a fixed message and three policy buttons, each calling the
            // ConflictController.
            cc.conflictModal = Obj("ConflictModal", canvas);
            Caption(cc.conflictModal, "Message", "Your cloud data conflicts with the data on this device.");
            Button(cc.conflictModal, "Use Remote", cc.UseRemotePolicy);
            Button(cc.conflictModal, "Use Local", cc.UseLocalPolicy);
            Button(cc.conflictModal, "Use Latest", cc.UseLatestPolicy);
        }

        static void InAppBrowserSample()
        {
            GameObject canvas = Obj("Canvas");
            BrowserOpener b = canvas.AddComponent<BrowserOpener>();
            Button(canvas, "Open Page", b.OnButtonClicked);
            Button(canvas, "Clear Cache", b.OnClearCacheClicked);
            // The bridge and JSExecute live on their own objects beside the canvas.
            Obj("InAppBrowserBridge").AddComponent<InAppBrowserBridge>();
            Obj("JSExecute").AddComponent<JSExecute>();
        }

        static void LbMenu()
        {
            GameObject canvas = Obj("Canvas");
            // The leaderboard sample's menu: Play, View Leaderboard and Exit each call the
            // controller.
            LB_MainMenuController c = canvas.AddComponent<LB_MainMenuController>();
            Button(canvas, "Play", c.PlayGame);
            Button(canvas, "View Leaderboard", c.ViewLeaderboard);
            Button(canvas, "Exit", c.Exit);
        }

        static void LbGame()
        {
            GameObject canvas = Obj("Canvas");
            LB_GameController c = canvas.AddComponent<LB_GameController>();
            // The Score label is the controller's scoreUIText, and Game Over calls GameOver.
            c.scoreUIText = Label(canvas, "Score");
            Button(canvas, "Game Over", c.GameOver);
        }
    }
}
