using System;
using System.Collections.Generic;

using UnityEngine;

using UnitySocial;


public class GettingStartedSampleController : MonoBehaviour
{
	public GameObject endGameButton;

	private static GettingStartedSampleController instance = null;
	
	/// Initialising this instance
	/// SocialCore is initialised on awake, 
	/// and the event listeners are set up on Awake too.
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			
			SocialCore.Initialize();

			// Event that is triggered when SocialCore is finished initialising
			SocialCore.onInitialized.AddListener(HandleInitialized);
			
			// callback so we can listen if we need to pause the game
			SocialCore.onGameShouldPause.AddListener(HandleGameShouldPause);
			SocialCore.onGameShouldResume.AddListener(HandleGameShouldResume);
			
			// Event that is when a challenge is started
			Challenges.onChallengeStarted.AddListener(HandleChallengeStarted);
			
			// Event that is triggered when user is claiming an item
			SocialCore.onRewardClaimed.AddListener(HandleRewardClaimed);

		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	/// Destroying this instance
	/// We need to make sure our on event listeners are unsubscribed as soon as this instance is destroyed
	private void OnDestroy()
	{
		SocialCore.onInitialized.RemoveListener(HandleInitialized);
		SocialCore.onGameShouldPause.RemoveListener(HandleGameShouldPause);
		SocialCore.onGameShouldResume.RemoveListener(HandleGameShouldResume);
		Challenges.onChallengeStarted.RemoveListener(HandleChallengeStarted);
		SocialCore.onRewardClaimed.RemoveListener(HandleRewardClaimed);
	}

	
	void Start ()
	{		
		// No game session has started yet, 
		// so the end game button should be hidden
		endGameButton.SetActive(false);
	}
	
	/// Handle Init event
	/// Logs whether SocialCore was initialised successfully.
	void HandleInitialized(bool success)
	{
		Debug.Log("Unity Social Initialized, success: " + success);
	}
	
	/// onGameShouldPause
	/// Callback for when SocialCore event is called to pause the game.
	void HandleGameShouldPause()
	{
		Debug.Log("Game will pause");
	}
	
	
	/// onGameShouldResume
	/// Callback for when SocialCore event is called to resume the game.
	void HandleGameShouldResume()
	{
		Debug.Log("Game will resume");
	}
	
	
	/// Challenge Start Event
	/// Logs the details of the challenge and starts a new game.
	void HandleChallengeStarted(ChallengeStatus status)
	{
		// Alert of details of event
		Debug.Log("Got a challenge!");
		Debug.Log("Challenge name: " + status.name);
		if(status.opponents.Length > 1)
			Debug.Log("Challenge!: " + status.opponents[0].user.username 
				      + " vs. " + status.opponents[1].user.username);
		
		foreach(KeyValuePair<string, object> metadataItem in status.metadata)
		{
			Debug.Log("Challenge metadata: " + metadataItem.Key + " - " + metadataItem.Value + "!");
			if(metadataItem.Key == "gameMode")
			{
				Debug.Log ("Found gameMode! It is: " + Convert.ToInt32(metadataItem.Value));
			}
		}
		
		// Start New Game
		StartNewGame();
	}
	
	
	/// Handle Reward Claimed Event
	/// Logs the metadata of the claimed reward.
	void HandleRewardClaimed(Dictionary<string, object> metadata)
	{
		// Alert returned dictionary if users claimed a item
		Debug.Log("Got Item(s)!");
		foreach(KeyValuePair<string, object> metadataItem in metadata)
		{
			Debug.Log("Reward: " + metadataItem.Key + " - " + metadataItem.Value + "!");
			if(metadataItem.Key == "rewardIdentifier")
			{
				Debug.Log ("Found rewardIdentifier! It is: " + Convert.ToString(metadataItem.Value));
			}
		}
	}
	
	
	/// Start a quickmatch challenge.
	public void StartQuickmatch()
	{
		// Begin quickmatch.
		QuickMatch.Start();
	}
	
	
	/// Start a new game. This is called whenever we begin a new challenge or game.
	/// PlaySession.Begin() starts keeping track of the play session.
	public void StartNewGame()
	{
		// Start a new play session
		PlaySession.Begin();
		
		// Here we can reset any values like score
		endGameButton.SetActive(true);
	}
	
	
	/// GameRoundEnded
	/// End a game round session. Sends the score and ends the play session.
	public void GameRoundEnded(float playerScore)
	{
		// Send an event with the player's score. 
		PlaySession.SendEvent("score", playerScore);

		// End the playsession
		PlaySession.End();

		// The game session has ended, hide the end game button
		endGameButton.SetActive(false);
	}
}
