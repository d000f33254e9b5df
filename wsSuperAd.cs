using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// This class displays a cross-promotion image which links to the distinctive advertised game.
/// </summary>
public class wsSuperAd : MonoBehaviour
{
	/// <summary>
	/// Align the advertisement on the screen.
	/// </summary>
	public enum AlignModes
	{
		Left,
		Right,
		Center,
		TopCenter,
		TopLeft,
		TopRight,
		BottomCenter,
		BottomLeft,
		BottomRight
	};
	
	/// <summary>
	/// The mode the ad should be displayed in.
	/// </summary>
	public enum SuperAdModes
	{
		/// <summary>
		/// No Reference Field set and no Alignment. Simply display and link.
		/// </summary>
		Smart,
		
		/// <summary>
		/// Align ad to ReferenceField. Alignment will be ignored.
		/// </summary>
		SmartRefAlign,
		
		/// <summary>
		/// Top center alignment. ReferenceField will be ignored. Ads must be a combination of 512 x 256 px or 200 x 100 px 
		/// </summary>
		Legacy,
		
		/// <summary>
		/// No link is used ans no GameObject created. You have to handle positioning and linking by yourself. 
		/// </summary>
		TextureOnly,
	}

	/// <summary>
	/// The mode of this advertisement.
	/// </summary>
	public SuperAdModes AdMode = SuperAdModes.SmartRefAlign;
	
    /// <summary>
    /// The GUITexture which is used as the reference for alignment and as the reference for colorization.
    /// </summary>
    /// <remarks>
	/// The color of this GUITexture will be used to colorize the advertisement. Its position and width will be used for alignment. If colorization or alignment isn't wanted, leave field empty.
	/// Connect the advertisement to another GUITexture to display the ad by its colors.
	/// </remarks>
	public GUITexture ReferenceField;
	
	/// <summary>
	/// The texture which is displayed as an advertisement.
	/// </summary>
	[HideInInspector]
	public Texture2D deliveredTexture;
	
	/// <summary>
	/// The texture object.
	/// </summary>
	[HideInInspector]
	public GUITexture displayTex;
	
	/// <summary>
	/// Used to align the ad to an allowed position.
	/// </summary>
	public AlignModes Alignment = AlignModes.Center;
	
	/// <summary>
	/// The url for the text file which holds the link to the advertisement picture.
	/// </summary>
	public string ca = string.Empty;
	
	/// <summary>
	/// The url to the origin of all advertisements.
	/// </summary>
	public string caa = string.Empty;
	
	/// <summary>
	/// The base url to the game; the ad is linked to.
	/// </summary>
	public string cla = string.Empty;
	
	/// <summary>
	/// The string which is send back to the creator of this advertisement.
	/// </summary>
	private string deliveredMsg = string.Empty;
	
	    
	// for debug only:
	public GUIText adlog;
	
	private bool loading;
	private bool swapNow;
	private bool clicked;
	private int useBackLink;

	/// <summary>
	/// Checks the parameter and aligment of the advertise to prevent displaying errors.
	/// </summary>
	/// <returns>void</returns>
    void Start()
	{
		// Falls back to Smart so that later code never dereferences a missing ReferenceField.
		if (AdMode == SuperAdModes.SmartRefAlign && !ReferenceField)
		{
			AdMode = SuperAdModes.Smart;
			Debug.LogError("[wsSuperAd]: You try to align the ad, but the ReferenceField is empty.");
		}
		
		if (AdMode == SuperAdModes.Legacy && Alignment != AlignModes.TopCenter)
		{
			Alignment = AlignModes.TopCenter;
			Debug.LogWarning("[wsSuperAd]: Legacy ad can only be aligned to top center.");
		}
		
		// 0, 1 or 2 as written by TeaserController; when the key is missing, GetInt returns 0 and
		// the first link is used.
		useBackLink = PlayerPrefs.GetInt("GsSBL");
	}
	

