using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text label showing the text of localizedKey in the current language. It refreshes when enabled
/// and whenever the language changes while it is enabled.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedAsset : MonoBehaviour
{
	public string localizedKey;

	void OnEnable()
	{
		GameManager.OnLanguageChanged += UpdateText;
		UpdateText();
	}

	void OnDisable()
	{
		// Unsubscribing on disable keeps the static event from calling a label that was disabled
		// or destroyed.
		GameManager.OnLanguageChanged -= UpdateText;
	}

	public void UpdateText()
	{
		GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(localizedKey);
	}
}
