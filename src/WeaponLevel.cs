/// <summary>
/// One tier of a player weapon: its damage and its bullet, with a cheaper bullet for low quality.
/// Each weapon derives its own tier with its extra values.
/// </summary>
[System.Serializable]
public class WeaponLevel
{
	public float	_Damage;
	public Bullet	_Prefab;
	public Bullet	_PrefabLowQuality;
}
