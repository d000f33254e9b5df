using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Requests ad technology providers for a specified publisher id and returns corresponding consent
/// information for the end user.
/// 
/// To keep it simple, we will only look at user consent for personalized ads here.
/// You might extend it to also remind the user of other usages of their data, like analytics and crash reporting.
/// 
/// This is Android only!
/// </summary>
public static class AdConsentManager
{
    /// <summary>
    /// Receives the consent result from the Java side; the interface name passed to the base
    /// constructor must match the Java listener interface exactly or the callback is never wired.
    /// </summary>
    class AdConsentListenerProxy : AndroidJavaProxy
    {
        readonly Action<AdConsentInfo> callback;

        /// <summary>
        /// The callback is kept as given; Prepare rejects null before this is constructed, so the
        /// null check in onAdConsentInfo only matters for other callers.
        /// </summary>
        public AdConsentListenerProxy(Action<AdConsentInfo> callback) : base("com.belrevik.googleplayservices.IAdConsentListener")
        {
            this.callback = callback;
        }

        /// <summary>
        /// From IAdConsentListener.
        /// </summary>
        public void onAdConsentInfo(bool hasConsented, bool hasAcceptedPersonalizedAds, bool isUnderAgeOfConsent, bool userLocationRequiresConsent, string adProvidersInfo)
        {
            // The method name and parameter order must match the Java interface, since
            // AndroidJavaProxy dispatches by name and argument types.
            if (callback != null)
            {
                // A null or empty provider string yields an empty provider array, never null, so
                // callers can read Length directly.
                AdConsentInfo info = new AdConsentInfo(hasConsented, hasAcceptedPersonalizedAds, isUnderAgeOfConsent, userLocationRequiresConsent, AdProviderInfo.Parse(adProvidersInfo));
                // This runs on the thread the Java side calls from, not necessarily Unity's main
                // thread, so the callback should avoid Unity API calls that require the main
                // thread.
                callback(info);
            }
        }
    }

    /// <summary>
    /// Retrieve the current ad consent, the providers requiring consent, as well as their privacy policy links.
    /// </summary>
    /// <param name="forAdmobPublisherOrAdUnitIds">Can be a publisher id like "pub-0123456789012345" or a comma-separated list of ad unit ids like "ca-app-pub-0123456789012345/0123456789" to determine the ad technoly providers to retrieve.</param>
    /// <param name="callback">callback with results.</param>
    /// <param name="debugLocation">To simulate the end user's Admob location, you must set this to something other than UseRealUserLocation during development and testing.</param>
    public static void Prepare(string forAdmobPublisherOrAdUnitIds, Action<AdConsentInfo> callback, DebugLocation debugLocation)
    {
        // Checked before any native call so that a missing callback fails immediately instead of
        // the result being silently dropped.
        if (callback == null) throw new ArgumentNullException("callback");
        if (String.IsNullOrEmpty(forAdmobPublisherOrAdUnitIds))
        {
            throw new ArgumentException("No publisher specified for whose ad providers to retrieve the current ad consent (specify one or more publisher id like 'pub-0123456789012345' or ad unit ids like 'ca-app-pub-0123456789012345/0123456789', separated by comma.");
        }
        // A simulated location outside a development build is downgraded rather than rejected, so
        // a leftover test setting cannot change consent behaviour in production.
        if (debugLocation != DebugLocation.UseRealUserLocation && !Debug.isDebugBuild)
        {
            // Production builds must not use a fake location
            Debug.LogWarning("Debug location for ad consent is available only for development builds. You should deactivate any testing code for the production builds, e.g. debug locations!");
            // The int value of this enum is sent to Java at the end of this method, so the enum
            // values must stay aligned with the Java side.
            debugLocation = DebugLocation.UseRealUserLocation;
        }

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass adConsentManager = new AndroidJavaClass("com.belrevik.googleplayservices.AdConsentManager");
        // The argument order and types must match the Java prepare signature; the debug location
        // is sent as its int value.
        adConsentManager.CallStatic("prepare", new object[] { forAdmobPublisherOrAdUnitIds, new AdConsentListenerProxy(callback), currentActivity, (int)debugLocation });
    }

    /// <summary>
    /// If you already obtained user consent and now want to update it, do so here.
    /// This method does not verify whether the given consent is valid.
    /// </summary>
    /// <param name="userHasAgreedToPersonalizedAds">Set true to give your consent; false to opt out of personalized ads.</param>
    /// <param name="userIsKnownToBeUnderAgeOfConsent">Defines whether your end user's age is known or assumed to be in a range where we cannot ask for their consent (you must determine this using your own means).</param>
    public static void SetNewAdConsent(string forAdmobPublisherOrAdUnitIds, bool userHasAgreedToPersonalizedAds, bool userIsKnownToBeUnderAgeOfConsent)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass adConsentManager = new AndroidJavaClass("com.belrevik.googleplayservices.AdConsentManager");
        // The ids are passed through unchecked here, unlike in Prepare; the argument order must
        // match the Java setUserConsent signature.
        adConsentManager.CallStatic("setUserConsent", new object[] { forAdmobPublisherOrAdUnitIds, userHasAgreedToPersonalizedAds, userIsKnownToBeUnderAgeOfConsent, currentActivity });
    }
}

