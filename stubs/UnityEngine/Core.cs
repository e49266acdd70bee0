// Stand-in for UnityEngine.Time, Random, Debug, Application, Screen, Input, Touch, TouchPhase, SystemLanguage, AudioListener and AudioClip (Unity engine), written for this project.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float frameTime)
		{
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) => rng = new System.Random(seed);
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (float)(rng.Next(0x1000001) / (double)0x1000000);
		public static int Range(int minInclusive, int maxExclusive) => minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string line = message?.ToString() ?? "Null";
			EngineHost.Log.Add(line);
			if (!EngineHost.Quiet) Console.WriteLine(line);
		}

		/// <summary>
		/// Warnings and errors land in the same log as plain messages, with no log type, unlike
		/// Unity, which tags each entry as a warning or an error.
		/// </summary>
		public static void LogWarning(object message) => Log(message);
		public static void LogError(object message) => Log(message);
		public static void LogException(Exception exception) => Log(exception.ToString());
	}

	public static class Application
	{
		public static SystemLanguage systemLanguage => EngineHost.Language;
		public static string version => EngineHost.Version;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Nothing exits here, unlike a Unity player: the call is logged, OnApplicationQuit is
		/// sent, and stepping goes on.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			foreach (Behaviour b in EngineHost.behaviours.ToArray())
				if (b is MonoBehaviour m && m.awoken && !m.destroyed) EngineHost.Send(m, "OnApplicationQuit");
		}
	}

	public static class Screen
	{
		internal static int w = 1920, h = 1080;
		public static int width => w;
		public static int height => h;
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];
		public static Touch[] touches => (Touch[])current.Clone();
		public static int touchCount => current.Length;
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum SystemLanguage { English = 10, Spanish = 34, Unknown = 42 }

	public static class AudioListener
	{
		public static bool pause { get; set; }
	}

	public sealed class AudioClip : Object { }
}
