/// <summary>
/// Game-wide events raised by one manager for the others.
/// </summary>
public static class EventsManager
{
	public delegate void OnChangeSoundEvent();
	public static event OnChangeSoundEvent OnChangeSound;

	/// <summary>
	/// Raised by SoundManager whenever the music or sound volume changes.
	/// </summary>
	public static void ChangeSound()
	{
		// With no subscribers the event is null, and invoking it would throw.
		if (OnChangeSound != null)
		{
			OnChangeSound();
		}
	}
}
