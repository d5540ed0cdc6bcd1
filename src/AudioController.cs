/*
 * Plays music and sound effects through one AudioSource, loading clips from Resources by path
 * through a small most-recently-used cache that also drops repeat requests for the same path
 * within 0.1 seconds. Volume is saved in PlayerPrefs under the key given to Init. Init must run
 * before any play or volume call, because it is what fetches the AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour {

	AudioSource audioSource;

	/// <summary>
	/// Cache ordered from oldest to newest request. A hit moves its entry to the end, and the first
	/// entry is evicted when the count passes maxNumSaveAC.
	/// </summary>
	List<SaveACData> saveACList = new List<SaveACData>();
	private class SaveACData {
		public SaveACData(string _path, AudioClip _ac){
			pathName = _path;
			ac = _ac;
			last_play_time = Time.time;
		}
		public string pathName;
		public AudioClip ac;
		public float last_play_time;
	}

	int maxNumSaveAC = 10;
	string localSettingKey = "";
	float default_vol;
	void Awake(){ DontDestroyOnLoad(gameObject); }

	public void Init(string _key, float _def_vol){
		audioSource = GetComponent<AudioSource>();
		localSettingKey = _key;
		default_vol = _def_vol;
		SetVolume(localVol);
	}

	public void PlayMusic(string path, bool isLoop=true){
		var ac = GetAudioClip(path);
		if(ac == null){ return; }
		// When the clip is already loaded, this returns without restarting, so asking again for
		// the current track keeps it playing.
		if(ac == audioSource.clip){ return; }

		audioSource.Pause();
		audioSource.clip = ac;
		audioSource.Play();
		audioSource.loop = isLoop;
	}

	public void PlaySound(string path){
		var ac = GetAudioClip(path);
		if(ac == null){ return; }
		audioSource.PlayOneShot(ac);
	}

	public float PlayAndGetLengthSound(string path){
		var ac = GetAudioClip(path);
		if(ac == null){ return 0; }
		audioSource.PlayOneShot(ac);
		return ac.length;
	}

	public void PlaySound(string path, float delayTime){
		StartCoroutine(PlayDelaySound(path, delayTime));
	}
	IEnumerator PlayDelaySound(string path, float delayTime){
		yield return new WaitForSeconds(delayTime);
		PlaySound(path);
	}

	AudioClip GetAudioClip(string path){
		var saveAcNum = saveACList.Count;
		for(int i = 0;i < saveAcNum;i++){
			if(path.Equals(saveACList[i].pathName)){
				var hit = saveACList[i];
				saveACList.RemoveAt(i);
				saveACList.Add(hit);
				// A repeat within 0.1 s returns null, so the caller plays nothing. For example,
				// with a last play at 5.00 s, a request at 5.05 s is dropped and one at 5.10 s
				// plays.
				if(Time.time < hit.last_play_time + 0.1f){ return null; }
				hit.last_play_time = Time.time;
				return hit.ac;
			}
		}
		var clip = Resources.Load<AudioClip>(path);
		if(maxNumSaveAC > 0 && clip != null){
			saveACList.Add(new SaveACData(path, clip));
			// With the limit of 10, an 11th distinct path drops index 0, the least recently
			// requested entry.
			if(saveACList.Count > maxNumSaveAC){ saveACList.RemoveAt(0); }
		}
		return clip;
	}

	//=============================================== ボリュームコントローラ

	public void SetVolume(float v){
		if(1 < v){ v = 1;}
		if(v < 0){ v = 0;}
		audioSource.volume = v;
	}
	public float GetVolume(){ return audioSource.volume; }

	//=============================================== ON/OFF

	public void Pause(){ audioSource.Pause(); }
	public void RePlay(){ audioSource.Play(); }
	public void Stop(){ audioSource.Stop(); audioSource.clip = null;}
	public void StopSmooth(float waitTime){
		StartCoroutine(PlayStopSmooth(waitTime));
	}
	IEnumerator PlayStopSmooth(float playTime){
		float begin_vol = audioSource.volume;
		float endTime = Time.time + playTime;
		while(Time.time < endTime){
			// Linear fade: starting at 0.8 over 2 s, with 1 s left the ratio is 0.5 and the volume
			// 0.4. A zero time skips the loop and stops at once.
			float ratio = (endTime - Time.time) / playTime;
			SetVolume(begin_vol * ratio);
			yield return null;
		}
		Stop();
		// Restores the starting volume after Stop so the next play is not silent.
		SetVolume(begin_vol);
	}
	public void SetEnabled(bool isOn){ audioSource.enabled = isOn; }
	public bool isEnabled { get { return audioSource.isActiveAndEnabled; } }

	//=============================================== LocalSetting

	public float localVol {
		get {
			string v = PlayerPrefs.GetString(localSettingKey);
			// With no saved value, this returns the default passed to Init.
			if(null == v || "" == v){ return default_vol; }
			return float.Parse(v);
		}
		set {
			var v = value;
			if(1 < v){ v = 1;}
			// The stored range is -1 to 1, but SetVolume clamps to 0 to 1, so -1 is saved yet
			// plays at 0.
			if(v < -1){ v = -1;}
			PlayerPrefs.SetString(localSettingKey, v.ToString("f2"));
			SetVolume(v);
		}
	}
}
