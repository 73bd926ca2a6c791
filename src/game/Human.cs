/*
 * Simulates one person walking the isometric town, driven by a queue of int-array commands in
 * script_. Each frame, Update runs the first command and removes it once it reports done, then
 * runs the next in the same frame, until one needs more frames. Control refills an empty queue:
 * villagers claim a house and a workplace, walk to work by day and home otherwise, while
 * travellers queue and buy at a few weighted shops, then walk to a gate and are removed. Route and
 * return-home commands expand by inserting further commands right after themselves. Serialize and
 * Deserialize must keep the same field order, and Deserialize needs the map loaded first.
 */
using java.io;
using kairo.unity.util;
using data;
using form;
using main;

namespace game {
	/// <summary>
	/// A person walking the town: a villager (type 0) or a traveller (type 1). x_, y_ are the
	/// flat map point under the feet; h_ the ground's height there. Commands queued with
	/// AddCommand* run one after another in Update; Control picks new ones when none are left.
	///
	/// state_: 0 about, 1 away (not shown), 2 working in a shop, 3 at home, 4 removed,
	/// 5 resting at home under training, 6 buying, 7 logging, 8 mining.
	/// </summary>
	public class Human {
		// Commands (element 0 of each script_ entry).
		private const int SCR_WAIT = 0;
		private const int SCR_STATE = 1;
		private const int SCR_MOVE = 2;
		private const int SCR_MOVE_ROUTE = 3;
		private const int SCR_RETURN_HOME = 4;
		private const int SCR_REMOVE = 5;
		private const int SCR_COME_EVENT = 6;
		/// <summary>
		/// Has no AddCommand method; ControlTraveler appends it directly after filling the queue
		/// fields.
		/// </summary>
		private const int SCR_QUEUE = 7;
		/// <summary>
		/// Appended directly by ControlVillager after the walk to the workshop.
		/// </summary>
		private const int SCR_WORK = 8;
		/// <summary>
		/// Element 1 is a frame counter that Appear advances inside the command itself.
		/// </summary>
		private const int SCR_APPEAR = 23;

		// flag_ bits
		private const int FLAG_GUEST = 0x2;
		/// <summary>
		/// Control drives a traveller only once this bit is set.
		/// </summary>
		private const int FLAG_ENTRANCE = 0x8;
		/// <summary>
		/// ChangeState sets this bit for state 7 and the pickaxe bit for state 8, and clears both
		/// on every other change.
		/// </summary>
		private const int FLAG_HATCHET = 0x10;
		private const int FLAG_PICKAXE = 0x20;

		/// <summary>
		/// Pixels per frame, measured with y doubled as in MoveTo.
		/// </summary>
		private const float SPEED = 2f;
		private const int BODY_HEIGHT = 24;
		private const int FUKIDASHI_TIME = 40;
		/// <summary>
		/// Frames spent in state 6. ChangeState resets frame_, so this counts from the start of
		/// buying, and the sale happens at frame 10.
		/// </summary>
		private const int BUY_TIME = 26;
		/// <summary>
		/// Shop attempts before a traveller heads for a gate; failed attempts count too, as
		/// LeaveShop always increments visitCount_.
		/// </summary>
		private const int VISIT_MAX = 3;

		public float x_;
		public float y_;
		/// <summary>
		/// The screen point of the feet: x_, and y_ lifted by h_; UpdateDrawPosition sets all
		/// three.
		/// </summary>
		public int drawX_;
		public int drawY_;
		public int h_;
		public int headCenterX_;
		public int headTopY_;
		public bool draw_;
		public int type_;
		public int state_;
		public int id_;
		public int characterIndex_;
		private int direct_;
		public Building house_;
		public Building workshop_;
		public Building visit_;
		private int visitCount_;
		public int exitGate_;
		public int flag_;
		/// <summary>
		/// Counts down once per Update. While it is positive the person is invisible, Control does
		/// nothing and Appear waits.
		/// </summary>
		public int hideCount_;
		public int frame_;
		public int power_;
		/// <summary>
		/// Hundredths of a power point, kept in 0..99 by UpdatePower.
		/// </summary>
		public int powerDecimal_;
		public int[][] paintInfo_;
		public int paintNum_;
		public int paintCalcOffsetX_;
		public int paintCalcOffsetY_;
		public int fukidashiNo_ = -1;
		public int fukidashiTime_;
		public int buyItem_ = -1;
		public int buyNum_;
		/// <summary>
		/// The shop cell the line forms at (front[3], front[4] from GetFront), the place in line
		/// (-1 until Queue computes it) and the side the line runs to.
		/// </summary>
		public int queueXi_ = -1;
		public int queueYi_ = -1;
		public int queueIndex_ = -1;
		public int queueType_;
		public int queueDirection_;
		/// <summary>
		/// Each entry is int[] {command, args...}; element 0 of the list is the running command.
		/// </summary>
		private FastVector script_ = new FastVector();
		private bool moving_;
		private float lastX_;
		private float lastY_;
		/// <summary>
		/// Consecutive RecordPosition calls without movement; Queue gives up past 600.
		/// </summary>
		private int stayCount_;

