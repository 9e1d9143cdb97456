/*
 * Drives the title scene's menus as a player would: key presses, axis taps, SendMessage calls in
 * place of mouse clicks and, once, a script fed to Program.Main. It then checks the labels, the
 * loaded scene and what GameData and PlayerPrefs hold. Most tests start from NewPlayerAtBaseMenu,
 * or from PlayedPlayer, which saves a finished first level and restarts at the base menu so the
 * menus read saved data. OpenLevelGrid walks on from there to the first act's level grid. The
 * volumes start at master 80%, effects 80% and music 50%, and each step is 5%.
 */
using System.IO;
using SpaceGame.Example;
using SpaceGame.GameSetup;
using SpaceGame.SceneSetup;
using UnityEngine;
using Xunit;

namespace SpaceGame.Tests {
	/// <summary>J1 to J8: the title scene's menus, driven by keys, axes and clicks.</summary>
	public class MenuTests {
		/// <summary>
		/// Levels of act 1 are ordered in tens: 10 is Up and Down and 20 is Turning.
		/// </summary>
		static Level LevelAt(int order) { return GameData.GetActByOrder(1).GetLevelByOrder(order); }

		/// <summary>A player who has finished the first level on Normal, saved, and the program started again at the base menu.</summary>
		static void PlayedPlayer(System.Action<Account> more = null) {
			Fresh.Start();
			GameData.Load();
			GameData.UpdateGameData();
			Account account = GameData.GetAccount();
			// Sets a best of 950 on level 10, unlocks level 20 and makes act 1, order 20 the last
			// level, which Continue later loads. Save and NextRun come after more, so whatever
			// more changes is saved too and read by the next run.
			account.GetAccountScore(LevelAt(10), DifficultySetting.medium).maxScore = 950f;
			account.GetAccountScore(LevelAt(20), DifficultySetting.medium).Unlock();
			account.SetLastLevel(1, 20);
			if (more != null) more(account);
			GameData.Save();
			Fresh.NextRun();
			Fresh.BaseMenu();
		}

		/// <summary>
		/// Tile layout is checked in x and y only, so positions are compared as 2D.
		/// </summary>
		static Vector2 XY(Transform t) { return new Vector2(t.localPosition.x, t.localPosition.y); }

		static void NewPlayerAtBaseMenu() {
			Fresh.Start();
			Fresh.BaseMenu();
		}

		static void OpenLevelGrid() {
			// Down once to the act entry, Fire1 into the act menu, then Fire1 again on the first
			// act; the two frames after each press let the menu swap finish.
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
		}

		[Fact]
		public void AnyKeyCreatesAndSavesTheGameDataAndOpensTheBaseMenu() {
			string prefs = Fresh.Start();
			Fresh.Title();
			Assert.False(GameData.IsLoaded());
			Fresh.Press("Space");
			EngineHost.Seconds(2);
			Assert.True(GameData.IsLoaded());
			// The first key leaves three accounts, so ids 0 to 2 can be chosen and 3 cannot. The
			// prefs file now holds a GameData entry and the title is gone. A new player sees
			// Begin, no act entry and the doors at rest.
			Assert.True(GameData.SetAccount(2));
			Assert.False(GameData.SetAccount(3));
			Assert.Contains("GameData", File.ReadAllText(prefs));
			Assert.Null(Fresh.Find("title"));
			Assert.Equal("Begin", Fresh.Text("continueSelectText"));
			Assert.Null(Fresh.Find("actSelect"));
			Assert.Equal(Vector3.zero, Fresh.Find("Doors").transform.localPosition);
		}

		[Fact]
		public void RThenYWipesTheSavedData() {
			NewPlayerAtBaseMenu();
			Fresh.NextRun();
			Fresh.Title();
			Assert.True(PlayerPrefs.HasKey("GameData"));
			// R asks for confirmation, and Y removes the GameData key and unloads the data.
			Fresh.Press("R");
			Assert.NotNull(Fresh.Find("resetDataText"));
			Fresh.Press("Y");
			Assert.Equal("Data reset", Fresh.Text("resetDataText"));
			Assert.False(PlayerPrefs.HasKey("GameData"));
			Assert.False(GameData.IsLoaded());
		}

