/*
 * Checks the town form after a new game or a continue: time passing and rolling over, the top and
 * bottom bars, the cursor, taps, drags and pinches, camera and zoom limits, pausing under dialogs,
 * and save and continue. Play advances the town and answers any dialog, Town gives a new game's
 * town with its opening talks shut, and Date folds the calendar into one number so that tests can
 * compare times by subtraction. Cursor aims the cursor inside a map chip's drawn area.
 */
using System;
using System.IO;
using form;
using game;
using main;
using Xunit;

namespace Tests {
	public class TownTests {
		// Runs n frames of the town, closing with select whatever dialog comes up.
		static void Play (Game game, int n) {
			// Each step either closes a dialog or runs one frame, so the town gets fewer than n
			// frames whenever dialogs appear.
			for (int i = 0; i < n; i++) {
				if (game.Top is SubForm) {
					game.Runner.Key("select");
				} else {
					game.Runner.Frame();
				}
			}
		}

		// A new game's town, its opening talks closed.
		static GameForm Town (Game game) {
			game.NewGame();
			Play(game, 30);
			game.Close();
			return game.Data.frmGame_;
		}

		// The date as weeks since the start of year 0, and the seconds of the week.
		static long Date (AppData d) {
			int[] ints = d.save_.ints;
			// Twelve months of four weeks; year 1, month 2, week 3 gives ((1*12+2)*4+3) = 59
			// weeks, times TIME_WEEK plus the time. The long keeps the product from overflowing.
			return (((long)ints[AppData.SAVEI_YEAR] * 12 + ints[AppData.SAVEI_MONTH]) * 4 + ints[AppData.SAVEI_WEEK]) * AppData.TIME_WEEK + ints[AppData.SAVEI_TIME];
		}

		static void Cursor (GameForm gf, MapChip mc) {
			gf.SetCursor(mc.GetDrawX() + 30, mc.GetDrawY() + 15);
		}

		[Fact]
		public void FramesMoveTheDateAndTheTopBarShowsTheMoney () {
			using (Game game = new Game()) {
				Town(game);
				int week = game.Data.save_.ints[AppData.SAVEI_WEEK];
				long date = Date(game.Data);
				Play(game, 400);
				// ProgressTime is called with 240 per frame; the bound allows for steps spent
				// closing dialogs.
				Assert.True(Date(game.Data) - date >= 300 * 240);
				Assert.NotEqual(week, game.Data.save_.ints[AppData.SAVEI_WEEK]);
				Assert.Contains("(231,6) ¥5,000", game.Screen);
				kairo.unity.ui.Graphics g = new kairo.unity.ui.Graphics();
				// Negative money is drawn with a minus before the yen sign, and the drawing colour
				// is left red.
				game.Data.save_.lngs[AppData.SAVEL_MONEY] = -100;
				game.Data.frmGame_.DrawTopBar(g);
				Assert.Contains(("-¥100", 231, 6), g.Texts);
				Assert.Equal(kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0), g.GetColor());
			}
		}

		[Fact]
		public void ArrowKeysMoveTheCursorAndTheBottomBarTellsTheLand () {
			using (Game game = new Game()) {
				Town(game);
				int x = game.Data.save_.ints[AppData.SAVEI_CURSOR_X];
				Assert.DoesNotContain("東の原", game.Screen);
				for (int i = 0; i < 20; i++) {
					// Right and down are held together for 20 frames. The last keyless frame lets
					// the bottom bar redraw for the new position.
					game.Runner.Frame(Player.Runner.KeyBits("right") | Player.Runner.KeyBits("down"));
				}
				game.Runner.Frame();
				Assert.True(game.Data.save_.ints[AppData.SAVEI_CURSOR_X] > x + 150);
				Assert.Contains(") 東の原", game.Screen);
				Assert.Contains(") 領主", game.Screen);
			}
		}

