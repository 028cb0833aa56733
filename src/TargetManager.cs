using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public class TargetManager : MonoBehaviour
{

	[Header("Target Setup")]
	[Tooltip("place targets in here")]
	public GameObject[] Targets;

	[Header("Difficulty Settings")]
    [Tooltip("Target Group 1 - To Level targetGroupOneLevelMax below")]
  public GameObject[] TGroup1;
	[Tooltip("Target Group 2 - To Level targetGroupTwoLevelMax below")]
	public GameObject[] TGroup2;
	[Tooltip("Target Group 3 - To Level targetGroupThreeLevelMax below")]
	public GameObject[] TGroup3;
	[Tooltip("Target Group 4 - To Level targetGroupFourLevelMax below")]
	public GameObject[] TGroup4;

	[Tooltip("New game difficulty offset")]
	public float difficultyOffset;

	public int targetGroupOneLevelMax = 15;
	public int targetGroupTwoLevelMax = 35;
	public int targetGroupThreeLevelMax = 55;
	public int targetGroupFourLevelMax = 80;
	public int targetGroupFFA = 100;

	[Tooltip("Limited number of targets on scene")]
	public int maxTargets = 7;
	[Tooltip("Limited left position of target")]
	public float minX = -2f;
	[Tooltip("Limited right position of target")]
	public float maxX = 2f;
	[Tooltip("Limited min distance of two targets")]
	public float minDistance = 3f;
	[Tooltip("Limited max distance of two targets")]
	public float maxDistance = 5f;

	[Header("Timer Settings")]
	[Tooltip("Minimum seconds player is allowed to stay in circle")]
	public float timerBase = 2.5f;
	[Tooltip("Additional max seconds added to timerBase")]
	public float timerExtra = 2.0f;
	[Tooltip("Score to start deducting time from timerExtra")]
	public int timerDeductRangeStart = 50;
	[Tooltip("Score to end deducting time from timerExtra")]
	public int timerDeductRangeEnd = 100;

	private GameObject ContainTargets; 
	private float lastTargetYPos;
	private GameObject preTarget;
	public static TargetManager instance;

	void Awake () {
		
	}

	// Use this for initialization
	void Start ()
	{
      // narrow the spawn range on tall screens (height at least twice the width)
			if (Screen.height / Screen.width >= 2) {
			maxX = 1.5f;
			minX = -1.5f;
		}

    if (instance == null)
    {
      instance = this;
    }

		if (GlobalValue.timerBase != timerBase) {
			timerBase = GlobalValue.timerBase;
		}
		createNewTargets();
	}

	public void createNewTargets ()
	{
		ContainTargets = new GameObject ();
		ContainTargets.name = "Contain Targets";
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (GameManager.CurrentState == GameManager.GameState.Playing) {
			if (ContainTargets == null) {
				createNewTargets();
			}

			if (ContainTargets.transform.childCount < maxTargets) {
				Spawn ();
			}
		}
	}

	private void Spawn ()
	{
		// re-calcule position and instantiate target to the scene
		// change position y value
		lastTargetYPos += Random.Range(minDistance, maxDistance);

		// change position x value
		Vector3 relativePosition = new Vector3 (Random.Range(minX, maxX), lastTargetYPos, 0f);

		GameObject target = Instantiate (getNextTarget(), relativePosition, Quaternion.identity);

		setShrink (target.GetComponent<Target> (), true);		

		// reset target to player
		// check that this is the second target and make it the player next target
		if (preTarget != null) {
			preTarget.GetComponent<Target>().nextTargetPos = target.transform;
		} else {
			// if it's the first targets
			FindObjectOfType<Player>().target = target.transform;
		}

		// set prefataget as next target as current target
        // this allow ta player to get it sown a list of target
		target.transform.SetParent(ContainTargets.transform);
		preTarget = target;
	}

	/// <summary>
	/// Gets the next target.
	/// </summary>
	/// <returns>The next target.</returns>
    private GameObject getNextTarget() {
        int scoreOffset = 0;

        if (ObscuredPrefs.GetBool(GlobalValue.difficulty) || GlobalValue.challengeType == GameManager.HeyPlayChallenge.BEATMYHARDSCORE) {
            // Game Difficulty is set to 'Hard' - push target groups over 100 points
			difficultyOffset = 1.0f;
			scoreOffset = 100;
		}

		long totScore = GameManager.Score + scoreOffset;

		if (totScore <= targetGroupOneLevelMax) {
			return TGroup1 [Random.Range (0, TGroup1.Length)];
      } else if (totScore <= targetGroupTwoLevelMax) {
        return TGroup2 [Random.Range (0, TGroup2.Length)];
      } else if (totScore <= targetGroupThreeLevelMax) {
        return TGroup3 [Random.Range (0, TGroup3.Length)];
      } else if (totScore <= targetGroupFourLevelMax) {
        return TGroup4 [Random.Range (0, TGroup4.Length)];
      } else {
        return Targets [Random.Range (0, Targets.Length)];
      }
  }

	/// <summary>
	/// Sets the timer shrinking or not
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="shrink">If set to <c>true</c> shrink.</param>
	private void setShrink(Target target, bool shrink) {
		var circle = target.Timer;
		Timer timer = circle.GetComponent<Timer> ();
		timer.ShrinkPlanet (shrink);
	}

	public float getTimerDuration()
	{
		// Return the base time is the minimum
		if (GameManager.Score < timerDeductRangeStart)
		{
			return timerBase + timerExtra;
		}
		else if (GameManager.Score > timerDeductRangeEnd)
		{
			return timerBase;
		}

		// Else: it's in between the range so
		// subtract the bonus seconds to totalTimerLength
		return timerBase + (timerDeductRangeEnd - GameManager.Score) * (timerExtra / (timerDeductRangeEnd - timerDeductRangeStart));
	}

	public string GetShieldNameForLevelTypeAndSize(string shieldType, string shieldSize)
	{
		var levelName = GameManager.Instance.GetCurrentLevel();
		return $"In_{levelName}.{shieldSize}" + (shieldType.Contains("Dead") || shieldSize.Contains("Dead") ? "_Dead" : string.Empty);
	}

}
