using System;
using UnityEngine;

/// <summary>
/// The bonus cards. A card bonus picked up in a stage holds the next card the player does not own
/// yet; it is shown for _ShowCardTime seconds, and it is the player's once the stage is
/// completed (secure key "CCard&lt;id&gt;" = 1, synced by IDCloudManager). Each owned card adds
/// its effect: hangar space and production speed, extra fire-rate levels and charges, ship speed,
/// health regeneration, the black ship texture, a longer energy shield.
/// </summary>
public class CardsManager : TSingleton<CardsManager>
{
	public enum ECardType
	{
		HANGAR_EXTRA_SPACE = 0,
		HANGAR_SPEED_UP_PRODUCTION,
		EXTRA_FIRERATE,
		EXTRA_LASER,
		EXTRA_ENERGY_SHIELD,
		EXTRA_MEGA_BOMB,
		SHIP_SPEED,
		HEALTH_REGEN,
		SHIP_EXTRA_TEXTURE,
		ENERGY_SHIELD_TIME
	}

	/// <summary>
	/// One card: its number (1-based), what it does and by how much.
	/// </summary>
	[Serializable]
	public class CardData
	{
		public int			_ID;
		public ECardType	_Type;
		public float		_Value;

		public CardData()
		{
		}

		public CardData(int nID, ECardType eType, float fValue)
		{
			_ID		= nID;
			_Type	= eType;
			_Value	= fValue;
		}

		public string SaveKey
		{
			get { return "CCard" + _ID; }
		}

		public bool Owned
		{
			get { return PlayerPrefsWrapper.GetIntSecure(SaveKey, 0) > 0; }
		}
	}

	public static event Action				EventStartShowingCollectedCard;
	public static event Action				EventShowingCollectedCardCompleted;
	public static event Action<CardData>	EventNewCardFromCloud;

	private CardData[] m_vCards = new CardData[]
	{
		new CardData(1,		ECardType.HANGAR_EXTRA_SPACE,			1f),
		new CardData(2,		ECardType.EXTRA_FIRERATE,				1f),
		new CardData(3,		ECardType.EXTRA_LASER,					1f),
		new CardData(4,		ECardType.HANGAR_SPEED_UP_PRODUCTION,	0.9f),
		new CardData(5,		ECardType.EXTRA_ENERGY_SHIELD,			1f),
		new CardData(6,		ECardType.EXTRA_MEGA_BOMB,				1f),
		new CardData(7,		ECardType.SHIP_SPEED,					0.05f),
		new CardData(8,		ECardType.HANGAR_EXTRA_SPACE,			1f),
		new CardData(9,		ECardType.EXTRA_FIRERATE,				1f),
		new CardData(10,	ECardType.HEALTH_REGEN,					0.5f),
		new CardData(11,	ECardType.EXTRA_LASER,					1f),
		new CardData(12,	ECardType.HANGAR_SPEED_UP_PRODUCTION,	0.9f),
		new CardData(13,	ECardType.ENERGY_SHIELD_TIME,			0.25f),
		new CardData(14,	ECardType.EXTRA_ENERGY_SHIELD,			1f),
		new CardData(15,	ECardType.EXTRA_MEGA_BOMB,				1f),
		new CardData(16,	ECardType.SHIP_SPEED,					0.05f),
		new CardData(17,	ECardType.HANGAR_EXTRA_SPACE,			1f),
		new CardData(18,	ECardType.EXTRA_FIRERATE,				1f),
		new CardData(19,	ECardType.HEALTH_REGEN,					0.5f),
		new CardData(20,	ECardType.HANGAR_SPEED_UP_PRODUCTION,	0.9f),
		new CardData(21,	ECardType.EXTRA_LASER,					1f),
		new CardData(22,	ECardType.EXTRA_ENERGY_SHIELD,			1f),
		new CardData(23,	ECardType.ENERGY_SHIELD_TIME,			0.25f),
		new CardData(24,	ECardType.SHIP_EXTRA_TEXTURE,			1f),
	};

	/// <summary>
	/// Every card, in the bestiary's order.
	/// </summary>
	public CardData[] Cards
	{
		get { return m_vCards; }
	}

	/// <summary>
	/// What shows the collected card on screen during the stage.
	/// </summary>
	public GameObject	_CollectedCardDisplay;
	public float		_ShowCardTime = 2f;

	private CardData	m_CollectedCard;
	private bool		m_bCardVisible;

	#region Component
	protected override void Awake()
	{
		base.Awake();

		if (TSingleton<CardsManager>.singleton == this)
		{
			Bonus.EventCollected				+= EvBonusCollected;
			Stage.EventGameCompleted			+= EvGameCompleted;
			IDCloudManager.EventCardFromCloud	+= EvCardFromCloud;

			DontDestroyOnLoad(gameObject);
		}
	}

	protected override void OnDestroy()
	{
		if (TSingleton<CardsManager>.singleton == this)
		{
			Bonus.EventCollected				-= EvBonusCollected;
			Stage.EventGameCompleted			-= EvGameCompleted;
			IDCloudManager.EventCardFromCloud	-= EvCardFromCloud;
		}

		base.OnDestroy();
	}
	#endregion

	#region Collected card
	/// <summary>
	/// A card is held from this stage (it becomes the player's when the stage is completed).
	/// </summary>
	public bool IsCardCollected
	{
		get { return m_CollectedCard != null; }
	}

