/*
 * A player weapon type with no members of its own, so everything it does comes from WeaponPlayer.
 */
using UnityEngine;

public class Weapon_TrippleShot : WeaponPlayer 
{
	
	
}
