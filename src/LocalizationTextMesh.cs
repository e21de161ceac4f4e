using UnityEngine;

/// <summary>
/// Puts the text of _TextID in the current language into the object's TextMesh when it starts.
/// </summary>
public class LocalizationTextMesh : MonoBehaviour
{
	public string _TextID;

	void Start()
	{
		GetComponent<TextMesh>().text = TSingleton<LocalizationManager>.singleton.GetText(_TextID);
	}
}
