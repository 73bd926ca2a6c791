/*
 * Plays the title screen and its save-slot screen with keys and touches, checking the form on top,
 * the drawn screen text and the save data. Saved prepares a throwaway save folder holding slot 1
 * as a normal save, an interrupted save, or both. Each test that uses one deletes it in finally.
 * ToSlots is the shared path from launch to the slot screen, which the form reports as
 * TitleForm:1.
 */
using System;
using System.IO;
using battle;
using form;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using Xunit;

namespace Tests {
	public class TitleTests {
		// A save folder whose slot 1 holds a new game (village 桃源郷, family 山田, leader 太郎) with 1234 added to
		// its money in its second year's sixth month, fourth week, saved as each kind given (false the save, true the
		// interrupted one).
		static string Saved (params bool[] autos) {
			string dir = Game.NewSaveDir();
			using (Game game = new Game(dir)) {
				game.NewGame("桃源郷", "山田", "太郎");
				// A new game starts with 5000, so the record holds 6234, shown as ¥6,234.
				game.Data.AddMoney(1234);
				int[] ints = game.Data.save_.ints;
				// Date fields count from zero: year 1, month 5 and week 3 show as 2年6月4週.
				ints[AppData.SAVEI_YEAR] = 1;
				ints[AppData.SAVEI_MONTH] = 5;
				ints[AppData.SAVEI_WEEK] = 3;
				foreach (bool auto in autos) {
					// Slot index 0 is the first slot. With auto true the game goes to the
					// interrupted box instead, so Saved(false, true) fills both.
					game.Data.SaveGame(0, auto);
				}
			}
			return dir;
		}

		static void ToSlots (Game game) {
			game.ToTitle();
			// Select on the menu's starting item opens the slot screen.
			game.Runner.Key("select");
		}

		[Fact]
		public void MenuPicksItsItemsWhileTheFightersWalkThroughTheZSort () {
			using (Game game = new Game()) {
				game.ToTitle();
				// Sixty frames give the walking fighters time to appear; between one and three are
				// expected.
				game.Runner.Frames(60);
				WalkerRows(game, out int n, out float x1);
				Assert.True(n > 0 && n <= 3);
				game.Runner.Frames(5);
				WalkerRows(game, out n, out float x2);
				// Five frames later the first fighter's x has grown, so they walk to the right.
				Assert.True(x2 > x1);
				// Two lefts and a select still land on the slot screen.
				game.Runner.Key("left");
				game.Runner.Key("left");
				game.Runner.Key("select");
				Assert.Equal("TitleForm:1", game.Top.ToString());
			}
		}

		// Each walker drew one type-11 row of z-list 0 (ids 3000 + its index), sorted by depth.
		static void WalkerRows (Game game, out int n, out float firstX) {
			AppData d = game.Data;
			n = d.viewFighters2_.elementCount;
			// The z-list size equals the walker count, so list 0 holds nothing but walkers during
			// this test.
			Assert.Equal(n, d.gameObjectSize_[0]);
			for (int i = 0; i < n; i++) {
				int[] row = d.gameObjects_[0][i];
				Assert.Equal(11, row[0]);
				Assert.InRange(row[1], 3000, 3000 + n - 1);
				// Column 2 is the depth key, and it never decreases down the list.
				Assert.True(i == 0 || d.gameObjects_[0][i - 1][2] <= row[2]);
			}
			// The x is taken in element order, not z order, so the same fighter is compared across
			// calls.
			firstX = ((Fighter)d.viewFighters2_.elementData[0]).x_;
		}

		[Fact]
		public void SlotScreenShowsBothBoxesSwitchesSlotsAndGoesBack () {
			using (Game game = new Game()) {
				ToSlots(game);
				// A fresh folder shows page 1 of 2, an empty interrupted box and an empty slot.
				Assert.Contains("セーブスロット 1/2", game.Screen);
				Assert.Contains("中断データなし", game.Screen);
				Assert.Contains("空きスロット", game.Screen);
				game.Runner.Key("right");
				Assert.Contains("セーブスロット 2/2", game.Screen);
				game.Runner.Key("soft2");
				Assert.Equal("TitleForm:0", game.Top.ToString());
				// Touching this point on the title reopens the slot screen.
				game.Runner.Touch(60, 268);
				Assert.Equal("TitleForm:1", game.Top.ToString());
			}
		}

