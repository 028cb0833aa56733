/*
 * A persistent singleton whose share methods are empty; its post-result handlers log a share
 * analytics event whatever the result says.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

using SA.Common.Models;



public class SocialManager : SingletonPersistent<SocialManager>
{
    private void Start()
    {   

    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnInit()
    {

    }

    private void OnFocusChanged(bool changed)
    {

    }



    public void FBShareHighScore(int score)
    {

    }

    public void TWShareHighScore(int score)
    {

    }

    void ShareSuccessFacebook()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_GO_FB_SCORE_SHARED);
    }

    void ShareSuccessTwitter()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.EVENT_GO_TW_SCORE_SHARED);
    }

 


    /// <summary>
    /// Logs the share event without inspecting res, so a failed post is logged the same way as a
    /// successful one.
    /// </summary>
    void HandleOnTwitterPostResult(Result res)
    {
        ShareSuccessTwitter();
    }

    void HandleOnFacebookPostResult(Result res)
    {
        ShareSuccessFacebook();
    }




}
