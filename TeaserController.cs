/*
 * Runs the startup work before the game proper: it asks for ad consent info through a callback,
 * writes default settings on a first start, and applies one-time settings changes guarded by
 * PlayerPrefs flags. It also stores which link the ad image opens. Update then waits for a logo
 * component to report done, or for it to be missing, before loading the next scene.
 */
using UnityEngine;

public class TeaserController : MonoBehaviour
{
	public enum SetBackLink
	{
		GooglePlay,
		SlideMe,
		QuasavioWebsite,
	}
	
	public SetBackLink setBackLink;
    private bool firstStartDetected;
    private bool logoUnavailable;
    private WsLogoController wl;



    void Start()
    {
        AdConsentManager.Prepare("YOUR_AD_PUBLISHER_ID", onAdConsentInfoReady, DebugLocation.Disabled);

        // This key is only read here, not written, so the branch runs on every launch until the
        // key exists.
        if (!PlayerPrefs.HasKey("FirstStart"))
        {
            firstStartDetected = true;
            GlobalInit.GameState.setRankRESET();
            GlobalInit.Setting.Sound = 1;
            GlobalInit.Setting.Music = 1;
            GlobalInit.GameState.LoadCar = 1;
            GlobalInit.GameState.LoadMission = 1;
            GlobalInit.GameState.LoadAsEasy = StartGameData.StartMissions.ASEASIER;
            // Devices with 600 MB of memory or less get quality level 0; all others get 1.
            if (SystemInfo.systemMemorySize <= 600) //RAM 512 MB
            {
                GlobalInit.Setting.Quality = 0;
            }
            else
            {
                GlobalInit.Setting.Quality = 1;
            }
            GlobalInit.Setting.MirrorHud = 0;
            Debug.Log("First-Start detected: getSoundState = " + GlobalInit.Setting.Sound + " / getMusicState = " + GlobalInit.Setting.Music + " / getQualityState = " + GlobalInit.Setting.Quality);
        }

        // Each guarded block runs once, because its flag key is written only after its work is
        // done.
        if (!PlayerPrefs.HasKey("sysPatched1601"))
        {
            GlobalInit.Setting.InputHud = 0;
            GlobalInit.Setting.AutoReverse = 1;

            int qL;
            if (SystemInfo.systemMemorySize <= 600) //RAM 512 MB
            {
                qL = 0;
                GlobalInit.Setting.SysMem = qL;
                GlobalInit.Setting.Quality = qL;
            }
            else
            {
                qL = 1;
                GlobalInit.Setting.SysMem = qL;
                GlobalInit.Setting.Quality = qL;
            }
			
			PlayerPrefs.SetInt("sysPatched1601", 1);
        }

        if (!PlayerPrefs.HasKey("sysPatched1612"))
        {
            if (PlayerPrefs.HasKey("sysVAL"))
            {
                PlayerPrefs.DeleteKey("sysVAL");                
            }
            GlobalInit.GameState.VAC = 0;

            PlayerPrefs.SetInt("sysPatched1612", 1);
        }


        // wsSuperAd reads this value as useBackLink to pick the link opened when the ad is
        // clicked; each enum member writes its own value, 0 to 2.
        switch (setBackLink)
        {
            case SetBackLink.GooglePlay:
                PlayerPrefs.SetInt("GsSBL", 0);
                break;
            case SetBackLink.SlideMe:
                PlayerPrefs.SetInt("GsSBL", 1);
                break;
            case SetBackLink.QuasavioWebsite:
                PlayerPrefs.SetInt("GsSBL", 2);
                break;
            default:
                PlayerPrefs.SetInt("GsSBL", 2);
                break;
        }



        wl = GetComponent<WsLogoController>();
        // With no logo component, Update moves on in its first frame.
        logoUnavailable = wl == null;
    }

    // ------------------------------
	
	private void onAdConsentInfoReady(AdConsentInfo info)
	{
		// This only clears the flag; a consenting user leaves it unchanged.
		if (!info.HasConsented)
		{
			GlobalInit.PolicyConsented = false;
		}
		
		Debug.Log(string.Format("Current ad consent information: \n- {0}\n- {1}\n- {2}\n- {3}\nThe ads we will display will be {4}.", 
		    info.HasConsented                   ? "You consented before." : "You have not yet consented.", 
		    info.HasAcceptedPersonalizedAds     ? "You selected personalized ads." : info.HasConsented ? "You selected non-personalized ads." : "You did not opt for personalized ads yet.", 
		    info.IsUnderAgeOfConsent            ? "By our information you are under age and hence we must ignore your consent." : "We assume you are old enough to consent.", 
		    info.UserLocationRequiresConsent    ? "You need to give your consent for use of any personal data." : "You are based in a country without regulation of your privacy and use of your personal data does not require consent.", 
		    info.MayShowPersonalizedAds         ? "personalized" : "non-personalized")
		);
	}

    // ------------------------------

    void Update()
    {
		// The first test short-circuits, so wl is never read when it is missing.
		if (logoUnavailable || wl.done)
		{
	        // A first start always goes to the policy scene, as does missing consent.
	        if (!firstStartDetected && GlobalInit.PolicyConsented)
			    Application.LoadLevel("loader_aml");
			else
				Application.LoadLevel("loader_policy");	
		}
    }
}
