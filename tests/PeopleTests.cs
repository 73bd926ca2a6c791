/*
 * Tests of the people in the town: villagers who join, find a home and work, and travellers who
 * come, queue, buy at a shop and leave. They also cover monthly upkeep, the screens that open on a
 * person, and how humans survive saving, continuing and byte serialization. Town builds with
 * map.Build on a new game; a last argument of false leaves a building under construction, as the
 * upkeep test checks. Run advances frames and closes type 4 talks so events do not stall a test.
 * Traveller places a hand-made traveller on a cell; NoTravellers keeps spawned ones away, so only
 * those the test creates act. Human identity is checked with Assert.Same, and their state is
 * compared as the text Describe builds.
 */
using System;
using System.IO;
using data;
using form;
using game;
using java.io;
using kairo.unity.util;
using main;
using Xunit;

namespace Tests {
	public class PeopleTests {
		/// <summary>
		/// Model ids for Build, an index into a shop's stock_ and itemData_, and an index into
		/// characters_.
		/// </summary>
		const int HOUSE = 100, FIELD = 103, SHOP = 108, DANGO = 4, YOSAKU = 2;

		// A new game's town with two houses, a field and a tea house on the first territory's roads, built as the
		// build mode does; returns the leader.
		static Human Town (Game game) {
			game.NewGame();
			Map map = game.Data.map_;
			map.Build(HOUSE, 6, 5, true);
			map.Build(HOUSE, 7, 5, true);
			map.Build(FIELD, 8, 7, true);
			map.Build(SHOP, 11, 5, true);
			// The leader is the first entry of allHumans_, which also holds travellers.
			return (Human)game.Data.allHumans_.elementData[0];
		}

		static Building Shop (Game game) {
			return game.Data.map_.mapchips_[5][11].GetBuilding();
		}

		// Runs frames until cond holds, closing the talks that events open on the way.
		static void Run (Game game, Func<bool> cond, int max = 6000) {
			game.Until(() => {
				if (game.Top is SubForm s && s.type_ == 4) {
					game.Runner.Key("select");
				}
				return cond();
			}, max);
		}

		// No traveller comes while the time count stays below 150.
		static void NoTravellers (Game game) {
			// The count grows while frames run (the error test checks this), so it is set far
			// below 150 rather than just under it.
			game.Data.save_.ints[AppData.SAVEI_TIMECOUNT] = -1000000;
		}

		static Human Traveller (Game game, int x, int y) {
			Human h = game.Data.CreateHuman(1, 7);
			MapChip mc = game.Data.map_.mapchips_[y][x];
			// The same cell-centre offset as BuildTests.At, so the traveller starts on the given
			// cell.
			h.SetPosition(mc.drawX_ + 30, mc.drawY_ + 15, 0);
			h.flag_ |= 8;
			return h;
		}

		[Fact]
		public void AJoiningVillagerAppearsAndBothMoveInAndWork () {
			using (Game game = new Game()) {
				Human leader = Town(game);
				AppData d = game.Data;
				// Script {15, YOSAKU} adds that character to the village and puts a human for it
				// on a walkable chip.
				d.ExecuteScript(new int[] { 15, YOSAKU }, true, null, null);
				Human yosaku = d.SearchHuman(YOSAKU);
				Assert.Equal(Character.STATE_VILLAGE, d.characters_[YOSAKU].state_);
				Assert.True(d.map_.CheckWalk(yosaku.GetMapChip()));
				// Once both reach state 2 each has its own house, whose human_ points back at
				// them, and a different workshop.
				Run(game, () => leader.state_ == 2 && yosaku.state_ == 2);
				Assert.NotSame(leader.house_, yosaku.house_);
				Assert.Same(leader, leader.house_.human_);
				Assert.Same(yosaku, yosaku.house_.human_);
				Assert.NotSame(leader.workshop_, yosaku.workshop_);
				// Production shows as stock in itemData_[0] and dango in the shop.
				Run(game, () => d.itemData_[0].stock_ > 0 && Shop(game).stock_[DANGO] > 0);
				Run(game, () => leader.state_ == 3 && yosaku.state_ == 3);
				// State 3 is reached for both only while CheckNight holds.
				Assert.True(d.CheckNight());
			}
		}

