/*
 * Tests for building in a new game's town that drive the game only through the harness Runner,
 * using keys, cursor moves and taps. Each test then checks the money, the map chips and
 * GameForm.state_. At and Tap move the cursor onto a cell; Menu walks the soft-key menu; Build
 * chains Menu, At and two keys to place one building and leave build mode. The cell coordinates
 * assume the map a new game starts with, for instance road already lying at (9,2) and (9,4). Empty
 * cells are asserted as model 2.
 */
using System;
using System.IO;
using data;
using form;
using game;
using main;
using Xunit;

namespace Tests {
	// Building in the town: the main menu and the build, road, demolish and move states it leads to.
	public class BuildTests {
		/// <summary>
		/// Model ids as GetModelId returns them; the tests pass the same ids to Menu only through
		/// their place in the build list, not by id.
		/// </summary>
		const int HOUSE = 100;
		const int ROAD = 3;
		const int SHOP = 117;   // 土産物屋, 2x1, sells 団子 and 米, turns

		static AppData D (Game g) { return g.Data; }
		static GameForm G (Game g) { return g.Data.frmGame_; }
		/// <summary>
		/// The tests also write this slot directly to force a shortage, so reads and writes go to
		/// the same save entry.
		/// </summary>
		static long Money (Game g) { return g.Data.save_.lngs[AppData.SAVEL_MONEY]; }
		static MapChip Chip (Game g, int x, int y) { return g.Data.map_.mapchips_[y][x]; }

		// The cursor onto the cell's centre (as the arrow keys or a tap put it).
		static void At (Game g, int x, int y) {
			MapChip mc = Chip(g, x, y);
			// (30,15) added to the chip's draw position is the cell centre used here and by
			// Traveller in PeopleTests; SetCursor takes map coordinates, so no view offset is
			// added.
			G(g).SetCursor(mc.GetDrawX() + 30, mc.GetDrawY() + 15);
			// One frame lets the game act on the new cursor before the next key is sent.
			g.Runner.Frame();
		}

		// A tap on the cell's centre on the screen.
		static void Tap (Game g, int x, int y) {
			MapChip mc = Chip(g, x, y);
			// Touch takes screen coordinates, so the view offset is added, unlike At; two frames
			// are run so the tap is handled before the caller asserts.
			g.Runner.Touch(mc.GetDrawX() + 30 + G(g).GetViewOffsetX(), mc.GetDrawY() + 15 + G(g).GetViewOffsetY());
			g.Runner.Frames(2);
		}

		// Opens the menu with the right soft key and picks item i (then sub-item sub in the build list).
		static void Menu (Game g, int i, int sub = -1) {
			g.Runner.Key("soft2");
			SubForm menu = (SubForm)g.Top;
			// value1_ is the item the menu opens on; the loop steps one key at a time toward i,
			// for example from 0 to 2 it sends down, down.
			for (int k = menu.value1_; k != i; k += k < i ? 1 : -1) {
				g.Runner.Key(k < i ? "down" : "up");
			}
			g.Runner.Key("select");
			// With sub = -1 nothing is sent; with sub = 3 it sends down three times and then
			// select, so sub is a zero-based index in the build list.
			for (int k = 0; k <= sub; k++) {
				g.Runner.Key(k < sub ? "down" : "select");
			}
		}

		static void Build (Game g, int sub, int x, int y) {
			Menu(g, 0, sub);
			At(g, x, y);
			g.Runner.Key("select");
			// Build mode stays on after a placement (checked in the next test), so soft2 leaves it
			// and the next Menu call starts from the town.
			g.Runner.Key("soft2");
		}

		[Fact]
		public void MenuOffersWhatTheTownCanDoAndTheMapOnceOpen () {
			using (Game g = new Game()) {
				g.NewGame();
				g.Runner.Key("soft2");
				string s = g.Screen;
				foreach (string item in new[] { "建設", "道路", "撤去", "配置換え", "セーブ" }) {
					Assert.Contains(item, s);
				}
				Assert.DoesNotContain("全国地図", s);
				g.Runner.Key("soft2");
				Assert.IsType<GameForm>(g.Top);
				D(g).save_.ints[AppData.SAVEI_FLAG] |= AppData.FLAG_MAP;
				Menu(g, 6);
				Assert.Equal(GameForm.STATE_WORLD, G(g).state_);
			}
		}

