using UnityEngine;

/// <summary>
/// The upgrade shop. Its items are the ShipEqipmentPrice components under it; there is something
/// new to buy when one of them costs no more than the stars at hand. Back fades to the stage
/// select (EventEndHidingToStage), the store button to the in-app store, the survey button to the
/// purchase survey.
/// </summary>
public class DialogUpgradeShop : TDialog
{
	public static event System.Action EventEndHidingToStage;

	public bool IsNewThingToBuy(int nNumStars)
	{
		ShipEqipmentPrice[] vItems = GetComponentsInChildren<ShipEqipmentPrice>(true);
		for(int i = 0; i < vItems.Length; i++)
		{
			if(vItems[i].ActivationPrice <= nNumStars)
			{
				return true;
			}
		}
		return false;
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch(coDialogComponent.name)
		{
		case "BtnBack":
			FadeTo(EvEndFadingToStage);
			break;
		case "BtnIAP":
			FadeTo(EvEndFadingToIAP);
			break;
		case "BtnIAPSurvey":
			FadeTo(EvEndFadingToIAPSurvey);
			break;
		}
	}

	public override void EvKeyESCPressed()
	{
		FadeTo(EvEndFadingToStage);
	}

	/// <summary>
	/// Removed before adding, so a second press during the fade keeps one subscription.
	/// </summary>
	void FadeTo(System.Action evEndFading)
	{
		FadeScreen.EventEndShowing -= evEndFading;
		FadeScreen.EventEndShowing += evEndFading;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		Visible = false;
		if(EventEndHidingToStage != null)
		{
			EventEndHidingToStage();
		}
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	void EvEndFadingToIAP()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToIAP;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAP");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	void EvEndFadingToIAPSurvey()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToIAPSurvey;
		Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogIAPSurvey");
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	public override void OnDestroy()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		FadeScreen.EventEndShowing -= EvEndFadingToIAP;
		FadeScreen.EventEndShowing -= EvEndFadingToIAPSurvey;
		base.OnDestroy();
	}
}
