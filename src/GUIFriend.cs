using UnityEngine;

/// <summary>
/// One row of the friends' leaderboard: rank, name, score and avatar, on one of two alternating
/// backgrounds, with the invite button on the invite row.
/// </summary>
public class GUIFriend : MonoBehaviour
{
	public TButton		_InviteButton;
	public Renderer		_AvatarRenderer;
	public GameObject	_AvatarBgr;
	public TextMesh		_FriendRank;
	public TextMesh		_FriendName;
	public TextMesh		_FriendScore;
	/// <summary>
	/// The row backgrounds; the style index picks the one shown.
	/// </summary>
	public GameObject[]	_Backgrounds;

	string m_strId;

	public string Id
	{
		get { return m_strId; }
	}

	/// <summary>
	/// Fills the row for a Game Center friend; bShowScore false leaves the score text empty.
	/// </summary>
	public void InitForGC(int nRank, string strName, int nScore, int nBackgroundStyle, bool bShowScore, string strId)
	{
		m_strId = strId;
		_FriendRank.text = nRank.ToString();
		_FriendName.text = strName;
		_FriendScore.text = bShowScore ? nScore.ToString() : string.Empty;

		for(int i = 0; i < _Backgrounds.Length; i++)
		{
			_Backgrounds[i].SetActive(i == nBackgroundStyle);
		}

		gameObject.SetActive(true);
	}
}
