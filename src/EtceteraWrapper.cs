using UnityEngine;

/// <summary>
/// Wrapper Wtyczki Etcetera i Urban Arirshipa dla środowiska Androida.
/// </summary>
public static class EtceteraWrapper
{
    const string m_strUrbanAirshipAppKey = "YOUR_URBAN_AIRSHIP_APP_KEY";
    const string m_strUrbanAirshipSecretKey = "YOUR_URBAN_AIRSHIP_SECRET_KEY";

    public static void ShowAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
    {
        // The buttons array must hold at least one element. Beyond two, only the first two are
        // shown.
        if (buttons.Length == 1)
        {
            EtceteraAndroid.showAlert(title, message, buttons[0]);
        }
        else
        {
            EtceteraAndroid.showAlert(title, message, buttons[0], buttons[1]);
        }
    }

    /// <summary>
    /// Metoda dodaje funkcje do obsługi eventu: EtceteraAndroidManager.alertButtonClickedEvent.
    /// </summary>
    /// <param name="delegateFunction">Delegate function.</param>
    public static void AddAlertDelegate(System.Action<string> delegateFunction)
    {
        // Removing before adding keeps the delegate registered at most once. Repeated calls
        // therefore never produce duplicate callbacks. Removing a delegate that is not registered
        // does nothing.
        EtceteraAndroidManager.alertButtonClickedEvent -= delegateFunction;
        EtceteraAndroidManager.alertButtonClickedEvent += delegateFunction;
    }

    /// <summary>
    /// Metoda usuwa funkcje do obsługi eventu: EtceteraAndroidManager.alertButtonClickedEvent.
    /// </summary>
    /// <param name="delegateFunction">Delegate function.</param>
    public static void RemoveAlertDelegate(System.Action<string> delegateFunction)
    {
        EtceteraAndroidManager.alertButtonClickedEvent -= delegateFunction;
    }

    public static void SaveImageToPhotoAlbum(string strFilePath, string strFileName, string strAlbumName)
    {
    }

    public static void RegisterAgainToUrbanAirShip()
    {

    }

    public static void RegisterToUrbanAirShip()
    {
    }

    public static bool IsAppInNotificationCenter()
    {
        return false;
    }

    public static void AskForReview(int nLaunchAppCount, float fHoursUntilFirstPrompt, float fHoursBetweenPrompts
        , string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore)
    {
        // The casts truncate hours to whole numbers, so 1.9 becomes 1 and 0.5 becomes 0.
        // striTunesAppId is not passed on.
        EtceteraAndroid.askForReview(nLaunchAppCount, (int)fHoursUntilFirstPrompt, (int)fHoursBetweenPrompts, strTitle, strMessage, bIsAmazonAppStore);
    }

    /// <summary>
    /// Asks for review.
    /// </summary>
    /// <param name="strTitle">Title of the alert dialog.</param>
    /// <param name="strMessage">Message of the alert dialog.</param>
    /// <param name="striTunesAppId">Itunes App Id: Set as empty string if you have not yet filled out the information.</param>
    /// <param name="bIsAmazonAppStore">Set to true if you are building for the Amazon App Store.</param>
    public static void AskForReview(string strTitle, string strMessage, string striTunesAppId, bool bIsAmazonAppStore)
    {
        // striTunesAppId is accepted for a shared signature but is not used here.
        EtceteraAndroid.askForReviewNow(strTitle, strMessage, bIsAmazonAppStore);
    }

    public static void ShowActivityView(string strMessage, string strTitle = "")
    {
    }

    /// <summary>
    /// Metoda ukrywa kółko ładowania.
    /// </summary>
    public static void HideActivityView()
    {
    }

    /// <summary>
    /// Reads the country from the current activity's configuration locale through JNI. Any
    /// exception yields an empty string, so callers must handle string.Empty.
    /// </summary>
    public static string GetCountryCode()
    {
        string countryCode = string.Empty;

        try
        {
            // Each using block releases its Java reference when it exits.
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using(AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject obj_Resources = obj_Activity.Call<AndroidJavaObject>("getResources"))
                    {
                        using (AndroidJavaObject obj_Config = obj_Resources.Call<AndroidJavaObject>("getConfiguration"))
                        {
                            // The locale is not in a using block, so it is disposed explicitly
                            // after use.
                            AndroidJavaObject local = obj_Config.Get<AndroidJavaObject>("locale");
                            
                            countryCode = local.Call<string>("getCountry");
                            local.Dispose();
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
            countryCode = string.Empty;
        }

        return countryCode;
    }

    public static void ShowEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        EtceteraAndroid.showEmailComposer(toAddress, subject, text, isHTML);
    }
}
