/*
 * Sends the game's log messages to the Unity console through one static method.
 */
using UnityEngine;

public static class Utils
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}
}
