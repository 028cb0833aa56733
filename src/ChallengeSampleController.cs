/*
 * Drives a sample UI that switches between entry point, menu, loading, gameplay and warning panels
 * around social play sessions. Awake hides the gameplay, warning and loading panels and
 * initializes SocialCore, and quick match is allowed only after initialization reports back. Quick
 * match shows the loading panel, and a started challenge then opens a gameplay session, while a
 * failed start shows the reason. Ending a session reports the score before closing the play
 * session and setting the game state back to Menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnitySocial;
using UnitySocial.Entities;

public class ChallengeSampleController : MonoBehaviour
{
	public GameObject entryPoint;
	public GameObject mainMenu;
	public GameObject gamePlay;
	public GameObject warning;
	public GameObject loading;
	public Text gameScore;

	private int m_Score;
	private bool m_AllowQuickMatch;

	public void OnAddScore()
	{
		m_Score++;
		UpdateScoreText();
	}

	public void OnQuickMatch()
	{
		// The flag stays false until OnUnitySocialInitialized sets it, so a press before
		// initialization reports back only shows the warning.
		if (m_AllowQuickMatch)
		{
			entryPoint.SetActive(false);
			loading.SetActive(true);
			mainMenu.SetActive(false);

			QuickMatch.Start();
		}
		else
		{
			ShowWarning("Quick Match is not available");
		}
	}

	public void OnStartGameSession()
	{
		SocialCore.currentGameState = GameState.Gameplay;

		warning.SetActive(false);

		// The score resets at each session start; after three OnAddScore calls the label reads
		// "Score: 3" until the next start sets it back to 0.
		m_Score = 0;
		UpdateScoreText();

		mainMenu.SetActive(false);
		gamePlay.SetActive(true);
		entryPoint.SetActive(false);

		PlaySession.Begin();
	}

	public void OnEndGameSession()
	{
		entryPoint.SetActive(true);
		mainMenu.SetActive(true);
		gamePlay.SetActive(false);

		// The score event is sent before End so that it is reported within the still-open session.
		PlaySession.SendEvent("score", m_Score);
		PlaySession.End();

		SocialCore.currentGameState = GameState.Menu;
	}

	private void UpdateScoreText()
	{
		gameScore.text = string.Format("Score: {0}", m_Score);
	}

	private void ShowWarning(string text)
	{
		// The warning object must carry a Text component for the message to be set.
		warning.GetComponent<Text>().text = text;
		warning.SetActive(true);
	}

	private void Awake()
	{
		gamePlay.SetActive(false);
		warning.SetActive(false);
		loading.SetActive(false);

		SocialCore.Initialize();
		SocialCore.onInitialized.AddListener(OnUnitySocialInitialized);
		SocialCore.currentGameState = GameState.Menu;
	}
	void OnEnable()
	{
		Challenges.onChallengeStarted.AddListener(OnChallengeStarted);
		Challenges.onChallengeFailedToStart.AddListener(OnChallengeStartFailed);
		Challenges.onChallengeEnded.AddListener(OnChallengeEnded);
	}

	void OnDisable()
	{
		Challenges.onChallengeStarted.RemoveListener(OnChallengeStarted);
		Challenges.onChallengeFailedToStart.RemoveListener(OnChallengeStartFailed);
		Challenges.onChallengeEnded.RemoveListener(OnChallengeEnded);
	}

	private void OnDestroy()
	{
		SocialCore.onInitialized.RemoveListener(OnUnitySocialInitialized);
	}

	private void OnUnitySocialInitialized(bool initialized)
	{
		// All three conditions must hold; a successful callback while the service is not ready or
		// not supported still leaves quick match disabled.
		m_AllowQuickMatch = (initialized && SocialCore.isReady && SocialCore.isSupported);
	}
		
	private void OnChallengeStarted(ChallengeStatus challengeStatus)
	{
		// A challenge arriving during an active play session is ignored, so the running game is
		// not restarted and its score is not reset.
		if (PlaySession.isActive)
			return;
		
		entryPoint.SetActive(true);
		// OnStartGameSession does not touch the loading panel, so it is hidden here after a quick
		// match showed it.
		loading.SetActive(false);
		mainMenu.SetActive(true);

		OnStartGameSession();
	}

	private void OnChallengeStartFailed(string reason)
	{
		ShowWarning("Failed to start challenge: " + reason);

		entryPoint.SetActive(true);
		loading.SetActive(false);
		mainMenu.SetActive(true);
	}

	private void OnChallengeEnded(ChallengeStatus challengeStatus)
	{
		// Nothing here
	}
}
