using System;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static T Dialog<T>(string sName) where T : TDialog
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
