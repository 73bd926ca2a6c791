/*
 * Each test boots a Game and checks what boot leaves behind: the title screen's text, the loaded
 * tables, and the system save record's registration countdown (ints[5]) across boots that share
 * one save directory. The last two tests cover the error ends: no server at the registration
 * address, and a missing record file. Tests that make a save directory delete it in finally.
 */
using System;
using System.IO;
using kairo.unity.io;
using kairo.unity.ui;
using Xunit;

namespace Tests {
	public class BootTests {
		[Fact]
		public void StartShowsTheTitleScreen () {
			using (Game game = new Game()) {
				game.ToTitle();
				string screen = game.Screen;
				Assert.Contains("TitleForm", screen);
				Assert.Contains("スタート", screen);
				Assert.Contains("正式版へ", screen);
				Assert.Contains("サイト | 終了", screen);
			}
		}

		[Fact]
		public void BootLoadsTheTablesWhileShowingProgress () {
			using (Game game = new Game()) {
				game.Runner.Frame();
				Assert.Contains("ｱﾌﾟﾘ起動中", game.Screen);
				game.ToTitle();
				Assert.NotEmpty(game.Data.characters_);
				Assert.NotEmpty(game.Data.chipModels_);
				Assert.NotEmpty(game.Data.eventData_);
				Assert.NotNull(game.Data.worldMapSource_);
			}
		}

		[Fact]
		public void FirstRunCreatesTheSystemDataAndTheSecondReadsIt () {
			string dir = Game.NewSaveDir();
			try {
				using (Game game = new Game(dir)) {
					game.ToTitle();
					Assert.True(File.Exists(Path.Combine(dir, "store0", "0.rec")));
					// The test expects a first run to end at REGIST_WAIT - 1 and the second boot
					// at REGIST_WAIT - 2, one step per boot.
					Assert.Equal(main.AppData.REGIST_WAIT - 1, game.Data.sysSave_.ints[5]);
					game.Data.sysSave_.ints[3] = 2;
					game.Data.SaveSystem();
				}
				using (Game game = new Game(dir)) {
					game.ToTitle();
					Assert.Equal(main.AppData.REGIST_WAIT - 2, game.Data.sysSave_.ints[5]);
					Assert.Equal(2, game.Data.sysSave_.ints[3]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		// Spends the registration countdown of a first run's system data.
		static string SpentCountdown () {
			string dir = Game.NewSaveDir();
			using (Game game = new Game(dir)) {
				game.ToTitle();
				// A countdown of 0 makes the next boot in this directory contact the registration
				// server.
				game.Data.sysSave_.ints[5] = 0;
				game.Data.SaveSystem();
			}
			return dir;
		}

		[Fact]
		public void SpentCountdownRegistersWithTheServer () {
			string dir = SpentCountdown();
			RegistServer.Start(kairo.common.cfg.Config.REGIST_URL);
			try {
				using (Game game = new Game(dir)) {
					game.ToTitle();
					// After the server answers, the countdown is expected to be back at
					// REGIST_WAIT - 1.
					Assert.Equal(main.AppData.REGIST_WAIT - 1, game.Data.sysSave_.ints[5]);
				}
			} finally {
				RegistServer.Stop();
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void UnreachableServerEndsBootInTheErrorText () {
			string dir = SpentCountdown();
			try {
				using (Game game = new Game(dir)) {
					// Cleared so only dialogs from this boot are searched.
					Dialog.Shown.Clear();
					// No server is started here; the 200 frames bound the wait for boot to end.
					game.Runner.Frames(200);
					Assert.True(game.Runner.Ended);
					Assert.Contains(Dialog.Shown, d => d.text == game.Data.GetHttpErrorText());
					// A failed registration leaves the countdown at 0.
					Assert.Equal(0, game.Data.sysSave_.ints[5]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void UnreadableRecordEndsBootInTheLoadErrorAndSharpShowsTheException () {
			string rec = Path.Combine(AppContext.BaseDirectory, "records", "1", "10.rec");
			// The record is moved, not deleted, so finally can restore it for later tests, which
			// run one at a time.
			File.Move(rec, rec + ".off");
			try {
				using (Game game = new Game()) {
					game.Until(() => game.Screen.Contains("読み込みに失敗しました。"));
					// "select" with "#", then "#" twice, is expected to leave an SpForm on top.
					game.Runner.Frame(Player.Runner.KeyBits("select") | Player.Runner.KeyBits("#"));
					game.Runner.Frame(Player.Runner.KeyBits("#"));
					game.Runner.Frame(Player.Runner.KeyBits("#"));
					Assert.IsType<form.SpForm>(game.Top);
				}
			} finally {
				File.Move(rec + ".off", rec);
			}
		}
	}
}
