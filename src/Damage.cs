/*
 * One hit: how much damage, of what kind, and whether an arrow dealt it.
 */
using System;

[Serializable]
public class Damage
{
	public enum DAMAGE_TYPE
	{
		NORMAL,
		FIRE,
		ICE,
		ELECTRIC,
		POISON,
		STUN,
		EXPLOSIVE
	}

	public enum ORIGIN_DAMAGE
	{
		ARROW,
		OTHER
	}

	public int damage;

	public DAMAGE_TYPE damageType;

	public ORIGIN_DAMAGE originDamage;

	public Damage()
	{
	}

	/// <summary>
	/// Makes a separate copy, so CharacterController can halve a half hit without changing the
	/// arrow's own damage.
	/// </summary>
	public Damage(Damage other)
	{
		damage = other.damage;
		damageType = other.damageType;
		originDamage = other.originDamage;
	}
}
