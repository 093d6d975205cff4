using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Sounds and music by name. Clips are blank placeholders named after the sound. Plain and 3D sounds are muted
// while the game clock is paused; PlaySoundDuringPause sounds are not. SoundsEnabled and MusicEnabled are user
// settings, kept in PlayerPrefs.
public class AudioManager : MonoBehaviour {
	static AudioManager instance;

	AudioSource music;
	float musicFadeSpeed;
	List<AudioSource> sounds = new List<AudioSource>();
	List<AudioSource> pauseSounds = new List<AudioSource>();
	Dictionary<string, AudioSource> sounds3D = new Dictionary<string, AudioSource>();
	int last3DId;

	public static AudioManager Instance {
		get { return instance; }
	}

	public bool SoundsEnabled {
		get { return PlayerPrefs.GetInt("SoundsEnabled", 1) == 1; }
		set { PlayerPrefs.SetInt("SoundsEnabled", value ? 1 : 0); UpdateMutes(); }
	}

	public bool MusicEnabled {
		get { return PlayerPrefs.GetInt("MusicEnabled", 1) == 1; }
		set { PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0); UpdateMutes(); }
	}

	void Awake() {
		instance = this;
		music = gameObject.AddComponent<AudioSource>();
	}

	void Update() {
		UpdateMutes();
		// Music fades on real time, as a fade may start while the game is paused.
		if(musicFadeSpeed > 0f) {
			music.volume -= musicFadeSpeed * Time.unscaledDeltaTime;
			if(music.volume <= 0f) {
				music.Stop();
				musicFadeSpeed = 0f;
			}
		}
	}

	void UpdateMutes() {
		bool paused = TimeManager.Instance.TimeSource.IsPaused;
		music.mute = !MusicEnabled;
		foreach(AudioSource s in pauseSounds)
			s.mute = !SoundsEnabled;
		foreach(AudioSource s in sounds)
			s.mute = !SoundsEnabled || paused;
		foreach(AudioSource s in sounds3D.Values)
			if(s != null)
				s.mute = !SoundsEnabled || paused;
	}

	static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	// A blank clip is over as soon as it starts, so a new sound takes a source that is not looping.
	void Play(List<AudioSource> pool, string name, float volume, bool loop) {
		AudioSource source = pool.Find(s => !s.loop || !s.isPlaying);
		if(source == null) {
			source = gameObject.AddComponent<AudioSource>();
			pool.Add(source);
		}
		source.clip = Clip(name);
		source.volume = volume;
		source.loop = loop;
		source.Play();
		UpdateMutes();
	}

	public void PlaySound(string name, float volume = 1f, bool loop = false, float delay = 0f) {
		if(delay > 0f)
			StartCoroutine(PlaySoundLater(name, volume, loop, delay));
		else
			Play(sounds, name, volume, loop);
	}

	IEnumerator PlaySoundLater(string name, float volume, bool loop, float delay) {
		yield return new WaitForSeconds(delay);
		Play(sounds, name, volume, loop);
	}

	public void PlaySoundDuringPause(string name) {
		Play(pauseSounds, name, 1f, false);
	}

	public void StopSound(string name) {
		foreach(AudioSource s in sounds)
			if(s.isPlaying && s.clip.name == name)
				s.Stop();
	}

	// Plays on a source of its own that follows go, and returns the source's id. A sound that does not loop is
	// over at the end of the frame; a looping one plays until Free3DSound.
	public string Play3DSound(GameObject go, string name, bool loop = false) {
		GameObject holder = new GameObject("Sound " + name);
		holder.transform.parent = go.transform;
		holder.transform.localPosition = Vector3.zero;
		AudioSource source = holder.AddComponent<AudioSource>();
		source.clip = Clip(name);
		source.loop = loop;
		source.Play();
		string id = (++last3DId).ToString();
		sounds3D[id] = source;
		UpdateMutes();
		if(!loop)
			Destroy(holder);
		return id;
	}

	public AudioSource Get3DSoundAudioSource(string id) {
		return sounds3D[id];
	}

	public void Setup3DSound(string id, float minDistance, float maxDistance, float volume, AudioRolloffMode mode) {
		AudioSource source = sounds3D[id];
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		source.volume = volume;
		source.rolloffMode = mode;
	}

	public void Free3DSound(string id) {
		AudioSource source;
		if(sounds3D.TryGetValue(id, out source)) {
			if(source != null)
				Destroy(source.gameObject);
			sounds3D.Remove(id);
		}
	}

	public void PlayMusic(string name, float volume) {
		StartMusic(name, volume, true);
	}

	public void PlayMusicNoLoop(string name, float volume) {
		StartMusic(name, volume, false);
	}

	void StartMusic(string name, float volume, bool loop) {
		musicFadeSpeed = 0f;
		music.clip = Clip(name);
		music.volume = volume;
		music.loop = loop;
		music.Play();
	}

	public void FadeOutMusic(float seconds) {
		musicFadeSpeed = music.volume / seconds;
	}

	public void SetMusicVolumeTo(float volume) {
		music.volume = volume;
	}

	// The name of the music playing, "" when none is.
	public string GetMusicName() {
		return music.isPlaying ? music.clip.name : "";
	}

	// Called after a scene load: forgets the 3D sources that are gone.
	public void FreeMemoryLight() {
		foreach(string id in new List<string>(sounds3D.Keys))
			if(sounds3D[id] == null)
				sounds3D.Remove(id);
	}
}