		[Fact]
		public void TravellersComeAfterTheTimeCountThroughAGateBuyAndLeave () {
			using (Game game = new Game()) {
				Town(game);
				AppData d = game.Data;
				Shop(game).stock_[DANGO] = 20;
				d.save_.ints[AppData.SAVEI_TIMECOUNT] = 100;
				game.Runner.Frames(40);
				// At 100 the count is still below 150, so no traveller comes in 40 frames; the
				// next Run waits for the count to pass it.
				Assert.Equal(0, d.humans_[1].elementCount);
				Run(game, () => d.humans_[1].elementCount > 0);
				Human t = (Human)d.humans_[1].elementData[0];
				// A traveller starts on a building whose model type is 4.
				Assert.Equal(4, d.map_.GetBuilding((int)t.x_, (int)t.y_).model_.type_);
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				int month = d.save_.ints[AppData.SAVEI_MONTH];
				Run(game, () => Shop(game).stock_[DANGO] < 20 && t.frame_ > 10);
				Assert.Equal(t.buyNum_, 20 - Shop(game).stock_[DANGO]);
				Assert.Equal(month, d.save_.ints[AppData.SAVEI_MONTH]);
				// Each dango sold brings ¥30; the month is checked unchanged so no upkeep has been
				// taken from the money.
				Assert.Equal(money + 30 * t.buyNum_, d.save_.lngs[AppData.SAVEL_MONEY]);
				Run(game, () => d.allHumans_.IndexOf(t) == -1);
				// Leaving removes the traveller from allHumans_ and leaves it in state 4.
				Assert.Equal(4, t.state_);
			}
		}

		[Fact]
		public void BuildingsAreBuiltProduceAndTheUpkeepIsPaidMonthly () {
			using (Game game = new Game()) {
				game.NewGame();
				NoTravellers(game);
				AppData d = game.Data;
				d.map_.Build(HOUSE, 6, 5, true);
				Building shop = d.map_.Build(SHOP, 11, 5, false).GetBuilding();
				Assert.True(shop.IsConstructing());
				Run(game, () => !shop.IsConstructing());
				// Finishing construction sets the KANSEI fukidashi on the shop.
				Assert.Equal(AppData.FUKIDASHI_KANSEI, shop.drawFukidashiNo_);
				Run(game, () => shop.stock_[DANGO] > 0);
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				int month = d.save_.ints[AppData.SAVEI_MONTH];
				Run(game, () => d.save_.ints[AppData.SAVEI_MONTH] != month);
				// With travellers kept away, money changes at the month turn only by the upkeep of
				// the house and shop, 5.
				Assert.Equal(money - 5, d.save_.lngs[AppData.SAVEL_MONEY]);
			}
		}

		[Fact]
		public void SelectOnAFocusedPersonOpensTheirScreen () {
			using (Game game = new Game()) {
				Human leader = Town(game);
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				Run(game, () => leader.state_ == 2 && leader.draw_);
				// The touch is 15 above the person's draw point, plus the view offset because
				// Touch takes screen coordinates.
				game.Runner.Touch(leader.drawX_ + gf.GetViewOffsetX(), leader.drawY_ - 15 + gf.GetViewOffsetY());
				Run(game, () => game.Top == gf && gf.state_ == 0 && gf.focus_ == leader);
				game.Runner.Key("select");
				string screen = game.Screen;
				Assert.Equal(21, ((SubForm)game.Top).type_);
				foreach (string s in new[] { "権兵衛", "レベル 1", "労働 20", "武器 なし", "住まい 長屋", "茶屋で働いている" }) {
					Assert.Contains(s, screen);
				}
				game.Runner.Key("soft2");
				Shop(game).stock_[DANGO] = 20;
				Human t = Traveller(game, 11, 3);
				Run(game, () => t.draw_ && t.state_ == 6);
				game.Runner.Touch(t.drawX_ + gf.GetViewOffsetX(), t.drawY_ - 15 + gf.GetViewOffsetY());
				Run(game, () => game.Top == gf && gf.state_ == 0 && gf.focus_ == t);
				game.Runner.Key("select");
				// A traveller's screen is type 48, not the villager's 21, and has no home line.
				Assert.Equal(48, ((SubForm)game.Top).type_);
				Assert.Contains("旅の僧", game.Screen);
				Assert.DoesNotContain("住まい", game.Screen);
			}
		}

