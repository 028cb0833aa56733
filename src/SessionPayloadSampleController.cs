/*
 * Runs a seeded tap-the-items round tied to UnitySocial play sessions and challenges.
 * OnStartGameSession draws a fresh seed or reuses m_LevelSeed, spawns ten buttons placed by a
 * generator built from it, and begins a session. Clicking every button ends the round, which
 * reports the time, ends the session and stores the seed as payload. A started challenge loads the
 * second opponent's stored seed to replay that layout. Update advances the timer only while
 * gameplay is active.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySocial;
using UnitySocial.Events;
using UnitySocial.Entities;

public class SessionPayloadSampleController : MonoBehaviour {
    public GameObject entryPoint;
    public GameObject mainMenu;
    public GameObject gamePlay;
    public GameObject gamefield;
    public GameObject pleasewait;
    public GameObject gameItem;

    public Text gameTime;
    public Text gameSeed;
    
    private float m_GameTime;
    private int m_LevelSeed;
    private List<GameObject> m_Items = new List<GameObject> ();
    private System.Random m_RandomGenerator;
    
    public void OnStartGameSession(bool generateSeed = true) {
        m_GameTime = 0f;

        if (generateSeed) {
            // Unity's integer Random.Range excludes the upper bound, so seeds run from 0 to 32766.
            m_LevelSeed = Random.Range (0, 32767);
        }
        gameSeed.text = string.Format ("Game seed: {0}", m_LevelSeed);

        // Seeding System.Random with the level seed repeats the same positions for the same seed,
        // which lets a stored seed recreate a layout.
        m_RandomGenerator = new System.Random (m_LevelSeed);
        m_Items.Clear ();
        for (int i = 0; i < 10; i++) {
            GameObject newObject = Instantiate (gameItem, Vector3.zero, Quaternion.identity);
            newObject.transform.SetParent (gamefield.transform);
            RectTransform rect = newObject.GetComponent<RectTransform> ();
            Button button = newObject.GetComponent<Button> ();
            // NextDouble lies in [0, 1), so each coordinate falls in [-125, 125); 0.8 gives 0.3 *
            // 2 * 125 = 75.
            rect.localPosition = new Vector3 ((float)(m_RandomGenerator.NextDouble () - 0.5) * 2f * 125f, 
                                              (float)(m_RandomGenerator.NextDouble () - 0.5) * 2f * 125f, 0f);
            button.onClick.AddListener(() => {
                m_Items.Remove(newObject);
                Destroy(newObject);
                // The round ends only after the last spawned item is clicked.
                if(m_Items.Count == 0) {
                    OnEndGameSession();
                }
            });
            m_Items.Add (newObject);
        }
        UpdateTime ();
        
        mainMenu.SetActive (false);
        gamePlay.SetActive (true);
        entryPoint.SetActive (false);

        PlaySession.Begin ();
    }

    public void OnEndGameSession() {
        gamePlay.SetActive (false);

        // Report session event
        PlaySession.SendEvent ("time", m_GameTime * 1000d, new string[0]);
        PlaySession.End ();

        pleasewait.SetActive (true);

        // Store session payload
        PlaySession.StorePayload (Encoding.ASCII.GetBytes (m_LevelSeed.ToString ()), (err) => {
            if (!string.IsNullOrEmpty(err)) {
                // An error has occured
            }
            // The menus come back whether or not storing reported an error.
            pleasewait.SetActive (false);
            entryPoint.SetActive (true);
            mainMenu.SetActive (true);
        });
    }

    private void UpdateTime() {
        gameTime.text = string.Format("Time: {0:F2}", m_GameTime);
    }

    private void Awake () {
        pleasewait.SetActive (false);
        gamePlay.SetActive (false);
        SocialCore.Initialize ();
    }

    private void OnEnable () {
        Challenges.onChallengeStarted.AddListener(OnChallengeStarted);
        Challenges.onChallengeFailedToStart.AddListener (OnChallengeStartFailed);
    }

    private void OnDisable() {
        Challenges.onChallengeStarted.RemoveListener(OnChallengeStarted);
        Challenges.onChallengeFailedToStart.RemoveListener (OnChallengeStartFailed);
    }

    private void Update () {
        if (gamePlay.activeSelf) {
            m_GameTime += Time.deltaTime;
            UpdateTime();
        }
    }

    private void OnChallengeStarted(ChallengeStatus challengeStatus) {
        entryPoint.SetActive (false);
        mainMenu.SetActive (false);

        // Index 1 is read only when at least two opponents exist; its best try names the session
        // whose payload holds the seed.
        if (challengeStatus.opponents.Length > 1 && challengeStatus.opponents [1].bestTry != null) {
            // Load payload
            pleasewait.SetActive (true);
            PlaySession.LoadPayload (challengeStatus.opponents [1].bestTry.sessionId, (err, payload) => {
                if (err == null) {
                    m_LevelSeed = int.Parse (Encoding.ASCII.GetString (payload.data));
                    OnStartGameSession (false);
                } else {
                    // On a load error a fresh seed is drawn instead.
                    OnStartGameSession ();
                }
                pleasewait.SetActive (false);
            });
        } else {
            OnStartGameSession ();
        }
    }

    private void OnChallengeStartFailed(string reason) {
        entryPoint.SetActive (true);
        pleasewait.SetActive (false);
        mainMenu.SetActive (true);
    }
}
