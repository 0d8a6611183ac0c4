/*
 * Plays background music, one-shot effects and named tracks from a single persistent object.
 * Sounds are looked up in Resources by name, and if that fails, by the name plus "_" and the
 * current language. A JSON config loaded in Awake can give a sound name its own volume, pan and
 * delay. When it does, ConfigSoundPlay starts the sound; otherwise playback uses volume 1 and pan
 * 0 from the start. Every static member is set in Awake, so Awake must run before any call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class SoundMgr : MonoBehaviour {
	public static AudioSource bgSoundSource;
	public static AudioSource fgSoundSource;
	public static SoundMgr sharedSoundMgr;
	/// <summary>
	/// Holds two kinds of values in one map: a track name maps to its AudioSource, and the track
	/// name plus "Coroutine" maps to the coroutine that will remove that source.
	/// </summary>
	static Dictionary<string, object> trackInfo;
	/// <summary>
	/// Keyed by sound name; each entry has "volume", "pan" and "delay".
	/// </summary>
	public static JsonData soundConfig;
	
	// 게임 최초 가동시 SoundMgr 데이터를 설정하는 함수
	void Awake(){
		trackInfo = new Dictionary<string, object>();
		sharedSoundMgr = this;
		// These two sources are the only ones that live for the whole run; StopAllEffectSounds
		// tells them apart from the others by reference.
		bgSoundSource = gameObject.AddComponent<AudioSource>();
		fgSoundSource = gameObject.AddComponent<AudioSource>();
		
		// Keeps the object, and so every AudioSource on it, alive across scene loads.
		DontDestroyOnLoad(sharedSoundMgr.gameObject);
		TextAsset text = (TextAsset)Resources.Load("SoundConfig");
		if(text){
			soundConfig = JSON.JsonDecode(text.text);
		}
		else{
			// An empty object makes every config lookup return null, so all sounds fall back to
			// default playback.
			soundConfig = new JsonData(JsonType.OBJECT);
		}
	}
	
	// 효과음 설정 및 재생 함수
	public static AudioClip PlayFGSound(string soundName, bool loop = false){
		
		fgSoundSource.volume = 1;
		fgSoundSource.clip = Resources.Load( soundName) as AudioClip;
		if(fgSoundSource.clip == null){
			
			// Localized fallback: for example, "click" is retried as "click_" followed by
			// Language.currentLanguage.
			fgSoundSource.clip = (Resources.Load( soundName + "_" + Language.currentLanguage )) as AudioClip;
			if(fgSoundSource.clip == null){
				Debug.LogWarning("\"" + soundName + "\" can't be played because it's not exist in Resourses folder");
			
				return null;
			}
		}
		fgSoundSource.loop = loop;
		// ConfigSoundPlay applies the config and starts playback itself when an entry exists. It
		// returns false only when there is no entry, and then the defaults below apply.
		if(!ConfigSoundPlay(soundName, fgSoundSource)){
			fgSoundSource.volume = 1;
			fgSoundSource.panStereo = 0;
			fgSoundSource.time = 0;
			fgSoundSource.Play();
		}
		
		return fgSoundSource.clip;
	}
	
	// 효과음 중지 함수
	public static void StopFGSound(){
		fgSoundSource.Stop();
	}
	
	// 배경음 설정 및 재생 함수
	public static AudioClip PlayBGSound(string soundName, bool loop = true){
		
		// Cancels any running volume fade so it can't keep changing the new music's volume.
		sharedSoundMgr.StopFade();
		bgSoundSource.clip = Resources.Load( soundName) as AudioClip;
		bgSoundSource.volume = 1;
		if(bgSoundSource.clip == null){
			bgSoundSource.clip = (Resources.Load( soundName + "_" + Language.currentLanguage ) )as AudioClip;
			
			if(bgSoundSource.clip == null){
				Debug.LogWarning("\"" + soundName + "\" can't be played because it's not exist in Resourses folder");
				return null;
			}
		}
		bgSoundSource.loop = loop;
		if(!ConfigSoundPlay(soundName, bgSoundSource)){
			bgSoundSource.volume = 1;
			bgSoundSource.panStereo = 0;
			bgSoundSource.time = 0;
			bgSoundSource.Play();
		}
		
		return bgSoundSource.clip;
	}
	
	// 배경음 중지 함수
	public static void StopBGSound(){
		sharedSoundMgr.StopFade();
		bgSoundSource.Stop();
	}
	
	// 음원 데이터를 설정 및 재생하는 함수
	public static AudioClip PlaySound(string soundName, bool loop = false, string track = null) {
		AudioClip soundClip = Resources.Load( soundName) as AudioClip;
		
		if(soundClip == null){
			soundClip = Resources.Load( soundName + "_" + Language.currentLanguage) as AudioClip;
		
			if(soundClip == null){
				Debug.LogWarning("\"" + soundName + "(" + Language.currentLanguage + ")\" can't be played because it's not exist in Resourses folder");
				return null;
			}
		}
		
		// The config is keyed by the requested name, not by the localized resource name that may
		// have been loaded.
		JsonData config = soundConfig[soundName];
		if(config != null){
			return PlaySoundClipWithConfig(soundClip, loop, soundName, track);
		}
		else{
			return PlaySoundClip(soundClip, loop, track);
		}
	}
	
	// track 이름으로 AudioSource를 가져오는 함수
	public static AudioSource GetAudioSourceFromTrack(string track){
		// A null or empty track never matches, because such names are never stored.
		foreach(string k in trackInfo.Keys){
			if(k == track){
				return (AudioSource)trackInfo[k];
			}
		}
		return null;
	}
	
	// 음원을 중지하는 함수
	public static void StopSoundTrack(string track){
		AudioSource audioSource = GetAudioSourceFromTrack(track);
		if(audioSource != null){
			audioSource.Stop ();
			// The removal coroutine keeps running and still destroys the source once its wait
			// ends.
			trackInfo.Remove(track);
			trackInfo.Remove(track + "Coroutine");
		}
	}
	
	// 경로에 있는 음원을 재생하는 함수
	public static void PlaySoundAtPath(string path, bool loop = false, string track = ""){
		// Runs as a coroutine because the WWW load finishes over several frames.
		sharedSoundMgr.StartCoroutine(_PlaySoundAtPath(path, loop, track));
	}
	static IEnumerator _PlaySoundAtPath(string path, bool loop = false, string track = ""){
		path = AbsolutePath.GetPath(path);
		if(!(path.StartsWith("file://") || path.StartsWith("jar:"))){
			path = "file://" + path;
		}
		WWW www = new WWW(path);
		yield return www;
		AudioClip ac = www.GetAudioClip(false);
		www.Dispose();
		if(ac != null){			
			// Sounds loaded from a path never use the config.
			PlaySoundClip(ac, loop, track);
		}
	}
	
	// 음원을 가져와 loop, track에 있는 조건대로 재생하는 함수
	public static AudioClip PlaySoundClip(AudioClip soundClip, bool loop = false, string track = "") {
		StopSoundTrack(track);
		AudioSource audioSource = GetAudioSourceFromTrack(track);
		// Calls without a track always get a new AudioSource, which RemoveSound destroys later.
		if(audioSource == null){
			audioSource = sharedSoundMgr.gameObject.AddComponent<AudioSource>();
			if(!string.IsNullOrEmpty(track)){
				trackInfo.Add(track, audioSource);
			}
		}
		
		audioSource.clip = soundClip;
		audioSource.loop = loop;
		audioSource.time = 0;
		audioSource.volume = 1;
		audioSource.panStereo = 0;
		audioSource.Play();
		
		// StartCoroutine by name passes a single argument, so the source and the extra delay are
		// packed into one list.
		ArrayList al = new ArrayList();
		al.Add(audioSource);
		al.Add(0f);
		Coroutine c = sharedSoundMgr.StartCoroutine("RemoveSound", al);
		if(!string.IsNullOrEmpty(track)){
			trackInfo.Add(track + "Coroutine", c);
		}
		
		return audioSource.clip;
	}
	
	// 음원을 설정해 soundClip에 있는 음원을 재생하는 함수
	static AudioClip PlaySoundClipWithConfig(AudioClip soundClip, bool loop = false, string soundPath = "", string track = "") {
		StopSoundTrack(track);
		AudioSource audioSource = GetAudioSourceFromTrack(track);
		if(audioSource == null){
			audioSource = sharedSoundMgr.gameObject.AddComponent<AudioSource>();
			if(!string.IsNullOrEmpty(track)){
				trackInfo.Add(track, audioSource);
			}
		}
		
		audioSource.clip = soundClip;
		audioSource.loop = loop;
		
		ConfigSoundPlay(soundPath, audioSource);
		
		ArrayList al = new ArrayList();
		al.Add(audioSource);
		JsonData config = soundConfig[soundPath];
		// The delay stretches the removal wait: a 2 s clip with delay 0.5 is removed after 3.5 s,
		// and with delay -0.5 after 2.5 s.
		al.Add(config["delay"].ToFloat());
		Coroutine c = sharedSoundMgr.StartCoroutine("RemoveSound", al);
		if(!string.IsNullOrEmpty(track)){
			trackInfo.Add(track + "Coroutine", c);
		}
		
		return audioSource.clip;
	}
	
	// 재생된 음원을 제거하는 함수
	IEnumerator RemoveSound(ArrayList al){
		AudioSource audioSource = (AudioSource)al[0];
		// With no clip there is nothing to wait for, so the source is destroyed at once.
		if(audioSource.clip == null){
			Destroy(audioSource);
			yield break;
		}
		float delay = (float)al[1];
		// Waits for the clip length plus the config delay plus one second of margin.
		yield return new WaitForSeconds(audioSource.clip.length + delay + 1);
		foreach(string k in trackInfo.Keys){
			// Finds the track this source belongs to by reverse lookup. The break is needed
			// because the loop must not continue over keys after the dictionary has changed.
			if(!k.EndsWith("Coroutine") && ((AudioSource)trackInfo[k]) == audioSource){
				trackInfo.Remove(k);
				trackInfo.Remove(k + "Coroutine");
				break;
			}
		}
		// 음원 제거
		Destroy(audioSource);
	}
	
	// 음원 페이드를 중지하는 함수
	void StopFade(){
		// StopCoroutine by name only stops coroutines that were started by name, which is why the
		// fade is started with a string.
		StopCoroutine("_FadeOutBGSound");
		StopCoroutine("_FadeInBGSound");
		StopCoroutine("_FadeSlowBGSound");
	}
	
	// 모든 음원을 중지하는 함수
	public static void StopAllSounds(){
		// Does nothing before Awake has run.
		if(sharedSoundMgr == null){
			return;
		}
		// trackInfo clear
		trackInfo.Clear();
		
		// bg, fg 재생 중지
		bgSoundSource.Stop();
		fgSoundSource.Stop();
		
		// stop fade
		sharedSoundMgr.StopFade();
		
		// effect 재생 중지
		StopAllEffectSounds();
	}
	
	// bg, fg를 제외한 AudioSource들을 모두 제거
	public static void StopAllEffectSounds(){	
		if(sharedSoundMgr == null){
			return;
		}
		// Every track's source goes below, so no track stays registered.
		trackInfo.Clear();
		AudioSource[] sources = sharedSoundMgr.GetComponents<AudioSource>();
		
		foreach(AudioSource source in sources){
			if(source != bgSoundSource && source != fgSoundSource){
				// DestroyImmediate removes the sources now, not at the end of the frame, so
				// GetComponents afterwards no longer returns them.
				DestroyImmediate(source);
			}
		}
	}
	
	// 배경음 페이드 시키는 함수
	public static void FadeBGSound(float volume, float fadeTime = 0.5f){
		if(sharedSoundMgr == null){
			return;
		}
		sharedSoundMgr.StopFade();
		
		sharedSoundMgr.StartCoroutine("_FadeSlowBGSound", new float[]{volume, fadeTime});
	}
	
	IEnumerator _FadeSlowBGSound(float[] sv){
		float t = sv[1];
		float v = sv[0];
		// Steps every 0.033 s. With fadeTime 0.5 the count is (int)15.15 + 1 = 16 steps, so fading
		// from 1 to 0 moves by -0.0625 per step. With fadeTime 0 there is one step.
		int count = (int)(t / 0.033f) + 1;
		float off = (v - bgSoundSource.volume) / count;
		for(int i=0; i<count; i++){
			bgSoundSource.volume += off;
			yield return new WaitForSeconds(0.033f);
		}
		// Sets the exact target so that rounding error from the steps doesn't remain.
		bgSoundSource.volume = v;
	}
	
	static void AddSoundClip(AudioClip soundClip, string soundPath){
	}
	
	static bool ConfigSoundPlay(string soundPath, AudioSource audioSource){
		JsonData configer = soundConfig[soundPath];
		if(configer != null){
			audioSource.volume = configer["volume"].ToFloat();
			audioSource.panStereo = configer["pan"].ToFloat();
			float delay = configer["delay"].ToFloat();
			float offset = 0f;
			// A positive delay waits that many seconds before playing. A zero or negative delay
			// plays at once, skipping into the clip: -1.5 starts 1.5 s in.
			if(delay > 0){
				audioSource.PlayDelayed (delay - offset);
			}
			else{
				audioSource.Play();
				audioSource.time = -delay + offset;
			}
			
			return true;
		}
		else{
			return false;
		}
	}
}