		[Fact]
		public void PlayerAndDifficultyWrapBothWays() {
			NewPlayerAtBaseMenu();
			// Two steps up reach the player row. Left from player 1 wraps to 3 (account id 2), and
			// right wraps back to 1 (id 0); labels count from 1 while ids count from 0.
			Fresh.Tap("Vertical", 1);
			Fresh.Tap("Vertical", 1);
			Fresh.Tap("Horizontal", -1);
			Assert.Equal("Player: < 3 >", Fresh.Text("playerSelectText"));
			Assert.Equal(2, GameData.GetAccount().id);
			Fresh.Tap("Horizontal", 1);
			Assert.Equal("Player: < 1 >", Fresh.Text("playerSelectText"));
			Assert.Equal(0, GameData.GetAccount().id);

			// One step down is difficulty. Going right runs Normal, Hard, then Easy, and left goes
			// back. Names are padded to the width of Normal.
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Horizontal", 1);
			Assert.Equal(DifficultySetting.hard, GameData.GetDifficulty());
			Assert.Equal("Difficulty: < Hard   >", Fresh.Text("difficultySelectText"));
			Fresh.Tap("Horizontal", 1);
			Assert.Equal(DifficultySetting.easy, GameData.GetDifficulty());
			Fresh.Tap("Horizontal", -1);
			Assert.Equal(DifficultySetting.hard, GameData.GetDifficulty());
			Fresh.Tap("Horizontal", -1);
			Assert.Equal("Difficulty: < Normal >", Fresh.Text("difficultySelectText"));
		}

		[Fact]
		public void BeginPlaysTheIntroForANewPlayer() {
			NewPlayerAtBaseMenu();
			// A new player's Begin goes to the intro scene, not a level.
			Fresh.Press("Fire1");
			Assert.Equal(Scenes.INTRO, Application.loadedLevelName);
		}

		[Fact]
		public void APlayedPlayerContinuesAtTheLastLevel() {
			// Continue loads the saved last level, order 20, in story mode; its scene is
			// rotate-or-explode.
			PlayedPlayer();
			Assert.Equal("Continue", Fresh.Text("continueSelectText"));
			Assert.NotNull(Fresh.Find("actSelect"));
			Fresh.Press("Fire1");
			Assert.Equal("rotate-or-explode", Application.loadedLevelName);
			Assert.Equal(LevelModes.story, GameData.GetMode());
		}

