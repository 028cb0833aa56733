/*
 * Declares a session recorder. Start begins recording, SendEvent logs keyed events, and
 * RecordValue logs named vector or rotation values. Stop passes the finished recording as bytes to
 * a callback.
 */
using UnityEngine;

namespace GhostPlayerFeature
{
	public interface IRecordingManager
    {
		string[] tags{ get; set; }

		float currentTime{ get; }

		bool isRecording{ get; }

        void Start();

        void SendEvent( string key, double value );
        void SendEvent( string key, int value );
        void SendEvent( string key, string value );
        void SendEvent( string key, Vector2 value );
        void SendEvent( string key, Vector3 value );
        void SendEvent( string key, Vector4 value );
        void SendEvent( string key, bool value );
        void SendEvent( string key, Quaternion value );
        /// <summary>
        /// A key-only event marks that something happened without a value.
        /// </summary>
        void SendEvent( string key );

        void RecordValue( string valueName, Vector2 value );
        void RecordValue( string valueName, Vector3 value );
        void RecordValue( string valueName, Vector4 value );
        void RecordValue( string valueName, Quaternion value );

        /// <summary>
        /// The recording is passed to the callback rather than returned, as a byte array like the
        /// one IReplayingManager.Load accepts.
        /// </summary>
        void Stop( UnityEngine.Events.UnityAction<byte[]> callback );
    }
}
