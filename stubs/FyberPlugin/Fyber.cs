// Stand-in for the Fyber ads SDK (FyberPlugin: Fyber, Settings, RewardedVideoRequester, FyberCallback, Ad, AdResult, RequestError), written for this project.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO
	}

	public enum AdStatus
	{
		OK,
		Error
	}

	// Not part of Fyber: the stand-in's test hook. The next rewarded-video request answers as set
	// here, then the setting goes back to Video.
	public enum FyberTestAnswer
	{
		Video,            // a video is served, plays and closes finished (OK, "CLOSE_FINISHED")
		NoFill,           // AdNotAvailable
		RequestFail,      // RequestFail with RequestError.Description "No internet connection"
		InterruptedVideo, // a video is served but closed before the end (OK, "CLOSE_ABORTED")
		ErrorVideo,       // a video is served but ends with an error (Error, "Video playback failed")
		LateVideo         // a video is served as Video, but only 15 s (unscaled) after the request
	}

	public static class FyberTestControl
	{
		public static FyberTestAnswer NextAnswer = FyberTestAnswer.Video;
	}

	public class Settings
	{
	}

	public class Fyber
	{
		string appId;
		string securityToken;

		public static Fyber With(string appId)
		{
			return new Fyber { appId = appId };
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			this.securityToken = securityToken;
			return this;
		}

		public Settings Start()
		{
			Debug.Log("Fyber SDK started for app " + appId);
			return new Settings();
		}
	}

	public static class FyberCallback
	{
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void RaiseAdAvailable(Ad ad)
		{
			AdAvailable?.Invoke(ad);
		}

		internal static void RaiseAdNotAvailable(AdFormat format)
		{
			AdNotAvailable?.Invoke(format);
		}

		internal static void RaiseRequestFail(RequestError error)
		{
			RequestFail?.Invoke(error);
		}

		internal static void RaiseAdStarted(Ad ad)
		{
			AdStarted?.Invoke(ad);
		}

		internal static void RaiseAdFinished(AdResult result)
		{
			AdFinished?.Invoke(result);
		}
	}

	public class RewardedVideoRequester
	{
		bool notifyUserOnCompletion = true;

		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		// When on, the SDK would show its own "reward earned" notice after the video.
		public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
		{
			this.notifyUserOnCompletion = notifyUserOnCompletion;
			return this;
		}

		// The answer comes on a later frame, as from the ad network.
		public void Request()
		{
			// No ad network is asked. The answer is taken from FyberTestControl.NextAnswer, where
			// Fyber requests an offer from its servers.
			FyberTestAnswer answer = FyberTestControl.NextAnswer;
			FyberTestControl.NextAnswer = FyberTestAnswer.Video;
			FyberRunner.Later(() =>
			{
				switch (answer)
				{
					case FyberTestAnswer.NoFill:
						FyberCallback.RaiseAdNotAvailable(AdFormat.REWARDED_VIDEO);
						break;
					case FyberTestAnswer.RequestFail:
						FyberCallback.RaiseRequestFail(new RequestError("No internet connection"));
						break;
					default:
						FyberCallback.RaiseAdAvailable(new Ad(AdFormat.REWARDED_VIDEO, answer, notifyUserOnCompletion));
						break;
				}
			}, answer == FyberTestAnswer.LateVideo ? 15f : 0f);
		}
	}

	public class Ad
	{
		readonly FyberTestAnswer answer;
		readonly bool notifyUserOnCompletion;

		internal Ad(AdFormat adFormat, FyberTestAnswer answer, bool notifyUserOnCompletion)
		{
			AdFormat = adFormat;
			this.answer = answer;
			this.notifyUserOnCompletion = notifyUserOnCompletion;
		}

		public AdFormat AdFormat { get; }

		// The video starts on the next frame and is closed on the frame after.
		public void Start()
		{
			// No video is shown here; only the start and finish callbacks fire.
			FyberRunner.Later(() =>
			{
				FyberCallback.RaiseAdStarted(this);
				FyberRunner.Later(() =>
				{
					bool finished = answer != FyberTestAnswer.InterruptedVideo && answer != FyberTestAnswer.ErrorVideo;
					if (finished && notifyUserOnCompletion)
						Debug.Log("Fyber: reward earned");
					FyberCallback.RaiseAdFinished(answer == FyberTestAnswer.ErrorVideo ? new AdResult(AdStatus.Error, "Video playback failed")
						: new AdResult(AdStatus.OK, finished ? "CLOSE_FINISHED" : "CLOSE_ABORTED"));
				});
			});
		}

		public override string ToString()
		{
			return "Ad (" + AdFormat + ")";
		}
	}

	public class AdResult
	{
		internal AdResult(AdStatus status, string message)
		{
			Status = status;
			Message = message;
		}

		public AdStatus Status { get; }
		public string Message { get; }
	}

	public class RequestError
	{
		internal RequestError(string description)
		{
			Description = description;
		}

		public string Description { get; }
	}

	// Runs the SDK's answers on later frames (not before delay unscaled seconds have passed),
	// from a hidden object kept across scene loads (made again when the engine has been reset).
	class FyberRunner : MonoBehaviour
	{
		static FyberRunner runner;
		List<(float wait, Action action)> pending = new List<(float wait, Action action)>();

		internal static void Later(Action action, float delay = 0f)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("[Fyber]");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<FyberRunner>();
			}
			runner.pending.Add((delay, action));
		}

		void Update()
		{
			List<(float wait, Action action)> all = pending;
			pending = new List<(float wait, Action action)>();
			foreach (var p in all)
			{
				if (p.wait <= 0f)
					p.action();
				else
					pending.Add((p.wait - Time.unscaledDeltaTime, p.action));
			}
		}
	}
}
