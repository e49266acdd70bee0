using System;
using UnityEngine;

/// <summary>
/// A bracer of the catalogue and its skill. skillActived is true while the skill runs
/// (skillTime seconds); it can be used again rechargeTime seconds after it ends.
/// </summary>
public class Bracer : MonoBehaviour
{
	[Serializable]
	public class SkillImproveTowerDamage
	{
		public float percentage;
	}

	public ELEMENT_TYPE type;
	public float skillTime;
	public float rechargeTime;
	/// <summary>
	/// CharacterController clears this at Start and holds it true only for the skill's run.
	/// </summary>
	public bool skillActived;
	public SkillImproveTowerDamage skillImproveTowerDamage;
}
