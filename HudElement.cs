/*
 * Places a HUD GUITexture at a screen anchor, can give it a generated text label, and moves it
 * between an on-screen and an off-screen position. Start picks the HD or LD texture and builds a
 * centred pixel inset according to the size mode. It then shifts that inset so the anchor corner
 * sits on the pivot, works out the inside and outside positions, and creates the GUIText child.
 * blend runs fly to slide between the two positions, setText writes the label, and doRumble shakes
 * the element and tints its text. The isBlending and rumble flags stop a second coroutine of the
 * same kind from starting while one is still running.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUITexture))]
public class HudElement : MonoBehaviour {
	
	[System.Serializable]
	public class TextureProp {
		
		/// <summary>
		/// Auto uses the selected texture's pixel size. UseCustomSizes takes the per-resolution
		/// sizes. RecalculateFormHD keeps the HD size and divides the LD texture's own size by
		/// 2.15.
		/// </summary>
		public enum Modes {
			Auto,
			UseCustomSizes,
			RecalculateFormHD
		}
		public Modes mode;
		
		public Texture2D LD;
		public Texture2D HD;
		
		public Vector2 CustomLdSizeInPx;
		public Vector2 CustomHdSizeInPx;
	}
	public TextureProp texture;

	[System.Serializable]
	public class PositionProp {
	
		public enum Anchor {
			Center,
			TopLeft,
			TopCenter,
			TopRight,
			BottomLeft,
			BottomCenter,
			BottomRight
		}
		public Anchor anchor;
		
		/// <summary>
		/// Viewport coordinates of the pivot, as GUITexture transforms use them; zOrder becomes the
		/// z that orders drawing.
		/// </summary>
		public float x;
		public float y;
		public int zOrder = 1;
		
		public enum BlendMode {
			None,
			DefaultOutside,
			DefaultInside
		}
		public BlendMode blendMode;
		
		/// <summary>
		/// Off-screen distance in viewport units. Left anchors subtract it from x, the two
		/// centre-column top and bottom anchors move along y, and right and centre anchors add it
		/// to x.
		/// </summary>
		public float outsideFactor;
		/// <summary>
		/// When hiding, fly waits one second before it starts moving.
		/// </summary>
		public bool WaitThruBlending = true;
	}
	public PositionProp position;
	
	public bool enableAttachedText;
	
	[System.Serializable]
	public class AttachedProp {
		public TextAnchor anchor;
		public float xPixelOffset;
		public float yPixelOffset;
		public Font FontLD;
		public Font FontHD;
		public Color CustomColor = Color.white;
	}
	public AttachedProp attachedText;
	
	
	public AudioSource attachedSound;
	
	// internal/temp variables
	bool isHD;
	GUITexture myTex;
	Rect rect = new Rect(0f, 0f, 0f, 0f);
	float customWidth;
	float customHeight;
	
	GUIText textNode;
	Vector2 textOffset;
	
	Vector3 inside;
	Vector3 outside;
	float lerp;
	
	[HideInInspector]
	public bool visible;
	bool isBlending;
	bool rumble;
	
	void Start () {
		
		isHD = GlobalInit.Setting.IsHD;
		
		myTex = guiTexture;
		
		// Offsets are authored for LD and scaled up by the same 2.15 factor used for textures.
		// Start changes these fields in place.
		attachedText.xPixelOffset = isHD ? attachedText.xPixelOffset*2.15f : attachedText.xPixelOffset;
		attachedText.yPixelOffset = isHD ? attachedText.yPixelOffset*2.15f : attachedText.yPixelOffset;
		
		// check: double check if texture's there
		if (texture.LD != null && texture.HD != null) {
			
			// ok, then grab it
			myTex.texture = isHD ? texture.HD : texture.LD;
			
			switch (texture.mode) {
			
			// auto sizes
			case TextureProp.Modes.Auto:
				
				rect = new Rect(
					-myTex.texture.width * 0.5f,
					-myTex.texture.height * 0.5f,
					myTex.texture.width,
					myTex.texture.height);
				break;
			
			// custom
			case TextureProp.Modes.UseCustomSizes:
				customWidth = isHD ? texture.CustomHdSizeInPx.x : texture.CustomLdSizeInPx.x;
				customHeight = isHD ? texture.CustomHdSizeInPx.y : texture.CustomLdSizeInPx.y;
								
				rect = new Rect(
					-customWidth * 0.5f,
					-customHeight * 0.5f,
					customWidth,
					customHeight);
				break;
			
			// recalc
			case TextureProp.Modes.RecalculateFormHD:
			
				// An LD texture 430 px wide gives round(430/2.15) = 200 px.
				customWidth = isHD ? myTex.texture.width : Mathf.Round(myTex.texture.width / 2.15f);
				customHeight = isHD ? myTex.texture.height : Mathf.Round(myTex.texture.height / 2.15f);
				
				rect = new Rect(
					-customWidth * 0.5f,
					-customHeight * 0.5f,
					customWidth,
					customHeight);
				break;
			
			// The enum has no other value, so rect stays zero only if mode holds an out-of-range
			// number.
			default: break;
			}
			
		} else {
			Debug.LogError("Missing texture on: " + myTex.name);
			return;
		}
		
		// screen position
		switch (position.anchor) {
		case PositionProp.Anchor.Center:
			textOffset = new Vector2(attachedText.xPixelOffset, attachedText.yPixelOffset);
			outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
			break;
		case PositionProp.Anchor.TopLeft:
			rect.x -= rect.x;
			rect.y += rect.y;
			
			// Starts the label at the texture's visual centre: +w/2 and -h/2 from a top-left
			// pivot, plus the scaled offsets.
			textOffset = new Vector2(rect.width*0.5f + attachedText.xPixelOffset, -(rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x - position.outsideFactor, position.y, position.zOrder);
			break;
		case PositionProp.Anchor.TopCenter:
			rect.y += rect.y;
			
			textOffset = new Vector2(attachedText.xPixelOffset, -(rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x, position.y + position.outsideFactor, position.zOrder);
			break;
		case PositionProp.Anchor.TopRight:
			rect.x += rect.x;
			rect.y += rect.y;
			
			textOffset = new Vector2(-(rect.width*0.5f) + attachedText.xPixelOffset, -(rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
			break;
		case PositionProp.Anchor.BottomLeft:
			rect.x -= rect.x;
			rect.y -= rect.y;
			
			textOffset = new Vector2(rect.width*0.5f + attachedText.xPixelOffset, (rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x - position.outsideFactor, position.y, position.zOrder);
			break;
		case PositionProp.Anchor.BottomCenter:
			rect.y -= rect.y;
			
			textOffset = new Vector2(attachedText.xPixelOffset, (rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x, position.y - position.outsideFactor, position.zOrder);
			break;
		case PositionProp.Anchor.BottomRight:
			rect.x += rect.x;
			rect.y -= rect.y;
		
			textOffset = new Vector2(-(rect.width*0.5f) + attachedText.xPixelOffset, (rect.height*0.5f) + attachedText.yPixelOffset);
			outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
			break;
		}
		
		myTex.pixelInset = rect;
		// inside is always the configured position. The element only starts at outside for
		// DefaultOutside; None and DefaultInside start on screen.
		myTex.transform.position = inside = new Vector3(position.x, position.y, position.zOrder);
		
		if (position.blendMode == PositionProp.BlendMode.DefaultOutside) {
			myTex.transform.position = outside;
		}
		
		// Both fonts are required; without them textNode stays null, and setText and Rumble both
		// write through textNode.
		if ( enableAttachedText && attachedText.FontHD != null && attachedText.FontLD != null ) {			
			
			GameObject pNode = new GameObject(name + "_attachedText");
			pNode.transform.parent = transform;
			// Local z one above zOrder, so the label draws in front of its own texture.
			pNode.transform.localPosition = new Vector3(0,0,position.zOrder + 1);
			
			pNode.AddComponent<GUIText>();
			
			textNode = pNode.guiText;
			
			textNode.anchor = attachedText.anchor;
			textNode.alignment = TextAlignment.Center;
			
			textNode.pixelOffset = textOffset;
			
			textNode.font = isHD ? attachedText.FontHD : attachedText.FontLD;
			textNode.material = isHD ? attachedText.FontHD.material : attachedText.FontLD.material;
			textNode.material.color = attachedText.CustomColor;
			
			textNode.text = "empty";
			
		} else {
			Debug.LogWarning("'" + name + "' is missing a font.");
		}
	}
	
	/// <summary>
	/// outValue -1 hides the number, so (-1, "x") gives "x". With enrage set and a value below 5,
	/// alpha follows 1 - PingPong(time, 0.5), which runs between 0.5 and 1. It only flashes if
	/// setText is called every frame.
	/// </summary>
	public void setText(int outValue, string additional, bool enrage = false) {
		textNode.text = (outValue == -1 ? string.Empty : outValue.ToString()) + additional;
		
		// add enrage flash effect
		if (enrage && outValue < 5) {
			float str = 1 - Mathf.PingPong(Time.time, 0.5f);
			textNode.font.material.color = new Color(
				attachedText.CustomColor.r,
				attachedText.CustomColor.g,
				attachedText.CustomColor.b,
				str);
			
		} else {
			textNode.font.material.color = attachedText.CustomColor;
		}
	}
	
	/// <summary>
	/// Requests made while a fly runs are dropped, and visible is not updated for them.
	/// </summary>
	public void blend(bool blendIn) {
		if( !isBlending ) {
			visible = blendIn;
			StartCoroutine( fly (blendIn ? outside : inside, blendIn ? inside : outside) );
		}
	}
	
	IEnumerator fly (Vector3 From, Vector3 To) {
		isBlending = true;
		
		// Only a hide (visible false) can wait; showing starts moving at once.
		if (!visible && position.WaitThruBlending) {
			yield return new WaitForSeconds(1f);
		}
		
		// lerp rises by 4 per second, so a move takes about 0.25 s. It is a field, so it must be
		// reset to 0 for the next move.
		while (lerp < 1) {
			lerp += Time.deltaTime * 4;
			
			myTex.transform.position = Vector3.Lerp(From, To, lerp);
			yield return new WaitForEndOfFrame();
		}
		
		lerp = 0;
		isBlending = false;
	}
	
	public void doRumble (bool playAudio) {
		// Shaking needs the element to be visible, but the sound plays whether or not a shake
		// starts. attachedSound must be set whenever playAudio is true.
		if (!rumble && visible) {StartCoroutine( Rumble(transform, 0.334f) );}
		if (playAudio && !attachedSound.isPlaying) {attachedSound.Play();}
	}
	
	IEnumerator Rumble (Transform element, float duration) {
		rumble = true;
		
		Vector3 origine = element.position;
		Color origColor = textNode.font.material.color;
		
		while (duration > 0) {
			duration -= Time.deltaTime;
			
			// Each frame jumps from the stored origin by a deltaTime-sized fraction of a random
			// offset of up to 0.5, so the shake does not drift.
			element.position = Vector3.Lerp (origine, origine + (Random.insideUnitSphere * 0.5f), Time.deltaTime);
			// The remaining duration is the blend factor, so the text starts about a third of the
			// way to red and eases back to white.
			textNode.font.material.color = Color.Lerp(Color.white, Color.red, duration);
			yield return new WaitForEndOfFrame();
		}
		
		// Puts back the position and colour saved before the shake.
		element.position = origine;
		textNode.font.material.color = origColor;
		
		rumble = false;
	}
}