	/// <summary>
	/// Checks if mouse button was pressed on the advertisement. Also checks if advertisement object is present and initiate Coroutine to load advertisement.
	/// </summary>
	/// <returns>void</returns>
    void Update()
	{
		if (displayTex)
		{
			// The ad takes the reference field's color on every frame, so fades on that field also
			// apply to the ad.
			if (AdMode == SuperAdModes.SmartRefAlign)
				displayTex.color = ReferenceField.color;
			
			// clicked is never reset, so a click opens a link only once per component lifetime.
			if (!clicked && Input.GetMouseButtonDown(0) && displayTex.HitTest(Input.mousePosition))
			{
				clicked = true;
				GlobalInit.LogActionCall(cla, ActionName.AdImage);
				
				switch(useBackLink)
            	{
					case 0:
						Application.OpenURL("https://play.google.com/store/apps/developer?id=Quasavio+Studios");
						break;
					case 1:
						Application.OpenURL("http://slideme.org/user/quasaviostudios");
						break;
					case 2:
						Application.OpenURL("http://www.quasavio-studios.example");
						break;
					default:
						Application.OpenURL("http://www.quasavio-studios.example");                    
	                    break;
	            }
			}
		}
		else if (!loading && displayTex == null && deliveredTexture == null)
		{
			loading = true;
			StartCoroutine(loadImages());
		}
    }


	/// <summary>
	/// Loads the advertisement picture and creates a texture from cache (if exist).
	/// If cache isn't there, try to create texture from downloaded pictue.
	/// </summary>
	/// <returns>System.Collections.IEnumerator</returns>
	IEnumerator loadImages()
	{
		// ca returns the image path as text, and the image URL is caa + that path.
		WWW data = new WWW(ca);
		yield return data;
		
        if (String.IsNullOrEmpty(data.error))
		{
            var imgUrl = data.text;

            if (!string.IsNullOrEmpty(imgUrl))
            {
                var cached = GlobalInit.FromAdCache(imgUrl);
                // A cached texture narrower than 100 px is taken as a cache miss and downloaded
                // again.
                if (cached.width < 100)
                {
                    WWW aTex = new WWW(caa + imgUrl);
                    yield return aTex;

                    if (aTex.isDone && String.IsNullOrEmpty(aTex.error))
                    {
                        if (aTex.texture != null)
                        {
                            createAdField(aTex.texture);
                            GlobalInit.ToAdCache(aTex);
                        }
                    }
                }
                else
                {
                    createAdField(cached);
                }
            }
		}
		
		// Rate-limits retries: after a failure, Update starts another load only after 6 seconds.
		yield return new WaitForSeconds(6.0f);
		loading = false;
	}


	/// <summary>
	/// Creates a new GameObject as a child of this wsSuperAd object and add a GUITexture component.
	/// Positioning the GUITexture according to SuperAdMode.
	/// </summary>
	/// <param name="tex">The advertisement picture texture.</param>
	/// <returns>void</returns>
    void createAdField(Texture tex)
	{
		GameObject newAdField = new GameObject("sField");
		newAdField.transform.parent = transform;
		// Zero scale with z = 1 makes the GUITexture size come only from pixelInset.
		newAdField.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
		displayTex = newAdField.AddComponent<GUITexture>();
	    displayTex.texture = tex;
		
		switch (AdMode)
		{
			case SuperAdModes.Smart:
				displayTex.transform.localPosition = Vector3.zero;
		    	displayTex.pixelInset = getAlignedRect(tex.width, tex.height);
				break;
			
			case SuperAdModes.SmartRefAlign:
				displayTex.transform.position = ReferenceField.transform.position;
		    	displayTex.pixelInset = getAttachedRect(tex.width, tex.height, ReferenceField.pixelInset);
				break;
				
			case SuperAdModes.TextureOnly:
				// Only the texture is kept and the child object is removed; positioning and
				// linking are left to the caller.
				Destroy(displayTex.gameObject);
				deliveredTexture = (Texture2D)tex;
				break;
				
			case SuperAdModes.Legacy:
				// Viewport anchor at horizontal center, near the top; the TopCenter inset places
				// the image below it.
				displayTex.transform.localPosition = new Vector3(0.5f, 0.95f, 1);
		    	displayTex.pixelInset = getAlignedRect(tex.width, tex.height);
				break;
				
		}
	}


