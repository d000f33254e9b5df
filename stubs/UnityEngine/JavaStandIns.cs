// Stand-ins of the Java classes that the Android bridge calls (Unity's player activity, the ad
// library's AdSize, and the ad/consent plugin's managers). They are not the ad or consent services:
// they keep plain state, settable by a test, and answer the listeners as a device would.
using System;
using System.IO;
using UnityEngine;

namespace com.unity3d.player
{
	public static class UnityPlayer
	{
		public static AndroidJavaObject currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
	}
}

namespace com.google.android.gms.ads
{
	public static class AdSize
	{
		public static AndroidJavaObject BANNER = new AndroidJavaObject("BANNER");
		public static AndroidJavaObject LARGE_BANNER = new AndroidJavaObject("LARGE_BANNER");
		public static AndroidJavaObject MEDIUM_RECTANGLE = new AndroidJavaObject("MEDIUM_RECTANGLE");
		public static AndroidJavaObject FULL_BANNER = new AndroidJavaObject("FULL_BANNER");
		public static AndroidJavaObject LEADERBOARD = new AndroidJavaObject("LEADERBOARD");
		public static AndroidJavaObject SMART_BANNER = new AndroidJavaObject("SMART_BANNER");
	}
}

namespace com.belrevik.googleplayservices
{
	public static class AppManager
	{
		public static int Prepared;
		public static bool ImmersiveMode;
		public static void prepare(AndroidJavaObject activity) { Prepared++; }
		public static void setImmersiveMode(bool state) { ImmersiveMode = state; }
		public static void free() { Prepared = 0; }
	}

	/// <summary>
	/// The stored consent lasts in a file beside the player prefs, as the consent library keeps it
	/// on a device. Debug location 1 simulates an EEA user, 2 a user elsewhere, 0 the real location.
	/// </summary>
	public static class AdConsentManager
	{
		public static bool RealLocationRequiresConsent;
		public static bool UnderAgeOfConsent;
		public static string Providers = "1|Example Ad Network|https://ads.example.org/privacy\n2|Example Analytics|https://analytics.example.org/privacy";
		public static int LastDebugLocation;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ad_consent.txt"); } }
		public static bool HasConsented { get { return File.Exists(FilePath); } }
		public static bool Personalized { get { return HasConsented && File.ReadAllText(FilePath).Trim() == "1"; } }
		public static void Forget() { File.Delete(FilePath); }

		public static void prepare(string publisherIds, AndroidJavaProxy listener, AndroidJavaObject activity, int debugLocation)
		{
			LastDebugLocation = debugLocation;
			bool requires = debugLocation == 1 || debugLocation != 2 && RealLocationRequiresConsent;
			listener.Invoke("onAdConsentInfo", new object[] { HasConsented, Personalized, UnderAgeOfConsent, requires, Providers });
		}

		public static void setUserConsent(string publisherIds, bool personalized, bool underAge, AndroidJavaObject activity)
		{
			File.WriteAllText(FilePath, personalized ? "1" : "0");
			UnderAgeOfConsent = underAge;
		}
	}

	public static class BannerManager
	{
		public static AndroidJavaProxy Listener;
		public static string Size;
		public static int Placement, BackgroundColor, Prepared, Loads;
		public static bool Showing, Paused;
		/// <summary>A test sets an error code here to make the next load fail with it.</summary>
		public static int FailNextLoadWith = -1;

		public static void prepare(string adUnitId, AndroidJavaObject size, int placement, int backgroundColor, AndroidJavaProxy listener, AndroidJavaObject activity)
		{
			Size = size.javaClass; Placement = placement; BackgroundColor = backgroundColor; Listener = listener; Prepared++;
		}
		public static void loadAd()
		{
			Loads++;
			if (Listener == null) return;
			int fail = FailNextLoadWith;
			FailNextLoadWith = -1;
			if (fail >= 0) Listener.Invoke("onAdFailedToLoad", new object[] { fail });
			else Listener.Invoke("onAdLoaded", new object[] { AdConsentManager.Personalized });
		}
		public static void showBanner() { Showing = true; }
		public static void hideBanner() { Showing = false; }
		public static bool isBannerShowing() { return Showing; }
		public static void pauseAds() { Paused = true; }
		public static void resumeAds() { Paused = false; }
		public static void free() { Listener = null; Showing = false; }
	}

	public static class InterstitialManager
	{
		public static AndroidJavaProxy Listener;
		public static bool Loaded;
		public static int Loads, Opened;

		public static void prepare(string adUnitId, AndroidJavaProxy listener, AndroidJavaObject activity) { Listener = listener; }
		public static void loadAd()
		{
			Loads++;
			if (Listener == null) return;
			Loaded = true;
			Listener.Invoke("onAdLoaded", new object[] { AdConsentManager.Personalized });
		}
		public static void openInterstitial()
		{
			if (Listener == null || !Loaded) return;
			Loaded = false; Opened++;
			Listener.Invoke("onAdOpened", new object[0]);
			Listener.Invoke("onAdClosed", new object[0]);
		}
		public static void free() { Listener = null; Loaded = false; }
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
		public string gamerSid { get; set; }
	}

	/// <summary>Stand-in of the ad service: ready once initialized, and every show finishes.</summary>
	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }
		public static int ShowCount;
		public static void Initialize(string appId, bool testMode) { isInitialized = true; }
		public static bool IsReady() { return isInitialized; }
		public static void Show(string zoneId, ShowOptions options)
		{
			ShowCount++;
			EngineHost.Print("[ad] shown");
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
