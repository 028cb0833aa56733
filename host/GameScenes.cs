// The game's scenes: the objects each scene's scripts read, with their
// components, tags, colliders and references, and the managers of a launch.
using GhostPlayerFeature;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the game's scenes in code and registers them by name. Each builder creates
    /// GameObjects with the tags, colliders, rigidbodies, sprites and components the game's scripts
    /// read, then wires those scripts together by assigning their public fields. Launch makes the
    /// managers of a launch, while Play, Tutorial, Leaderboards, Settings and Credits each build
    /// one scene. Part builders and small helpers create the camera, ship, planets, bounds and
    /// targets, and they keep templates under inactive holders. Sprite names go through
    /// GameHost.Sprite, so they resolve to the cached objects GameHost.Start registered.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// Target draws each rotator with In_1.&lt;shields + spikes&gt;, so every rotator's piece
        /// count must stay between 1 and this value, the range GameHost.Start registers; the
        /// rotators built here use 1 to 3.
        /// </summary>
        public const int MaxStage = 3; // shields and spikes on one rotator: its sprite In_<level>.<stage>
        /// <summary>
        /// Radius of the circle on which Target spreads a rotator's shields and spikes.
        /// </summary>
        const float Ring = 1.4f;       // rotators' pieces, outside the Timer ring (0.8)

        public static void Register()
        {
            Engine.RegisterScene("play", Play);
            Engine.RegisterScene("tutorial", Tutorial);
            // The leaderboards and ShowLeaderboard names build the same scene.
            Engine.RegisterScene("leaderboards", Leaderboards);
            Engine.RegisterScene("ShowLeaderboard", Leaderboards);
            Engine.RegisterScene("settings", Settings);
            Engine.RegisterScene("credits", Credits);
        }

        // the persistent managers of a launch
        public static void Launch()
        {
            GameObject gm = Obj("GameManager");
            // The gem template sits in an inactive Prefabs child of GameManager: a
            // ScorePoint-tagged trigger of radius 0.1 with a kinematic body, a gem sprite and a
            // Point script.
            GameObject gem = Obj("PointGem", Prefabs(gm), 0f, 0f, "ScorePoint");
            Circle(gem, 0.1f, true);
            Body(gem, true);
            Art(gem, "gem");
            gem.AddComponent<Point>();
            // GameManager reaches the template through pointGem.
            gm.AddComponent<GameManager>().pointGem = gem;

            SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
            // Clips come from GameHost.Clips: one second for effects and voice lines, five seconds
            // for ambience and sixty for music, each named after its entry.
            sound.sounds = GameHost.Clips(1f, "sfx_click", "sfx_jump", "sfx_land", "sfx_score_combo", "sfx_spikeDeath",
                "sfx_bounceDeath", "sfx_timeoutDeath", "VO_welcome", "VO_Game over", "VO_new high score");
            sound.bounce = GameHost.Clips(1f, "sfx_bounce_1", "sfx_bounce_2", "sfx_bounce_3");
            sound.voiceStartGame = GameHost.Clips(1f, "VO_start_1", "VO_start_2");
            sound.voiceGoodLuck = GameHost.Clips(1f, "VO_good_luck_1", "VO_good_luck_2");
            sound.voiceBadLuck = GameHost.Clips(1f, "VO_bad_luck_1", "VO_bad_luck_2");
            sound.ambientEasy = GameHost.Clips(5f, "ambient_easy_1", "ambient_easy_2");
            sound.ambientHard = GameHost.Clips(5f, "ambient_hard_1", "ambient_hard_2");
            sound.menuMusics = GameHost.Clips(60f, "music_menu_1", "music_menu_2");
            sound.gameMusics = GameHost.Clips(60f, "music_game_1", "music_game_2", "music_game_3");

            Obj("ScoreManager").AddComponent<ScoreManager>();
            Obj("AdsManager").AddComponent<AdsManager>();
            Obj("AnalyticsManager").AddComponent<AnalyticsManager>();
            ColorManager colors = Obj("ColorManager").AddComponent<ColorManager>();
            // ColorManager gets one outer and one inner planet colour and two spin colours, white
            // and a yellow.
            colors.outerCircle = new Color(0.4f, 0.8f, 1f);
            colors.innerCircle = new Color(1f, 0.6f, 0.2f);
            colors.spin = new[] { Color.white, new Color(1f, 0.9f, 0.3f) };
            Obj("GhostManager").AddComponent<GhostManager>();
            Obj("UnitySocialIntegrationController").AddComponent<UnitySocialIntegrationController>();
        }

        /// <summary>
        /// Builds the main scene: camera, ship, start planet and bounds with the target remover,
        /// and a TargetManager whose target templates sit in its inactive Prefabs holder. It then
        /// builds the MainMenu object, whose MenuManager receives every menu panel, button and
        /// text.
        /// </summary>
        static void Play()
        {
            GameObject cam = Camera();
            Player player = Ship();
            GameObject startPlanet = StartPlanet();
            Bounds(cam, true);

            TargetManager targets = Obj("TargetManager").AddComponent<TargetManager>();
            GameObject prefabs = Prefabs(targets.gameObject);
            // Each tuple is a Target field name, a shield count and a spike count: ("RotateLeft",
            // 2, 1) makes a RotateLeft rotator of two shields and one spike, drawn with
            // In_1.3_Dead.
            targets.TGroup1 = new[] { Target(prefabs, "Group1A", ("RotateLeft", 1, 0)), Target(prefabs, "Group1B", ("RotateLeft", 2, 0)) };
            targets.TGroup2 = new[] { Target(prefabs, "Group2A", ("RotateLeft", 3, 0)), Target(prefabs, "Group2B", ("RotateLeft", 2, 0), ("RotateRight", 1, 0)) };
            targets.TGroup3 = new[] { Target(prefabs, "Group3A", ("RotateLeft", 2, 1), ("RotateRight", 1, 0)) };
            targets.TGroup4 = new[] { Target(prefabs, "Group4A", ("RotateLeft", 2, 1), ("RotateRight", 2, 0)) };
            // Targets holds the free-standing templates; FreeB has three rotators, one of them in
            // the RotateLeft2 field.
            targets.Targets = new[]
            {
                Target(prefabs, "FreeA", ("RotateLeft", 2, 1), ("RotateRight", 1, 1)),
                Target(prefabs, "FreeB", ("RotateLeft", 1, 1), ("RotateLeft2", 1, 0), ("RotateRight", 2, 0)),
            };
            // The ship's death effect is a template in the same inactive holder as the targets.
            player.deadFx = DeadFx(prefabs);

            GameObject main = Obj("MainMenu");
            // The menu follows the camera through FollowObject, as the bounds do.
            main.AddComponent<FollowObject>().target = cam;
            main.AddComponent<LB_Leaderboard>();
            MenuManager menu = main.AddComponent<MenuManager>();
            menu.ship = player.gameObject;
            menu.startTarget = startPlanet;

            menu.StartMenu = Obj("StartMenu", main);
            Button(menu.StartMenu, "Play", menu.Play);
            GameObject sound = Button(menu.StartMenu, "Sound", menu.Sound);
            // The Sound button's own Image is handed to MenuManager together with the soundOn and
            // soundOff sprites.
            menu.soundImg = sound.AddComponent<Image>();
            menu.soundOn = GameHost.Sprite("sound_on");
            menu.soundOff = GameHost.Sprite("sound_off");
            Button(menu.StartMenu, "Leaderboards", menu.OpenLeaderboards);
            // This click goes straight to the library's QuickMatch.Start rather than to a
            // MenuManager method.
            menu.utdsQuickMatch = Button(menu.StartMenu, "utdsQuickMatch", UnitySocial.QuickMatch.Start);
            menu.noAdsButton = Obj("NoAds", menu.StartMenu);

            menu.UI = Obj("UI", main);
            menu.scoreText = Tmp(menu.UI, "Score");
            menu.scoreText.gameObject.AddComponent<Animator>();
            menu.ghostScoreText = Tmp(menu.UI, "GhostScore");
            // The score display sits 4 units above the UI origin as a 0.5 trigger with a kinematic
            // body, its ScoreDisplay pointing at the Score text object; GemTargetPlaceHolder marks
            // the same point.
            GameObject display = Obj("ScoreDisplay", menu.UI, 0f, 4f);
            Circle(display, 0.5f, true);
            Body(display, true);
            display.AddComponent<ScoreDisplay>().tmScoreDisplay = menu.scoreText.gameObject;
            Obj("GemTargetPlaceHolder", menu.UI, 0f, 4f);

            menu.MediaButtons = Obj("MediaButtons", main);
            Button(menu.MediaButtons, "Facebook", menu.OpenFacebook);
            Button(menu.MediaButtons, "Store", menu.OpenStoreLink);
            Button(menu.MediaButtons, "Rate", menu.RateUs);
            menu.SettingsButton = Button(main, "Settings", menu.OpenSettings);

            menu.continueGamePopUp = Obj("ContinuePopUp", main);
            menu.countdownDisplay = Tmp(menu.continueGamePopUp, "Countdown");
            Button(menu.continueGamePopUp, "Yes", menu.ContinueYesPressed);
            Button(menu.continueGamePopUp, "No", menu.ContinueNoPressed);
            // The continue pop-up is built complete, with its countdown and Yes/No buttons, then
            // hidden so the scene starts without it.
            menu.continueGamePopUp.SetActive(false);
        }

        static void Tutorial()
        {
            // first, so that the tutorial state is set before the targets wake
            TutorialManager tutorial = Obj("TutorialCanvas", null, 0f, 0f, "TutorialCanvas").AddComponent<TutorialManager>();
            // A TargetManager with no groups assigned.
            Obj("TargetManager").AddComponent<TargetManager>();
            GameObject cam = Camera();
            tutorial.player = Ship();
            StartPlanet();
            // Bounds without the RemoveTarget object.
            Bounds(cam, false);
            GameObject steps = Obj("Targets");
            // Step1 has no rotator, Step2 one shield, and Step3 a shield and a spike.
            Target[] chain =
            {
                Target(steps, "Step1").GetComponent<Target>(),
                Target(steps, "Step2", ("RotateLeft", 1, 0)).GetComponent<Target>(),
                Target(steps, "Step3", ("RotateLeft", 1, 1)).GetComponent<Target>(),
            };
            for (int i = 0; i < chain.Length; i++)
            {
                // Steps alternate in x and climb 4 units each: (0, 2.5), (1, 6.5), (0, 10.5).
                chain[i].transform.position = new Vector3(i % 2 == 0 ? 0f : 1f, 2.5f + 4f * i, 0f);
                // Each step points to the next step's transform, and the last step gets null.
                chain[i].nextTargetPos = i + 1 < chain.Length ? chain[i + 1].transform : null;
            }
            // The ship starts aimed at the first step.
            tutorial.player.target = chain[0].transform;
            // The tutorial's death effect lives in its own inactive holder under Targets.
            tutorial.player.deadFx = DeadFx(Prefabs(steps));
            // The step count equals the chain length, 3.
            tutorial.numberOfSteps = chain.Length;
        }

        /// <summary>
        /// Builds the leaderboard scene on one root: local, friends and global containers with
        /// rank, name and score labels, three tabs, share and reset buttons, a continue button and
        /// the name-entry panels.
        /// </summary>
        static void Leaderboards()
        {
            GameObject root = Obj("Leaderboards");
            LB_StandardHighScores scores = root.AddComponent<LB_StandardHighScores>();
            // _scoreManager is the LB_Leaderboard on the same root.
            scores._scoreManager = root.AddComponent<LB_Leaderboard>();
            SocialLeaderboardManager social = root.AddComponent<SocialLeaderboardManager>();
            LeaderboardTabManager tabs = root.AddComponent<LeaderboardTabManager>();

            GameObject all = scores.AllLeaderboardsContainer = Obj("AllLeaderboards", root);
            social.LocalLeaderboardContainer = Obj("Local", all);
            // The local labels belong to LB_StandardHighScores, and the friends and global labels
            // belong to SocialLeaderboardManager.
            scores.leaderboardUIText_rank = Label(social.LocalLeaderboardContainer, "Rank");
            scores.leaderboardUIText_name = Label(social.LocalLeaderboardContainer, "Name");
            scores.leaderboardUIText_score = Label(social.LocalLeaderboardContainer, "Score");
            social.SocialLeaderboardContainer = Obj("Friends", all);
            social.socialLeaderboardUIText_rank = Label(social.SocialLeaderboardContainer, "Rank");
            social.socialLeaderboardUIText_name = Label(social.SocialLeaderboardContainer, "Name");
            social.socialLeaderboardUIText_score = Label(social.SocialLeaderboardContainer, "Score");
            social.GlobalLeaderboardContainer = Obj("Global", all);
            social.globalLeaderboardUIText_rank = Label(social.GlobalLeaderboardContainer, "Rank");
            social.globalLeaderboardUIText_name = Label(social.GlobalLeaderboardContainer, "Name");
            social.globalLeaderboardUIText_score = Label(social.GlobalLeaderboardContainer, "Score");
            // Each tab object is shared: both LeaderboardTabManager and SocialLeaderboardManager
            // reference it, and its click calls the social manager.
            tabs.LocalLeaderboardTab = social.LocalLeaderboardTab = Tab(all, "LocalTab", social.OnLocalTabPressed);
            tabs.SocialLeaderboardTab = social.SocialLeaderboardTab = Tab(all, "SocialTab", social.OnSocialTabPressed);
            tabs.GlobalLeaderboardTab = social.GlobalLeaderboardTab = Tab(all, "GlobalTab", social.OnGlobalTabPressed);
            Button(all, "ShareTwitter", scores.ShareTwitter);
            Button(all, "ShareFacebook", scores.ShareFacebook);
            Button(all, "ResetLeaderboard", scores.ResetLeaderboard);

            scores.continueMenuButton = Button(root, "ContinueButton", scores.ContinueButton);
            scores.enterNamePanel = Obj("EnterName", root);
            // This InputField is reachable by a typed LB_StandardHighScores.playerNameInputField =
            // text command, since the field's owner sits on the active root.
            scores.playerNameInputField = Obj("NameInput", scores.enterNamePanel).AddComponent<InputField>();
            Button(scores.enterNamePanel, "NameSubmit", scores.NameSubmit);
            scores.enterNamePanel_joystick = Obj("EnterNameJoystick", root);
            // The joystick variant of name entry starts hidden.
            scores.enterNamePanel_joystick.SetActive(false);
        }

        /// <summary>
        /// Builds the settings scene: the main screen with toggles and link buttons, hidden
        /// sub-screens for more games, credits, legal text and debug, and Back and Close buttons on
        /// the root.
        /// </summary>
        static void Settings()
        {
            GameObject root = Obj("Settings");
            SettingsScene settings = root.AddComponent<SettingsScene>();
            GameObject screen = settings.SettingsScreen = Obj("SettingsScreen", root);
            // Button returns the GameObject, so the Image for the difficulty sprites is added to
            // the toggle button itself.
            settings.difficultyImage = Button(screen, "Difficulty", settings.ToggleDifficultyPressed).AddComponent<Image>();
            settings.difficultyEasyImage = GameHost.Sprite("difficulty_easy");
            settings.difficultyHardImage = GameHost.Sprite("difficulty_hard");
            settings.soundImg = Button(screen, "Sound", settings.ToggleSound).AddComponent<Image>();
            settings.soundOn = GameHost.Sprite("sound_on");
            settings.soundOff = GameHost.Sprite("sound_off");
            settings.MoreAppsButton = Button(screen, "MoreGames", settings.MoreGamesButtonPressed);
            Button(screen, "Credits", settings.CreditsScreenButtonPressed);
            Button(screen, "Privacy", settings.PrivacyButtonPressed);
            Button(screen, "Terms", settings.TOSButtonPressed);
            Button(screen, "Tutorial", settings.TutorialButtonPressed);
            Button(screen, "Twitter", settings.OpenTwitterButtonPressed);
            Button(screen, "Facebook", settings.OpenFBButtonPressed);
            Button(screen, "Support", settings.SupportButtonPressed);
            Button(screen, "Restore", settings.RestoreButtonPressed);
            settings.debugButton = Button(screen, "Debug", settings.DebugScreenButtonPressed);
            settings.utdsEntryPoint = Obj("utdsEntryPoint", screen);
            settings.VersionNumber = Label(screen, "Version");

            settings.MoreGamesScreen = Obj("MoreGamesScreen", root);
            settings.CreditsScreen = Obj("CreditsScreen", root);
            settings.LegalScreen = Obj("LegalScreen", root);
            GameObject debug = settings.DebugScreen = Obj("DebugScreen", root);
            // The debug screen's two InputFields can be typed into with
            // SettingsScene.startScoreInputField = text or SettingsScene.timeoutInputField = text
            // even while hidden, because Find checks only SettingsScene's own object.
            settings.startScoreInputField = Obj("StartScore", debug).AddComponent<InputField>();
            Button(debug, "SaveStartScore", settings.SaveStartScore);
            settings.timeoutInputField = Obj("Timeout", debug).AddComponent<InputField>();
            Button(debug, "SaveTimeout", settings.SaveTimeout);
            settings.BackButton = Button(root, "Back", settings.BackButtonPressed);
            Button(root, "Close", settings.CloseSettings);
            // After this, only SettingsScreen and Close are visible among the root's children;
            // Back stays hidden too.
            foreach (GameObject hidden in new[] { settings.MoreGamesScreen, settings.CreditsScreen, settings.LegalScreen, debug, settings.BackButton })
            {
                hidden.SetActive(false);
            }
        }

        // no script of the game drives the credits screen: its back button returns to the settings
        static void Credits()
        {
            GameObject root = Obj("Credits");
            // The title text is set here, on a plain label.
            Label(root, "Title").text = "Another Space Game";
            Button(root, "Back", () => SceneManager.LoadScene("settings"));
        }

        // ---- parts ----

        static GameObject Camera()
        {
            // Tagged MainCamera, which the scene's scripts can look up by tag.
            GameObject cam = Obj("Main Camera", null, 0f, 0f, "MainCamera");
            cam.transform.position = new Vector3(0f, 1.44f, -10f); // the ship's height + CameraFollow.offsetY
            // An orthographic size of 5 shows 10 world units vertically.
            cam.AddComponent<Camera>().orthographicSize = 5f;
            CameraFollow follow = cam.AddComponent<CameraFollow>();
            // CameraFollow gets two star particle systems, both children of the camera.
            follow.pe1 = Obj("Stars1", cam).AddComponent<ParticleSystem>();
            follow.pe2 = Obj("Stars2", cam).AddComponent<ParticleSystem>();
            return cam;
        }

        static Player Ship()
        {
            // Tagged Player, 1.56 below the origin; it has a solid 0.15 circle and a Rigidbody2D
            // of the default dynamic type.
            GameObject ship = Obj("Ship", null, 0f, -1.56f, "Player");
            ship.AddComponent<Rigidbody2D>();
            Circle(ship, 0.15f, false);
            ship.AddComponent<Animator>();
            // The ship's sprite sits on a child, ShipSprite.
            Art(Obj("ShipSprite", ship), "ship");
            Player player = ship.AddComponent<Player>();
            player.speed = 500f;          // 10 units/s per launch
            player.hangTimeDuration = 1.5f;
            return player;
        }

        // under the ship at the start; its ring takes the ship back after a bounce on the first jump
        static GameObject StartPlanet()
        {
            // Placed 0.05 below the ship; its Timer child is the same 0.8 trigger ring, tagged
            // Timer, that Target builds.
            GameObject planet = Obj("StartPlanet", null, 0f, -1.61f);
            Art(planet, "planet");
            Circle(Obj("Timer", planet, 0f, 0f, "Timer"), 0.8f, true);
            return planet;
        }

        // side dead zones, and below the view the remover of passed targets, all following the camera
        static void Bounds(GameObject cam, bool remover)
        {
            GameObject bounds = Obj("Bounds");
            bounds.AddComponent<FollowObject>().target = cam;
            // The dead zones are circles of radius 50 centred 54 to each side, so their inner
            // edges stand 4 units left and right of the Bounds origin.
            Circle(Obj("DeadZoneLeft", bounds, -54f, 0f, "DeadZone"), 50f, true);
            Circle(Obj("DeadZoneRight", bounds, 54f, 0f, "DeadZone"), 50f, true);
            if (remover)
            {
                // The remover has radius 20 centred 27 below, so its top edge is 7 units below the
                // Bounds origin; it is a kinematic trigger body carrying RemoveTarget.
                GameObject remove = Obj("RemoveTarget", bounds, 0f, -27f);
                Circle(remove, 20f, true);
                Body(remove, true);
                remove.AddComponent<RemoveTarget>();
            }
        }

        static GameObject DeadFx(GameObject prefabs)
        {
            // An explosion sprite and a particle system on a template placed in the given inactive
            // holder.
            GameObject fx = Obj("DeadFx", prefabs);
            Art(fx, "explosion");
            fx.AddComponent<ParticleSystem>();
            return fx;
        }

        // a planet with its rotators
        static GameObject Target(GameObject parent, string name, params (string field, int shields, int spikes)[] rotators)
        {
            // Tagged Target with a 0.35 trigger circle; outerCircle, innerCircle and Points are
            // empty children handed to the Target script.
            GameObject go = Obj(name, parent, 0f, 0f, "Target");
            Circle(go, 0.35f, true);
            go.AddComponent<Animator>();
            Target target = go.AddComponent<Target>();
            target.outerCircle = Obj("outerCircle", go);
            target.innerCircle = Obj("innerCircle", go);
            // The Timer child is a 0.8 trigger ring with a Timer script and timer_ring sprite,
            // inactive from the start.
            target.Timer = Obj("Timer", go, 0f, 0f, "Timer");
            Circle(target.Timer, 0.8f, true);
            Art(target.Timer, "timer_ring");
            target.Timer.AddComponent<Timer>();
            target.Timer.SetActive(false);
            // Circle and Flash hold the GameObjects of their sprite renderers, not the renderers.
            target.Circle = Art(Obj("Circle", go), "planet").gameObject;
            target.Flash = Art(Obj("Flash", go), "flash").gameObject;
            target.Points = Obj("Points", go);
            foreach ((string field, int shields, int spikes) in rotators)
            {
                // n pieces per rotator; its sprite is always level 1, In_1.<n>, with _Dead added
                // when there is any spike.
                int n = shields + spikes;
                GameObject rotator = Obj(field, go);
                Art(rotator, "In_1." + n + (spikes > 0 ? "_Dead" : ""));
                for (int k = 0; k < n; k++)
                {
                    // Pieces are spread evenly on the Ring circle from angle 0: for n = 3 they sit
                    // at 0, 120 and 240 degrees, i.e. (1.4, 0), (-0.7, 1.21), (-0.7, -1.21).
                    float a = k * 2f * Mathf.PI / n;
                    // The first `shields` indices are shields and the rest are spikes: shields 2
                    // and spikes 1 make k = 2 the spike, tagged Dead and drawn with the spike
                    // sprite.
                    bool spike = k >= shields;
                    GameObject piece = Obj(spike ? "Spike" : "Shield", rotator, Ring * Mathf.Cos(a), Ring * Mathf.Sin(a), spike ? "Dead" : null);
                    // Every piece gets a solid 0.3 collider; shields have no sprite of their own.
                    Circle(piece, 0.3f, false);
                    if (spike)
                    {
                        Art(piece, "spike");
                    }
                }
                // Reflection stores the rotator's transform in the Target field named by the
                // tuple, so that name must be a public field of Target.
                typeof(Target).GetField(field).SetValue(target, rotator.transform);
            }
            return go;
        }

        // ---- small helpers ----

        internal static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f, string tag = null)
        {
            GameObject go = new GameObject(name);
            if (tag != null)
            {
                go.tag = tag;
            }
            if (parent != null)
            {
                // The position is set after parenting, so x and y are relative to the parent, or
                // world coordinates when there is none.
                go.transform.SetParent(parent.transform);
            }
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        // an inactive holder: templates inside it are live only as clones
        internal static GameObject Prefabs(GameObject parent)
        {
            // Children of the holder are inactive in the hierarchy, so GameHost's Find and Click
            // pass over them.
            GameObject holder = Obj("Prefabs", parent);
            holder.SetActive(false);
            return holder;
        }

        static SpriteRenderer Art(GameObject go, string sprite)
        {
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = GameHost.Sprite(sprite);
            return renderer;
        }

        static void Circle(GameObject go, float radius, bool trigger)
        {
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = radius;
            circle.isTrigger = trigger;
        }

        static void Body(GameObject go, bool kinematic)
        {
            go.AddComponent<Rigidbody2D>().isKinematic = kinematic;
        }

        internal static GameObject Button(GameObject parent, string name, UnityAction onClick)
        {
            GameObject go = Obj(name, parent);
            // The listener goes on the new Button's onClick, which GameHost's click command
            // invokes; the GameObject is returned so callers can add an Image or keep it in a
            // field.
            go.AddComponent<Button>().onClick.AddListener(onClick);
            return go;
        }

        static GameObject Tab(GameObject parent, string name, UnityAction onClick)
        {
            GameObject tab = Button(parent, name, onClick);
            // A tab is a button with an empty TabInactiveLine child.
            Obj("TabInactiveLine", tab);
            return tab;
        }

        internal static Text Label(GameObject parent, string name)
        {
            return Obj(name, parent).AddComponent<Text>();
        }

        static TextMeshProUGUI Tmp(GameObject parent, string name)
        {
            // Gives TextMeshPro text, where Label gives plain UI Text.
            return Obj(name, parent).AddComponent<TextMeshProUGUI>();
        }
    }
}
