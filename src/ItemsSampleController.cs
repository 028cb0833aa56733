/*
 * Shows claimed reward data in a text label, listening for claims only while enabled; each claim
 * replaces the text with one "key: value" line per entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySocial;
using UnityEngine.UI;


public class ItemsSampleController : MonoBehaviour
{
	public Text itemInfo;

	private void Awake()
	{
		SocialCore.Initialize();
	}
	
	void OnEnable()
	{
		SocialCore.onRewardClaimed.AddListener(OnRewardClaimed);
	}

	void OnDisable()
	{
		SocialCore.onRewardClaimed.RemoveListener(OnRewardClaimed);
	}

	private void OnRewardClaimed(Dictionary<string, object> item)
	{
		itemInfo.text = string.Empty;

		// An empty dictionary leaves the label blank.
		foreach(var pair in item)
		{
			itemInfo.text += string.Format("{0}: {1}\n", pair.Key, pair.Value);
		}
	}
}
