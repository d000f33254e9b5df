/*
 * Shows a scrollable consent screen. A privacy notice, a withdrawal note, a licence agreement and
 * product terms are joined, split into single lines and shown fourteen lines at a time in one
 * GUIText. Start lays out the scroll bar and buttons around the texture named "base", builds the
 * line array and starts staggered fade-ins. Update turns drags into the shared scroll fraction
 * txBias, rebuilds the visible window only when its first line changes, and moves the scroll
 * handle. The fading counter, shared by every fade coroutine, blocks button clicks until all fades
 * have ended.
 */
using UnityEngine;
using System.Collections;

public class PolicyController : MonoBehaviour
{
	// Headline & Header
	[Header("BASE")]
	public GUITexture Headline;
	public GUITexture Header;

	// Scroll TextField
	[Header("SCROLL-FIELD")]
	public GUITexture ScrollBar;
	public GUITexture ScrollBucket;
	public GUITexture ScrollBackground;

	// Text
	public GUIText txField;
	
	// Buttons

	[Header("BUTTONS")]
	public GUITexture Agree;
	public GUITexture Info;
	
	// Misc
	[Header("MISC")]
	[Range(0.0f,1.0f)]public float txBias;
	/// <summary>
	/// When true, scrolling uses mouse drags, otherwise touch deltas; Start sets it.
	/// </summary>
	private bool desktop;
	
	
	//--------------------------------------------------
	private Color backgroundFrom = new Color(0.03922f, 0.03922f, 0.03922f, 0.5f);
	private Color backgroundTo = new Color(0.86275f, 0.86275f, 0.86275f, 0.5f);
	//--------------------------------------------------
	
	
	private int len;
	private int from;
	private int curFrom = -1;				// Ist die vorherige Zeilen-Anzeige..
	/// <summary>
	/// Count of fade coroutines still running; Update ignores clicks while it is above zero, and
	/// each fade also uses it to stagger its own start.
	/// </summary>
	private int fading;
	string[] msgSplitted;
	private float fSize;
	/// <summary>
	/// Vertical viewport range the scroll handle travels, set once in Start after the layout.
	/// </summary>
	private Range bucketRange;
	private GUITexture refTex;
	
	/// <summary>
	/// Cached text of the current window, rebuilt only when the first visible line changes.
	/// </summary>
	private string curText;



	void Start()
	{
		// Read before the text is built, because the three headings size themselves from it.
		fSize = txField.fontSize;
		desktop = false;		// Setzen, wenn Scroll über Drag&Drop stattfinden soll
		
		// BASE übergeben und Rest anpassen
		refTex = GameObject.Find("base").guiTexture;
		arrangeImmediate();

		// BucketRange
		bucketRange = new Range { Min = ScrollBucket.transform.position.y, Max = refTex.transform.position.y-(refTex.pixelInset.height*0.715f/Screen.height) };
		
		// Splitting on newline makes each pre-wrapped line one array entry, so windows are counted
		// in lines; the blank pairs between sections become empty lines.
		msgSplitted = (getNewPrivacyText + "\n\n" + getWithdrawText + "\n\n" + getEulaText + "\n\n" + getProductText).Split('\n');
		len = msgSplitted.Length;
		
		// Starts all fade-ins at once; until they end, fading stays above zero and Update ignores
		// clicks.
		blendContent(true);
	}
	
	
	
