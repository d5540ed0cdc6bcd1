/*
 * Keeps a single persistent MusicController: later duplicates destroy themselves, and the first
 * one calls Init with key volMusic and default volume 1.
 */
using UnityEngine;

public class MusicController : AudioController {

	static MusicController instance;
	public static MusicController get(){
		if(instance == null){
			instance = GameObject.Find("MusicSource").GetComponent<MusicController>();
		}
		return instance;
	}

	void Awake(){
		if(instance != null && instance != this){
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		Init("volMusic", 1);
	}

}
