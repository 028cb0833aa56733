/*
 * Fills the leaderboard screen's text columns from UTDS data and switches between its local,
 * friends and global tabs. Start shows the local tab and requests the board with the configured
 * key. HandleGetLeaderboard asks that board for its top 10 scores, and HandleGetLeaderboardScores
 * writes them into the friends or global columns according to friendsLeaderboard. The loaded board
 * is cached so the friends tab can query friends' scores without fetching the board again. Without
 * UTDS support, only the tab switching does anything.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

using UnitySocial;
using UnitySocial.Entities;
using UnitySocial.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class SocialLeaderboardManager : MonoBehaviour
{
	public GameObject LocalLeaderboardContainer;
	public GameObject SocialLeaderboardContainer;
	public GameObject GlobalLeaderboardContainer;

	/// <summary>
	/// Set only when a scores callback arrives; until then the friends tab has nothing to query.
	/// </summary>
	ILeaderboard loadedGlobalLeaderboard = null;
	public Text socialLeaderboardUIText_rank;
	public Text socialLeaderboardUIText_name;
	public Text socialLeaderboardUIText_score;
	public Text globalLeaderboardUIText_rank;
	public Text globalLeaderboardUIText_name;
	public Text globalLeaderboardUIText_score;

	public GameObject SocialLeaderboardTab;
	public GameObject GlobalLeaderboardTab;
	public GameObject LocalLeaderboardTab;

	public GK_CollectionType selectedCollectionType;

	public bool globalLeaderboardLoaded;
	public bool socialLeaderboardLoaded;

	/// <summary>
	/// Chooses which set of columns the next scores callback writes into; the friends and global
	/// tab handlers set it.
	/// </summary>
	bool friendsLeaderboard = false;

	/// <summary>
	/// The requests here ask for at most 10 scores, fewer than this limit.
	/// </summary>
	private int totalScoresToShow = 20;

	/// <summary>
	/// Names longer than this are cut to this many characters after cleaning.
	/// </summary>
	private int maxNameLength = 18;

	void Awake ()
	{

	}

	void Start ()
	{
		LocalLeaderboardContainer.SetActive (true);
		SocialLeaderboardContainer.SetActive (false);
		GlobalLeaderboardContainer.SetActive (false);

		UpdateLeaderboardData ();
	}

	void Update ()
	{
	}

	// UTDS LEADERBOARD

	public void UpdateLeaderboardData ()
	{
		if (SocialCore.isSupported) {

			Debug.Log ("UTDS: SocialLeaderboardManager: utds is supported, getting leaderboard data");

			// Two independent requests: the list of boards is only logged, while the single board
			// fetched by key drives the displayed scores.
			Leaderboards.GetLeaderboards (HandleGetLeaderboards);
			Leaderboards.GetLeaderboardWithId (GlobalValue.heyPlayLeaderboardKey, HandleGetLeaderboard);
		} else {

			Debug.Log ("UTDS: SocialLeaderboardManager: utds not supported");

		}

	}

	void HandleGetLeaderboard (ILeaderboard leaderboard)
	{
		Debug.Log ("UTDS: SocialLeaderboardManager: Loading single leaderboard" + (leaderboard == null ? string.Empty : leaderboard.name));

		if (leaderboard == null) {
			Debug.Log ("UTDS: SocialLeaderboardManager: No such Leaderboard found.");
			return;
		}

		Debug.Log ("UTDS: SocialLeaderboardManager: Found Leaderboard " + leaderboard.name);
		leaderboard.GetTopScores (10, HandleGetLeaderboardScores);
	}

	void HandleGetLeaderboards (ILeaderboard[] leaderboards)
	{
		if (leaderboards == null) {
			Debug.Log ("UTDS: SocialLeaderboardManager: No Leaderboards found");
			return;
		}

		foreach (var leaderboard in leaderboards) {
			Debug.Log ("UTDS: SocialLeaderboardManager: Found a Leaderboard!");
			Debug.LogFormat ("UTDS: SocialLeaderboardManager: Leaderboard \"{0}\", id is \"{1}\"", leaderboard.name, leaderboard.description);
		}
	}

	void HandleGetLeaderboardScores (ILeaderboard leaderboard, LeaderboardEntry[] entries)
	{
		// A null board or null entries leave the current text and the cache untouched.
		if (leaderboard == null || entries == null) {
			Debug.Log ("UTDS: SocialLeaderboardManager: No such Leaderboard found or no entries available.");
			return;
		}

		// commit to memory so it can be quickly retrived/filtered while the player is open
		// this dialog when switching global to friends
		loadedGlobalLeaderboard = leaderboard;

		Debug.Log ("UTDS: SocialLeaderboardManager: Received " + entries.Length + " scores for leaderboard " + leaderboard.name);

		// global or local
		var rank = 0;

		// All six columns are cleared, not just the active set, so a result for one tab also
		// empties the other tab's text.
		socialLeaderboardUIText_rank.text = string.Empty;
		socialLeaderboardUIText_name.text = string.Empty;
		socialLeaderboardUIText_score.text = string.Empty;

		globalLeaderboardUIText_name.text = string.Empty;
		globalLeaderboardUIText_rank.text = string.Empty;
		globalLeaderboardUIText_score.text = string.Empty;

		foreach (var entry in entries) {
			Debug.LogFormat ("UTDS: SocialLeaderboardManager: {0}.) - {1} - {2} - {3} - {4}", (entry.rank + 1), entry.score, entry.username, entry.userId, entry.region);

			// The displayed rank is counted here from 1 in arrival order, not taken from
			// entry.rank.
			if (friendsLeaderboard == true) {
				
				socialLeaderboardUIText_rank.text = socialLeaderboardUIText_rank.text + (rank + 1) + ".\n";
				socialLeaderboardUIText_name.text = socialLeaderboardUIText_name.text + FormatUserName (entry.username) + "\n";
				socialLeaderboardUIText_score.text = socialLeaderboardUIText_score.text + entry.score + "\n";


			} else {
				
				globalLeaderboardUIText_rank.text = globalLeaderboardUIText_rank.text + (rank + 1) + ".\n";
				globalLeaderboardUIText_name.text = globalLeaderboardUIText_name.text + FormatUserName (entry.username) + "\n";
				globalLeaderboardUIText_score.text = globalLeaderboardUIText_score.text + entry.score + "\n";

			}

			rank++;

			if (rank > totalScoresToShow) {
				break;
			}

		}
	}

	/// <summary>
	/// Drops the last four characters of names longer than four, removes any character that is not
	/// a word character, dot or underscore, then truncates to maxNameLength. For example,
	/// player_1234 becomes player_, and null becomes an empty string.
	/// </summary>
	private string FormatUserName (string username)
	{
		if (!String.IsNullOrEmpty (username)) {

			if (username.Length > 4)
				username = username.Substring (0, username.Length - 4);

		}


		username = Regex.Replace (username ?? "", @"[^\w\._]", "");

		if (username.Length > maxNameLength)
			username = username.Substring (0, maxNameLength);
		return username;
	}

	// TAB SWITCHERS

	public void OnLocalTabPressed ()
	{
		SoundManager.Instance.PlayButtonClick ();

		LocalLeaderboardContainer.SetActive (true);
		SocialLeaderboardContainer.SetActive (false);
		GlobalLeaderboardContainer.SetActive (false);

		showTabInactiveLine (LocalLeaderboardTab, false);
		showTabInactiveLine (SocialLeaderboardTab, true);
		showTabInactiveLine (GlobalLeaderboardTab, true);
	}

	public void OnSocialTabPressed ()
	{
		SoundManager.Instance.PlayButtonClick ();

		LocalLeaderboardContainer.SetActive (false);
		SocialLeaderboardContainer.SetActive (true);
		GlobalLeaderboardContainer.SetActive (false);

		showTabInactiveLine (LocalLeaderboardTab, true);
		showTabInactiveLine (SocialLeaderboardTab, false);
		showTabInactiveLine (GlobalLeaderboardTab, true);

		Debug.Log ("UTDS: SocialLeaderboardManager: ldb tab switching to FRIENDS");

		// Without a cached board, as before any global scores have arrived, the friends tab is
		// left as it is.
		if (SocialCore.isSupported) {
			friendsLeaderboard = true;

			if (loadedGlobalLeaderboard != null) {
				loadedGlobalLeaderboard.GetTopFriendsScores (10, HandleGetLeaderboardScores);
			}
		}
	}



	public void OnGlobalTabPressed ()
	{
		SoundManager.Instance.PlayButtonClick ();


		LocalLeaderboardContainer.SetActive (false);
		SocialLeaderboardContainer.SetActive (false);
		GlobalLeaderboardContainer.SetActive (true);

		showTabInactiveLine (LocalLeaderboardTab, true);
		showTabInactiveLine (SocialLeaderboardTab, true);
		showTabInactiveLine (GlobalLeaderboardTab, false);

		Debug.Log ("UTDS: SocialLeaderboardManager: ldb tab switching to GLOBAL");

		if (SocialCore.isSupported) {
			// The flag is cleared after the request is made; results go to the global columns as
			// long as it is still false when they arrive.
			Leaderboards.GetLeaderboardWithId (GlobalValue.heyPlayLeaderboardKey, HandleGetLeaderboard);
		
		}

		friendsLeaderboard = false;

	}

	void showTabInactiveLine (GameObject gobj, bool show)
	{
		// Each tab object must have a child named TabInactiveLine; otherwise Transform.Find
		// returns null and this call throws.
		gobj.transform.Find ("TabInactiveLine").gameObject.SetActive (show);
	}



}
