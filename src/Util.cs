using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers: text files, string bytes, saved time stamps, material colours and the shared
/// screenshot.
/// </summary>
public static class Util
{
	#region Files
	public static string[] ReadAllLines(string strPath)
	{
		return File.ReadAllLines(strPath);
	}

	public static void WriteAllLines(string strPath, string[] vLines)
	{
		File.WriteAllLines(strPath, vLines);
	}
	#endregion

	#region Strings
	/// <summary>
	/// UTF-8 bytes of the string (one byte a character for the plain keys and numbers).
	/// </summary>
	public static byte[] GetBytes(string str)
	{
		return Encoding.UTF8.GetBytes(str);
	}

	public static string GetString(byte[] vBytes)
	{
		return Encoding.UTF8.GetString(vBytes);
	}
	#endregion

	#region Time
	/// <summary>
	/// Stores the time stamp in the secure prefs under strKey.
	/// </summary>
	public static void SaveTime(string strKey, DateTime time)
	{
		PlayerPrefsWrapper.SetStringSecure(strKey, time.ToBinary().ToString());
	}

	/// <summary>
	/// The time stored under strKey; now when none is stored, so no time counts as passed.
	/// </summary>
	public static DateTime LoadTime(string strKey)
	{
		long lBinary;
		string strTime = PlayerPrefsWrapper.GetStringSecure(strKey, string.Empty);

		if (long.TryParse(strTime, out lBinary))
		{
			return DateTime.FromBinary(lBinary);
		}

		return DateTime.Now;
	}

	/// <summary>
	/// The time from timeFrom to timeTo.
	/// </summary>
	public static TimeSpan GetPassedTime(DateTime timeFrom, DateTime timeTo)
	{
		return timeTo - timeFrom;
	}
	#endregion

	#region Materials
	public static void SetMaterialColor(Material material, Color color)
	{
		material.color = color;
	}

	/// <summary>
	/// Puts the material on the renderer and keeps the alpha the renderer's colour had.
	/// </summary>
	public static void SetMaterialKeepAlpha(Renderer renderer, Material material)
	{
		float fAlpha = renderer.material.color.a;

		renderer.material = material;

		Color color = renderer.material.color;
		color.a = fAlpha;
		renderer.material.color = color;
	}
	#endregion

	#region Share
	/// <summary>
	/// Takes the screenshot into strFileName (in the data folder) for sharing with the message.
	/// There is no share sheet to cancel here, so the share is reported completed, with the path
	/// of the screenshot.
	/// </summary>
	public static void ShareScreenshot(string strFileName, string strSubject, string strLink, string strImageLink, string strMessage, Action onCanceled, Action<string> onCompleted)
	{
		Application.CaptureScreenshot(strFileName);

		if (onCompleted != null)
		{
			onCompleted(Path.Combine(Application.persistentDataPath, strFileName));
		}
	}
	#endregion
}