		[Fact]
		public void BuildPaysThePriceStaysInBuildModeAndExplainsRefusals () {
			using (Game g = new Game()) {
				g.NewGame();
				long money = Money(g);
				Menu(g, 0);
				Assert.Contains("長屋 ¥100 建設0", g.Screen);
				Assert.Contains("土産物屋 ¥400 建設0", g.Screen);
				g.Runner.Key("select");
				At(g, 7, 5);
				g.Runner.Key("select");
				// The house's listed price of ¥100 is taken at once, and the cell holds the model
				// while it is still under construction.
				Assert.Equal(money - 100, Money(g));
				Assert.Equal(HOUSE, Chip(g, 7, 5).GetModelId());
				Assert.True(Chip(g, 7, 5).IsConstructing());
				Assert.Equal(GameForm.STATE_BUILD, G(g).state_);
				// A second select on the same cell is refused as overlapping; the following select
				// closes that message before the cursor moves.
				g.Runner.Key("select");
				Assert.Contains("施設と重なっています", g.Screen);
				g.Runner.Key("select");
				D(g).save_.lngs[AppData.SAVEL_MONEY] = 50;
				At(g, 6, 5);
				g.Runner.Key("select");
				Assert.Contains("資金が足りません", g.Screen);
				g.Runner.Key("select");
				// With ¥50 against the ¥100 price the cell stays empty.
				Assert.Equal(2, Chip(g, 6, 5).GetModelId());
			}
		}

		[Fact]
		public void RotateTurnsTheModelBeforeItIsBuilt () {
			using (Game g = new Game()) {
				g.NewGame();
				Menu(g, 0, 3);
				Assert.Contains("回転", g.Screen);
				// soft1 turns the 2x1 shop before it is placed: with the cursor at (7,6) it takes
				// (7,5) and (7,6) rather than (6,6), and both cells share one Building.
				g.Runner.Key("soft1");
				At(g, 7, 6);
				g.Runner.Key("select");
				Assert.Equal(SHOP, Chip(g, 7, 5).GetModelId());
				Assert.Same(Chip(g, 7, 5).GetBuilding(), Chip(g, 7, 6).GetBuilding());
				Assert.Equal(2, Chip(g, 6, 6).GetModelId());
			}
		}

		[Fact]
		public void RoadLaysAStraightRunForItsCellsPrice () {
			using (Game g = new Game()) {
				g.NewGame();
				long money = Money(g);
				Menu(g, 1);
				Assert.Equal(GameForm.STATE_BUILD_ROAD, G(g).state_);
				At(g, 10, 6);
				g.Runner.Key("select");
				Assert.Contains("取消", g.Screen);
				// The first start at (10,6) is dropped, so the run below starts from (12,6).
				g.Runner.Key("soft2");   // 取消: the start is forgotten
				At(g, 12, 6);
				g.Runner.Key("select");
				At(g, 10, 7);            // snaps to row 6
				Assert.Contains("どこまで敷きますか？", g.Screen);
				// Cells 10 to 12 of row 6 are three cells for ¥30, so ¥10 a cell.
				Assert.Contains("¥30", g.Screen);
				Tap(g, 10, 6);           // a tap on the run's end lays it
				Assert.Equal(money - 30, Money(g));
				for (int x = 10; x <= 12; x++) {
					Assert.Equal(ROAD, Chip(g, x, 6).GetModelId());
				}
				Assert.Equal(2, Chip(g, 10, 7).GetModelId());
			}
		}

		[Fact]
		public void RoadPriceCountsOnlyTheCellsItCanTake () {
			using (Game g = new Game()) {
				g.NewGame();
				Menu(g, 1);
				At(g, 7, 2);
				g.Runner.Key("select");
				At(g, 11, 2);            // (9,2) is already road
				Assert.Equal(5, G(g).GetBuildRoadList().Size());
				// The list holds all five cells, 7 to 11, but (9,2) is already road, so only four
				// cells are charged: 4 × ¥10 = ¥40.
				Assert.Equal(40, G(g).GetBuildRoadPrice());
			}
		}

		[Fact]
		public void DemolishRemovesOneBuildingForItsCostOrARunOfRoad () {
			using (Game g = new Game()) {
				g.NewGame();
				Build(g, 0, 7, 5);
				long money = Money(g);
				Menu(g, 2);
				At(g, 7, 5);
				// Pulling down the one house costs ¥20, shown before the select.
				Assert.Contains("¥20", g.Screen);
				g.Runner.Key("select");
				Assert.Equal(money - 20, Money(g));
				Assert.Equal(2, Chip(g, 7, 5).GetModelId());
				At(g, 5, 4);
				g.Runner.Key("select");
				At(g, 8, 4);
				Assert.Contains("どこまで撤去しますか？", g.Screen);
				Assert.Contains("¥20", g.Screen);
				g.Runner.Key("select");
				// The road run from (5,4) to (8,4) costs another ¥20; the run stops at the cursor,
				// so (9,4) keeps its road.
				Assert.Equal(money - 40, Money(g));
				for (int x = 5; x <= 8; x++) {
					Assert.Equal(2, Chip(g, x, 4).GetModelId());
				}
				Assert.Equal(ROAD, Chip(g, 9, 4).GetModelId());
			}
		}