		[Fact]
		public void OptionsOpensAndQuitEndsTheGame() {
			NewPlayerAtBaseMenu();
			// From Begin, one step down is Options and two steps down is Quit, which asks the host
			// to quit.
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.NotNull(Fresh.Find("optionsMenu"));
			Assert.Null(Fresh.Find("baseMenu"));

			NewPlayerAtBaseMenu();
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void ActMenuListsActsWithCompletionAndGoesBack() {
			PlayedPlayer();
			// The act menu lists each act with its completion. From the first act, one step up
			// reaches Back, and Fire1 there returns to the base menu.
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			EngineHost.Seconds(0.5f);
			Assert.Null(Fresh.Find("baseMenu"));
			// Level 1 gold on Normal is 70 of 210 points, a third of one of 16 levels.
			Assert.Equal("Driver's Ed  2%", Fresh.Text("Driver's EdText"));
			Assert.Equal("Back", Fresh.Text("ActBackText"));
			Fresh.Tap("Vertical", 1);
			Fresh.Press("Fire1");
			Assert.NotNull(Fresh.Find("baseMenu"));
			Assert.Null(Fresh.Find("actMenu"));
		}

		[Fact]
		public void ActClickOpensTheLevelGrid() {
			PlayedPlayer();
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			// Clicking the act's button opens the level grid named after the act, with the first
			// level's name shown.
			Fresh.Find("Driver's Ed").SendMessage("ActClicked");
			EngineHost.Frames(2);
			Assert.Null(Fresh.Find("actMenu"));
			Assert.NotNull(Fresh.Find("Driver's EdLevelMenus"));
			Assert.Equal("Up and Down", Fresh.Text("LevelName"));
		}

		[Fact]
		public void LevelGridHasATilePerAvailableLevelAndMovesByAxisAndClick() {
			PlayedPlayer();
			OpenLevelGrid();
			// Only levels 10 and 20 are unlocked, so tiles 1 and 2 exist and tile 3 does not, and
			// tile 1 shows 33% for 70 of 210 points. Moving right selects Turning and tints its
			// tile green.
			Assert.NotNull(Fresh.Find("BackLevel"));
			Assert.NotNull(Fresh.Find("Driver's Ed-1"));
			Assert.NotNull(Fresh.Find("Driver's Ed-2"));
			Assert.Null(Fresh.Find("Driver's Ed-3"));
			Assert.Equal("33%", Fresh.Find("Driver's Ed-1").transform.FindChild("CompletePercentage").GetComponent<tk2dTextMesh>().text);
			Fresh.Tap("Horizontal", 1);
			Assert.Equal("Turning", Fresh.Text("LevelName"));
			Assert.Equal(new Color(.2f, 1, .2f), Fresh.Find("Driver's Ed-2").transform.FindChild("levelSelectBG").GetComponent<tk2dSprite>().color);

			// Clicking a tile picks that level and swaps the grid for the mode menu.
			Fresh.Find("Driver's Ed-1").SendMessage("OnMouseDown");
			EngineHost.Frames(2);
			Assert.Null(Fresh.Find("LevelMenus"));
			Assert.NotNull(Fresh.Find("modeMenu"));
			Assert.Equal("Up and Down", GameData.GetLevel().Value.name);
		}

		[Fact]
		public void TheBackTileReturnsToTheActs() {
			PlayedPlayer();
			OpenLevelGrid();
			Fresh.Find("BackLevel").SendMessage("OnMouseDown");
			EngineHost.Frames(2);
			Assert.Null(Fresh.Find("LevelMenus"));
			Assert.NotNull(Fresh.Find("actMenu"));
		}

		[Fact]
		public void TilesFillRowsOfFiveAndPagesScrollPastTen() {
			// Every level of act 1 is unlocked, which gives sixteen tiles, since there is no tile
			// 17.
			PlayedPlayer(account => {
				foreach (Level level in GameData.GetActByOrder(1).levels) account.GetAccountScore(level, DifficultySetting.medium).Unlock();
			});
			OpenLevelGrid();
			Transform grid = Fresh.Find("Driver's EdLevelMenus").transform;
			// Rows are 250 apart and hold five places, and the back tile shares the top row, so
			// tile 5 opens the second row at x = -250. From tile 10 on, tiles sit on a second page
			// whose first row is at -1700, 2000 below the first page's 300. Tile 15 is a row
			// lower, at -1950.
			Assert.Equal(new Vector2(-50, 300), XY(grid.FindChild("Driver's Ed-1")));
			Assert.Equal(new Vector2(-250, 50), XY(grid.FindChild("Driver's Ed-5")));
			Assert.Equal(new Vector2(-250, -1700), XY(grid.FindChild("Driver's Ed-10")));
			Assert.Equal(new Vector2(-250, -1950), XY(grid.FindChild("Driver's Ed-15")));
			Assert.Null(grid.FindChild("Driver's Ed-17"));
			Assert.NotNull(Fresh.Find("DOWN"));
			Assert.Null(Fresh.Find("UP"));

			// Two steps down reach Small Circle and scroll the grid up by 2000. That moves tile 11
			// to 300 and the back tile to 2300, and leaves only the UP arrow.
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Vertical", -1);
			Assert.Equal("Small Circle", Fresh.Text("LevelName"));
			Assert.Equal(300f, grid.FindChild("Driver's Ed-11").localPosition.y);
			Assert.Equal(2300f, grid.FindChild("BackLevel").localPosition.y);
			Assert.NotNull(Fresh.Find("UP"));
			Assert.Null(Fresh.Find("DOWN"));
		}

		[Fact]
		public void ModeMenuShowsUnlockedModesWithTheirBestsAndLoadsTheLevel() {
			PlayedPlayer(account => {
				// All modes are open, with a time best of 12.5 s worth 640. The normal entry shows
				// the 950 best to two decimals, and the time entry shows both time and score.
				AccountScore score = account.GetAccountScore(LevelAt(10), DifficultySetting.medium);
				score.UnlockAllModes();
				score.bestTime = 12.5f;
				score.bestTimeScore = 640f;
			});
			OpenLevelGrid();
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			Assert.Equal("950.00", Fresh.Find("normalModeSelect").transform.FindChild("Value").GetComponent<tk2dTextMesh>().text);
			Assert.Equal("12.50s 640.00", Fresh.Find("timeModeSelect").transform.FindChild("Value").GetComponent<tk2dTextMesh>().text);
			Assert.NotNull(Fresh.Find("backModeSelect"));
			Assert.NotNull(Fresh.Find("freeModeSelect"));
			// Fire1 on the first entry, normal, loads up-and-down in story mode.
			Fresh.Press("Fire1");
			Assert.Equal("up-and-down", Application.loadedLevelName);
			Assert.Equal(LevelModes.story, GameData.GetMode());
		}

		[Fact]
		public void LockedModesAreHiddenAndAClickedModeLoadsInThatMode() {
			// Only time mode is open, and it has no best, so fuel has no entry and time's value is
			// empty. Clicking time loads the level in time mode after a frame.
			PlayedPlayer(account => account.GetAccountScore(LevelAt(10), DifficultySetting.medium).timeState = LevelStates.available);
			OpenLevelGrid();
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			Assert.Null(Fresh.Find("fuelModeSelect"));
			Assert.Equal(string.Empty, Fresh.Find("timeModeSelect").transform.FindChild("Value").GetComponent<tk2dTextMesh>().text);
			Fresh.Find("timeModeSelect").SendMessage("OnMouseDown");
			EngineHost.Frame();
			Assert.Equal("up-and-down", Application.loadedLevelName);
			Assert.Equal(LevelModes.time, GameData.GetMode());
		}

		[Fact]
		public void OptionsStepVolumesWithinBoundsAndReachThePlayers() {
			NewPlayerAtBaseMenu();
			AudioClip clip = EngineHost.Clip("beep", 1f);
			// Loading the clip into BGMusic gives the scene the BGMusic object whose source the
			// last check reads.
			BGMusic.Load(clip);
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);

			// In options, one step down selects Master. One step right goes from 80% to 85%,
			// written to prefs and to the listener at once. Four more steps would reach 105%, but
			// the value stops at 100%.
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Horizontal", 1);
			Assert.Equal("Master < 085% >", Fresh.Text("masterSelectText"));
			Assert.Equal(0.85f, PlayerPrefs.GetFloat("MasterVolume"), 3);
			Assert.Equal(0.85f, AudioListener.volume, 3);
			for (int i = 0; i < 4; i++) Fresh.Tap("Horizontal", 1);
			Assert.Equal("Master < 100% >", Fresh.Text("masterSelectText"));
			Assert.Equal(1f, PlayerPrefs.GetFloat("MasterVolume"));

			// Effects step down from 80% to 75%, and a clip played at 1 through TwoDSoundPlayer
			// plays at 0.75.
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Horizontal", -1);
			Assert.Equal("S.E.   < 075% >", Fresh.Text("effectSelectText"));
			TwoDSoundPlayer.Play(clip, 1f);
			EngineHost.Frames(2);
			AudioSource played = System.Array.Find(Fresh.Find("TwoDSoundPlayer").GetComponents<AudioSource>(), s => s.clip == clip);
			Assert.Equal(0.75f, played.volume, 3);

			// Music steps from 50% to 55% in prefs; the running music source then reads 0.22.
			Fresh.Tap("Vertical", -1);
			Fresh.Tap("Horizontal", 1);
			Assert.Equal(0.55f, PlayerPrefs.GetFloat("MusicVolume"), 3);
			Assert.Equal(0.22f, Fresh.Find("BGMusic").GetComponent<AudioSource>().volume, 3);
		}

