using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shows the floating messages of the battle, such as the damage an enemy takes. Each message
/// rises from where it appears and fades out; the texts are copies of the prefab, reused once
/// they have faded.
/// </summary>
public class MessageManager : MonoBehaviour
{
	public Text damagePrefab;
	public Color normalColor = Color.white;
	public Color criticalColor = Color.red;
	public float criticalScale = 1.5f;
	public float height = 1.5f;
	public float rise = 1f;
	public float duration = 1f;

	List<Text> pool = new List<Text>();

	/// <summary>
	/// Shows a message over a position
	/// </summary>
	/// <param name="type">The kind of message</param>
	/// <param name="text">The text to show; when null the amount is shown</param>
	/// <param name="position">The world position it appears over</param>
	/// <param name="amount">The amount, such as the damage dealt</param>
	/// <param name="critical">A critical hit shows bigger and in the critical colour</param>
	public void ShowMessage(MESSAGE_TYPE type, string text, Vector3 position, int amount, bool critical)
	{
		switch (type)
		{
			case MESSAGE_TYPE.DAMAGE:
				Text message = GetFree();
				message.text = text ?? amount.ToString();
				// Setting the colour on every use also restores the alpha that the last fade took
				// to zero.
				message.color = critical ? criticalColor : normalColor;
				float scale = critical ? criticalScale : 1f;
				message.transform.localScale = new Vector3(scale, scale, scale);
				// With the defaults and a position at y 0, the text starts at 1.5 and rises to 2.5
				// over one second.
				message.transform.position = position + Vector3.up * height;
				message.gameObject.SetActive(true);
				message.transform.DOMoveY(message.transform.position.y + rise, duration);
				message.DOFade(0, duration).OnComplete(() =>
				{
					// Deactivating at the end of the fade is what hands the text back to the pool.
					message.gameObject.SetActive(false);
				});
				break;
		}
	}

	/// <summary>
	/// A faded text from the pool, or a new copy of the prefab when all are showing
	/// </summary>
	Text GetFree()
	{
		for (int i = 0; i < pool.Count; i++)
		{
			// An inactive text is a free one.
			if (!pool[i].gameObject.activeSelf)
				return pool[i];
		}
		// The pool only grows: no copy is ever destroyed here.
		Text message = Instantiate(damagePrefab, transform);
		pool.Add(message);
		return message;
	}
}
