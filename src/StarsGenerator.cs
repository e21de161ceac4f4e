using UnityEngine;

/// <summary>
/// Lays a line of stars, _Spacing apart along its facing, once the camera reaches it.
/// </summary>
public class StarsGenerator : MonoBehaviour
{
	/// <summary>
	/// Stars in the line, before the difficulty's stars multiplier.
	/// </summary>
	public int		_NumStars = 5;
	public Vector3	_Spacing = Vector3.forward;

	bool			m_bGenerated;

	void Update()
	{
		if (!m_bGenerated && GameCamera.singleton.IsInsideFrustrum(transform.position, 0f, true))
		{
			m_bGenerated = true;

			int nStars = GetStartNo();
			for (int i = 0; i < nStars; i++)
			{
				TSingleton<BonusManager>.singleton.putBonus(eBonusType.Star, transform.position + transform.rotation * (_Spacing * i), false, 0f, false);
			}
		}
	}

	/// <summary>
	/// Stars the line holds at the selected difficulty.
	/// </summary>
	public int GetStartNo()
	{
		return DebugGetStartNo(TSingleton<GlobalGameData>.singleton.GetDifficultyLevel(GameSettings.SelectedDifficulty).starsMultiplier);
	}

	public int DebugGetStartNo(float fStarsMultiplier)
	{
		return Mathf.RoundToInt(_NumStars * fStarsMultiplier);
	}
}
