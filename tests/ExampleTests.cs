/*
 * Replays the repository's two sample input scripts through the host and checks where each ends.
 * The game sample must finish Compact's first easy mission with a perfect rank. The ads sample
 * must leave personalized consent stored and exactly one interstitial opened.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The README's two sample inputs, played as the example program plays them.</summary>
public class ExampleTests
{
	[Fact]
	public void TheGameSamplePlaysFromTheLogoToTheVictoryStars()
	{
		Game.Fresh();
		EngineHost.Start(0);
		Host.Run(new StringReader(File.ReadAllText(Repo.File("example/game-sample.txt"))));
		Assert.Equal("world_Compact", Application.loadedLevelName);
		LevelController level = Game.Find<LevelController>("_logic");
		Assert.True(level.FinishVictory.active);
		Assert.True(Game.Find<GUITexture>("rank_starC").enabled);
		// Rank 4 is the top rank, the one that lights the perfect badge after a win.
		Assert.Equal(4, GlobalInit.GameState.getRank("Compact", 1, true));
	}

	[Fact]
	public void TheDemoSampleAnswersTheConsentAndOpensTheAdScenes()
	{
		Game.Fresh(true);
		EngineHost.Start(0);
		Host.Run(new StringReader(File.ReadAllText(Repo.File("example/ads-sample.txt"))));
		Assert.Equal("interstitial", Application.loadedLevelName);
		Assert.True(com.belrevik.googleplayservices.AdConsentManager.Personalized);
		Assert.Equal(1, com.belrevik.googleplayservices.InterstitialManager.Opened);
	}
}
