/*
 * Puts the game in the Tutorial state on Awake. Each frame it passes a tap to the Player only
 * while the Player is enabled and at rest and the state is still Tutorial. TutorialNextStep counts
 * finished targets; reaching numberOfSteps records the tutorial as done, sets
 * GlobalValue.isRestart and loads the play scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class TutorialManager : MonoBehaviour
{
    public Player player;
    [Tooltip("number of tutorial targets")]
    public int numberOfSteps;

    private int step;

    void Awake()
    {
        GameManager.CurrentState = GameManager.GameState.Tutorial;
    }

    void Update()
    {
        // Player ignores taps outside Playing; taps wait while it is disabled (a tutorial death) or still moving
        if (Input.anyKeyDown && player.enabled && player.GetComponent<Rigidbody2D>().velocity == Vector2.zero && GameManager.CurrentState == GameManager.GameState.Tutorial)
        {
            player.keyDownFromTutorial();
        }
    }

    public void TutorialNextStep()
    {
        step++;
        // Because the test is >=, a numberOfSteps of 0 or less ends the tutorial on the first
        // call.
        if (step >= numberOfSteps)
        {
            ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, true);
            ObscuredPrefs.Save();
            GlobalValue.isRestart = true;
            SceneManager.LoadScene("play");
        }
    }
}
