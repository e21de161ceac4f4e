using UnityEngine;

/// <summary>
/// The news screen between the stage select and a stage. Shown with _BtnNext it waits for the
/// player, whose Next fades to the stage select; shown without it (a stage is starting) it stays
/// for _ShowTime seconds and then hands over to the equip-ship dialog. As it shows it puts up the
/// next news from the friends (GameNews), if there is one.
/// </summary>
public class DialogNews : TDialog
{
	public GameObject	_BtnNext;
	public float		_ShowTime	= 2.0f;
	public TextMesh		_TextNews;

	public override bool Visible
	{
		get { return base.Visible; }
		set
		{
			cNewsData news = value && GameNews.singleton != null ? GameNews.singleton.getNextNews() : null;
			if (news != null)
			{
				// The friend, the tries, the stage and the difficulty.
				IDGameCenterWrapper.GCFriend friend = TSingleton<FriendsManager>.singleton.GetAppFriend(news.uid);
				_TextNews.text = string.Format(TSingleton<LocalizationManager>.singleton.GetText("ID_NEWS_TRIES"), friend != null ? friend._Alias : news.uid, news.n, news.s, news.d);
			}
			base.Visible = value;
		}
	}

	public override void EvEndShowing()
	{
		base.EvEndShowing();

		if(!_BtnNext.activeSelf)
		{
			Invoke("EvShowTimeEnded", _ShowTime);
		}
	}

	void EvShowTimeEnded()
	{
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogEquipShip");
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
		if(_BtnNext.activeSelf)
		{
			EvBtnNextPressed();
		}
	}

	void EvBtnNextPressed()
	{
		FadeTo(EvEndFadingToSelectStage);
	}

	void EvEndFadingToSelectStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToSelectStage;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSelectStage");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToSelectStage;
		base.OnDestroy();
	}
}
