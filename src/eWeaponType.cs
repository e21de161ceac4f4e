/// <summary>
/// The kinds of player weapon; the ship keeps one weapon of each kind.
/// </summary>
public enum eWeaponType
{
	SingleShot,
	DoubleShot,
	Missile,
	Laser,
	MegaBomb,
}
