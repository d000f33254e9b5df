/*
 * Shows a button's count caption, a glow and four rank graphics (bronze, silver, gold, perfect),
 * with HD or LD assets chosen from GlobalInit.Setting.IsHD. Start caches the caption, the glow and
 * the rank elements, and hides them all. It returns early unless exactly four rank elements are
 * assigned. call then shows the number and sets each rank to its earned or disabled texture for
 * rankState -1 to 4, or it starts fadeOut, which fades the ranks and caption before hiding every
 * part. Start must have run before call, because call only works through the cached references.
 */
using UnityEngine;
using System.Collections;

public class ComplexButton : MonoBehaviour {
	
	public int callRank;
	
	[HideInInspector]
	public bool selectState;
	
	// count stuff
	[System.Serializable]
	public class Count {
		/// <summary>
		/// Shows count.caption after Start; each visible call replaces that text with the number it
		/// is given.
		/// </summary>
		public GUIText element;
		public string caption;
		public Font fontLD;
		public Font fontHD;
		
		public Color colorEnabled;
		public Color colorDisabled;
		
		public GUITexture glow;
		/// <summary>
		/// Used as-is on HD; on LD both sides are divided by 2.15, so 215x100 becomes 100x46.5.
		/// </summary>
		public Vector2 glowSizeInPx;
		public Color glowRecolor;
		
		public GUITexture Locked;
		public Vector2 lockSizeInPx;
	}
	public Count count;
	
	// rank stuff
	[System.Serializable]
	public class Ranking {
		
		// 0bronze, 1silver, 2gold, 3perfect
		public GUITexture[] elements;
		
		[System.Serializable]
		public class BaseGraphic {
			public Texture2D graphicHD;
			public Texture2D disabledHD;
			public Texture2D graphicLD;
			public Texture2D disabledLD;
		}
		/// <summary>
		/// Shared by bronze and silver: call gives both elements the same graphic or disabled
		/// texture.
		/// </summary>
		public BaseGraphic baseGraphics;
		
		[System.Serializable]
		public class GoldGraphic{
			public Texture2D graphicHD;
			public Texture2D disabledHD;
			public Texture2D graphicLD;
			public Texture2D disabledLD;
		}
		public GoldGraphic goldGraphics;
		
		[System.Serializable]
		public class SuperGraphic {
			public Texture2D graphicHD;
			public Texture2D graphicLD;
		}
		/// <summary>
		/// Used only by the perfect element, which has no disabled variant, so Start sets its
		/// texture once and call only toggles it.
		/// </summary>
		public SuperGraphic superGraphics;
	}
	public Ranking rank;
	
	bool hd;
	
	GUITexture glow;
	
	GUITexture rGold;
	GUITexture rSilver;
	GUITexture rBronze;
	GUITexture rPerfect;
	
	GUIText num;
	
	void Start () {
		
		hd = GlobalInit.Setting.IsHD;
		
		glow = count.glow;
		num = count.element;
		
		// Slots are matched by index: 0 bronze, 1 silver, 2 gold, 3 perfect. Any other length logs
		// an error and returns before the caption and glow are set up, leaving the cached rank
		// fields unset.
		if (rank.elements.Length == 4) {
			rBronze = rank.elements[0];
			rSilver = rank.elements[1];
			rGold  = rank.elements[2];
			rPerfect  = rank.elements[3];
			
			// Looks up the HD or LD clip by name on each element's Animation component; call later
			// plays these default clips.
			rBronze.animation.clip = hd ? rBronze.animation["hd_rank_bronze"].clip : rBronze.animation["ld_rank_bronze"].clip;
			rSilver.animation.clip = hd ? rSilver.animation["hd_rank_silver"].clip : rSilver.animation["ld_rank_silver"].clip;
			rGold.animation.clip = hd ? rGold.animation["hd_rank_gold"].clip : rGold.animation["ld_rank_gold"].clip;
			
			rPerfect.texture = hd ? rank.superGraphics.graphicHD : rank.superGraphics.graphicLD;
			// Centres the perfect texture on its pivot: a 64x32 graphic gets the inset (-32, -16,
			// 64, 32).
			rPerfect.pixelInset = hd ? new Rect(-(rank.superGraphics.graphicHD.width/2f), -(rank.superGraphics.graphicHD.height/2f), rank.superGraphics.graphicHD.width, rank.superGraphics.graphicHD.height) : new Rect(-(rank.superGraphics.graphicLD.width/2f), -(rank.superGraphics.graphicLD.height/2f), rank.superGraphics.graphicLD.width, rank.superGraphics.graphicLD.height);
			rPerfect.transform.position += Vector3.forward*5;
			
			// All ranks stay hidden until call shows them.
			rPerfect.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = false;
		} else {
			Debug.LogError(name + ": Invalid elements (" + rank.elements.Length + "/4)");
			return;
		}
		
		// count upper right corner attached stuff
		num.font = hd ? count.fontHD : count.fontLD;
		num.text = count.caption;
		num.material.color = count.colorEnabled;
		num.alignment = TextAlignment.Center;
		num.anchor = TextAnchor.MiddleCenter;
		num.transform.localPosition = new Vector3(0f,0f,2f);
		num.enabled = false;
		
		// Same 2.15 LD divisor as the other HUD scripts, so the glow matches the lower-resolution
		// art.
		float glowWidth = hd ? count.glowSizeInPx.x : count.glowSizeInPx.x / 2.15f;
		float glowHeight = hd ? count.glowSizeInPx.y : count.glowSizeInPx.y / 2.15f;
		
		// The glow is centred horizontally but sits off-centre vertically. With a height of 100, it
		// spans from y = -37 to 63 around the pivot.
		glow.pixelInset = new Rect(
			-(glowWidth * 0.5f),
			-(glowHeight * 0.37f),
			glowWidth,
			glowHeight);
		glow.color = count.glowRecolor;
		glow.transform.localPosition = Vector3.zero;
		glow.enabled = false;
	}
	