	/// <summary>
	/// Shows or hides the held card.
	/// </summary>
	public void ShowCard(bool bShow)
	{
		m_bCardVisible = bShow;

		if (_CollectedCardDisplay)
		{
			_CollectedCardDisplay.SetActive(m_bCardVisible && IsCardCollected);
		}
	}

	private void EvBonusCollected(Bonus coBonus)
	{
		if (coBonus.Type != eBonusType.Card)
			return;

		// A card bonus dropped by the ship gives back the card it held.
		if (m_CollectedCard == null)
		{
			m_CollectedCard = GetNextCardToCollect();
		}

		if (m_CollectedCard != null)
		{
			ShowCard(true);

			if (EventStartShowingCollectedCard != null)
				EventStartShowingCollectedCard();

			CancelInvoke("EndShowingCollectedCard");
			Invoke("EndShowingCollectedCard", _ShowCardTime);
		}
	}

	private void EndShowingCollectedCard()
	{
		if (EventShowingCollectedCardCompleted != null)
			EventShowingCollectedCardCompleted();
	}

	private void EvGameCompleted()
	{
		if (m_CollectedCard != null)
		{
			CardData card = m_CollectedCard;

			PlayerPrefsWrapper.SetIntSecureCloud(card.SaveKey, 1);
			m_CollectedCard = null;
			ShowCard(false);

			if (card._Type == ECardType.HANGAR_EXTRA_SPACE)
				CardHangarExtraSpace.FireEventCollected();
			else if (card._Type == ECardType.HANGAR_SPEED_UP_PRODUCTION)
				CardHangarSpeedUpProduction.FireEventCollected();
		}
	}

	private void EvCardFromCloud(string strCardKey)
	{
		for (int i = 0; i < m_vCards.Length; i++)
		{
			if (m_vCards[i].SaveKey == strCardKey)
			{
				if (EventNewCardFromCloud != null)
					EventNewCardFromCloud(m_vCards[i]);
				break;
			}
		}
	}

	private CardData GetNextCardToCollect()
	{
		for (int i = 0; i < m_vCards.Length; i++)
		{
			if (!m_vCards[i].Owned)
				return m_vCards[i];
		}
		return null;
	}
	#endregion

	#region Owned cards
	public bool HasCollectedAnyCard
	{
		get
		{
			for (int i = 0; i < m_vCards.Length; i++)
			{
				if (m_vCards[i].Owned)
					return true;
			}
			return false;
		}
	}

	private float SumOwned(ECardType eType)
	{
		float fSum = 0f;
		for (int i = 0; i < m_vCards.Length; i++)
		{
			if (m_vCards[i]._Type == eType && m_vCards[i].Owned)
				fSum += m_vCards[i]._Value;
		}
		return fSum;
	}

	private bool HasOwned(ECardType eType)
	{
		for (int i = 0; i < m_vCards.Length; i++)
		{
			if (m_vCards[i]._Type == eType && m_vCards[i].Owned)
				return true;
		}
		return false;
	}

	public int HangarNumExtraSpace
	{
		get { return Mathf.RoundToInt(SumOwned(ECardType.HANGAR_EXTRA_SPACE)); }
	}

	/// <summary>
	/// Multiplies the hangar's production time: each card's value in turn (0.9 = 10% faster).
	/// </summary>
	public float HangarProductionSpeedModificator
	{
		get
		{
			float fModificator = 1f;
			for (int i = 0; i < m_vCards.Length; i++)
			{
				if (m_vCards[i]._Type == ECardType.HANGAR_SPEED_UP_PRODUCTION && m_vCards[i].Owned)
					fModificator *= m_vCards[i]._Value;
			}
			return fModificator;
		}
	}

	public int NumExtraFirerates
	{
		get { return Mathf.RoundToInt(SumOwned(ECardType.EXTRA_FIRERATE)); }
	}

	public int NumExtraLasers
	{
		get { return Mathf.RoundToInt(SumOwned(ECardType.EXTRA_LASER)); }
	}

	public int NumExtraEnergyShields
	{
		get { return Mathf.RoundToInt(SumOwned(ECardType.EXTRA_ENERGY_SHIELD)); }
	}

	public int NumExtraMegaBombs
	{
		get { return Mathf.RoundToInt(SumOwned(ECardType.EXTRA_MEGA_BOMB)); }
	}

	public float ShipSpeedModificator
	{
		get { return 1f + SumOwned(ECardType.SHIP_SPEED); }
	}

	public bool HasHealthRegen
	{
		get { return HasOwned(ECardType.HEALTH_REGEN); }
	}

	/// <summary>
	/// Shield regenerated per second.
	/// </summary>
	public float HealthRegenSpeed
	{
		get { return SumOwned(ECardType.HEALTH_REGEN); }
	}

	public bool HasShipExtraTexture
	{
		get { return HasOwned(ECardType.SHIP_EXTRA_TEXTURE); }
	}

	public float EnergyShieldTimeModificator
	{
		get { return 1f + SumOwned(ECardType.ENERGY_SHIELD_TIME); }
	}

	/// <summary>
	/// Takes every card away, and the one held in the stage.
	/// </summary>
	public void Reset()
	{
		for (int i = 0; i < m_vCards.Length; i++)
		{
			PlayerPrefsWrapper.DeleteKeySecure(m_vCards[i].SaveKey);
		}

		m_CollectedCard = null;
		ShowCard(false);
	}
	#endregion
}