		[Fact]
		public void SaveAndContinueBringThePeopleBackWhereTheyWere () {
			string dir = Game.NewSaveDir();
			try {
				string before;
				using (Game game = new Game(dir)) {
					Human leader = Town(game);
					Human t = Traveller(game, 11, 3);
					// The save is taken while the leader's first script command is 2 and the
					// traveller is first in the queue, so it captures both mid-activity.
					Run(game, () => leader.GetFirstScript() != null && leader.GetFirstScript()[0] == 2 && t.queueIndex_ == 0);
					game.Data.SaveGame(AppData.currentSaveSlot_, false);
					before = People(game.Data);
				}
				using (Game game = new Game(dir)) {
					game.Continue();
					Assert.Equal(before, People(game.Data));
					Human leader = (Human)game.Data.allHumans_.elementData[0];
					// After continuing, the house again points back at the loaded leader, not at a
					// separate copy.
					Assert.Same(leader, leader.house_.human_);
					Run(game, () => leader.state_ == 2);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		static string People (AppData d) {
			string s = "";
			for (int i = 0; i < d.allHumans_.elementCount; i++) {
				s += Describe((Human)d.allHumans_.elementData[i]) + "\n";
			}
			return s;
		}

		// A person's name, kind, state, place, home, work, shop, queue and next command.
		static string Describe (Human h) {
			int[] c = h.GetFirstScript();
			// Covers what a person does next as well as where they are, so equal strings mean
			// equal saved behaviour.
			return h.GetCharacter().name_ + " " + h.type_ + " " + h.state_ + " " + h.x_ + "," + h.y_ + " " + Cell(h.house_) + Cell(h.workshop_) + Cell(h.visit_) + h.queueIndex_ + " " + (c == null ? "" : string.Join(",", c));
		}

		static string Cell (Building b) {
			// Places are written as their map chip's cell, "- " when there is none.
			return b == null ? "- " : b.mapchip_.xi_ + "," + b.mapchip_.yi_ + " ";
		}

		[Fact]
		public void APersonWhoseUpdateThrowsIsResetOrRemovedAndTheGameGoesOn () {
			using (Game game = new Game()) {
				Human leader = Town(game);
				AppData d = game.Data;
				Run(game, () => leader.state_ == 2);
				Building house = leader.house_;
				// A new Building standing on no map cell; after one frame the leader has lost
				// house, workshop and script, and later gets the same house and shop back.
				leader.workshop_ = new Building();
				game.Runner.Frame();
				Assert.Null(leader.workshop_);
				Assert.Null(leader.house_);
				Assert.Null(leader.GetFirstScript());
				Run(game, () => leader.house_ == house && leader.workshop_ == Shop(game));
				Shop(game).stock_[DANGO] = 20;
				Human t = Traveller(game, 11, 3);
				Run(game, () => t.queueIndex_ == 0);
				// The same for a traveller removes it instead (state 4), and the time count still
				// advances, so the game keeps running.
				t.visit_ = new Building();
				int count = d.save_.ints[AppData.SAVEI_TIMECOUNT];
				game.Runner.Frame();
				Assert.Equal(-1, d.allHumans_.IndexOf(t));
				Assert.Equal(4, t.state_);
				game.Runner.Frames(5);
				Assert.True(d.save_.ints[AppData.SAVEI_TIMECOUNT] > count);
			}
		}

		[Fact]
		public void TravellersAtOneShopQueueAndBuyInTurn () {
			using (Game game = new Game()) {
				Human leader = Town(game);
				AppData d = game.Data;
				NoTravellers(game);
				// With the leader gone no villager restocks the shop, so only the two travellers
				// act on it.
				d.RemoveHuman(leader);
				Shop(game).stock_[DANGO] = 20;
				Human a = Traveller(game, 11, 3), b = Traveller(game, 11, 3);
				Human first = null;
				Run(game, () => {
					// Only one traveller is in state 6 at a time: the first has queueIndex_ 0, the
					// other 1, which moves to 0 when its turn comes.
					Assert.False(a.state_ == 6 && b.state_ == 6);
					if (first == null && (a.state_ == 6 || b.state_ == 6)) {
						first = a.state_ == 6 ? a : b;
						Assert.Equal(0, first.queueIndex_);
						Assert.Equal(1, (first == a ? b : a).queueIndex_);
					}
					return first != null && (first == a ? b : a).state_ == 6;
				});
				Assert.Equal(0, (first == a ? b : a).queueIndex_);
			}
		}

		[Fact]
		public void ATravellerBuysNoMoreThanTheStockAndAnEmptyShopSaysSoldOut () {
			using (Game game = new Game()) {
				Human leader = Town(game);
				AppData d = game.Data;
				NoTravellers(game);
				d.RemoveHuman(leader);
				Building shop = Shop(game);
				shop.stock_[DANGO] = 1;
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				Human t = Traveller(game, 11, 3);
				Run(game, () => t.state_ == 6 && t.frame_ > 10);
				// With one dango left the buy is capped at 1, for ¥30.
				Assert.Equal(1, t.buyNum_);
				Assert.Equal(0, shop.stock_[DANGO]);
				Assert.Equal(money + 30, d.save_.lngs[AppData.SAVEL_MONEY]);
				Run(game, () => t.state_ == 0);
				Run(game, () => t.state_ == 6);
				Assert.Equal(0, t.buyNum_);
				// The second visit buys nothing, the shop shows SINAGIRE, and 20 more frames leave
				// the stock and money unchanged.
				Assert.Equal(AppData.FUKIDASHI_SINAGIRE, shop.drawFukidashiNo_);
				game.Runner.Frames(20);
				Assert.Equal(0, shop.stock_[DANGO]);
				Assert.Equal(money + 30, d.save_.lngs[AppData.SAVEL_MONEY]);
			}
		}

		[Fact]
		public void UpkeepOfTheOwnedBuildingsIsPaidWhenTheMonthTurnsOnly () {
			using (Game game = new Game()) {
				Town(game);
				AppData d = game.Data;
				d.map_.Build(SHOP, 15, 3, true);
				// Town's buildings plus this second shop give an upkeep of 7.
				Assert.Equal(2 + 5, d.GetUpkeep());
				int[] ints = d.save_.ints;
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				ints[AppData.SAVEI_WEEK] = 2;
				ints[AppData.SAVEI_TIME] = 86400 - 100;
				// From week 2 just before the day's end, 240 more moves to week 3 without paying;
				// the same step from week 3 turns the month and takes the 7.
				d.frmGame_.ProgressTime(240, 0);
				Assert.Equal(3, ints[AppData.SAVEI_WEEK]);
				Assert.Equal(money, d.save_.lngs[AppData.SAVEL_MONEY]);
				int month = ints[AppData.SAVEI_MONTH];
				ints[AppData.SAVEI_TIME] = 86400 - 100;
				d.frmGame_.ProgressTime(240, 0);
				Assert.Equal(month + 1, ints[AppData.SAVEI_MONTH]);
				Assert.Equal(money - 7, d.save_.lngs[AppData.SAVEL_MONEY]);
			}
		}

		[Fact]
		public void AWalkingPersonComesBackFromTheSaveBytesAndWalksOnTheSame () {
			using (Game game = new Game()) {
				Town(game);
				AppData d = game.Data;
				Shop(game).stock_[DANGO] = 20;
				Human t = Traveller(game, 6, 4);
				// The wait ends while the traveller is between cells (x_ not whole) and walking
				// with a visit set, so the fractional position must be restored.
				Run(game, () => t.visit_ != null && t.GetFirstScript() != null && t.GetFirstScript()[0] == 2 && t.x_ != (int)t.x_);
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				d.SerializeHumans(os, d.humans_[1]);
				FastVector back = d.DeserializeHumans(new ByteArrayInputStream(os.ToByteArray()));
				Human copy = (Human)back.elementData[0];
				Assert.Equal(Describe(t), Describe(copy));
				for (int i = 0; i < 30; i++) {
					// Both are updated the same way with -1 for 30 steps, and still describe
					// alike, so the copy keeps everything the walk depends on.
					t.Update(-1);
					copy.Update(-1);
				}
				Assert.Equal(Describe(t), Describe(copy));
			}
		}
	}
}
