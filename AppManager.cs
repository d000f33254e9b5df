using UnityEngine;

/// <summary>
/// Provides miscellatenous methods and events related to the Admob API. - Android only!
/// </summary>
public static class AppManager
{
    /// <summary>
    /// To be called first, in an Awake() method which is guaranteed to be called first in your scene if possible.
    /// This uses Android library features already on app startup.
    /// Only call this once in your application; preferably in your title screen.
    /// </summary>
    public static void Prepare()
    {
        // Uses the current Unity activity, so this must run after the player activity exists,
        // which holds in Awake.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.AppManager");
        admobManager.CallStatic("prepare", new object[] { currentActivity });
    }

    /// <summary>
    /// To enter immersive mode, where only the full screen view is displayed and status/notification bars are hidden.
    /// This will only be used on Android 4.4 and above devices (API 19+).
    /// </summary>
    public static void SetImmersiveMode(bool state)
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.AppManager");
        // Sent to Java unchanged; on devices below API 19 the Java side decides what happens.
        admobManager.CallStatic("setImmersiveMode", new object[] { state });
    }

    /// <summary>
    /// Optional, releases native resources and listeners.
    /// </summary>
    public static void Free()
    {
        AndroidJavaClass admobManager = new AndroidJavaClass("com.belrevik.googleplayservices.AppManager");
        // Native listeners released here are set up again only by another call to Prepare.
        admobManager.CallStatic("free");
    }
}