		[Fact]
		public void OptionsSetBeforeTheEndOfInputAreThereInTheNextRun() {
			string prefs = Fresh.Start();
			// Each input line is a command that Program.Main runs: press a key, wait, or send a
			// message to a named object. When the input ends, the prefs file holds the music
			// volume as a tab-separated line, and the next run shows 45%.
			System.Console.SetIn(new StringReader("press Space\nwait 0.1\nsend baseMenu OptionsSelect\nsend optionsMenu MusicDown\n"));
			Program.Main(new string[0]);
			Assert.Contains("MusicVolume\t0.45", File.ReadAllText(prefs));
			Fresh.NextRun();
			Fresh.BaseMenu();
			Fresh.Find("baseMenu").SendMessage("OptionsSelect");
			EngineHost.Frames(2);
			Assert.Equal("Music  < 045% >", Fresh.Text("musicSelectText"));
		}

		[Fact]
		public void VolumeLabelsArePaddedToThreeDigitsAndStopAtZero() {
			NewPlayerAtBaseMenu();
			// Music is at 10%. One step down gives 5%, shown padded as 005%, and two more steps
			// stop at 0 instead of going below.
			PlayerPrefs.SetFloat("MusicVolume", 0.1f);
			Fresh.Tap("Vertical", -1);
			Fresh.Press("Fire1");
			EngineHost.Frames(2);
			Fresh.Tap("Vertical", 1);
			Fresh.Tap("Horizontal", -1);
			Assert.Equal("Music  < 005% >", Fresh.Text("musicSelectText"));
			Fresh.Tap("Horizontal", -1);
			Fresh.Tap("Horizontal", -1);
			Assert.Equal("Music  < 000% >", Fresh.Text("musicSelectText"));
			Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume"));
		}