	/// <summary>
	/// rankState -1 is locked, 0 is nothing earned, and 1 to 4 earn bronze, silver, gold and
	/// perfect. Any other value still enables the caption, the glow and the three lower ranks, but
	/// keeps their textures from the previous call. When visible is false, the other arguments are
	/// ignored.
	/// </summary>
	public void call (int rankState, int numCaption, bool visible) {
		
		if (visible) {
			num.text = numCaption.ToString();
			
			// Turns everything on first and lets each case narrow it down. rPerfect keeps its
			// previous state unless case -1 or case 4 sets it.
			rGold.enabled = rSilver.enabled = rBronze.enabled = num.enabled = true;
			glow.enabled = (rankState >= 0);
			
			switch (rankState) {
				case -1: //locked
					// Locked leaves only the number, tinted with the disabled colour.
					num.material.color = count.colorDisabled;
					
					glow.enabled = rPerfect.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = false;
					break;
					
				case 0: // visible, disabled
					num.material.color = count.colorEnabled;
					
					// Each higher case swaps one more rank from its disabled to its earned
					// texture: 1 lights bronze, 2 adds silver, 3 adds gold, and 4 also shows
					// perfect.
					rBronze.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
					rSilver.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
					rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
					
					glow.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = true;					
					rPerfect.enabled = false;
					
					// Replays the clips chosen in Start each time the button is shown.
					rBronze.animation.Play();
					rSilver.animation.Play();
					rGold.animation.Play();
					break;

				case 1: // bronze
					num.material.color = count.colorEnabled;
					
					rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rSilver.texture = hd ? rank.baseGraphics.disabledHD : rank.baseGraphics.disabledLD;
					rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
					
					glow.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = true;					
					rPerfect.enabled = false;
					
					rBronze.animation.Play();
					rSilver.animation.Play();
					rGold.animation.Play();
					break;
					
				case 2: // silver
					num.material.color = count.colorEnabled;
					
					rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rGold.texture = hd ? rank.goldGraphics.disabledHD : rank.goldGraphics.disabledLD;
					
					glow.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = true;					
					rPerfect.enabled = false;
					
					rBronze.animation.Play();
					rSilver.animation.Play();
					rGold.animation.Play();
					break;
					
				case 3: // gold
					num.material.color = count.colorEnabled;
					
					rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rGold.texture = hd ? rank.goldGraphics.graphicHD : rank.goldGraphics.graphicLD;
					
					glow.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = true;					
					rPerfect.enabled = false;
					
					rBronze.animation.Play();
					rSilver.animation.Play();
					rGold.animation.Play();
					break;
					
				case 4: // perfect
					num.material.color = count.colorEnabled;
					
					rBronze.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rSilver.texture = hd ? rank.baseGraphics.graphicHD : rank.baseGraphics.graphicLD;
					rGold.texture = hd ? rank.goldGraphics.graphicHD : rank.goldGraphics.graphicLD;
					
					glow.enabled = rPerfect.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = true;
					
					rBronze.animation.Play();
					rSilver.animation.Play();
					rGold.animation.Play();
					break;
			}
			
		} else {
			StartCoroutine( fadeOut() );
		}
	}
	
	
	/// <summary>
	/// Both alphas drop by 2 per second. The caption starts from its current alpha, so 1 takes
	/// about 0.5 s. The ranks start at 0.5 and reach zero after about 0.25 s, while the loop keeps
	/// running until the caption is gone.
	/// </summary>
	IEnumerator fadeOut () {
		float numA = num.material.color.a;
		float rankA = 0.5f;
		while (numA > 0) {
			
			numA -= Time.deltaTime * 2f;
			rankA -= Time.deltaTime * 2f;
			
			// The 0.5 grey keeps the rank textures at their normal colour while only alpha
			// changes. The glow is not faded here and is only switched off after the loop.
			rBronze.color = rPerfect.color = rGold.color = rSilver.color = new Color(0.5f, 0.5f, 0.5f, rankA);
			
			num.material.color = new Color (num.material.color.r, num.material.color.g, num.material.color.b, numA);
			
			yield return new WaitForEndOfFrame();
		}
		
		num.enabled = glow.enabled = rPerfect.enabled = rGold.enabled = rSilver.enabled = rBronze.enabled = false;
		// Restores the neutral grey tint at the normal 0.5 alpha so the ranks show normally the
		// next time call makes them visible.
		rBronze.color = rPerfect.color = rGold.color = rSilver.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}
}
