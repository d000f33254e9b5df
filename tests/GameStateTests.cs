/*
 * Checks the stored mission ranks and car locks through the GS calls alone, with no scene loaded.
 * A rank of -1 is a locked mission, 0 is open but unplayed, and 1 to 4 are wins. Wins feed star
 * totals that unlock the next car. Every test starts from fresh state with all ranks reset.
 */
using UnityEngine;
using Xunit;
using GS = GlobalInit.GameState;

public class GameStateTests
{
	public GameStateTests() { Game.Fresh(); GS.setRankRESET(); }

	[Fact]
	public void ResetOpensOnlyTheFirstMissionOfEachCarAndDifficulty()
	{
		Assert.Equal(0, GS.getRank("Compact", 1, true));
		Assert.Equal(0, GS.getRank("Villian", 1, false));
		Assert.Equal(-1, GS.getRank("Compact", 2, true));
		Assert.Equal(-1, GS.getRank("Elegant", 6, false));
	}

	[Fact]
	public void WinningOpensTheNextMissionOfThatDifficultyOnly()
	{
		GS.setRank("Compact", 1, 2, true);
		Assert.Equal(2, GS.getRank("Compact", 1, true));
		Assert.Equal(0, GS.getRank("Compact", 2, true));
		Assert.Equal(-1, GS.getRank("Compact", 2, false));
		// A rank of 0 on mission 2 opens nothing, so mission 3 stays at -1.
		GS.setRank("Compact", 2, 0, true);
		Assert.Equal(-1, GS.getRank("Compact", 3, true));
	}

	[Fact]
	public void StarsCountAtMostThreeAMission()
	{
		GS.setRank("Compact", 1, 4, true);
		GS.setRank("Compact", 2, 2, true);
		GS.setRank("Compact", 1, 1, false);
		// Easy: min(4, 3) + 2 = 5. Normal: 1.
		Assert.Equal(5, GS.getRankTotalBase("Compact", true));
		Assert.Equal(1, GS.getRankTotalBase("Compact", false));
	}

	[Fact]
	public void ACarUnlocksWhenTheCarBeforeHasItsRequiredStarsOverBothDifficulties()
	{
		Assert.False(GS.checkLock(0));
		Assert.True(GS.checkLock(1));
		// Missions 1 and 2 at 3 easy and 1 normal give 3 + 3 + 1 + 1 = 8 stars, exactly Elegant's
		// required 8.
		for (int m = 1; m <= 2; m++) { GS.setRank("Compact", m, 3, true); GS.setRank("Compact", m, 1, false); }
		Assert.Equal(8, GlobalInit.CarStates[1].requiredStars);
		Assert.False(GS.checkLock(1));
		Assert.True(GS.checkLock(2));
	}

	[Fact]
	public void UpdatedMissionsGiveMissingRanksAndOpenTheOneAfterAWin()
	{
		PlayerPrefs.DeleteAll();
		GS.checkUpdatedMissions();
		Assert.Equal(0, GS.getRank("Mountain", 1, true));
		Assert.Equal(-1, GS.getRank("Mountain", 2, true));
		// A mission added after a won one starts open.
		PlayerPrefs.SetInt("Rank_Mountain_1_E", 3);
		PlayerPrefs.DeleteKey("Rank_Mountain_2_E");
		GS.checkUpdatedMissions();
		Assert.Equal(0, GS.getRank("Mountain", 2, true));
	}

	[Fact]
	public void MissionTablesPageBySixWithLooserEasyConditions()
	{
		foreach (CarState car in GlobalInit.CarStates)
		{
			Assert.Equal(0, car.MissionConditions.Length % 6);
			for (int i = 0; i < car.MissionConditions.Length; i++)
			{
				MissionCondition n = car.MissionConditions[i], e = car.MissionEasyConditions[i];
				Assert.True(n.TimePerfect < n.TimeGold && n.TimeGold < n.TimeLimit);
				// Easy conditions may never be stricter: at least as many lives and strictly more
				// time than normal.
				Assert.True(e.Lifes >= n.Lifes && e.TimeLimit > n.TimeLimit);
			}
		}
	}
}
