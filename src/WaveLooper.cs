/*
 * Makes a finite stage play endlessly. Start records the stage length and collects the child Wave
 * transforms. It also turns each child human, box, cannon and star generator into a hidden
 * template copy, queuing the originals as garbage. Every two seconds, CheckWaves moves waves that
 * fell behind the camera forward by one stage length and destroys garbage behind it. On each
 * Stage.EventEndlessLap, OnLap raises difficulty values and spawns fresh copies of the templates
 * one stage further ahead. With _BezStrzelania set, Update also awards _PunktowNaSekunde points
 * once per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveLooper : MonoBehaviour {

    public MapLooper _Map;
    public Transform _CameraPivot;
    float level_length = 0;
    /// <summary>
    /// Transforms of the Wave children found in Start. They are moved forward in place rather than
    /// recreated.
    /// </summary>
    List<Transform> waves = new List<Transform>();
    /// <summary>
    /// Originals and spawned copies, each destroyed once it is more than 20 units behind the camera
    /// pivot.
    /// </summary>
    List<GameObject> garbage = new List<GameObject>();

    public GameObject[] humans = null;
    public GameObject[] boxy = null;
    public GameObject[] towers = null;
    public GameObject[] star_generators = null;

    public bool _BezStrzelania = false;
    public int _PunktowNaSekunde = 0;
    float points_timer = 0;

    public float _DurabilityMultiplierNormalInc = 1.0f;
    public float _BulletsSpeedMultipierInc = 0.5f;
    public float _ScrollInc = 0.1f;
    public float _DamageMultiplierInc = 1.0f;
    public float _AggressivityScaleInc = 0.1f;
    public float _ScoreMultiplierInc = 1.0f;
    public float _StarsMultiplierInc = 1.0f;

    //jest to licznik intensywnosci wrogu
    static public float _FireRateLerp = 0;
    /// <summary>
    /// Receives _FireRateLerp after each lap's increase.
    /// </summary>
    static public event System.Action<float> FireRateChangedEvent;

    //----------------------------------------------------------------------------
    //
    // Unity Function Interface
    //
    //---------------------------------------------------------------------------
    void Start () {

        // _FireRateLerp is static, so it is reset here for each new stage.
        _FireRateLerp = 0;

        level_length = _Map.GetEndlessStageLength();
        // Passing false skips inactive children, so disabled objects are neither looped nor used
        // as templates.
        Wave[] _waves = GetComponentsInChildren<Wave>(false);
        for(int i=0; i!=_waves.Length;i++){
            waves.Add(_waves[i].transform);
        }

        List<GameObject> tmp = new List<GameObject>();

        Human[] _humans = GetComponentsInChildren<Human>(false);
        for(int i=0; i!=_humans.Length;i++){
            // The copy is deactivated, renamed with a _source suffix and kept as the template for
            // later laps. The original stays in play for the first lap and is queued in garbage.
            GameObject go = (GameObject)Instantiate( _humans[i].gameObject);
            go.name = _humans[i].gameObject.name + "_source";
            go.SetActive(false);
            tmp.Add(go);
            garbage.Add(_humans[i].gameObject);
        }
        humans = tmp.ToArray();
        // The temporary list is reused for each category.
        tmp.Clear();

        EnemyBox[] _boxes = GetComponentsInChildren<EnemyBox>(false);
        for(int i=0; i!=_boxes.Length;i++){
            GameObject go = (GameObject)Instantiate( _boxes[i].gameObject);
            go.name = _boxes[i].gameObject.name + "_source";
            go.SetActive(false);
            tmp.Add(go);
            garbage.Add(_boxes[i].gameObject);
        }
        boxy = tmp.ToArray();
        tmp.Clear();

        EnemyCannon[] _towers = GetComponentsInChildren<EnemyCannon>(false);
        for(int i=0; i!=_towers.Length;i++){
            GameObject go = (GameObject)Instantiate( _towers[i].gameObject);
            go.name = _towers[i].gameObject.name + "_source";
            go.SetActive(false);
            tmp.Add(go);
            garbage.Add(_towers[i].gameObject);
        }
        towers = tmp.ToArray();
        tmp.Clear();

        StarsGenerator[] _stars_generators = GetComponentsInChildren<StarsGenerator>(false);
        for(int i=0; i!=_stars_generators.Length;i++){
            GameObject go = (GameObject)Instantiate( _stars_generators[i].gameObject);
            go.name = _stars_generators[i].gameObject.name + "_source";
            go.SetActive(false);
            tmp.Add(go);
            garbage.Add(_stars_generators[i].gameObject);
        }
        star_generators = tmp.ToArray();

        Stage.EventEndlessLap += OnLap;
        // CheckWaves first runs after 1 s and then every 2 s.
        InvokeRepeating("CheckWaves", 1.0f, 2.0f );
        Player.singleton._BezStrzelania = _BezStrzelania;
    }

    private void OnDisable() {
        Stage.EventEndlessLap -= OnLap;
    }

    void Update()
    {
        if( _BezStrzelania && !Stage.singleton.isGameOver() )
        {
            points_timer += Time.deltaTime;
            // Resetting to 0 instead of subtracting 1 drops any surplus beyond a second.
            if( points_timer >= 1.0f )
            {
                Stage.singleton.UpdateTimePoints(_PunktowNaSekunde);
                points_timer = 0;
            }
        }
    }

    void CheckWaves()
    {
        for(int i=0; i!=waves.Count; i++)
        {
            float dist = waves[i].position.z - _CameraPivot.position.z;
            // A wave more than 20 units behind the pivot jumps one stage length ahead, and Reset
            // restores its state.
            if( dist < -20.0f)
            {
                waves[i].Translate(0, 0, level_length);
                Wave wave = waves[i].GetComponent<Wave>();
                if( wave != null )
                {
                    wave.Reset();
                }
            }
        }

        // Destroyed entries, which compare equal to null, are removed first so the distance pass
        // never reads their transform.
        for(int i= garbage.Count - 1; i >= 0; -- i)
        {
            if( garbage[i] == null )
            {
                garbage.RemoveAt(i);
            }
        }

        for(int i= garbage.Count - 1; i >= 0; -- i)
        {
            float dist = garbage[i].transform.position.z - _CameraPivot.position.z;
            if( dist < -20.0f)
            {
                Object.Destroy(garbage[i]);
                garbage.RemoveAt(i);
            }
        }
    }

    void OnLap()
    {
        print("OnLap");

        // Each lap adds the configured increments to these values, so they keep rising. Fire rate
        // is the exception, because _FireRateLerp is clamped at 1.
        Stage.singleton._DurabilityMultiplierNormal += _DurabilityMultiplierNormalInc;
        Stage.singleton._BulletsSpeedMultipier += _BulletsSpeedMultipierInc;
        GameCamera.singleton.AddScrollSpeed(_ScrollInc);

        TSingleton<GlobalGameData>.singleton.difficultyNormal.damageMultiplier += _DamageMultiplierInc;
        _FireRateLerp = Mathf.Clamp01( _FireRateLerp + _AggressivityScaleInc );
        if (FireRateChangedEvent != null)
        {
            FireRateChangedEvent(_FireRateLerp);
        }
        TSingleton<GlobalGameData>.singleton.difficultyNormal.scoreMultiplier += _ScoreMultiplierInc;
        TSingleton<GlobalGameData>.singleton.difficultyNormal.starsMultiplier += _StarsMultiplierInc;

        //humans
        for(int i=0; i!=humans.Length; i++)
        {
            // The template itself moves one stage length ahead, so each lap spawns one stage
            // further. With length 300, a template at z 50 spawns copies at 350, then 650.
            Vector3 pos = humans[i].transform.position;
            pos.z += level_length;
            humans[i].transform.position = pos;
            GameObject go = (GameObject)Object.Instantiate(humans[i], pos, humans[i].transform.localRotation );
            go.SetActive(true);
            // Queued in garbage so the copy is destroyed once it passes the camera.
            garbage.Add(go);
        }
        //boxes
        for(int i=0; i!=boxy.Length; i++)
        {
            Vector3 pos = boxy[i].transform.position;
            pos.z += level_length;
            boxy[i].transform.position = pos;
            GameObject go = (GameObject)Object.Instantiate(boxy[i], pos, boxy[i].transform.localRotation );
            EnemyBox box = go.GetComponent<EnemyBox>();
            if( box != null ){
                // Each new box rerolls its bonus.
                box.RandomizeBonus();
            }
            go.SetActive(true);
            garbage.Add(go);
        }
        //towers
        for(int i=0; i!=towers.Length; i++)
        {
            Vector3 pos = towers[i].transform.position;
            pos.z += level_length;
            towers[i].transform.position = pos;
            GameObject go = (GameObject)Object.Instantiate(towers[i], pos, towers[i].transform.localRotation );
            go.SetActive(true);
            garbage.Add(go);
        }
        //star generatros
        for(int i=0; i!=star_generators.Length; i++)
        {
            Vector3 pos = star_generators[i].transform.position;
            pos.z += level_length;
            star_generators[i].transform.position = pos;
            GameObject go = (GameObject)Object.Instantiate(star_generators[i], pos, star_generators[i].transform.localRotation );
            go.SetActive(true);
            garbage.Add(go);
        }
    }

}
