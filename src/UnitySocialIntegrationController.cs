/*
 * Keeps one persistent controller that starts the Unity Social SDK, registers its lifecycle and
 * challenge handlers, and requests the user's credential. When a challenge starts, it copies the
 * opponents, challenge type and avatar URLs into GlobalValue and turns on challenge mode. If the
 * second opponent has a best try, it loads that session's payload and feeds its "replay" array to
 * the ghost replayer. Every path then sets isRestart and loads the "play" scene, so the game
 * restarts in challenge mode. Ending a challenge clears the mode and type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnitySocial;
using UnitySocial.Entities;
using UnitySocial.Events;
using GhostPlayerFeature;

public class UnitySocialIntegrationController : MonoBehaviour
{
    /// <summary>
    /// The first controller to wake claims this slot, and any later copy destroys itself, so setup
    /// runs once for the whole session.
    /// </summary>
    static UnitySocialIntegrationController instance = null;

    private void Awake()
    {
		if( instance == null )
		{
            instance = this;
			// Survives scene loads, which matters because the challenge handler itself reloads
			// "play".
			DontDestroyOnLoad(gameObject);

            SocialCore.Initialize();
            SocialCore.onInitialized.AddListener(HandleInitialized);
            SocialCore.onGameShouldPause.AddListener(HandleGameShouldPause);
            SocialCore.onGameShouldResume.AddListener(HandleGameShouldResume);
            Challenges.onChallengeStarted.AddListener(HandleChallengeStarted);
            Challenges.onChallengeEnded.AddListener(HandleChallengeEnded);

            // The result arrives in HandleIdentityUpdated, which stores it only on success.
            Identity.defaultProvider.GetOrRefreshCredentialAsync(HandleIdentityUpdated);
		}
		else
			Destroy(gameObject);
    }

    private void HandleInitialized(bool success)
    {
        Debug.Log("UTDS: UnitySocialIntegrationController: Unity Social Initialized, success: " + success);

        // This event is sent whether or not initialization succeeded, so the "enabled" value
        // records support even on failure.
        string eventName = "multiplayer_unlocked";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("social_network", "unity");
		parameters.Add("enabled", SocialCore.isSupported.ToString());
        SocialCore.AnalyticsCustomEvent(eventName, parameters);

        // When initialization fails, the game uses Game Center instead.
        if ( !success )
		{
			Debug.Log("UTDS: GameManager: not initialized or supported, falling back to iOS Game Center");
            GameCenterManager.Init();
		}
    }

    private void HandleGameShouldPause()
    {
        Debug.Log("UTDS: UnitySocialIntegrationController: Game will pause");
    }

    private void HandleGameShouldResume()
    {
        Debug.Log("UTDS: UnitySocialIntegrationController: Game will resume");
    }

    void HandleChallengeStarted(ChallengeStatus status)
    {
        Debug.Log("UTDS: UnitySocialIntegrationController: Got a challenge!");
        Debug.Log("UTDS: UnitySocialIntegrationController: Challenge name: " + status.name);

        GlobalValue.opponents = status.opponents;

        // Without the key, the previous challengeType stays. A value such as "2" or 2 passes
        // Convert.ToInt32 and becomes HeyPlayChallenge value 2.
        if ( status.metadata.ContainsKey( "ChallengeType" ) )
        {
            GlobalValue.challengeType = (GameManager.HeyPlayChallenge)System.Convert.ToInt32( status.metadata["ChallengeType"] );
        }

        GlobalValue.isChallengeMode = true;

        // Logged before any payload is loaded, so it counts accepted challenges, not successful
        // replays.
        AnalyticsManager.Instance.LogEvent( GlobalValue.EVENT_UNITY_SOCIAL_CHALLENGE_ACCEPTED, null );

        // Index 0 is the current user and index 1 the opponent. With one opponent (Length 1), the
        // avatars and replay are skipped and the game goes straight to "play".
        if ( status.opponents.Length > 1 )
        {
            if ( !string.IsNullOrEmpty( status.opponents[0].user.username ) && !string.IsNullOrEmpty( status.opponents[1].user.username ) )
                Debug.Log("UTDS: UnitySocialIntegrationController: Challenge!: " + status.opponents[0].user.username + " vs. " + status.opponents[1].user.username);

            // An empty URL leaves the avatar URL from an earlier challenge in place.
            if ( !string.IsNullOrEmpty( status.opponents[0].user.avatarURL ) )
            {
                Debug.Log("UTDS: UnitySocialIntegrationController: Current user avatar url: " + status.opponents[0].user.avatarURL);

                GlobalValue.heyPlayPlayerAvatarURL = status.opponents[0].user.avatarURL;
            }

            if ( !string.IsNullOrEmpty( status.opponents[1].user.avatarURL ) )
            {
                Debug.Log("UTDS: UnitySocialIntegrationController: Opponent user avatar url: " + status.opponents[1].user.avatarURL);

                GlobalValue.heyPlayOpponentAvatarURL = status.opponents[1].user.avatarURL;
            }

            // A ghost replay exists only when the opponent has a recorded best try.
            if ( status.opponents[1].bestTry != null )
            {
                ChallengeScore oppBestTry = status.opponents[1].bestTry;

                Debug.LogFormat( "Loading payload for session id '{0}'", oppBestTry.sessionId );

                // The scene load waits for this callback. On error the game still starts, just
                // without loading a ghost.
                PlaySession.LoadPayload( status.opponents[1].bestTry.sessionId, ( err, data ) =>
                {
                    if ( err != null )
                    {
                        Debug.LogErrorFormat("UTDS: UnitySocialIntegrationController: Could not load payload due to error: {0}", err);

                        GlobalValue.isRestart = true;
                        SceneManager.LoadScene( "play" );
                    }
                    else
                    {
                        Debug.Log("UTDS: UnitySocialIntegrationController: Payload has been loaded");

                        // The replay must be loaded before the scene loads so it is ready when
                        // "play" starts.
                        GhostManager.replaying.Load( ByteArrayDictionary.FromArray( data.data ).GetArray( "replay" ) );

                        GlobalValue.isRestart = true;
                        SceneManager.LoadScene( "play" );
                    }
                });
            }
            else
            {
                GlobalValue.isRestart = true;
                SceneManager.LoadScene( "play" );
            }
        }
        else
        {
            GlobalValue.isRestart = true;
            SceneManager.LoadScene( "play" );
        }
    }

    void HandleChallengeEnded(ChallengeStatus status)
    {
        // Clears both flags so the next normal run does not inherit the challenge settings.
        GlobalValue.isChallengeMode = false;
        GlobalValue.challengeType = GameManager.HeyPlayChallenge.NONE;
    }

    private void HandleIdentityUpdated(object err, UnitySocialCredential credential)
    {
        // On error or a null credential, GlobalValue.user keeps its previous value.
        if ( err == null && credential != null )
        {
            Debug.Log("UTDS: UnitySocialIntegrationController: user id: " + credential.userId + " user name: " + credential.username);
            GlobalValue.user = credential;
        }
    }
}
