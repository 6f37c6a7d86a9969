/*
 * Plays background music and short effects through one AudioSource, and stays alive across scene
 * loads as the DefaultManager singleton. Fades are built from small handlers added to the Actions
 * event: Update calls every subscribed handler each frame, and each handler removes itself when
 * its fade ends, often starting the next step. Scene loads switch between the menu clip and
 * randomly picked gameplay tracks by fading out, swapping clips after 0.1 seconds and fading in.
 * During gameplay, Tracking starts a crossfade near the end of each track. All fades share
 * startTime, so starting a new fade restarts the clock of any fade still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public delegate void SoundManagerEventHandler();
	
	public event SoundManagerEventHandler Actions;
	
	private static SoundManager _instance = null;
	/// <summary>
	/// Null until Start has run; each instance's Start replaces it.
	/// </summary>
	public static SoundManager DefaultManager {
		get { return _instance; }
	}
	
	public AudioClip menuSound = null;
	public List<AudioClip> levelPlaySounds = null;
	AudioClip currentPlayingClip = null;
	/// <summary>
	/// True while the menu clip should play; the scene-change methods flip it before fading out, so
	/// GetNextClip picks the right kind of clip.
	/// </summary>
	bool isMenuMusicActive = true;

	
	public AudioClip buttonClickSound = null;
	public AudioClip objectDockPop = null;
	public AudioClip objectPlaceSound = null;
	public AudioClip deleteObjectSound = null;
	public AudioClip rotateLaserSound = null;
	
	bool _enableSound = false;
	public bool enableSound {
		get { return _enableSound; }
		set {
			_enableSound = value;
		}
	}
	
	bool _enableMisic = false;
	/// <summary>
	/// Unlike the field writes in Start, setting this property starts playback at full volume when
	/// true and pauses the source when false.
	/// </summary>
	public bool enableMisic {
		get { return _enableMisic; }
		set {
			_enableMisic = value;
			if (value) {
				this.StartBackgroundMisic();
			}
			else {
				this.PauseBackgroundMusic();
			}
		}
	}
	
	
	
	float startTime;
	public float smoothDurationTime = 3.0f;
	public float smoothChangeTime = 1.0f;
	public float smoothChangeLevelPlayTime = 3.0f;


	void Start() {
		// A flag counts as on only when the stored string is "1". The values are written straight
		// to the fields, so no playback starts here.
		string soundEnable = EncryptedPlayerPrefs.GetString("sound");
		string musicEnable = EncryptedPlayerPrefs.GetString("music");
		if (soundEnable == "1") {
			this._enableSound = true;	
		}
		if (musicEnable == "1") {
			this._enableMisic = true;	
		}

		_instance = this;
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Update () {
		if (this.Actions != null) {
			this.Actions();
		}
	}
	
	public void GameStartPlay() {
		// With music on, the menu clip starts silent and fades in over smoothDurationTime; with
		// the default of 3 seconds, the volume is 0.5 after 1.5 seconds. Lerp clamps its fraction,
		// so the volume stays at 1 until the handler removes itself.
		this.audio.clip = menuSound;
		if (enableMisic) {
			this.audio.volume = 0.0f;
			this.audio.Play();
			startTime = Time.time;
			this.Actions += GameStartPlayUpdate;
		}
		else {
			this.audio.volume = 1.0f;
		}
		
	}
	
	void GameStartPlayUpdate () {
		this.audio.volume = Mathf.Lerp (0.0f, 1.0f, (Time.time - startTime)/smoothDurationTime);
		if ((Time.time - startTime)/smoothDurationTime > 1.0f) {
			this.Actions -= GameStartPlayUpdate;
		}
	}
	
	void OnLevelWasLoaded(int level) {
		string n = Application.loadedLevelName;
        // Scenes named LevelPlay or Constructor get gameplay music and every other scene gets the
        // menu clip; isMenuMusicActive makes a second load of the same kind of scene do nothing.
        if (n == "LevelPlay" || n == "Constructor") {
			this.ChangeMusicToGamePlay();
		}
		else {
			this.ChangeMusicToMenu();
		}
    }
	
	void ChangeMusicToGamePlay() {
		if (!enableMisic) {return;}
		if (!isMenuMusicActive) {return;}
		this.isMenuMusicActive = false;
				
		this.startTime = Time.time;
        this.Actions += ChangeMusicDisabledUpdate;
		Debug.Log("change music to gameplay");
	}
	
	void ChangeMusicToMenu() {
		if (!enableMisic) {return;}
		if (isMenuMusicActive) {return;}
		
		// Tracking is removed so the gameplay end-of-track check cannot start a crossfade in the
		// menu.
		this.Actions -= Tracking;
			
		this.isMenuMusicActive = true;
		this.startTime = Time.time;
        this.Actions += ChangeMusicDisabledUpdate;
		Debug.Log("change music to menu");
	}
	
	void ChangeMusicDisabledUpdate() {
		this.audio.volume = Mathf.Lerp (1.0f, 0.0f, (Time.time - startTime)/smoothChangeTime);
		if ((Time.time - startTime)/smoothChangeTime  > 1.0f) {
			this.Actions -= ChangeMusicDisabledUpdate;
            this.Invoke("ChangeMusicEnable", 0.1f);
		}
	}
	
	void ChangeMusicEnable() {
		this.audio.Stop();
		this.audio.clip = GetNextClip();
		this.audio.Play();
		
		// Tracking is subscribed only for gameplay, since the menu clip is never swapped at its
		// end.
		if (!isMenuMusicActive) {
			this.Actions += Tracking;
		}
		
		this.startTime = Time.time;
        this.Actions += ChangeMusicEnabledUpdate;
	}
	
	void ChangeMusicEnabledUpdate() {
		this.audio.volume = Mathf.Lerp (0.0f, 1.0f, (Time.time - startTime)/smoothChangeTime);
		if ((Time.time - startTime)/smoothChangeTime > 1.0f) {
			this.Actions -= ChangeMusicEnabledUpdate;
		}
	}
	
	AudioClip GetNextClip() {
		if (this.isMenuMusicActive) {
			return this.menuSound;
		}
		// The seed is the whole second of Time.time, so two calls within the same second draw the
		// same sequence.
		System.Random rand = new System.Random((int)Time.time);
		int index = levelPlaySounds.FindIndex(delegate(AudioClip cl) { return cl == currentPlayingClip; });
		// With three tracks and the current one at index 1, draws repeat until 0 or 2 comes up.
		// With no current clip the index is -1, so at least one draw is always made.
		int newIndex = index;
		// Picks a track, other than the current one when the list holds another.
		while (newIndex < 0 || (newIndex == index && levelPlaySounds.Count > 1)) {
			newIndex = rand.Next(0, levelPlaySounds.Count);
		}
		currentPlayingClip = levelPlaySounds[newIndex];
		return currentPlayingClip;
	}
	
	void Tracking() {
		// Starts the crossfade once less than smoothChangeLevelPlayTime plus 5 seconds remain;
		// with the default of 3, a 120-second track starts fading at 112 seconds. The handler
		// removes itself so it fires once per track, and SubmitNewLevelPlayTrack adds it again.
		if (this.audio.isPlaying && !this.isMenuMusicActive && this.currentPlayingClip != null && this.currentPlayingClip.length - this.audio.time < this.smoothChangeLevelPlayTime + 5.0f) {
			this.Actions -= Tracking;
			this.StartChangeLevelPlayTrack();
		}
	}
	
	void StartChangeLevelPlayTrack( ) {
		if (!this.enableMisic) {return;}
		this.startTime = Time.time;
        this.Actions += StartChangeLevelPlayTrackUpdate;
	}
	
	void StartChangeLevelPlayTrackUpdate() {
		this.audio.volume = Mathf.Lerp (1.0f, 0.0f, (Time.time - startTime)/this.smoothChangeLevelPlayTime);
		if ((Time.time - startTime)/this.smoothChangeLevelPlayTime > 1.0f) {
			this.Actions -= StartChangeLevelPlayTrackUpdate;
			this.audio.Stop();
			this.SubmitNewLevelPlayTrack();
		}
	}
	
	void SubmitNewLevelPlayTrack () {
		if (!this.enableMisic) {return;}
		
		this.currentPlayingClip = this.GetNextClip();
		this.audio.clip = this.currentPlayingClip;
		this.audio.Play();
		this.Actions += Tracking;
		this.startTime = Time.time;
		this.Actions += SubmitNewLevelPlayTrackUpdate;
	}
	
	void SubmitNewLevelPlayTrackUpdate() {
		this.audio.volume = Mathf.Lerp (0.0f, 1.0f, (Time.time - startTime)/this.smoothChangeLevelPlayTime);
		if ((Time.time - startTime)/this.smoothChangeLevelPlayTime > 1.0f) {
			this.Actions -= SubmitNewLevelPlayTrackUpdate;
		}
	}
	
	public void StartBackgroundMisic() {
		if (!_enableMisic) {return;}
		this.audio.volume = 1.0f;
		this.audio.Play();
	}
	
	public void PauseBackgroundMusic() {
		
		this.audio.Pause();
	}
	
	
	/// <summary>
	/// Each effect is skipped when sound is off and otherwise plays as a one-shot on the music's
	/// source; the delete sound uses half the volume of the others.
	/// </summary>
	public void ButtonClickSound() {
		if (!enableSound) {return;}
		this.audio.PlayOneShot(this.buttonClickSound, 0.3f);
	}
	
	public void PopObjectSound() {
		if (!enableSound) {return;}
		this.audio.PlayOneShot(this.objectDockPop, 0.3f);
	}
	
	public void ObjectPlaceSound() {
		if (!enableSound) {return;}
		this.audio.PlayOneShot(this.objectPlaceSound, 0.3f);
	}

	public void DeleteObjectSound() {
		if (!enableSound) {return;}
		this.audio.PlayOneShot(this.deleteObjectSound, 0.15f);
	}
	
	public void RotateLaserSoud() {
		if (!enableSound) {return;}
		this.audio.PlayOneShot(this.rotateLaserSound, 0.3f);
	}
}
