/*
 * A player laser that spends a stored energy pool one slice at a time. Fire moves m_fDeltaEnergy
 * from m_fTotalEnergy into m_fCurrentEnergy and turns on the single laser instance. LateUpdate
 * then burns the slice down by elapsed time; when it runs out while the button is still held and
 * energy remains, another slice is taken, and otherwise Stop turns the laser off. Button handlers
 * are subscribed at game start and removed at game end, game over or destroy. Remaining energy is
 * written, rounded, to SaveGame.CollectedNumLaser after each change and read back at game start.
 */
using UnityEngine;

public class Weapon_Laser : WeaponPlayer 
{
	#region Structure
	[System.Serializable]
	public class WeaponLevel_Laser : WeaponLevel
	{
		public float _MaxEnergy;
	}

	public WeaponLevel_Laser[]		_WeaponLevels;

	public AnimationCurve			_UpgradeProbabilityCurve;

	public float[]					_UpgradeProbability;
	#endregion

	#region Variables
	bool	m_bIsFiring;

	/// <summary>
	/// Size of one energy slice. Because the slice is drained by Time.deltaTime, it also equals
	/// seconds of beam.
	/// </summary>
	float	m_fDeltaEnergy = 1f;
	float	m_fTotalEnergy;
	float	m_fCurrentEnergy;

	BulletLaser		m_COLaser;
	#endregion

	#region Properties
	public float TotalEnergy
	{
		get
		{
			return m_fTotalEnergy;			
		}
		set
		{
			m_fTotalEnergy = value;
		}
	}

	public float		energyPercent
	{
		get
		{
			// Counts the slice being burned as well. For example, total 1.5, current 0.5 and
			// _MaxEnergy 3 give 0.667. It uses the _MaxEnergy field below, not the level value set
			// in SetLevel.
			return Mathf.Clamp01((m_fTotalEnergy + m_fCurrentEnergy) / _MaxEnergy);
		}
		set
		{
			m_fTotalEnergy = Mathf.Clamp01(value) * _MaxEnergy;
		}
	}
	
	public bool		IsFiring
	{
		get
		{
			// Stays true after the button is released until the current slice is used up.
			return m_bIsFiring || m_fCurrentEnergy > 0f;
		}
	}

	public bool		HaveEnergy
	{
		get
		{
			return m_fTotalEnergy > 0f;
		}
	}

	public float		_MaxEnergy = 3f;

	WeaponLevel_Laser	CurrentWeaponLevel
	{
		get
		{
			return (WeaponLevel_Laser)m_CurrentWeaponLevel;
		}
	}

    public static event System.Action<Weapon_Laser>     EventLaserStarted;
    public static event System.Action<Weapon_Laser>     EventLaserStopped;
    public static event System.Action<Weapon_Laser>     EventLaserReused;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		
		m_CurrentWeaponLevel = new WeaponLevel_Laser();
		SetLevel(0);

