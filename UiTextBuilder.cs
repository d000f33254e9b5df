/*
 * Assigns a font from Resources to the GUIText on the same object once, in Awake, and then may
 * remove itself. The global size mode picks either a suffixed static font or, for dynamic fonts,
 * an unsuffixed font plus a computed font size.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class UiTextBuilder : MonoBehaviour
{
	[HideInInspector]
	public GUIText element;
	public bool RemoveComponent = true;
	public string SubPath;
	public string FontName;
	
	public bool IsDynamicFont;
	public float SmallestSize = 10;
	public LMHValues SizeConversionFactor = new LMHValues()
		{
			LD = 1,
			MD = 1.6f,
			HD = 2.15f
		};
	public AdoptSizeMode AdoptToSize;
	public AdaptTypes AdoptTyp;
	public LMHValues ManualSizes;
	
	[System.Serializable]
	public class LMHValues {
		public float LD;
		public float MD;
		public float HD;
	}
	public enum AdaptTypes {
		AutomaticFromLow,
		UseManualSizes
	}
	
	public enum AdoptSizeMode {
		Ld,
		LdHd,
		LdMdHd
	}
	void Awake (){
		
		element = guiText;
		
		string adoptedSizeMode;
				
		if ( !IsDynamicFont ) {
			// "md" gets the _MD font only with LdMdHd, and "hd" gets _HD unless the mode is Ld;
			// anything else, including an unknown mode, falls back to _LD.
			switch ( GlobalInit.Setting.SizeMode() )
			{
			case "ld":
				adoptedSizeMode = "_LD";
				break;
			case "md":
				if ( AdoptToSize == AdoptSizeMode.LdMdHd ) {
					adoptedSizeMode = "_MD";
				} else {
					adoptedSizeMode = "_LD";
				}
				break;
			case "hd":
				if ( AdoptToSize != AdoptSizeMode.Ld ) {
					adoptedSizeMode = "_HD";
				} else {
					adoptedSizeMode = "_LD";
				}
				break;
			default:
				adoptedSizeMode = "_LD";
				break;
			}
		} else {
			adoptedSizeMode = string.Empty;
		}
		
		// For example, SubPath Menu, FontName Title and _HD give UI/Menu/Title_HD; an empty
		// SubPath adds no folder.
		string fontPath = "UI/"+((SubPath.Length>0)?SubPath+"/":string.Empty)+this.FontName+adoptedSizeMode;
		
		
		float adoptedFontSize = 0;
		
		if ( IsDynamicFont ) {
			switch ( GlobalInit.Setting.SizeMode() )
			{
			case "ld":
				// Sizes follow the same mode rules as the suffixes; for example, SmallestSize 10
				// in hd with LdHd gives 21.5, rounded to 22.
				adoptedFontSize = ( SmallestSize * SizeConversionFactor.LD );
				break;
			case "md":
				if ( AdoptToSize == AdoptSizeMode.LdMdHd ) {
					adoptedFontSize = SmallestSize * SizeConversionFactor.MD;
				} else {
					adoptedFontSize = SmallestSize * SizeConversionFactor.LD;
				}
				break;
			case "hd":
				if ( AdoptToSize != AdoptSizeMode.Ld ) {
					adoptedFontSize = SmallestSize * SizeConversionFactor.HD;
				} else {
					adoptedFontSize = SmallestSize * SizeConversionFactor.LD;
				}
				break;
			default:
				adoptedFontSize = SmallestSize * SizeConversionFactor.LD;
				break;
			}
		}
				
		Font guiFont = (Font)Resources.Load(fontPath,typeof(Font));
		this.element.font = guiFont;
		this.element.material = guiFont.material;
		// Static fonts get size 0, which makes the GUIText use the font's own size.
		this.element.fontSize = (IsDynamicFont)?Mathf.RoundToInt(adoptedFontSize):0;
		
		if ( RemoveComponent ) {
			Destroy (this);
		}
	}
	
}
