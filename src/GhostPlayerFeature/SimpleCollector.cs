/*
 * A trigger pickup: when an object tagged Player enters its 3D or 2D trigger, it raises its
 * Collected event with its name and value, reports that pair to PlaySession with the ghost
 * recording's tags and to the ghost recording itself, then destroys itself.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnitySocial;

namespace GhostPlayerFeature
{
	public class SimpleCollector : MonoBehaviour
	{
		[Serializable]
		public class SimpleCollectorEvent : UnityEvent<string, double>
		{

		}

		public string eventName;
		public double value;
		[SerializeField]
		public SimpleCollectorEvent Collected = new SimpleCollectorEvent();

		private void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.CompareTag("Player"))
			{
				OnCollected();
				Destroy(gameObject);
			}
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if (other.gameObject.CompareTag("Player"))
			{
				OnCollected();
				Destroy(gameObject);
			}
		}

		private void OnCollected()
		{
			Collected.Invoke(eventName, value);

			// The listener call and the PlaySession report both run before the isRecording check,
			// so a stopped recording throws only after they have happened.
			if (GhostManager.recording == null)
			{
				throw new System.InvalidOperationException("CollectorManager.instance is null, add CollectorManager component to one GameObject in the scene.");
			}

			PlaySession.SendEvent(eventName, value, GhostManager.recording.tags);

			if (!GhostManager.recording.isRecording)
			{
				throw new System.InvalidOperationException("CollectorManager session is not active");
			}
			GhostManager.recording.SendEvent(eventName, value);
		}
	}
}
