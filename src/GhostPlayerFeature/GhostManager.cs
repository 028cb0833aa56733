using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace GhostPlayerFeature
{
    /// <summary>
    /// Ghost Manager is a singleton objects which is responsible for dealing with communication
    /// between user code and internal recorder/replayer API.
    /// </summary>
    public class GhostManager : MonoBehaviour
    {
        /// <summary>
        /// A fake recorder/replayer implementation which prevents crashing if 
        /// API-callers do not have GhostManager in the current scene.
        /// </summary>
        private class FakeImplementation : IRecordingManager, IReplayingManager
        {
            /// <summary>
            /// Public so GhostManager can drain it. Each pair is an event name and a callback
            /// captured by Subscribe before a real player existed.
            /// </summary>
            public List<KeyValuePair<string, UnityEngine.Events.UnityAction<EventEntry>>> subscriptions =
                new List<KeyValuePair<string, UnityEngine.Events.UnityAction<EventEntry>>>();

            #region IRecordingManager

            /// <summary>
            /// Explicit interface members are reachable only through IRecordingManager or
            /// IReplayingManager references, which is how the static accessors hand this object
            /// out.
            /// </summary>
            string[] IRecordingManager.tags
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
                set
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }

            float IRecordingManager.currentTime
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            bool IRecordingManager.isRecording
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            void IRecordingManager.RecordValue(string valueName, Vector2 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.RecordValue(string valueName, Vector3 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.RecordValue(string valueName, Vector4 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.RecordValue(string valueName, Quaternion value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, double value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, int value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, string value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, bool value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, Vector2 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, Vector3 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, Vector4 value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key, Quaternion value)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.SendEvent(string key)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.Start()
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            void IRecordingManager.Stop(UnityEngine.Events.UnityAction<byte[]> callback)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            #endregion

            #region IReplayingManager

            float IReplayingManager.currentTime
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            float IReplayingManager.duration
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            bool IReplayingManager.isReplaying
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            bool IReplayingManager.hasReplayData
            {
                get
                {
                    throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
                }
            }
            
            void IReplayingManager.Load(byte[] replay)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }
            
            void IReplayingManager.Reset()
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }
            
            void IReplayingManager.Start()
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }
            
            void IReplayingManager.Stop()
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }
            
            /// <summary>
            /// Subscribe is the only member that does not throw. Callers can register handlers
            /// before the manager is in the scene, and the pairs are replayed onto real players
            /// later.
            /// </summary>
            void IReplayingManager.Subscribe(string eventName, UnityEngine.Events.UnityAction<EventEntry> callback)
            {
                subscriptions.Add(new KeyValuePair<string,UnityEngine.Events.UnityAction<EventEntry>>(eventName, callback));
            }

            void IReplayingManager.Unsubscribe(string eventName, UnityEngine.Events.UnityAction<EventEntry> callback)
            {
                throw new System.NotSupportedException("Ghost Manager was not added to scene or was destroyed already");
            }

            #endregion
        }

        /// <summary>
        /// Presents all players as one IReplayingManager. It is used only when playersCount is not
        /// 1. It reads m_ReplayManagers through the owning instance on every call, so it always
        /// sees the array built by the latest ApplyReplayerChanges.
        /// </summary>
        private class AggregatedReplayingManager : IReplayingManager
        {
            private GhostManager m_Instance;
            public AggregatedReplayingManager(GhostManager instance)
            {
                m_Instance = instance;
            }

            public bool isReplaying
            {
                get
                {
                    // True as soon as any single player is replaying, not only when all of them
                    // are.
                    return m_Instance.m_ReplayManagers.Any(x => x.isReplaying);
                }
            }
            
            public bool hasReplayData
            {
                get
                {
                    return m_Instance.m_ReplayManagers.Any(x => x.hasReplayData);
                }
            }
            
            public float currentTime
            {
                get
                {
                    // Reports the furthest-advanced player. For example, players at 2.5 and 4.0
                    // seconds give 4.0.
                    return m_Instance.m_ReplayManagers.Max(x => x.currentTime);
                }
            }
            
            public float duration
            {
                get
                {
                    // The longest loaded replay decides the duration. For example, replays of 10
                    // and 12 seconds give 12.
                    return m_Instance.m_ReplayManagers.Max(x => x.duration);
                }
            }
            
            /// <summary>
            /// Replay data belongs to a single player, so loading through the aggregate is refused.
            /// </summary>
            public void Load(byte[] replay)
            {
                throw new System.NotSupportedException("Use GhostManager.instance.GetPlayer(index).Load(...) instead.");
            }

            #region IReplayingManager

            public void Reset()
            {
                foreach( var replayManager in m_Instance.m_ReplayManagers )
                {
                    replayManager.Reset();
                }
            }
            
            public void Start()
            {
                foreach( var replayManager in m_Instance.m_ReplayManagers )
                {
                    replayManager.Start();
                }
            }
            
            public void Stop()
            {
                foreach( var replayManager in m_Instance.m_ReplayManagers )
                {
                    replayManager.Stop();
                }
            }
            
            /// <summary>
            /// Subscriptions are per player, so the aggregate refuses them rather than guess a
            /// target.
            /// </summary>
            public void Subscribe(string eventName, UnityEngine.Events.UnityAction<EventEntry> callback)
            {
                throw new System.NotSupportedException("Use GhostManager.instance.GetPlayer(index).Subscribe(...) instead.");
            }

            public void Unsubscribe(string eventName, UnityEngine.Events.UnityAction<EventEntry> callback)
            {
                throw new System.NotSupportedException("Use GhostManager.instance.GetPlayer(index).Unsubscribe(...) instead.");
            }

            #endregion
        }

        /// <summary>
        /// If set to true recording and replaying will be synchronized with fixed update calls.
        /// </summary>
        public bool useFixedUpdate;

        // Underlying recording manager
        private RecordingManager m_RecordingManager;

        // Underlying replaying manager (aggregated)
        private IReplayingManager m_ReplayManager;

        // Underlying list of replayers
        private IReplayingManager[] m_ReplayManagers;
        
        // The only instance of GhostManager itself
        private static GhostManager m_Instance;

        // Default instance of a fake implementation
        private static FakeImplementation s_FakeImplementation = new FakeImplementation();

        // Default instance of a fake player replays
        private static Dictionary<int,FakeImplementation> s_FakeMap = new Dictionary<int, FakeImplementation>();

        /// <summary>
        /// Unity creates MonoBehaviours itself, so setup happens in Awake rather than here.
        /// </summary>
        public GhostManager()
        {
        }

        /// <summary>
        /// Gets instance of the IRecordingManager or fake implementation if Ghost Manager is not
        /// present in the current scene.
        /// </summary>
        public static IRecordingManager recording
        {
            get
            {
                if (m_Instance == null)
                {
                    return s_FakeImplementation;
                }

                return m_Instance.m_RecordingManager;
            }
        }

        /// <summary>
        /// Gets instance of the IReplayingManager or fake implementation if Ghost Manager is not 
        /// present in the current scene.
        /// </summary>
        public static IReplayingManager replaying
        {
            // Subscriptions made here before Awake go to s_FakeImplementation.subscriptions, and
            // Awake later applies them to every player.
            get
            {
                if (m_Instance == null)
                {
                    return s_FakeImplementation;
                }

                return m_Instance.m_ReplayManager;
            }
        }

        /// <summary>
        /// Update recording settings.
        /// </summary>
        /// <param name="expectedEventCount">
        /// Number of expected events in replay. This does not need to be accurate as long
        /// as it does not exceed maximum number of events.
        /// </param>
        /// <param name="expectedCacheSize">
        /// Number of expected event names in replay.
        /// </param>
        /// <param name="expectedEventTypeCount">
        /// Maximum number of event types.
        /// </param>
        /// <param name="playersCount">
        /// Number of players available for replaying.
        /// </param>
        public static void UpdateSettings(
            int expectedEventCount,
            int expectedCacheSize,
            int expectedEventTypeCount,
            int playersCount)
        {
            if (m_Instance == null)
            {
                throw new System.InvalidOperationException("Ghost Manager was not created yet");
            }

            // Only playersCount is stored on the component. The other three values go straight to
            // the recorder and leave the inspector fields of the same names unchanged.
            m_Instance.playersCount = playersCount;
            m_Instance.m_RecordingManager.expectedEventCount = expectedEventCount;
            m_Instance.m_RecordingManager.expectedCacheSize = expectedCacheSize;
            m_Instance.m_RecordingManager.expectedEventTypeCount = expectedEventTypeCount;
            m_Instance.m_RecordingManager.ApplySettings();
            // Rebuilds the replayers after playersCount changes, so any IReplayingManager
            // references obtained earlier point to destroyed components.
            m_Instance.ApplyReplayerChanges();
        }
        
        /// <summary>
        /// Gets the replay manager for one of the players.
        /// </summary>
        /// <param name="index">
        /// Index of player in the scene. Use the "playersCount" to set expected number of players.</param>
        /// <seealso cref="playersCount"/>
        public static IReplayingManager GetPlayer(int index)
        {
            if (m_Instance == null)
            {
                // We are building in a safe manner against human errors
                FakeImplementation implementation;
                if(!s_FakeMap.TryGetValue(index, out implementation))
                {
                    implementation = new FakeImplementation();
                    s_FakeMap.Add(index, implementation);
                }
                return implementation;
            }

            // With an instance, the index must lie in 0 to playersCount-1. For example, with
            // playersCount 2, index 2 logs an error and yields null.
            if (index < 0 || index >= m_Instance.playersCount)
            {
                Debug.LogErrorFormat("There is no player with index '{0}' in Ghost Player.", index);
                return null;
            }

            return m_Instance.m_ReplayManagers[index];
        }
        
        /// <summary>
        /// Minimum count of events which can be recorded.
        /// </summary>
        public int expectedEventCount = 1024;

        /// <summary>
        /// Minimum count of event type names which can be recorded.
        /// </summary>
        public int expectedCacheSize = 32;

        /// <summary>
        /// Minimum count of event types which can be recorded.
        /// </summary>
        public int expectedEventTypeCount = 8;

        /// <summary>
        /// Number of players available in the scene for replaying.
        /// </summary>
        public int playersCount = 1;

        /// <summary>
        /// useFixedUpdate is read only at creation time. Changing it later affects only replayers
        /// rebuilt by UpdateSettings.
        /// </summary>
        private ReplayingManager CreateReplayManager()
        {
            if (useFixedUpdate)
            {
                return gameObject.AddComponent<FixedUpdateReplayingManager>();
            }
            else
            {
                return gameObject.AddComponent<RegularUpdateReplayingManager>();
            }
        }

        /// <summary>
        /// Called only from Awake, so the recorder's update mode is fixed for the lifetime of the
        /// instance.
        /// </summary>
        private RecordingManager CreateRecordingManager()
        {
            if (useFixedUpdate)
            {
                return gameObject.AddComponent<FixedUpdateRecordingManager>();
            }
            else
            {
                return gameObject.AddComponent<RegularUpdateRecordingManager>();
            }
        }
        
        /// <summary>
        /// Replaces every replayer component on this object with playersCount fresh ones, then
        /// moves the per-index subscriptions queued through GetPlayer onto them.
        /// </summary>
        void ApplyReplayerChanges()
        {
            // First remove old managers
            foreach(var manager in gameObject.GetComponents<ReplayingManager>())
            {
                // DestroyImmediate removes the old components now rather than at the end of the
                // frame, before the new ones are added in the same call.
                DestroyImmediate(manager);
            }

            // With playersCount 0 the array is empty, and the branch below picks the aggregate.
            m_ReplayManagers = new ReplayingManager[playersCount];
            for (var i = 0; i < playersCount; i++)
            {
                m_ReplayManagers[i] = CreateReplayManager();
            }

            // A single player is exposed directly. Any other count goes through the aggregate,
            // whose Load and Subscribe throw.
            if (playersCount == 1)
            {
                this.m_ReplayManager = m_ReplayManagers[0];
            }
            else
            {
                this.m_ReplayManager = new AggregatedReplayingManager(this);
            }

            foreach(var fake in s_FakeMap)
            {
                var player = GetPlayer(fake.Key);
                // A queued index outside the new player range logs an error in GetPlayer, and its
                // subscriptions are skipped.
                if( player != null )
                {
                    foreach( var sub in fake.Value.subscriptions)
                    {
                        player.Subscribe(sub.Key, sub.Value);
                    }
                }
            }

            // The map is cleared even for skipped indices, so their queued subscriptions are
            // dropped for good.
            s_FakeMap.Clear();
        }

        void Awake()
        {
            // A second GhostManager destroys its whole GameObject, leaving the first instance and
            // its components in charge.
            if (m_Instance != null && m_Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            // Must come before ApplyReplayerChanges, which calls GetPlayer to move queued
            // per-index subscriptions.
            m_Instance = this;
            ApplyReplayerChanges();
            // Unlike the replayers, the recorder is created once and its sizes are copied from the
            // inspector fields before ApplySettings.
            this.m_RecordingManager = CreateRecordingManager();

            this.m_RecordingManager.expectedEventCount = expectedEventCount;
            this.m_RecordingManager.expectedCacheSize = expectedCacheSize;
            this.m_RecordingManager.expectedEventTypeCount = expectedEventTypeCount;
            this.m_RecordingManager.ApplySettings();

            // Keeps the manager across scene loads, so the static accessors keep returning the
            // same recorder and players.
            DontDestroyOnLoad(this);

            // Subscriptions made through the replaying accessor before Awake apply to every
            // player, not to one index.
            foreach( var s in s_FakeImplementation.subscriptions)
            {
                foreach( var player in m_ReplayManagers)
                {
                    player.Subscribe(s.Key, s.Value);
                }
            }

            // Cleared so a later instance does not register the same callbacks again.
            s_FakeImplementation.subscriptions.Clear();
        }

        void OnDestroy()
        {
            if (m_Instance.gameObject == gameObject)
            {
                m_Instance = null;
            }
        }
    }
}
