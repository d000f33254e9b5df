using System;
using UnityEngine;

/// <summary>
/// A wrapper that talks to the Admob Interstitial API in real time. - Android only!
/// Call Prepare before using, and Free if you dispose of the interstitial ad. 
/// </summary>
public static class InterstitialManager
{
    #region Interstitial controls

    /// <summary>
    /// Loads an interstitial ad once.
    /// You need to call this first before any other call - usually from the Awake() method.
    /// This will initialize the plugin, then load an ad, but not automatically display it.
    /// 
    /// Note that Admob will automatically fade, hide or show ads due to various conditions,
    /// such as the app being backgrounded or the device's screen being turned off.
    /// No events will be dispatched for such things.
    /// </summary>
    /// 
    /// <param name="listener">Receives all interstitial-related events. May be null to ignore.</param>
    public static void Prepare(string interstitialAdUnitId, IInterstitialAdListener listener)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.InterstitialManager");
        // The native side receives the current activity, so Prepare must run after the Unity
        // activity exists.
        admobManager.CallStatic("prepare", new object[] { interstitialAdUnitId, new InterstitialAdListenerProxy(listener), currentActivity });
    }

    /// <summary>
    /// Checks whether the interstitial is loaded.
    /// </summary>
    public static bool IsReady { get { return isReady; } }

    /// <summary>
    /// Shows an interstitial ad if one is loaded. 
    /// </summary>
    public static void OpenInterstitial()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.InterstitialManager");
        admobManager.CallStatic("openInterstitial");
        // Recorded when the open is requested, even if no ad was loaded and nothing is shown.
        lastOpened = DateTime.Now;
    }

    public static DateTime LastOpened { get { return lastOpened; } }

    /// <summary>
    /// Holds default(DateTime) until the first OpenInterstitial call.
    /// </summary>
    static DateTime lastOpened;

    /// <summary>
    /// Changed only by the listener proxy and Free; the proxy callbacks may run off Unity's main
    /// thread.
    /// </summary>
    static bool isReady = false;

    /// <summary>
    /// Loads a new ad (usually calleded automatically).
    /// </summary>
    public static void LoadAd()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.InterstitialManager");
        admobManager.CallStatic("loadAd");
    }

    /// <summary>
    /// Removes resources and listeners - only necessary if the game wants to fully dispose of the interstitial - will require a call to Prepare before using the interstitial again (e.g. if you use this in OnDestroy).
    /// Usually you do not need to call this.
    /// </summary>
    public static void Free()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.InterstitialManager");
        admobManager.CallStatic("free");
        // Reset because no further load events arrive once the native side is freed.
        isReady = false;
    }
    #endregion

    #region event proxy

    /// <summary>
    /// Event Proxy - Sends all events to the specified host.
    /// </summary>
    class InterstitialAdListenerProxy : AndroidJavaProxy
    {
        protected readonly IInterstitialAdListener host;

        /// <summary>
        /// Uses the same Java listener interface as the banner proxy, so the method names here must
        /// match it.
        /// </summary>
        public InterstitialAdListenerProxy(IInterstitialAdListener host) : base("com.belrevik.googleplayservices.IAdListener")
        {
            this.host = host;
        }

        public void onAdFailedToLoad(int errorCode)
        {
            // Cleared before notifying, so the listener sees IsReady false.
            isReady = false;
            if (host != null) host.OnAdRequestFailed((AdRequestErrorCode)errorCode);
        }

        public void onAdLoaded(bool isPersonalized)
        {
            // Set before notifying, so OnAdReadyToShow can open the ad at once.
            isReady = true;
            if (host != null) host.OnAdReadyToShow(isPersonalized);
        }
        public void onAdOpened()
        {
            // An opened ad is used up; the next one must be loaded first.
            isReady = false;
            if (host != null) host.OnAdShowingInterstitial();
        }
        public void onAdLeftApplication()
        {
            if (host != null) host.OnAdClickedLeavingApp();
        }
        public void onAdClosed()
        {
            if (host != null) host.OnAdClosedReturningToApp();
        }

    }
    #endregion

    #region Interfaces

    /// <summary>
    /// Receives interstitial-related events.
    /// </summary>
    public interface IInterstitialAdListener
    {
        void OnAdRequestFailed(AdRequestErrorCode errorCode);
        void OnAdReadyToShow(bool isPersonalized);
        void OnAdShowingInterstitial();
        void OnAdClickedLeavingApp();
        void OnAdClosedReturningToApp();
    }
    #endregion

    #region enumerators
    /// <summary>
    /// Error codes received on ad request failures.
    /// </summary>
    public enum AdRequestErrorCode
    {
        /// <summary>
        /// Cast directly from Java ints, so these values must match the codes the Java side sends.
        /// </summary>
        InternalError = 0,
        InvalidRequestOrAdUnitId = 1,
        NetworkError = 2,
        NoFill = 3,
    }
    #endregion
}
