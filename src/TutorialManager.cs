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
        // Player ignores taps outside Playing; while it is disabled (a tutorial death) taps wait
        if (Input.anyKeyDown && player.enabled && GameManager.CurrentState == GameManager.GameState.Tutorial)
        {
            player.keyDownFromTutorial();
        }
    }

    public void TutorialNextStep()
    {
        step++;
        if (step >= numberOfSteps)
        {
            ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, true);
            ObscuredPrefs.Save();
            GlobalValue.isRestart = true;
            SceneManager.LoadScene("play");
        }
    }
}