		[Fact]
		public void DragPansTapsFocusFollowAndSelectAndPinchZooms () {
			using (Game game = new Game()) {
				GameForm gf = Town(game);
				Human leader = (Human)game.Data.allHumans_.elementData[0];
				// Screen points are map draw points plus the view offset. A tap just above the
				// leader's feet catches him.
				game.Runner.Touch(leader.drawX_ + gf.GetViewOffsetX(), leader.drawY_ - 10 + gf.GetViewOffsetY());
				Assert.Equal(GameForm.STATE_CATCH, gf.state_);
				Assert.Same(leader, gf.focus_);
				game.Runner.Key("select");
				// After select and six frames the form is back to main and the camera follows him.
				game.Runner.Frames(6);
				Assert.Equal(GameForm.STATE_MAIN, gf.state_);
				Assert.True(gf.trackingFocus_);
				// A tap above his head opens his screen.
				game.Runner.Touch(leader.drawX_ + gf.GetViewOffsetX(), leader.drawY_ - leader.GetHeight() - 4 + gf.GetViewOffsetY());
				Assert.Equal("SubForm:21", game.Top.ToString());
				game.Runner.Key("soft2");
				game.Runner.Frames(6);
				int ox = gf.GetViewOffsetX();
				int oy = gf.GetViewOffsetY();
				// A drag shifts the view offset by the same distance: (200,200) to (100,150) moves
				// it by -100 and -50.
				game.Runner.Drag(200, 200, 100, 150);
				Assert.Equal(ox - 100, gf.GetViewOffsetX());
				Assert.Equal(oy - 50, gf.GetViewOffsetY());
				game.Runner.Drag(200, 200, 80, 150);
				game.Runner.Touch(120, 150);
				Assert.Equal("SubForm:20", game.Top.ToString());
				game.Runner.Key("soft2");

				int width = gf.GetGameWidth();
				// A pinch of 80 gives scale 160, and the game width becomes the earlier width
				// times 100/160.
				game.Runner.Pinch(120, 150, 80);
				Assert.Equal(160, gf.scale_);
				Assert.Equal(width * 100 / 160, gf.GetGameWidth());
			}
		}

		[Fact]
		public void InitMakesTheOffscreenAndEveryFrameDrawsTheTownWithoutError () {
			using (Game game = new Game()) {
				Town(game);
				Assert.NotNull(game.Data.offGameScreen_);
				// Standard error is captured so that the test can require that no drawing during
				// these frames, including a zoom-out, writes an error. The finally puts it back
				// for the other tests.
				TextWriter stderr = Console.Error;
				StringWriter err = new StringWriter();
				Console.SetError(err);
				try {
					Play(game, 200);
					game.Runner.Pinch(120, 150, -100);
					Play(game, 50);
				} finally {
					Console.SetError(stderr);
				}
				Assert.Equal("", err.ToString());
				Assert.True(game.Data.gameObjectSize_[0] > 0);
				Assert.Contains("(231,6) ¥", game.Screen);
			}
		}

		[Fact]
		public void ADialogPausesTheTownAndClosingItResumes () {
			using (Game game = new Game()) {
				GameForm gf = Town(game);
				gf.Push(SubForm.MakeDialog("x"));
				// One frame lets the pushed dialog take over. After that, 30 frames leave the date
				// unchanged.
				game.Runner.Frame();
				long date = Date(game.Data);
				game.Runner.Frames(30);
				Assert.Equal(date, Date(game.Data));
				// Closing the dialog brings the town back on top, and time moves on within the
				// same key press.
				game.Runner.Key("select");
				Assert.Same(gf, game.Top);
				Assert.True(Date(game.Data) > date);
				Assert.Contains("soft:  | メニュー", game.Screen);
			}
		}

