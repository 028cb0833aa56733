/*
 * Keeps one number as user data and shows it in a text label; Save stores it in PlayerPrefs under
 * "random_number" and Load reads it back, with 0 when no value is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnitySocial;


public class UserData : MonoBehaviour
{
	public ConflictController conflictController;
	public Text userData;

	public int randomNumber;

	/// Load userdata
	public void Load()
	{
		randomNumber = PlayerPrefs.GetInt("random_number", 0);

		userData.text = "User Data: " + randomNumber;
	}

	/// Save userdata
	public void Save()
	{
		PlayerPrefs.SetInt("random_number", randomNumber);
	}

	public void GenerateNewNumber()
	{
		// Random.Range with integer bounds excludes the upper one, so values run from 0 to 499.
		randomNumber = Random.Range(0, 500);

		userData.text = "User Data: " + randomNumber;
	}

	/// Sync with cloud
	public void Sync()
	{
	}

	// Use this for initialization
	private void Awake()
	{
		SocialCore.Initialize();
	}

	private void OnDestroy()
	{
	}
}
