/*
 * Shows a help screen that starts hidden and leads back to the options dialog. Back or Escape
 * fades the screen in, and when the fade finishes the handler hides this dialog, clears the fade,
 * opens the options dialog and unsubscribes itself so later fades do not call it.
 */
using UnityEngine;
using System;

public class DialogHelp : TDialog {
  
  #region PROPERTIES

  #endregion
  
  
  #region CLASSES

  #endregion
  
  
  #region VARIABLES

  #endregion
  
  
  

  #region BASIC METHODS
  
  public DialogHelp() : base() {
  }
  
  
  protected override void Start() {
    base.Start();

    this.Visible = false;

    // Gives gamepad focus to the Back button, the only name ButtonPressed reacts to.
    this.GamePadSetFocus(GetDialogComponent("BtnBack"));
  }
  
  
  protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
    switch (coDialogComponent.name) {
      case "BtnBack": EvBtnBackPressed(); break;
    }
  }
  
  #endregion
  
  
  
  #region EVENTS
  
  private void EvBtnBackPressed() {
    // Removed first, so repeated presses before the fade ends register it only once.
    FadeScreen.EventEndShowing -= new System.Action(EvFadeScreenEndShowing);
    FadeScreen.EventEndShowing += new System.Action(EvFadeScreenEndShowing);
    TSingleton<FadeScreen>.singleton.Visible = true;
  }

  
  public void EvFadeScreenEndShowing() {
    FadeScreen.EventEndShowing -= new System.Action(EvFadeScreenEndShowing);
    
    this.Visible = false;
    
    TSingleton<FadeScreen>.singleton.Visible = false;
    TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
  }
  
  

  public override void EvKeyESCPressed() {
    this.EvBtnBackPressed();
  }
   
  #endregion
}
