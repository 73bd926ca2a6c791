/*
 * Runs a battle frame by frame. Init places both sides, and the lord's soldiers enter hidden, one
 * after another. Each Update lets the idle fighters of each side strike or approach, runs every
 * fighter's command queue and step, then checks whether one side has no fighters standing. After
 * the result, the screen waits RESULT_FRAMES or a key press before End hands control back to
 * GameForm. Draw puts all fighters into AppData's z-sort list 0 over a sky and a ground.
 */
using battle;
using data;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form {
	/// <summary>
	/// The battle at the end of a march: ownFighters_ is the force that marched (AppData.warBattleForce_), foeFighters_ the lord's
	/// soldiers that come out of its forces. Fighters close in and strike until one side falls; the result goes into
	/// AppData.warResult_ (0 won, 1 lost) and warResultLord_, and the game screen comes back to apply it.
	/// </summary>
	public class ActionForm : MyFormBase {
		public FastVector ownFighters_ = new FastVector();
		public FastVector foeFighters_ = new FastVector();
		/// <summary>Reach of a short-range fighter; each step of its arms' reach adds REACH_STEP.</summary>
		const int REACH = 16;
		const int REACH_STEP = 24;
		/// <summary>Power of the lord's forces that one soldier carries at most (as the world map's figures).</summary>
		const int SOLDIER_POWER = 70;
		const int ATTACK_FRAMES = 20;
		const int RESULT_FRAMES = 90;
		LordData lord_;
		int frame_;
		int result_;

		public ActionForm() : base(3) {
		}

		public override string ToString() {
			return "ActionForm";
		}

		public override bool Init() {
			base.Init();
			lord_ = apdat_.lordData_[apdat_.warLord_];
			ownFighters_.RemoveAllElements();
			foeFighters_.RemoveAllElements();
			// Own fighters stand in rows of five, 10 px apart in depth, with x set by formation.
			// For example, formation 2 gives x 70, and the eighth fighter (i = 7) stands at y +
			// 20. Their hp is the character's HP status.
			int y = view_.GetGameHeight() / 2;
			int[] force = apdat_.warBattleForce_;
			for (int i = 0; i < force.Length; i++) {
				Character c = apdat_.characters_[force[i]];
				ownFighters_.AddElement(NewFighter(0, c, c.GetStatus(Character.STATUS_HP), 30 + c.formation_ * 20, y + i % 5 * 10));
			}
			for (int t = 0; t < LordData.SOLDIERTYPENAMES.Length; t++) {
				int power = lord_.GetSoldierPowerMax(t);
				if (power <= 0 || lord_.soldiersChara_[t] == -1) {
					continue;
				}
				Character c = Character.seriesTable_[lord_.soldiersChara_[t]][0];
				// The type's strength is split into ceil(power / 70) soldiers. For example, 150
				// gives 3 soldiers with 50 hp each, with the remainder of the division dropped.
				int n = (power + SOLDIER_POWER - 1) / SOLDIER_POWER;
				for (int k = 0; k < n; k++) {
					int i = foeFighters_.Size();
					// i counts foes across all types, so a new column starts every five soldiers,
					// 14 px further left.
					Fighter f = NewFighter(1, c, power / n, view_.GetGameWidth() - 30 - i / 5 * 14, y + i % 5 * 10);
					f.ChangeState(Fighter.STATE_HIDE);
					// Foe i stays hidden for 1 + 2i frames, then shows and drops in. The first
					// foe's wait ends on its very first Update.
					f.AddCommandWait(1 + i * 2);
					f.AddCommandState(Fighter.STATE_NORMAL);
					f.AddCommandAppear();
					foeFighters_.AddElement(f);
				}
			}
			frame_ = 0;
			result_ = -1;
			SetSoftLabel(AppData.softLabels_[AppData.SOFT_NONE], AppData.softLabels_[AppData.SOFT_NONE]);
			return true;
		}

		Fighter NewFighter(int side, Character c, int hp, int x, int z) {
			Fighter f = new Fighter(side, c.id_);
			ItemData arms = c.GetEquip(Character.EQUIP_ARMS);
			f.hp_ = hp;
			f.offense_ = c.GetStatus(Character.STATUS_OFFENSE);
			f.guard_ = c.GetGuardRatio();
			// Reach grows with the weapon's reach. For example, targetReach_ 2 gives 16 + 48 = 64.
			// Fight treats any reach above REACH as a ranged fighter.
			f.reach_ = REACH + (arms == null ? 0 : arms.targetReach_ * REACH_STEP);
			f.x_ = x;
			f.z_ = z;
			return f;
		}

		public override bool Update() {
			base.Update();
			frame_++;
			if (result_ == -1) {
				// The own side acts first, so a foe it kills this frame has hp 0 and is skipped
				// before it can strike back.
				Fight(ownFighters_, foeFighters_);
				Fight(foeFighters_, ownFighters_);
			}
			// A single index runs over both sides: own fighters first, then foes at i minus the
			// own count.
			for (int i = 0; i < ownFighters_.Size() + foeFighters_.Size(); i++) {
				Fighter f = (Fighter)(i < ownFighters_.Size() ? ownFighters_.ElementAt(i) : foeFighters_.ElementAt(i - ownFighters_.Size()));
				f.Update();
				f.Move();
			}
			if (result_ == -1) {
				if (Standing(foeFighters_) == 0 || Standing(ownFighters_) == 0) {
					// Foes are checked first, so if both sides fall in the same frame the battle
					// counts as a win.
					result_ = Standing(foeFighters_) == 0 ? 0 : 1;
					frame_ = 0;
					apdat_.PlayJingle(result_ == 0 ? AppData.RESSOUND_SND_WIN : AppData.RESSOUND_SND_LOSE);
				}
			} else if (frame_ >= RESULT_FRAMES || canvas_.CheckKeyPulse(1048576)) {
				return End();
			}
			return true;
		}

		/// <summary>
		/// The count includes foes that are still hidden and have not yet appeared, so a battle
		/// cannot end before they enter.
		/// </summary>
		static int Standing(FastVector side) {
			int n = 0;
			for (int i = 0; i < side.Size(); i++) {
				if (((Fighter)side.ElementAt(i)).hp_ > 0) {
					n++;
				}
			}
			return n;
		}

		/// <summary>Each idle fighter of side strikes the nearest foe within its reach, or steps toward it.</summary>
		void Fight(FastVector side, FastVector foes) {
			for (int i = 0; i < side.Size(); i++) {
				Fighter f = (Fighter)side.ElementAt(i);
				if (f.hp_ <= 0 || f.IsBusy()) {
					continue;
				}
				Fighter target = null;
				float dist = float.MaxValue;
				for (int j = 0; j < foes.Size(); j++) {
					Fighter e = (Fighter)foes.ElementAt(j);
					float d = System.MathF.Sqrt((e.x_ - f.x_) * (e.x_ - f.x_) + (e.z_ - f.z_) * (e.z_ - f.z_));
					// The nearest foe is chosen among those alive and not hidden. If there is
					// none, the fighter waits.
					if (e.hp_ > 0 && e.state_ != Fighter.STATE_HIDE && d < dist) {
						target = e;
						dist = d;
					}
				}
				if (target == null) {
					continue;
				}
				float dx = target.x_ - f.x_;
				if (dist <= f.reach_) {
					f.direct_ = dx < 0 ? 1 : 0;
					f.AddCommandMotion(f.reach_ > REACH ? AppData.MOTION_SHOT : AppData.MOTION_SLASH_SIDE, ATTACK_FRAMES);
					// Damage is offense times the unguarded share, passed through ClampMin with 1.
					// For example, offense 30 against guard 25 gives 30 × 75 / 100 = 22. The
					// target's hp is then passed through ClampMin with 0, and at exactly 0 the
					// target falls.
					target.hp_ = AppData.ClampMin(target.hp_ - AppData.ClampMin(f.offense_ * (100 - target.guard_) / 100, 1), 0);
					if (target.hp_ == 0) {
						target.Fall();
					}
					continue;
				}
				// 間合いの手前まで、一度に REACH_STEP まで寄る
				float gx = target.x_ - (dx < 0 ? -1 : 1) * (f.reach_ - 4) - f.x_;
				float gz = target.z_ - f.z_;
				float len = System.MathF.Sqrt(gx * gx + gz * gz);
				// For example, a fighter at x 30 with reach 16 and a target at x 100 on the same
				// depth aims at 100 − 12 − 30 = 58 px ahead. That is capped to 24, so it moves to
				// x 54.
				if (len > REACH_STEP) {
					gx = gx * REACH_STEP / len;
					gz = gz * REACH_STEP / len;
				}
				// The queued move keeps the fighter busy while Fighter.Move steps it each frame.
				// Once it arrives, Fight chooses a target again.
				f.AddCommandMove((int)(f.x_ + gx), (int)(f.z_ + gz));
			}
		}

		/// <summary>Puts the result into AppData and brings the game screen back, in the state that applies it.</summary>
		bool End() {
			GameForm game = apdat_.frmGame_;
			apdat_.warResultLord_ = apdat_.warLord_;
			apdat_.warResult_ = result_;
			// Lords of types 0 and 3 leave GameForm's initial state unchanged and skip the loss
			// event. Wins over types 1, 4 and 5 open the world map, and a win over type 2 goes to
			// the animal state. Every other case clears warLord_ and returns to the plain world
			// state.
			bool settled = lord_.type_ == 0 || lord_.type_ == 3;
			if (result_ == 0 && (lord_.type_ == 1 || lord_.type_ == 4 || lord_.type_ == 5)) {
				game.initState_ = GameForm.STATE_WORLD_OPEN;
			} else if (result_ == 0 && lord_.type_ == 2) {
				game.initState_ = GameForm.STATE_WORLD_ANIMAL;
			} else if (!settled) {
				apdat_.warLord_ = -1;
				game.initState_ = GameForm.STATE_WORLD;
			}
			formMan_.ChangeCurrentForm(game);
			// The loss event is queued after the screen has been switched back to the game.
			if (result_ == 1 && !settled) {
				apdat_.ExecEvent(AppData.EVENT_WARRESULT_LOSE);
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(29, 48, 113);
			g.FillRect(0, 0, w, h / 2 - 20);
			g.SetColor(90, 120, 60);
			g.FillRect(0, h / 2 - 20, w, h / 2 + 20);
			apdat_.ClearZSortObjects(0);
			for (int i = 0; i < ownFighters_.Size() + foeFighters_.Size(); i++) {
				bool own = i < ownFighters_.Size();
				Fighter f = (Fighter)(own ? ownFighters_.ElementAt(i) : foeFighters_.ElementAt(i - ownFighters_.Size()));
				f.UpdatePaintInfo(0, 0);
				for (int j = 0; j < f.paintNum_; j++) {
					int[] pi = f.paintInfo_[j];
					// Own fighters use their index as the object id and foes use 1000 plus their
					// own index. Each fighter's z, sprite, frame and position come from its paint
					// row.
					apdat_.InsertGameObject(0, pi[0], own ? i : 1000 + i - ownFighters_.Size(), pi[2], pi[3], pi[4], pi[5], pi[6], 0, pi[8]);
				}
			}
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);
			g.SetColor(255, 255, 255);
			g.DrawString(apdat_.GetWarName(), 4, 4);
			g.DrawString(LT("自軍 <0>", "" + Standing(ownFighters_)), 4, 22);
			g.DrawString(lord_.fname_ + " " + Standing(foeFighters_), w - 4, 22, 4);
			if (result_ != -1) {
				// Once decided, the result sprite uses result_ as its frame, with the win or loss
				// label drawn above it.
				apdat_.resBattle_.DrawSeb(g, w / 2, h / 2 - 40, AppData.RESBATTLE_SEB_WAR_RESULT, result_);
				g.DrawString(result_ == 0 ? "勝利" : "敗北", w / 2, h / 2 - 48, 2);
				GameView.AddTouch(2);
			}
		}
	}
}
