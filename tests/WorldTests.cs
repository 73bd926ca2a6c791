/*
 * Tests of the world map, marches, battles, land capture and save-and-continue, run through a Game
 * harness that presses keys, steps frames, polls with Until, closes talks and reads the drawn
 * screen as text. The static helpers chain together: World opens the map, Focus moves the cursor
 * onto a lord, Depart sends the leader's force, and Fight ends the march and waits out the battle.
 * A test must call World before Focus or Depart, and must call Leader with true before Depart when
 * it needs a win. Assertions read AppData, the GameForm state and the screen. The save tests use
 * their own save directory, deleted in a finally block, and bound their waits with a one-minute
 * task wait.
 */
using System;
using System.Linq;
using battle;
using data;
using form;
using game;
using main;
using Xunit;

namespace Tests {
	public class WorldTests {
		const int KASUMI = 2;  // 霞ヶ城: a lord (type 1) of power 300, two days' march
		const int NODERA = 5;  // 野寺: a side lord (type 2) whose win lets the puppy join

		// A new game with the map open (FLAG_MAP, as an event sets it), on the world map, its talks closed.
		static GameForm World (Game game) {
			// NewGame must come first, because frmGame_ and the flags exist only on the new game's
			// data.
			game.NewGame();
			GameForm gf = game.Data.frmGame_;
			game.Data.On(AppData.FLAG_MAP);
			// The soft-key label is refreshed after the flag is set, so that soft1 opens the map
			// rather than doing what it did before the map was unlocked.
			gf.SetStateSoftLabel();
			game.Runner.Key("soft1");
			// The world map opens with a talk, and it is closed here so that later keys reach the
			// map itself.
			game.Close();
			return gf;
		}

		// Puts the world cursor just left of the lord and steps it right, which picks the nearest lord.
		static void Focus (Game game, LordData lord) {
			AppData d = game.Data;
			// The isometric screen point of the lord's cell is taken with a cell size of 10 by 5,
			// the same numbers that are added back below.
			int[] p = d.GetIsometric(lord.position_[0], lord.position_[1], 10, 5);
			// The height of the cell's terrain chip is read from WORLDCHIPINFO and subtracted from
			// y, so the cursor lands on raised ground at the same spot as on flat ground.
			int h = AppData.WORLDCHIPINFO[d.worldMap_[lord.position_[1]][lord.position_[0]][0]][0];
			d.frmGame_.SetCursor(p[0] + 10 - 5, p[1] + 5 - h - 4);
			game.Runner.Key("right");
		}

		/// <summary>
		/// Character 1 is the leader used by every test. With strong set, HP 300 and STR 150 are
		/// enough for the wins these tests expect; without it the stats stay as the new game made
		/// them. The same object is returned so callers can change it further.
		/// </summary>
		static Character Leader (Game game, bool strong) {
			Character c = game.Data.characters_[1];
			if (strong) {
				c.status_[Character.STATUS_HP] = 300;
				c.status_[Character.STATUS_STR] = 150;
			}
			return c;
		}

		// From the world map: the lord's page of the list, 出陣, then 出陣する with the force shown.
		static void Depart (Game game, int lord) {
			// The three selects are, in order: the focused lord's page of the list, 出陣 on that
			// page, and 出陣する on the force page. The close then dismisses the talk that follows.
			Focus(game, game.Data.lordData_[lord]);
			game.Runner.Key("select");
			game.Runner.Key("select");
			game.Runner.Key("select");
			game.Close();
		}

		// Lets the march end and the battle run until the game screen is back.
		static void Fight (Game game) {
			// Setting the march time to its maximum ends the march, so the battle starts on the
			// next frames instead of after days of game time.
			game.Data.warMarchTime_ = game.Data.warMarchTimeMax_;
			game.Until(() => game.Top is ActionForm);
			// The second wait allows up to 3000 polls for the battle to finish and the ActionForm
			// to leave the top.
			game.Until(() => game.Top is not ActionForm, 3000);
		}

