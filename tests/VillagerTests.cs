/*
 * Covers villager work reached through menus: hiring found villagers, equipping items, paid
 * training that raises levels and offers a skill, and a run from hiring through training to a won
 * battle across a save and continue. The constants index characters_, itemData_ and lordData_, so
 * YOSAKU and KASUMI share the value 2 but name different tables. LeaderScreen and HireList reach
 * their screens by key presses alone, so they depend on where a new game leaves the cursor and on
 * the main menu keeping its last item.
 */
using System;
using System.IO;
using data;
using form;
using game;
using main;
using Xunit;

namespace Tests {
	public class VillagerTests {
		const int LEADER = 1, YOSAKU = 2, OHANA = 6, PUPPY = 9, SWORD = 5, KASUMI = 2;

		static Human HumanOf (Game game, int chara) {
			// Finds the map Human for a character id. This is how the tests tell that a hired
			// villager has appeared.
			return game.Data.SearchHuman(chara);
		}

		// The leader stands where the new game put the cursor: the cursor just above the feet focuses him, select opens his screen.
		static void LeaderScreen (Game game) {
			for (int i = 0; i < 3; i++) {
				game.Runner.Key("up");
			}
			game.Runner.Key("select");
			Assert.Equal("SubForm:21", game.Top.ToString());
		}

		// The main menu's hire item (the sixth; the menu keeps its last item) and the list of the found villagers.
		static void HireList (Game game, bool first) {
			game.Runner.Key("soft2");
			// The first visit moves five places down. Later visits rely on the menu reopening at
			// that item.
			for (int i = 0; i < (first ? 5 : 0); i++) {
				game.Runner.Key("down");
			}
			game.Runner.Key("select");
		}

		[Fact]
		public void AFoundVillagerIsHiredForItsPriceAndJoinsUnlessMoneyIsShort () {
			using (Game game = new Game()) {
				game.NewGame();
				AppData d = game.Data;
				HireList(game, true);
				Assert.Contains("与作 ¥100", game.Screen);
				Assert.Contains("お花 ¥80", game.Screen);
				// Hiring the first entry at ¥100 leaves 5000-100=4900. The form stays in its join
				// state until the announcement is closed.
				game.Runner.Key("select");
				Assert.Equal(4900, d.save_.lngs[AppData.SAVEL_MONEY]);
				Assert.Equal(1, d.save_.ints[AppData.SAVEI_EMPLOY_COUNT]);
				Assert.Equal(GameForm.STATE_JOIN, d.frmGame_.state_);
				game.Until(() => game.Top is SubForm);
				Assert.Contains("与作が村人になりました", game.Screen);
				game.Close();
				game.Until(() => d.frmGame_.state_ == GameForm.STATE_MAIN);
				Assert.True(d.characters_[YOSAKU].CheckVillage());
				Assert.NotNull(HumanOf(game, YOSAKU));
				// With 50 left, the hired villager drops off the list, and the remaining one at
				// ¥80 is refused with nothing changed.
				d.save_.lngs[AppData.SAVEL_MONEY] = 50;
				HireList(game, false);
				Assert.DoesNotContain("与作", game.Screen);
				game.Runner.Key("select");
				Assert.Contains("資金が足りません", game.Screen);
				Assert.Equal(50, d.save_.lngs[AppData.SAVEL_MONEY]);
				Assert.Equal(Character.STATE_FINDED, d.characters_[OHANA].state_);
				Assert.Equal(1, d.save_.ints[AppData.SAVEI_EMPLOY_COUNT]);
			}
		}

		[Fact]
		public void AnOwnedItemIsPutOnWithItsStatusChangeAndOneTheWearerCantWearIsRefused () {
			using (Game game = new Game()) {
				game.NewGame();
				AppData d = game.Data;
				// Running this script twice leaves a stock from which one equip leaves 1.
				d.ExecuteScript(new[] { 9, SWORD }, true, null, null);
				d.ExecuteScript(new[] { 9, SWORD }, true, null, null);
				LeaderScreen(game);
				Assert.Contains("攻撃力 15 防御力 5", game.Screen);
				// The equip list previews the change, here 15→20; down and select put the item on.
				game.Runner.Key("select");
				Assert.Contains("木刀 攻撃力 15→20", game.Screen);
				game.Runner.Key("down");
				game.Runner.Key("select");
				Assert.Contains("攻撃力 20 防御力 5", game.Screen);
				Assert.Contains("武器 木刀", game.Screen);
				Assert.Equal(20, d.characters_[LEADER].GetStatus(Character.STATUS_OFFENSE));
				Assert.Equal(1, d.itemData_[SWORD].stock_);
				game.Runner.Key("soft2");
				// an animal can't wear the sword: the message, and nothing changes
				d.frmGame_.AppearNewVillager(d.characters_[PUPPY], true, false);
				SubForm screen = new SubForm(21);
				screen.human_ = HumanOf(game, PUPPY);
				d.Push(screen);
				game.Runner.Key("select");
				game.Runner.Key("down");
				game.Runner.Key("select");
				Assert.Contains("子犬は木刀を装備できません", game.Screen);
				Assert.Null(d.characters_[PUPPY].GetEquip(Character.EQUIP_ARMS));
				Assert.Equal(1, d.itemData_[SWORD].stock_);
			}
		}

