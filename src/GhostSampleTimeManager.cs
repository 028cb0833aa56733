/*
 * Shows the current time of either the recording or the replay, chosen by the public isRecording
 * flag, rounded to a whole number every frame.
 */
using GhostPlayerFeature;
using UnityEngine;
using UnityEngine.UI;

public class GhostSampleTimeManager : MonoBehaviour
{
    public bool isRecording;

    private Text text;

    private void Start()
    {
        text = GetComponent<Text>();
    }

    private void Update()
    {
        var time = 0;

        if (isRecording)
        {
            // Mathf.Round sends halves to the even neighbour, so 2.5 shows as 2 and 3.5 shows as
            // 4.
            time = (int)Mathf.Round(GhostManager.recording.currentTime);
        }
        else
        {
            time = (int)Mathf.Round(GhostManager.replaying.currentTime);
        }

        text.text = string.Format("Time: {0}", time);
    }
}
