/*
 * Checks that account progress written by GameData.Save survives a simulated restart and is
 * rebuilt by GameData.Load, and how loading treats scores saved under level or act names that no
 * longer match. The test runs three rounds. Each round is a Save, then Fresh.NextRun, then Load
 * followed by SetAccount, so every assertion reads state rebuilt from the saved data rather than
 * objects left in memory.
 */
using SpaceGame.GameSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	public class SavedProgressTests {
		[Fact]
		public void ProgressSavedInOneRunIsThereInTheNext() {
			Fresh.Start();
			// Load returns false when nothing has been saved yet, so the first run works on the
			// updated default data before it picks an account.
			Assert.False(GameData.Load());
			GameData.UpdateGameData();
			GameData.SetAccount(1);
			Account account = GameData.GetAccount();
			Level first = GameData.GetActByOrder(1).GetLevelByOrder(10);
			Level second = GameData.GetActByOrder(1).GetLevelByOrder(20);
			account.GetAccountScore(first, DifficultySetting.medium).maxScore = 750f;
			account.GetAccountScore(second, DifficultySetting.medium).Unlock();
			account.SetLastLevel(1, 20);
			account.AddStat("ConeHit", 3f);
			account.AlterFunds(120f);
			GameData.Save();

			Fresh.NextRun();
			Assert.True(GameData.Load());
			Assert.True(GameData.SetAccount(1));
			Account loaded = GameData.GetAccount();
			Assert.False(loaded.newAccount);
			Assert.Equal(750f, loaded.GetAccountScore(GameData.GetActByOrder(1).GetLevelByOrder(10), DifficultySetting.medium).maxScore);
			Assert.Equal(LevelStates.available, loaded.IsLevelAvailable(GameData.GetActByOrder(1).GetLevelByOrder(20), DifficultySetting.medium));
			Assert.Equal(20, loaded.lastLevelOrder);
			Assert.True(loaded.HasStat("ConeHit", 3f, false, false));
			Assert.Equal(120f, loaded.GetDebt());
			// Slot 0 was never touched, so it still loads as a new account beside the saved one.
			Assert.True(GameData.SetAccount(0));
			Assert.True(GameData.GetAccount().newAccount);

			// Scores saved under a level or act name that no longer resolves start afresh; the rest loads.
			GameData.GetActByOrder(1).GetLevelByOrder(10).name = "Renamed level";
			GameData.Save();
			Fresh.NextRun();
			Assert.True(GameData.Load());
			Assert.True(GameData.SetAccount(1));
			Assert.Equal(-1f, GameData.GetAccount().GetAccountScore(GameData.GetActByOrder(1).GetLevelByOrder(10), DifficultySetting.medium).maxScore);
			Assert.Equal(LevelStates.available, GameData.GetAccount().IsLevelAvailable(GameData.GetActByOrder(1).GetLevelByOrder(20), DifficultySetting.medium));
			GameData.GetActByOrder(1).name = "Renamed act";
			GameData.Save();
			Fresh.NextRun();
			Assert.True(GameData.Load());
			Assert.True(GameData.SetAccount(1));
			Assert.Equal(20, GameData.GetAccount().lastLevelOrder);
			// After the act is renamed, the level unlock no longer loads, though lastLevelOrder
			// still reads 20.
			Assert.NotEqual(LevelStates.available, GameData.GetAccount().IsLevelAvailable(GameData.GetActByOrder(1).GetLevelByOrder(20), DifficultySetting.medium));
		}
	}
}
