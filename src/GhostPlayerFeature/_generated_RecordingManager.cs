/*
 * Records a timed list of named events for one session and returns it as bytes. Start only queues
 * a start request, and SendEvent and RecordValue add entries to a cache stamped with the current
 * clock. OnStep, driven by the subclasses each frame or after each physics step, turns requests
 * into state changes and moves cached entries into the main list. Stop queues an end entry and an
 * end request; the step that ends the session flushes that entry, and one frame later the
 * serialized list goes to the callback given to Stop. OnUpdate advances the clock only while the
 * session is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace GhostPlayerFeature
{
	internal abstract class RecordingManager : MonoBehaviour, IRecordingManager
	{
		/// <summary>
		/// Holds the finished recording; m_CacheEntries holds entries sent since the last OnStep,
		/// which moves them here in send order.
		/// </summary>
		private List<EventEntry> m_EventEntries;
		private List<EventEntry> m_CacheEntries;
		/// <summary>
		/// Seconds since the session became active, summed from the deltas passed to OnUpdate;
		/// Start resets it to zero.
		/// </summary>
		private float m_CurrentTime;
		protected bool m_ActiveSession;
		/// <summary>
		/// Start and Stop only set these request flags; OnStep applies them, so m_ActiveSession
		/// changes only inside OnStep.
		/// </summary>
		protected bool m_RequestedActiveSessionToStart;
		protected bool m_RequestedActiveSessionToEnd;

		/// <summary>
		/// Maps each event key to the value type it first carried this session, with null for
		/// valueless events; Start clears it.
		/// </summary>
		private Dictionary<string, Type> m_TypeIdForEvent;

		private string[] m_Tags = new string[0];
		string[] IRecordingManager.tags { get { return m_Tags; } set { m_Tags = value; } }
		float IRecordingManager.currentTime { get { return m_CurrentTime; } }
		/// <summary>
		/// True from Start until Stop, even before OnStep has made the session active, and false as
		/// soon as Stop has been requested.
		/// </summary>
		bool IRecordingManager.isRecording { get { return (m_ActiveSession || m_RequestedActiveSessionToStart) && !m_RequestedActiveSessionToEnd; } }

		/// <summary>
		/// Initial capacities for ApplySettings; Awake uses the defaults, and new values take
		/// effect only when ApplySettings runs again outside a session.
		/// </summary>
		internal int expectedEventCount { get; set; }
		internal int expectedCacheSize { get; set; }
		internal int expectedEventTypeCount { get; set; }

		protected RecordingManager()
		{
			expectedEventCount = 1024;
			expectedCacheSize = 32;
			expectedEventTypeCount = 8;
		}

		/// <summary>
		/// Reallocates the three collections at the expected capacities and drops any recorded
		/// data; it throws while a session is recording.
		/// </summary>
		public void ApplySettings()
		{
			ThrowIfActiveSession();
			m_EventEntries = new List<EventEntry>(expectedEventCount);
			m_CacheEntries = new List<EventEntry>(expectedCacheSize);
			m_TypeIdForEvent = new Dictionary<string, Type>(expectedEventTypeCount);
		}

		protected virtual void OnStarted()
		{
		}

		protected void OnStep()
		{
			if (m_RequestedActiveSessionToStart)
			{
				m_ActiveSession = true;
				m_RequestedActiveSessionToStart = false;
			}
			// The flush also runs on the ending step, so the end entry queued by Stop reaches the
			// main list.
			if (m_ActiveSession || m_RequestedActiveSessionToEnd)
			{
				for (int i = 0; i < m_CacheEntries.Count; ++i)
				{
					// Each cached entry goes through UpdateTime with the clock value at this step
					// before it is appended.
					m_EventEntries.Add(m_CacheEntries[i].UpdateTime(m_CurrentTime));
				}
				m_CacheEntries.Clear();
			}
			if (m_RequestedActiveSessionToEnd)
			{
				m_ActiveSession = false;
				m_RequestedActiveSessionToEnd = false;
				if (Application.isEditor)
				{
					// A List grows its capacity only when more entries are added than it holds, so
					// a true check means the session outgrew the configured sizes. The warning
					// suggests each final size rounded up to a power of two.
					if (m_TypeIdForEvent.Count > expectedEventTypeCount || m_CacheEntries.Capacity > expectedCacheSize || m_EventEntries.Capacity > expectedEventCount)
					{
						Debug.LogWarningFormat("Configure GhostManager using following numbers to achieve better performance:\n\tEvent capacity: {0}\n\tCache capacity: {1}\n\tType capacity: {2}", UpperPowerOfTwo(m_EventEntries.Capacity), UpperPowerOfTwo(m_CacheEntries.Capacity), UpperPowerOfTwo(m_TypeIdForEvent.Count));
					}
				}
				//	Last update to EventEntry happens after this frame, so wait 1 frame to get correct results and callback
				StartCoroutine(ExecuteEndCallback());
			}

		}

		protected void OnUpdate(float time)
		{
			if (m_ActiveSession)
			{
				// The clock stays still until OnStep activates the session, so it is still zero on
				// the update of the frame in which Start was requested.
				m_CurrentTime += time;
			}
		}

		void IRecordingManager.Start()
		{
			ThrowIfActiveSession();
			m_RequestedActiveSessionToStart = true;
			m_RequestedActiveSessionToEnd = false;
			m_CurrentTime = 0.0f;
			// Start is allowed once Stop has been requested, because the end request makes
			// ThrowIfActiveSession pass; this clearing then discards that unfinished recording.
			m_CacheEntries.Clear();
			m_EventEntries.Clear();
			m_TypeIdForEvent.Clear();
			// The begin marker goes straight into the main list at time zero instead of through
			// the cache.
			m_EventEntries.Add(EventEntry.Create(m_CurrentTime, "begin"));
			OnStarted();
		}

		/// <summary>
		/// Each SendEvent overload checks the session, locks the key to the value's runtime type,
		/// and caches an entry stamped with the current clock.
		/// </summary>
		void IRecordingManager.SendEvent(string key, double value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value));
		}
		void IRecordingManager.SendEvent(string key, int value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value));
		}

		void IRecordingManager.SendEvent(string key, string value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value));
		}

		void IRecordingManager.SendEvent(string key, Vector2 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			// The vector and quaternion SendEvent overloads pass false as the last argument, while
			// the matching RecordValue overloads pass true.
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value, false));
		}
		void IRecordingManager.SendEvent(string key, Vector3 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value, false));
		}
		void IRecordingManager.SendEvent(string key, Vector4 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value, false));
		}
		void IRecordingManager.SendEvent(string valueName, Quaternion value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(valueName, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, valueName, value, false));
		}

		void IRecordingManager.SendEvent(string key, bool value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(key, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key, value));
		}

		void IRecordingManager.SendEvent(string key)
		{
			ThrowIfNoActiveOrRequestedSession();
			// A valueless event registers null as its type, so sending the same key later with a
			// value throws, and the reverse also throws.
			ThrowIfNotValidTypeForEventKey(key, null);
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, key));
		}

		void IRecordingManager.RecordValue(string valueName, Vector2 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(valueName, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, valueName, value, true));
		}

		void IRecordingManager.RecordValue(string valueName, Vector3 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(valueName, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, valueName, value, true));
		}

		void IRecordingManager.RecordValue(string valueName, Vector4 value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(valueName, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, valueName, value, true));
		}

		void IRecordingManager.RecordValue(string valueName, Quaternion value)
		{
			ThrowIfNoActiveOrRequestedSession();
			ThrowIfNotValidTypeForEventKey(valueName, value.GetType());
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, valueName, value, true));
		}

		void IRecordingManager.Stop(UnityAction<byte[]> callback)
		{
			// Stop leaves m_ActiveSession unchanged, so the next OnStep still flushes the cache
			// and then ends the session.
			ThrowIfNoActiveOrRequestedSession();
			m_CacheEntries.Add(EventEntry.Create(m_CurrentTime, "end"));
			m_EndCallback = callback;
			m_RequestedActiveSessionToStart = false;
			m_RequestedActiveSessionToEnd = true;
		}

		private void ThrowIfActiveSession()
		{
			if ((m_ActiveSession || m_RequestedActiveSessionToStart) && !m_RequestedActiveSessionToEnd)
			{
				throw new InvalidOperationException("Cannot perform operation while session is active");
			}
		}

		private void ThrowIfNoActiveSession()
		{
			if (!m_ActiveSession)
			{
				throw new InvalidOperationException("Cannot perform operation while session is not active");
			}
		}

		private void ThrowIfNoActiveOrRequestedSession()
		{
			// The end flag is ignored, so sends made after Stop still pass while m_ActiveSession
			// is true; they are cached after the end entry and flushed on the ending step.
			if (!m_ActiveSession && !m_RequestedActiveSessionToStart)
			{
				throw new InvalidOperationException("Cannot perform operation while session is not active");
			}
		}

		private void ThrowIfNotValidTypeForEventKey(string key, Type type)
		{
			Type typeForKey;
			// Example: SendEvent("score", 5) locks score to Int32, so a later SendEvent("score",
			// 5.0) finds Double and throws.
			if (m_TypeIdForEvent.TryGetValue(key, out typeForKey))
			{
				if (typeForKey != type)
				{
					throw new InvalidOperationException(string.Format("Event '{0}' can hold only values of type '{1}'", key, typeForKey == null ? "without type" : typeForKey.Name));
				}
			}
			else
			{
				m_TypeIdForEvent[key] = type;
			}
		}

		private IEnumerator ExecuteEndCallback()
		{
			yield return null;
			// The callback is cleared after use, so one Stop delivers its bytes at most once.
			if (m_EndCallback != null)
			{
				m_EndCallback(EventEntry.ToByteArray(m_EventEntries.ToArray()));
				m_EndCallback = null;
			}
		}

		private void Awake()
		{
			ApplySettings();
		}

		/// <summary>
		/// Copies the highest set bit of v-1 into every lower bit and adds one. Example: 1000
		/// becomes 999, then 1023, then 1024, while 1024 stays 1024.
		/// </summary>
		private int UpperPowerOfTwo(int v)
		{
			v--;
			v |= v >> 1;
			v |= v >> 2;
			v |= v >> 4;
			v |= v >> 8;
			v |= v >> 16;
			v++;
			return v;
		}

		private UnityAction<byte[]> m_EndCallback;
	}

	[AddComponentMenu("")]	//	hides this component from AddComponent panel in the editor
	internal class RegularUpdateRecordingManager : RecordingManager
	{
		private void Update()
		{
			// Update advances the clock and LateUpdate applies requests and flushes, so events
			// sent during a frame's Update calls are flushed in that same frame.
			OnUpdate(Time.deltaTime);
		}

		private void LateUpdate()
		{
			OnStep();
		}
	}

	[AddComponentMenu("")]	//	hides this component from AddComponent panel in the editor
	internal class FixedUpdateRecordingManager : RecordingManager
	{
		protected override void OnStarted()
		{
			// Runs OnStep after each physics step while the session is active or start-requested;
			// after Stop it keeps looping until the ending step clears m_ActiveSession.
			StartCoroutine(FinishFixedUpdate());
		}

		private IEnumerator FinishFixedUpdate()
		{
			while (m_ActiveSession || m_RequestedActiveSessionToStart)
			{
				yield return new WaitForFixedUpdate();
				OnStep();
			}
		}

		private void FixedUpdate()
		{
			OnUpdate(Time.fixedDeltaTime);
		}
	}
}