/// <summary>
/// The resulting consent and technology providers
/// </summary>
public class AdConsentInfo
{
    /// <summary>
    /// Dummy info to init values until they are set by the consent manager.
    /// </summary>
    public static readonly AdConsentInfo Dummy = new AdConsentInfo(false, false, false, true);

    public bool HasConsented;
    public bool HasAcceptedPersonalizedAds;
    public bool IsUnderAgeOfConsent;
    /// <summary>
    /// Read-only because it comes from the ad service's location check, while the three fields
    /// above are changed locally after the user answers.
    /// </summary>
    public readonly bool UserLocationRequiresConsent;

    public readonly AdProviderInfo[] AdProvidersForUsersLocation;

    /// <summary>
    /// With params, omitting the provider list gives an empty array rather than null, as Dummy
    /// does.
    /// </summary>
    public AdConsentInfo(bool hasConsented, bool hasAcceptedPersonalizedAds, bool isUnderAgeOfConsent, bool userLocationRequiresConsent, params AdProviderInfo[] adProvidersInfo)
    {
        HasConsented = hasConsented;
        HasAcceptedPersonalizedAds = hasAcceptedPersonalizedAds;
        IsUnderAgeOfConsent = isUnderAgeOfConsent;
        UserLocationRequiresConsent = userLocationRequiresConsent;
        AdProvidersForUsersLocation = adProvidersInfo;
    }

    /// <summary>
    /// Does the user's consent enable the display of personalized ads?
    /// </summary>
    public bool MayShowPersonalizedAds
    {
        // An existing answer decides: personalized only if accepted and not under age. Without an
        // answer, personalized ads are allowed only where the location does not require consent.
        get { return HasConsented ? HasAcceptedPersonalizedAds && !IsUnderAgeOfConsent : !UserLocationRequiresConsent; }
    }
    /// <summary>
    /// Should we display a consent interface, whether the user did not give consent, changed their mind, or did not give consent due to lack of provided data?
    /// 
    /// If the consent screen is disabled and the user location does not require consent, this returns false. Otherwise we must always show the consent screen until both conditions are met.
    /// </summary>
    /// <param name="requireConsentEvenIfNotRequiredForUserLocation">Set to true if you want to ask for consent (e.g. allowing to use personal data for personalized ads) even if not required, so the user has an opportunity to enable it. The same consent is used for showing ads and for our analytics and crash report services.</param>
    public bool IsConsentNecessary(bool requireConsentEvenIfNotRequiredForUserLocation)
    {
        // Example: location requires consent, no answer yet, not under age, gives true; the same
        // user marked under age gives false, because their answer would be ignored anyway.
        return (requireConsentEvenIfNotRequiredForUserLocation || UserLocationRequiresConsent) && !HasConsented && !IsUnderAgeOfConsent;
    }
}

/// <summary>
/// Information about an ad provider (whether invited or not) along with links to their privacy policy.
/// </summary>
public class AdProviderInfo
{
    public readonly string Id;
    public readonly string Name;
    public readonly string PrivacyPolicyUrl;

    public AdProviderInfo(string id, string name, string privacyPolicyUrl)
    {
        Id = id;
        Name = name;
        PrivacyPolicyUrl = privacyPolicyUrl;
    }

    /// <summary>
    /// Parses a string into an array of AdProviderInfo.
    /// </summary>
    /// <param name="info">Provider info in a string format as generated by AdProviderInfo.ToString().</param>
    public static AdProviderInfo[] Parse(string info)
    {
        // Return an empty array if no info
        if (string.IsNullOrEmpty(info)) return new AdProviderInfo[0];

        // One line per provider
        string[] lines = info.Split('\n');

        // Each line holds id, name and url separated by pipe
        List<AdProviderInfo> result = new List<AdProviderInfo>(lines.Length);
        // Lines without at least three pipe-separated fields are skipped, so a malformed line
        // drops only that provider.
        foreach (string line in lines)
        {
            if (line.Length > 0)
            {
                // Any field after the third is ignored; a name or URL containing '|' would be
                // split and misread.
                string[] fields = line.Split('|');
                if (fields.Length >= 3) result.Add(new AdProviderInfo(fields[0], fields[1], fields[2]));
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// The id, display name and privacy policy of the provider in AdProviderInfo format.
    /// </summary>
    public override string ToString()
    {
        // Produces the same id|name|url layout that Parse reads back.
        return Id + '|' + Name + '|' + PrivacyPolicyUrl;
    }
}
