/*
 * Runs a yes/no poll about in-app purchases and animates the result as two bars. The player's vote
 * is kept in preferences as IAP_VOTE (0 none, 1 yes, -1 no), together with local yes and no
 * tallies. Each vote or switch also adjusts remote statistics counters. Showing the dialog loads
 * the tallies and reveals the results only if a vote exists. Voting calls ShowBars, which colours
 * the chosen side, disables its button and tweens the two scale properties from 0 to 1; their
 * setters resize the bars and count up the numbers. Back fades to the upgrade shop.
 */
using UnityEngine;
using System;

public class DialogIAPSurvey : TDialog {
  #region EDITOR_VARIABLES
  public UnityEngine.GameObject _ButtonYes;
  public UnityEngine.GameObject _ButtonNo;
  public UnityEngine.GameObject _BarYes;
  public UnityEngine.GameObject _BarNo;
  public UnityEngine.GameObject _BarTextYes;
  public UnityEngine.GameObject _BarTextNo;
  public UnityEngine.GameObject _ResultGroup;
  public Color Selected;
  public Color Unselected;
  public Material _YesIconSelected;
  public Material _YesIconUnselected;
  public Material _NoIconSelected;
  public Material _NoIconUnselected;
  #endregion
  
  /// <summary>
  /// Local tallies; every assignment in this class clamps them to at least 1.
  /// </summary>
  private int result_yes = 1;
  private int result_no = 1; 
  /// <summary>
  /// Divisor for the bar heights, the sum of yes and no, recomputed before the bars are set or
  /// animated.
  /// </summary>
  private float bar_sum;
  private TextMesh yes_text;
  private TextMesh no_text;
  
  private float _left_bar_scale;
  /// <summary>
  /// Set by the tween from 0 to 1. It writes the interpolated count into no_text and resizes
  /// through SetBarScaleLeft; at 0.5 with a tally of 3, the text reads ceil(1.5) = 2.
  /// </summary>
  public float left_bar_scale {
    get { return _left_bar_scale; }
    set {
      _left_bar_scale = value;
      // The appended markup draws an icon quad with material slot 1 of the text renderer, the slot
      // ShowBars swaps between selected and unselected icons.
      no_text.text = Mathf.CeilToInt(Mathf.Lerp(0, result_no, _left_bar_scale)).ToString() + "<color=#ffffff><quad material=1 size=15 x=0.0 y=0.2 width=1.0 height=1.0/></color>";
      SetBarScaleLeft(_left_bar_scale);
    }
  }
  private float _right_bar_scale;
  /// <summary>
  /// Mirror of left_bar_scale, writing yes_text and calling SetBarScaleRight.
  /// </summary>
  public float right_bar_scale {
    get { return _right_bar_scale; }
    set {
      _right_bar_scale = value;
      yes_text.text = Mathf.CeilToInt(Mathf.Lerp(0, result_yes, _right_bar_scale)).ToString() + "<color=#ffffff><quad material=1 size=15 x=0.0 y=0.2 width=1.0 height=1.0/></color>";
      SetBarScaleRight(_right_bar_scale);
    }
  }
  
  public override bool Visible {
    get {
      return base.Visible;
    }
    set {
      base.Visible = value;
      if (value) {
        onBecomeVisible();
      }
    }
  }

  
  
  #region BASIC METHODS
  
  public DialogIAPSurvey() : base() {
  }
  
  
  public override void Awake() {
    base.Awake();
    // The TextMesh references are cached here because the scale setters write to them on every
    // tween step.
    this.yes_text = this._BarTextYes.GetComponent<TextMesh>();
    this.no_text = this._BarTextNo.GetComponent<TextMesh>();

    this.Visible = false;
  }
  

  protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
    switch (coDialogComponent.name) {
    case "BtnBack":
        EvBtnBackPressed();
        break;
    case "BtnYes":
        EvBtnYesPressed();
        break;
    case "BtnNo":
        EvBtnNoPressed();
        break;
    }
  }
  #endregion
  
  #region EVENTS
  
  private void EvBtnBackPressed() {
    FadeScreen.EventEndShowing -= new System.Action(EvEndFadingToUpgradeShop);
    FadeScreen.EventEndShowing += new System.Action(EvEndFadingToUpgradeShop);
    TSingleton<FadeScreen>.singleton.Visible = true;
  }
  
  private void EvBtnYesPressed() {
    // Voting again for the current choice does nothing. A vote coming from the other side counts
    // as a switch and takes one off the remote counter of the old choice.
    if (PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == 1) return;
    bool bSwitch = PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == -1;
    if (bSwitch) HerokuStatistics.CounterDec("counter:poll_iap_no");
    HerokuStatistics.CounterInc("counter:poll_iap_yes");
    PlayerPrefsWrapper.SetInt("IAP_VOTE", 1);
    // The chosen tally gains one; only a switch takes one off the other, floored at 1: yes 3 and
    // no 2 become 4 and 1.
    result_yes = Mathf.Max(1, result_yes + 1);
    result_no = Mathf.Max(1, result_no - (bSwitch ? 1 : 0));
    // Tallies are stored as strings, which onBecomeVisible parses back.
    PlayerPrefsWrapper.SetString("poll_iap_yes", result_yes.ToString());
    PlayerPrefsWrapper.SetString("poll_iap_no", result_no.ToString());      
    ShowBars();
  }
  
  private void EvBtnNoPressed() {
    // Mirror of EvBtnYesPressed with the sides exchanged.
    if (PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == -1) return;    
    bool bSwitch = PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == 1;
    if (bSwitch) HerokuStatistics.CounterDec("counter:poll_iap_yes");
    HerokuStatistics.CounterInc("counter:poll_iap_no");        
    PlayerPrefsWrapper.SetInt("IAP_VOTE", -1);
    result_yes = Mathf.Max(1, result_yes - (bSwitch ? 1 : 0));
    result_no = Mathf.Max(1, result_no + 1);        
    PlayerPrefsWrapper.SetString("poll_iap_yes", result_yes.ToString());
    PlayerPrefsWrapper.SetString("poll_iap_no", result_no.ToString());     
    ShowBars();
  }

  private void EvEndFadingToUpgradeShop() {
    this.Visible = false;
    
    TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");

    IDAdsManager.ShowAd("UpgradeShop");
    TSingleton<FadeScreen>.singleton.Visible = false;
    FadeScreen.EventEndShowing -= new System.Action(EvEndFadingToUpgradeShop);
  }
  #endregion
  
  #region UTILS METHODS
  
  private void onBecomeVisible() {
    var ok =  false;
    // Parsing stops at the first failure. If the yes value fails, it becomes 0 and the no value is
    // not read, so result_no keeps its previous value; the clamps below raise any 0 to 1.
    if (int.TryParse(PlayerPrefsWrapper.GetString("poll_iap_yes", "1"), out result_yes) && int.TryParse(PlayerPrefsWrapper.GetString("poll_iap_no", "1"), out result_no)) {
      ok = true;
    }
      
    result_yes = Mathf.Max(1, result_yes);
    result_no = Mathf.Max(1, result_no);
    bar_sum = Mathf.Max(1, result_yes + result_no);

    // Half scale is applied even when the results stay hidden; these setters rely on bar_sum from
    // the line above.
    left_bar_scale = 0.5f;
    right_bar_scale = 0.5f;     

    if(PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == 0) {
      _ResultGroup.SetActive(false);
      return;
    }
      
    // With a stored vote but unreadable tallies, _ResultGroup keeps its previous active state and
    // no bars are animated.
    if (!ok) return;
      
    ShowBars();       
  }
  
  
  private void BarsDone() {
    
  }
  
  private void ShowBars() {
    
    _ResultGroup.SetActive(true);
    bar_sum = Mathf.Max(1, result_yes + result_no);
    // The bars start collapsed so the tween grows them from zero.
    left_bar_scale = 0;
    right_bar_scale = 0;
      
    // A vote of -1 highlights the no side and enables only the yes button, so the player can
    // switch but not repeat the vote.
    if (PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == -1) {
      _BarNo.renderer.material.color = Selected;
      _BarYes.renderer.material.color = Unselected;
      _BarTextNo.GetComponent<TextMesh>().color = Selected;
      _BarTextYes.GetComponent<TextMesh>().color =  Unselected;            
      
      // The materials array is read, its slot 1 is replaced, and the whole array is assigned back
      // to the renderer.
      var materials = _BarTextNo.renderer.materials;
      materials[1] = _NoIconSelected;
      _BarTextNo.renderer.materials = materials;
      
      materials = _BarTextYes.renderer.materials;
      materials[1] = _YesIconUnselected;
      _BarTextYes.renderer.materials = materials;
      
      _ButtonYes.GetComponent<TButton>().Enabled = true;
      _ButtonNo.GetComponent<TButton>().Enabled = false;
    }
    
    if (PlayerPrefsWrapper.GetInt("IAP_VOTE",0) == 1) {
      _BarYes.renderer.material.color = Selected;
      _BarNo.renderer.material.color = Unselected;
      _BarTextYes.GetComponent<TextMesh>().color = Selected;
      _BarTextNo.GetComponent<TextMesh>().color = Unselected;  
      
      var materials = _BarTextNo.renderer.materials;
      materials[1] = _NoIconUnselected;
      _BarTextNo.renderer.materials = materials;
      
      materials = _BarTextYes.renderer.materials;
      materials[1] = _YesIconSelected;
      _BarTextYes.renderer.materials = materials;
      
      _ButtonNo.GetComponent<TButton>().Enabled = true;
      _ButtonYes.GetComponent<TButton>().Enabled = false;            
    }
    
    // Both tweens wait 0.4 seconds and then run for 0.6 seconds with sine easing. The properties
    // are addressed by name and set through their setters, so these strings must match the
    // property names.
    Go.to (this, 0.6f, new GoTweenConfig().floatProp("left_bar_scale",1f).setDelay(0.4f).setEaseType(GoEaseType.SineOut));
    Go.to (this, 0.6f, new GoTweenConfig().floatProp("right_bar_scale",1f).setDelay(0.4f).setEaseType(GoEaseType.SineOut).onComplete((done) => BarsDone()));
  }  
  
  private void SetBarScaleLeft(float scale) {
    // Height is the yes share times the tween value. Yes 3 and no 1 give 3/4, so at scale 1 the
    // bar is 0.75 high and its label sits at 0.75 × 54.4 = 40.8.
    float num = (1f * ((float)this.result_yes / bar_sum));
    num *= scale;
    this._BarYes.transform.localScale = new Vector3(1f, num, 1f);
    Vector3 localPosition = this._BarTextYes.transform.localPosition;
    localPosition.y = num * 54.4f;
    this._BarTextYes.transform.localPosition = localPosition;
  }
  
  private void SetBarScaleRight(float scale) {
    // Same scaling for the no share and its label.
    float num = (1f * ((float)this.result_no / bar_sum));
    num *= scale;
    this._BarNo.transform.localScale = new Vector3(1f, num, 1f);
    Vector3 localPosition = this._BarTextNo.transform.localPosition;
    localPosition.y = num * 54.4f;
    this._BarTextNo.transform.localPosition = localPosition;
  }
  #endregion
  
  
  #region CLASSES
  #endregion
  
  
  #region VARIABLES
  #endregion
}
