/*
 * Base component for showing and hiding dialog elements. The visibility, timing and animation
 * members are empty virtual defaults for subclasses to override. The only built-in behaviour calls
 * SetVisible(false) in Awake or Start, as chosen by _HideOnAction.
 */
using UnityEngine;

public class DialogInOut : MonoBehaviour {
  
  #region EDITOR_VARIABLES
  
  public enum EHideType {
    DONT_HIDE,
    ON_AWAKE,
    ON_START
  }
  
  public EHideType _HideOnAction = EHideType.DONT_HIDE;
  
  #endregion
  
  #region PROPERTIES
  
  /// <summary>
  /// The defaults report zero fade time, always visible and always active; the setters do nothing
  /// unless overridden.
  /// </summary>
  public virtual float FadeTime {
    get {
      return 0.0f;
    }
    set {
      
    }
  }
  
  public virtual bool Visible {
    get {
      return true;
    }
    set {
      
    }
  }
  
  public virtual bool IsActive {
    get {
      return true;
    }
  }
  
  public bool HideOnAwakeOrStart {
    get {
      return (this._HideOnAction != EHideType.DONT_HIDE);
    }
  }
  
  #endregion
  
  
  #region BASIC_METHODS
  
  protected virtual void Awake() {
    if (this._HideOnAction == EHideType.ON_AWAKE) {
      this.SetVisible(false);
    }
  }
  
  protected virtual void Start() {
    if (this._HideOnAction == EHideType.ON_START) {
      this.SetVisible(false);
    }
  }
  
  #endregion
  
  
  #region PUBLIC_METHODS
  
  public virtual void SetVisible(bool bVisible) {
    
  }
  
  public virtual void GoToEndAnimation() {
    
  }
  
  public virtual void FastForward() {
    
  }
  
  public virtual void ResetComponent() {
    
  }
  
  #endregion
  
  #region EVENTS
  /// <summary>
  /// Public callbacks for the end of showing and hiding; nothing in this class invokes them.
  /// </summary>
  public System.Action _EvEndShowing = null;
  public System.Action _EvEndHiding = null;
  public System.Action _EvPreEndHiding = null;
  #endregion
  
}