	void Update()
	{
		// Debug-Move
		camera.backgroundColor = Color.Lerp(backgroundFrom, backgroundTo, Time.timeSinceLevelLoad);

		#region Scroll Control

		// Touch-Area filter nach Input
		if (fading<1 && Input.GetMouseButtonUp(0))
		{
			// Buttons react to a release, not a press, and only while they are enabled and no fade
			// is running.
			if (Info.enabled && Info.HitTest(Input.mousePosition))
			{
				Application.OpenURL("http://www.studio-site.example/mobile/en/privacy/");
			}
			
			if (Agree.enabled && Agree.HitTest(Input.mousePosition))
			{
				// Consent is recorded in three places before the scene changes: the ad consent
				// call, GlobalInit.PolicyConsented and the persisted FirstStart key.
				AdConsentManager.SetNewAdConsent("pub-0000000000000000", true, false);
				
				GlobalInit.PolicyConsented = true;
				PlayerPrefs.SetInt("FirstStart", 1);
				Application.LoadLevel("loader_aml");
			}
		}


		if (desktop)
		{
			// Mouse drags count only while the pointer is over the base texture; one unit of the
			// Mouse Y axis moves the bias by 0.01.
			if (Input.GetMouseButton(0) && refTex.HitTest(Input.mousePosition))
			{
				txBias = Mathf.Clamp01(txBias + Input.GetAxis("Mouse Y")*0.01f);
			}
		}
		else
		{
			for (int i = 0; i<Input.touchCount; i++)
			{
				Touch t = Input.touches[i];
				
				#region AVOID TRIGGER IF NOT WIPED
				// Ended touches are skipped; an upward swipe of 100 pixels over the base raises
				// txBias by 0.1 and scrolls toward the end.
				if (t.phase != TouchPhase.Ended)
				{
					if (refTex.HitTest(t.position))
					{
						txBias = Mathf.Clamp01(txBias + t.deltaPosition.y*0.001f);
					}
				}
				#endregion
				
			}
		}
		
		from = Mathf.RoundToInt(len*txBias);
		from = Mathf.Clamp(from, 0, len-14);
		
		// Nur wenn eine Scrollung stattfindet
		if (from != curFrom)
		{
			curText = msgCurrent(from, Mathf.Min(from+14, len)-1);

			curFrom = from;
		}

		txField.text = curText;
		#endregion

		manageScrollbar();

	}
	
	
	/// <summary>
	/// The handle moves 15% faster than the bias and is clamped, so it reaches the end of
	/// bucketRange at a txBias of about 0.87 (0.87 × 1.15 ≈ 1) and rests there; z 3 keeps it in
	/// front of the bar at z 2.
	/// </summary>
	void manageScrollbar()
	{
		// Berechnungsbasis: TxBias mit Offset: 0 - 0.85
		ScrollBucket.transform.position = new Vector3(ScrollBucket.transform.position.x, bucketRange.GetRangeValue(Mathf.Clamp01(txBias + (0.15f*txBias))), 3f);
	}



	
	/// <summary>
	/// Joins the lines from starts to ends with newlines between them and none after the last; a
	/// negative start is raised to 0, and a start past the end yields an empty string.
	/// </summary>
	string msgCurrent(int starts, int ends)
	{
		System.Text.StringBuilder newCaption = new System.Text.StringBuilder();
		
		// Both ends are inclusive, so the caller passes the last line of its 14-line window; ends
		// is capped at the last array index.
		for (int e= Mathf.Max(0,starts); e<=Mathf.Min(ends, msgSplitted.Length-1); e++)
		{
			newCaption.Append(msgSplitted[e]);
			
			if (e<Mathf.Min(ends, msgSplitted.Length-1))
				newCaption.Append("\n");
		}
		
		return newCaption.ToString();
	}
	
	
	/// <summary>
	/// The heading uses a rich-text size tag at 1.5 times the field's font size, so a fontSize of
	/// 20 gives size=30.
	/// </summary>
	private string getNewPrivacyText
	{
		get
		{
			return "<b><size=" +Mathf.RoundToInt(fSize*150f/100f)+ ">Information about privacy:</size></b>\n"+
				"To keep this app free for you, we utilize Google services. Identifiers from your de-\n"+
					   "vice are used to personalise content and ads, to provide social media features and/\n"+
					   "or to analyse traffic.\n"+
					   "These identifiers and other information from your device might also be shared with \n"+
					   "social media, advertising and analytics partners. Learn more about how data is used\n"+
					   "by our partners by clicking the <b>More Information</b> button below.";
		}
	}

	private string getWithdrawText
	{
		get
		{
			return "You can <b>REVOKE YOUR CONSENT AT ANY TIME</b> by uninstalling this app.";
		}
	}

