/*
 * Lets the player pick a language from an editor-filled list of text buttons and highlights the
 * current one by colour. A press unhighlights the old language, then loads and highlights the one
 * whose button name matches, then fades the screen. When the fade ends, the dialog hides and the
 * options dialog opens. m_eSelectedLanguage holds the current choice; Start reads it from the
 * localization manager.
 */
using UnityEngine;

public class DialogLanguage : TDialog {
  #region EDITOR_VARIABLES
  
  public Color _TextSelected;
  public Color _TextNotSelected;
  
  #endregion
  
  #region PROPERTIES

  
  public override bool Visible {
    get {
      return base.Visible;
    }
    set {
      base.Visible = value;
      
      // Re-highlights the stored language on every show.
      if (value) {
        SelectLanguage(m_eSelectedLanguage);
      }
    }
  }

  #endregion
  
  #region CLASSES
  
  [System.Serializable]
  public class LanguageData {
    public TextMesh _Button;
    public LocalizationManager.ELanguageID _Language;
  };
  
  #endregion
  
  #region VARIABLES

  public LanguageData[] _Languages;
  
  private LocalizationManager.ELanguageID m_eSelectedLanguage = LocalizationManager.ELanguageID.ENGLISH;
  #endregion
  #region BASIC METHODS
  
  public DialogLanguage() : base() {
  }
  
  
  public override void Awake() {
    base.Awake();
    
    // All buttons start in the unselected colour; the language recorded in Start is highlighted
    // once the dialog is shown.
    for (int i = 0; i < _Languages.Length; i++) {
      _Languages[i]._Button.color = _TextNotSelected;
    }
  }
  

  protected override void Start() {
    base.Start();
    
    m_eSelectedLanguage = TSingleton<LocalizationManager>.singleton.SelectedLanguage;
    
    this.Visible = false;
  }
  

  protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
    // Every button press is treated as a language choice and matched by name against _Languages.
    EvBtnLanguagePressed(coDialogComponent);
  }
  #endregion
  
  #region UTILS METHODS
  
  private void EvBtnLanguagePressed(TDialogComponent coDialogComponent) {
    // The old highlight is cleared before the search. If no entry matches the pressed name,
    // nothing is highlighted and the language is unchanged, but the fade still runs.
    UnselectLanguage(m_eSelectedLanguage);
    

    for (int i = 0; i < _Languages.Length; i++) {
      if (_Languages[i]._Button.name == coDialogComponent.name) {
        TSingleton<LocalizationManager>.singleton.LoadLanguage(_Languages[i]._Language);
        m_eSelectedLanguage = _Languages[i]._Language;
        SelectLanguage(m_eSelectedLanguage);
        break;
      }
    }
    
    // Removed first, so a second press during the fade does not register it twice.
    FadeScreen.EventEndShowing -= new System.Action(EvFadeScreenEndShowing);
    FadeScreen.EventEndShowing += new System.Action(EvFadeScreenEndShowing);
    TSingleton<FadeScreen>.singleton.Visible = true;
  }
  
  
  /// <summary>
  /// Only the first entry with the language is coloured, so duplicate entries in _Languages keep
  /// the unselected colour.
  /// </summary>
  private void SelectLanguage(LocalizationManager.ELanguageID eLanguage) {
    for (int i = 0; i < _Languages.Length; i++) {
      if (_Languages[i]._Language == eLanguage) {
        _Languages[i]._Button.color = _TextSelected;
        break;
      }
    }
  }
  
  
  private void UnselectLanguage(LocalizationManager.ELanguageID eLanguage) {
    for (int i = 0; i < _Languages.Length; i++) {
      if (_Languages[i]._Language == eLanguage) {
        _Languages[i]._Button.color = _TextNotSelected;
        break;
      }
    }
  }
  #endregion
  
  
  #region EVENTS
  
  public void EvFadeScreenEndShowing() {
    FadeScreen.EventEndShowing -= new System.Action(EvFadeScreenEndShowing);
    
    this.Visible = false;
    
    TSingleton<FadeScreen>.singleton.Visible = false;
    TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
  }
  
  #endregion
}
