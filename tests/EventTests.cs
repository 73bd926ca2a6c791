using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using form;
using kairo.common.cfg;
using kairo.unity.ui;
using main;
using Xunit;

namespace Tests {
	public class EventTests {
		const string TICKET = "領地を買う権利を手に入れました。";

		// The text of the talk on top (the lines drawn after its speaker's name); null when no talk is on top.
		static string Said (Game g) {
			g.Runner.Frame();
			SubForm s = g.Top as SubForm;
			if (s == null || s.type_ != 4) {
				return null;
			}
			var texts = Canvas.GetInstance().GetGraphics().Texts;
			int i = texts.FindLastIndex(t => g.Data.characters_.Any(c => c.name_ == t.text));
			return string.Concat(texts.Skip(i + 1).Select(t => t.text));
		}

		// Closes the talks on top; what they said, in order.
		static List<string> CloseTalks (Game g) {
			List<string> said = new List<string>();
			for (string s; (s = Said(g)) != null; g.Runner.Key("select")) {
				said.Add(s);
			}
			return said;
		}

		// Runs the game until a talk says text, closing the other talks on the way.
		static void WaitFor (Game g, string text, int max = 3000) {
			g.Until(() => {
				string s = Said(g);
				if (s != null && s != text) {
					g.Runner.Key("select");
				}
				return s == text;
			}, max);
		}

		static void At (AppData d, int year, int month, int week, int time) {
			d.save_.ints[AppData.SAVEI_YEAR] = year;
			d.save_.ints[AppData.SAVEI_MONTH] = month;
			d.save_.ints[AppData.SAVEI_WEEK] = week;
			d.save_.ints[AppData.SAVEI_TIME] = time;
		}

		[Fact]
		public void NewGameShowsTheOpeningTalksInOrder () {
			using (Game g = new Game()) {
				g.NewGame(closeTalks: false);
				Assert.Equal(new[] { "ようこそ！ここが新しい村です。", "まずは家を建てて村人を迎えましょう。", "建物は道に面した場所に建てると人が通えます。" }, CloseTalks(g));
				Assert.IsType<GameForm>(g.Top);
				Assert.Equal(1, g.Data.eventNum_[AppData.EVENT_NEWGAME]);
			}
		}

