/*
 * Plays generative music, rendered music, ambience and sound effects through one persistent
 * object, created from the Canary resource on first use of Singleton. Music advances bar by bar:
 * ExecuteNextBar picks the next set from the current set's allowed transitions, plays one random
 * clip per track and schedules itself again after that set's length. Rendered music and ambience
 * each alternate between two tracks, so the outgoing one can fade while the incoming one starts.
 * The sound and music flags are stored in PlayerPrefs and checked before anything plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KJCanary : MonoBehaviour {
	private const string tSound = "tSound";
	private const string tMusic = "tMusic";

	#region Enums
	public enum SetType {
		Set1,
		Set2,
		Set3,
		Set4,
		Set5,
		Set6,
		Set7,
		Set8,
		Set9,
		Set10,
		Set11,
		Set12
	}

	public enum TrackType {
		Ruby,
		Topaz,
		Emerald,
		Sapphire,
		Ivory,
		Obsidian
	}
	#endregion

	#region Static
	/// <summary>
	/// Both flags live on the instance, so reading them creates the singleton if it does not exist
	/// yet.
	/// </summary>
	public static bool IsSoundEnabled {
		get { return Singleton._IsSoundEnabled; }
		set { Singleton._IsSoundEnabled = value; }
	}
	public static bool IsMusicEnabled {
		get { return Singleton._IsMusicEnabled; }
		set { Singleton._IsMusicEnabled = value; }
	}
	#endregion

	/// <summary>
	/// Used for any set whose lengthInSeconds is 0; it is filled in when Sets is first read.
	/// </summary>
	public float defaultSetLength = 25.6f;
	[HideInInspector]
	public KCSet currentSet;

	public void ExInit() {

	}

	/// <summary>
	/// The flag also caches a missing component: GetComponent runs once and Initialize is called at
	/// most once, even when the result is null.
	/// </summary>
	public KCSoundData SoundEffectData {
		get {
			if(!_SoundEffectDataFirstGet) {
				_SoundEffectDataFirstGet = true;
				_SoundEffectData = GetComponent<KCSoundData>();
				if(_SoundEffectData != null) {
					_SoundEffectData.Initialize();
				}
			}
			return _SoundEffectData;
		}
	}

	public KCSet[] Sets {
		get {
			if(_Sets == null) {
				_Sets = GetComponents<KCSet>();
				if(_Sets != null) {
					foreach(KCSet set in _Sets) {
						if(set.lengthInSeconds == 0) {
							set.lengthInSeconds = defaultSetLength;
						}
					}
				}
			}
			return _Sets;
		}
	}

	/// <summary>
	/// On first read this builds one track per TrackType value in enum order, six in all.
	/// </summary>
	public List<KCTrack> Tracks {
		get {
			if(_Tracks == null) {
				_Tracks = new List<KCTrack>();
				TrackType[] typeArray = (TrackType[])Enum.GetValues(typeof(TrackType));
				foreach(TrackType e in typeArray) {
					KCTrack track = new KCTrack(e, this.gameObject);
					_Tracks.Add(track);
				}
			}
			return _Tracks;
		}
	}

	/// <summary>
	/// Falls back to the first track until the first switch; after that it points at whichever of
	/// the two tracks was chosen last.
	/// </summary>
	private KCTrack RenderedTrack {
		get {
			if(_RenderedTrack == null) {
				_RenderedTrack = RenderedTrack1;
			}
			return _RenderedTrack;
		}
	}
	private KCTrack AmbienceTrack {
		get {
			if(_AmbienceTrack == null) {
				_AmbienceTrack = AmbienceTrack1;
			}
			return _AmbienceTrack;
		}
	}

	#region Member Variables
	// State
	private bool _IsSoundEnabled;
	private bool _IsMusicEnabled;

	// Fade Out List
	private List<AudioSource> fadeOutList;

	private bool _SoundEffectDataFirstGet;
	private KCSoundData _SoundEffectData;

	// Sets and Tracks
	private KCSet[] _Sets;
	private List<KCTrack> _Tracks;

	// Rendered Tracks
	private KCTrack RenderedTrack1;
	private KCTrack RenderedTrack2;
	private KCTrack _RenderedTrack;

	// Ambience Tracks
	private KCTrack AmbienceTrack1;
	private KCTrack AmbienceTrack2;
	private KCTrack _AmbienceTrack;

	// Render
	[SerializeField]
	private AudioClip[] renderedClips;
	private Dictionary<string, AudioClip> clipDictionary;

	private static KJCanary _Singleton;
	/// <summary>
	/// _Singleton is assigned before Initialize runs, so calls inside Initialize that go through
	/// Singleton (the enable flags, Mute) reach this instance rather than loading a second one.
	/// </summary>
	public static KJCanary Singleton {
		get {
			if(_Singleton == null) {
				GameObject tCanary = (GameObject)Instantiate(Resources.Load("Canary"));
				tCanary.name = "Canary";
				tCanary.SetActive(true);
				GameObject.DontDestroyOnLoad(tCanary);
				_Singleton = tCanary.GetComponent<KJCanary>();
				_Singleton.Initialize();
			}
			return _Singleton;
		}
	}
	#endregion

	#region Initialize
	private void Initialize() {
		KJ.Debug.Log("Canary Initialized", KJ.DColor.SooSoo);

		// Missing keys default to 1, so both sound and music start enabled.
		IsMusicEnabled = PlayerPrefs.GetInt(tMusic, 1) == 1;
		IsSoundEnabled = PlayerPrefs.GetInt(tSound, 1) == 1;

		RenderedTrack1 = new KCTrack(TrackType.Emerald, this.gameObject);
		RenderedTrack2 = new KCTrack(TrackType.Emerald, this.gameObject);

		AmbienceTrack1 = new KCTrack(TrackType.Emerald, this.gameObject);
		AmbienceTrack2 = new KCTrack(TrackType.Emerald, this.gameObject);

		fadeOutList = new List<AudioSource>();

		if(Sets.Length != 0) {
			// ExecuteNextBar immediately moves on from this random set through AutoChangeToNewSet,
			// so the first bar plays a set reachable from it.
			currentSet = KJDice.TrueRandomMemberOf<KCSet>(Sets, false);
			ExecuteNextBar();
		}

		Mute();
		SetPosition();

		clipDictionary = new Dictionary<string, AudioClip>();
		// Clips are keyed by name, and two clips with the same name make Add throw.
		foreach(AudioClip clip in renderedClips) {
			clipDictionary.Add(clip.name, clip);
		}
	}
	#endregion

	public static void SetPosition() {
		Singleton.transform.position = Camera.main.transform.position;
	}
	public static void SetPosition(Vector3 position) {
		Singleton.transform.position = position;
	}

	#region Static Sound Triggers
	public static void Mute() {
		Singleton.Tracks.ForEach(p => p.SetVolumeTarget(0, 0));
		Singleton.RenderedTrack1.SetVolumeTarget(0, 0);
		Singleton.RenderedTrack2.SetVolumeTarget(0, 0);
		Singleton.AmbienceTrack1.SetVolumeTarget(0, 0);
		Singleton.AmbienceTrack2.SetVolumeTarget(0, 0);
	}

	/// <summary>
	/// The camera's Vector3 position converts to a Vector2, which drops z.
	/// </summary>
	public static AudioSource PlaySoundEffect(string soundEffect, bool randomPitch = false) {
		return Singleton._PlaySoundEffect(soundEffect, Camera.main.transform.position, randomPitch);
	}
	public static AudioSource PlaySoundEffect(string soundEffect, Vector2 position, bool randomPitch = false) {
		return Singleton._PlaySoundEffect(soundEffect, position, randomPitch);
	}
	public AudioSource _PlaySoundEffect(string soundEffect, Vector2 position, bool randomPitch = false) {
		// Returns null while sound is off, so callers must accept a null source.
		if(!IsSoundEnabled) {
			return null;
		}
		return SoundEffectData.PlaySoundById(soundEffect, position, randomPitch);
	}

	/// <summary>
	/// Sources are only queued while sound is enabled; Update then lowers their volume.
	/// </summary>
	public static void FadeAudioOut(AudioSource audioSource) {
		if(IsSoundEnabled) {
			Singleton.fadeOutList.Add(audioSource);
		}
	}

	public static void StartMusic() {
		Singleton.Tracks.ForEach(p => p.SetVolumeTarget(1, 5));
	}

	public static void StopMusic() {
		Singleton.Tracks.ForEach(p => p.SetVolumeTarget(0, 5));
	}

	/// <summary>
	/// Combat brings Ruby down to 0.3 and Obsidian up to 1, both with 20 as the second argument,
	/// and silences both rendered tracks.
	/// </summary>
	public void SwitchToCombat() {
		if(!IsMusicEnabled) {
			return;
		}
		TrackOf(TrackType.Ruby).SetVolumeTarget(0.3f, 20);
		TrackOf(TrackType.Obsidian).SetVolumeTarget(1, 20);
		RenderedTrack1.SetVolumeTarget(0, 3);
		RenderedTrack2.SetVolumeTarget(0, 3);
	}

	public void SwitchToAmbience() {
		if(!IsMusicEnabled) {
			return;
		}
		TrackOf(TrackType.Ruby).SetVolumeTarget(1, 8);
		TrackOf(TrackType.Obsidian).SetVolumeTarget(0, 8);
		RenderedTrack1.SetVolumeTarget(0, 3);
		RenderedTrack2.SetVolumeTarget(0, 3);
	}
	#endregion

	#region Static Rendered Tracks
	/// <summary>
	/// Defaults: one argument gives fadeIn 3 and fadeOut 3; two arguments give fadeIn 0 and the
	/// given fadeOut.
	/// </summary>
	public static void PlayRenderedMusic(string trackName) {
		PlayRenderedMusic(trackName, 3, 3);
	}
	public static void PlayRenderedMusic(string trackName, float fadeOut) {
		PlayRenderedMusic(trackName, 0, fadeOut);
	}
	public static void PlayRenderedMusic(string trackName, float fadeIn, float fadeOut) {
		if(!IsMusicEnabled) {
			return;
		}

		// The generative tracks are stopped and the active rendered track fades out. The other
		// track then becomes active and is cleared before the new clip starts on it, so the new
		// clip never plays on the fading track.
		StopMusic();
		Singleton.RenderedTrack.FadeOut(fadeOut);
		Singleton.SwitchRenderedTrack();
		Singleton.RenderedTrack.StopAll();

		if(Singleton.clipDictionary.ContainsKey(trackName)) {
			Singleton.RenderedTrack.SetAndPlayClip(Singleton.clipDictionary[trackName], true);
			Singleton.RenderedTrack.FadeIn(fadeIn);
		} else {
			// An unknown name is only logged; the old track still fades out and nothing replaces
			// it.
			KJ.Debug.LogHeader("Error", "Track " + trackName + " is not found in the track list.", KJ.DColor.HexA);
		}
	}

	public static void PlayAmbience(string trackName) {
		PlayAmbience(trackName, 3, 3);
	}
	public static void PlayAmbience(string trackName, float fadeOut) {
		PlayAmbience(trackName, 0, fadeOut);
	}
	public static void PlayAmbience(string trackName, float fadeIn, float fadeOut) {
		if(!IsMusicEnabled) {
			return;
		}

		// Uses the same two-track swap as rendered music, but leaves the generative tracks
		// playing.
		Singleton.AmbienceTrack.FadeOut(fadeOut);
		Singleton.SwitchAmbienceTrack();
		Singleton.AmbienceTrack.StopAll();

		if(Singleton.clipDictionary.ContainsKey(trackName)) {
			Singleton.AmbienceTrack.SetAndPlayClip(Singleton.clipDictionary[trackName], true);
			Singleton.AmbienceTrack.FadeIn(fadeIn);
		} else {
			KJ.Debug.LogHeader("Error", "Track " + trackName + " is not found in the track list.", KJ.DColor.HexA);
		}
	}
	#endregion

	#region Static Toggle
	public static void DisableSoundEffects() {
		PlayerPrefs.SetInt(tSound, 0);
		PlayerPrefs.Save();
		IsSoundEnabled = false;
	}
	public static void EnableSoundEffects() {
		PlayerPrefs.SetInt(tSound, 1);
		PlayerPrefs.Save();
		IsSoundEnabled = true;
	}

	/// <summary>
	/// Disabling mutes every track at once, while enabling fades the generative tracks back in
	/// through StartMusic. Both save the choice immediately.
	/// </summary>
	public static void DisableMusic() {
		PlayerPrefs.SetInt(tMusic, 0);
		PlayerPrefs.Save();
		Mute();
		IsMusicEnabled = false;
	}
	public static void EnableMusic() {
		PlayerPrefs.SetInt(tMusic, 1);
		PlayerPrefs.Save();
		StartMusic();
		IsMusicEnabled = true;
	}
	#endregion

	private void Update() {
		if(fadeOutList.Count > 0) {
			// Iterates backwards so RemoveAt does not shift entries not yet visited. Volume drops
			// by 1 per second: a source at 0.5 reaches 0 after about half a second and is then
			// dropped from the list.
			for(int i = fadeOutList.Count - 1; i > -1; i--) {
				AudioSource audioSource = fadeOutList[i];
				audioSource.volume -= Time.deltaTime * 1f;
				if(audioSource.volume <= 0) {
					audioSource.volume = 0;
					fadeOutList.RemoveAt(i);
				}
			}
		}
		if(SoundEffectData != null) {
			SoundEffectData.ResetPlayStatus();
		}
	}

	private void SwitchRenderedTrack() {
		// While _RenderedTrack is null this selects RenderedTrack1. PlayRenderedMusic reads
		// RenderedTrack first, so by the time of the switch the field is set and the call flips to
		// RenderedTrack2.
		_RenderedTrack = (_RenderedTrack == RenderedTrack1) ? RenderedTrack2 : RenderedTrack1;
	}

	private void SwitchAmbienceTrack() {
		_AmbienceTrack = (_AmbienceTrack == AmbienceTrack1) ? AmbienceTrack2 : AmbienceTrack1;
	}

	#region Set Handling
	public void RecalibrateTimers() {
		// Schedules the next bar for the time left in the current set, measured by the first
		// track's playback position. With a 25.6 s set and 10 s played, ExecuteNextBar runs in
		// 15.6 s; a delta of 0 or less schedules nothing.
		float delta = currentSet.lengthInSeconds - Tracks[0].CurrentAudioSource.time;
		if(delta > 0) {
			KJTime.Add(KJTime.TimeSpaceType.System, ExecuteNextBar, delta);
		}
	}
	#endregion

	#region Core Event Handling
	// Plays next bar based on settings
	private void ExecuteNextBar() {
		AutoChangeToNewSet();
		foreach(KCTrack track in Tracks) {
			// Tracks with no clip for this set are left untouched for this bar.
			KCSet.KCMiniClip randomClip = currentSet.RandomClipForTrack(track.type);
			if(randomClip != null) {
				track.SetAndPlayClip(randomClip.audioClip);
			}
		}
		// Reschedules itself, so each bar lasts the length of the set just chosen.
		KJTime.Add(KJTime.TimeSpaceType.System, ExecuteNextBar, currentSet.lengthInSeconds);
	}
	#endregion

	#region Helper Functions
	private void AutoChangeToNewSet() {
		List<KCSet> nextSets = new List<KCSet>();
		// With canGoToAllSets, every set present on the object is a candidate; otherwise only the
		// types listed in setsToGoTo are.
		if(currentSet.canGoToAllSets) {
			SetType[] typeArray = (SetType[])Enum.GetValues(typeof(SetType));
			foreach(SetType type in typeArray) {
				KCSet set = SetOf(type);
				if(set != null) {
					nextSets.Add(set);
				}
			}
		} else {
			foreach(SetType type in currentSet.setsToGoTo) {
				nextSets.Add(SetOf(type));
			}
		}
		currentSet = KJDice.TrueRandomMemberOf<KCSet>(nextSets, false);
	}

	// Get a set by SetType enum
	public KCSet SetOf(SetType type) {
		// Linear scan in component order: the first set with this type wins, and null comes back
		// if there is none.
		foreach(KCSet set in Sets) {
			if(set.type == type) {
				return set;
			}
		}
		return null;
	}

	// Get a track by TrackType enum
	public KCTrack TrackOf(TrackType type) {
		foreach(KCTrack track in Tracks) {
			if(track.type == type) {
				return track;
			}
		}
		return null;
	}
	#endregion
}
