using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends to beat, shown after a won stage once the tutorial is over: the app's friends whose
/// score is at or above the stage's best (FriendsManager.GetFriendsToBeat), a row each with the
/// name and the score; no rows when there are none. Its next (and Escape) fades on to the stage
/// select, in the selected stage's level loaded anew, where a stage can be started again.
/// </summary>
public class DialogStageFriendsToBeat : TDialog
{
	[System.Serializable]
	public class FriendRow
	{
		public TextMesh	_Name;
		public TextMesh	_Score;
	}

	public FriendRow[]	_Rows;

	public override bool Visible
	{
		get { return base.Visible; }
		set
		{
			if(value)
			{
				ShowFriends();
			}
			base.Visible = value;
		}
	}

	void ShowFriends()
	{
		List<IDGameCenterWrapper.GCFriend> vFriends = TSingleton<FriendsManager>.singleton.GetFriendsToBeat(PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortSelectedStageName + "_HiS", 0));
		for(int i = 0; i < _Rows.Length; i++)
		{
			_Rows[i]._Name.text = i < vFriends.Count ? vFriends[i]._Alias : string.Empty;
			_Rows[i]._Score.text = i < vFriends.Count ? vFriends[i]._Value.ToString() : string.Empty;
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnNext":
			EvBtnNextPressed();
			break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnNextPressed();
	}

	void EvBtnNextPressed()
	{
		FadeToStageSelect();
	}
}