		[Fact]
		public void APaidTrainingAtHomeRaisesTheLevelAfterADayAndItsLevelOffersTheSkill () {
			using (Game game = new Game()) {
				game.NewGame();
				AppData d = game.Data;
				Character c = d.characters_[LEADER];
				Human h = HumanOf(game, LEADER);
				long money = d.save_.lngs[AppData.SAVEL_MONEY];
				// Three rounds take the leader from level 1 to 4. Each round pays the cost asked
				// at that level, and four downs reach the training item.
				for (int level = 1; level < 4; level++) {
					LeaderScreen(game);
					int cost = c.GetLevelUpCost();
					Assert.Contains("修行 " + MyFormBase.YEN(cost), game.Screen);
					for (int i = 0; i < 4; i++) {
						game.Runner.Key("down");
					}
					game.Runner.Key("select");
					money -= cost;
					Assert.Equal(money, d.save_.lngs[AppData.SAVEL_MONEY]);
					Assert.Equal(5, h.state_);
					// a day: TIME_WEEK seconds at FRAME_TIME a frame (other talks closed on the way)
					int start = d.save_.ints[AppData.SAVEI_TIMECOUNT];
					// Waits up to 800 iterations, answering any dialog on the way, until the level
					// is one higher.
					game.Until(() => {
						if (c.level_ == level + 1) {
							return true;
						}
						if (game.Top is SubForm) {
							game.Runner.Key("select");
						}
						return false;
					}, 800);
					Assert.Equal(360, d.save_.ints[AppData.SAVEI_TIMECOUNT] - start);
				}
				// statuses grow evenly from their first values to their maxima at level 30
				Assert.Equal(60 + 240 * 3 / 29, c.GetStatus(Character.STATUS_HP));
				Assert.Equal(0, h.state_);
				// Reaching level 4 offers a skill; two selects learn skill 0.
				Assert.Contains("覚える技を選びましょう。", game.Screen);
				game.Runner.Key("select");
				Assert.Contains("攻撃力 +10%を覚える", game.Screen);
				game.Runner.Key("select");
				Assert.Equal(0, c.skill_);
			}
		}

		// Hired, equipped and trained villagers beat the strong lord; a save and continue in between keeps
		// the hire count, the sword, the level, the skill and a training under way.
		[Fact]
		public void HiredEquippedAndTrainedVillagersBeatKasumiAfterASaveAndContinue () {
			string dir = Game.NewSaveDir();
			try {
				using (Game game = new Game(dir)) {
					game.NewGame();
					AppData d = game.Data;
					// The first hire goes down to the hire item; the second finds the menu already
					// there.
					foreach (int id in new[] { YOSAKU, OHANA }) {
						HireList(game, id == YOSAKU);
						game.Runner.Key("select");
						game.Until(() => game.Top is SubForm);
						game.Close();
						game.Until(() => d.frmGame_.state_ == GameForm.STATE_MAIN);
					}
					d.ExecuteScript(new[] { 9, SWORD }, true, null, null);
					Character c = d.characters_[LEADER];
					c.SetEquip(Character.EQUIP_ARMS, SWORD);
					// The skill is set directly, and training starts on the map. The 100 frames
					// leave it unfinished when the game is saved.
					c.skill_ = 0;
					d.frmGame_.StartTraining(HumanOf(game, LEADER));
					game.Runner.Frames(100);
					d.SaveGame(AppData.currentSaveSlot_, false);
				}
				using (Game game = new Game(dir)) {
					game.Continue();
					AppData d = game.Data;
					Character c = d.characters_[LEADER];
					Assert.Equal(2, d.save_.ints[AppData.SAVEI_EMPLOY_COUNT]);
					Assert.Equal(SWORD, c.GetEquip(Character.EQUIP_ARMS).id_);
					Assert.Equal(0, c.skill_);
					Assert.Equal(5, HumanOf(game, LEADER).state_);
					// The training resumed from the save finishes to level 2.
					game.Until(() => c.level_ == 2, 300);
					Assert.Equal(Character.STATE_VILLAGE, d.characters_[OHANA].state_);
					d.frmGame_.StartTraining(HumanOf(game, LEADER));
					game.Until(() => c.level_ == 3, 400);
					// Three villagers set out against the lord. Setting the march time to its
					// maximum skips the march, and the battle form is awaited until it closes.
					d.frmGame_.Departure(d.lordData_[KASUMI], new[] { LEADER, YOSAKU, OHANA });
					game.Close();
					d.warMarchTime_ = d.warMarchTimeMax_;
					game.Until(() => game.Top is ActionForm);
					game.Until(() => game.Top is not ActionForm, 3000);
					// A result of 0 against this lord is the win the test expects.
					Assert.Equal(0, d.warResult_);
					Assert.Equal(KASUMI, d.warResultLord_);
				}
			} finally {
				Directory.Delete(dir, true);
			}
		}
	}
}