		[Fact]
		public void TheMapKeyShowsTheLordsAndBackReturnsToTheTown () {
			using (Game game = new Game()) {
				game.NewGame();
				game.Data.On(AppData.FLAG_MAP);
				game.Data.frmGame_.SetStateSoftLabel();
				// One frame is drawn so that the screen text holds the new soft-key labels before
				// they are checked.
				game.Runner.Frame();
				Assert.Contains("soft: マップ | メニュー", game.Screen);
				game.Runner.Key("soft1");
				Assert.Equal(GameForm.STATE_WORLD, game.Data.frmGame_.state_);
				Assert.Contains("ここが全国の地図です。", game.Screen);
				game.Close();
				Focus(game, game.Data.lordData_[KASUMI]);
				Assert.Contains("霞家", game.Screen);
				Assert.Contains("敵対", game.Screen);
				// lordGeneral_ is focused to check that an allied lord shows 協力 where an enemy
				// lord shows 敵対.
				Focus(game, game.Data.lordGeneral_);
				Assert.Contains("協力", game.Screen);
				Assert.Contains("soft: 戻る | メニュー", game.Screen);
				game.Runner.Key("soft1");
				Assert.Equal(GameForm.STATE_MAIN, game.Data.frmGame_.state_);
			}
		}

		[Fact]
		public void TheLordListSendsTheForceAndTheMarchCountsDown () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				Focus(game, d.lordData_[KASUMI]);
				game.Runner.Key("select");
				Assert.Contains("霞ヶ城 2/3", game.Screen);
				Assert.Contains("刀隊 128", game.Screen);
				game.Runner.Key("select");
				Assert.Contains("● 権兵衛 レベル 1", game.Screen);
				// The page shows one of four places filled and a march fee of ¥5.
				Assert.Contains("出陣 1/4人 行軍費 ¥5", game.Screen);
				game.Runner.Key("select");
				Assert.Contains("いざ出陣です！", game.Screen);
				Assert.Equal(KASUMI, d.warLord_);
				Assert.Equal(new[] { 1 }, d.warBattleForce_);
				Assert.Equal("1", d.save_.strs[AppData.SAVES_BATTLEFORCE]);
				// The ¥5 march fee shown on the page has been taken from the money, which leaves
				// 4995.
				Assert.Equal(4995, d.save_.lngs[AppData.SAVEL_MONEY]);
				Assert.Equal(Character.STATE_WAR, Leader(game, false).state_);
				// The leader is now on the march, so none of the humans walking the town has
				// character index 1.
				Assert.DoesNotContain(d.allHumans_.elementData.Take(d.allHumans_.elementCount), h => ((Human)h).characterIndex_ == 1);
				game.Close();
				// 2 days: the battle starts on the frame the march time reaches its end, not before
				d.warMarchTime_ = 172800 - 481;
				game.Runner.Frames(2);
				Assert.Equal(172800 - 1, d.warMarchTime_);
				Assert.IsType<GameForm>(game.Top);
				game.Runner.Frames(2);
				Assert.IsType<ActionForm>(game.Top);
			}
		}

		[Fact]
		public void TheTownHasItsMusicAndTheBattlesJingleMutesItUntilItEnds () {
			using (Game game = new Game()) {
				game.NewGame();
				// The town's track is 1. Opening the map switches to 2 and going back switches to
				// 1 again.
				Assert.Contains("music: 1 at 153", game.Screen);
				game.Data.On(AppData.FLAG_MAP);
				game.Data.frmGame_.SetStateSoftLabel();
				game.Runner.Key("soft1");
				game.Close();
				Assert.Contains("music: 2 at 153", game.Screen);
				game.Runner.Key("soft1");
				Assert.Contains("music: 1 at 153", game.Screen);
				game.Runner.Key("soft1");
				Depart(game, KASUMI);
				game.Data.warMarchTime_ = game.Data.warMarchTimeMax_;
				// When the march ends, the battle's jingle starts. The check below shows the town
				// track's value at 0 while the jingle plays, and back at 153 once the jingle is
				// cleared.
				game.Until(() => Main.GetJingle() != null, 3000);
				game.Runner.Frame();
				Assert.Contains("music: 1 at 0", game.Screen);
				game.Until(() => Main.GetJingle() == null, 3000);
				game.Runner.Frame();
				Assert.Contains("music: 1 at 153", game.Screen);
			}
		}

		[Fact]
		public void AWeakForceLosesAndTheLordStaysHostile () {
			using (Game game = new Game()) {
				World(game);
				Depart(game, KASUMI);
				game.Data.warMarchTime_ = game.Data.warMarchTimeMax_;
				// The waits are split so that the battle screen can be checked while it is on top.
				game.Until(() => game.Top is ActionForm);
				Assert.Contains("霞ヶ城征伐", game.Screen);
				Assert.Contains("霞家 6", game.Screen);
				game.Until(() => game.Top is not ActionForm, 3000);
				AppData d = game.Data;
				// A warResult_ of 1 is a loss, and warLord_ goes back to -1 once the war is over.
				Assert.Equal(1, d.warResult_);
				Assert.Equal(KASUMI, d.warResultLord_);
				Assert.Equal(-1, d.warLord_);
				// After the loss the lord keeps ST_HIDDEN_CONNECT, the same state the court keeps
				// after it appears later in this file.
				Assert.Equal(LordData.ST_HIDDEN_CONNECT, d.lordData_[KASUMI].state_);
				Assert.Equal(GameForm.STATE_WORLD, d.frmGame_.state_);
				Assert.Contains("戦に敗れてしまいました…", game.Screen);
				// the soldiers walk home
				Assert.Equal(Character.STATE_VILLAGE, Leader(game, false).state_);
				// The returning leader is among the town's humans again, and the force list is
				// emptied.
				Assert.Contains(d.allHumans_.elementData.Take(d.allHumans_.elementCount), h => ((Human)h).characterIndex_ == 1);
				Assert.Empty(d.warBattleForce_);
			}
		}

		[Fact]
		public void AWinOpensTheCasketsAndTheLordIsConquered () {
			using (Game game = new Game()) {
				World(game);
				Leader(game, true);
				Depart(game, KASUMI);
				Fight(game);
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				Assert.Equal(0, d.warResult_);
				Assert.Equal(GameForm.STATE_WORLD_OPEN, gf.state_);
				// The money is read before the caskets open, so each reward can be measured
				// against it.
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				// the caskets open one by one on select: ¥3,000, then the wooden sword
				game.Until(() => gf.worldOpenMode_ == 3);
				game.Runner.Key("select");
				Assert.Equal(money + 3000, d.save_.lngs[AppData.SAVEL_MONEY]);
				game.Until(() => gf.worldOpenMode_ == 3 && gf.worldOpenCasketIndex_ == 1);
				game.Runner.Key("select");
				Assert.Equal(3, d.itemData_[5].state_);
				game.Until(() => gf.state_ == GameForm.STATE_WORLD);
				Assert.Equal(LordData.ST_ALIVE, d.lordData_[KASUMI].state_);
				Assert.Contains("霞家を攻略しました！", game.Screen);
				Assert.Contains("褒美として¥5,000を受け取りました", game.Screen);
				// The check uses at least rather than exact equality, because the ¥3,000 casket
				// and the ¥5,000 reward are the only sums it demands.
				Assert.True(d.save_.lngs[AppData.SAVEL_MONEY] >= money + 3000 + 5000);
				game.Close();
				Focus(game, d.lordData_[KASUMI]);
				Assert.Contains("攻略", game.Screen);
			}
		}

		[Fact]
		public void ASideLordsWinFreesTheAnimalThatJoins () {
			using (Game game = new Game()) {
				World(game);
				Leader(game, true);
				Depart(game, NODERA);
				Fight(game);
				AppData d = game.Data;
				// A side lord's win leads to STATE_WORLD_ANIMAL and not to the casket state.
				Assert.Equal(GameForm.STATE_WORLD_ANIMAL, d.frmGame_.state_);
				game.Until(() => game.Top is SubForm);
				Assert.Contains("「子犬」が仲間になりました。", game.Screen);
				game.Runner.Key("select");
				// The select opens sub form 47, and the form's ToString shows this number.
				Assert.Equal("SubForm:47", game.Top.ToString());
				Assert.Contains("子犬が仲間になりました", game.Screen);
				Assert.True(d.characters_[9].CheckVillage());
				Assert.Equal(LordData.ST_ALIVE, d.lordData_[NODERA].state_);
				// The beaten side lord is taken off the map: its cell in worldMapLord_ holds -1,
				// though the lord's own state is ST_ALIVE.
				Assert.Equal(-1, d.worldMapLord_[d.lordData_[NODERA].position_[1]][d.lordData_[NODERA].position_[0]]);
			}
		}

		// A new game whose strong leader beats 野寺; then the menu's セーブ, third from its end.
		static void WinNoderaAndSave (Game game) {
			World(game);
			Leader(game, true);
			Depart(game, NODERA);
			Fight(game);
			// The sub form announcing the animal is waited for and closed before the menu opens.
			game.Until(() => game.Top is SubForm);
			game.Close();
			// soft2 opens the menu. Three ups from its start reach セーブ, which is third from the
			// end.
			game.Runner.Key("soft2");
			game.Runner.Key("up");
			game.Runner.Key("up");
			game.Runner.Key("up");
			game.Runner.Key("select");
			Assert.Contains("セーブしました", game.Screen);
			game.Close();
		}

		// After the 野寺 win the game is saved from the menu and left (the interrupted save); each continue comes
		// back (within a minute, so that a hang in the road update fails) with the lords as they stood.
		[Fact]
		public void ContinuingAfterASideLordsWinBringsBackTheWorldAsItStood () {
			string dir = Game.NewSaveDir();
			try {
				string lords;
				using (Game game = new Game(dir)) {
					WinNoderaAndSave(game);
					// The lords' states and cells as saved become the reference for both
					// continues.
					lords = Lords(game.Data);
				}
				// Both continues start from the same save directory. The second press on the title
				// either selects at once or moves up first, and both must restore the same lords.
				foreach (bool auto in new[] { false, true }) {
					using (Game game = new Game(dir)) {
						game.ToTitle();
						game.Runner.Key("select");
						game.Runner.Key(auto ? "up" : "select");
						// The continue runs in a task, so a hang makes Wait return false after 60
						// seconds and the assert fails instead of blocking the test run.
						Assert.True(System.Threading.Tasks.Task.Run(() => {
							game.Runner.Key("select");
							game.Until(() => game.Top is GameForm);
						}).Wait(60000));
						AppData d = game.Data;
						Assert.Equal(lords, Lords(d));
						Assert.Equal(-1, d.worldMapLord_[d.lordData_[NODERA].position_[1]][d.lordData_[NODERA].position_[0]]);
						game.Runner.Key("soft1");
						Assert.Equal(GameForm.STATE_WORLD, d.frmGame_.state_);
						game.Close();
						game.Runner.Key("soft1");
						Assert.Equal(GameForm.STATE_MAIN, d.frmGame_.state_);
						int time = d.save_.ints[AppData.SAVEI_TIME];
						game.Runner.Frames(30);
						// SAVEI_TIME changes over 30 frames, so the game clock runs again after
						// the continue.
						Assert.NotEqual(time, d.save_.ints[AppData.SAVEI_TIME]);
					}
				}
			} finally {
				System.IO.Directory.Delete(dir, true);
			}
		}

		// 野寺 beaten and the game saved; then 霞ヶ城 beaten in that running game and again after a continue.
		// The win's road update, with 野寺 off the map, must end within a minute.
		[Fact]
		public void BeatingALordAfterASideLordGoesOnToTheWorldWithItsRoadsAlsoAfterContinue () {
			string dir = Game.NewSaveDir();
			try {
				// Run 0 wins against the side lord and saves. Run 1 continues from that save,
				// closes the talks and opens the map with soft1 before fighting.
				for (int run = 0; run < 2; run++) {
					using (Game game = new Game(dir)) {
						if (run == 0) {
							WinNoderaAndSave(game);
						} else {
							game.Continue();
							game.Close();
							game.Runner.Key("soft1");
							game.Close();
						}
						AppData d = game.Data;
						GameForm gf = d.frmGame_;
						Leader(game, true);
						Depart(game, KASUMI);
						Fight(game);
						string talks = "";
						// Each poll gathers the screen into talks, so a message that shows only
						// briefly is still caught. It also presses select whenever a casket waits
						// or a sub form is on top, and stops once the world map is back with no
						// sub form.
						Assert.True(System.Threading.Tasks.Task.Run(() => game.Until(() => {
							talks += game.Screen;
							if (gf.worldOpenMode_ == 3 || game.Top is SubForm) {
								game.Runner.Key("select");
							}
							return gf.state_ == GameForm.STATE_WORLD && !(game.Top is SubForm);
						}, 3000)).Wait(60000));
						Assert.Contains("霞家を攻略しました！", talks);
						Assert.Equal(LordData.ST_ALIVE, d.lordData_[KASUMI].state_);
						// At least one world cell has a road value other than -1, so the road
						// update after the win finished with the side lord off the map.
						Assert.Contains(d.worldMapRoad_, row => row.Any(c => c != -1));
						game.Close();
						game.Runner.Key("soft1");
						Assert.Equal(GameForm.STATE_MAIN, gf.state_);
					}
				}
			} finally {
				System.IO.Directory.Delete(dir, true);
			}
		}

		// Each lord's state and the cell of the world map that holds it.
		static string Lords (AppData d) {
			string s = "";
			foreach (LordData l in d.lordData_) {
				int at = -1;
				for (int y = 0; y < d.worldMapLord_.Length; y++) {
					int x = Array.IndexOf(d.worldMapLord_[y], l.id_);
					at = x == -1 ? at : y * 1000 + x;
				}
				s += l.name_ + ":" + l.state_ + "@" + at + " ";
			}
			return s;
		}

		[Fact]
		public void EventsPlaceALordCaptureLandAndLetVillagersJoin () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				LordData bandits = d.lordData_[4];
				// The bandit lord starts off the map. The script places it and sets its state.
				Assert.Equal(-1, d.worldMapLord_[bandits.position_[1]][bandits.position_[0]]);
				// Each script passes 3, then a GameForm state, then for some states an index: lord
				// 4 here, territory 1 for capture, and none for join.
				d.ExecuteScript(new[] { 3, GameForm.STATE_WORLD_APPEAR, 4 }, true, null, null);
				game.Until(() => gf.state_ == GameForm.STATE_WORLD);
				game.Runner.Frame();
				Assert.Equal(LordData.ST_HIDDEN_CONNECT, bandits.state_);
				Assert.Equal(4, d.worldMapLord_[bandits.position_[1]][bandits.position_[0]]);
				Assert.Contains("『山賊』が出現しました", game.Screen);
				d.ExecuteScript(new[] { 3, GameForm.STATE_CAPTURE, 1 }, true, null, null);
				game.Until(() => gf.state_ == GameForm.STATE_MAIN);
				Assert.True(d.territoryData_[1].capture_);
				Assert.Contains("「東の原」を攻め落とします！", game.Screen);
				game.Close();
				// A villager must be made to appear before the join script, because STATE_JOIN
				// acts on the character appearing.
				gf.AppearNewVillager(d.characters_[2]);
				d.ExecuteScript(new[] { 3, GameForm.STATE_JOIN }, true, null, null);
				Assert.Equal(GameForm.STATE_JOIN, gf.state_);
				game.Until(() => game.Top is SubForm);
				Assert.Contains("与作が村人になりました", game.Screen);
				game.Close();
				game.Until(() => gf.state_ == GameForm.STATE_MAIN);
				Assert.True(d.characters_[2].CheckVillage());
			}
		}

		[Fact]
		public void AVillageWarOpensTheLandWhenWonAndTellsItsLessonOnceWhenLost () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				// the landlord marches no distance: the battle comes at once
				gf.Departure(d.lordVillage_, new[] { 1 });
				game.Close();
				game.Until(() => game.Top is ActionForm);
				game.Until(() => game.Top is not ActionForm, 3000);
				Assert.Equal(0, d.warResult_);
				Assert.Equal(GameForm.STATE_TERRITORY, gf.state_);
				// A win sets territory 1 to state 2 and goes through STATE_TERRITORY before
				// STATE_MAIN.
				Assert.Equal(2, d.territoryData_[1].state_);
				Assert.Equal(-1, d.warLord_);
				game.Until(() => gf.state_ == GameForm.STATE_MAIN);
				game.Close();
				// HP 1 makes both of the following village wars losses.
				Leader(game, false).status_[Character.STATUS_HP] = 1;
				for (int i = 0; i < 2; i++) {
					gf.Departure(d.lordVillage_, new[] { 1 });
					game.Close();
					game.Until(() => game.Top is ActionForm);
					game.Until(() => game.Top is not ActionForm, 3000);
					Assert.Equal(1, d.warResult_);
					game.Close();
				}
				// Two losses still leave the lesson event at a count of 1, so its talk is shown
				// only once.
				Assert.Equal(1, d.eventNum_[AppData.EVENT_LEAD_TRAINING]);
				Assert.Equal(2, d.territoryData_[1].state_);
			}
		}

		[Fact]
		public void TheCourtOnceReleasedCanBeBeatenForItsRewardAndALevel () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				d.ExecuteScript(new[] { 3, GameForm.STATE_WORLD_APPEAR, 3 }, true, null, null);
				game.Until(() => d.frmGame_.state_ == GameForm.STATE_WORLD);
				game.Runner.Frame();
				Assert.Contains("『朝廷』が開放されました", game.Screen);
				Leader(game, true);
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				Depart(game, 3);
				// 259200 seconds is three days of march to the court.
				Assert.Equal(259200, d.warMarchTimeMax_);
				Fight(game);
				Assert.Equal(0, d.warResult_);
				Assert.Contains("朝廷との戦が終わりました。", game.Screen);
				Assert.Contains("朝廷軍に勝ちました！¥80を受け取り", game.Screen);
				Assert.Equal(money + 80, d.save_.lngs[AppData.SAVEL_MONEY]);
				// The court win pays ¥80 and raises SAVEI_IMPERIAL_LEVEL to 1, and the game
				// returns to STATE_MAIN, not to the world map.
				Assert.Equal(1, d.save_.ints[AppData.SAVEI_IMPERIAL_LEVEL]);
				Assert.Equal(-1, d.warLord_);
				Assert.Equal(GameForm.STATE_MAIN, d.frmGame_.state_);
			}
		}

		[Fact]
		public void EveryBlowTakesAtLeastOneLifeSoAGuardedFighterStillFalls () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				Character c = Leader(game, false);
				c.status_[Character.STATUS_DEFENSE] = 150;
				c.status_[Character.STATUS_HP] = 2;
				// Defense 150 gives a guard ratio of 99.
				Assert.Equal(99, c.GetGuardRatio());
				d.frmGame_.Departure(d.lordVillage_, new[] { 1 });
				game.Close();
				game.Until(() => game.Top is ActionForm);
				Fighter f = (Fighter)d.frmAction_.ownFighters_.ElementAt(0);
				// Even with that guard the first blow brings HP from 2 to 1, and a later one ends
				// the fight as a loss.
				game.Until(() => f.hp_ < 2, 1000);
				Assert.Equal(1, f.hp_);
				game.Until(() => game.Top is not ActionForm, 3000);
				Assert.Equal(1, d.warResult_);
			}
		}

		[Fact]
		public void OnceTheMapOpensTheQueuedCourtAndBanditsAppearInTurnAndStayAfterContinue () {
			using (Game game = new Game()) {
				World(game);
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				// The lord event queue starts with the court's event and then 194.
				Assert.Equal(new[] { AppData.EVENT_IMPERIAL_APPEAR, 194 }, d.lordEvents_.elementData.Take(2).Select(e => ((java.lang.JInteger)e).IntValue()));
				// other talks come meanwhile: they are closed as they show
				Func<bool> appear = () => { game.Close(); return gf.state_ == GameForm.STATE_WORLD_APPEAR; };
				// Each wait allows up to 2100 polls, which is enough for the next queued lord to
				// appear.
				game.Until(appear, 2100);
				Assert.Same(d.lordImperial_, gf.openLord_);
				Assert.Equal(1, d.eventNum_[AppData.EVENT_IMPERIAL_APPEAR]);
				game.Until(() => gf.state_ == GameForm.STATE_WORLD);
				game.Runner.Frame();
				Assert.Contains("『朝廷』が開放されました", game.Screen);
				// the court has no flag 1, so the bandits (flag 1) come after the next wait
				game.Until(appear, 2100);
				LordData bandits = d.lordData_[4];
				Assert.Same(bandits, gf.openLord_);
				game.Until(() => gf.state_ == GameForm.STATE_WORLD);
				game.Runner.Frame();
				Assert.Contains("『山賊』が出現しました", game.Screen);
				// Both queued events were used up, and a save followed by a continue keeps the
				// court's state and the bandits' cell.
				Assert.Equal(0, d.lordEvents_.elementCount);
				d.SaveGame(0, false);
				using (Game again = new Game(game.SaveDir)) {
					again.Continue();
					LordData[] lords = again.Data.lordData_;
					Assert.Equal(LordData.ST_HIDDEN_CONNECT, lords[3].state_);
					Assert.Equal(4, again.Data.worldMapLord_[lords[4].position_[1]][lords[4].position_[0]]);
				}
			}
		}

		[Fact]
		public void LandForSaleIsTakenByMarkingItAndBeatingItsOwnLandlord () {
			using (Game game = new Game()) {
				game.NewGame();
				AppData d = game.Data;
				GameForm gf = d.frmGame_;
				TerritoryData west = d.territoryData_[4];
				// The west land is set to state 1, which the test name calls land for sale. Select
				// on its centre then offers 攻め落とす, and down picks the landlord.
				west.ChangeState(1);
				int[] c = d.GetCellCenter(west.center_[0], west.center_[1]);
				gf.SetCursor(c[0], c[1]);
				game.Runner.Key("select");
				Assert.Contains("攻め落とす", game.Screen);
				game.Runner.Key("down");
				game.Runner.Key("select");
				// The two selects that follow confirm the force, which sets warLord_ to this
				// land's lord and enters STATE_CAPTURE.
				Assert.Contains("村の地主 1/1", game.Screen);
				game.Runner.Key("select");
				game.Runner.Key("select");
				Assert.Equal(west.lord_, d.warLord_);
				Assert.Equal(GameForm.STATE_CAPTURE, gf.state_);
				game.Close();
				game.Until(() => west.capture_);
				// the battle waits for the capture's talk
				game.Runner.Frames(2);
				Assert.Contains("「西の山」を攻め落とします！", game.Screen);
				game.Close();
				game.Until(() => game.Top is ActionForm);
				game.Until(() => game.Top is not ActionForm, 3000);
				Assert.Equal(2, west.state_);
				// After the win the west land is in state 2 and territory 1 is in state 1.
				Assert.Equal(1, d.territoryData_[1].state_);
			}
		}

		[Fact]
		public void TakingLandWithNobodyFreeOrTooLittleMoneySaysSo () {
			using (Game game = new Game()) {
				game.NewGame();
				AppData d = game.Data;
				// the landlord's page as 攻め落とす pushes it
				Func<SubForm> page = () => new SubForm(27) { list1_ = new[] { d.territoryData_[1].lord_ }, territoryData_ = d.territoryData_[1] };
				// With no money the page reports too little funds. The select closes that message
				// and soft2 leaves the page.
				d.save_.lngs[AppData.SAVEL_MONEY] = 0;
				d.Push(page());
				game.Runner.Key("select");
				game.Runner.Key("select");
				Assert.Contains("資金が足りません", game.Screen);
				game.Runner.Key("select");
				game.Runner.Key("soft2");
				// With the only leader already at war, nobody can depart. No war lord is set and
				// the land is not marked for capture.
				Leader(game, false).ChangeState(Character.STATE_WAR);
				d.Push(page());
				game.Runner.Key("select");
				Assert.Contains("出陣できる者がいません。", game.Screen);
				Assert.Equal(-1, d.warLord_);
				Assert.False(d.territoryData_[1].capture_);
			}
		}
	}
}
