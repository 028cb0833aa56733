/*
 * Plays back a serialized recording by calling each name's subscribers as the clock passes each
 * entry's time. Load parses the bytes and groups value-stream entries by name. Start queues a
 * request that OnStep applies, and OnUpdate then advances the clock and sends plain entries that
 * have come due, in order, followed by interpolated values for each stream. The session ends by
 * itself once both kinds are exhausted. Subscribing, unsubscribing and loading throw during a
 * session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace GhostPlayerFeature
{
	internal abstract class ReplayingManager : MonoBehaviour, IReplayingManager
	{
		private List<EventEntry> m_EventEntries;
		/// <summary>
		/// Subscribers keyed by event name; entries whose name has no subscriber here are still
		/// consumed during playback, just not delivered.
		/// </summary>
		private Dictionary<string, EventEntryUnityEvent> m_Events;
		private float m_CurrentTime;

		protected bool m_ActiveSession;

		/// <summary>
		/// Set by Start, and cleared either by OnStep when it activates the session or by Stop.
		/// </summary>
		protected bool m_RequestedActiveSessionChange;
		/// <summary>
		/// Makes the first active update skip its delta, so entries at time zero are sent while the
		/// clock reads exactly zero.
		/// </summary>
		private bool m_FirstFrame;

		private class EventEntryUnityEvent : UnityEvent<EventEntry> { }

		bool IReplayingManager.isReplaying {
			get { return m_ActiveSession || m_RequestedActiveSessionChange; }
		}
		bool IReplayingManager.hasReplayData {
			get { return m_EventEntries.Count != 0; }
		}
		float IReplayingManager.currentTime {
			get { return m_CurrentTime; }
		}

		/// <summary>
		/// Creates the name's event on its first subscription, so later subscribers for that name
		/// share it.
		/// </summary>
		void IReplayingManager.Subscribe(string eventName, UnityAction<EventEntry> callback)
		{
			ThrowIfActiveSession();
			EventEntryUnityEvent e;
			if (!m_Events.TryGetValue(eventName, out e))
			{
				e = new EventEntryUnityEvent();
				m_Events[eventName] = e;
			}
			e.AddListener(callback);
		}

		void IReplayingManager.Unsubscribe(string eventName, UnityAction<EventEntry> callback)
		{
			ThrowIfActiveSession();
			EventEntryUnityEvent e;
			if (m_Events.TryGetValue(eventName, out e))
			{
				e.RemoveListener(callback);
			}
		}

		void IReplayingManager.Reset()
		{
			ThrowIfActiveSession();
			m_EventEntries.Clear();
		}

		void IReplayingManager.Load(byte[] replay)
		{
			ThrowIfActiveSession();
			m_EventEntries.Clear();
			m_StreamableEventsKeys.Clear();
			m_StreamableEvents.Clear();
			// Stream entries stay in this list too, but UpdateEvents skips them; the loop below
			// also copies them into per-name lists in file order.
			m_EventEntries.AddRange(EventEntry.FromByteArray(replay));
			// The duration is the time of the final entry, 0 for an empty replay.
			m_Duration = m_EventEntries.Count != 0 ? m_EventEntries.Last().time : 0.0f;
			//	Prepare buffers for streams
			for (int i = 0; i < m_EventEntries.Count; ++i)
			{
				if (!m_EventEntries[i].valueStream)
				{
					continue;
				}
				StreamableEvent streamableEvent;
				if (!m_StreamableEvents.TryGetValue(m_EventEntries[i].eventName, out streamableEvent))
				{
					streamableEvent = new StreamableEvent();
					streamableEvent.events = new List<EventEntry>(512);
					m_StreamableEvents[m_EventEntries[i].eventName] = streamableEvent;
					// Each stream name is added once, in order of first appearance, and
					// UpdateInterpolatedValues walks the streams in this order.
					m_StreamableEventsKeys.Add(m_EventEntries[i].eventName);
				}
				streamableEvent.events.Add(m_EventEntries[i]);
			}
		}

		void IReplayingManager.Start()
		{
			ThrowIfActiveSession();
			m_FirstFrame = true;
			m_RequestedActiveSessionChange = true;
			// Rewinds the plain-event position and the clock.
			m_CurrentEventIndex = 0;
			m_CurrentTime = 0.0f;
			OnStarted();
		}

		void IReplayingManager.Stop()
		{
			// Ends playback at once, without waiting for OnStep and without rewinding.
			m_RequestedActiveSessionChange = false;
			m_ActiveSession = false;
		}

		private void ThrowIfActiveSession()
		{
			if (m_ActiveSession || m_RequestedActiveSessionChange)
			{
				throw new InvalidOperationException("Cannot perform operation while session is active");
			}
		}

		private void ThrowIfNoActiveSession()
		{
			if (!m_ActiveSession && !m_RequestedActiveSessionChange)
			{
				throw new InvalidOperationException("Cannot perform operation while session is not active");
			}
		}

		private struct StreamableEvent
		{
			/// <summary>
			/// The stream entry that values are currently interpolated from; it equals events.Count
			/// once the stream is finished.
			/// </summary>
			public int index;
			public List<EventEntry> events;
		}
		private Dictionary<string, StreamableEvent> m_StreamableEvents;
		private int m_CurrentEventIndex;
		private bool UpdateInterpolatedValues()
		{
			int finishedEvents = 0;
			//	Iterate through streamable events
			for (int i = 0; i < m_StreamableEventsKeys.Count; ++i)
			{
				// StreamableEvent is a struct, so this is a copy, and index changes count only
				// once written back at the end of the loop body.
				StreamableEvent streamableEvent;
				if (!m_StreamableEvents.TryGetValue(m_StreamableEventsKeys[i], out streamableEvent))
				{
					continue;
				}
				//	Skip finished ones
				if (streamableEvent.index >= streamableEvent.events.Count)
				{
					finishedEvents++;
					continue;
				}
				else if (m_CurrentTime >= streamableEvent.events[streamableEvent.index].time)
				{
					// A stream produces values only after the clock reaches its first entry;
					// before that it is neither finished nor invoked.
					int oldIndex = streamableEvent.index;
					if (streamableEvent.events.Count > 1)
					{
						// Advances index to the last entry the clock has passed, stopping at
						// Count-2 so index+1 stays valid. Example: times 0, 1, 2 with clock 1.5
						// move index from 0 to 1; clock 2.5 also stops at 1.
						while (m_CurrentTime > streamableEvent.events[streamableEvent.index + 1].time)
						{
							if (streamableEvent.index < streamableEvent.events.Count - 2)
							{
								streamableEvent.index++;
							}
							else
							{
								break;
							}
						}
					}

					int oldEventIndex = streamableEvent.index;
					int nextEventIndex = oldEventIndex + 1;
					// With a single entry, next equals old, and that entry is sent unchanged
					// instead of being interpolated.
					nextEventIndex = Math.Min(nextEventIndex, streamableEvent.events.Count - 1);

					var currentTime = m_CurrentTime;
					// Clamping to the last entry's time keeps the interpolation time from going
					// past the final value.
					if (m_CurrentTime >= streamableEvent.events.Last().time)
					{
						currentTime = streamableEvent.events.Last().time;
					}

					EventEntryUnityEvent e;
					if (m_Events.TryGetValue(m_StreamableEventsKeys[i], out e))
					{
						if (oldEventIndex == nextEventIndex)
						{
							e.Invoke(streamableEvent.events[oldEventIndex]);
						}
						else
						{
							e.Invoke(EventEntry.Lerp(streamableEvent.events[oldEventIndex], streamableEvent.events[nextEventIndex], currentTime));
						}
					}

					//	Stop further updates once final was reached
					if (m_CurrentTime >= streamableEvent.events.Last().time)
					{
						// The final value has just been sent; setting index to Count makes later
						// updates count this stream as finished.
						streamableEvent.index = streamableEvent.events.Count;
						finishedEvents++;
					}

					//	Update cache
					if (oldIndex != streamableEvent.index)
					{
						m_StreamableEvents[m_StreamableEventsKeys[i]] = streamableEvent;
					}
				}
			}
			// With no streams this compares 0 to 0, so only the plain events decide when playback
			// ends.
			return finishedEvents == m_StreamableEvents.Count;
		}

		private bool UpdateEvents()
		{
			// m_CurrentEventIndex advances with i, so skipped stream entries and delivered entries
			// are consumed once each, and the break leaves it on the first entry not yet due.
			// Example: plain entries at 0, 0.5 and 1.0 with the clock at 0.6 deliver the first two
			// and stop at the third.
			for (int i = m_CurrentEventIndex; i < m_EventEntries.Count; ++i, ++m_CurrentEventIndex)
			{
				//	Skip value stream events, they are handled separately
				if (m_EventEntries[i].valueStream)
				{
					continue;
				}
				if (m_EventEntries[i].time > m_CurrentTime)
				{
					break;
				}
				EventEntryUnityEvent e;
				if (m_Events.TryGetValue(m_EventEntries[i].eventName, out e))
				{
					e.Invoke(m_EventEntries[i]);
				}
			}

			return m_CurrentEventIndex == m_EventEntries.Count;
		}

		private List<string> m_StreamableEventsKeys;

		private void Awake()
		{
			m_EventEntries = new List<EventEntry>(1024);
			m_Events = new Dictionary<string, EventEntryUnityEvent>(16);
			m_StreamableEvents = new Dictionary<string, StreamableEvent>(16);
			m_StreamableEventsKeys = new List<string>(16);
		}

		protected virtual void OnStarted()
		{
		}

		private float m_Duration;

		float IReplayingManager.duration { get { return m_Duration; } }

		protected void OnUpdate(float time)
		{
			if (m_ActiveSession)
			{
				if (m_FirstFrame)
				{
					m_FirstFrame = false;
				}
				else
				{
					m_CurrentTime += time;
				}
				var eventsFinished = UpdateEvents();
				// Plain entries due this update are sent before stream values.
				var interpolatedValuesFinished = UpdateInterpolatedValues();
				// Once both are finished the session stops by itself, and isReplaying then reports
				// false.
				if (eventsFinished && interpolatedValuesFinished)
				{
					m_ActiveSession = false;
				}
			}
		}

		protected void OnStep()
		{
			if (m_RequestedActiveSessionChange)
			{
				m_ActiveSession = true;
				m_RequestedActiveSessionChange = false;
			}
		}
	}

	[AddComponentMenu("")]	//	hides this component from AddComponent panel in the editor
	internal class RegularUpdateReplayingManager : ReplayingManager
	{
		private void Update()
		{
			// Update sends entries and LateUpdate activates, so the first entries are sent in the
			// frame after the LateUpdate that follows Start.
			OnUpdate(Time.deltaTime);
		}

		private void LateUpdate()
		{
			OnStep();
		}
	}

	[AddComponentMenu("")]	//	hides this component from AddComponent panel in the editor
	internal class FixedUpdateReplayingManager : ReplayingManager
	{
		protected override void OnStarted()
		{
			StartCoroutine(FinishFixedUpdate());
		}

		private IEnumerator FinishFixedUpdate()
		{
			// Keeps applying the request after each physics step until OnUpdate ends the session
			// or Stop clears both flags.
			while (m_ActiveSession || m_RequestedActiveSessionChange)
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