	/// <summary>
	/// Calculate the rectangular position of the texture attached to the reference field (e.g. on the bottom left)
	/// </summary>
	/// <param name="w">texture width</param>
	/// <param name="h">texture height</param>
	/// <param name="attachTo">reference rectangle</param>
	/// <returns>Rect</returns>
	/// <remarks>The measurement depends on the set screen resolution as this one was used to create the ads</remarks>
	/// <seealso cref="Rect"/>
	Rect getAttachedRect(float w, float h, Rect attachTo)
	{
		// Ads are designed for the full-size mode: "ld" divides by 2.15, and "md" uses 1.6/2.15
		// (about 0.74); other modes keep the size. Example: 512 px becomes 238 in "ld" and 381 in
		// "md".
		switch (GlobalInit.Setting.SizeMode())
		{
		    case "ld":
		        w = Mathf.Round(w / 2.15f);
		        h = Mathf.Round(h / 2.15f);
		        break;
		    case "md":
		        w = Mathf.Round(w / 2.15f * 1.6f);
		        h = Mathf.Round(h / 2.15f * 1.6f);
		        break;
		}

		// Right edge at the reference anchor, placed 2 px below the field's y offset.
		return new Rect(-w, attachTo.y - (h + 2), w, h);
	}
	
	
	/// <summary>
	/// Calculate the rectangular position of the texture when it should be aligned differently.
	/// </summary>
	/// <param name="w">texture width</param>
	/// <param name="h">texture height</param>
	/// <returns>Rect</returns>
	/// <remarks>The measurement depends on the set screen resolution as this one was used to create the ads</remarks>
	/// <seealso cref="Rect"/>
	Rect getAlignedRect(float w, float h)
	{
		// Same scaling as getAttachedRect; for example, a 200×100 texture becomes 93×47 in "ld".
		float pxWidth = GlobalInit.Setting.SizeMode() == "ld" ? Mathf.Round(w / 2.15f) : (GlobalInit.Setting.SizeMode() == "md" ? Mathf.Round(w / 2.15f * 1.6f) : w);
		float pxHeight = GlobalInit.Setting.SizeMode() == "ld" ? Mathf.Round(h / 2.15f) : (GlobalInit.Setting.SizeMode() == "md" ? Mathf.Round(h / 2.15f * 1.6f) : h);
		float pxLeft = 0.0f;
		float pxTop = 0.0f;
		
		// The offsets are from the anchor point: negative x moves left, and negative y moves down
		// in GUI pixel-inset space.
		switch (Alignment)
		{
			case AlignModes.Left:
		       pxLeft = 0;
		       pxTop = -(pxHeight * 0.5f);
				break;
				
			case AlignModes.Right:
		       pxLeft = -pxWidth;
		       pxTop = -(pxHeight * 0.5f);
				break;
				
			case AlignModes.Center:
		       pxLeft = -(pxWidth * 0.5f);
		       pxTop = -(pxHeight * 0.5f);
				break;
				
			case AlignModes.TopCenter:
		       pxLeft = -(pxWidth * 0.5f);
		       pxTop = -pxHeight;
				break;
				
			case AlignModes.BottomCenter:
		       pxLeft = -(pxWidth * 0.5f);
		       pxTop = 0;
				break;
				
			case AlignModes.TopRight:
		       pxLeft = -pxWidth;
		       pxTop = -pxHeight;
				break;
					
		   case AlignModes.TopLeft:
		       pxLeft = 0.0f;
		       pxTop = -pxHeight;
				break;
				
			case AlignModes.BottomRight:
		       pxLeft = -pxWidth;
		       pxTop = 0.0f;
				break;
					
		   case AlignModes.BottomLeft:
		       pxLeft = 0.0f;
		       pxTop = 0.0f;
				break;
				
			default:
		       pxLeft = -(pxWidth * 0.5f);
		       pxTop = -(pxHeight * 0.5f);
				break;
		}

		return new Rect(pxLeft, pxTop, pxWidth, pxHeight);
	}
}