		public Human() : this(true) {
		}

		/// <summary>
		/// With alloc false, paintInfo_ stays null and UpdatePaintInfo cannot be used.
		/// </summary>
		public Human(bool alloc) {
			if (alloc) {
				paintInfo_ = new int[][] { new int[9], new int[9] };
			}
		}

		public Human(int type, int chara) : this(true) {
			AppData apdat = AppData.GetInstance();
			type_ = type;
			characterIndex_ = chara;
			// The save counter is post-incremented, so each new person takes the next number.
			id_ = apdat.save_.ints[AppData.SAVEI_HUMAN_COUNT]++;
			if (type != 0) {
				flag_ |= FLAG_GUEST;
			}
			power_ = GetPowerMax();
		}

		public Character GetCharacter() {
			return AppData.GetInstance().characters_[characterIndex_];
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		public void ChangeState(int state) {
			state_ = state;
			// frame_ restarts so the buying timer and body animation count from the new state.
			frame_ = 0;
			flag_ &= ~(FLAG_HATCHET | FLAG_PICKAXE);
			if (state == 7) {
				flag_ |= FLAG_HATCHET;
			} else if (state == 8) {
				flag_ |= FLAG_PICKAXE;
			}
		}

		public bool Visible() {
			return hideCount_ <= 0 && state_ != 1 && state_ != 3 && state_ != 4 && state_ != 5;
		}

		public void SetPosition(float x, float y, int direct) {
			// lastX_ and lastY_ move too, so RecordPosition does not see the jump as movement.
			x_ = lastX_ = x;
			y_ = lastY_ = y;
			direct_ = direct;
			UpdateDrawPosition();
		}

		public MapChip GetMapChip() {
			Map map = AppData.GetInstance().map_;
			int[] loc = map.GetCellLocation((int)x_, (int)y_);
			// Clamping maps a point off the map to the nearest edge cell instead of indexing out
			// of range.
			int x = AppData.Clamp(loc[0], 0, map.GetWidthNum() - 1);
			int y = AppData.Clamp(loc[1], 0, map.GetHeightNum() - 1);
			return map.mapchips_[y][x];
		}

		public Building GetBuilding() {
			return GetMapChip().GetBuilding();
		}

		public int GetPowerMax() {
			return GetCharacter().GetStatus(Character.STATUS_HP);
		}

		public void SetWorkshop(Building workshop) {
			// The old workshop is released only if it still names this person, so another person's
			// claim is not wiped.
			if (workshop_ != null && workshop_.human_ == this) {
				workshop_.human_ = null;
			}
			workshop_ = workshop;
			if (workshop != null) {
				workshop.human_ = this;
			}
		}

		public int GetHeight() {
			return BODY_HEIGHT + AppData.BODY_PARAMS[GetBodySeb()][AppData.BODYPARAM_HEIGHT];
		}

		// The body picture for the state and facing (U, R, D, L follow DIRECT1's order).
		private int GetBodySeb() {
			if (state_ == 7) {
				return AppData.RESBODY_LOGGING;
			}
			if (state_ == 8) {
				// Mining alternates two pictures every 20 frames: frame_ 0-19 shows FARM1, 20-39
				// FARM1 + 1, then repeats.
				return AppData.RESBODY_FARM1 + (frame_ / 20) % 2;
			}
			if (moving_) {
				if (type_ == 1 && GetCharacter().Check(Character.FLAG_FUROSIKI)) {
					return AppData.RESBODY_FUROSHIKI_WALK_U + direct_;
				}
				return AppData.RESBODY_WALK_U + direct_;
			}
			return AppData.RESBODY_STAND_U + direct_;
		}

		/// <summary>
		/// Fills the paint rows: 0 the body (screen point of the feet), 1 the shadow if the
		/// character casts one. Row 1 of each is -1 for the form to put the list index in.
		/// </summary>
		public void UpdatePaintInfo(int offX, int offY) {
			AppData apdat = AppData.GetInstance();
			paintCalcOffsetX_ = offX;
			paintCalcOffsetY_ = offY;
			int seb = GetBodySeb();
			// Depth grows with y so lower people draw in front; the shadow uses depth - 1 to stay
			// under the body.
			int depth = (int)y_ * AppData.ZSCALE + 1;
			SetPaint(paintInfo_[0], AppData.GOBJTYPE_HUMAN, depth, seb, apdat.GetBodyFrame(seb, frame_), drawX_ + offX, drawY_ + offY);
			paintNum_ = 1;
			int shadow = GetCharacter().shadow_;
			if (shadow > 0) {
				// shadow_ holds the shadow frame plus one, so 0 means none.
				SetPaint(paintInfo_[1], AppData.GOBJTYPE_GAME, depth - 1, AppData.RESGAME_SEB_SHADOW, shadow - 1, drawX_ + offX, drawY_ + offY);
				paintNum_ = 2;
			}
		}

		private static void SetPaint(int[] row, int type, int depth, int seb, int frame, int x, int y) {
			row[0] = type;
			row[1] = -1;
			row[2] = depth;
			row[3] = seb;
			row[4] = frame;
			row[5] = x;
			row[6] = y;
			row[7] = 0;
			row[8] = -1;
		}

		private void UpdateDrawPosition() {
			h_ = GetGroundHeight();
			drawX_ = (int)x_;
			drawY_ = (int)y_ - h_;
		}

		// The ground's height under the feet, slopes followed corner to corner.
		private int GetGroundHeight() {
			MapChip mc = GetMapChip();
			if (mc.GetSlopeIndex() == -1) {
				return mc.GetAltitudeHeight();
			}
			// Bilinear blend of the four corner altitudes. px, py are taken from the cell's top
			// corner at (drawX_ + 30, drawY_); u runs along the cell's +x axis and v along +y,
			// each 0..1 across the 60x30 diamond. At the right corner, px = 30 and py = 15 give u
			// = 1, v = 0, so corner 1's altitude is used alone.
			float px = x_ - mc.drawX_ - 30;
			float py = y_ - mc.drawY_;
			float u = AppData.Clamp((px / 30f + py / 15f) / 2f, 0f, 1f);
			float v = AppData.Clamp((py / 15f - px / 30f) / 2f, 0f, 1f);
			float top = mc.GetCornerAltitude(0) * (1 - u) + mc.GetCornerAltitude(1) * u;
			float bottom = mc.GetCornerAltitude(3) * (1 - u) + mc.GetCornerAltitude(2) * u;
			return (int)((top * (1 - v) + bottom * v) * Map.ALTITUDE_HEIGHT);
		}

		//==================== commands

		public void AddCommandWait(int frames) {
			script_.AddElement(new int[] { SCR_WAIT, frames });
		}

		public void AddCommandState(int state) {
			script_.AddElement(new int[] { SCR_STATE, state });
		}

		public void AddCommandMove(int x, int y) {
			script_.AddElement(new int[] { SCR_MOVE, x, y });
		}

		public void AddCommandMove(int[] point) {
			AddCommandMove(point[0], point[1]);
		}

		public void AddCommandMoveRoute(int x, int y) {
			script_.AddElement(new int[] { SCR_MOVE_ROUTE, x, y });
		}

		public void AddCommandReturnHome() {
			script_.AddElement(new int[] { SCR_RETURN_HOME });
		}

		public void AddCommandRemove() {
			script_.AddElement(new int[] { SCR_REMOVE });
		}

		public void AddCommandComeEvent() {
			script_.AddElement(new int[] { SCR_COME_EVENT });
		}

		public void AddCommandAppear() {
			script_.AddElement(new int[] { SCR_APPEAR, 0 });
		}

		public int SearchScript(int id) {
			for (int i = 0; i < script_.elementCount; i++) {
				if (((int[])script_.elementData[i])[0] == id) {
					return i;
				}
			}
			return -1;
		}

		public int[] GetFirstScript() {
			// Null when no command is queued.
			return script_.elementCount == 0 ? null : (int[])script_.elementData[0];
		}

		public void ClearScript() {
			script_.RemoveAllElements();
		}

		public void ClearQueue() {
			queueXi_ = -1;
			queueYi_ = -1;
			queueIndex_ = -1;
			queueType_ = 0;
		}

		public void RecordPosition() {
			stayCount_ = (x_ == lastX_ && y_ == lastY_) ? stayCount_ + 1 : 0;
			lastX_ = x_;
			lastY_ = y_;
		}

		/// <summary>
		/// paintNum_ 0 leaves no paint rows counted.
		/// </summary>
		public void Dispose() {
			ClearScript();
			ClearQueue();
			house_ = null;
			workshop_ = null;
			visit_ = null;
			paintNum_ = 0;
		}

		//==================== per frame

		/// <summary>
		/// Runs the commands; false once the person is to be taken off the map.
		/// </summary>
		public bool Update(int index) {
			// A removed person stops at once, without frame, power or position updates.
			if (state_ == 4) {
				return false;
			}
			frame_++;
			moving_ = false;
			if (hideCount_ > 0) {
				hideCount_--;
			}
			// The pre-increment clears the bubble on the 40th Update after SetFukidashi.
			if (fukidashiNo_ != -1 && ++fukidashiTime_ >= FUKIDASHI_TIME) {
				fukidashiNo_ = -1;
			}
			// Instant commands (state changes, route expansion) cost no frame, as the loop moves
			// on to the next one; an unfinished command ends the frame.
			while (script_.elementCount > 0) {
				int[] cmd = (int[])script_.elementData[0];
				if (!Execute(cmd)) {
					break;
				}
				// The finished command is found by reference, not assumed to be at index 0; if it
				// is gone, nothing is removed.
				int done = SearchIndex(cmd);
				if (done != -1) {
					script_.RemoveElementAt(done);
				}
				// SCR_REMOVE ends the person at once, skipping the power and draw updates.
				if (state_ == 4) {
					return false;
				}
			}
			UpdatePower();
			UpdateDrawPosition();
			return true;
		}

		private int SearchIndex(int[] cmd) {
			for (int i = 0; i < script_.elementCount; i++) {
				if (script_.elementData[i] == cmd) {
					return i;
				}
			}
			return -1;
		}

		// Working tires, a night at home (or training) restores.
		private void UpdatePower() {
			int max = GetPowerMax();
			// Work drains 2 hundredths a frame (1 point every 50 frames), and home or training
			// restores 10 (1 point every 10 frames).
			if (state_ == 2 || state_ == 7 || state_ == 8) {
				powerDecimal_ -= 2;
			} else if (state_ == 3 || state_ == 5) {
				powerDecimal_ += 10;
			}
			// Borrow and carry between the two fields: power 5 with decimal 1 at work gives
			// decimal -1, which becomes 99 with power 4.
			while (powerDecimal_ < 0) {
				powerDecimal_ += 100;
				power_--;
			}
			while (powerDecimal_ >= 100) {
				powerDecimal_ -= 100;
				power_++;
			}
			if (power_ >= max) {
				power_ = max;
				powerDecimal_ = 0;
			} else if (power_ < 0) {
				power_ = 0;
				powerDecimal_ = 0;
			}
		}

		// Runs one command for this frame; true when it is finished.
		private bool Execute(int[] cmd) {
			AppData apdat = AppData.GetInstance();
			Map map = apdat.map_;
			switch (cmd[0]) {
			case SCR_WAIT:
				// The wait counts down inside the command, so a wait of 3 finishes on its third
				// frame, and 0 or 1 on the first.
				return --cmd[1] <= 0;
			case SCR_STATE:
				ChangeState(cmd[1]);
				return true;
			case SCR_MOVE:
				return MoveTo(cmd[1], cmd[2]);
			case SCR_MOVE_ROUTE: {
				int[] goal = map.GetCellLocation(cmd[1], cmd[2]);
				FastVector route = null;
				// SearchRoute with type 1 (walking) returns the cells after the start, up to and
				// including the goal. Every cell but the last becomes a move to its center,
				// inserted right after this command, and a final move goes to the exact point. For
				// a 3-cell route that is two center moves plus the final one.
				if (map.CheckDataRange(goal[0], goal[1])) {
					route = map.SearchRoute(GetMapChip(), map.mapchips_[goal[1]][goal[0]], 1);
				}
				int at = SearchIndex(cmd) + 1;
				if (route == null) {
					// Without a route, or with a goal off the map, the person shows the no-way
					// bubble and moves straight toward the point.
					SetFukidashi(AppData.FUKIDASHI_MICHIGANAI);
				} else {
					for (int i = 0; i < route.elementCount - 1; i++) {
						int[] c = ((MapChip)route.elementData[i]).GetCenter();
						script_.InsertElementAt(new int[] { SCR_MOVE, c[0], c[1] }, at++);
					}
				}
				script_.InsertElementAt(new int[] { SCR_MOVE, cmd[1], cmd[2] }, at);
				return true;
			}
			case SCR_RETURN_HOME:
				// A house whose anchor cell no longer points to it has been destroyed or replaced.
				if (house_ == null || house_.mapchip_.building_ != house_) {
					house_ = null;
					SetFukidashi(AppData.FUKIDASHI_IEGANAI);
					return true;
				}
				// Both inserted commands run later in Update's loop: the walk to the house center,
				// then state 3 (at home).
				InsertAfter(cmd, new int[][] { NewMoveRoute(house_.mapchip_), new int[] { SCR_STATE, 3 } });
				return true;
			case SCR_REMOVE:
				ChangeState(4);
				return true;
			case SCR_COME_EVENT: {
				Character chara = GetCharacter();
				// comeScriptFlag_ makes the arrival script run only once per character.
				if (!chara.comeScriptFlag_ && chara.comeScript_.Length > 0) {
					chara.comeScriptFlag_ = true;
					apdat.ExecuteScript(chara.comeScript_, true, chara.name_, null, 0);
				}
				return true;
			}
			case SCR_QUEUE:
				return Queue();
			case SCR_WORK:
				if (workshop_ == null || workshop_.mapchip_.building_ != workshop_) {
					ChangeState(0);
					return true;
				}
				int type = workshop_.model_.type_;
				// Model type 8 gives logging (7), type 9 mining (8), and any other type shop work
				// (2).
				ChangeState(type == 8 ? 7 : (type == 9 ? 8 : 2));
				return true;
			case SCR_APPEAR:
				return Appear(cmd);
			}
			// Unknown command ids finish immediately.
			return true;
		}

		private void InsertAfter(int[] cmd, int[][] cmds) {
			int at = SearchIndex(cmd) + 1;
			for (int i = 0; i < cmds.Length; i++) {
				// at + i keeps the inserted commands in the given order right after cmd.
				script_.InsertElementAt(cmds[i], at + i);
			}
		}

		private static int[] NewMoveRoute(MapChip mc) {
			int[] c = mc.GetCenter();
			return new int[] { SCR_MOVE_ROUTE, c[0], c[1] };
		}

		private void SetFukidashi(int no) {
			fukidashiNo_ = no;
			fukidashiTime_ = 0;
		}

		// One step toward (x, y) on the flattened ground; true on arrival.
		private bool MoveTo(float x, float y) {
			float dx = x - x_;
			float dy = y - y_;
			// dy counts double because a cell's diamond is half as tall as it is wide, so the step
			// is measured on the flattened ground. With dx = 0 and dy = 10, dist is 20 and y_
			// moves 1 px. Within SPEED of the target, the person snaps onto it.
			float dist = (float)System.Math.Sqrt(dx * dx + dy * dy * 4);
			if (dist <= SPEED) {
				x_ = x;
				y_ = y;
				return true;
			}
			x_ += dx * SPEED / dist;
			y_ += dy * SPEED / dist;
			moving_ = true;
			// The facing is the cell axis the step runs along most.
			float u = dx / 30f + dy / 15f;
			float v = dy / 15f - dx / 30f;
			int sx = 0, sy = 0;
			if (System.Math.Abs(u) >= System.Math.Abs(v)) {
				sx = u > 0 ? 1 : -1;
			} else {
				sy = v > 0 ? 1 : -1;
			}
			for (int d = 0; d < AppData.DIRECT1.Length; d++) {
				if (AppData.DIRECT1[d][0] == sx && AppData.DIRECT1[d][1] == sy) {
					direct_ = d;
				}
			}
			return false;
		}

		// Waits in the line at visit_, then buys; true when done.
		private bool Queue() {
			AppData apdat = AppData.GetInstance();
			Building shop = visit_;
			// The person leaves without buying if the shop is gone, has no queue cell, or the
			// person has stood still for over 600 frames.
			if (shop == null || shop.mapchip_.building_ != shop || queueXi_ == -1 || stayCount_ > 600) {
				LeaveShop();
				return true;
			}
			if (queueIndex_ == -1) {
				// The person joins behind the last one already in line.
				queueIndex_ = apdat.GetLastQueueIndex(queueXi_, queueYi_, type_, this, queueType_) + 1;
			}
			// Moves one place forward per frame while the place ahead is empty.
			if (queueIndex_ > 0 && apdat.GetQueueHuman(queueXi_, queueYi_, type_, queueIndex_ - 1, queueType_) == null) {
				queueIndex_--;
			}
			int[] pos = apdat.GetOrderPosition(queueXi_, queueYi_, queueDirection_, queueIndex_, this, queueType_);
			bool arrived = MoveTo(pos[0], pos[1]);
			if (state_ != 6) {
				// At the head of the line the person turns to (queueDirection_ + 2) % 4, which
				// faces back toward the shop, and starts buying. The amount is capped by the
				// shop's stock, and a zero amount makes the shop show its sold-out bubble.
				if (arrived && queueIndex_ == 0) {
					direct_ = (queueDirection_ + 2) % 4;
					ChangeState(6);
					buyItem_ = shop.GetProductItem();
					buyNum_ = 0;
					if (buyItem_ != -1) {
						buyNum_ = AppData.Min(shop.stock_[buyItem_], 1 + AppData.Random(3));
					}
					if (buyNum_ == 0) {
						shop.SetFukidashi(AppData.FUKIDASHI_SINAGIRE, 40);
					}
				}
				return false;
			}
			// The sale happens on the tenth frame of buying: stock is taken, money added, and an
			// effect placed above the shop's top.
			if (frame_ == 10 && buyNum_ > 0) {
				shop.stock_[buyItem_] -= buyNum_;
				int money = apdat.itemData_[buyItem_].price_ * buyNum_;
				apdat.AddMoney(money, AppData.REPORT_SHOP);
				MapChip mc = shop.mapchip_;
				apdat.AddEffectSurplus(mc.xi_, mc.yi_, mc.drawX_ + 30, mc.drawY_ - mc.GetAltitudeHeight() - shop.GetHeight(), money);
			}
			if (frame_ < BUY_TIME) {
				return false;
			}
			LeaveShop();
			return true;
		}

		private void LeaveShop() {
			ClearQueue();
			visit_ = null;
			// Failed visits count too, so a traveller always reaches VISIT_MAX and leaves.
			visitCount_++;
			buyItem_ = -1;
			buyNum_ = 0;
			if (state_ == 6) {
				ChangeState(0);
			}
		}

		// Smoke, then the newcomer joins the village (as AppearNewVillager does when skipping).
		private bool Appear(int[] cmd) {
			AppData apdat = AppData.GetInstance();
			if (cmd[1] == 0) {
				// Smoke is added while the counter is still 0, then the counter advances only
				// while the person is not hidden, finishing when it reaches 20.
				apdat.AddEffectConstructSmoke((int)x_, (int)y_, h_);
			}
			if (hideCount_ > 0 || ++cmd[1] < 20) {
				return false;
			}
			Character chara = GetCharacter();
			chara.ChangeState(Character.STATE_VILLAGE);
			apdat.frmGame_.Employ(chara);
			return true;
		}

		//==================== decisions

		/// <summary>
		/// Gives an idle person something to do: villagers keep a house, work by day and go home
		/// at night; travellers visit a few shops and then leave by their exit gate.
		/// </summary>
		public void Control(int index) {
			// Nothing is decided while commands remain, while hidden, or in states 1, 4 and 5.
			if (state_ == 1 || state_ == 4 || state_ == 5 || hideCount_ > 0 || script_.elementCount > 0) {
				return;
			}
			if (type_ == 0) {
				ControlVillager();
			} else if (Check(FLAG_ENTRANCE)) {
				ControlTraveler();
			}
		}

		private void ControlVillager() {
			AppData apdat = AppData.GetInstance();
			Map map = apdat.map_;
			if (house_ == null) {
				house_ = SearchVacant(1);
				if (house_ != null) {
					house_.human_ = this;
				} else if (fukidashiNo_ == -1 && AppData.Random(200) == 0) {
					SetFukidashi(AppData.FUKIDASHI_IEGANAI);
				}
			}
			// A workshop whose anchor cell no longer points to it has been destroyed or replaced,
			// so it is released.
			if (workshop_ != null && workshop_.mapchip_.building_ != workshop_) {
				SetWorkshop(null);
			}
			if (workshop_ == null) {
				Building b = SearchVacant(-1);
				if (b != null) {
					SetWorkshop(b);
				}
			}
			bool day = !apdat.CheckNight();
			bool working = state_ == 2 || state_ == 7 || state_ == 8;
			// Work needs daylight, a finished workshop and power above 0. When already working,
			// nothing is queued and the person stays.
			if (day && workshop_ != null && !workshop_.IsConstructing() && power_ > 0) {
				if (!working) {
					if (state_ == 3) {
						ComeOut();
					}
					script_.AddElement(NewMoveRoute(workshop_.mapchip_));
					script_.AddElement(new int[] { SCR_WORK });
				}
				return;
			}
			// At night, without a workplace, or when exhausted, the person stops working.
			if (working) {
				ChangeState(0);
			}
			if (state_ == 3) {
				// Without work, people go out for a walk now and then by day.
				if (day && AppData.Random(400) == 0) {
					ComeOut();
					MapChip to = map.mapchips_[AppData.Random(map.GetHeightNum())][AppData.Random(map.GetWidthNum())];
					if (map.CheckLot(to) && map.CheckWalk(to)) {
						script_.AddElement(NewMoveRoute(to));
						AddCommandWait(40);
					}
					AddCommandReturnHome();
				}
				return;
			}
			// Anyone else who is not at home heads home if they have one; without a house they
			// just stand.
			if (house_ != null) {
				AddCommandReturnHome();
			}
		}

		// Out of the house door onto the cell in front of it.
		private void ComeOut() {
			ChangeState(0);
			int[] front = GetFront(house_);
			if (front != null) {
				MapChip mc = AppData.GetInstance().map_.mapchips_[front[1]][front[0]];
				// Stands at the center of the front road cell, facing away from the building.
				SetPosition(mc.drawX_ + 30, mc.drawY_ + 15, front[2]);
			}
		}

		// A counted building of the type (-1: any workplace) that nobody else lives or works in
		// (a person reset after an error finds the house that still names them again).
		private Building SearchVacant(int type) {
			Map map = AppData.GetInstance().map_;
			for (int t = 0; t < map.modelTypeTable_.Length; t++) {
				// For -1, types 3, 5, 6, 8 and 9 qualify, and the model must also carry flag
				// 0x8000 (checked below). Only modelTypeTable_ is searched, so only registered
				// buildings on owned land count, and the first match in table order wins.
				if (type != -1 ? t != type : (t != 3 && t != 5 && t != 6 && t != 8 && t != 9)) {
					continue;
				}
				FastVector list = map.modelTypeTable_[t];
				for (int i = 0; i < list.elementCount; i++) {
					Building b = (Building)list.elementData[i];
					// A building that already names this person counts as vacant for them.
					if ((b.human_ == null || b.human_ == this) && !b.IsConstructing() && (type != -1 || b.model_.Check(0x8000))) {
						return b;
					}
				}
			}
			return null;
		}

		private void ControlTraveler() {
			AppData apdat = AppData.GetInstance();
			Map map = apdat.map_;
			if (visitCount_ < VISIT_MAX) {
				Building shop = null;
				int[] front = null;
				int total = 0;
				// Only types 3 and 5 are scanned; the length test covers a shorter table.
				for (int t = 3; t <= 5 && t < map.modelTypeTable_.Length; t += 2) {
					FastVector list = map.modelTypeTable_[t];
					for (int i = 0; i < list.elementCount; i++) {
						Building b = (Building)list.elementData[i];
						int[] f = GetFront(b);
						if (b.IsConstructing() || f == null || b.GetProductItem() == -1) {
							continue;
						}
						// Shops are picked with a weight of one plus the attractions around them.
						int weight = 1 + b.aroundInfluence_;
						total += weight;
						if (AppData.Random(total) < weight) {
							shop = b;
							front = f;
						}
					}
				}
				if (shop != null) {
					visit_ = shop;
					// The line forms on the shop's own cell next to the road; the walk goes to the
					// road cell in front of it.
					queueXi_ = front[3];
					queueYi_ = front[4];
					queueDirection_ = front[2];
					queueIndex_ = -1;
					script_.AddElement(NewMoveRoute(map.mapchips_[front[1]][front[0]]));
					script_.AddElement(new int[] { SCR_QUEUE });
					return;
				}
			}
			Building[] gates = map.GetTypeMapChips(4);
			// Set to the maximum so later calls skip shopping. The gate is chosen by exitGate_
			// modulo the gate count, and the person is removed even when there is no gate to walk
			// to.
			visitCount_ = VISIT_MAX;
			if (gates.Length > 0) {
				script_.AddElement(NewMoveRoute(gates[exitGate_ % gates.Length].mapchip_));
			}
			AddCommandRemove();
		}

		/// <summary>
		/// The road cell in front of a building: {x, y, direct from the building's cell to it,
		/// that cell's x, y}, or null when no road touches it.
		/// </summary>
		private static int[] GetFront(Building b) {
			Map map = AppData.GetInstance().map_;
			int[][] dirs = AppData.DIRECT1;
			int[] res = null;
			for (int j = 0; j < b.mapchips_.Length; j++) {
				for (int i = 0; i < b.mapchips_[j].Length; i++) {
					MapChip mc = b.mapchips_[j][i];
					for (int d = 0; d < dirs.Length; d++) {
						// Map.UpdateNeighborRouteCost sets a road cost of 0 or more only between a
						// building cell and a neighbouring road, so this skips sides with no road
						// and never steps off the map.
						if (mc.neighborRouteCost_[0][d] < 0) {
							continue;
						}
						MapChip next = map.mapchips_[mc.yi_ + dirs[d][1]][mc.xi_ + dirs[d][0]];
						if (!map.CheckRoad(next)) {
							continue;
						}
						// The side the model faces wins.
						if (res == null || d == b.model_.GetRotateDirect(b.frame_)) {
							res = new int[] { next.xi_, next.yi_, d, mc.xi_, mc.yi_ };
						}
					}
				}
			}
			return res;
		}

		//==================== save

		public void Serialize(OutputStream os) {
			// Floats are stored as their bit patterns so positions read back exactly. The order
			// must match the v indices in Deserialize.
			int[] v = { type_, state_, id_, characterIndex_, System.BitConverter.SingleToInt32Bits(x_), System.BitConverter.SingleToInt32Bits(y_), direct_, flag_, hideCount_, frame_,
				power_, powerDecimal_, exitGate_, visitCount_, fukidashiNo_, fukidashiTime_, buyItem_, buyNum_,
				queueXi_, queueYi_, queueIndex_, queueType_, queueDirection_ };
			for (int i = 0; i < v.Length; i++) {
				StreamUtil.WriteInt(os, v[i]);
			}
			// Buildings are saved as their anchor cell, written as shorts, with -1, -1 for none.
			WriteBuilding(os, house_);
			WriteBuilding(os, workshop_);
			WriteBuilding(os, visit_);
			AppData.GetInstance().SerializeScripts(os, script_);
		}

		private static void WriteBuilding(OutputStream os, Building b) {
			StreamUtil.WriteShort(os, (short)(b == null ? -1 : b.mapchip_.xi_));
			StreamUtil.WriteShort(os, (short)(b == null ? -1 : b.mapchip_.yi_));
		}

		/// <summary>
		/// Reads what Serialize wrote; the map must be loaded first, as the person's house,
		/// workplace and shop are found again by their cells.
		/// </summary>
		public void Deserialize(InputStream input) {
			// Must equal the 23 ints Serialize writes.
			int[] v = new int[23];
			for (int i = 0; i < v.Length; i++) {
				v[i] = StreamUtil.ReadInt(input);
			}
			type_ = v[0];
			state_ = v[1];
			id_ = v[2];
			characterIndex_ = v[3];
			// stayCount_ is not saved and starts again at 0.
			x_ = lastX_ = System.BitConverter.Int32BitsToSingle(v[4]);
			y_ = lastY_ = System.BitConverter.Int32BitsToSingle(v[5]);
			direct_ = v[6];
			flag_ = v[7];
			hideCount_ = v[8];
			frame_ = v[9];
			power_ = v[10];
			powerDecimal_ = v[11];
			exitGate_ = v[12];
			visitCount_ = v[13];
			fukidashiNo_ = v[14];
			fukidashiTime_ = v[15];
			buyItem_ = v[16];
			buyNum_ = v[17];
			queueXi_ = v[18];
			queueYi_ = v[19];
			queueIndex_ = v[20];
			queueType_ = v[21];
			queueDirection_ = v[22];
			// The house and workshop get their human_ link back; visit_ gets none, as Queue only
			// needs the shop itself.
			house_ = ReadBuilding(input);
			if (house_ != null) {
				house_.human_ = this;
			}
			workshop_ = ReadBuilding(input);
			if (workshop_ != null) {
				workshop_.human_ = this;
			}
			visit_ = ReadBuilding(input);
			script_ = AppData.GetInstance().DeserializeScripts(input);
			// Draw position and ground height are not saved, so they are computed again from x_
			// and y_.
			UpdateDrawPosition();
		}

		private static Building ReadBuilding(InputStream input) {
			int x = StreamUtil.ReadShort(input);
			int y = StreamUtil.ReadShort(input);
			// Returns whatever building stands on that cell now, or null if there is none.
			return x == -1 ? null : AppData.GetInstance().map_.mapchips_[y][x].GetBuilding();
		}
	}
}
