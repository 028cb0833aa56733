/*
 * Writes the static recording score to this object's Text every frame, while the canvas manager
 * changes the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GhostSampleRecordingScoreManager : MonoBehaviour
{
    public static int score = 0;

    private Text scoreText;

    private void Start()
    {
        scoreText = GetComponent<Text>();
    }

    private void Update()
    {
        scoreText.text = string.Format("Score: {0}", score);
    }
}
