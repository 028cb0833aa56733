using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


/// <summary>
/// Each scene name loaded below must be added to the build settings, or loading fails.
/// </summary>
public class LB_MainMenuController : MonoBehaviour {
	
	/// <summary>
	/// Loads the game scene.
	/// </summary>
	public void PlayGame(){
		
		SceneManager.LoadScene("Game");
	}

	/// <summary>
	/// Loads the local leaderboard scene
	/// </summary>
	public void ViewLeaderboard(){
		
		SceneManager.LoadScene("ShowLeaderboard");
	}

	/// <summary>
	/// Exits the game.
	/// </summary>
	public void Exit(){
		
		// Has no effect in the Editor.
		Application.Quit();
	}

}