	/// <summary>
	/// Lines are wrapped by hand with explicit newlines, since the text is later split and windowed
	/// by line.
	/// </summary>
	private string getEulaText
	{
		get
		{
			return  "<b><size=" + Mathf.RoundToInt(fSize*150f/100f) + ">End User License Agreement (\"EULA\")</size></b>\n" +
					"of Quasavio Studios GbR (\"we\" / \"us\") for any of our software products.\n" +
					"\n" +
					"<i>By installing the software you acknowlege that you have understood and agreed to </i>\n" +
					"<i>these terms. You are legally bound to them as long as you are in the possession of a </i>\n" +
					"<i>copy of the software.</i>\n" +
					"\n" +
					"1. License: We grant to you a non-exclusive license to use a single copy of the sof\n" +
					"   tware for your personal, non-commercial home entertainment on your device, bound\n" +
					"   to your device account you used to download it. You cannot sell or transfer the \n" +
					"   license.\n" +
					"\n" +
					"2. Restrictions: You are prohibited from decompiling, disassembling or reverse engi\n" +
					"   neering (or otherwise attempting to gain access to source code), editing, modify\n" +
					"   ing, publishing, offering, renting or broadcasting any part of the software.\n" +
					"\n" +
					"3. Ownership: The software is property of Quasavio Studios (who retain all right,\n" +
					"   title and interest in it and reserve all rights not explicitly expressed in here)\n" +
					"   and is subject to German and international copyright as well as intellectual \n" +
					"   property laws and treaties.\n" +
					"\n" +
					"4. Limited Warranty: ALL WARRANTIES, EXPRESSED OR IMPLIED, INCLUDING, BUT NOT LIMIT\n" +
					"   ED TO, WARRANTIES OF MERCHANTABILITY, FITNESS FOR A PARTICULAR PURPOSE, TITLE, A\n" +
					"   ND NON-INFRINGEMENT, OR WARRANTIES THAT THE SOFTWARE WILL BE ERROR-FREE, SECURE \n" +
					"   OR VIRUS-FREE, ARE HEREBY EXPRESSLY DISCLAIMED, TO THE MAXIMUM EXTENT PERMITTED \n" +
					"   BY APPLICABLE LAW.\n" +
					"\n" +
					"5. Limited Liability: IN NO EVENT SHALL WE BE LIABILITY TO YOU FOR ANY DIRECT DAMAG\n" +
					"   ES, LOSSES, OR CAUSES OF ACTION ARISING OUT OF OR RELATING TO THIS EULA AND/OR Y\n" +
					"   OUR USE OF THE SOFTWARE EXCEEDING THE AMOUNT PAID BY YOU FOR THE SOFTWARE. IN NO\n" +
					"   EVENT WILL WE BE LIABLE FOR ANY INDIRECT, SPECIAL, INCIDENTAL, CONSEQUENTIAL, OR\n" +
					"   ANY OTHER TYPE OF DAMAGES (INCLUDING WITHOUT LIMITATION DAMAGES RELATING TO LOST\n" +
					"   PROFITS, LOSS OF DATA, PRIVACY, NEGLIGENCE OR OTHER DUTY OF CARE), EVEN IF WE HA\n" +
					"   VE BEEN ADVISED OF THE POSSIBILITY OF SUCH DAMAGES. You understand and agree tha\n" +
					"   t it would not be economically or reasonably possible for us to provide the soft\n" +
					"   ware to you without these limitations.\n" +
					"\n" +
					"6. Governing Law & Venue: This EULA will be governed by and construed in accordance\n" +
					"   with the laws of Germany. Venue for any action hereunder shall lie exclusively i\n" +
					"   n the state and courts of Germany and you hereby consent and submit to the perso\n" +
					"   nal jurisdiction of such courts.\n" +
					"\n" +
					"7. INDEMNIFICATION: You agree to indemnify, defend and hold us harmless, including \n" +
					"   our respective employees, officers, directors and personnel from any claims, los\n" +
					"   ses, damages, liabilities, including attorneys' fees, arising out of your violat\n" +
					"   ion of this EULA and/or your use or misuse of the software.\n" +
					"\n" +
					"8. Privacy Statement: We may use means to verify the validity of your license while\n" +
					"   you use the software. No personal or identifying information will be collected o\n" +
					"   r stored by us.\n" +
					"   We may collect anonymous usage statistics for purposes of improving the product.\n" +
					"   This data is not shared with third parties and can't be used for identification.\n" +
					"\n" +
					"<i>Severability Clause:</i> Should any of the above statements be declared void or unenfor\n" +
					"ceable under the laws of your jurisdiction, the other statements shall still apply \n" +
					"and the statements in question shall be interpreted, construed or reformed to the e\n" +
					"xtent reasonably required to render it valid, enforceable and consistent with the o\n" +
					"riginal intent underlying such provision, and such invalidity or unenforceability w\n" +
					"ill not affect any other provision of this EULA. The German language version of thi\n" +
					"s EULA will control its interpretation.";
		}
	}




