// What a rewarded video is watched for.
public enum AD_TYPES
{
	/// <summary>
	/// The order sets the numeric values, and appending members keeps the existing ones.
	/// </summary>
	CONTINUE_LEVEL,
	ITEM_EXTRA,
	MULTIPLY_GOLD,
	REFILL_ENERGY
}
