/*
 * Keeps a single persistent LiveController: later duplicates destroy themselves, and the first one
 * calls Init with key volLive and default volume 0.7.
 */
using UnityEngine;

public class LiveController : AudioController {

	static LiveController instance;
	public static LiveController get(){
		if(instance == null){
			instance = GameObject.Find("LiveSource").GetComponent<LiveController>();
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

		Init("volLive", 0.7f);
	}

}
