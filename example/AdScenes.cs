using UnityEngine;
using static Kit;

/// <summary>The ad plugin's demo: the consent screen, then the scenes that InterstitialAd opens.</summary>
public static class AdScenes
{
	public static void Register()
	{
		EngineHost.AddScene("consent", () =>
		{
			GameObject immersive = Go("immersive");
			immersive.AddComponent<ImmersiveMode>();
			immersive.AddComponent<ShowRealFPS>();
			Go("consent").AddComponent<AdConsentExample>();
		});
		EngineHost.AddScene("overlay_banner", () =>
		{
			BannerAd banner = Go("banner").AddComponent<BannerAd>();
			banner.Size = BannerManager.BannerSize._320X50dp;
			banner.Placement = BannerManager.BannerPlacement.OverlayOnBottomCenter;
			Interstitial();
		});
		EngineHost.AddScene("separate_banner", () =>
		{
			Go("banner").AddComponent<BannerAd>();
			Interstitial();
		});
		EngineHost.AddScene("interstitial", Interstitial);
	}

	// Kept across the demo's scenes, so that its buttons lead on from each.
	static void Interstitial()
	{
		InterstitialAd ad = Go("interstitial").AddComponent<InterstitialAd>();
		ad.DoNotDestroy = true;
		ad.MinDelayBetweenInterstitials = 10;
	}
}
