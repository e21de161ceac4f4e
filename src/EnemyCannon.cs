using UnityEngine;

/// <summary>
/// A ground tower: while on screen it turns its turret toward the ship, so weapons that inherit the
/// turret's rotation aim at it.
/// </summary>
public class EnemyCannon : Enemy
{
	public Transform	_Turret;

	void Update()
	{
		if (_Turret != null && Player.singleton != null && isVisible)
		{
			Vector3 vDir = Player.singleton.Position - _Turret.position;
			vDir.y = 0f;
			if (vDir.sqrMagnitude > 0f)
			{
				_Turret.rotation = Quaternion.LookRotation(vDir);
			}
		}
	}
}
