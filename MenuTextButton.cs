using UnityEngine;

/// <summary>
/// Start always writes guiText, so a GUIText component must be present on the same object.
/// </summary>
[RequireComponent(typeof(GUIText))]
public class MenuTextButton : MonoBehaviour
{
	public bool ShowForPlacing;

	// Text
	public CaptionProps caption;
	[System.Serializable]
	public class CaptionProps
	{
		public enum UseLanguage {Auto, English, German, French, Russian}
		public UseLanguage Language;

		[System.Serializable]
		public class Alts
		{
			public string English, German, French, Russian;
		}
		public Alts[] alts;
	}

	// Position
	public PositionProp Position;
	[System.Serializable]
	public class PositionProp
	{
		public float x, y;
		public int zOrder = 1;
	}

	// Font
	public FontProps fonts;
	[System.Serializable]
	public class FontProps
	{
		public enum ForceFont {No, LD, HD}
		public ForceFont forceFont;
		public Font FontLD, FontMD, FontHD;		// Standard-Single-Size-Font
		public Color CustomColor = Color.white;	// Wird mit dem Standard-Single-Size-Font zugewiesen
	}

	// Shwubble-Movement
	public ShwubbleProps shwubbleParameter;
	[System.Serializable]
	public class ShwubbleProps
	{
		public enum Side {Left, Right, Top, Bottom}
		public Side fromToSide;
		public float DriveSpeed;				// Geschwindigkeit der Bewegung
		public float DistanceInPercent;		// Optionale(!) Entfernung in Prozent der Screen-Breite/Höhe
		public float CallOffset;				// Abweichung des Start-Aufrufs für versetzten Start
	}


	// Locals and Referencen - - - - - - - - - - - - - - - - - - - - -
	[HideInInspector]public bool clickable = true;
	private GUIText button;
	private bool isHD;			// Einzige Referenz zur HD-Auflösung/ansonsten wird SizeMode verwendet!
	private string language;	// GlobalInit-Sprache oder Inspector-Sprache (siehe Start)

	#region ■■■■■ INTERFACE ■■■■■

	// Initialisierung erfolgt bei Programmstart
	private void Start()
	{
		isHD = GlobalInit.Setting.IsHD;
		button = guiText;
		
		// Standard-Größe auf 0 skalieren
		transform.localScale = new Vector3(0, 0, 1);
		
		// Auto takes the system language string from GlobalInit; any other choice uses the enum
		// name, which must match the case labels below exactly.
		language = (caption.Language == CaptionProps.UseLanguage.Auto) ? GlobalInit.Setting.SysLang : caption.Language.ToString();
		
		// Text auf Alt 0 setzen
		if (caption.alts.Length > 0)
		{
			// An empty German, French or Russian entry falls back to English; an unknown language
			// also shows English.
			switch (language)
			{
		  	case "English":
				button.text = caption.alts[0].English;
				break;
			case "German":
				button.text = (caption.alts[0].German.Length>0) ? caption.alts[0].German : caption.alts[0].English;
				break;
			case "French":
				button.text = (caption.alts[0].French.Length>0) ? caption.alts[0].French : caption.alts[0].English;
				break;
			case "Russian":
				button.text = (caption.alts[0].Russian.Length>0) ? caption.alts[0].Russian : caption.alts[0].English;
				break;
			default:
				button.text = caption.alts[0].English;
				break;
			}
		}
		else
		{
			// With no alts the caption becomes a red marker and a warning is logged, so a missing
			// caption shows up on screen.
			button.text = ">>!<<";
			button.material.color = Color.red;
			Debug.LogWarning("Empty TextField detected: '"+button.name+"'");
		}
		
		
		// Font je nach GlobalInits-AspectRatio trennen und Farbe anwenden
		if (fonts.FontMD != null)
		{
			// FontMD set selects the font by SizeMode; any mode other than "md" or "hd" uses the
			// LD font.
			switch (GlobalInit.Setting.SizeMode())
			{
			case "ld":
				button.font = fonts.FontLD;
				button.material = fonts.FontLD.material;
				break;
			case "md":
				button.font = fonts.FontMD;
				button.material = fonts.FontMD.material;
				break;
			case "hd":
				button.font = fonts.FontHD;
				button.material = fonts.FontHD.material;
				break;
			default:
				button.font = fonts.FontLD;
				button.material = fonts.FontLD.material;
				break;
			}
		}
		else
		{
			// Without an MD font only the HD flag decides, so FontLD and FontHD must both be
			// assigned or the material lookup fails.
			button.font = isHD ? fonts.FontHD : fonts.FontLD;
			button.material = isHD ? fonts.FontHD.material : fonts.FontLD.material;
		}
		
		// Farbe gilt sowohl für den Standard-HD-Font als auch für den Standard-LD-Font
		// Each button colours its own copy of the font material; a missing caption stays red.
		button.material = new Material(button.material);
		button.material.color = (caption.alts.Length > 0) ? fonts.CustomColor : Color.red;
		button.pixelOffset = Vector2.zero;	// pixelOffset wird im Start vom Pausemenü ggf. gesetzt


		// Position zuweisen (orginalPosition im Inspector beachten -> Z-Einstellung im Inspector)
		// Hiermit werden die Buttons in einer Reihe angeordnet und sind noch nicht animiert / sind außerhalb des Displays, um animiert zu erscheichen
		transform.localPosition = new Vector3(Position.x, Position.y, Position.zOrder);
		
		// Visibility is set only here; later showing and hiding is done by another component.
		button.enabled = ShowForPlacing;	// Sichtbarkeit einmalig setzen, wird von f.MenuUI verwaltet
	}


	public void SwitchAltCaption(int index)
	{
		// The index is clamped, so out-of-range values show the first or last alt; an empty alts
		// array still fails here.
		index = Mathf.Clamp(index, 0, caption.alts.Length-1);
		
		// Text bei Veränderung setzen
		switch (language)
		{
		case "English":
			button.text = caption.alts[index].English;
			break;
		case "German":
			button.text = (caption.alts[index].German.Length>0) ? caption.alts[index].German : caption.alts[index].English;
			break;
		case "French":
			button.text = (caption.alts[index].French.Length>0) ? caption.alts[index].French : caption.alts[index].English;
			break;
		case "Russian":
			button.text = (caption.alts[index].Russian.Length>0) ? caption.alts[index].Russian : caption.alts[index].English;
			break;
		default:
			button.text = caption.alts[index].English;
			break;
		}
	}
	
	
	
	#endregion

}
