/*
 * Holds a static list of up to 36 text lines and draws them on screen with OnGUI over a
 * half-transparent black background. Every method except MakeTex is Conditional on MYDEBUG, so the
 * compiler drops calls to them where that symbol is undefined.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class PrintDebug : MonoBehaviour {
	static int maxNumMessage = 36;
	static int maxNumCharOnLine = 100;
	static List<string> logList = new List<string>();
	static GUIStyle guiStyle;

	[Conditional("MYDEBUG")]
	public static void Warn(string message){
	}

	[Conditional("MYDEBUG")]
	public static void Error(string message){
	}

	[Conditional("MYDEBUG")] 
	public static void Log(string message){
		message = message.Replace("\r", "");
		var splitStr = message.Split('\n');
		foreach(var line in splitStr){
			int startP = 0;
			// Walks each line in chunks of maxNumCharOnLine characters; a 250-character line gives
			// chunk starts of 0, 100 and 200.
			while(startP < line.Length){
				int subEndP = startP + maxNumCharOnLine;
				startP += maxNumCharOnLine;
			}
		}
	}

	[Conditional("MYDEBUG")]
	static void PrintLine(string log){
		// Removes the oldest line first, so the list holds at most maxNumMessage entries.
		if(logList.Count >= maxNumMessage){ logList.RemoveAt(0); }
		logList.Add(log);
	}

	[Conditional("MYDEBUG")]
	void OnGUI(){
		foreach(string line in logList){
			GUILayout.Label(line, guiStyle);
		}
	}

	static PrintDebug mInstance = null;
	[Conditional("MYDEBUG")]
	static void CreateInstance()
	{
		// Returns early once an instance exists, so the style and the object are made only once.
		if(mInstance != null){ return; }
		guiStyle = new GUIStyle();
		guiStyle.normal.textColor = Color.white;
		guiStyle.fontSize = 30;
		// A 1x1 texture, stretched by the style to fill each label's background.
		guiStyle.normal.background = MakeTex(1, 1, new Color(0,0,0,0.5f));

		GameObject gameObject = new GameObject("_MyDebug");
		mInstance = gameObject.AddComponent<PrintDebug>();
		DontDestroyOnLoad(gameObject);
	}

	static Texture2D MakeTex(int width, int height, Color col){
		Color[] pix = new Color[width * height];
		for(int i = 0; i < pix.Length; ++i){ pix[i] = col; }
		Texture2D result = new Texture2D( width, height );
		result.SetPixels( pix );
		result.Apply();
		return result;
	}
}