		[Fact]
		public void MoveTakesTwentyAndKeepsTheNameWhileTurningInPlaceIsFree () {
			using (Game g = new Game()) {
				g.NewGame();
				// Unturned, the shop placed with the cursor at (8,6) covers (7,6) and (8,6), which
				// is why (7,6) is asserted empty after the move.
				Build(g, 3, 8, 6);
				Chip(g, 8, 6).GetBuilding().name_ = "山田屋";
				long money = Money(g);
				Menu(g, 3);
				At(g, 8, 6);
				g.Runner.Key("select");
				// Placed from the cursor at (12,7), it covers (11,7) and (12,7).
				At(g, 12, 7);
				Assert.Contains("どこに配置しますか？", g.Screen);
				g.Runner.Key("select");
				Assert.Equal(money - 20, Money(g));
				Assert.Equal(2, Chip(g, 7, 6).GetModelId());
				Assert.Equal("山田屋", Chip(g, 11, 7).GetBuilding().name_);
				// The cursor is still on (12,7); turning there with soft1 and confirming costs
				// nothing. The shop then stands on (12,6) and (12,7), frees (11,7) and keeps its
				// name.
				g.Runner.Key("select");  // picks it again where it stands
				g.Runner.Key("soft1");
				Assert.Contains("その場で回転します", g.Screen);
				g.Runner.Key("select");
				Assert.Equal(money - 20, Money(g));
				Assert.Equal(SHOP, Chip(g, 12, 6).GetModelId());
				Assert.Equal(2, Chip(g, 11, 7).GetModelId());
				Assert.Equal("山田屋", Chip(g, 12, 7).GetBuilding().name_);
			}
		}

		[Fact]
		public void SelectOnABuildingShowsWhatItSells () {
			using (Game g = new Game()) {
				g.NewGame();
				Build(g, 3, 8, 6);
				// The cursor is still on the shop Build just placed, so select opens its
				// information rather than building.
				g.Runner.Key("select");
				Assert.IsType<SubForm>(g.Top);
				Assert.Contains("土産物屋", g.Screen);
				Assert.Contains("販売 団子、米", g.Screen);
			}
		}

		[Fact]
		public void SavedTownStandsAgainAfterContinuing () {
			string dir = Game.NewSaveDir();
			try {
				using (Game g = new Game(dir)) {
					g.NewGame();
					Build(g, 3, 8, 6);
					// Item 4 saves; the second Game on the same folder continues from that save
					// and finds the shop spread over both cells again.
					Menu(g, 4);
					Assert.Contains("セーブしました", g.Screen);
				}
				using (Game g = new Game(dir)) {
					g.Continue();
					Assert.Equal(SHOP, Chip(g, 7, 6).GetModelId());
					Assert.Same(Chip(g, 7, 6).GetBuilding(), Chip(g, 8, 6).GetBuilding());
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void LimitedStockLeavesBuildModeWhenSpentAndComesBackOnRemoval () {
			using (Game g = new Game()) {
				g.NewGame();
				ChipModel shop = D(g).chipModels_[108];
				// The flag bit set here, together with haveNum_, gives the model a stock, shown as
				// 残り1 in the list; the two downs reach it as the third entry.
				shop.flag_ |= 0x80;
				shop.haveNum_ = 1;
				Menu(g, 0);
				Assert.Contains("茶屋 ¥200 残り1", g.Screen);
				g.Runner.Key("down");
				g.Runner.Key("down");
				g.Runner.Key("select");
				At(g, 7, 5);
				g.Runner.Key("select");
				Assert.Equal(0, shop.haveNum_);
				// Spending the last one ends build mode at once instead of staying in it.
				Assert.Equal(GameForm.STATE_MAIN, G(g).state_);
				g.Runner.Key("soft2");
				g.Runner.Key("select");
				Assert.DoesNotContain("茶屋", g.Screen);
				g.Runner.Key("soft2");
				Menu(g, 2);
				At(g, 7, 5);
				g.Runner.Key("select");
				// Demolishing the tea house gives its one stock back.
				Assert.Equal(1, shop.haveNum_);
			}
		}

		[Fact]
		public void CuttingTheRoadMarksTheBuildingsLeftWithoutOne () {
			using (Game g = new Game()) {
				g.NewGame();
				Build(g, 0, 7, 5);
				Building house = Chip(g, 7, 5).GetBuilding();
				// buildWait_ is zeroed before the cut; the road cut is the (5,4) to (8,4) run, and
				// afterwards the house's fukidashiNo_ is 4.
				house.buildWait_ = 0;
				Menu(g, 2);
				At(g, 5, 4);
				g.Runner.Key("select");
				At(g, 8, 4);
				g.Runner.Key("select");
				Assert.Equal(4, house.fukidashiNo_);
			}
		}
	}
}
