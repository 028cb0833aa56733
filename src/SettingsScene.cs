/*
 * Backs the settings scene: each button handler plays a click, logs an analytics event and then
 * switches panels, loads a scene, opens a link or flips a saved preference. Difficulty and
 * tutorial state are kept with ObscuredPrefs, and the toggle images are refreshed from the saved
 * values after each change and once in Start. Start subscribes to Unity Social initialization and
 * OnDestroy unsubscribes, so the handler lives only as long as this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using UnitySocial;

public class SettingsScene : MonoBehaviour
{
    public GameObject SettingsScreen;
    public GameObject MoreGamesScreen;
    public GameObject MoreAppsButton;
    public GameObject CreditsScreen;
    public GameObject LegalScreen;
    public GameObject DebugScreen;
    public GameObject BackButton;
    public Text VersionNumber;

    public Image difficultyImage;
    public Sprite difficultyEasyImage;
    public Sprite difficultyHardImage;

    public Image soundImg;
    public Sprite soundOn;
    public Sprite soundOff;

    public GameObject debugButton;
    public InputField startScoreInputField;
    public InputField timeoutInputField;

    public GameObject utdsEntryPoint;

    /// <summary>
    /// Removes the listener added in Start, under the same isSupported check, so a destroyed scene
    /// is not called back.
    /// </summary>
    void OnDestroy()
    {
        if (SocialCore.isSupported)
        {
            SocialCore.onInitialized.RemoveListener(HandleInitialized);
        }
    }

    // Use this for initialization
    void Start()
    {
        refreshDifficultyToggle();
        refreshSoundToggle();

        AdsManager.Instance.HideBannerAd();

        // The more-apps button is hidden when the ads manager reports nothing to show.
        if (!AdsManager.Instance.moreAppsAvailable)
        {
            MoreAppsButton.SetActive(false);
        }

        VersionNumber.text = Application.version;

        if (SocialCore.isSupported)
        {
            SocialCore.onInitialized.AddListener(HandleInitialized);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RestoreButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_RESTORE);
        SoundManager.Instance.PlayButtonClick();
    }

    public void CloseSettings()
    {
        SoundManager.Instance.PlayButtonClick();
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_HOME);
        GameManager.CurrentState = GameManager.GameState.Menu;
        SceneManager.LoadScene("play");
    }

    /// <summary>
    /// Panel helpers: the back button is visible only while a sub-panel replaces the main settings
    /// panel.
    /// </summary>
    private void hideSettingsScreen()
    {
        SettingsScreen.SetActive(false);
    }

    private void hideOtherScreens()
    {
        MoreGamesScreen.SetActive(false);
        CreditsScreen.SetActive(false);
        LegalScreen.SetActive(false);
        DebugScreen.SetActive(false);

    }

    private void showSettingsScreen()
    {
        BackButton.SetActive(false);
        SettingsScreen.SetActive(true);
    }

    public void BackButtonPressed()
    {
        SoundManager.Instance.PlayButtonClick();

        hideOtherScreens();
        showSettingsScreen();

    }

    public void MoreGamesButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_MORE_GAMES);

        SoundManager.Instance.PlayButtonClick();

        AdsManager.Instance.ShowMoreGames();
    }

    /// <summary>
    /// Panels are switched before the credits scene loads, so the scene change replaces them.
    /// </summary>
    public void CreditsScreenButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_CREDITS);

        SoundManager.Instance.PlayButtonClick();

        hideOtherScreens();
        hideSettingsScreen();
        BackButton.SetActive(true);

        SceneManager.LoadScene("credits");
    }

    public void PrivacyButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_PRIVACY);
        SoundManager.Instance.PlayButtonClick();
        // Privacy and terms pages open in an in-app browser rather than the system one.
        InAppBrowser.OpenURL(GlobalValue.privacyURL);
    }

    public void TOSButtonPressed()
    {

        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_TOS);
        SoundManager.Instance.PlayButtonClick();
        InAppBrowser.OpenURL(GlobalValue.tosURL);
    }

    public void DebugScreenButtonPressed()
    {
        SoundManager.Instance.PlayButtonClick();

        hideOtherScreens();
        hideSettingsScreen();
        BackButton.SetActive(true);

        DebugScreen.SetActive(true);
    }

    public void OpenTwitterButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_TW);

        SoundManager.Instance.PlayButtonClick();
        // The social buttons open app-specific URI schemes directly.
        Application.OpenURL("twitter:///user?screen_name=pelneza");

    }

    public void OpenFBButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_FB);

        SoundManager.Instance.PlaySfx("sfx_click");
        Application.OpenURL("fb://page/pelneza");

    }

    public void TutorialButtonPressed()
    {
        AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_TUTORIAL);

        SoundManager.Instance.PlayButtonClick();

        // The tutorial is forced to run again by clearing its completion flag and saving before
        // the scene loads.
        ObscuredPrefs.SetBool(GlobalValue.tutorialComplete, false);
        ObscuredPrefs.Save();
        SceneManager.LoadScene("tutorial");
    }

    public void ToggleDifficultyPressed()
    {
        SoundManager.Instance.PlayButtonClick();

        // Flips the saved flag, where true means hard, and then reads it back to log the matching
        // event.
        ObscuredPrefs.SetBool(GlobalValue.difficulty, !ObscuredPrefs.GetBool(GlobalValue.difficulty));

        if (ObscuredPrefs.GetBool(GlobalValue.difficulty))
        {
            AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_LEVEL_HARD);
        }
        else
        {
            AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_LEVEL_EASY);
        }

        refreshDifficultyToggle();
    }

    /// <summary>
    /// Debug panel: int.Parse throws FormatException on empty or non-numeric text, so nothing is
    /// saved and no restart happens.
    /// </summary>
    public void SaveStartScore()
    {
        // Debug mode test field, reset scores after stats have been read
        GlobalValue.continueScore = int.Parse(startScoreInputField.text);
        GameManager.Instance.Restart();
    }

    public void SaveTimeout()
    {

        // Parsed as decimal and cast to float, so "2.5" becomes 2.5f; parsing follows the current
        // culture's decimal separator.
        GlobalValue.timerBase = (float)decimal.Parse(timeoutInputField.text);
    }

    /// <summary>
    /// Shows the hard sprite when the saved difficulty flag is true, the easy sprite otherwise.
    /// </summary>
    private void refreshDifficultyToggle()
    {
        if (ObscuredPrefs.GetBool(GlobalValue.difficulty))
        {
            difficultyImage.sprite = difficultyHardImage;
        }
        else
        {
            difficultyImage.sprite = difficultyEasyImage;
        }
    }

    /// <summary>
    /// Sound is toggled before the click plays, so the click follows the new setting.
    /// </summary>
    public void ToggleSound()
    {
        SoundManager.Instance.toggleSoundOnOff();
        SoundManager.Instance.PlayButtonClick();
        refreshSoundToggle();

        if (GlobalValue.isMusic)
        {
            AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_VOLUME_ON);
        }
        else
        {
            AnalyticsManager.Instance.LogEvent(GlobalValue.SETTINGS_UI_VOLUME_OFF);
        }
    }

    private void refreshSoundToggle()
    {
        if (GlobalValue.isSound)
        {
            soundImg.sprite = soundOn;
        }
        else
        {
            soundImg.sprite = soundOff;
        }
    }

    public void SupportButtonPressed()
    {
        // The body text is percent-encoded by hand, with %20 for each space.
        Application.OpenURL("mailto:" + GlobalValue.mailTo + "?subject=" + GlobalValue.mailSubject + "&body=Add%20your%20support%20question%20here");
    }

    /// <summary>
    /// The entry point is hidden only when initialization fails; on success it keeps its current
    /// state.
    /// </summary>
    void HandleInitialized(bool success)
    {
        Debug.Log("UTDS: SettingsScene: Unity Social Initialized, success: " + success);

        if (!success)
        {
            utdsEntryPoint.SetActive(success);
        }
    }

}
