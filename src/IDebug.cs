/*
 * Static logging helpers whose calls are compiled in only when ENABLE_LOGS is defined. Otherwise
 * the Conditional attribute removes each call, argument evaluation included, from the calling
 * code. The assert overloads are also kept in editor builds. The three-argument one logs a failed
 * condition and can pause the editor.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class IDebug
{
	//----------------------------------------------------------
	[Conditional("ENABLE_LOGS")]
	static public void log (string strText) 
	{
		Debug.Log(strText); 
	}

	//----------------------------------------------------------
	[Conditional("ENABLE_LOGS")]
	static public void log (string strFormat, params object [] paramList) 
	{
		// Formats with string.Format, so placeholders in strFormat must match paramList.
		Debug.Log(string.Format(strFormat, paramList)); 
	}

	//----------------------------------------------------------
	[Conditional("ENABLE_LOGS")]
	static public void warn (string strFormat, params object [] paramList) 
	{
		Debug.LogWarning(string.Format(strFormat, paramList)); 
	}

	//----------------------------------------------------------
	[Conditional("ENABLE_LOGS")]
	static public void error (string strFormat, params object [] paramList) 
	{
		Debug.LogError(string.Format(strFormat, paramList)); 
	}

	//-----------------------------------------------------------		
	[Conditional("ENABLE_LOGS"), Conditional("UNITY_EDITOR")]
	static public void assert (bool bCondition) 
	{ 
	}

	//-----------------------------------------------------------		
	[Conditional("ENABLE_LOGS"),Conditional("UNITY_EDITOR")]
	static public void assert(bool bCondition, string strAssetString)
	{
	}

	//-----------------------------------------------------------		
	[Conditional("ENABLE_LOGS"),Conditional("UNITY_EDITOR")]
	static public void assert(bool bCondition, string strAssetString, bool bPauseOnFail)
    {
        if (bCondition == false)
        {
            UnityEngine.Debug.LogError("assert failed! " + strAssetString);
            // Debug.Break pauses the editor's play mode; the error is logged either way.
            if (bPauseOnFail) UnityEngine.Debug.Break();
        }
    }
}
