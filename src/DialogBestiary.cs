using UnityEngine;

/// <summary>
/// The bestiary level's screen: one text a card of CardsManager, in its order, naming the card once
/// it is collected ("?" before). Its back (and Escape) fades to the stage select's level.
/// </summary>
public class DialogBestiary : TDialog
{
	public TextMesh[]	_Cards;

	protected override void Start()
	{
		base.Start();

		CardsManager.CardData[] vCards = TSingleton<CardsManager>.singleton.Cards;
		for(int i = 0; i < _Cards.Length && i < vCards.Length; i++)
		{
			_Cards[i].text = vCards[i].Owned ? vCards[i]._Type.ToString() : "?";
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnBack":
			EvBtnBackPressed();
			break;
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnBackPressed();
	}

	void EvBtnBackPressed()
	{
		FadeToStageSelect();
	}
}
