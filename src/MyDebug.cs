/*
 * Wraps Unity logging so that calls compile only where UNITY_EDITOR is defined.
 */
using System.Diagnostics;
using UnityEngine;

public static class MyDebug {
	[Conditional("UNITY_EDITOR")]
	public static void Log(object msg){
		UnityEngine.Debug.Log(msg);
	}

	[Conditional("UNITY_EDITOR")]
	public static void LogError(object msg){
		UnityEngine.Debug.LogError(msg);
	}
}
