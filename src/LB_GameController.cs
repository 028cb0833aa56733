using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Test scene: shows a random score from 0 to 9999; GameOver parses that text and stores it under
/// GlobalValue.finalScore before opening the leaderboards.
/// </summary>
public class LB_GameController : MonoBehaviour {
	
	/// <summary>
	/// Reference to the text that shows the player's score.
	/// </summary>
	public Text scoreUIText;

	// Use this for initialization
	void Start () {
		
		//set the score ui text to a random number between 0 and 10,000
		scoreUIText.text = Random.Range(0,10000).ToString();
		
	}

	/// <summary>
	/// Called when the player chooses to end the game.
	/// </summary>
	public void GameOver(){
		
		//grab the value from the score UI text
		int ourScore = int.Parse(scoreUIText.text);
		
		//save the score in the prefs, where the leaderboards scene reads it
		ObscuredPrefs.SetInt(GlobalValue.finalScore, ourScore);
		
		//load the leaderboards scene
		SceneManager.LoadScene("leaderboards");
		
	}
}
