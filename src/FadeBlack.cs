using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black fade. StartFadeBlack fades the image in, raises OnFadeBlack once the screen
/// is black and fades back out. The handlers are one-shot: callers subscribe right before
/// StartFadeBlack and never unsubscribe, so they are cleared when raised.
/// </summary>
public class FadeBlack : MonoBehaviour
{
	public static event Action OnFadeBlack;

	public Image blackImage;
	public float fadeTime = 0.4f;

	public void StartFadeBlack()
	{
		blackImage.gameObject.SetActive(true);
		// Unscaled time, so a fade started while the game is paused still ends.
		blackImage.DOFade(1f, fadeTime).SetUpdate(true).OnComplete(() =>
		{
			// Copied and cleared before the call, so a handler that subscribes for the next fade
			// is kept and is not run now.
			Action handlers = OnFadeBlack;
			OnFadeBlack = null;
			if (handlers != null)
			{
				handlers();
			}

			// The fade-out starts after the handlers, so the scene changes they make happen while
			// the screen is black.
			blackImage.DOFade(0f, fadeTime).SetUpdate(true).OnComplete(() =>
			{
				blackImage.gameObject.SetActive(false);
			});
		});
	}
}