	private string getProductText
	{
		get
		{
			return  "<b><size=" + Mathf.RoundToInt(fSize*150f/100f) + ">Product-Specific Agreement & Information: </size></b>\n" +
					"The cars in this game are artistic interpretations which may have similarities to t\n" +
					"heir original models, but do in no way resemble or represent them (power, behavior,\n" +
					"sound etc. are freely modelled for purposes of dramatic effect).\n" +
					"\n" +
					"We reserve the right to make any changes on any car or mission within upcoming rele\n" +
					"ases, irrespective of whether the car or mission was purchased via in-app purchasem\n" +
					"ent or was part of a free or paid mission package. Items purchased in the game cann\n" +
					"ot be returned, but can be refunded on a per-case basis.\n" +
					"\n" +
					"After purchasing the 'ad free' package via in-app purchasements, ads can, for verif\n" +
					"ication purposes, only be deactivated when there is an active connection to your Go\n" +
					"ogle account or the Google Play store at the time you start the game.\n" +
					"\n" +
					"We cannot guarantee the in-app billing service to be available at all times.\n" +
					"This app is ad-supported. We are not affiliated with any of the advertisers, who ar\n" +
					"e solely liable for their content.";
		}
	}



// - - - - - - - - - - - - - - - - - - - - - - - - - - - - FADE & REINIT
	
	void blendContent(bool visible)
	{
		// Headline and Header use overblend, which always starts from transparent and waits only
		// 0.25 s; the others start from their current colour after 0.5 s. Passing false fades them
		// all out and disables them.
		StartCoroutine(fade(Headline, visible, true));
		StartCoroutine(fade(Header, visible, true));

		StartCoroutine(fade(ScrollBackground, visible, false));
		StartCoroutine(fade(ScrollBar, visible, false));
		StartCoroutine(fade(ScrollBucket, visible, false));
		StartCoroutine(fade(txField, visible));

		StartCoroutine(fade(Info, visible, false));
		StartCoroutine(fade(Agree, visible, false));
	}

