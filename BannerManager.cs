using System;
using UnityEngine;

/// <summary>
/// A wrapper that talks to the Admob Banner API in real time. - Android only!
/// Call Prepare before using, and Free if you dispose of the banner ad. 
/// </summary>
public static class BannerManager
{
    #region Banner controls

    /// <summary>
    /// Initializes or changes an ad banner once.
    /// You need to call this first before any other call - usually from the Awake() method.
    /// This will initialize the plugin, then load an ad, but not automatically display it.
    /// 
    /// Use an empty ID as first parameter to display a test banner.
    /// 
    /// Note that Admob will automatically fade, hide or show ads due to various conditions,
    /// such as the app being backgrounded or the device's screen being turned off.
    /// No events will be dispatched for such things.
    /// </summary>
    /// 
    /// <param name="listener">Receives all banner-related events. May be null to ignore.</param>
    public static void Prepare(string bannerAdUnitId, BannerSize size, BannerPlacement placement, Color backgroundColor, IBannerAdListener listener)
    {
        AndroidJavaClass adSize = new AndroidJavaClass("com.google.android.gms.ads.AdSize");
        // Relies on BannerName listing the AdSize field names in the same order as BannerSize;
        // reordering either enum picks the wrong AdSize.
        AndroidJavaObject desiredSize = adSize.GetStatic<AndroidJavaObject>(((BannerName)size).ToString());

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // Packs the colour as 0xRRGGBB with no alpha; for example r=1, g=0.5, b=0 gives 0xFF7F00.
        // Components above 1 overflow into the neighbouring byte.
        int backgroundColorInt = (((int)(backgroundColor.r * 0xFF)) << 16) | (((int)(backgroundColor.g * 0xFF)) << 8) | ((int)(backgroundColor.b * 0xFF));

        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        // The placement is sent as its int value; negative values are the separate placements
        // defined in BannerPlacement.
        admobManager.CallStatic("prepare", new object[] { bannerAdUnitId, desiredSize, (int)placement, backgroundColorInt, new BannerAdListenerProxy(listener), currentActivity });
    }

    /// <summary>
    /// Checks whether the banner is loaded.
    /// </summary>
    public static bool IsReady { get { return isReady; } }

    /// <summary>
    /// Written only by the listener proxy callbacks and by Free; those callbacks may run off
    /// Unity's main thread.
    /// </summary>
    static bool isReady = false;

