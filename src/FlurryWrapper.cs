using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Flurry wrapper.
/// </summary>
public class FlurryWrapper
{

    public static void adsClearKeywords()
    {
        // Does nothing on Android apart from logging this warning.
        Debug.LogWarning("FlurryWrapper->adsClearKeywords->Metoda nie zaimplementowana dla Androida !");
    }

    /// <summary>
    /// Inicjalizuje Libkę Flury.
    /// </summary>
    /// <param name="strKeyiOS">Klucz do wersji na iOS.</param>
    /// <param name="strKeyAndroid">Klucz dla wersji na Androida.</param>
    /// <param name="bInitializeAds">Flaga określająca czy wczytywać reklamy z Flury.</param>
    public static void startSession(string strKeyiOS, string strKeyAndroid, bool bInitializeAds)
    {
		bool bUseHTTPS = false; // disable HTTPS by default
		// Only the Android key is used. strKeyiOS is ignored here.
		FlurryAndroid.onStartSession(strKeyAndroid, bInitializeAds, bUseHTTPS);
    }

    /// <summary>
    /// Logs the event.
    /// </summary>
    /// <param name="eventName">Nazwa eventu.</param>
    /// <param name="isTimed">Czy jest to event cały czas działający.</param>
    public static void logEvent(string eventName, bool isTimed)
    {
		// When isTimed is true, the event stays open until endTimedEvent is called with the same
		// name.
		FlurryAndroid.logEvent(eventName, isTimed);
    }

    /// <summary>
    /// Logs the event.
    /// </summary>
    /// <param name="eventName">Nazwa eventu.</param>
    /// <param name="parameters">Opcjonalne parametry.</param>
    /// <param name="isTimed">Czy jest to event cały czas działający.</param>
    public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
    {
		FlurryAndroid.logEvent(eventName, parameters, isTimed);
    }

    /// <summary>
    /// Ends the timed event.
    /// </summary>
    /// <param name="eventName">Nazwa eventu.</param>
    public static void endTimedEvent(string eventName)
    {
		FlurryAndroid.endTimedEvent(eventName);
    }

    /// <summary>
    /// Ends the timed event.
    /// </summary>
    /// <param name="eventName">Nazwa eventu(optional).</param>
    /// <param name="parameters">Opcjonalne parametry.</param>
    public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
		// Only the event name reaches FlurryAndroid.
		FlurryAndroid.endTimedEvent(eventName);
    }

    public static void SetUserID(string userID)
    {
		// Forwards the id unchanged to FlurryAndroid.
		FlurryAndroid.setUserID(userID);
    }
}
