/*
 * Sets up three leaderboard tabs at start. The local tab is shown with its inactive line hidden,
 * and the social and global tabs are hidden. Social and global are shown only when the social
 * platform is supported and already ready, so they stay hidden until sign-in is done.
 */
using UnityEngine;
using UnitySocial;

public class LeaderboardTabManager : MonoBehaviour {


    public GameObject LocalLeaderboardTab;
    public GameObject SocialLeaderboardTab;
    public GameObject GlobalLeaderboardTab;

	// Use this for initialization
	void Start () {
        showTab(LocalLeaderboardTab, true);
        showTabInactiveLine(LocalLeaderboardTab, false);
        showTab(SocialLeaderboardTab, false);
        showTab(GlobalLeaderboardTab, false);
        // Hidden first, so every path below ends with the two tabs hidden unless the ready branch
        // shows them.
        setDisplayedTabs(false);

        

        if (SocialCore.isSupported == false)
        {
            Debug.Log("UTDS: LeaderboardTabManager: not supported, on android, nothing more to do");
        }
        else if (UnitySocial.SocialCore.isReady) //only allow access to tabs if already signed in
        {
            setDisplayedTabs(true);
        }
        else
        {
            setDisplayedTabs(false);
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}


    void setDisplayedTabs(bool show)
    {
        SocialLeaderboardTab.SetActive(show);
        GlobalLeaderboardTab.SetActive(show);
    }

    void showTab(GameObject tab, bool show)
    {
        tab.SetActive(show);
    }


    void showTabInactiveLine(GameObject gobj, bool show)
    {
        // Transform.Find returns null when no child named TabInactiveLine exists, and reading
        // .gameObject would then throw.
        gobj.transform.Find("TabInactiveLine").gameObject.SetActive(show);
    }
}
