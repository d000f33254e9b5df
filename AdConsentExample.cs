using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// An example to retrieve the user consent for showing ads and create a personalized AdRequest for Admob ads.
/// 
/// This consent screen may and should be customized. You can control the look and feel for the native GUI yourself.
/// If you already have native UI code in place, this code might even be directly applicable without Unity GUI.
/// </summary>
public class AdConsentExample : MonoBehaviour
{
    public string AdmobPublisherIds = "pub-3940256099942544";
    public DebugLocation DebugLocation = DebugLocation.SimulateRequiringConsentEeaUser;

    private AdConsentInfo info;
    private string displayText = "Retrieving ad consent information..";
    private bool shouldDisplayConsentScreen;
    private bool startTheGame;
    private float startAt;
    private bool isDebugBuild;
    private bool isDuplicate;

    void Awake()
    {
        // We do not get Debug.isDebugBuild in GUI thread
        isDebugBuild = Debug.isDebugBuild;

        // Never let two instances of this behavior run at once (e.g. when entering this scene from another one!)
        var others = FindObjectsOfType<AdConsentExample>();
        // Only the first instance requests consent; a duplicate destroys itself before asking
        // again.
        if (others.Any(o => o != this && !o.isDuplicate))
        {
            isDuplicate = true;
            Destroy(gameObject);
        }
        else
        {
            // Request ad providers information for the publisher, new users use whatever consent we can get
            AdConsentManager.Prepare(AdmobPublisherIds, OnAdConsentInfoReady, DebugLocation);
        }
    }

    /// <summary>
    /// May run on the Java callback thread, so it only sets fields that OnGUI reads on the next
    /// frame.
    /// </summary>
    private void OnAdConsentInfoReady(AdConsentInfo info)
    {
        this.info = info;

        displayText =
            String.Format("Current ad consent information: \n- {0}\n- {1}\n- {2}\n- {3}\n  {4}\n\nThe ads we will display will be {5}.",
                // Did they consent before?
                info.HasConsented ? "You consented before." : "You have not yet consented.",
                // Did they opt-in to personalized ads?
                info.HasAcceptedPersonalizedAds ? "You selected personalized ads." : info.HasConsented ? "You selected non-personalized ads." : "You did not opt for personalized ads yet.",
                // Are we ignoring their consent because they are too young?
                info.IsUnderAgeOfConsent ? "By our information you are under age and hence we must ignore your consent." : "We assume you are old enough to consent.",
                // Do regional laws require us to ask for their consent?
                info.UserLocationRequiresConsent ? "You need to give your consent for use of any personal data." : "You are based in a country without regulation of your privacy and use of your personal data does not require consent.",
                // This is just for testing - we can simulate different locations
                isDebugBuild ? (DebugLocation == DebugLocation.UseRealUserLocation ? "This development build uses your real location (you can simulate others by changing the setting in the scene component)." :
                    "This development build simulates " + (DebugLocation == DebugLocation.SimulateRequiringConsentEeaUser ? "an EEA user (requiring consent)" : "a Non-EEA user (no consent required)") + " (change in the scene component).")
                    : "This is a production build (uses your real location as determined by Admob).",
                // Just a bit of info about what we are going to display
                info.MayShowPersonalizedAds ? "personalized" : "non-personalized");

        // false here means consent is asked only where the user's location requires it.
        if (info.IsConsentNecessary(false))
        {
            // The user might consent or not, but we need to show them something
            shouldDisplayConsentScreen = true;
        }
        else
        {
            // We do not need to display the ad consent screen; proceed as needed (e.g. switch scenes)
            startTheGame = true;
        }
    }


