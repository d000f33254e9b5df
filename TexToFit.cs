using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class TexToFit : MonoBehaviour {
	void Start() {
		GUITexture gt = guiTexture;
		Vector2 screen = new Vector2(Screen.width, Screen.height);
		Vector2 tex = new Vector2(gt.texture.width, gt.texture.height);

		// aspect is the height over the width. A 1024x512 texture gives 0.5, and a 960-wide
		// screen gets a 480-high band centred vertically.
		float aspect = tex.y / tex.x;
		float lower = aspect * screen.x;
		gt.pixelInset = new Rect(-screen.x * 0.5f, screen.y * 0.5f - lower * 0.5f, screen.x, lower);
	}
}
