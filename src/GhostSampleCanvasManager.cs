/*
 * Runs a record-then-replay sample: Begin zeroes the recording score and starts
 * GhostManager.recording. Add Score adds 10 to that score and records a matching "score" event.
 * End stops recording and keeps the returned bytes. Replay zeroes the replay score and plays those
 * bytes back.
 */
using GhostPlayerFeature;
using UnityEngine;
using UnityEngine.UI;

public class GhostSampleCanvasManager : MonoBehaviour
{
    public GameObject recordingText;

    public GameObject addScore;

    public GameObject replay;

    private Text text;

    private byte[] recordedData;

    private void Start()
    {     
        text = recordingText.GetComponent<Text>();
        text.text = "Press begin to start recording";
        
        addScore.SetActive(false);
        replay.SetActive(false);
    }

    public void OnAddScoreClicked()
    {
        GhostSampleRecordingScoreManager.score += 10;

        GhostManager.recording.SendEvent("score", 10);
    }

    public void OnBeginClicked()
    {
        // Reset score
        GhostSampleRecordingScoreManager.score = 0;

        // Start recording
        GhostManager.recording.Start();

        // Update UI
        text.text = "Recording... Click 'Add Score', and click 'End' to end recording";
        addScore.SetActive(true);
        replay.SetActive(false);
    }

    public void OnEndClicked()
    {
        text.text = "Click 'Replay' to replay your actions, or 'Begin' to record new ones";
        // The bytes and the Replay button are set only inside the Stop callback, so Replay stays
        // hidden until recorded data exists.
        GhostManager.recording.Stop((data) => {
                recordedData = data;
                replay.SetActive(true);
            });
        addScore.SetActive(false);
    }

    public void OnReplayClicked()
    {
        // Reset score
        GhostSampleReplayingScoreManager.score = 0;

        // Stop current replaying
        if (GhostManager.replaying.isReplaying)
        {
            // A replay still running is halted before its data is replaced and replaying starts
            // again.
            GhostManager.replaying.Stop();
        }

        // Load data for replaying
        GhostManager.replaying.Load(recordedData);

        // Start replaying
        GhostManager.replaying.Start();
    }
}