    /// <summary>
    /// We need to show something as players might not yet have consented.
    /// </summary>
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(20, 20, Screen.width - 40, Screen.height - 40));
        GUILayout.BeginVertical();
        GUI.color = Color.white;
        GUILayout.Label(displayText);

        // info stays null until the native callback arrives, so the buttons cannot act on a
        // missing result.
        if (info != null && shouldDisplayConsentScreen)
        {
            GUI.color = Color.yellow;
            GUILayout.Label("\nCan we use your data to tailor ads for you?\nWe care about your privacy and data security. We keep this game free by showing ads. \nYou can change your preferences at any time in the options.");
            GUILayout.BeginHorizontal();
            GUI.color = Color.white;
            GUI.backgroundColor = Color.green;
            if (GUILayout.Button("Yes, show me relevant ads only", GUILayout.MaxWidth(200), GUILayout.MinHeight(40)))
            {
                // They agreed to personalized ads

                // Store the new consent so that personalized ads may be requested
                AdConsentManager.SetNewAdConsent(AdmobPublisherIds, true, false);

                // Assume user consented
                info.HasConsented = true;
                // Updated locally so the screen reflects the answer without another round trip to
                // the native side.
                info.HasAcceptedPersonalizedAds = true;
                displayText = "Thank you for answering. You will see personalized ads.";

                shouldDisplayConsentScreen = false;
                startTheGame = true;
            }
            GUI.color = Color.white;
            GUI.backgroundColor = Color.red;
            if (GUILayout.Button("No, show me generic ads", GUILayout.MaxWidth(200), GUILayout.MinHeight(40)))
            {
                // They did not agree to personalized ads

                // Store the new consent so that only non-personalized ads are requested
                AdConsentManager.SetNewAdConsent(AdmobPublisherIds, false, false);

                // Assume user consented
                info.HasConsented = true;
                // HasConsented stays true, so MayShowPersonalizedAds now returns false.
                info.HasAcceptedPersonalizedAds = false;
                displayText = "Thank you for answering. We will only display non-personalized ads.";

                shouldDisplayConsentScreen = false;
                startTheGame = true;
            }

            GUILayout.EndHorizontal();

            GUI.color = Color.grey;
            GUI.backgroundColor = Color.black;
            GUILayout.Label("\n\nOur ad providers collect data and store a unique identifier on your device to show you personalized ads. \nClick the following links to learn more about what the provider does.");

            if (info.AdProvidersForUsersLocation.Length > 0)
            {
                if (info.AdProvidersForUsersLocation.Length > 5)
                {
                    GUILayout.Label("There is a total of " + info.AdProvidersForUsersLocation.Length + " ad provider companies linked to the publisher(s). We will display the first 5 here. It is recommended to post these to an external web page to show in full, or to render a scrollable list of links.");
                }
                // Capped at five buttons to keep the screen short; the label above tells the user
                // how many there are in total.
                for (var i = 0; i < Mathf.Min(info.AdProvidersForUsersLocation.Length, 5); i++)
                {
                    var provider = info.AdProvidersForUsersLocation[i];
                    if (GUILayout.Button(String.Format("View {0}'s privacy policy", provider.Name), GUILayout.MaxWidth(405), GUILayout.MinHeight(40)))
                    {
                        Application.OpenURL(provider.PrivacyPolicyUrl);
                    }
                }
            }
            else if (info.UserLocationRequiresConsent)
            {
                // Shown when no providers are known and consent is required.
                GUILayout.Label("Your location does not require consent, and ad providers cannot be determined. You are about to give a general consent here.");
            }
            else
            {
                GUILayout.Label("No ad technology providers are currently known for this publisher id.");
            }
        }
        GUI.color = Color.white;
        GUI.backgroundColor = Color.black;

        if (startTheGame)
        {
            // Zero means no countdown yet; it is set and compared in time since the scene loaded.
            if (startAt == 0) startAt = Time.timeSinceLevelLoad + 20f;
            float secondsLeft = startAt - Time.timeSinceLevelLoad;
            GUILayout.Label(String.Format("\n\nThe game will start in {0} seconds..", Mathf.RoundToInt(secondsLeft)));
            if (info.HasConsented)
            {
                if (GUILayout.Button("I want to change my consent..", GUILayout.MaxWidth(405), GUILayout.MinHeight(40)))
                {
                    startTheGame = false;
                    // Reset to 0 so the countdown starts again from 20 seconds next time.
                    startAt = 0;
                    shouldDisplayConsentScreen = true;
                }
            }
            if (secondsLeft <= 0)
            {
                // Loads the scene at build index 1, which must exist in the build settings.
                Application.LoadLevel(1);
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }
}
