using System;
using UnityEngine;

/// <summary>
/// The upgrade shop. Its items are the ShipEqipmentPrice components under it, one for each upgrade
/// and named as UpgradeManager names them; there is something new to buy when one of them costs no
/// more than the stars at hand. An item not owned yet costs its activation price and time; an owned
/// one the price and time of its level, up to the item's highest level. Buying takes the stars and
/// starts the item's production (UpgradeManager); a running production can be finished at once for
/// its "get now" stars a minute left, as the hangar's speed-up. In the tutorial's step 1 the shield
/// bought shows the tutorial timer, whose end ends the tutorial. Back fades to the stage select
/// (EventEndHidingToStage) once past that step, the store button to the in-app store, the survey
/// button to the purchase survey.
/// </summary>
public class DialogUpgradeShop : TDialog
{
	public static event System.Action EventEndHidingToStage;

	/// <summary>
	/// An upgrade on sale: its prices and times, the stars a minute left that finish an upgrade at
	/// once (_Cost._GetNow; an activation takes _Time._ActivationGetNow), and the texts that show its
	/// level, price and the time left of its production. Its buttons are "BtnBuy" and "BtnGetNow"
	/// followed by the item's name.
	/// </summary>
	[Serializable]
	public class ShopItem
	{
		public ShipEqipmentPrice					_Price;
		public ShipEqipmentTime						_Time;
		public ShipEqipmentPrice.ShipEquipmentCost	_Cost;
		public TextMesh								_TextLevel;
		public TextMesh								_TextPrice;
		public TextMesh								_TextTimeLeft;
	}

	public ShopItem[]			_Items;
	public TutorialDialogTimer	_TutorialTimer;

	public override void Awake()
	{
		base.Awake();
		TutorialDialogTimer.EventCounterFinished += EvTutorialCounterFinished;
	}

	void Update()
	{
		for (int i = 0; i < _Items.Length; i++)
		{
			ShopItem item = _Items[i];
			string strName = item._Price.name;
			int nLevel = UpgradeManager.GetUpgradeLevel(strName);
			int nMaxLevel = UpgradeManager.GetMaxUpgradeLevel(strName);
			item._TextLevel.text = nLevel < 0 ? "-" : nLevel + "/" + nMaxLevel;
			item._TextPrice.text = nLevel < nMaxLevel ? GetPrice(item, nLevel).ToString() : "-";
			TimeSpan timeLeft = TimeSpan.FromSeconds(Mathf.CeilToInt(TSingleton<UpgradeManager>.singleton.GetTimeLeft(strName)));
			item._TextTimeLeft.text = TSingleton<UpgradeManager>.singleton.IsUpgrading(strName) ? ((int)timeLeft.TotalMinutes).ToString("D2") + ":" + timeLeft.Seconds.ToString("D2") : string.Empty;
		}
	}

	/// <summary>
	/// The stars the item's next level costs, at its upgrade level nLevel.
	/// </summary>
	int GetPrice(ShopItem item, int nLevel)
	{
		return nLevel < 0 ? item._Price.ActivationPrice : item._Price[nLevel];
	}

	/// <summary>
	/// The stars that finish the item's running production now.
	/// </summary>
	int GetNowPrice(ShopItem item)
	{
		int nGetNow = UpgradeManager.GetUpgradeLevel(item._Price.name) < 0 ? item._Time._ActivationGetNow : item._Cost._GetNow;
		return Mathf.CeilToInt(nGetNow * TSingleton<UpgradeManager>.singleton.GetTimeLeft(item._Price.name) / 60.0f);
	}

	ShopItem GetItem(string strName)
	{
		for (int i = 0; i < _Items.Length; i++)
		{
			if (_Items[i]._Price.name == strName)
			{
				return _Items[i];
			}
		}
		return null;
	}

	void Buy(ShopItem item)
	{
		string strName = item._Price.name;
		int nLevel = UpgradeManager.GetUpgradeLevel(strName);
		int nPrice = GetPrice(item, nLevel);
		if (TSingleton<UpgradeManager>.singleton.IsUpgrading(strName) || nLevel >= UpgradeManager.GetMaxUpgradeLevel(strName) || SaveGame.CurrentNumCollectedStars < nPrice)
		{
			return;
		}
		SaveGame.CurrentNumCollectedStars -= nPrice;
		TSingleton<UpgradeManager>.singleton.StartUpgrade(strName, nLevel < 0 ? item._Time._ActivationTime : item._Time.LvlUpgradeTime(nLevel));

		if (SaveGame.ShowTutorial == 1 && strName == "Shield")
		{
			_TutorialTimer.gameObject.SetActive(true);
		}
	}

	void GetNow(ShopItem item)
	{
		int nPrice = GetNowPrice(item);
		if (TSingleton<UpgradeManager>.singleton.IsUpgrading(item._Price.name) && SaveGame.CurrentNumCollectedStars >= nPrice)
		{
			SaveGame.CurrentNumCollectedStars -= nPrice;
			TSingleton<UpgradeManager>.singleton.SpeedUpProduction(item._Price.name);
		}
	}

	void EvTutorialCounterFinished()
	{
		SaveGame.ShowTutorial = 0;
		_TutorialTimer.gameObject.SetActive(false);
	}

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
			EvKeyESCPressed();
			break;
		case "BtnIAP":
			FadeTo(EvEndFadingToIAP);
			break;
		case "BtnIAPSurvey":
			FadeTo(EvEndFadingToIAPSurvey);
			break;
		default:
			if (coDialogComponent.name.StartsWith("BtnBuy") && GetItem(coDialogComponent.name.Substring(6)) != null)
			{
				Buy(GetItem(coDialogComponent.name.Substring(6)));
			}
			else if (coDialogComponent.name.StartsWith("BtnGetNow") && GetItem(coDialogComponent.name.Substring(9)) != null)
			{
				GetNow(GetItem(coDialogComponent.name.Substring(9)));
			}
			break;
		}
	}

	/// <summary>
	/// Back to the stage select, but not in the tutorial's step 1 (its shield and timer), which the
	/// select waits for with its input off.
	/// </summary>
	public override void EvKeyESCPressed()
	{
		if (SaveGame.ShowTutorial != 1)
		{
			FadeTo(EvEndFadingToStage);
		}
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
		TutorialDialogTimer.EventCounterFinished -= EvTutorialCounterFinished;
		base.OnDestroy();
	}
}