    /// <summary>
    /// Checks whether the banner view is currently shown.
    /// </summary>
    public static bool IsBannerShowing()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        // Asks the native side each time, unlike IsReady, which is a cached flag.
        return admobManager.CallStatic<bool>("isBannerShowing");
    }

    /// <summary>
    /// Shows the banner on the screen if not already shown. 
    /// </summary>
    public static void ShowBanner()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("showBanner");
    }
    /// <summary>
    /// Hides the banner view.
    /// </summary>
    public static void HideBanner()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("hideBanner");
    }
    /// <summary>
    /// Pauses banner ads for the requested lifecycle event; re-enable with ResumeAds. Used to stop playing audio during pause states.
    /// </summary>
    public static void PauseAds()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("pauseAds");
    }

    /// <summary>
    /// Resumes showing banners after a pause, depending on the banner's current state (whether loaded, shown and not timed-out).
    /// </summary>
    public static void ResumeAds()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("resumeAds");
    }

    /// <summary>
    /// Loads a new ad (usually calleded automatically).
    /// </summary>
    public static void LoadAd()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("loadAd");
    }

    /// <summary>
    /// Removes the banner view and releases resources and listeners - only necessary if the game wants to fully dispose of the banner - will require a call to Prepare before using the banner again (e.g. if you use this in OnDestroy).
    /// Use this if you do not want the banner to be further referenced. Usually you do not need to call this.
    /// </summary>
    public static void Free()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.BannerManager");
        admobManager.CallStatic("free");
        // Cleared here because, once the native side is freed, no load event will arrive to reset
        // it.
        isReady = false;
    }
    #endregion

    #region event proxy

    /// <summary>
    /// Event Proxy - Sends all events to the specified host.
    /// </summary>
    class BannerAdListenerProxy : AndroidJavaProxy
    {
        protected readonly IBannerAdListener host;

        public BannerAdListenerProxy(IBannerAdListener host) : base("com.belrevik.googleplayservices.IAdListener")
        {
            this.host = host;
        }

        public void onAdFailedToLoad(int errorCode)
        {
            // Mark not ready before notifying, so a listener that checks IsReady sees the failure.
            isReady = false;
            if (host != null) host.OnAdRequestFailed((AdRequestErrorCode)errorCode);
        }

        public void onAdLoaded(bool isPersonalized)
        {
            // Set before notifying, so the listener already sees IsReady true when OnAdSwitched
            // runs.
            isReady = true;
            if (host != null) host.OnAdSwitched(isPersonalized);
        }
        public void onAdOpened()
        {
            if (host != null) host.OnAdShowingOverlay();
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
    /// Receives banner-related events.
    /// </summary>
    public interface IBannerAdListener
    {
        void OnAdRequestFailed(AdRequestErrorCode errorCode);
        void OnAdSwitched(bool isPersonalized);
        void OnAdShowingOverlay();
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
        /// The values must match the integer codes sent by the Java side, since they are cast
        /// directly from them.
        /// </summary>
        InternalError = 0,
        InvalidRequestOrAdUnitId = 1,
        NetworkError = 2,
        NoFill = 3,
    }

    /// <summary>
    /// Available banner sizes.
    /// </summary>
    public enum BannerSize
    {
        /// <summary>
        /// The order must match BannerName, which supplies the AdSize name for each entry by
        /// position.
        /// </summary>
        _320X50dp,
        _310X100dp,
        _320X250dp,
        _468X60dp,
        _728X90dp,
        /// <summary>
        /// A dynamically calculated banner height with the maximum of 90. The banner width will occupy the full width of the device screen in dp.
        /// </summary>
        FullWidth90dpMaxHeight
    }

    /// <summary>
    /// Flags indicating how a child is to be positioned within a larger layout. The part of this that deals with precise positioning is not accessible.
    /// See http://developer.android.com/reference/android/view/Gravity.html
    /// See http://developer.android.com/reference/android/view/View.html#attr_android:layout_gravity
    /// </summary>
    enum Gravity
    {
        /// <summary>
        /// The values mirror the Android Gravity constants and are sent to Java as raw ints through
        /// BannerPlacement.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// Push object to the top of its container, not changing its size. (n)
        /// </summary>
        Top = 0x30,
        /// <summary>
        /// Push object to the bottom of its container, not changing its size. (s)
        /// </summary>
        Bottom = 0x50,
        /// <summary>
        /// Push object to the left of its container, not changing its size. (w)
        /// </summary>
        Left = 0x03,
        /// <summary>
        /// Push object to the right of its container, not changing its size. (e)
        /// </summary>
        Right = 0x05,
        /// <summary>
        /// Place object in the vertical center of its container, not changing its size.
        /// </summary>
        CenterVertical = 0x10,
        FillVertical = 0x70,
        CenterHorizontal = 0x01,
        FillHorizontal = 0x07,
        Center = CenterVertical | CenterHorizontal,
        Fill = FillVertical | FillHorizontal,
        ClipHorizontal = 0x08,
        MaskHorizontal = FillHorizontal,
        MaskVertical = FillVertical,
        /// <summary>
        /// Uses FlagRelative, which is declared further down; C# enum members may refer to later
        /// members.
        /// </summary>
        MaskHorizontalRelative = FlagRelative | MaskHorizontal,
        DisplayClipHorizontal = 0x01000000,
        DisplayClipVertical = 0x10000000,

        // Standard Layout term keywords, used for languages written reading from left to right (eg European languages and Russian)
        Start = FlagRelative | Left,
        End = FlagRelative | Right,

        FlagAxisSpecified = 0x0001,
        FlagAxisPullBefore = 0x0002,
        FlagAxisPullAfter = 0x0004,
        FlagAxisClip = 0x0008,

        // Relative Layout Modes (Flags)
        FlagRelative = 0x00800000,
        FlagAxisXShift = 0,
        FlagAxisYShift = 4
    }

    /// <summary>
    /// The banner will appear once it was loaded, and will be affixed on the specified corner of the screen.
    /// Negative values are for "separate" placements, where the banner is always displayed outside the app's container.
    /// Use either BannerSize.FullWidth90dpMaxHeight or a fixed size and choose your portrait and landscape sizes.
    /// Bigger sizes require larger screens.
    /// </summary>
    public enum BannerPlacement
    {
        /// <summary>
        /// Negation marks the separate placements; Bottom|CenterHorizontal is 0x51, so this value
        /// is -0x51. IsSeparate in BannerAd tests for a negative value.
        /// </summary>
        SeparateFromGameAtBottomCenter = -(int)(Gravity.CenterHorizontal | Gravity.Bottom),
        SeparateFromGameAtBottomLeft = -(int)(Gravity.Left | Gravity.Bottom),
        SeparateFromGameAtBottomRight = -(int)(Gravity.Right | Gravity.Bottom),
        OverlayOnBottomCenter = (int)(Gravity.CenterHorizontal | Gravity.Bottom),
        OverlayOnBottomLeft = (int)(Gravity.Left | Gravity.Bottom),
        OverlayOnBottomRight = (int)(Gravity.Right | Gravity.Bottom),
        OverlayOnTopCenter = (int)(Gravity.CenterHorizontal | Gravity.Top),
        OverlayOnTopLeft = (int)(Gravity.Left | Gravity.Top),
        OverlayOnTopRight = (int)(Gravity.Right | Gravity.Top)
    }
    #endregion

    /// <summary>
    /// Names of banner sizes usable in AdSize.GetStatic to obtain Admob AdSize objects, in the order of BannerSize.
    /// </summary>
    enum BannerName
    {
        /// <summary>
        /// Names must exactly match the static field names of the AdSize Java class, because they
        /// are passed as strings to GetStatic.
        /// </summary>
        BANNER,
        LARGE_BANNER,
        MEDIUM_RECTANGLE,
        FULL_BANNER,
        LEADERBOARD,
        SMART_BANNER
    }
}
