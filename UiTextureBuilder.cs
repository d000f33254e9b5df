/*
 * Loads a texture from Resources into the GUITexture on the same object in Awake and sets its
 * pixel inset. The resource name gains a size suffix from the global size mode for the Low,
 * LowHigh and LowMedHigh capabilities, and a language suffix when LanguageCheck is on. Width and
 * height come from custom sizes or the texture, may be rescaled for the size mode or replaced by
 * the screen size, and the anchor then sets the inset offset.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class UiTextureBuilder : MonoBehaviour
{
	[HideInInspector]
	public float width;
	[HideInInspector]
	public float height;
	
	public enum StretchMode {
		None,
		FullWidth,
		FullHeight,
		FullScreen
	}
	
	public StretchMode Stretch;
	
	public enum Anchors {
		Left,
		Right,
		Center,
		CenterTop,
		CenterBottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
	
	public Anchors AnchorAt = Anchors.CenterBottom;
	public Vector2 CustomPxSize = Vector2.zero;
	public Vector2 CustomMdSize;
	public Vector2 CustomHdSize;
	public bool LanguageCheck;
	public Capabilities Capable = Capabilities.LowHigh;
	
	public enum Capabilities {
		Low,
		LowHigh,
		LowMedHigh,
		None,
		RecalculateFromHd,
		RecalculateFromLd,
		CustomFromLd,
		CustomFixed
	}
	
	
	
	public string SubPath;
	public string TexName;
	
	[HideInInspector]
	public GUITexture my;
	
	float pivotX ;
	float pivotY ;
	
	
	void Awake (){
		
		my = guiTexture;
		
		string adoptedSuffix; 
		
		if ( Capable == Capabilities.Low || Capable == Capabilities.LowHigh || Capable == Capabilities.LowMedHigh) {
			
			switch ( GlobalInit.Setting.SizeMode() ) {
				
			case "ld":
				adoptedSuffix = "_LD";
				break;
				
			case "md":
				// "md" uses _MD only for LowMedHigh, and "hd" uses _HD unless the capability is
				// Low; every other capability gets no suffix.
				adoptedSuffix = (Capable == Capabilities.LowMedHigh)?"_MD":"_LD";
				break;
				
			case "hd":
				adoptedSuffix = (Capable == Capabilities.Low)?"_LD":"_HD";
				break;
				
			default:
				adoptedSuffix = "_LD";
				break;
			}
			
		} else {
			adoptedSuffix = string.Empty;
		}
		
		string adoptedLanguage;
		
		if ( LanguageCheck ) {
			// Any system language other than German gets the _EN variant.
			if ( GlobalInit.Setting.SysLang == "German" ) {
				adoptedLanguage = "_DE";
			} else {
				adoptedLanguage = "_EN";
			}
		} else {
			adoptedLanguage = string.Empty;
		}
		
		// For example, TexName Button with LowHigh in hd and LanguageCheck under English gives
		// UI/Button_HD_EN.
		string texPath = "UI/"+((SubPath.Length>0)?SubPath+"/":string.Empty)+this.TexName+adoptedSuffix+adoptedLanguage;
		
		my.texture = (Texture)Resources.Load (texPath,typeof(Texture2D));
		
		// A missing texture is logged and the fallback texture is loaded in its place before sizes
		// are read.
		if ( my.texture == null ) {			
			Debug.LogError("[UiTextureBuilder]: <"+name+"> Could not find the texture at '"+texPath+"'. Leave 'SubPath' blank if the texture is located at 'Resources/UI/'. Do not enter any slashes in the <TexName> field. ");
			Debug.LogWarning(name+": Using FALLBACK texture!");
			my.texture = (Texture)Resources.Load ("UI/Global/fallback",typeof(Texture2D));
		}
				
		// CustomFixed takes a per-mode size that is not scaled; CustomFromLd takes CustomPxSize
		// and is scaled below like an ld texture.
		if ( Capable == Capabilities.CustomFromLd || Capable == Capabilities.CustomFixed ) {
			
			if ( Capable == Capabilities.CustomFixed ) {
				switch ( GlobalInit.Setting.SizeMode() ) {
					
				case "ld":
					width = CustomPxSize.x;
					height = CustomPxSize.y;
					break;
					
				case "md":
					width = CustomMdSize.x;
					height = CustomMdSize.y;
					break;
					
				case "hd":
					width = CustomHdSize.x;
					height = CustomHdSize.y;
					break;
					
				default:
					width = CustomPxSize.x;
					height = CustomPxSize.y;
					break;
				}
				
			} else {
				width = CustomPxSize.x;
				height = CustomPxSize.y;
			}
		} else {
			width = my.texture.width;
			height = my.texture.height;
		}
		
		// Shrinks an hd-sized texture for lower modes without rounding: 430 wide becomes 200 in ld
		// and 268.75 in md, while hd keeps 430.
		if ( Capable == Capabilities.RecalculateFromHd) {
			switch ( GlobalInit.Setting.SizeMode() ) {
				
			case "ld":
				width /= 2.15f;
				height /= 2.15f;
				break;
				
			case "md":
				width /= 1.6f;
				height /= 1.6f;
				break;
			}
		}
		
		// Enlarges ld sizes and rounds them: 100 becomes 160 in md and 215 in hd.
		if (Capable == Capabilities.RecalculateFromLd|| Capable == Capabilities.CustomFromLd ) {
			
			switch ( GlobalInit.Setting.SizeMode() ) {			
				
			case "md":
				width *= 1.6f;
				height *= 1.6f;
				break;
				
			case "hd":
				width *= 2.15f;
				height *= 2.15f;
				break;
			}
			
			width = Mathf.RoundToInt(width);
			height = Mathf.RoundToInt(height);
		}
		
		
		// Stretching replaces the computed size on the chosen axis with the screen size, after all
		// scaling.
		switch ( Stretch )
		{
		case StretchMode.FullWidth:
			width = Screen.width;
			break;
			
		case StretchMode.FullHeight:
			height = Screen.height;
			break;
			
		case StretchMode.FullScreen:
			width = Screen.width;
			height = Screen.height;
			break;
		}
		
		// The offsets put the object's position at the chosen point of the rect; for example, 200
		// by 100 with CenterBottom gives an inset of (-100, 0, 200, 100), centered horizontally
		// and extending upward.
		switch ( AnchorAt ) 
		{
		case Anchors.Left:
			pivotX = 0;
			pivotY = -(height*.5f);
			break;
			
		case Anchors.Right:
			pivotX = -(width);
			pivotY = -(height*.5f);
			break;
			
		case Anchors.Center:
			pivotX = -(width*.5f);
			pivotY = -(height*.5f);
			break;
			
		case Anchors.CenterTop:
			pivotX = -(width*.5f);
			pivotY = -(height);
			break;
			
		case Anchors.CenterBottom:
			pivotX = -(width*.5f);
			pivotY = 0;
			break;
			
		case Anchors.TopRight:
			pivotX = -width;
			pivotY = -height;
			break;
			
		case Anchors.TopLeft:
			pivotX = 0;
			pivotY = -height;
			break;
			
		case Anchors.BottomRight:
			pivotX = -width;
			pivotY = 0;
			break;
			
		case Anchors.BottomLeft:
			pivotX = 0;
			pivotY = 0;
			break;
			
		default:
			pivotX = -(width*.5f);
			pivotY = 0;
			break;
		}
		
		my.pixelInset = new Rect(pivotX,pivotY,width,height);
		
	}
}