		[Fact]
		public void NewGameWithTypedNamesReachesTheTown () {
			using (Game game = new Game()) {
				game.NewGame("桃源郷", "服部", "権兵衛");
				Assert.Equal("桃源郷", game.Data.save_.strs[AppData.SAVES_NAME]);
				Assert.Equal("服部", game.Data.save_.strs[AppData.SAVES_FAMILY_NAME]);
				Assert.Equal("権兵衛", game.Data.save_.strs[AppData.SAVES_CHARA_NAME]);
			}
		}

		[Fact]
		public void ContinueAfterSaveAndRestartBringsBackNamesDateAndMoney () {
			string dir = Saved(false);
			try {
				using (Game game = new Game(dir)) {
					ToSlots(game);
					string screen = game.Screen;
					Assert.Contains("桃源郷", screen);
					// The padded date text matches what Saved stored.
					Assert.Contains(" 2年6 月4週", screen);
					Assert.Contains("¥6,234", screen);
					// The first select on a filled slot opens its menu; the second picks continue.
					game.Runner.Key("select");
					Assert.Contains("続きから", game.Screen);
					game.Runner.Key("select");
					// Loading takes frames, so the test waits until form 0 is the town.
					game.Until(() => FormManager.GetInstance().GetForm(0) is GameForm);
					Assert.Equal("山田", game.Data.save_.strs[AppData.SAVES_FAMILY_NAME]);
					Assert.Equal("太郎", game.Data.save_.strs[AppData.SAVES_CHARA_NAME]);
					Assert.Equal(6234, game.Data.save_.lngs[AppData.SAVEL_MONEY]);
					Assert.Equal(5, game.Data.save_.ints[AppData.SAVEI_MONTH]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void SelectOnAFilledInterruptedBoxContinuesItsGame () {
			string dir = Saved(true);
			try {
				using (Game game = new Game(dir)) {
					ToSlots(game);
					// Only the interrupted box was written, so the slot stays empty and up moves
					// the cursor to the box above it.
					Assert.Contains("空きスロット", game.Screen);
					game.Runner.Key("up");
					game.Runner.Key("select");
					game.Until(() => FormManager.GetInstance().GetForm(0) is GameForm);
					Assert.Equal(6234, game.Data.save_.lngs[AppData.SAVEL_MONEY]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void AGameLeftByTheAppsSuspendIsTheInterruptedSave () {
			string dir = Game.NewSaveDir();
			try {
				// The Game is disposed without any explicit save, yet the next launch finds the
				// game in the interrupted box.
				using (Game game = new Game(dir)) {
					game.NewGame("桃源郷", "山田", "太郎");
				}
				using (Game game = new Game(dir)) {
					ToSlots(game);
					Assert.Contains("桃源郷", game.Screen);
					Assert.Contains("空きスロット", game.Screen);
					game.Runner.Key("up");
					game.Runner.Key("select");
					game.Until(() => FormManager.GetInstance().GetForm(0) is GameForm);
					Assert.Equal("山田", game.Data.save_.strs[AppData.SAVES_FAMILY_NAME]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void DeleteEmptiesTheSlotAndLeavesTheInterruptedGame () {
			string dir = Saved(false, true);
			try {
				using (Game game = new Game(dir)) {
					ToSlots(game);
					// Select opens the slot's menu, two downs reach delete, select confirms, and a
					// frame lets the deletion run.
					game.Runner.Key("select");
					game.Runner.Key("down");
					game.Runner.Key("down");
					game.Runner.Key("select");
					game.Runner.Frame();
					// A date of -1 marks an empty slot. The slot's record file is truncated to
					// zero bytes rather than removed.
					Assert.Equal(-1, game.Data.sysSave_.ints[AppData.SYSSAVEI_SAVE1_DATE]);
					Assert.Empty(File.ReadAllBytes(Path.Combine(dir, "store0", "1.rec")));
					Assert.Contains("空きスロット", game.Screen);
					// The interrupted save keeps its date.
					Assert.NotEqual(-1, game.Data.sysSave_.ints[AppData.SYSSAVEI_AUTO1_DATE]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ExitAsksAndEndsOnlyOnYes () {
			using (Game game = new Game()) {
				game.ToTitle();
				// Exit starts on yes. Moving down to no and selecting returns to the title.
				game.Runner.Key("soft2");
				Assert.Contains("ゲームを終了します", game.Screen);
				game.Runner.Key("down");
				game.Runner.Key("select");
				game.Runner.Frame();
				Assert.False(game.Runner.Ended);
				Assert.Equal("TitleForm:0", game.Top.ToString());
				game.Runner.Key("soft2");
				game.Runner.Key("select");
				game.Runner.Frame();
				Assert.True(game.Runner.Ended);
			}
		}

		[Fact]
		public void SiteAndStoreLinkOpenTheBrowser () {
			using (Game game = new Game()) {
				game.ToTitle();
				// soft1 opens the site. The touch opens the store page, whose query carries the
				// lite build's package name as the content value.
				game.Runner.Key("soft1");
				Assert.Equal(Config.URL_SITE, Canvas.LastBrowserUrl);
				game.Runner.Touch(180, 268);
				Assert.StartsWith("market://details?id=com.example.townbuilder&", Canvas.LastBrowserUrl);
				Assert.Contains("utm_content%3Dcom.example.townbuilder_lite%26", Canvas.LastBrowserUrl);
				Assert.Equal("TitleForm:0", game.Top.ToString());
			}
		}

		[Fact]
		public void RankFormShowsTheSystemHighScoresAndGoesBack () {
			using (Game game = new Game()) {
				game.ToTitle();
				// The rank form reads the system save when it draws, so the scores are set before
				// it is pushed. Empty ranks show dashes.
				game.Data.sysSave_.lngs[AppData.SYSSAVEL_MONEY_HIGHSCORE] = 98765;
				game.Data.sysSave_.strs[AppData.SYSSAVES_MONEY_HIGHSCORE_NAME] = "桃源郷";
				FormManager.GetInstance().Push(new RankForm());
				game.Runner.Frame();
				string screen = game.Screen;
				Assert.Contains("桃源郷", screen);
				Assert.Contains("¥98,765", screen);
				Assert.Contains("------", screen);
				game.Runner.Key("soft2");
				Assert.IsType<TitleForm>(game.Top);
			}
		}

		[Fact]
		public void DamagedRecordSaysTheLoadFailedAndStaysOnTheTitle () {
			string dir = Saved(true);
			try {
				// The interrupted save lives in 3.rec. Six bytes that don't parse make its load
				// fail.
				File.WriteAllBytes(Path.Combine(dir, "store0", "3.rec"), new byte[] { 0x7f, 1, 2, 3, 4, 5 });
				using (Game game = new Game(dir)) {
					ToSlots(game);
					game.Runner.Key("up");
					game.Runner.Key("select");
					Assert.Contains("ロードに失敗しました", game.Screen);
					// A failed load leaves no save loaded, and select goes back to the slot
					// screen.
					Assert.Null(game.Data.save_);
					game.Runner.Key("select");
					Assert.Equal("TitleForm:1", game.Top.ToString());
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void UnreadableTownMapSaysTheNewGameFailed () {
			// The town map record is moved aside so that starting a game fails; finally moves it
			// back, because every other new game needs it.
			string rec = Path.Combine(AppContext.BaseDirectory, "records", "1", AppData.RSRES_MAP + ".rec");
			using (Game game = new Game()) {
				game.ToTitle();
				File.Move(rec, rec + ".off");
				try {
					// These keys walk from the title through the empty slot to starting a new
					// game.
					game.Runner.Key("select");
					game.Runner.Key("select");
					game.Runner.Key("up");
					game.Runner.Key("select");
					Assert.Contains("ゲーム開始に失敗しました", game.Screen);
					Assert.Null(game.Data.save_);
				} finally {
					File.Move(rec + ".off", rec);
				}
			}
		}
	}
}
