/*
 * Ignores the camera's own rendered image and blits the Source texture to the screen instead, also
 * in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Pixelize : MonoBehaviour {

	public RenderTexture Source;

	void Start() {
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture destination) {
		Graphics.Blit(Source, destination);
	}
}
