using UnityEngine;

/// <summary>
/// A quad of _QuadSize showing the part _UVs of its texture. GenerateQuad applies both: the size
/// as the object's scale, the UV rectangle's corner as the texture offset of its material.
/// </summary>
public class IDT_MeshQuad : MonoBehaviour
{
	public Vector2	_QuadSize	= Vector2.one;
	public Rect		_UVs		= new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	public void GenerateQuad()
	{
		transform.localScale = new Vector3(_QuadSize.x, _QuadSize.y, transform.localScale.z);

		if(renderer != null)
		{
			renderer.material.SetTextureOffset("_MainTex", new Vector2(_UVs.x, _UVs.y));
		}
	}
}
