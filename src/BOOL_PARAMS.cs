// Keys of PersistentDataObject's bool values; the names are analytics parameter names.
public enum BOOL_PARAMS
{
	/// <summary>
	/// Renaming a member also renames the analytics parameter it stands for.
	/// </summary>
	commonFirstSession,
	commonJustPaid,
	isTutorial,
	missionClear,
	missionContinue,
	missionEnemiesWeakElectric,
	missionEnemiesWeakExplosion,
	missionEnemiesWeakFire,
	missionEnemiesWeakIce,
	missionEnemiesWeakPoison,
	missionEnemiesWeakStun
}
