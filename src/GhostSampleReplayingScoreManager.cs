/*
 * Rebuilds the score during a replay by adding each replayed "score" event's integer value to a
 * static total, which is shown every frame and reset by the canvas manager before each replay.
 */
using GhostPlayerFeature;
using UnityEngine;
using UnityEngine.UI;

public class GhostSampleReplayingScoreManager : MonoBehaviour
{
    public static int score = 0;

    private Text scoreText;

    private void Start()
    {
        scoreText = GetComponent<Text>();
    }

    private void OnEnable()
    {
        // The handler is attached only while enabled and is removed in OnDisable.
        GhostManager.replaying.Subscribe("score", OnScoreEvent);
    }

    private void OnDisable()
    {
        GhostManager.replaying.Unsubscribe("score", OnScoreEvent);
    }

    private void Update()
    {
        scoreText.text = string.Format("Score: {0}", score);
    }

    private void OnScoreEvent(EventEntry e)
    {
        score += e.valueInt;
    }
}