		// Event 167 (a month's event on the term "a month has passed"): checked only when its month's scan
		// comes round, fired once, the rest of its script put off until 6 o'clock.
		[Fact]
		public void MonthEventFiresOnceAtTheMonthsScanAndItsDelayedRestWaitsForItsHour () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.save_.ints[AppData.SAVEI_PROGRESS_MONTH] = 1;
				g.Runner.Frames(100);
				Assert.False(d.CheckAlreadyEvent(167));
				At(d, 0, 3, 3, AppData.TIME_WEEK - 240 * 3);
				WaitFor(g, TICKET, 200);
				Assert.Equal(4, d.save_.ints[AppData.SAVEI_MONTH]);
				CloseTalks(g);
				g.Until(() => d.save_.ints[AppData.SAVEI_TIME] >= 5 * AppData.TIME_HOUR, 200);
				Assert.Equal(GameForm.STATE_MAIN, d.frmGame_.state_);
				g.Until(() => d.frmGame_.state_ == GameForm.STATE_TERRITORY_ENABLE, 40);
				Assert.Equal(6, d.save_.ints[AppData.SAVEI_TIME] / AppData.TIME_HOUR);
				Assert.Equal(0, d.delayEvents_.elementCount);
				WaitFor(g, "新しい領地が見えるようになりました。", 100);
				CloseTalks(g);
				g.Runner.Frames(300);
				Assert.Equal(1, d.eventNum_[167]);
			}
		}

		[Fact]
		public void BuyingLandPaysItsPriceAndItsSceneEndsWithEvent110AndItsScriptOnce () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.frmGame_.SetCursor(420, 270);
				g.Runner.Key("select");
				Assert.Contains("この土地を¥2,000で購入しますか？", g.Screen);
				g.Runner.Key("select");
				Assert.Equal(3000, d.save_.lngs[AppData.SAVEL_MONEY]);
				Assert.Equal(GameForm.STATE_TERRITORY, d.frmGame_.state_);
				WaitFor(g, "「東の原」を手に入れました！", 40);
				Assert.Equal(2, d.territoryData_[1].state_);
				// Event 110's script opens the world map: its soft key shows once the talk is closed
				Assert.True(d.Check(AppData.FLAG_MAP));
				// The territory's script {9, 4} found the item and told of it, once
				Assert.Equal(1, d.itemData_[4].state_);
				Assert.Equal(1, d.popupMessages_.elementCount);
				Assert.Contains("団子", (string)((object[])d.popupMessages_.elementData[0])[AppData.PMSG_LAYOUT]);
			}
		}

		[Fact]
		public void CasketInBoughtLandIsAnnouncedAndOpensToItsItem () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.frmGame_.OpenTerritory(1);
				WaitFor(g, "宝箱が見つかりました！開けてみましょう。", 200);
				CloseTalks(g);
				d.frmGame_.SetCursor(510, 315);
				g.Runner.Key("select");
				Assert.Equal(GameForm.STATE_CASKET, d.frmGame_.state_);
				g.Runner.Frames(12);
				g.Runner.Key("select");
				Assert.Equal(3, d.itemData_[5].state_);
				Assert.Equal(1, d.itemData_[5].stock_);
				g.Until(() => d.frmGame_.state_ == GameForm.STATE_MAIN, 60);
				Assert.NotEqual(170, d.map_.mapchips_[2][18].GetModelId());
			}
		}

		// A new user's run: 東の原 bought after two drags east, then played on; the enable scene a month on
		// aims at 西の山 left of the view, which comes up for sale and is bought, and the months go on.
		[Fact]
		public void AfterTheFirstLandTheEnableSceneShowsTheWestLandWhichCanBeBoughtAndTheMonthsGoOn () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				g.Runner.Drag(200, 200, 100, 150);
				g.Runner.Drag(200, 200, 100, 150);
				g.Runner.Key("select");
				g.Runner.Key("select");
				WaitFor(g, "新しい領地が見えるようになりました。");
				CloseTalks(g);
				Assert.Equal(1, d.territoryData_[4].state_);
				d.save_.lngs[AppData.SAVEL_MONEY] = 5000;
				g.Runner.Key("select");
				Assert.Contains("西の山", g.Screen);
				g.Runner.Key("select");
				WaitFor(g, "「西の山」を手に入れました！", 40);
				Assert.Equal(2, d.territoryData_[4].state_);
				int month = d.save_.ints[AppData.SAVEI_MONTH];
				g.Until(() => {
					g.Runner.Key("select");
					return d.save_.ints[AppData.SAVEI_MONTH] == month + 3;
				}, 8000);
				Assert.IsType<GameForm>(g.Top);
			}
		}

		[Fact]
		public void TerritoryEnableSceneStartedByAScriptShowsTheHiddenLand () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				Assert.Equal(0, d.territoryData_[4].state_);
				d.ExecuteScript(new[] { 3, GameForm.STATE_TERRITORY_ENABLE }, true, null, null);
				WaitFor(g, "新しい領地が見えるようになりました。", 60);
				Assert.True(d.Check(AppData.FLAG_TERRITORY_TICKET));
				Assert.Equal(1, d.territoryData_[4].state_);
				Assert.Equal(GameForm.STATE_MAIN, d.frmGame_.state_);
			}
		}

		[Fact]
		public void TrialEndsAtYear1Month2Week3WithFourTalksThenTheSiteAndTheTitle () {
			foreach (int[] date in new[] { new[] { 1, 2, 3, AppData.TIME_WEEK - 240 }, new[] { 3, 0, 0, 0 } }) {
				using (Game g = new Game()) {
					g.NewGame();
					Canvas.LastBrowserUrl = null;
					At(g.Data, date[0], date[1], date[2], date[3]);
					Assert.Equal(new[] { "おつかれさまでした。ここでLite版は終了となります", "なお製品版では年数制限なく心ゆくまでゲームが遊べ、天下統一を目指せます。",
						"このあと正式版のサイトにアクセスすることが出来ます。", "それではまた会いましょう。" }, CloseTalks(g));
					Assert.Equal(Config.URL_SITE, Canvas.LastBrowserUrl);
					Assert.IsType<TitleForm>(g.Top);
				}
			}
		}

		[Fact]
		public void GameEndIsBehindTheTrialCheckAndItsResultKeepsTheHighScore () {
			string dir = Game.NewSaveDir();
			try {
				using (Game g = new Game(dir)) {
					g.NewGame();
					AppData d = g.Data;
					d.save_.lngs[AppData.SAVEL_MONEY] = 12345;
					At(d, 15, 2, 3, AppData.TIME_WEEK - 240);
					Assert.Equal("おつかれさまでした。ここでLite版は終了となります", Said(g));
					Assert.False(d.CheckAlreadyEvent(AppData.EVENT_ED_START));
					// The end's own code (GameForm's update: event 101, then the result screen) on this game, behind the trial's talks
					d.ExecEvent(AppData.EVENT_ED_START, d.save_.strs[AppData.SAVES_NAME] + "\t" + 16, null);
					d.Push(new SubForm(13));
					g.Runner.Frame();
					Assert.Contains("資金 ¥12,345", g.Screen);
					Assert.Equal(12345, d.sysSave_.lngs[AppData.SYSSAVEL_HIGHSCORE]);
					g.Runner.Key("select");
					Assert.Equal("見事な村になりました！", Said(g));
					g.Runner.Key("select");
					Assert.Equal("長い間おつかれさまでした。", Said(g));
					g.Runner.Key("select");
					// A lower result keeps the record
					d.save_.lngs[AppData.SAVEL_MONEY] = 100;
					d.Push(new SubForm(13));
					g.Runner.Key("select");
					Assert.Equal("まだまだこれからの村です。", Said(g));
					Assert.Contains("桃源郷様、村ができて16年が経ちました。", CloseTalks(g));
				}
				using (Game g = new Game(dir)) {
					g.ToTitle();
					Assert.Equal(12345, g.Data.sysSave_.lngs[AppData.SYSSAVEL_HIGHSCORE]);
					Assert.Equal("桃源郷", g.Data.sysSave_.strs[AppData.SYSSAVES_HIGHSCORE_NAME]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ErrorInAFrameIsLoggedWithTheFormStackAndHashShowsIt () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.AddPopupScriptBuffer(new[] { 9, 999 }, -1, null);
				g.Runner.Frame(Player.Runner.KeyBits("#"));
				Assert.Equal("エラーが発生しました。", Dialog.Shown.Last().text);
				Assert.Contains("IndexOutOfRangeException", d.sysSave_.strs[AppData.SYSSAVES_ERROR]);
				Assert.Contains("GamemForm", d.sysSave_.strs[AppData.SYSSAVES_ERROR]);
				Assert.IsType<SpForm>(g.Top);
			}
		}

		[Fact]
		public void TermsHoldOnlyWhenEveryOneHolds () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.save_.ints[AppData.SAVEI_PROGRESS_MONTH] = 2;
				Assert.True(d.CheckTermScript(new int[0][]));
				Assert.True(d.CheckTermScript(new[] { new[] { 1, 2 } }));
				Assert.False(d.CheckTermScript(new[] { new[] { 1, 3 } }));
				Assert.False(d.CheckTermScript(new[] { new[] { 0 } }));
				Assert.False(d.CheckTermScript(new[] { new[] { 1, 1 }, new[] { 0 } }));
			}
		}

		// The delayed rest of event 167 is kept in the save and resumes after continuing, as said by its talker.
		[Fact]
		public void DelayedEventSurvivesSaveAndContinueAndResumesWithItsTalker () {
			string dir = Game.NewSaveDir();
			try {
				using (Game g = new Game(dir)) {
					g.NewGame();
					g.Data.save_.ints[AppData.SAVEI_TALK_CHARA] = AppData.CHARA_GENERAL;
					g.Data.ExecEvent(167);
					Assert.Equal(new[] { TICKET }, CloseTalks(g));
					g.Data.SaveGame(0, false);
				}
				using (Game g = new Game(dir)) {
					g.Continue();
					g.Data.save_.ints[AppData.SAVEI_TALK_CHARA] = 0;
					g.Until(() => g.Data.frmGame_.state_ == GameForm.STATE_TERRITORY_ENABLE, 200);
					Assert.Equal(AppData.CHARA_GENERAL, g.Data.save_.ints[AppData.SAVEI_TALK_CHARA]);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void RewardEventsPayTheirMoneyArguments () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.ExecEvent(AppData.EVENT_DAIMYO_BONUS, MyFormBase.YEN(500), new[] { 500 });
				d.ExecEvent(AppData.EVENT_IMPERIAL_WIN_SPECIAL_MONEY, "", new[] { 100, 2000 });
				Assert.Equal(5000 + 500 + 2100, d.save_.lngs[AppData.SAVEL_MONEY]);
				Assert.Contains("褒美として¥500を受け取りました。", CloseTalks(g));
			}
		}

		// Buffered scripts run one a frame while no popup shows; one without text tells of its item itself.
		[Fact]
		public void BufferedScriptsWaitForThePopupBeforeThem () {
			using (Game g = new Game()) {
				g.NewGame();
				AppData d = g.Data;
				d.AddPopupScriptBuffer(new[] { 9, 4 }, -1, null);
				d.AddPopupScriptBuffer(new[] { 9, 5 }, 0, "木刀を拾った");
				g.Runner.Frame();
				Assert.Equal(1, d.itemData_[4].state_);
				Assert.Equal(0, d.itemData_[5].state_);
				Assert.Contains("団子", g.Screen);
				g.Until(() => d.itemData_[5].state_ == 3, AppData.POPLENGTH + 2);
				Assert.Equal(1, d.popupMessages_.elementCount);
				g.Runner.Frame();
				Assert.Contains("木刀を拾った", g.Screen);
			}
		}
	}
}
