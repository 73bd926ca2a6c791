/*
 * Runs the per-frame logic of the game screen and its cursor and building helpers. Update runs one
 * normal step plus one extra step per level of the saved game speed. It then handles soft keys,
 * switches to the battle form once a march has arrived, and advances the cursor-hide and fade
 * timers. Script consumes the queued {command, value} entries one at a time. ProgressTime moves
 * the calendar forward, promotes villagers who finished training and pays upkeep. The cursor
 * helpers keep the cursor inside the camera and map screen points to isometric cells, and the
 * build helpers fill the per-cell permission grids that the build, road and destruct states read.
 */
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using data;
using game;
using main;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		public override bool Update()
		{
			base.Update();
			// 体験版の終わりの会話を閉じたら正式版のサイトを開いてタイトルへ戻る
			if (dialog_ != null && dialog_.dialogId_ == DLGID_TESTLIMIT && Active())
			{
				// Opening the site and switching to the title returns at once, so nothing else in
				// this frame runs.
				Canvas.OpenBrowser(Config.URL_SITE);
				return formMan_.ChangeCurrentForm(apdat_.frmTitle_);
			}
			// The state is captured before stepping, so the soft-key and march checks below only
			// act when no step changed state_ during this frame.
			int state = state_;
			// Index 0 with false is the normal step. With a saved speed of 2, steps 1 and 2 follow
			// with true, and the loop stops early as soon as any step returns false.
			bool result = _update(0, false);
			// ゲーム速度の分だけ余分に進める
			for (int i = 1; i <= apdat_.save_.ints[AppData.SAVEI_GAME_SPEED] && result; i++)
			{
				result = _update(i, true);
			}
			// ソフトキー（この更新で状態が変わっていないときだけ）
			if (dialog_ == null && Active() && state_ == state)
			{
				if ((state_ == STATE_MAIN || state_ == STATE_WORLD) && apdat_.IsPushSoftLabel(AppData.SOFT_MENU))
				{
					// The result of pushing the menu becomes the return value for this frame.
					result = Push(menu_);
				}
				else if (state_ == STATE_MAIN && apdat_.Check(AppData.FLAG_MAP) && apdat_.IsPushSoftLabel(AppData.SOFT_MAP))
				{
					ChangeState(STATE_WORLD);
				}
				else if (state_ == STATE_WORLD && apdat_.IsPushSoftLabel(AppData.SOFT_MODORU))
				{
					ChangeState(STATE_MAIN);
				}
			}
			// 行軍が着けば合戦へ（結果は戻ってきた Init が当てはめる）
			if (apdat_.warLord_ != -1 && apdat_.warMarchTime_ >= apdat_.warMarchTimeMax_ && Active() && state_ == state && (state_ == STATE_MAIN || state_ == STATE_WORLD))
			{
				// One ActionForm is created the first time and is reused for later battles.
				if (apdat_.frmAction_ == null)
				{
					apdat_.frmAction_ = new ActionForm();
				}
				// Returning here skips the counter, cursor and fade updates for this frame.
				return formMan_.ChangeCurrentForm(apdat_.frmAction_);
			}
			// The modulo wraps the counter to 0 when it reaches int.MaxValue instead of
			// overflowing.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			if (cursorHideWait_ > 0)
			{
				cursorHideWait_--;
			}
			// フェードアウトが終わればフェードインへ、フェードインが終われば解除
			if (fadeType_ != FADE_NONE && ++fadeFrame_ >= 20)
			{
				// fadeFrame_ is incremented before the test, so each fade phase lasts 20 Update
				// calls.
				fadeFrame_ = 0;
				fadeType_ = fadeType_ == FADE_OUT ? FADE_IN : FADE_NONE;
				if (fadeType_ == FADE_NONE)
				{
					// SetStateSoftLabel does nothing while a fade is active, so the labels for the
					// current state are applied only here, once fade-in ends.
					SetStateSoftLabel();
				}
			}
			return result;
		}

		/// <summary>
		/// script_ の先頭 {SCR_xxx, 値} を進める。SCR_EVENT はイベント「値」を実行、SCR_WAIT と SCR_SPECIAL は値のフレームだけ待つ、
		/// ほかはフェードが終わるまで待つ.
		/// </summary>
		public void Script()
		{
			// The head entry is read without any size check, so callers must only call this while
			// script_ has entries.
			int[] scr = (int[])script_.elementData[0];
			switch (scr[0])
			{
			case SCR_EVENT:
				// The entry is removed before ExecEvent runs, so an event that queues entries or
				// clears the script works on a queue that no longer holds it.
				script_.RemoveElementAt(0);
				apdat_.ExecEvent(scr[1]);
				return;
			case SCR_WAIT:
			case SCR_SPECIAL:
				// The counter is decremented inside the stored array. A value of 3 returns on the
				// first two calls and is removed on the third, and a value of 0 or 1 is removed on
				// the first call.
				if (--scr[1] > 0)
				{
					return;
				}
				break;
			default:
				// Any other command is held until no fade is active and is then removed.
				if (fadeType_ != FADE_NONE)
				{
					return;
				}
				break;
			}
			script_.RemoveElementAt(0);
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
		}

		/// <summary>
		/// 時間を seconds 秒進める。1日（86400秒）で週 ints[7]、4週で月 ints[6]、12か月で年 ints[5] が進み、
		/// 季節が変わると季節表示を動かす。月が変わると施設の維持費を払う。行軍中は行軍時間も進める.
		/// </summary>
		public void ProgressTime(int seconds, int frameCount)
		{
			int[] ints = apdat_.save_.ints;
			// SAVEI_TIMECOUNT counts calls, not seconds, and stops at int.MaxValue - 1.
			ints[AppData.SAVEI_TIMECOUNT] = AppData.ClampMax(ints[AppData.SAVEI_TIMECOUNT] + 1, int.MaxValue - 1);
			// Training is checked on every call, before the calendar moves.
			UpdateTraining();
			if (apdat_.warLord_ != -1 && apdat_.warMarchTimeMax_ != -1)
			{
				// The march time is clamped to its maximum, so Update's >= test fires exactly on
				// arrival.
				apdat_.warMarchTime_ = AppData.ClampMax(apdat_.warMarchTime_ + seconds, apdat_.warMarchTimeMax_);
			}
			ints[AppData.SAVEI_TIME] += seconds;
			if (ints[AppData.SAVEI_TIME] < AppData.TIME_WEEK)
			{
				return;
			}
			// Only one TIME_WEEK is subtracted and the remainder is kept, so one call crosses at
			// most one boundary even when seconds is larger than TIME_WEEK.
			ints[AppData.SAVEI_TIME] -= AppData.TIME_WEEK;
			// The season is read before the month can change, so a season change can be detected
			// below.
			int season = apdat_.GetSeason(ints[AppData.SAVEI_MONTH]);
			apdat_.checkScriptIndex_[AppData.TIMING_DAY] = 0;
			apdat_.checkScriptIndex_[AppData.TIMING_WEEK] = 0;
			// The month only advances after ONE_DAY_WEEK of these boundaries, and the week counter
			// restarts at 0.
			if (++ints[AppData.SAVEI_WEEK] < AppData.ONE_DAY_WEEK)
			{
				return;
			}
			ints[AppData.SAVEI_WEEK] = 0;
			ints[AppData.SAVEI_PROGRESS_MONTH]++;
			// Upkeep is charged once per month, before the month index moves.
			apdat_.SubMoney(apdat_.GetUpkeep(), AppData.REPORT_MAINTENANCE);
			apdat_.checkScriptIndex_[AppData.TIMING_MONTH] = 0;
			if (++ints[AppData.SAVEI_MONTH] >= 12)
			{
				ints[AppData.SAVEI_MONTH] = 0;
				ints[AppData.SAVEI_YEAR]++;
			}
			// A new season restarts the season display and the three-month script timing.
			if (apdat_.GetSeason(ints[AppData.SAVEI_MONTH]) != season)
			{
				seasonFrame_ = 0;
				apdat_.checkScriptIndex_[AppData.TIMING_3MONTH] = 0;
			}
		}

		/// <summary>
		/// force（キャラ番号）を連れて lord へ出陣する。行軍費を払い、出陣した者は戦に出て町から消え、次の出陣の顔ぶれとして残る.
		/// </summary>
		public void Departure(LordData lord, int[] force)
		{
			int cost = 0;
			string list = "";
			foreach (int id in force)
			{
				Character c = apdat_.characters_[id];
				cost += c.GetMarchCost(lord);
				// This builds a comma-separated id list; force {3, 7} gives "3,7".
				list += (list.Length > 0 ? "," : "") + id;
				c.ChangeState(Character.STATE_WAR);
				// The loop runs from the end, so if RemoveHuman drops the matching entry from
				// humans_[0], the entries still to be visited keep their indices.
				for (int i = apdat_.humans_[0].elementCount - 1; i >= 0; i--)
				{
					Human h = (Human)apdat_.humans_[0].elementData[i];
					if (h.characterIndex_ == id)
					{
						apdat_.RemoveHuman(h);
					}
				}
			}
			// The summed march cost of every member is charged in one payment.
			apdat_.SubMoney(cost, AppData.REPORT_BATTLE);
			apdat_.warBattleForce_ = force;
			apdat_.save_.strs[AppData.SAVES_BATTLEFORCE] = list;
			apdat_.StartWar(lord);
			apdat_.save_.ints[AppData.SAVEI_TALK_CHARA] = apdat_.GetBattleForceTalker();
			// Lord type 4 starts the extermination event, type 5 the final departure, and any
			// other type the normal war start.
			apdat_.ExecEvent(lord.type_ == 4 ? AppData.EVENT_EXTERMINATION_START : lord.type_ == 5 ? AppData.EVENT_DEPATURE_FINAL : AppData.EVENT_WAR_START);
		}

		//====================
		// 修行（村人の状態5）
		//====================
		/// <summary>村人を家（なければその場）に入れ、状態5で修行させる.</summary>
		public void StartTraining(Human h)
		{
			// The queued actions are cleared so they cannot move the villager out of the training
			// position.
			h.ClearScript();
			if (h.house_ != null)
			{
				int[] c = h.house_.mapchip_.GetCenter();
				h.SetPosition(c[0], c[1], 2);
			}
			// State 5 is what UpdateTraining looks for.
			h.ChangeState(5);
		}

		/// <summary>
		/// 修行が1日（TIME_WEEK 秒、1フレーム FRAME_TIME 秒）続いた村人はレベルが1上がり、能力は初期値から最高レベルでの
		/// 最大値（GetStatusMax）まで等分に伸びる。そのレベルで覚えられる技があれば、技の選択（イベント190）を出す.
		/// </summary>
		void UpdateTraining()
		{
			// Only humans_[0] is scanned.
			for (int i = 0; i < apdat_.humans_[0].elementCount; i++)
			{
				Human h = (Human)apdat_.humans_[0].elementData[i];
				// A villager must have spent TIME_WEEK / FRAME_TIME frames in state 5.
				if (h.state_ != 5 || h.frame_ < AppData.TIME_WEEK / AppData.FRAME_TIME)
				{
					continue;
				}
				Character c = h.GetCharacter();
				c.level_++;
				for (int s = 0; s < c.status_.Length; s++)
				{
					// Each stat grows linearly from its definition value toward GetStatusMax, and
					// the multiplication happens before the integer division. With base 10, max
					// 100, first level 1 and a maximum level of 50, level 2 gives 10 + 90 * 1 / 49
					// = 11.
					c.status_[s] = c.statusDefinition_[s][0] + (c.GetStatusMax(s) - c.statusDefinition_[s][0]) * (c.level_ - c.firstLevel_) / (Character.MAX_LEVEL - c.firstLevel_);
				}
				// After training the villager returns to state 3 if it has a house, or to state 0
				// if it has none.
				h.ChangeState(h.house_ == null ? 0 : 3);
				apdat_.AddPopupMessage(AppData.POPUP_ASSIST, LT("<0>のレベルが<1>に上がった！", c.name_ + "\t" + c.level_));
				int skill = c.GetAcquireSkill(c.level_);
				if (skill != -1)
				{
					apdat_.ExecEvent(AppData.EVENT_SKILL_SELECT);
					// The skill choice form is pushed after the selection event has run.
					apdat_.Push(SubForm.MakeSkillForm(h, skill));
				}
			}
		}

		//====================
		// カーソル（街は save_.ints[9], [10]、全国地図は worldCursorX_, Y_）
		//====================
		/// <summary>カーソルを置き、カメラをカーソルが中央に来るよう動かす（端ではカメラの内側に留める）.</summary>
		public void SetCursor(int x, int y)
		{
			// The camera is centred first, and the cursor is then clamped to the window from the
			// updated camera position, so it stays within one view width and height of the camera.
			SetCameraPosition(x - GetGameWidth() / 2, y - GetGameHeight() / 2);
			if (CheckWorldMode())
			{
				worldCursorX_ = AppData.Clamp(x, worldCamX_, worldCamX_ + GetGameWidth() - 1);
				worldCursorY_ = AppData.Clamp(y, worldCamY_, worldCamY_ + GetGameHeight() - 1);
			}
			else
			{
				apdat_.save_.ints[AppData.SAVEI_CURSOR_X] = AppData.Clamp(x, camX_, camX_ + GetGameWidth() - 1);
				apdat_.save_.ints[AppData.SAVEI_CURSOR_Y] = AppData.Clamp(y, camY_, camY_ + GetGameHeight() - 1);
			}
		}

		public void ResetCursor()
		{
			cursorAccel_ = 1f;
			cursorPressCnt_ = 0;
			cursorHideWait_ = CURSOR_HIDE_WAIT;
		}

		/// <summary>方向キー（と 2・4・6・8）でカーソルを動かす。押し続けると速くなる。動いたら true.</summary>
		public bool MoveCursor()
		{
			int dx = 0;
			int dy = 0;
			// Each direction accepts either of two key bits. Opposite keys pressed together cancel
			// each other.
			if (canvas_.CheckKeyState((1 << 16) | (1 << 4)))
			{
				dx--;
			}
			if (canvas_.CheckKeyState((1 << 18) | (1 << 6)))
			{
				dx++;
			}
			if (canvas_.CheckKeyState((1 << 17) | (1 << 2)))
			{
				dy--;
			}
			if (canvas_.CheckKeyState((1 << 19) | (1 << 8)))
			{
				dy++;
			}
			// Releasing every direction resets the acceleration, so the next move starts slow
			// again.
			if (dx == 0 && dy == 0)
			{
				cursorAccel_ = 1f;
				cursorPressCnt_ = 0;
				return false;
			}
			cursorPressCnt_++;
			// The acceleration grows by 0.25 per held frame up to 3. The step is 5 px on the first
			// frame, then 6, 7 and so on, reaching 12 px on the eighth frame.
			cursorAccel_ = AppData.ClampMax(cursorAccel_ + 0.25f, 3f);
			int step = (int)(4 * cursorAccel_);
			if (CheckWorldMode())
			{
				// The vertical step is halved with integer division, matching the 2:1 cell shape;
				// a step of 5 moves 2 px vertically.
				SetCursor(worldCursorX_ + dx * step, worldCursorY_ + dy * step / 2);
			}
			else
			{
				SetCursor(apdat_.save_.ints[AppData.SAVEI_CURSOR_X] + dx * step, apdat_.save_.ints[AppData.SAVEI_CURSOR_Y] + dy * step / 2);
			}
			cursorHideWait_ = CURSOR_HIDE_WAIT;
			return true;
		}

		public MapChip GetCursorChip()
		{
			int[] pos = GetCurCellLocation();
			// Returns null when the cursor lies outside the map.
			if (!apdat_.map_.CheckDataRange(pos[0], pos[1]))
			{
				return null;
			}
			return apdat_.map_.mapchips_[pos[1]][pos[0]];
		}

		public int[] GetCurCellLocation()
		{
			// This always uses the town cursor from the save, even in world mode.
			int[] pos = GetCellLocation(apdat_.save_.ints[AppData.SAVEI_CURSOR_X], apdat_.save_.ints[AppData.SAVEI_CURSOR_Y]);
			// The result is copied into a buffer owned by this method because GetCellLocation
			// reuses its own buffer. Callers must copy it before the next call.
			getCurCellLocation_tmp[0] = pos[0];
			getCurCellLocation_tmp[1] = pos[1];
			return getCurCellLocation_tmp;
		}

		/// <summary>画面上の点 (px, py) のマス。手前（+1 側）の持ち上がったマスが点を覆っていればそちらを返す.</summary>
		public int[] GetCellLocation(int px, int py)
		{
			// The screen y is converted with GetPointY before the base cell is looked up.
			int[] pos = apdat_.map_.GetCellLocation(px, apdat_.map_.GetPointY(px, py));
			int x = pos[0];
			int y = pos[1];
			getCellLocation_tmp[0] = x;
			getCellLocation_tmp[1] = y;
			// The loop does not break, so when several neighbouring offsets cover the point, the
			// last matching one wins.
			foreach (int[] c in getCellLocation_CHECK)
			{
				if (CheckTouchCell(x + c[0], y + c[1], px, py))
				{
					getCellLocation_tmp[0] = x + c[0];
					getCellLocation_tmp[1] = y + c[1];
				}
			}
			return getCellLocation_tmp;
		}

		/// <summary>道を敷く（撤去する）範囲のカーソル側の端（GetBuildRoadList と同じく長い方の軸に揃える）、始点がなければカーソルのマス.</summary>
		public int[] GetBuildRoadLastLocation()
		{
			int[] pos = GetCurCellLocation();
			getBuildRoadLastLocation_result[0] = pos[0];
			getBuildRoadLastLocation_result[1] = pos[1];
			if (buildRoadStartX_ != -1)
			{
				// The line follows the axis with the larger displacement and fixes the other
				// coordinate to the start. Start (5,5) and cursor (9,6) give (9,5). On a tie the x
				// coordinate is fixed, giving a vertical line.
				bool row = JMath.Abs(pos[0] - buildRoadStartX_) > JMath.Abs(pos[1] - buildRoadStartY_);
				getBuildRoadLastLocation_result[row ? 1 : 0] = row ? buildRoadStartY_ : buildRoadStartX_;
			}
			return getBuildRoadLastLocation_result;
		}

		/// <summary>点 (x, y) がマス (xi, yi) の描画された菱形（60×30）に入っていれば true.</summary>
		public bool CheckTouchCell(int xi, int yi, int x, int y)
		{
			if (!apdat_.map_.CheckDataRange(xi, yi))
			{
				return false;
			}
			MapChip mc = apdat_.map_.mapchips_[yi][xi];
			if (mc == null)
			{
				return false;
			}
			// The point is compared with the cell's centre at draw position + (30,15).
			int dx = JMath.Abs(x - (mc.GetDrawX() + 30));
			int dy = JMath.Abs(y - (mc.GetDrawY() + 15));
			// This is the diamond test |dx|/30 + |dy|/15 <= 1, scaled by 450. An offset of (30,0)
			// gives 450 and counts as inside; (20,6) gives 480 and counts as outside.
			return dx * 15 + dy * 30 <= 450;
		}

		public bool CheckTouchEnable()
		{
			return !sceneMode_ && fadeType_ == FADE_NONE && state_ != STATE_TERRITORY;
		}

		public void ResetOffscreenWorld()
		{
			qWorldCamX_ = qWorldCamY_ = int.MaxValue;
			qWorldCursorX_ = qWorldCursorY_ = int.MaxValue;
			offWorldFocusId_ = int.MaxValue;
			resetOffscreen_ = true;
		}

		//====================
		// 建設・撤去
		//====================
		/// <summary>
		/// model を frame の向きで建てる状態にする（線で敷く 0x200 の型は道の状態）。replaceFrom は配置換え元で、
		/// そのときは状態を変えない。hint なら型の名前と値段を建設の案内（分類100）に出す.
		/// </summary>
		public void BuildMode(int model, bool hint, MapChip replaceFrom, int frame)
		{
			ChipModel cm = apdat_.chipModels_[model];
			buildNo_ = model;
			buildFrame_ = frame;
			// Clearing the start point means a new road range always starts from scratch.
			buildRoadStartX_ = buildRoadStartY_ = -1;
			constructBlinkWait_ = 0;
			// Permissions are rebuilt before the state changes, so the first frame in the build
			// state sees the grid for this model.
			UpdateBuildPermissions(replaceFrom);
			if (hint)
			{
				// Removing the earlier category-100 messages leaves only one build hint on screen.
				apdat_.RemovePopupMessages(100);
				apdat_.AddPopupMessage(100, cm.name_ + " " + YEN(cm.price_));
			}
			// When replaceFrom is set, the current state is kept and only the model, frame and
			// permissions change.
			if (replaceFrom == null)
			{
				ChangeState(cm.Check(0x200) ? STATE_BUILD_ROAD : STATE_BUILD);
			}
		}

		/// <summary>撤去の状態にする。所有地の壊せる施設のマスだけ許可する.</summary>
		public void DestructMode()
		{
			Map map = apdat_.map_;
			// The grids are sized from the map, so the loops below index mapchips_ with the same
			// bounds.
			AllocBuildPermissions();
			buildNo_ = -1;
			buildRoadStartX_ = buildRoadStartY_ = -1;
			for (int y = 0; y < buildPermissions_.Length; y++)
			{
				for (int x = 0; x < buildPermissions_[y].Length; x++)
				{
					MapChip mc = map.mapchips_[y][x];
					// A cell is allowed only if it holds a model of non-zero type that allows
					// destruction and lies in territory whose state_ is 2.
					bool ok = mc != null && mc.GetModel() != null && mc.GetModelType() != 0 && mc.GetModel().CheckDestruction() && mc.GetTerritoryData().state_ == 2;
					buildPermissions_[y][x] = buildAreaPermissions_[y][x] = ok;
					buildPerInfo_[y][x] = ok ? BUILDINFO_OK : BUILDINFO_NG;
				}
			}
			ChangeState(STATE_DESTRUCT);
		}

		public void UpdateBuildPermissions()
		{
			UpdateBuildPermissions(null);
		}

		/// <summary>buildNo_ を buildFrame_ で各マスに建てられるか（buildAreaPermissions_ は基点のマスだけの判定）.</summary>
		public void UpdateBuildPermissions(MapChip replace)
		{
			AllocBuildPermissions();
			for (int y = 0; y < buildPermissions_.Length; y++)
			{
				for (int x = 0; x < buildPermissions_[y].Length; x++)
				{
					// GetBuildPossible is called twice per cell. The second call passes true and
					// fills the base-cell-only grid.
					buildPerInfo_[y][x] = GetBuildPossible(buildNo_, x, y, replace);
					buildPermissions_[y][x] = buildPerInfo_[y][x] == BUILDINFO_OK;
					buildAreaPermissions_[y][x] = GetBuildPossible(buildNo_, x, y, replace, true) == BUILDINFO_OK;
				}
			}
		}

		void AllocBuildPermissions()
		{
			int h = apdat_.map_.GetHeightNum();
			int w = apdat_.map_.GetWidthNum();
			// The grids are reallocated only when the map size changes. Otherwise the old contents
			// remain until callers overwrite every cell.
			if (buildPermissions_ == null || buildPermissions_.Length != h || buildPermissions_[0].Length != w)
			{
				buildPermissions_ = JTool.MakeArray<bool[][]>(h, w);
				buildPerInfo_ = JTool.MakeArray<int[][]>(h, w);
				buildAreaPermissions_ = JTool.MakeArray<bool[][]>(h, w);
			}
		}

		/// <summary>resource の seb（resChip_ の何番目かで SEB 番号 = 番号*1000 + seb）を layer 以降の層で z リストに入れる.</summary>
		public void DrawLayout(MapChip mc, ResourceManager resource, int zlistBits, int x, int y, int seb, int frame, int flag, int layer, int alpha)
		{
			// resource must be an element of resChip_. Its index is the bank, so bank 2 with seb
			// 15 gives id 2015.
			int bank = System.Array.IndexOf(apdat_.resChip_, resource);
			// The layer goes in the high 16 bits and the seb's layer count in the low bits; layer
			// 3 with 4 layers gives 0x30004.
			InsertGameObjectLayer(zlistBits, 2, -1, mc.GetDepth(), bank * 1000 + seb, frame, x, y, flag, (layer << 16) | resource.seb[seb].GetLayersNum(), alpha);
		}
	}
}
