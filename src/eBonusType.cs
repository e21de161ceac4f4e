/// <summary>
/// The kinds of bonus lying on the stage.
/// </summary>
public enum eBonusType
{
	Star,
	Star2x,
	WeaponSingleShoot,
	WeaponMissile,
	EnergyShield,
	WeaponLaser,
	MegaBomb,
	Card,
	Life,
	Shield,
	Magnet,
}
