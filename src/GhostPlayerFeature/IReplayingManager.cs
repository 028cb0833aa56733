/*
 * Declares playback of recorded bytes. Load supplies the data, Start, Stop and Reset control
 * playback, and subscribers receive EventEntry values per event name.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GhostPlayerFeature
{
	public interface IReplayingManager
    {
        bool isReplaying{ get; }
        bool hasReplayData{ get; }

        float currentTime{ get; }
        float duration{ get; }

        void Subscribe(string eventName, UnityAction< EventEntry > callback);
        void Unsubscribe(string eventName, UnityAction< EventEntry > callback);

        void Load( byte[] replay );

        void Start();
        void Stop();
        void Reset();
    }
}
