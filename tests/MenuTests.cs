using System;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	internal static T Dialog<T>(string sName) where T : TDialog
	{
		return TSingleton<DialogManager>.singleton.GetDialog(sName) as T;
	}

	[Fact]
	public void StageSelectLocksStagesAndStartsTheSelectedOne()
	{
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		Assert.True(coSelect.Visible);

		MenuScene.Tap(coSelect, "btnstage_2");
		Assert.Equal(ButtonStartGame.EState.NOT_AVAILABLE, coSelect._BtnStartStage.State);
		MenuScene.Tap(coSelect, "btnstage_1");
		Assert.Equal(ButtonStartGame.EState.ACTIVE, coSelect._BtnStartStage.State);

		int nStarted = 0;
		Action handler = () => nStarted++;
		DialogEquipShip.EventStartStagePressed += handler;
		try
		{
			MenuScene.Tap(coSelect, "BtnGO");
			Assert.Equal(19, TSingleton<Hangar>.singleton.NumPlanesInHangar);
			UnityHost.RunSeconds(1.5f);
			Assert.False(coSelect.Visible);
			Assert.True(Dialog<DialogNews>("DialogNews").Visible);
			UnityHost.RunSeconds(2.5f);
			DialogEquipShip coEquip = Dialog<DialogEquipShip>("DialogEquipShip");
			Assert.True(coEquip.Visible);
			MenuScene.Tap(coEquip, "BtnClose");
			Assert.Equal(1, nStarted);
			Assert.Equal(1, GameSettings.SelectedStage);
			Assert.Equal("Stage1", GameSettings.SelectedStageFileName);
		}
		finally
		{
			DialogEquipShip.EventStartStagePressed -= handler;
		}
	}
}

public class HangarRuleTests : GameTest
{
	[Fact]
	public void TheHangarRefillsOverTimeAndAcrossRuns()
	{
		DialogSelectStage coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(coSelect, "BtnGO");
		Assert.Equal(19, TSingleton<Hangar>.singleton.NumPlanesInHangar);
		UnityHost.SetPaused(true);
		UnityHost.RunFrames(1);

		// The next run opens on the news screen, whose Next leads to the stage select.
		string sData = UnityHost.DataFolder;
		UnityHost.Reset();
		UnityHost.DataFolder = sData;
		UnityHost.Reset();
		coSelect = MenuScene.StageSelect();
		UnityHost.RunSeconds(1f);
		MenuScene.Tap(MenuTests.Dialog<DialogNews>("DialogNews"), "BtnNext");
		UnityHost.RunSeconds(1f);
		Assert.True(coSelect.Visible);
		Hangar coHangar = TSingleton<Hangar>.singleton;
		Assert.Equal(19, coHangar.NumPlanesInHangar);
		Assert.InRange(coHangar.GetTimeLeft(), 590f, 600f);
		UnityHost.RunSeconds(coHangar.GetTimeLeft() - 10f, 5f);
		Assert.Equal(19, coHangar.NumPlanesInHangar);
		UnityHost.RunSeconds(20f, 5f);
		Assert.Equal(20, coHangar.NumPlanesInHangar);
	}
}
