using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerGoesFromTitleToTutorialBattle()
	{
		StartTutorialLevel();
		Assert.NotNull(LevelSettings.instance);
		Assert.False(GameManager.instance.tutorialDone);
	}
}