        Stage.EventStartGame += EvStartGame;
        BonusLaser.EventLaserCollected += EvCollectedBonusLaser;
	}

	protected override void OnDestroy()
	{
        Stage.EventStartGame -= EvStartGame;
        BonusLaser.EventLaserCollected -= EvCollectedBonusLaser;
        DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;

		base.OnDestroy();
	}

	protected override void LateUpdate ()
	{
		if (IsFiring)
		{
			// An overshoot carries into the next slice: 0.02 left minus a 0.03 frame gives -0.01,
			// plus 1 gives 0.99.
			m_fCurrentEnergy -= Time.deltaTime;
			if (m_fCurrentEnergy <= 0f)
			{
				if (HaveEnergy && m_bIsFiring)
				{
					// Continue firing, reuse laser
					m_fCurrentEnergy += m_fDeltaEnergy;
					m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0f, _MaxEnergy);
                    // The saved count is the remaining energy rounded to a whole number.
                    SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
                    if (EventLaserReused != null)
                        EventLaserReused(this);
				}
				else
				{
					// Laser finished
					Stop();
				}
			}
		}

		if (m_COLaser && m_COLaser.gameObject.activeSelf)
		{
			// Keeps an active beam locked to the muzzle each frame.
			m_COLaser.Position = m_COTransform.position;
			m_COLaser.Rotation = m_COTransform.rotation;
		}
	}

	public override void Fire()
	{		
		// A new beam starts only when the button isn't already held, energy remains and the
		// previous slice is fully spent. Pressing again while a slice still burns just marks it
		// held, with no extra cost.
		if (!m_bIsFiring && HaveEnergy && m_fCurrentEnergy <= 0f)
		{
			base.Fire();
			
			m_bIsFiring = true;
			
			m_COLaser.Position = m_COTransform.position;
			m_COLaser.Rotation = m_COTransform.rotation;
			m_COLaser.TurnOn();
			
			m_fCurrentEnergy = m_fDeltaEnergy;
            m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy - m_fDeltaEnergy, 0f, _MaxEnergy);
            SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);

            if (EventLaserStarted != null)
                EventLaserStarted(this);
		}
		else if (m_fCurrentEnergy > 0f)
		{
			m_bIsFiring = true;
		}
	}

    public override void SetLevel( int level )
	{
        // Assigned before base.SetLevel; the index and fraction fields read below are used only
        // after that call.
        m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeLaserLvl;

        base.SetLevel(level);

        float fCurrentWeaponUpgradeT = m_nCurrentWeaponUpgradeT;

        WeaponLevel_Laser weaponLevelBase = _WeaponLevels[m_nBaseWeaponLevelIdx];

        SetBulletPrefab(weaponLevelBase._Prefab, weaponLevelBase._PrefabLowQuality);

        WeaponLevel_Laser weaponLevelCurrent = _WeaponLevels[m_nCurrentWeaponLevelIdx];
        WeaponLevel_Laser weaponLevelNext = _WeaponLevels[m_nNextWeaponLevelIdx];

        // Each stat is blended between neighbouring level entries. For example, damage 10 and 20
        // at T = 0.25 gives 12.5.
        CurrentWeaponLevel._Damage      = Mathf.Lerp(weaponLevelCurrent._Damage, weaponLevelNext._Damage, fCurrentWeaponUpgradeT);
        CurrentWeaponLevel._MaxEnergy   = Mathf.Lerp(weaponLevelCurrent._MaxEnergy, weaponLevelNext._MaxEnergy, fCurrentWeaponUpgradeT);

        // Rebuilds the beam instance so it matches the prefab and damage just chosen.
        InstantiateLaser();
	}

	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

	public void Stop()
	{
		m_bIsFiring = false;
		// Whatever is left of the current slice is discarded; energy already taken is not
		// returned.
		m_COLaser.TurnOff();
        m_fCurrentEnergy = 0f;

        if (EventLaserStopped != null)
            EventLaserStopped(this);
	}

	void EvBtnLaserPressed(int nTouchID)
	{
		Fire();
		OnFire();
	}

    void EvBtnLaserUp()
    {
        // Release only clears the held flag; the beam burns on until LateUpdate finds the slice
        // spent.
        m_bIsFiring = false;
    }

	void EvStartGame()
	{
		// A saved count of zero leaves the current total as it is.
		if (SaveGame.CollectedNumLaser > 0)
		{
			m_fTotalEnergy = SaveGame.CollectedNumLaser;
		}

        InstantiateLaser();

        // The button handlers are added only here, once a game has started.
        DialogGamePanel.EventBtnLaserPressed += EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp += EvBtnLaserUp;
	}

	protected override void EvGameCompleted()
	{
        DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;

		if (IsFiring)
		{
			Stop();
		}
	}
	
	protected override void EvGameOver()
	{
        DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
        DialogGamePanel.EventBtnLaserUp -= EvBtnLaserUp;

		if (IsFiring)
		{
			Stop();
		}
	}

	void EvCollectedBonusLaser(BonusLaser coLaser)
	{
        // A bonus adds one slice only while the laser is equipped and not full, clamped to
        // _MaxEnergy.
        if (Player.singleton.EquippedLaser() && energyPercent < 1f)
        {
            m_fTotalEnergy = Mathf.Clamp(m_fTotalEnergy + m_fDeltaEnergy, 0f, _MaxEnergy);
            SaveGame.CollectedNumLaser = Mathf.RoundToInt(m_fTotalEnergy);
        }
	}

    void InstantiateLaser()
    {
        // When the held instance isn't the prefab object itself, the old instance is destroyed and
        // a fresh one is made from the current prefab.
        if (m_COLaser != m_coBulletPrefab)
        {
            if (m_COLaser != null)
                Destroy(m_COLaser.gameObject);

            m_COLaser = (BulletLaser)Instantiate(m_coBulletPrefab, Vector3.zero, Quaternion.identity);
        }

        if (m_COLaser)
        {
            m_COLaser.projectedByPlayer = IsPlayerWeapon();
            m_COLaser.transform.rotation = m_COTransform.rotation;
            m_COLaser.Damage = m_CurrentWeaponLevel._Damage;
            // Created inactive, so LateUpdate leaves its position alone until it is shown.
            m_COLaser.gameObject.SetActive(false);
        }
    }

    #region Debug
    public void DebugLaser()
    {
        EvBtnLaserPressed(0);
    }

	/// <summary>
	/// Calls to this method are compiled only when UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	void DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			EvCollectedBonusLaser(null);
		}
		else if (Input.GetKeyDown(KeyCode.Space))
		{
			EvBtnLaserPressed(0);
		}
        if (Input.GetKeyUp(KeyCode.Space))
        {
            EvBtnLaserUp();
        }
	}
	
	[ContextMenu("Build Upgrade Probability Curve")]
	void BuildUpgrProbCurve()
	{		
		if (_UpgradeProbability != null && _UpgradeProbability.Length > 0)
		{
			// Keys are spaced evenly from 0. For example, 4 entries give keys at 0, 0.25, 0.5 and
			// 0.75, so the last key sits below 1.
			float fLevelInterval = 1f / _UpgradeProbability.Length;
			// Build the probability curve
			_UpgradeProbabilityCurve.keys = new Keyframe[0];
			for (int n = 0; n < _UpgradeProbability.Length; ++n)
			{
				_UpgradeProbabilityCurve.AddKey(fLevelInterval * n, _UpgradeProbability[n]);
			}
		}
	}
	#endregion
}
