/*
 * A player weapon that releases an expanding wave bullet centred on the player when the mega bomb
 * button is pressed and a stored bomb remains. SetLevel blends damage, range and growth speed
 * between neighbouring level entries, and the press handler copies them onto each new wave. The
 * button handler is subscribed in Awake and removed at game completion, game over or destroy. Each
 * use lowers SaveGame.CollectedNumMegaBomb and raises EventMegaBombActivated with the new count.
 */
using UnityEngine;

public class Weapon_MegaBomb : WeaponPlayer 
{
	#region Structure
	[System.Serializable]
	public class WeaponLevel_MegaBomb : WeaponLevel
	{
		public float _Range;
		public float _Speed;
	}

	public WeaponLevel_MegaBomb[]		_WeaponLevels;
	#endregion

	#region Events
	public static event System.Action<int>		EventMegaBombActivated;
	#endregion

	#region Properties
	WeaponLevel_MegaBomb	CurrentWeaponLevel
	{
		get
		{
			return (WeaponLevel_MegaBomb)m_CurrentWeaponLevel;
		}
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();

		m_CurrentWeaponLevel = new WeaponLevel_MegaBomb();

		BonusMegaBomb.EventMegaBombCollected += EvMegaBombCollected;
		DialogGamePanel.EventBtnMegaBombPressed += EvBtnMegaBombPressed;
	}
	
	protected override void OnDestroy()
	{		
		BonusMegaBomb.EventMegaBombCollected -= EvMegaBombCollected;
		DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;

		base.OnDestroy();
	}

    public override void SetLevel( int level )
	{
        // With no level entries, the level settings and prefab are left unchanged.
        if (_WeaponLevels.Length > 0)
        {
            m_nMaxWeaponLevel = UpgradeManager._MaxUpgradeMegaBombLvl;

            base.SetLevel(level);

            float fCurrentWeaponUpgradeT = m_nCurrentWeaponUpgradeT;

            WeaponLevel_MegaBomb weaponLevelBase = _WeaponLevels[m_nBaseWeaponLevelIdx];

            SetBulletPrefab(weaponLevelBase._Prefab, weaponLevelBase._PrefabLowQuality);

            WeaponLevel_MegaBomb weaponLevelCurrent = _WeaponLevels[m_nCurrentWeaponLevelIdx];
            WeaponLevel_MegaBomb weaponLevelNext = _WeaponLevels[m_nNextWeaponLevelIdx];

            CurrentWeaponLevel._Damage  = Mathf.Lerp(weaponLevelCurrent._Damage, weaponLevelNext._Damage, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._Range   = Mathf.Lerp(weaponLevelCurrent._Range, weaponLevelNext._Range, fCurrentWeaponUpgradeT);
            CurrentWeaponLevel._Speed   = Mathf.Lerp(weaponLevelCurrent._Speed, weaponLevelNext._Speed, fCurrentWeaponUpgradeT);
        }
	}
	
	protected override int GetMaxLevel()
	{
		return _WeaponLevels.Length;
	}

	protected override void EvGameCompleted()
	{	
		DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;

		base.EvGameCompleted();
	}
	
	protected override void EvGameOver()
	{		
		DialogGamePanel.EventBtnMegaBombPressed -= EvBtnMegaBombPressed;

		base.EvGameOver();
	}

	/// <summary>
	/// Collecting a bonus does nothing in this class.
	/// </summary>
	void EvMegaBombCollected(BonusMegaBomb coMegaBomb)
	{
	}

	void EvBtnMegaBombPressed(int nTouchID)
	{
		// Nothing happens when no bombs are stored.
		if (SaveGame.CollectedNumMegaBomb > 0)
		{
			Fire();
			OnFire();

			// The count is lowered before the event fires, so listeners receive the remaining
			// number.
			SaveGame.CollectedNumMegaBomb--;

			// The wave is instantiated directly rather than through CreateBullet. If the prefab
			// has no BulletWave, GetComponent returns null and the next line throws.
			BulletWave coBullet = ((GameObject)Instantiate(m_coBulletPrefab.gameObject)).GetComponent<BulletWave>();
            coBullet.GrowthSpeed = CurrentWeaponLevel._Speed;
            coBullet.transform.position = Player.singleton.Position;
			coBullet.ActivateBullet();
			coBullet.Damage = CurrentWeaponLevel._Damage;
            coBullet.Range = CurrentWeaponLevel._Range;

			if (EventMegaBombActivated != null)
				EventMegaBombActivated(SaveGame.CollectedNumMegaBomb);
		}
	}

	#region Debug
	/// <summary>
	/// Editor-only shortcut: B maxes the upgrade and the bomb count, then fires a bomb.
	/// </summary>
	[System.Diagnostics.Conditional ("UNITY_EDITOR")]
	void DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
			SaveGame.UpgradeLevelMegaBomb = UpgradeManager._MaxUpgradeMegaBombLvl;
			SaveGame.CollectedNumMegaBomb = TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb;
			EvBtnMegaBombPressed(0);
		}
	}
	#endregion Debug
}
