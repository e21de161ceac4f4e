using UnityEngine;

/// <summary>
/// Loops the endless stage's map: a tile that falls _RecycleDistance behind the camera moves one
/// stage length ahead, and each time the camera covers another stage length the stage counts a lap.
/// </summary>
public class MapLooper : MonoBehaviour
{
	/// <summary>
	/// Length of one lap of the map along Z.
	/// </summary>
	public float		_StageLength = 100f;
	public Transform[]	_Tiles;
	public float		_RecycleDistance = 20f;

	float				m_fStartZ;
	int					m_nLaps;

	public float GetEndlessStageLength()
	{
		return _StageLength;
	}

	void Start()
	{
		m_fStartZ = GameCamera.singleton.Position.z;
	}

	void Update()
	{
		float fCameraZ = GameCamera.singleton.Position.z;

		for (int i = 0; i < _Tiles.Length; i++)
		{
			if (_Tiles[i] != null && _Tiles[i].position.z - fCameraZ < -_RecycleDistance)
			{
				_Tiles[i].position += Vector3.forward * _StageLength;
			}
		}

		if (_StageLength > 0f && fCameraZ - m_fStartZ >= _StageLength * (m_nLaps + 1))
		{
			m_nLaps++;
			Stage.singleton.EndlessLoop();
		}
	}
}
