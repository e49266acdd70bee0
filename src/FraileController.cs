using UnityEngine;

public class FraileController : EnemyController
{
	public FraileController()
	{
	}

	/// <summary>
	/// This Start hides the base Start, so it runs the base path setup itself.
	/// </summary>
	private void Start()
	{
		base.Start();
	}

	/// <summary>
	/// This Update hides the base Update, so it runs the base movement and effect timer itself.
	/// </summary>
	private void Update()
	{
		base.Update();
	}
}
