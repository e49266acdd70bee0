using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The health bar over an enemy. The fill shows the share of health left.
/// </summary>
public class HealthBar : MonoBehaviour
{
	public Image fill;

	/// <summary>
	/// Sets the bar to the given share of health. The enemy passes health / maxHealth before it
	/// clamps its health, so the share can be zero or below, which shows an empty bar.
	/// </summary>
	/// <param name="percentage">Health left, 1 is full</param>
	public void SetLife(float percentage)
	{
		// An overkill share such as -0.2 becomes 0, an empty bar; a share above 1 shows full.
		fill.fillAmount = Mathf.Clamp01(percentage);
	}
}
