/*
 * Runs one play stage as a scene singleton. It spawns the player's ship under the game camera,
 * tracks the live enemies and bonuses, keeps score and lives, and moves through the states Intro,
 * Game, GameOver or GameCompleted. Static events from enemies, pickups, the player and dialogs
 * feed private handlers that update score and statistics. The stage then raises its own static
 * events so other code can react. The stage ends in one of two ways: the player runs out of lives,
 * or the final-boss waves die and the camera passes LevelEnder, after which a delayed completion
 * runs. A separate combo counter (PornoPoints) queues level-ups that UsePornoPoints later cashes
 * in for score.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class Stage : MonoBehaviour
{
    /// <summary>
    /// Setting this raises EventPointsChanged with true as its second argument. Every score change
    /// made through AddPoints or UsePornoPoints goes through here.
    /// </summary>
    public int Points
    {
        get { return _points; }
        set { _points = value; if (EventPointsChanged != null) EventPointsChanged (Points, true); }
    }

    /// <summary>
    /// Shares the same backing score as Points. It differs only in passing false as the event's
    /// second argument.
    /// </summary>
    public int PointsNoAnim
    {
        get { return _points; }
        set { _points = value; if (EventPointsChanged != null) EventPointsChanged (Points, false); }
    }
   
   
    /// <summary>
    /// The lowest player health seen this stage, in the 0..1 range. EvHealthChanged lowers it, and
    /// EvGameOver forces it to 0.
    /// </summary>
    public float MinimalShield01
    {
        get { return m_fMinimalShield01; }
    }

    //--- Events ---
    public static Action<int, bool> EventPointsChanged;
    public static Action<int> EventLivesChanged;
    public static Action EventGameOver;
    public static Action EventGameCompleted;
    public static Action EventStartGame;
    public static Action EventQuitGame;
    public static System.Action EventBossDestroyed;
    public static Action EventDelayedGameCompletedStarted;
    /// <summary>
    /// The arguments are the current level's lower threshold, the counter value, the next threshold
    /// and the level index.
    /// </summary>
    public static Action<int,int,int,int> EventPornoPointsChanged;
    
    public static System.Action<int> EventAddPoints = null;
    /// <summary>
    /// Receives destroyed units and total units, sent after each enemy kill.
    /// </summary>
    public static event System.Action<int, int> EventNumDestroyedObjectsChanged;
    public static System.Action EventEndlessLap;

    public int CollectedPornoPoints
    {
        get { return m_nPornoExtraPoints; }
        set { m_nPornoExtraPoints = value; }
    }
    
    private int PornoPoints
    {
        get { return _porno_points; }
        set { _porno_points = value; }
    }

    /// <summary>
    /// Reads porno_points_levels at the current level index. Level 3, for example, gives 60.
    /// </summary>
    private int PornoPointsRangeMin
    {
        get { return porno_points_levels[porno_points_level]; }
    }
    
    /// <summary>
    /// Reads the next entry along: level 3 gives 100. The highest level index is 10, so this
    /// reaches index 11, which is inside the 13-entry table.
    /// </summary>
    private int PornoPointsRangeMax
    {
        get { return porno_points_levels[porno_points_level + 1]; }
    }

    //--- Singleton ---
    public static Stage singleton;

    /// <summary>
    /// Which of these four values is used depends on GameSettings.SelectedDifficulty; see
    /// DurabitiltyMultiplier.
    /// </summary>
    public float _DurabilityMultiplierNormal = 1.0f;
    public float _DurabilityMultiplierHard = 1.0f;
    public float _DurabilityMultiplierInsane = 1.0f;
    public float _DurabilityMultiplierNightmare = 1.0f;
    public float _BulletsSpeedMultipier = 1.0f;

    public Transform _GameCamera; // we need it to have parent for spawned ship

    public bool _EnableWeapons = true;

    /// <summary>
    /// Scales _DistanceBonusScore by how far the camera has moved from its start toward LevelEnder,
    /// clamped to 0..1. Example: a 1000 bonus, a stage distance of 500 and a camera that has moved
    /// 250 gives 0.5, so 500. When the stage distance is zero or negative, the result is 0.
    /// </summary>
    public int DistanceBonusScore
    {
        get
        {
            int bonus_score = 0;

            if (m_fStageDistance > 0.0f)
            {
                // When there is no LevelEnder, Awake sets the distance to 5e7. That keeps this
                // fraction, and so the bonus, close to zero.
                float distance01 = Mathf.Clamp01((_GameCamera.position.z - m_vStageStartPosition.z) / m_fStageDistance);
                bonus_score = Mathf.RoundToInt(distance01 * _DistanceBonusScore);
            }

            return bonus_score;
        }
    }

    public int _DistanceBonusScore = 0;

    //--- Level ---
    public bool _BonusStage = false;
    /// <summary>
    /// Static, so its value is shared by every Stage and is not reset when the scene reloads.
    /// </summary>
    public static bool _IntroStage = false;
    
    //--- Stats ---
    public int _Stats_StarsCollected = 0;
    [HideInInspector] public int _Stats_ShotsFired = 0;
    [HideInInspector] public int _Stats_ShotsMissed = 0;
    public int _Stats_HumanRescued = 0;
    public int _Stats_UnitsDestroyed = 0;
    [HideInInspector] public int _Stats_WavesDestroyed = 0;
    public float _Stats_GameTime = 0;
    [HideInInspector] public bool _Stats_ShipTookDamage = false;

    public int _Stats_UnitsTotal = 0;
    public int _Stats_StarsTotal = 0;
    public int _Stats_HumansTotal = 0;
    public int _Stats_WavesTotal = 0;

    public int Lifes
    {
        get { return _lifes; }
        set { _lifes = value; }
    }

    /// <summary>
    /// Holds level indices (1..10) that AddPornoPoints queued and UsePornoPoints has not consumed
    /// yet. ResetPornoPoints clears it.
    /// </summary>
    private System.Collections.Queue porno_popup_queue = new System.Collections.Queue();

    public Wave[] FinalBossLevelEnder;
    public GameObject LevelEnder;

    public GameObject[] PornoPopups;

    public GameObject PixelGameOver;
    public GameObject PixelStageCompleted;
    
    public GameObject _SfxPornoPointsLost;
    
    public bool _Endless;

    bool bossDestroyed;
    int _points;
    int _porno_points;
    int m_nPornoExtraPoints = 0;

    int _lifes;
    /// <summary>
    /// How much of the distance bonus has already been added to _points. UpdateDistanceBonus pays
    /// out only the difference.
    /// </summary>
    int m_nCurrentDistanceBonusScore = 0;
    /// <summary>
    /// Seeded in Awake from the "Wave" object's children. After that, the enemy spawn and kill
    /// events keep it up to date.
    /// </summary>
    List<Enemy> _hostile_list;
    List<Bonus> _bonus_list;

    /// <summary>
    /// Intro until a start dialog fires EvStartGame. Many checks below depend on this value,
    /// including the early return in ResetPornoPoints.
    /// </summary>
    protected eStageState stage_state = eStageState.Intro;
    Vector3 m_vStageStartPosition;
    float m_fStageDistance = 0.0f;
    /// <summary>
    /// The most recent end-of-stage effect object. EvHideScene detaches it from the camera.
    /// </summary>
    GameObject m_PixelMissionEnd;
    int porno_points_level;
    /// <summary>
    /// Counter thresholds, one per level. Entry n is the lower bound for level n, and entry n+1 is
    /// the upper bound. The values from 10 to 1000 match the cases in AddPornoPoints.
    /// </summary>
    int[] porno_points_levels = new int[]
    {
        0,
        10,
        30,
        60,
        100,
        150,
        210,
        270,
        340,
        440,
        1000,
        10000,
        10000000
    };

    float m_fMinimalShield01 = 1.0f;
    
    /// <summary>
    /// Indexed by level through getPornoName. Level 1 maps to "NICE", and so on up to index 11.
    /// </summary>
    private string[] porno_levels_names = new string[] {
        string.Empty,
        "NICE", 
        "GOOD", 
        "GREAT",
        "EXCELLENT",
        "WONDERFUL",
        "SUPERB",
        "GODLIKE",
        "FUNKY",
        "FANTASTIC",
        "DOMINATING",
        "EMPTY"
    };

    public enum eStageState
    {
        Intro,
        Game,
        Pause,
        GameOver,
        GameCompleted,
    };

    public float LevelEnderDelay = 5.0f;

    /// <summary>
    /// Selects the per-difficulty inspector value. Any difficulty not listed below leaves the
    /// result at 0.
    /// </summary>
    public float DurabitiltyMultiplier
    {
        get
        {
            float mult = 0.0f;
            switch (GameSettings.SelectedDifficulty)
            {
                case EGameDifficulty.Default:
                    {
                        mult = _DurabilityMultiplierNormal;
                    }
                    break;

                case EGameDifficulty.Hard:
                    {
                        mult = _DurabilityMultiplierHard;
                    }
                    break;

                 case EGameDifficulty.Insane:
                    {
                        mult = _DurabilityMultiplierInsane;
                    }
                    break;

                case EGameDifficulty.Nightmare:
                    {
                        mult = _DurabilityMultiplierNightmare;
                    }
                    break;
            }

            return mult;
        }
    }
    
    void dupa(bool a, string b)
    {
        print("a = " + a + " b = " + b);
    }
    
    /// <summary>
    /// Runs before Start and before the start dialogs can fire. This is why the ship, the enemy
    /// list and the event subscriptions are ready before gameplay begins.
    /// </summary>
    protected virtual void Awake()
    {
        singleton = this;
        
        WaveLooper._FireRateLerp = 0.0f;

        if (QualityManager._Selected == null)
        {
            Application.targetFrameRate = 60;
        }
        // The ship prefab's name ends in SelectedShip + 1, so ship index 0 loads PlayerShip1.
        GameObject ship_prefab = Resources.Load("PlayerShips/PlayerShip" + (GameSettings.SelectedShip + 1).ToString()) as GameObject;
        GameObject ship = Instantiate(ship_prefab) as GameObject;
        GameCamera cam_component = _GameCamera.gameObject.GetComponent<GameCamera>();      
        // The ship goes under the camera's pivot when the camera has a GameCamera component, and
        // otherwise directly under the camera transform. Either way it moves with the camera.
        if (cam_component)
        {  
            ship.transform.parent = cam_component._Pivot;
        }
        else
        {
            ship.transform.parent = _GameCamera;
        }

        m_vStageStartPosition = _GameCamera.position;
        if (LevelEnder != null)
        {
            m_fStageDistance = LevelEnder.transform.position.z - m_vStageStartPosition.z;
        }
        else
        {
            m_fStageDistance = 5e7f;
        }
        // The prefab's local position and rotation are copied after parenting, so they become
        // offsets relative to the camera rather than world coordinates.
        ship.transform.localPosition = ship_prefab.transform.localPosition;
        ship.transform.localRotation = ship_prefab.transform.localRotation;
                
        GameObject wave = GameObject.Find("Wave");
        if (wave)
        {
            Enemy[] temp = wave.GetComponentsInChildren<Enemy>();
            _hostile_list = new List<Enemy>(temp);
        }
        else
        {
            _hostile_list = new List<Enemy>();
        }

        _bonus_list = new List<Bonus>();

        // Static events keep a reference to this instance. OnDestroy removes exactly this set of
        // handlers so that a destroyed stage is not called later.
        BonusStar.EventStarCollected += EvCollectedStar;
        BonusLife.EventLifeCollected += EvCollectedLife;
        Enemy.onSpawnedEvent += OnEnemySpawned;
        Enemy.onKilledEvent += OnEnemyKilled;
        Player.EventHealthChanged += EvHealthChanged;
        Player.EventShipTookDamage += EvShipTookDamage;
        Bonus.EventCreated += OnBonusSpawned;
        Bonus.EventDestroyed += OnBonusDestroyed;
        DialogQuitStage.EventQuitStage += EvQuitStage;

        gameObject.AddComponent<GameNews>();
        
        Shader.WarmupAllShaders();
        if (TSingleton<QualityManager>.IsSingletonCreated)
        {
            TSingleton<QualityManager>.singleton.CacheShaders();
        }
    }

    /// <summary>
    /// If EvShipTookDamage has already removed itself, removing it again here does nothing, because
    /// removing a delegate that is absent is a no-op in C#.
    /// </summary>
    protected virtual void OnDestroy()
    {
        BonusStar.EventStarCollected -= EvCollectedStar;
        BonusLife.EventLifeCollected -= EvCollectedLife;        
        Enemy.onSpawnedEvent -= OnEnemySpawned;
        Enemy.onKilledEvent -= OnEnemyKilled;
        Player.EventHealthChanged -= EvHealthChanged;
        Player.EventShipTookDamage -= EvShipTookDamage;
        Bonus.EventCreated -= OnBonusSpawned;
        Bonus.EventDestroyed -= OnBonusDestroyed;
        DialogQuitStage.EventQuitStage -= EvQuitStage;
    }

    /// <summary>
    /// Setting Points raises EventPointsChanged, so listeners start from 0. The player gets one
    /// life by default, and EvCollectedLife can add more.
    /// </summary>
    void Start()
    {        
        Points = 0;
        Lifes = 1;

        Bullet.speedMultiplier = 0.75f;
        m_fMinimalShield01 = 1.0f;
        
        if(GoogleAnalytics.instance != null)
        {
			GoogleAnalytics.instance.LogScreen(GameSettings.SelectedStageName + " " + GameSettings.SelectedDifficulty);
        }
    }

    void OnEnemySpawned(Enemy enemy)
    {
        _hostile_list.Add(enemy);
    }

    /// <summary>
    /// Stats count only enemies without ignoreStats, but points are added for every kill.
    /// </summary>
    void OnEnemyKilled(Enemy enemy)
    {
        _hostile_list.Remove(enemy);
        if (enemy.ignoreStats == false)
        {
            _Stats_UnitsDestroyed++;
        }
        AddPoints(enemy.points);

        if (EventNumDestroyedObjectsChanged != null)
        {
            EventNumDestroyedObjectsChanged(_Stats_UnitsDestroyed, _Stats_UnitsTotal);
        }
        
        // A bonus stage completes once destroyed units reach the total from CalculateStatistics.
        // The state check stops GameCompleted from being scheduled twice.
        if (_BonusStage)
        {
            if (_Stats_UnitsDestroyed >= _Stats_UnitsTotal && 
                stage_state != eStageState.GameCompleted && 
                stage_state != eStageState.GameOver)
            {
                GameCompleted();
            }
        }
    }

    /// <summary>
    /// Keeps the minimum health seen. Example: starting at 1.0, a change to 0.4 sets it to 0.4, and
    /// a later 0.8 leaves it at 0.4.
    /// </summary>
    void EvHealthChanged(float fHealth01)
    {
        m_fMinimalShield01 = Mathf.Clamp01(Mathf.Min(m_fMinimalShield01, fHealth01));
    }

    /// <summary>
    /// Unsubscribes itself after the first hit, so the flag is set once and the handler does not
    /// run again this stage.
    /// </summary>
    void EvShipTookDamage()
    {
        _Stats_ShipTookDamage = true;         
        Player.EventShipTookDamage -= EvShipTookDamage;
    }

    /// <summary>
    /// ToArray returns a copy, so callers can iterate it while enemies are added or removed.
    /// </summary>
    public Enemy[] GetEnemyUnits()
    {
        return _hostile_list.ToArray();
    }

    /// <summary>
    /// Returns the live list itself. Changing it changes what the stage tracks.
    /// </summary>
    public List<Enemy> GetEnemyUnitsList()
    {
        return _hostile_list;
    }

    void OnBonusSpawned(Bonus bonus)
    {
        _bonus_list.Add(bonus);
    }

    void OnBonusDestroyed(Bonus bonus)
    {
        _bonus_list.Remove(bonus);
    }

    /// <summary>
    /// A bonus counts only if its type matches and its position is inside the camera frustum. A
    /// matching bonus off-screen returns false.
    /// </summary>
    public bool IsBonusOnScene(eBonusType type)
    {
        foreach (Bonus b in _bonus_list)
        {
            if (b.Type == type && GameCamera.singleton.IsInsideFrustrum(b.transform.position, 0.0f, false))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// These handlers are tied to enable and disable, whereas the gameplay handlers are tied to
    /// Awake and OnDestroy.
    /// </summary>
    void OnEnable()
    {
        Player.EventPlayerDestroyed += onPlayerDestroyed;
        DialogSelectStage.EventStartStage += EvStartGame;
        DialogEquipShip.EventStartStagePressed += EvStartGame;
        DialogQuitStage.EventQuitStage += EvResetPornoPoints;
        DialogQuitStage.EventRestartStage += EvResetPornoPoints;
    }

    void OnDisable()
    {
        Player.EventPlayerDestroyed -= onPlayerDestroyed;
        DialogEquipShip.EventStartStagePressed -= EvStartGame;
        DialogSelectStage.EventStartStage -= EvStartGame;
        DialogQuitStage.EventQuitStage -= EvResetPornoPoints;
        DialogQuitStage.EventRestartStage -= EvResetPornoPoints;
    }

    /// <summary>
    /// The distance bonus is updated in every state, including Intro and after completion. The boss
    /// and level-end checks run only during Game.
    /// </summary>
    void Update()
    {
        if (_DistanceBonusScore > 0)
        {
            UpdateDistanceBonus(DistanceBonusScore);
        }

		if ( stage_state == eStageState.Game )
        {
            _Stats_GameTime += Time.deltaTime;

            bool allWavesDestroyed = false;
            // Phase one waits until every non-null wave in FinalBossLevelEnder reports destroyed.
            // A null or empty array counts as destroyed on the first Game frame.
            if (bossDestroyed == false) {
                if (FinalBossLevelEnder != null) {
                    bool allDestroyed = true;
                    foreach (Wave funnyWave in FinalBossLevelEnder) {
                        if (funnyWave != null) {
                            allDestroyed &= funnyWave.isWaveDestroyed();
                        }
                    }
                    allWavesDestroyed = allDestroyed;
                } else {
                    allWavesDestroyed = true;
                }
                if (allWavesDestroyed) {
                    bossDestroyed = true;

                    if (EventBossDestroyed != null) {
                        EventBossDestroyed ();
                    }
                }
            } else if((LevelEnder != null) && (LevelEnder.activeInHierarchy)) {
                if (GameCamera.singleton.Position.z >= LevelEnder.transform.position.z)
                {
                    GameCompleted();
                }
            }
        }
    }

    /// <summary>
    /// Pays the bonus in steps of at least 100, except when the full amount is reached. Example
    /// with a total of 1000: a value of 50 adds nothing, and a value of 130 adds 130. Once the
    /// value reaches 1000, the remainder is added. From then on this branch runs on every call and
    /// adds whatever difference is left.
    /// </summary>
    void UpdateDistanceBonus(int nBonusScore)
    {
        int score = Mathf.FloorToInt(nBonusScore - m_nCurrentDistanceBonusScore);
        if (score >= 100 || nBonusScore >= _DistanceBonusScore)
        {
            nBonusScore = Mathf.Max(nBonusScore, _DistanceBonusScore);
            // Writes _points directly and sends false as the event flag, skipping the Points
            // setter.
            _points += score;
            if (EventPointsChanged != null) EventPointsChanged(_points, false);
            m_nCurrentDistanceBonusScore += score;
        }
    }

    /// <summary>
    /// Adds to the score the same way as the distance bonus: the event is sent with false and
    /// EventAddPoints is not raised.
    /// </summary>
    public void UpdateTimePoints(int points)
    {
        _points += points;          
        if (EventPointsChanged != null) EventPointsChanged(_points, false);
    }

    void onPlayerDestroyed()
    {
        // Any death cancels a pending delayed completion, even when lives remain.
        CancelInvoke("_FireDelayedGameCompleted");
        Lifes--;

        if (EventLivesChanged != null) EventLivesChanged(Lifes);

        if (Lifes == 0)
        {
            EvGameOver();
        }
    }

    /// <summary>
    /// The totals must be counted before the state becomes Game. CalculateStatistics also
    /// randomises EnemyBox bonuses, so it should run once per start.
    /// </summary>
    void EvStartGame()
    {       
        CalculateStatistics();

        TSingleton<MissionsManager>.singleton.StartAllMissions();

        System.GC.Collect();

        stage_state = eStageState.Game;
        if (EventStartGame != null) EventStartGame();
    }

    void EvQuitStage()
    {
        stage_state = eStageState.GameOver;
        if (EventQuitGame != null) EventQuitGame();
    }

    /// <summary>
    /// Unsubscribes itself from the summary dialog, so it runs once for each subscription made by
    /// EvGameOver or _FireDelayedGameCompleted.
    /// </summary>
    void EvHideScene(string sDialogName)
    {
        TDialog dlg_mission_end = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
        dlg_mission_end.EvDialogEndShowing -= EvHideScene;

        if(m_PixelMissionEnd)
        {
            m_PixelMissionEnd.transform.parent = null;
        }

        GameCamera.singleton.EnableCameras(false, true);
    }

    /// <summary>
    /// ResetPornoPoints returns early unless the state is Game, so it has to run before stage_state
    /// is set to GameOver below.
    /// </summary>
    public virtual void EvGameOver()
    {
        SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
        
        ResetPornoPoints();

        m_fMinimalShield01 = 0.0f;
        // False marks the stage as failed, which adds the failed-stage entry to the sent
        // statistics.
        SendStatisticsToHeroku(false);

        if (EventGameOver != null) EventGameOver();
        
        FireGameOver();
        
        stage_state = eStageState.GameOver;
        GameStatistics.StagesFailed++;
        
        TDialog dlg_mission_end = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
        // Once the summary dialog finishes showing, EvHideScene detaches the game-over effect and
        // turns the cameras off.
        dlg_mission_end.EvDialogEndShowing += EvHideScene;
    }

    void EvEndAnimFlyIntoStage()
    {
        stage_state = eStageState.Game;
    }


    /// <summary>
    /// Setting the state to GameCompleted stops the Update checks. isStarted stays true during the
    /// delay.
    /// </summary>
    void GameCompleted()
    {
        Invoke("_FireDelayedGameCompleted", LevelEnderDelay);
        stage_state = eStageState.GameCompleted;

        if (EventDelayedGameCompletedStarted != null) EventDelayedGameCompletedStarted();
    }

    /// <summary>
    /// Invoked LevelEnderDelay seconds after GameCompleted, unless onPlayerDestroyed cancels it
    /// first. Passing the full total to UpdateDistanceBonus pays whatever distance bonus is still
    /// owed before completion is recorded.
    /// </summary>
    void _FireDelayedGameCompleted()
    {
        if(_DistanceBonusScore > 0)
        {
            UpdateDistanceBonus(_DistanceBonusScore);
        }
        EvGameCompleted();
        
        TDialog dlg_mission_end = TSingleton<DialogManager>.singleton.GetDialog("DialogSummaryStage");
        dlg_mission_end.EvDialogEndShowing += EvHideScene;
    }

    /// <summary>
    /// Saves progress in cloud prefs. The keys are the stage-type prefix plus the stage number and
    /// a suffix, so stage 3 sets prefix + "3Status" to 2.
    /// </summary>
    void EvGameCompleted()
    {
        SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
        
        SendStatisticsToHeroku(true);

        int nCurrSelectedStage = GameSettings.SelectedStage;        
        if (nCurrSelectedStage == 1 && GameSettings.IsSelectedNormalStage) GameStatistics.Stage1Finished();
        string sStagePrefix = GameSettings.GetStageStatusPrefix(GameSettings.SelectedStageType);

        // Ads are enabled only when the selected stage number is greater than 0.
        IDAdsManager.AdsEnabled = nCurrSelectedStage > 0;
        
        if (GameSettings.IsSelectedNormalStage)
        {
            PlayerPrefsWrapper.SetIntCloud(sStagePrefix + nCurrSelectedStage + "Status", 2);
        }
        
        if (GameSettings.SelectedDifficulty == EGameDifficulty.Hard)
        {
            PlayerPrefsWrapper.SetIntCloud(sStagePrefix + nCurrSelectedStage + "HardCompleted", 1);
        }
        else if (GameSettings.SelectedDifficulty == EGameDifficulty.Insane)
        {            
            PlayerPrefsWrapper.SetIntCloud(sStagePrefix + nCurrSelectedStage + "InsaneCompleted", 1);
        }
        
        if (EventGameCompleted != null) EventGameCompleted();
        
        FireStageCompleted();
        WrecksManager.singleton.onLevelCompleted();

        // On the first completed stage ever, ads are skipped once for "StageSelector" before the
        // counter goes up.
        if (GameStatistics.StagesCompleted < 1)
        {
            IDAdsManager.SkipAds("StageSelector", 1);
        }
        GameStatistics.StagesCompleted++;
    }

    /// <summary>
    /// Goes through the Points setter, so EventPointsChanged fires with true. EventAddPoints then
    /// receives only the amount added.
    /// </summary>
    public void AddPoints(int new_points)
    {
        Points += new_points;

        if (EventAddPoints != null)
        {
            EventAddPoints(new_points);
        }
    }

    /// <summary>
    /// In a bonus stage the effect is parented to the camera pivot and takes the camera's rotation.
    /// Otherwise it is parented to the camera transform. In both cases it sits at the parent's
    /// origin.
    /// </summary>
    void FireStageCompleted()
    {
        GameObject pixel_obj = (GameObject)Instantiate(PixelStageCompleted);

        Transform pixel_tr = pixel_obj.transform;
        if (singleton._BonusStage)
        {
            pixel_tr.parent = GameCamera.singleton._Pivot;
            pixel_tr.rotation = GameCamera.singleton.Rotation;
        }
        else
        {
            pixel_tr.parent = GameCamera.singleton.transform;
        }
        
        pixel_tr.localPosition = Vector3.zero;

        m_PixelMissionEnd = pixel_obj;
    }

    void FireGameOver()
    {
        if (PixelGameOver)
        {
            GameObject pixel_obj = (GameObject)Instantiate(PixelGameOver);

            Transform pixel_tr = pixel_obj.transform;
            if (singleton._BonusStage)
            {
                pixel_tr.parent = GameCamera.singleton._Pivot;
                pixel_tr.rotation = GameCamera.singleton.Rotation;
            }
            else
            {
                pixel_tr.parent = GameCamera.singleton.transform;
            }

            pixel_tr.localPosition = Vector3.zero;

            m_PixelMissionEnd = pixel_obj;
        }
    }

    /// <summary>
    /// id is an index into PornoPopups. UsePornoPoints passes level minus one.
    /// </summary>
    void FirePornoPopup(int id)
    {
        GameObject pixel_obj = (GameObject)Instantiate(PornoPopups[id]);
        
        Transform pixel_tr = pixel_obj.transform;
        if (singleton._BonusStage)
        {
            pixel_tr.parent = GameCamera.singleton._Pivot;
            pixel_tr.rotation = GameCamera.singleton.Rotation;
        }
        else
        {
            pixel_tr.parent = GameCamera.singleton.transform;
        }

        pixel_tr.localPosition = Vector3.zero;
    }
    
    /// <summary>
    /// Raises the counter one step at a time so that no threshold is skipped. Each threshold from
    /// 10 to 1000 queues its level. Example: going from 9 to 12 queues level 1 once, at 10.
    /// </summary>
    public virtual void AddPornoPoints(int new_points)
    {
        for (; new_points > 0; new_points--) 
        {
            PornoPoints++;
            
            switch (PornoPoints)
            {
                case 10:
                    porno_popup_queue.Enqueue(1);
                    break;
                case 30:
                    porno_popup_queue.Enqueue(2);
                    break;
                case 60:
                    porno_popup_queue.Enqueue(3);
                    break;
                case 100:
                    porno_popup_queue.Enqueue(4);
                    break;
                case 150:
                    porno_popup_queue.Enqueue(5);
                    break;
                case 210:
                    porno_popup_queue.Enqueue(6);
                    break;
                case 270:
                    porno_popup_queue.Enqueue(7);
                    break;
                case 340:
                    porno_popup_queue.Enqueue(8);
                    break;
                case 440:
                    porno_popup_queue.Enqueue(9);
                    break;
                case 1000:
                    porno_popup_queue.Enqueue(10);
                    break;
            }

            if (EventPornoPointsChanged != null) 
            {
                // The level changes only in UsePornoPoints, so the reported value is clamped to
                // the current level's range. At level 0, with a counter of 12, the event reports
                // 0, 10, 10, 0.
                EventPornoPointsChanged(PornoPointsRangeMin, Mathf.Clamp(PornoPoints, PornoPointsRangeMin, PornoPointsRangeMax), PornoPointsRangeMax, porno_points_level);
            }
        }
    }
    
    /// <summary>
    /// Consumes the oldest queued level, makes it the current level, fires its popup and adds its
    /// score through Points. Example: level 3 adds 1000 and shows PornoPopups[2]. With nothing
    /// queued, nothing changes.
    /// </summary>
    public void UsePornoPoints()
    {
        if (porno_popup_queue.Count == 0) 
        {
            return ;
        }
        
        porno_points_level = (int)porno_popup_queue.Dequeue();
        int score = 0;
            
        switch (porno_points_level)
        {
            case 1:
                score = 100;
                FirePornoPopup(0);
                break;
            case 2:
                score = 500;
                FirePornoPopup(1);
                break;
            case 3:
                score = 1000;
                FirePornoPopup(2);
                break;
            case 4:
                score = 2000;
                FirePornoPopup(3);
                break;
            case 5:
                score = 5000;
                FirePornoPopup(4);
                break;
            case 6:
                score = 10000;
                FirePornoPopup(5);
                break;
            case 7:
                score = 20000;
                FirePornoPopup(6);
                break;
            case 8:
                score = 40000;
                FirePornoPopup(7);
                break;
            case 9:
                score = 80000;
                FirePornoPopup(8);
                break;
            case 10:
                score = 160000;
                FirePornoPopup(9);
                break;
        }  
                
        Points += score;
        CollectedPornoPoints += score;

        if (EventPornoPointsChanged != null) 
        {
            // This event sends the counter without clamping, unlike the one in AddPornoPoints.
            EventPornoPointsChanged(PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level);
        }
    }
    
    void EvResetPornoPoints()
    {
        ResetPornoPoints();
    }

    /// <summary>
    /// Has an effect only while the state is Game. It zeroes the counter and level, reports range
    /// 0..10, and drops any queued levels that were not cashed in.
    /// </summary>
    public virtual void ResetPornoPoints(bool bPlaySfx = false)
    {
        if(stage_state != eStageState.Game)
        {
            return;
        }

        // The sound plays only when asked for, when a level above 0 had been reached and when the
        // selected stage number is greater than 0.
        if (bPlaySfx && porno_points_level > 0 && GameSettings.SelectedStage > 0 && stage_state == eStageState.Game)
        {
            TSingleton<SfxManager>.singleton.Play(_SfxPornoPointsLost);
        }
                
        PornoPoints = 0;
        porno_points_level = 0;
        
        if (EventPornoPointsChanged != null) 
        {
            EventPornoPointsChanged(PornoPointsRangeMin, PornoPoints, PornoPointsRangeMax, porno_points_level);
        }
        
        porno_popup_queue.Clear();
    }

    /// <summary>
    /// Also true during the delay after completion, between GameCompleted and the delayed call.
    /// </summary>
    public bool isStarted()
    {
        return stage_state == eStageState.Game || stage_state == eStageState.GameCompleted;
    }

    public bool isGameCompleted()
    {
        return stage_state == eStageState.GameCompleted;
    }

    public bool isGameOver()
    {
        return stage_state == eStageState.GameOver;
    }


    /// <summary>
    /// Recomputes the totals from the objects in the scene. Each wave adds EnemiesNo units and
    /// EnemiesNo times its prefab's GetStartNo stars. A boss prefab also adds GetHealthStartNo plus
    /// the stars of its child enemies, excluding the prefab's own Enemy.
    /// </summary>
    void CalculateStatistics()
    {
        Wave[] waves = (Wave[])FindObjectsOfType(typeof(Wave));
        Enemy[] units = (Enemy[])FindObjectsOfType(typeof(Enemy));
        Human[] humans = (Human[])FindObjectsOfType(typeof(Human));
        StarsGenerator[] stars = (StarsGenerator[])FindObjectsOfType(typeof(StarsGenerator));

        _Stats_HumansTotal = 0;
        _Stats_UnitsTotal = 0;
        _Stats_StarsTotal = 0;
        _Stats_WavesTotal = 0;

        for (int h = 0; h != humans.Length; h++)
        {
            _Stats_HumansTotal += humans[h].ignoreStats ? 0 : 1;
        }

        for (int w = 0; w != waves.Length; w++)
        {
            int nEnemiesNo = waves[w].EnemiesNo;
            Enemy enemy = waves[w].EnemyPrefab.GetComponent<Enemy>();

            if (enemy.ignoreStats == false)
            {
                _Stats_UnitsTotal += nEnemiesNo;
            }
            _Stats_StarsTotal += nEnemiesNo * enemy.GetStartNo();
            
            Boss boss = enemy.GetComponent<Boss>();
            if (boss)
            {
                _Stats_StarsTotal += boss.GetHealthStartNo();
                
                Enemy[] enemies = boss.gameObject.GetComponentsInChildren<Enemy>(true);
                for (int i = 0; i != enemies.Length; i++)
                {
                    if (enemies[i] != enemy)
                    {
                        _Stats_StarsTotal += enemies[i].GetStartNo();
                    }
                }
            }
        }

        // Enemies placed in the scene each count once. The exact type check means only EnemyBox
        // itself is randomised, not its subclasses.
        for (int u = 0; u != units.Length; u++)
        {
            Enemy enemy = units[u].GetComponent<Enemy>();
            
            if (enemy.GetType() == typeof(EnemyBox))
            {
                EnemyBox box = (EnemyBox)enemy;
                box.RandomizeBonus();
            }

            if (enemy.ignoreStats == false)
            {
                _Stats_UnitsTotal++;
            }
            _Stats_StarsTotal += enemy.GetStartNo();
        }

        for (int s = 0; s != stars.Length; s++)
        {
            _Stats_StarsTotal += stars[s].GetStartNo();
        }
        _Stats_WavesTotal = waves.Length;
    }

    /// <summary>
    /// Raises the star total after CalculateStatistics has set it.
    /// </summary>
    public void AddExtraStageStars(int num)
    {
        _Stats_StarsTotal += num;
    }

    /// <summary>
    /// A Star counts as 1 collected star and a Star2x as 5. Points are added for any type.
    /// </summary>
    void EvCollectedStar(BonusStar coStar)
    {
        if (coStar.Type == eBonusType.Star)
        {
            _Stats_StarsCollected++;
        }

        if (coStar.Type == eBonusType.Star2x)
        {
            _Stats_StarsCollected += 5;
        }

        AddPoints(coStar.Points);
    }

    void EvCollectedLife(BonusLife coBonus)
    {
        Lifes += coBonus.Lifes;
    }

    /// <summary>
    /// Only non-zero stats are added, and game time is rounded to whole seconds. A failed stage
    /// also gets "PL_S" plus the stage number set to "1". The table is encoded with Json.encode and
    /// sent only if the HerokuStatistics singleton exists.
    /// </summary>
    void SendStatisticsToHeroku(bool levelComplete)
    {        
        Hashtable jsonStats = new Hashtable();

        if (_Stats_StarsCollected > 0)
        {
            jsonStats.Add("SC", _Stats_StarsCollected.ToString());
        }

        if (_Stats_HumanRescued > 0)
        {
            jsonStats.Add("HR", _Stats_HumanRescued.ToString());
        }

        if (_Stats_UnitsDestroyed > 0)
        {
            jsonStats.Add("UD", _Stats_UnitsDestroyed.ToString());
        }

        if (_Stats_GameTime > 0.0f)
        {
            jsonStats.Add("GT", Mathf.RoundToInt(_Stats_GameTime).ToString());
        }

        if (levelComplete == false)
        {
            jsonStats.Add("PL_S" + GameSettings.SelectedStage, "1");
        }

        if (null != HerokuStatistics.singleton) {
            HerokuStatistics.singleton.SendStats (Json.encode (jsonStats));
        }
    }
    
    /// <summary>
    /// Throws for any level outside 0..11.
    /// </summary>
    public string getPornoName(int level)
    {
        return porno_levels_names[level];
    }

    /// <summary>
    /// Copies CurrentNumCollectedStarsNotSafe into CurrentNumCollectedStars whenever the
    /// application is paused, the same step done on game over and on completion.
    /// </summary>
    public void OnApplicationPause(bool bPause)
    {
        if(bPause)
        {
            SaveGame.CurrentNumCollectedStars = SaveGame.CurrentNumCollectedStarsNotSafe;
        }
    }
    
    /// <summary>
    /// Offered from the component's context menu in the editor. It repeats the star count once for
    /// each of the four difficulties.
    /// </summary>
    [ContextMenu("Debug Stars Num")]
    private void DebugStatistics()
    {
        DebugDifficultyMode(EGameDifficulty.Default);
        DebugDifficultyMode(EGameDifficulty.Hard);
        DebugDifficultyMode(EGameDifficulty.Insane);
        DebugDifficultyMode(EGameDifficulty.Nightmare);
    }

    /// <summary>
    /// The local variables share names with the stage's stat fields and hide them, so the fields
    /// are not changed. Stars are scaled by the difficulty's starsMultiplier, and boss health stars
    /// by that difficulty's durability value.
    /// </summary>
    void DebugDifficultyMode(EGameDifficulty mode)
    {
        Wave[] waves = (Wave[])FindObjectsOfType(typeof(Wave));
        Enemy[] units = (Enemy[])FindObjectsOfType(typeof(Enemy));
        Human[] humans = (Human[])FindObjectsOfType(typeof(Human));
        StarsGenerator[] stars = (StarsGenerator[])FindObjectsOfType(typeof(StarsGenerator));
        GlobalGameData gameData = (GlobalGameData)FindObjectOfType(typeof(GlobalGameData));
        DifficultyLevel difficulty = gameData.GetDifficultyLevel(mode);
        int _Stats_HumansTotal = 0;
        int _Stats_UnitsTotal = 0;
        int _Stats_StarsTotal = 0;
        int _Stats_FirelineStars = 0;

        float starsMultiplier = difficulty.starsMultiplier;
        float durabilityMultilier = 1.0f;
        switch (mode)
        {
        case EGameDifficulty.Default:
            {
                durabilityMultilier = _DurabilityMultiplierNormal;
            }
            break;
            
        case EGameDifficulty.Hard:
            {
                durabilityMultilier = _DurabilityMultiplierHard;
            }
            break;
            
        case EGameDifficulty.Insane:
            {
                durabilityMultilier = _DurabilityMultiplierInsane;
            }
            break;
            
        case EGameDifficulty.Nightmare:
            {
                durabilityMultilier = _DurabilityMultiplierNightmare;
            }
            break;
        }

        for (int h = 0; h != humans.Length; h++)
        {
            _Stats_HumansTotal += humans[h].ignoreStats ? 0 : 1;
        }

        for (int w = 0; w != waves.Length; w++)
        {
            int nEnemiesNo = waves[w].EnemiesNo;
            Enemy enemy = waves[w].EnemyPrefab.GetComponent<Enemy>();
            if (enemy.ignoreStats == false)
            {
                _Stats_UnitsTotal += nEnemiesNo;
            }
            _Stats_StarsTotal += nEnemiesNo * enemy.DebugGetStartNo(starsMultiplier);

            Boss boss = enemy.GetComponent<Boss>();
            if (boss)
            {
                _Stats_StarsTotal += boss.DebugGetHealthStartNo(durabilityMultilier);

                Enemy[] enemies = boss.gameObject.GetComponentsInChildren<Enemy>(true);
                for (int i = 0; i != enemies.Length; i++)
                {
                    if (enemies[i] != enemy)
                    {
                        _Stats_StarsTotal += enemies[i].DebugGetStartNo(starsMultiplier);
                    }
                }
            }
        }

        for (int u = 0; u != units.Length; u++)
        {
            Enemy enemy = units[u].GetComponent<Enemy>();
            if (enemy.ignoreStats == false)
            {
                _Stats_UnitsTotal++;
            }

            // An EnemyBox is not added to the main star total. If any of its bonus slots is a
            // Star, the box's star count is added once to _Stats_FirelineStars.
            if (enemy.GetType() == typeof(EnemyBox))
            {
                EnemyBox box = (EnemyBox)enemy;
                foreach (EnemyBox.BonusSlot bonus_slot in box.bonusList)
                {
                    if (bonus_slot.bonusType == eBonusType.Star)
                    {
                        _Stats_FirelineStars += box.DebugGetStartNo(starsMultiplier);
                        break;
                    }
                }

            }
            else
            {
                _Stats_StarsTotal += enemy.DebugGetStartNo(starsMultiplier);
            }
        }

        for (int s = 0; s != stars.Length; s++)
        {
            _Stats_StarsTotal += stars[s].DebugGetStartNo(starsMultiplier);
        }
    }

	/// <summary>
	/// Raises EventEndlessLap only when _Endless is set. Otherwise the call does nothing.
	/// </summary>
	public void EndlessLoop()
	{
		if (_Endless) 
		{
			if(EventEndlessLap != null)
			{
                EventEndlessLap();
			}
		}
	}
}
