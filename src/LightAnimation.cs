using DG.Tweening;
using UnityEngine;

/// <summary>
/// Light burst of an opening chest: Play grows the rays from nothing while they turn, Stop shrinks
/// them away.
/// </summary>
public class LightAnimation : MonoBehaviour
{
	public float size = 1f;
	public float growTime = 0.5f;
	public float turnSpeed = 30f;

	void Update()
	{
		// Turns about its own z axis by turnSpeed degrees per second.
		transform.Rotate(new Vector3(0f, 0f, 1f), turnSpeed * Time.deltaTime, Space.Self);
	}

	public void Play()
	{
		// Reset to zero so every burst grows from nothing, whatever scale the last Stop left
		// behind.
		transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		transform.DOScale(size, growTime).SetEase(Ease.OutBack);
	}

	public void Stop()
	{
		transform.DOScale(0f, growTime).SetEase(Ease.InBack).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}
}