	/// <summary>
	/// Each call increments fading synchronously inside StartCoroutine, so after the first wait it
	/// holds the number of fades still running; with all eight still running, each waits a further
	/// 8 × 0.05 = 0.4 s.
	/// </summary>
	IEnumerator fade(GUITexture tex, bool visible, bool overblend)
	{
		fading++;
		
		yield return new WaitForSeconds(!overblend ? 0.5f : 0.25f);
		
		float t = 0.0f;
		float tOff = 0;
		
		// Grey 0.5 with alpha 0.5 is the GUITexture colour that shows the image as drawn, so the
		// target is either the plain image or a fully transparent one.
		Color ccur = overblend ? (visible) ? new Color(0.5f,0.5f,0.5f,0f) : new Color(0.5f,0.5f,0.5f,0.5f) : tex.color;
		Color cto = (visible) ? new Color(0.5f,0.5f,0.5f,0.5f) : new Color(0.5f,0.5f,0.5f,0f);
		
		tex.enabled = true;


		
		// If the colour already equals the target, the animation is skipped and only the enabled
		// state is set.
		if (ccur!=cto)
		{
			if (fading>0)
			{
				yield return new WaitForSeconds(fading*0.05f);
			}
			
			tOff = Time.time;
			
			// t grows by 2.5 per second, and Color.Lerp clamps t at 1, so running on until 1.1
			// guarantees a frame with the exact target colour, about 0.44 s after the start.
			while (t<1.1f)
			{
				t = (Time.time - tOff)*2.5f;
				
				tex.color = Color.Lerp(ccur, cto, t);
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Hidden elements end up disabled, so Update's enabled checks stop hidden buttons from
		// reacting.
		tex.enabled = visible;
		
		fading--;
	}
	
	/// <summary>
	/// The text version waits 0.5 s, staggers by fading × 0.1 s, and lerps toward opaque or
	/// transparent black at 2 per second, taking about 0.55 s.
	/// </summary>
	IEnumerator fade(GUIText tex, bool visible)
	{
		fading++;
		
		yield return new WaitForSeconds(0.5f);
		
		float t = 0.0f;
		float tOff = 0;
		
		Color ccur = tex.color;
		Color cto = (visible) ? new Color(0f,0f,0f,1f) : new Color(0f,0f,0f,0f);
		
		
		tex.enabled = true;
		
		if (ccur!=cto)
		{
			if (fading>0)
			{
				yield return new WaitForSeconds(fading*0.1f);
			}
			
			tOff = Time.time;
			
			while (t<1.1f)
			{
				t = (Time.time - tOff)*2f;
				
				tex.color = Color.Lerp(ccur, cto, t);
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		tex.enabled = visible;
		
		fading--;
	}
	
// -------------------------

	string formatFloatingText(string text, int maxLineLength)
	{
		string formattedText = string.Empty;
		
		if (text.Length > maxLineLength)
		{
			int newLineInc = 1;
			
			formattedText = text;
			for (int i=0, sucLen=formattedText.Length; i<sucLen; i++)
			{
				if (((i)/(82*newLineInc)) == 1)
				{
					formattedText = formattedText.Insert(i, "\n");
					newLineInc++;
				}
			}
		}
		
		return formattedText;
	}



	/// <summary>
	/// Positions are viewport fractions, so pixel offsets are divided by the screen size; the
	/// margin fillter is 16 pixels for ld, 26 for md and 34 for any other mode.
	/// </summary>
	void arrangeImmediate()
	{
		float sw = Screen.width;
		float sh = Screen.height;

		float fillter = (GlobalInit.Setting.SizeMode()=="ld") ? 16f : (GlobalInit.Setting.SizeMode()=="md") ? 26f : 34f;

		// The bar sits fillter pixels inside the base's right edge, assuming the base's inset is
		// centred: a base 800 px wide with fillter 26 on a 1280 px screen gives an x offset of
		// (800-52) × 0.5 / 1280 ≈ 0.29.
		ScrollBar.transform.position = new Vector3(refTex.transform.position.x + ((refTex.pixelInset.width-(fillter*2f))*0.5f/sw), refTex.transform.position.y, 2f);	// Z:2
		ScrollBucket.transform.position = new Vector3(refTex.transform.position.x + ((refTex.pixelInset.width-(fillter*2f))*0.5f/sw), refTex.transform.position.y, 3f);

		// Agree is centred on the base's right edge and Info on its left edge, both
		// (height+fillter)/2 pixels below the base's centre.
		Agree.transform.position = new Vector3(refTex.transform.position.x + (refTex.pixelInset.width*0.5f/sw), refTex.transform.position.y - ((refTex.pixelInset.height+fillter)*0.5f/sh), 2f);	// Z:2
		Info.transform.position = new Vector3(refTex.transform.position.x - (refTex.pixelInset.width*0.5f/sw), refTex.transform.position.y - ((refTex.pixelInset.height+fillter)*0.5f/sh), 2f);		// Z:2
	}
}
