/*
 * Runs the title screen in one of two modes, chosen in Awake from whether the intro was played. In
 * intro mode the logo fades by bkgFadeAnim, then level loading opens. Otherwise the title
 * animation plays and the background fades in, then FadeScreen is shown; its end event opens level
 * loading. Awake also resets the stage choices, starts an analytics session and initialises
 * billing. The static launched flag keeps each run's load from firing more than once.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour {
	public AnimationCurve bkgFadeAnim;
	public float bkgFadeTime;

	public Renderer bkgRenderer;
	public Renderer copyrightRenderer;
	public Renderer logoRenderer;
	
	public GUITexture logoIdRenderer;
	
	public Animation titleAnim;
		
	public static bool launched;
	float timer;

    public float scaleIPhone5 = 1f;
    public float scaleIPhone = 1f;
    public float scaleIPad = 1f;
    public float scaleAndroid = 1f;

    bool m_bIntro = true;
	
	void Awake() {
        m_bIntro = !SaveGame.IsIntroPlayed;

        GameSettings.SelectedStage = 1;
        GameSettings.SelectedDifficulty = EGameDifficulty.Default;
        GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;

        // 0 in intro mode and 1 otherwise.
        PlayerPrefsWrapper.SetInt("ShowStageSelector", m_bIntro ? 0 : 1);

		FlurryWrapper.startSession("FLURRY_API_KEY_1", "FLURRY_API_KEY_2", true);
        TSingleton<BillingManager>.singleton.Init();
		launched = false;
		// timer counts down from bkgFadeTime in both modes.
		timer = bkgFadeTime;
		bkgRenderer.material.color = Color.black;
        logoIdRenderer.color = Color.white * 0.5f;
        ResizeSplash();
        if (m_bIntro) {
            copyrightRenderer.material.color = copyrightRenderer.GetComponent<TextMesh>().color = Color.black;
        } else {
            titleAnim.Play();
        }
	}
	
	void Start() {
        TSingleton<FadeScreen>.singleton.SetVisble(false);
        bkgRenderer.transform.localScale *= GUICamera.aspectMultiplier;
        Vector3 vPos = bkgRenderer.transform.localPosition;
        vPos.x *= GUICamera.aspectMultiplier;
        bkgRenderer.transform.localPosition = vPos;

        if (!m_bIntro) {
            // Only the non-intro path loads through FadeScreen; EvEndFadingToStage removes this
            // handler once it has run.
            FadeScreen.EventEndShowing += EvEndFadingToStage;
        }
	}
	
	void Update() {
        if (m_bIntro) {
            FadeToIntro();
        } else {
            FadeToMenu();
        }
	}

    void FadeToMenu() {
        logoIdRenderer.color = logoRenderer.material.color * 0.5f;

        // When bkgFadeTime is zero or less, no fade runs and LoadMainMenu is never invoked from
        // here.
        if (bkgFadeTime > float.Epsilon) {
            timer -= Time.deltaTime;

            // launched is reset in Awake, so LoadMainMenu is invoked at most once per title
            // screen.
            if(timer < 0f && !launched) {
                launched = true;
                bkgRenderer.material.color = Color.white;
                timer = 0f;
                Invoke("LoadMainMenu", 0f);
            }

            // t rises from 0 to 1 as the timer runs out. With bkgFadeTime 2 and timer 0.5, t = 1 -
            // 0.25 = 0.75.
            float t = 1f - Mathf.Clamp01(Mathf.Max(timer, 0f) / bkgFadeTime);			
            Color c = Color.white;
            c.a = bkgFadeAnim.Evaluate(t);
            bkgRenderer.material.color = c;
        }        
    }

    void FadeToIntro() {
        if (bkgFadeTime > float.Epsilon) {
            timer -= Time.deltaTime;

            if (timer < 0f && !launched) {
                launched = true;
                timer = 0f;
                if (ScreenManager.FixedResolution) {
                    ScreenManager.SetLowResolution(true);
                }
                Invoke("LoadMainMenu", 0f);
            }

            // Here t falls from 1 to 0, so the curve is read in reverse from the menu fade.
            float t = Mathf.Clamp01(Mathf.Max(timer, 0f) / bkgFadeTime);
            Color c = Color.white;
            c.a = bkgFadeAnim.Evaluate(t);
            logoRenderer.material.color = c;
            logoIdRenderer.color = c * 0.5f;
        }
    }

    void LoadMainMenu() {
        if (m_bIntro) {
            GameSettings.SelectedShip = 3;
            GameSettings.SelectedStage = 0;
            TSingleton<LevelLoadingScreen>.singleton.Visible = true;
        } else {
            TSingleton<FadeScreen>.singleton.Visible = true;
        }
    }
	
	void ResizeSplash() {
		float scale = 0.8f;
		float difFix = 0.5f;
		
		// Height over width. For a 1920x1080 screen that is 0.5625; with scaleAndroid 1, x = 0.5
		// and y = 0.5 / 0.5625 ≈ 0.889, then halved to ≈ 0.444.
		float aspect = (float)Screen.height/(float)Screen.width;

        // The 0.8 above is always replaced by scaleAndroid.
        scale = scaleAndroid;
				
		scale *= difFix;
		
		Vector3 vScale  = logoIdRenderer.transform.localScale;
		
		vScale.x        = scale;
		vScale.y        = vScale.x / aspect;
		
        // The Vector2 converts to a Vector3 with z 0, so this also sets the z scale to 0.
        vScale = Vector3.Scale(vScale, new Vector2(1, 0.5f));
		
		logoIdRenderer.transform.localScale = vScale;
	}

    void EvEndFadingToStage() {
        if (ScreenManager.FixedResolution) {
            ScreenManager.SetLowResolution(true);
        }
        FadeScreen.EventEndShowing -= EvEndFadingToStage;
        TSingleton<LevelLoadingScreen>.singleton.Visible = true;
    }
}