		[Fact]
		public void ContinueBringsBackTheSavedTownAndItRunsOn () {
			string dir = Game.NewSaveDir();
			try {
				long saved;
				using (Game game = new Game(dir)) {
					Town(game);
					Play(game, 100);
					// Saved as a normal save into the slot the game is using.
					game.Data.SaveGame(AppData.currentSaveSlot_, false);
					saved = Date(game.Data);
				}
				using (Game game = new Game(dir)) {
					game.Continue();
					// The continued date may run a few frames past the saved one, up to ten
					// frames' worth of time.
					Assert.InRange(Date(game.Data) - saved, 0, 10 * 240);
					GameForm gf = game.Data.frmGame_;
					int ox = gf.GetViewOffsetX();
					game.Runner.Drag(200, 200, 150, 200);
					Assert.Equal(ox - 50, gf.GetViewOffsetX());
					game.Runner.Pinch(120, 150, 200);
					// A pinch of 200 stops at the top zoom of 200.
					Assert.Equal(200, gf.scale_);
					long date = Date(game.Data);
					Play(game, 100);
					Assert.True(Date(game.Data) > date);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void BottomBarTellsShopsHousesAndHiddenLand () {
			using (Game game = new Game()) {
				GameForm gf = Town(game);
				Map map = game.Data.map_;
				MapChip shop = map.Build(108, 11, 5, true);
				Cursor(gf, shop);
				game.Runner.Frame();
				// The bottom bar names the shop's sale item. With no item, it shows the shop's
				// name and that the shop is closed.
				Assert.Contains(") " + game.Data.itemData_[shop.GetBuilding().saleItem_].name_, game.Screen);
				Assert.DoesNotContain("営業停止中", game.Screen);
				shop.GetBuilding().saleItem_ = -1;
				game.Runner.Frame();
				Assert.Contains(") 茶屋", game.Screen);
				Assert.Contains(") 営業停止中", game.Screen);

				// The homeless leader moves into the first house; the second stays empty.
				Cursor(gf, map.Build(100, 6, 5, true));
				// Two frames give the move-in time to show on the bar.
				game.Runner.Frames(2);
				Assert.Contains(") 権兵衛", game.Screen);
				Cursor(gf, map.Build(100, 7, 5, true));
				game.Runner.Frames(2);
				Assert.Contains(") ------", game.Screen);

				// Territory visibility is recomputed first, so this chip counts as unseen.
				map.UpdateFindTerritory();
				Cursor(gf, map.mapchips_[12][16]);
				game.Runner.Frame();
				Assert.Contains(") この土地は見えていません", game.Screen);
			}
		}

		[Fact]
		public void ProgressTimeRollsWeeksMonthsSeasonsAndYears () {
			using (Game game = new Game()) {
				GameForm gf = Town(game);
				int[] ints = game.Data.save_.ints;
				ints[AppData.SAVEI_TIME] = 0;
				// From time 0, 240 seconds just adds 240.
				gf.ProgressTime(240, 0);
				Assert.Equal(240, ints[AppData.SAVEI_TIME]);

				ints[AppData.SAVEI_YEAR] = 0; ints[AppData.SAVEI_MONTH] = 1; ints[AppData.SAVEI_WEEK] = 2; ints[AppData.SAVEI_TIME] = AppData.TIME_WEEK - 100;
				// Starting 100 before the week's end, 240 more rolls over to the next week with
				// 140 left. A week change alone leaves seasonFrame_ at its idle value.
				gf.ProgressTime(240, 0);
				Assert.Equal(new[] { 0, 1, 3, 140 }, new[] { ints[AppData.SAVEI_YEAR], ints[AppData.SAVEI_MONTH], ints[AppData.SAVEI_WEEK], ints[AppData.SAVEI_TIME] });
				Assert.Equal(int.MaxValue, gf.seasonFrame_);

				ints[AppData.SAVEI_TIME] = AppData.TIME_WEEK - 100;
				gf.ProgressTime(240, 0);
				// The same step at week 3 starts month 2 at week 0, and seasonFrame_ drops to 0.
				Assert.Equal(new[] { 0, 2, 0, 140 }, new[] { ints[AppData.SAVEI_YEAR], ints[AppData.SAVEI_MONTH], ints[AppData.SAVEI_WEEK], ints[AppData.SAVEI_TIME] });
				Assert.Equal(0, gf.seasonFrame_);

				gf.seasonFrame_ = int.MaxValue;
				ints[AppData.SAVEI_MONTH] = 11; ints[AppData.SAVEI_WEEK] = 3; ints[AppData.SAVEI_TIME] = AppData.TIME_WEEK - 100;
				gf.ProgressTime(240, 0);
				// Month 11, week 3 rolls over to year 1, month 0; this month change leaves
				// seasonFrame_ idle.
				Assert.Equal(new[] { 1, 0, 0, 140 }, new[] { ints[AppData.SAVEI_YEAR], ints[AppData.SAVEI_MONTH], ints[AppData.SAVEI_WEEK], ints[AppData.SAVEI_TIME] });
				Assert.Equal(int.MaxValue, gf.seasonFrame_);
			}
		}

		[Fact]
		public void CameraStaysInTheMapViewAndZoomInItsLimits () {
			using (Game game = new Game()) {
				GameForm gf = Town(game);
				Map map = game.Data.map_;
				// The camera is clamped to the map's view rectangle. Far up-left pins the offset
				// to its left and top edges; far down-right leaves exactly one game width and
				// height of the view showing.
				gf.SetCameraPosition(-100000, -100000);
				Assert.Equal(GameForm.VIEW_X - map.viewX_, gf.GetViewOffsetX());
				Assert.Equal(GameForm.VIEW_Y - map.viewY_, gf.GetViewOffsetY());
				gf.SetCameraPosition(100000, 100000);
				Assert.Equal(GameForm.VIEW_X - (map.viewX_ + map.viewW_ - gf.GetGameWidth()), gf.GetViewOffsetX());
				Assert.Equal(GameForm.VIEW_Y - (map.viewY_ + map.viewH_ - gf.GetGameHeight()), gf.GetViewOffsetY());
				// The cursor's x is kept at the horizontal centre of the camera.
				Assert.Equal(-gf.GetViewOffsetX() + GameForm.VIEW_X + gf.GetGameWidth() / 2, game.Data.save_.ints[AppData.SAVEI_CURSOR_X]);

				// A small pinch leaves the scale at 100. The scale is capped at 200 and floored at
				// 60.
				game.Runner.Pinch(120, 150, 20);
				Assert.Equal(100, gf.scale_);
				game.Runner.Pinch(120, 150, 1000);
				Assert.Equal(200, gf.scale_);
				game.Runner.Pinch(120, 150, -1000);
				Assert.Equal(60, gf.scale_);
			}
		}
	}
}
