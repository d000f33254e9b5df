/*
 * Sizes a GUITexture button's pixel inset from the texture or from custom sizes for each size
 * mode, can mirror its x position for a mirrored HUD, and places it at a viewport position. All of
 * this happens once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class HudTexButton : MonoBehaviour {
	
	[System.Serializable]
	public class TextureProp {
		public enum Modes {
			Auto,
			UseCustomSizes
		}
		public Modes mode;
		
		public Texture2D LD;
		public Texture2D HD;
		
		public Vector2 CustomLdSizeInPx;
		/// <summary>
		/// Used only when SizeMode returns "md". The texture itself is still the LD one, because
		/// isHD chooses only between LD and HD.
		/// </summary>
		public Vector2 CustomMdSizeInPx;
		public Vector2 CustomHdSizeInPx;
	}
	public TextureProp texture;

	[System.Serializable]
	public class PositionProp {
		public float x;
		public float y;
		public int zOrder = 1;
	}
	public PositionProp position;
	public PositionProp mirrorPos;
	public bool MirrorAblility;
	public bool MirrorExtra;
	
	// internal/temp variables
	bool isHD;
	GUITexture myTex;
	Rect rect = new Rect(0f, 0f, 0f, 0f);
	float customWidth;
	float customHeight;
	
	void Start () {
		isHD = GlobalInit.Setting.IsHD;
		
		myTex = guiTexture;
		// check: double check if texture's there
		if (texture.LD != null && texture.HD != null) {
			
			// ok, then grab it
			myTex.texture = isHD ? texture.HD : texture.LD;
			
			if (texture.mode == TextureProp.Modes.UseCustomSizes) {
				
				// Any size mode string other than the three listed falls back to the LD sizes.
				switch (GlobalInit.Setting.SizeMode()) {
					case "ld":
					{
						customWidth = texture.CustomLdSizeInPx.x;
						customHeight = texture.CustomLdSizeInPx.y;
						break;
					}
					case "md":
					{
						customWidth = texture.CustomMdSizeInPx.x;
						customHeight = texture.CustomMdSizeInPx.y;
						break;
					}
					case "hd":
					{
						customWidth = texture.CustomHdSizeInPx.x;
						customHeight = texture.CustomHdSizeInPx.y;
						break;
					}
					default:
					{
						customWidth = texture.CustomLdSizeInPx.x;
						customHeight = texture.CustomLdSizeInPx.y;
						break;
					}
				}
				
				rect = new Rect(
					-customWidth * 0.5f,
					-customHeight * 0.5f,
					customWidth,
					customHeight);
				
			} else {
			
				rect = new Rect(
					-myTex.texture.width * 0.5f,
					-myTex.texture.height * 0.5f,
					myTex.texture.width,
					myTex.texture.height);
			}
			
		} else {
			Debug.LogError("Missing texture on: " + myTex.name);
			return;
		}
		
		// Mirroring flips x across the screen centre: 0.2 becomes 0.8. MirrorExtra uses
		// mirrorPos.x instead, so 0.1 there gives 0.9. y is never changed.
		if (MirrorAblility && GlobalInit.Setting.MirrorHud > 0) {
			if (!MirrorExtra) {
				position.x = 1.0f - position.x;
			} else {
				position.x = 1.0f - mirrorPos.x;
			}
		}
		
		myTex.pixelInset = rect;
		// Zero x and y scale makes the on-screen size come only from pixelInset, not from the
		// screen size.
		transform.localScale = new Vector3(0,0,1);
		myTex.transform.position = new Vector3(position.x, position.y, position.zOrder);
	}
}
