/*
 * Plays menu and game music, periodic ambient clips, voice lines and sound effects through three
 * audio sources that Awake adds to this object: two music sources and one effects source. Start
 * turns the saved music and sound flags into volumes and, outside the tutorial, schedules a
 * welcome voice line and the menu music. The menu music then cycles through its tracks by
 * re-queuing itself while the game stays in the Menu state. During play, transitionToNextLevel
 * cross-fades between the two music sources. PauseForAd records which sources were playing so
 * ResumeFromAd can restart those.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class SoundManager : SingletonPersistent<SoundManager> {
	/// <summary>
	/// Volume every music source gets when PlayMusic starts it, and the level that FadeIn rises to.
	/// </summary>
	private static float maxLoopVolume = 0.1f;
	private static float ambientVolume = 0.1f;
	private static float maxLuckVOVolume = 0.5f;
	/// <summary>
	/// Starting volume of the effects source. One-shot volumes are multiplied by the effects
	/// source's current volume, so a factor of 0.5 gives 0.8 * 0.5 = 0.4.
	/// </summary>
	private static float sfxVolume = 0.8f;

	public AudioClip[] menuMusics;
	public AudioClip[] gameMusics;
	public AudioClip[] sounds;
	public AudioClip[] voiceStartGame;
	public AudioClip[] ambientEasy;
	public AudioClip[] ambientHard;
	public AudioClip[] voiceBadLuck;
	public AudioClip[] voiceGoodLuck;
	public AudioClip[] bounce;

	private AudioSource musicAudio;
	private AudioSource musicAudio2;
	private AudioSource gamePlayLoop;
	private AudioSource soundFx;

    //how many seconds between ambient sfx are played in sec
	public int ambientInterval = 20;
	/// <summary>
	/// Starts equal to ambientInterval, so the first Menu frame with any elapsed time pushes it
	/// past 20 and an ambient clip plays at once instead of after 20 seconds.
	/// </summary>
	private float ambientAccumulator = 20;

	private ArrayList audioSourcesForPause;
    /// <summary>
    /// Lets the welcome line and the menu music start at most once per instance.
    /// </summary>
    private bool welcomePlayed = false;

	/// <summary>
	/// Index into menuMusics; queueMenuMusicReplay advances it and wraps it back to 0 after the
	/// last track.
	/// </summary>
	private int menuMusicPlayingIndex = 0;
	private int gameMusicPlayingIndex = 0;
	private string lastAmbientPlayed;
	private IEnumerator playMenuMusicCoRo;
	/// <summary>
	/// Index into gameMusics used by playGameMusic and transitionToNextLevel; resetGameMusic sets
	/// it back to 0.
	/// </summary>
	private int currentMusicLevel = 0;

	/// <summary>
	/// Gets or sets the music volume. It is send to both music players because the vote calls for
	/// 2 alternating audio sources we can't set the Music manager (parent object) since it doesn't
	/// have an audio player.
	/// </summary>
	/// <value>The music volume.</value>
	public float MusicVolume {
		get { return musicAudio.volume; }
		set { musicAudio.volume = value; musicAudio2.volume = value; }
	}

	/// <summary>
	/// Reads and writes the effects source of the singleton instance, which scales every one-shot
	/// played through PlaySound.
	/// </summary>
	public float SoundVolume {
		get { return SoundManager.Instance.soundFx.volume; }
		set { SoundManager.Instance.soundFx.volume = value; }
	}

	/// <summary>
	/// The sources are created here so they exist before Start and the play methods use them. Both
	/// music sources start non-looping, and PlayMusic sets looping for each clip.
	/// </summary>
	void Awake () {
		musicAudio = gameObject.AddComponent<AudioSource>();
		musicAudio.loop = false;
		musicAudio.volume = maxLoopVolume;

		musicAudio2 = gameObject.AddComponent<AudioSource>();
		musicAudio2.loop = false;
		musicAudio2.volume = maxLoopVolume;

		soundFx = gameObject.AddComponent<AudioSource>();
		soundFx.volume = sfxVolume;

		audioSourcesForPause = new ArrayList();
	}

	// Use this for initialization
	void Start () {
		// The saved flags become volumes: off means zero, on restores the default levels.
		if (GlobalValue.isMusic == false) {
			musicAudio.volume = 0;
			musicAudio2.volume = 0;
		} else {
			musicAudio2.volume = musicAudio.volume = maxLoopVolume;
		}
		if (GlobalValue.isSound == false) {
			soundFx.volume = 0;
		} else {
			soundFx.volume = sfxVolume;
		}

        // The welcome voice plays after half a second, and the menu music starts about three
        // seconds after Start.
        if (!welcomePlayed && GameManager.CurrentState != GameManager.GameState.Tutorial) {
			PlaySoundWithDelay(0.5f, "VO_welcome");
			// Main Menu Bg Loop
			StartCoroutine(startMenuMusic());
			welcomePlayed = true;
		}
	}

	IEnumerator startMenuMusic() {
		yield return new WaitForSeconds (2.99f);
		playMenuMusic();
	}

	void Update () {
		checkAmbientInterval ();
	}

	// Play the next menu music
	public void playMenuMusic() {
		// Stopping both sources keeps the new track from overlapping a clip left on the second
		// source by a cross-fade.
		musicAudio.Stop ();
		musicAudio2.Stop ();

		// PlayMusic(string) plays the track on musicAudio without looping, so the next track is
		// driven by the replay coroutine.
		if (GameManager.CurrentState != GameManager.GameState.Playing) {
			PlayMusic (menuMusics [menuMusicPlayingIndex].name);
			playMenuMusicCoRo = queueMenuMusicReplay ();
			StartCoroutine (playMenuMusicCoRo);
		}
	}

	IEnumerator queueMenuMusicReplay() {
		// Waits for the current track's length, then advances only if the game is still in Menu;
		// in any other state the cycle ends here. With three menu tracks the index runs 0, 1, 2,
		// 0.
		yield return new WaitForSeconds (menuMusics [menuMusicPlayingIndex].length);
		if (GameManager.CurrentState == GameManager.GameState.Menu) {
			menuMusicPlayingIndex++;
			if (menuMusicPlayingIndex >= menuMusics.Length) {
				menuMusicPlayingIndex = 0;
			}
			playMenuMusic ();
		} 
	}

	// Starts with a fresh game loop at the first track
	public void resetGameMusic() {
		currentMusicLevel = 0;
	}

    public void playGameMusic () {
	  // Cancels every coroutine on this component, including a pending menu replay, delayed sounds
	  // and fades, before the game track loops on musicAudio.
	  StopAllCoroutines();
	  PlayMusic(gameMusics[currentMusicLevel], musicAudio, true);  
    }

	public void transitionToNextLevel() 
	{
		// The playing source fades out over 2 seconds while the other one gets the new clip and
		// fades in, so the two tracks overlap during the change. If music is off, the clip is
		// assigned but not started.
		currentMusicLevel = GameManager.Instance.GetCurrentMusicLevel();

		AudioSource srcOut;
		AudioSource srcIn;

		// When musicAudio is not playing, it becomes the incoming source, even if neither source
		// is playing.
		if(musicAudio.isPlaying) {
			srcOut = musicAudio;
			srcIn = musicAudio2;
		} else {
			srcOut = musicAudio2;
			srcIn = musicAudio;
		}

		StartCoroutine(SoundManager.FadeOut(srcOut, 2));
		srcIn.clip = gameMusics[currentMusicLevel];
		if (GlobalValue.isMusic) {
			StartCoroutine(SoundManager.FadeIn(srcIn, 2));
		}
	}

	public void toggleSoundOnOff() {
		// Both flags flip together. The new sound flag decides whether both volumes go back to
		// their defaults or to zero, and the click plays only when turning sound on.
		GlobalValue.isSound = !GlobalValue.isSound;
		GlobalValue.isMusic = !GlobalValue.isMusic;

		if (GlobalValue.isSound == true) {
			SoundManager.Instance.MusicVolume = maxLoopVolume;
			SoundManager.Instance.SoundVolume = sfxVolume;
			SoundManager.Instance.PlayButtonClick ();
		} else {
			SoundManager.Instance.MusicVolume = 0;
			SoundManager.Instance.SoundVolume = 0;
		}
	}
		
	private void checkAmbientInterval() {
		if (GameManager.CurrentState == GameManager.GameState.Menu) {
			// Time accumulates only in Menu; in other states the timer keeps its value.
			ambientAccumulator += Time.deltaTime;
			if (ambientAccumulator > ambientInterval) {
				playRandomAmbient ();
				ambientAccumulator = 0; 
			}
		}
	}

	private void playRandomAmbient() {
		// Passing the last name keeps the same clip from playing twice in a row. The final volume
		// is ambientVolume times the effects volume, 0.1 * 0.8 = 0.08.
		var ambientClip = getRandomAmbient (lastAmbientPlayed);

		Debug.Log ("Playing new ambient " + ambientClip.name);
		lastAmbientPlayed = ambientClip.name;
		SoundManager.Instance.PlaySfx (ambientClip, ambientVolume);
	}

	private AudioClip getRandomAmbient(string lastAmbient) {

		// Draws from the easy and hard lists combined. If the draw matches the last played name,
		// it draws again recursively until a different name comes up.
		AudioClip[] ambients = ambientEasy.ToList().Concat(ambientHard.ToList()).ToArray();
		AudioClip ambientClip = ambients[UnityEngine.Random.Range(0, ambients.Length)];

		if (ambientClip.name == lastAmbient) {
			ambientClip = getRandomAmbient(ambientClip.name);
		}
		return ambientClip;
	}

	private AudioClip[] getArrayOfBackgroundMusic()
	{
		// Names are looked up across the menu tracks and then the game tracks, and the first match
		// wins.
		return menuMusics.ToList().Concat(gameMusics.ToList()).ToArray();
	}

	#region PlaySfxMethods

	//Play button click
	public void PlayButtonClick() {
		// Effect playback in this region is gated by the music flag, not the sound flag.
		if (GlobalValue.isMusic) {
			PlaySfx ("sfx_click", 0.2f);
		}
	}

	/// <summary>
	/// Plays in sound FX player
	/// </summary>
	/// <param name="clip">Clip.</param>
	public void PlaySfx(AudioClip clip) {
    if (GlobalValue.isMusic) {
      PlaySound(clip, soundFx);
		}
	}

	public void PlaySfx(AudioClip clip, float volume) {
		if (GlobalValue.isMusic) {
			PlaySound(clip, soundFx, volume);
		}
	}

	public void PlaySfx(string nameSound, float volume) {
		if (GlobalValue.isMusic) {
			PlaySound (nameSound, sounds, soundFx, volume);
		}
	}

	public void PlaySfx(string nameSound) {
		if (GlobalValue.isMusic) {
			// The default factor 0.75 gives 0.8 * 0.75 = 0.6 at the starting effects volume.
			PlaySound (nameSound, sounds, soundFx, 0.75f);
		}
	}


	#endregion

	#region PlayMusicMethods

	// Plays background music on the first music source
	public void PlayMusic (string nameMusic) {
		if (GlobalValue.isMusic) {
			// Plays on musicAudio only, without looping.
			PlayMusic (nameMusic, getArrayOfBackgroundMusic(), musicAudio);
		}
	}

	/// <summary>
	/// Plays fixed 'Sound FX' with a delay
	/// </summary>
	/// <param name="delay">Delay.</param>
	/// <param name="nameSound">Name sound.</param>
	public void PlaySoundWithDelay(float delay, string nameSound, float volume = 0.5f) {
		// The flag is checked only when scheduling; the coroutine plays after the delay without
		// checking it again.
		if (GlobalValue.isMusic) {
			StartCoroutine(SoundWithDelay(delay, nameSound, volume));	
		}
	}

	private IEnumerator SoundWithDelay(float delayTime, string nameSound, float volume) {
		yield return new WaitForSeconds(delayTime);
		PlaySound (nameSound, sounds, soundFx, volume);
	}
		
	public void PlayMusicWithDelay(float delay, string nameMusic) {
		if (GlobalValue.isMusic) {
			StartCoroutine(MusicWithDelay(delay, nameMusic));
		}
	}

	private IEnumerator MusicWithDelay(float delayTime, string nameMusic) {
		yield return new WaitForSeconds(delayTime);
		PlayMusic (nameMusic);
	}
	#endregion

	#region PlaySoundMethods
	/// <summary>
	/// Linear search by clip name: the first match plays, and no match logs a message and plays
	/// nothing.
	/// </summary>
	private void PlaySound(string name, AudioClip[] pool, AudioSource audio, float volume = 0.75f) {
		foreach (AudioClip clip in pool) {
			if (clip.name == name) {
				PlaySound (clip, audio, volume);
				return;
			}
		}
		Debug.Log ("No audio found, check that the name is correct: " + name);
	}

	private void PlayMusic(string name, AudioClip[] pool, AudioSource audio) {
		foreach (AudioClip clip in pool) {
			if (clip.name == name) {
				PlayMusic (clip, audio);
				return;
			}
		}
		Debug.Log ("No audio found, check that the name is correct: " + name);
	}

	/// <summary>
	/// Plays the music clip on the given audio source
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="audioOut">Audio source.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private void PlayMusic(AudioClip clip, AudioSource audioOut, bool loop = false) {
		// Volume is reset to maxLoopVolume on every start, so a source started here plays at the
		// default level even if MusicVolume was set lower.
		if (audioOut != null) {
			audioOut.clip = clip;
			audioOut.loop = loop;
			audioOut.volume = maxLoopVolume;
			audioOut.Play();
		}
	}

	private void PlaySound(AudioClip clip, AudioSource audioOut) {
		// PlayOneShot lets clips overlap on the effects source without replacing its assigned
		// clip.
		audioOut.PlayOneShot (clip, soundFx.volume);
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="audioOut">Audio source.</param>
	/// <param name="volume">Volume relative to the sound FX volume.</param>
	private void PlaySound(AudioClip clip, AudioSource audioOut, float volume) {
		audioOut.PlayOneShot (clip, soundFx.volume * volume);
	}

	public void PlayRandomBounceSound()
	{
		// The integer Random.Range excludes its upper bound, so any index of the array can be
		// picked.
		AudioClip clip = bounce[UnityEngine.Random.Range(0, bounce.Length)];

    if (GlobalValue.isMusic) {
      SoundManager.Instance.PlaySfx(clip, 0.7f); 
		}
	}

	public void PlayRandomStartSound()
	{
		AudioClip clip = voiceStartGame[UnityEngine.Random.Range(0, voiceStartGame.Length)];

    if (GlobalValue.isMusic) {
      SoundManager.Instance.PlaySfx(clip, 0.5f);
		}
	}
	#endregion

	#region FadeOutFadeInMethods
	/// <summary>
	/// Fade out the curent playing BG Loop 
	/// </summary>
	/// <param name="duration">Duration of the fade.</param>
	public void FadeOutBGLoop(float duration = 2f) {
		// Fades whichever music sources are playing; FadeOut stops each one and restores its
		// volume when done.
		if (musicAudio.isPlaying) {
			StartCoroutine (FadeOut (musicAudio, duration));
		}	

		if (musicAudio2.isPlaying) {
			StartCoroutine (FadeOut (musicAudio2, duration));
		}	
	}

	/// <summary>
	/// Fade in a BG Loop
	/// </summary>
	/// <param name="duration">Duration of the fade</param>
	public void FadeInBGLoop(float duration = 2f) {
		// FadeIn restarts musicAudio from zero volume with whatever clip it holds.
		StartCoroutine (FadeIn (musicAudio, duration));
	}

	public void SwitchToGamePlayLoop() {
		if (GlobalValue.isMusic) {
			playGameMusic();
		}
	}

	/// <summary>
	/// Sources that are not playing are left untouched.
	/// </summary>
	public static IEnumerator FadeOut (AudioSource audioSource, float FadeTime) {
        if (!audioSource.isPlaying) {
            yield break;
        }

		float startVolume = audioSource.volume;
		while (audioSource.volume > 0) {
			// Each frame removes startVolume * deltaTime / FadeTime, so the volume reaches zero
			// after about FadeTime seconds. For example, 0.1 over 2 seconds at a 0.016-second
			// frame removes 0.0008 per frame. The source is then stopped and its volume restored
			// so the next Play is audible.
			audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
			yield return null;
		}
		audioSource.Stop();
		audioSource.volume = startVolume;
	}

	public static IEnumerator FadeIn (AudioSource audioSource, float FadeTime) {
        if (audioSource.isPlaying) {
            yield return null;
        }

        float startVolume = 0.0f;
		audioSource.volume = startVolume;
		audioSource.Play ();

		// Rises by maxLoopVolume * deltaTime / FadeTime per frame until it reaches maxLoopVolume;
		// the last step can overshoot slightly.
		while (audioSource.volume < maxLoopVolume) {
			audioSource.volume += maxLoopVolume * Time.deltaTime / FadeTime;
			yield return null;
		}
	}
	#endregion

	public void playPointLossVO() {
		// Play the VO only about a third of the time
		var roll = UnityEngine.Random.Range(0, 3);
		// Random.Range(0, 3) returns 0, 1 or 2, so this branch runs one time in three.
		if (roll == 1) {
			var voRoll = UnityEngine.Random.Range(0, voiceBadLuck.Length);
			// Calls PlaySound directly, so no flag gate applies. The volume is 0.8 * 0.5 = 0.4 at
			// the starting effects volume.
			PlaySound (voiceBadLuck [voRoll], soundFx, maxLuckVOVolume);
		}
	}

	/// <summary>
	/// Returns the first matching clip's length, or 0 when no name matches.
	/// </summary>
	private float GetLengthOfClip(string clipName, AudioClip[] pool) {
		foreach (AudioClip clip in pool) {
			if (clip.name == clipName) {
				return clip.length;
			}
		}
        return 0f;
    }

    public void PauseForAd() {
  	  // Only sources playing at the moment of the call are recorded for resumption.
  	  if (musicAudio.isPlaying) {
  		  audioSourcesForPause.Add(musicAudio);
        musicAudio.Pause();
      }

  	  if (musicAudio2.isPlaying) {
        audioSourcesForPause.Add(musicAudio2);
        musicAudio2.Pause();
      }

      if (soundFx.isPlaying) {
        audioSourcesForPause.Add(soundFx);
        soundFx.Pause();
      }
  }

  public void ResumeFromAd() {
		foreach(AudioSource source in audioSourcesForPause) {
			source.Play();
		}
		// Clearing the list means each recorded pause is resumed only once.
		audioSourcesForPause.Clear();
  }
}