		[Fact]
		public void AdjustVolumeScalesASourceAtAwake() {
			Fresh.Start();
			// Effects are at 0.5 and music keeps its 0.5 default, so AdjustVolume scales each 0.8
			// source to 0.4 when its object is activated.
			PlayerPrefs.SetFloat("SEVolume", 0.5f);
			GameObject effect = Scenes.Obj("effect");
			effect.AddComponent<AudioSource>().volume = 0.8f;
			effect.AddComponent<SpaceGame.Menus.AdjustVolume>();
			GameObject music = Scenes.Obj("music");
			music.AddComponent<AudioSource>().volume = 0.8f;
			music.AddComponent<SpaceGame.Menus.AdjustVolume>().type = SpaceGame.Menus.AdjustVolume.SoundType.music;
			effect.SetActive(true);
			music.SetActive(true);
			Assert.Equal(0.4f, effect.GetComponent<AudioSource>().volume, 3);
			Assert.Equal(0.4f, music.GetComponent<AudioSource>().volume, 3);
		}

		[Fact]
		public void StoreReturnsToTheBaseMenuOnFire1() {
			NewPlayerAtBaseMenu();
			// The store opens from the base menu, and Fire1 returns to the base menu with no
			// frames between the press and the check.
			Fresh.Find("baseMenu").SendMessage("StoreSelect");
			EngineHost.Frames(2);
			Assert.NotNull(Fresh.Find("storeMenu"));
			Assert.Null(Fresh.Find("baseMenu"));
			Fresh.Press("Fire1");
			Assert.NotNull(Fresh.Find("baseMenu"));
			Assert.Null(Fresh.Find("storeMenu"));
		}

		[Fact]
		public void TheTestButtonLoadsTheSceneAfterTheDropDownIndex() {
			Fresh.Start();
			Fresh.Title();
			// With drop-down index 1, the test button loads EngineHost.scenes[2], the entry one
			// past the index.
			Fresh.Find("MainDropDownMenu").GetComponent<tk2dUIDropDownMenu>().Index = 1;
			Fresh.Find("TestButton").SendMessage("OnMouseDown");
			EngineHost.Frame();
			Assert.Equal(EngineHost.scenes[2], Application.loadedLevelName);
		}
	}
}
