using SpaceGame.GameSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	public class SavedProgressTests {
		[Fact]
		public void ProgressSavedInOneRunIsThereInTheNext() {
			Fresh.Start();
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
			Assert.True(GameData.SetAccount(0));
			Assert.True(GameData.GetAccount().newAccount);
		}
	}
}
