using UnityEngine;

public class EspartanoController : EnemyController
{
	public EspartanoController()
	{
	}

	/// <summary>
	/// This empty Start hides the base Start, so path setup does not run here.
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// This empty Update hides the base Update, so no base movement or effect timer runs.
	/// </summary>
	private void Update()
	{
	}
}
