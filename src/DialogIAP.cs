/*
 * Presents the in-app purchase shop with one slot per product and returns to the upgrade shop
 * behind a fade. Each show hides the slots for products the billing manager reports as owned and
 * fills in store prices. Buy and restore buttons switch input off for half a second in a coroutine
 * before calling the in-app manager. Billing events are subscribed in Awake and removed in
 * OnDestroy, and they hide a slot once its purchase reports success. The Back path waits for the
 * fade to finish before switching dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogIAP : TDialog {
  
  #region EDITOR_VARIABLES
  public TButton _BtnRestorePurchases;
  
  /// <summary>
  /// Editor-wired widgets of one product row; both of its properties are write-only.
  /// </summary>
  [Serializable]
  public class IAPSlot {
    /// <summary>
    /// Setting false hides the buy button and greys the title, description and icon; setting true
    /// only shows the button again, since the colours are changed on false alone.
    /// </summary>
    public bool Visible {
      set {
        _BtnBuy.Visible = value;
        
        if ( !value ) {
          _Title.color = _ColorTextNotActive;
          _Description.color = _ColorTextNotActive;
          Util.SetMaterialColor(_Icon.material, _ColorIconNotActive);
        }
      }
    }
    
    /// <summary>
    /// A null or empty price keeps whatever text the slot already shows.
    /// </summary>
    public string Price {
      set {
        if (string.IsNullOrEmpty(value)) {
          return;
        }
        
        _TxtPrice.text = value;  
      }
    }
    
    public TextMesh _Title;
    public TextMesh _Description;
    public Renderer _Icon;
    public TButton _BtnBuy;
    public TextMesh _TxtPrice;
    
    public Color _ColorIconNotActive = Color.white;
    public Color _ColorTextNotActive = Color.white;
  }
  
  public IAPSlot _SlotAdsRemoval;
  public IAPSlot _SlotPlaneGenerator;
  public IAPSlot _Slot2X;
  /// <summary>
  /// _SlotBuyStars never has Visible set in this class, so only its price is updated.
  /// </summary>
  public IAPSlot _SlotBuyStars;
  
  #endregion

  #region PROPERTIES


  /// <summary>
  /// Every show rebuilds slot visibility and prices through InitDialog; hiding does nothing extra.
  /// </summary>
  public override bool Visible {
    get {
      return base.Visible;
    }
    set {
      base.Visible = value;
      if(value) {
        InitDialog();
      }
      
    }
  }

  #endregion
  
  
  #region CLASSES
  #endregion
  
  
  #region VARIABLES
  #endregion
  #region BASIC METHODS
  
  public DialogIAP() : base() {
  }
  
  
  public override void Awake() {
    base.Awake();
    
    BillingManager.EventRemoveAdsPurchased += new System.Action<bool>(EvRemoveAdsPurchased);
    BillingManager.EventStarsMultiplierPurchased += new System.Action<bool>(EvStarsMultiplierPurchased);
    BillingManager.EventHangarUpgradePurchased += new System.Action<bool>(EvHangarUpgradePurchased);
    // The stars pack event carries no success flag, and its handler leaves the slots unchanged.
    BillingManager.EventStarsPack1Purchased += new System.Action(EvStarsPack1Purchased);
    
    // Hidden at startup, but the billing handlers stay subscribed while hidden, so a purchase
    // result can still update the slots.
    this.Visible = false;
  }
  
  
  public override void OnDestroy() {
    BillingManager.EventRemoveAdsPurchased -= new System.Action<bool>(EvRemoveAdsPurchased);
    BillingManager.EventStarsMultiplierPurchased -= new System.Action<bool>(EvStarsMultiplierPurchased);
    BillingManager.EventHangarUpgradePurchased -= new System.Action<bool>(EvHangarUpgradePurchased);
    BillingManager.EventStarsPack1Purchased -= new System.Action(EvStarsPack1Purchased);
    
    base.OnDestroy();
  }
  

  protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera) {
    switch (coDialogComponent.name) {
      case "BtnBack":       EvBtnBackPressed();       break;
      case "BtnBuyStars":       EvBtnBuyStarsPressed();       break;
      case "BtnBuy2X":          EvBtnBuy2XPressed();          break;
      case "BtnBuyAdsRemoval":      EvBtnBuyAdsRemovalPressed();      break;
      case "BtnBuyPlaneGenerator":  EvBtnBuyPlaneGeneratorPressed();  break;
      
      case "BtnRestorePurchases":   EvBtnRestorePurchasesPressed();   break;
    }
  }
  #endregion
  
  #region UTILS METHODS

  
  private void InitDialog() {
  
    // A slot is shown only while its product is not owned; for example, IAPRemoveAds true hides
    // the ads-removal slot.
    _SlotAdsRemoval.Visible = !BillingManager.IAPRemoveAds;
    _SlotPlaneGenerator.Visible = !BillingManager.IAPHangarUpgrade;
    _Slot2X.Visible = !BillingManager.IAPStarsMultiplier;

    // Prices are skipped when no in-app manager exists, leaving the slot texts as they are.
    if (TSingleton<IDInAppManager>.singleton != null) {
      _SlotAdsRemoval.Price = TSingleton<IDInAppManager>.singleton.GetInAppPrice("pl.lorlarix.skyforcehd.removeads");
      _SlotPlaneGenerator.Price = TSingleton<IDInAppManager>.singleton.GetInAppPrice("pl.lorlarix.skyforcehd.hangar.upgrade");
      _Slot2X.Price = TSingleton<IDInAppManager>.singleton.GetInAppPrice("pl.lorlarix.skyforcehd.stars.multiplier");
      _SlotBuyStars.Price = TSingleton<IDInAppManager>.singleton.GetInAppPrice("pl.lorlarix.skyforcehd.stars.pack1");
    }
    
    GamePadSetFocus(GetDialogComponent("BtnBack"));
  }

  
  public override void EvKeyESCPressed() {
    EvBtnBackPressed();
  }
  
  #endregion
  
  #region EVENTS
  
  /// <summary>
  /// Removes the handler before adding it, so repeated Back presses during the fade register it
  /// once.
  /// </summary>
  private void EvBtnBackPressed() {
    FadeScreen.EventEndShowing -= new System.Action(EvEndFadingToUpgradeShop);
    FadeScreen.EventEndShowing += new System.Action(EvEndFadingToUpgradeShop);
    TSingleton<FadeScreen>.singleton.Visible = true;
  }
  
  
  /// <summary>
  /// Input is off for 0.5 seconds, so taps in that window are ignored; the store call is made only
  /// after input is back on.
  /// </summary>
  IEnumerator PurchaseProduct(string strProductId) {
    GameInput.IsActive = false;
    yield return new WaitForSeconds(0.5f);
    GameInput.IsActive = true;
    
    TSingleton<IDInAppManager>.singleton.PurchaseProduct(strProductId);
  }
  
  
  IEnumerator RestorePurchases() {
    GameInput.IsActive = false;
    yield return new WaitForSeconds(0.5f);
    GameInput.IsActive = true;
    
    TSingleton<IDInAppManager>.singleton.RestoreCompletedTransactions(false);
  }
  
  private void EvBtnBuyStarsPressed() {  
    StartCoroutine(PurchaseProduct("pl.lorlarix.skyforcehd.stars.pack1"));
  }

  
  private void EvBtnBuyPlaneGeneratorPressed() {    
    StartCoroutine(PurchaseProduct("pl.lorlarix.skyforcehd.hangar.upgrade"));
  }

  
  private void EvBtnBuy2XPressed() {    
    StartCoroutine(PurchaseProduct("pl.lorlarix.skyforcehd.stars.multiplier"));
  }
  
  
  private void EvBtnBuyAdsRemovalPressed() {
    StartCoroutine(PurchaseProduct("pl.lorlarix.skyforcehd.removeads"));
  }

  
  private void EvBtnRestorePurchasesPressed() {
    StartCoroutine(RestorePurchases());
  }

  
  /// <summary>
  /// Runs when the fade-in completes. It swaps to the upgrade shop, requests an ad for it, clears
  /// the fade, and unsubscribes itself so fades started by other dialogs do not reach it.
  /// </summary>
  private void EvEndFadingToUpgradeShop() {
    this.Visible = false;
    
    TSingleton<DialogManager>.singleton.ShowDialog("DialogUpgradeShop");

    IDAdsManager.ShowAd("UpgradeShop");
    TSingleton<FadeScreen>.singleton.Visible = false;
    FadeScreen.EventEndShowing -= new System.Action(EvEndFadingToUpgradeShop);
  }
  
  
  /// <summary>
  /// A false result leaves the slot shown with its buy button.
  /// </summary>
  private void EvRemoveAdsPurchased(bool bPurchased) {
    if (bPurchased) {
      _SlotAdsRemoval.Visible = false;
    }
  }
  
  
  private void EvStarsMultiplierPurchased(bool bPurchased) {
    if (bPurchased) {
      _Slot2X.Visible = false;
    }
  }
  
  
  private void EvHangarUpgradePurchased(bool bPurchased) {
    if (bPurchased) {
      _SlotPlaneGenerator.Visible = false;
    }
  }
  
  
  private void EvStarsPack1Purchased() {
  }
  #endregion

}
