using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A stage played as the level holds it (StageScene): the equipment dialog is closed with a tap,
/// Stage spawns the ship, the wave comes in, the weapons fire on their own, the HUD takes taps.
/// The console is watched: an exception in a game message is a fault.
/// </summary>
public class StageTests : GameTest
{
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_OldOut = Console.Out;

	public StageTests()
	{
		Console.SetOut(m_Log);
		GameSettings.SelectedStage = 1;
		GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		GameSettings.SelectedDifficulty = EGameDifficulty.Default;
		GameSettings.ControlType = GameSettings.EControlType.TOUCH;
		// The player has seen the intro, and the boot scene's ads manager stays across levels.
		SaveGame.IsIntroPlayed = true;
		UnityHost.Place<IDAdsManager>(new GameObject("IDAdsManager"));
	}

	public new void Dispose()
	{
		Console.SetOut(m_OldOut);
		base.Dispose();
	}

	/// <summary>Builds the level, lets the fade end, and closes the equipment dialog.</summary>
	void StartStage()
	{
		StageScene.Build();
		UnityHost.RunSeconds(1f);
		StageScene.Tap("BtnClose");
		Assert.True(Stage.singleton.isStarted());
	}

	/// <summary>Past the ship's fly-in: the player steers and the weapons fire.</summary>
	void StartFlying()
	{
		StartStage();
		UnityHost.RunSeconds(2.5f);
	}

	void AssertNoExceptions()
	{
		string log = m_Log.ToString();
		Assert.False(log.Contains("Exception"), log);
	}

	Bonus PutBonusOnShip(eBonusType type)
	{
		Bonus bonus = BonusManager.singleton.putBonus(type, Player.singleton.Position, false, 0f, false);
		UnityHost.RunFrames(2);
		return bonus;
	}

	// ================================================================ job 6: the stage

	[Fact]
	public void StageIsPlayedFromTheEquipDialogToTheLevelEndAndSavesBestScoreAndStars()
	{
		StartStage();
		float startZ = GameCamera.singleton.Position.z;
		UnityHost.RunSeconds(20f);

		// The camera scrolled to the level end with the ship under it; the wave was shot down.
		Assert.True(GameCamera.singleton.Position.z > 80f && startZ < 1f);
		Assert.InRange(Player.singleton.Position.z - GameCamera.singleton.Position.z, -25f, 25f);
		Assert.Equal(3, Stage.singleton._Stats_UnitsDestroyed);
		Assert.Equal(3, Stage.singleton._Stats_StarsCollected);
		Assert.True(Stage.singleton.isGameCompleted());
		Assert.Equal(2, PlayerPrefsWrapper.GetIntCloud("Stage1Status", 0));

		// Collect, then the summary; a tap skips its counting.
		StageScene.Tap("BtnCollect");
		UnityHost.RunSeconds(1f);
		StageScene.Tap(new Vector3(10f, 10f, 0f));
		UnityHost.RunSeconds(3f);

		Assert.True(DialogManager.singleton.GetDialog("DialogSummaryStage").Visible);
		int best = PlayerPrefsWrapper.GetIntSecure("S1_HiS", 0);
		Assert.True(best > Stage.singleton.Points);
		Assert.Equal(best.ToString(), GameObject.Find("TotalPointsCounterText").GetComponent<TextMesh>().text);
		Assert.Equal(3, SaveGame.CurrentNumCollectedStars);
		AssertNoExceptions();
	}
}
