/*
 * Runs one frame of the game form's update. It refreshes view sizes, clears per-frame script
 * arguments and advances frame counters, then drives whichever state_ is active: cursor catch and
 * territory animations, the main simulation, or the world-map lord-opening sequence. In states 0
 * and 7 it runs queued scripts, popup buffers, delay events, condition checks and time progress,
 * then does the Control and Update passes over humans and buildings. Several branches return
 * early, so later steps run only when earlier ones let them. Calls that reach the end also read
 * input through Key() and rebuild flagged buildings' around-influence.
 */
using java.lang;
using java.util;

using game;
using main;
using kairo.common.cfg;
using data;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.util;

namespace form {

public partial class GameForm : MyFormBase
{
  /// <summary>
  /// Returns true to keep running and false when another form is on top; otherwise the result of
  /// Key() is returned when that runs. frameCount 0 marks the first sub-frame, and some steps (Key,
  /// seb animation frames, debug keys) run only then.
  /// </summary>
  bool _update(int frameCount, bool skip)
  {
		// View and world-view sizes are recomputed on every call, so a change in game size takes
		// effect on the next frame; the world view also leaves 94 pixels at the bottom.
		VIEW_W = (view_.GetGameWidth() - VIEW_X);
		VIEW_H = (view_.GetGameHeight() - VIEW_Y);

		AppData.WORLDVIEW_W = (view_.GetGameWidth() - AppData.WORLDVIEW_X);
		AppData.WORLDVIEW_H = (view_.GetGameHeight() - AppData.WORLDVIEW_Y - 94);

    // errLine_ is overwritten as the method progresses, so after an exception it tells how far
    // this frame got.
    errLine_ = 1;
		// Script argument fields are reset to -1 or null each frame, so values set by one frame's
		// scripts do not leak into the next.
		apdat_.scriptArgCharacter_ = -1;
		apdat_.scriptArgMapChip_ = null;
		apdat_.scriptArgVisitMoney_ = -1;
		apdat_.scriptArgVisitSatisfaction_ = -1;

    errLine_ = 2;
		// While a dialog is open nothing else is updated, including frame counters.
		if (dialog_ != null) {
			return true;
		}
		if (frameCount > 0) {
			if (formMan_.GetTopForm() != this) {
				return false;
			}
		}

    errLine_ = 5;
		// Integer division of save_.ints[8] by 3600; for example 7300 gives 2. It is compared with
		// DelayEvent.hour_ below.
		int hour = apdat_.save_.ints[8] / 3600;

		// The modulo wraps the counter before it overflows: at int.MaxValue - 1, adding 1 gives
		// int.MaxValue, which becomes 0. frame_ is advanced here, before any state block reads it.
		frame_ = (frame_ + 1) % int.MaxValue;
		apdat_.save_.ints[23] = ((apdat_.save_.ints[23] + 1) % int.MaxValue);
		if (focus_ != null) {
			// Focus is dropped when the human's state_ is 4 or 1 or when it is no longer in
			// allHumans_.
			if (focus_.state_ == 4 || focus_.state_ == 1 || apdat_.allHumans_.IndexOf(focus_) == -1) {
				focus_ = null;
			}
		}

	// Catch animation: over catchFrame_ 0 to 5 the cursor eases from catchStartCursor toward the
	// caught human, or the map chip when no human is held. Once catchFrame_ reaches 6, state 5
	// returns to 0 or build tracking ends.
	if (state_ == 5 || isBuildTrack_) {
		int endX, endY;
		if (catchHuman_ != null) {
			endX = (int)catchHuman_.x_;
			endY = (int)catchHuman_.y_ - STATE_WORLD_ANIMAL - catchHuman_.h_ - catchHuman_.GetHeight();
		} else {
			endX = catchMapChip_.GetDrawX() + 30;
			endY = catchMapChip_.GetDrawY() + 15;
		}
		endX = Graph.Easing(catchStartCursorX_, endX, 5, catchFrame_, 0);
		endY = Graph.Easing(catchStartCursorY_, endY, 5, catchFrame_, 0);
		
		SetCursor(endX, endY);
		cursorHideWait_ = 40;

		if ((++catchFrame_) >= 6) {
			if (state_ == 5) {
				ChangeState(0);
			} else {
				isBuildTrack_ = false;
			}
		}
	}
	// While build tracking is active the rest of the frame is skipped, including input.
	if (isBuildTrack_) {
		return true;
	}
	
	// The cursor eases toward the territory's center chip for the first five catch frames;
	// territory id 2 aims 60 pixels further right. The capture itself waits until frame_ reaches
	// 30.
	if (state_ == STATE_CAPTURE) {
		data.TerritoryData tTerritory = captureTerritory_;
		game.MapChip tCenter = apdat_.map_.mapchips_[tTerritory.center_[1]][tTerritory.center_[0]];

		if ((++catchFrame_) < 6) {
			int endX = tCenter.GetDrawX() + 30;
			int endY = tCenter.GetDrawY() + 15;
			if (tTerritory.id_ == 2) {
				endX += 60;
			}

			endX = Graph.Easing(catchStartCursorX_, endX, 5, catchFrame_, 0);
			endY = Graph.Easing(catchStartCursorY_, endY, 5, catchFrame_, 0);
			
			SetCursor(endX, endY);
			cursorHideWait_ = 40;
		}
        if (frame_ >= 30) {
            tTerritory.capture_ = true;
			apdat_.ExecEvent(133, tTerritory.name_, null);
			ChangeState(0);
        }
	}

	if (state_ == STATE_TERRITORY_ENABLE) {
		if ((++catchFrame_) < 6) {
			// The target chip is fixed relative to the current view: two rows below mcViewTop_ and
			// three columns left of mcViewLeft_.
			game.MapChip center = apdat_.map_.mapchips_[apdat_.map_.mcViewTop_ + 2][apdat_.map_.mcViewLeft_ - 3];
			int endX = center.GetDrawX() + 30;
			int endY = center.GetDrawY() + 15;

			endX = Graph.Easing(catchStartCursorX_, endX, 5, catchFrame_, 0);
		  	endY = Graph.Easing(catchStartCursorY_, endY, 5, catchFrame_, 0);
		
		  	SetCursor(endX, endY);
			cursorHideWait_ = 40;
		}
        // At frame 20 bit 128 is set in save_.ints[STATE_CAPTURE] and territory search and
        // offscreen are refreshed; the event and the return to state 0 follow at frame 40.
        if (frame_ == 20) {
			apdat_.save_.ints[STATE_CAPTURE] |= 128;
			apdat_.map_.UpdateFindTerritory();
			ResetOffscreen();
        }
        if (frame_ >= 40) {
			apdat_.ExecEvent(168, null, null);
			ChangeState(0);
        }
	}
	
	// Humans in humans_[0] that still hold script 23 get an extra Update(-1) each frame, and the
	// state returns to 0 only once none of them hold it.
	if (state_ == STATE_JOIN) {
		bool allJoined = true;
		for (int i = 0; i < apdat_.humans_[0].elementCount; i++) {
			game.Human human = (game.Human)apdat_.humans_[0].elementData[i];
			int handle = human.SearchScript(23);
			if (handle != -1) {
				human.Update(-1);
				allJoined = false;
			}
		}
		if (allJoined) {
			ChangeState(0);
		}
	}

	// The casket sequence runs in three modes, each resetting frame_ to 0 when it hands off. The
	// last mode destroys casket_ and clears the around-buildings cache.
	if (state_ == STATE_CASKET) {
		if (casketMode_ == 0) {
			if (frame_ == STATE_WORLD_ANIMAL) {
				casketMode_ = 1;
				frame_ = 0;
			}
		} else if (casketMode_ == 1) {
			// Each time frame_ reaches 18 it is put back to 17, so this mode waits there. The step
			// at 25 runs only after frame_ is set beyond 18.
			if (frame_ == 18) {
				frame_ = 17;
			}
          	if (frame_ >= 25) {
				casketMode_ = 2;
				frame_ = 0;
			}
		} else if (casketMode_ == 2) {
          	if (frame_ >= 20) {
				apdat_.map_.Destruct(casket_);
				ChangeState(0);
				apdat_.map_.ClearAroundBuildingsCache();
			}
		}
	}

    apdat_.UpdateEffect();
    apdat_.UpdateEffect3D();
    
    // Territory opening: at frame 4 an effect is added on every chip of territory_, and at frame
    // STATE_WORLD_ANIMAL each chip is processed. At frame 19 or later the event and territory
    // script run and the state returns to 0.
    if (state_ == 6) {
		if (frame_ == 4) {
			for (int i = 0; i < territory_.mapchips_.Size(); i ++) {
				game.MapChip m = (game.MapChip)territory_.mapchips_.ElementAt(i);
				apdat_.AddEffectTerritory(m.drawX_, m.drawY_, m.GetAltitudeHeight());
			}
		}
		if (frame_ == STATE_WORLD_ANIMAL) {
			for (int i = 0; i < territory_.mapchips_.Size(); i ++) {
				game.MapChip m = (game.MapChip)territory_.mapchips_.ElementAt(i);

				data.ChipModel cm = m.GetModel();
	
				// Chips with model 51 are destroyed unless their ground model passes Check(16).
				// Either way they skip the building handling below.
				if (m.GetModelId() == 51) {
					if (apdat_.chipModels_[m.groundModel_].Check(16) == false) {
						apdat_.map_.Destruct(m);
					}
					continue;
				}

				if (m.Check(4096) == false) {
					continue;
				}
				// The chip's coordinates are read before Destruct, and building 105 is then built
				// in the same cell.
				if (m.Check(262144)) {
					int tx = m.xi_;
					int ty = m.yi_;
					apdat_.map_.Destruct(m);
					apdat_.map_.Build(105, tx, ty, true);
					continue;
				}

				game.Building b = m.GetBuilding();
				apdat_.map_.modelTable_[b.model_.id_].AddElement(b);
				apdat_.map_.modelTypeTable_[b.model_.type_].AddElement(b);
				if (b != null && b.model_.type_ == STATE_WORLD_ANIMAL) {
					// When save_.ints[49] becomes 1, a 40-frame countdown starts in
					// save_.ints[50], which the main state later consumes.
					apdat_.save_.ints[49]++;
					if (apdat_.save_.ints[49] == 1) {
						apdat_.save_.ints[50] = 40;
					}
				}
				if (b != null && b.model_.Check(2048)) {
					if (b.model_.state_ == 0) {
						cm.ChangeState(1);
						if (cm.new_) {
							cm.new_ = false;
						}
						if (cm.type_ == 8 && !apdat_.CheckAlreadyEvent(148)) {
							apdat_.ExecEvent(148, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
						}
						if (cm.type_ == 9 && !apdat_.CheckAlreadyEvent(149)) {
							apdat_.ExecEvent(149, cm.name_ + "\t" + apdat_.itemData_[cm.data_[0]].name_);
						}
					}
				}
			}

			// Route costs are refreshed over territory_.rect_ once, after all chips in the loop
			// have changed.
			apdat_.map_.UpdateNeighborRouteCost(
				territory_.rect_[0],
				territory_.rect_[1],
				territory_.rect_[2],
				territory_.rect_[3]);
		}
		if (frame_ == STATE_WORLD_ANIMAL) {
			apdat_.map_.UpdateFindTerritory();
		}
        if (frame_ >= 19) {
			apdat_.map_.ClearAroundBuildingsCache();
			// Exceptions from event 110 are swallowed so the territory script and the state change
			// still run.
			try {
				apdat_.ExecEvent(110, territory_.name_);
			} catch (System.Exception) {}
			apdat_.ExecuteScript(territory_.execsScript_, true, null, null, 0);
			ChangeState(0);
			apdat_.map_.UpdateEntrance();
        }
    }
    if (state_ == 7) {
		worldFocusFrame_++;
    }
	
	if (state_ == 0 || state_ == 7) {
		errLine_ = STATE_WORLD_ANIMAL;
		// A pending script takes the whole frame: after Script() the method returns before any
		// simulation or input.
		if (script_.elementCount > 0) {
			Script();
			return true;
		} else {
			// At most one buffered popup script is run per frame, and only when no popup message
			// is showing. Entry q holds the script, a boxed category and a text. The script's
			// second argument is true only when the text is empty; otherwise the text is shown as
			// a popup.
			if (apdat_.popupMessages_.elementCount == 0) {
				if (apdat_.popupScriptBuffer_.elementCount > 0) {
					object[] q = (object[])apdat_.popupScriptBuffer_.elementData[0];
					apdat_.popupScriptBuffer_.RemoveElementAt(0);

					string text = (string)q[2];
					apdat_.ExecuteScript((int[])q[0], StringEx.Length(text) == 0, null, null);

					if (StringEx.Length(text) > 0) {
						int ctg = ((JInteger)q[1]).IntValue();
						apdat_.AddPopupMessage(ctg, text);
					}
				}
			}
		}
		// Delay events with an hour_ other than -1 wait until hour equals it; hour_ is then set to
		// -1 so later frames only count down wait_. A finished event is removed and i and size are
		// decremented so the next element is not skipped.
		for (int i = 0, size = apdat_.delayEvents_.elementCount; i < size; i ++) {
			game.DelayEvent delay = (game.DelayEvent)apdat_.delayEvents_.elementData[i];
			if (delay.hour_ != -1) {
				if (hour == delay.hour_) {
					delay.hour_ = -1;
				} else {
					continue;
				}
			}
			if (--delay.wait_ <= 0) {
				apdat_.delayEvents_.RemoveElementAt(i);
				i--;
				size--;
				// The event's rideChara_ is stored in save_.ints[STATE_CASKET] before its script
				// runs, the same way the talker is set before the win script further down.
				apdat_.save_.ints[STATE_CASKET] = delay.rideChara_;
				apdat_.ExecuteScript(apdat_.GetDelayScript(delay.delayId_), true, delay.args_, delay.argi_, delay.line_);
			}
		}
		
      	errLine_ = STATE_CASKET;
		apdat_.checkScriptIndex_[1] = 0;
		// Group 1 of checkScriptData_ is checked in full each frame, stopping as soon as a popup
		// message or buffered popup script is pending.
		foreach (data.BaseData bd in apdat_.checkScriptData_[1]) {
			if (apdat_.popupMessages_.elementCount > 0 ||
				apdat_.popupScriptBuffer_.elementCount > 0) {
				break;
			}
			if (bd.CheckNotFind()) {
				bd.CheckTerm();
			}
		}
		if (apdat_.checkScriptWait_ > 0) {
			apdat_.checkScriptWait_--;
		} else {
			// Groups from index 2 are scanned with persistent indexes that are not reset here, so
			// each pass resumes where the last stopped. The entry whose CheckTerm succeeds keeps
			// its index and is checked first next time; the pass then waits 40 plus
			// AppData.Random(40) frames.
			int[] index = apdat_.checkScriptIndex_;
			bool found = false;
			for (int i = 2; i < apdat_.checkScriptData_.Length && !found; i++) {
				data.BaseData[] tdata = apdat_.checkScriptData_[i];
				while (index[i] < tdata.Length) {
					data.BaseData bd = tdata[index[i]];

					if (bd.CheckNotFind()) {
						if (bd.CheckTerm()) {
							apdat_.checkScriptWait_ = 40 + AppData.Random(40);
							found = true;
							break;
						}
					}
					index[i] ++;
				}
			}
		}
	
		if (frameCount == 0) {
			apdat_.resCom_.seb[STATE_WORLD_ANIMAL].Frame();
			apdat_.resCom_.seb[STATE_CAPTURE].Frame();
			if (Config.DEBUG_MONEYUP) {
				if (canvas_.CheckKeyRepeat(2048)) {
					apdat_.save_.lngs[0] += 100000;
				}
			}
		}
		
		if (!apdat_.CheckAlreadyEvent(139)) {
			if (apdat_.Check(32)) {
				apdat_.ExecEvent(139);
			}
		}
		if (apdat_.eventNum_[145] == 0) {
			bool exist = false;
			for (int i = 0; i < apdat_.characters_.Length; i ++) {
				if (apdat_.characters_[i].type_ != 0) {
					continue;
				}
				if (apdat_.characters_[i].state_ != 1) {
					continue;
				}
				exist = true;
				break;
			}
			if (exist) {
				// Counts frames while any character of type 0 is in state 1. After 200 such frames
				// event 145 fires.
				if ((apdat_.save_.ints[32] += 1) >= 200) {
					apdat_.ExecEvent(145);
				}
			}
		}
		if (!apdat_.CheckAlreadyEvent(161)) {
			// Only the first item of category 4 with stock above 0 is reported.
			for (int i = 0; i < apdat_.itemData_.Length; i ++) {
				if (apdat_.itemData_[i].category_ != 4) {
					continue;
				}
				if (apdat_.itemData_[i].stock_ <= 0) {
					continue;
				}
				apdat_.ExecEvent(161, apdat_.itemData_[i].name_);
				break;
			}
		}
		// Fireworks are walked from last to first, so RemoveElementAt does not shift unvisited
		// entries. Type 0 expires after q[1] passes q[2] plus twice seb[43]'s max frame. Type 1
		// pays 10 money with an effect at cell q[4], q[5] once q[1] reaches q[2].
		for (int i = apdat_.fireworks_.elementCount - 1; i >= 0; i--) {
			int[] q = (int[])apdat_.fireworks_.elementData[i];
			if (q[0] == 0) {
				if ((++ q[1]) >= q[2] + apdat_.resGame_.seb[43].GetMaxFrame() * 2) {
					apdat_.fireworks_.RemoveElementAt(i);
				}
			} else if (q[0] == 1) {
				if ((++ q[1]) >= q[2]) {
					int money = 10;
					apdat_.AddMoney(money, 2);
					int[] loc = apdat_.map_.GetCellLocation(q[4], q[5]);
					apdat_.AddEffectSurplus(loc[0], loc[1], q[4], q[5] - q[6] - 20, money);
					apdat_.fireworks_.RemoveElementAt(i);
				}
			}
		}
        if (apdat_.save_.ints[50] > 0) {
			apdat_.save_.ints[50]--;
        	// When the 40-frame countdown ends, the first building of type STATE_WORLD_ANIMAL gets
        	// a speech bubble and event 152 fires. With no such building, eventNum_[152] is reset
        	// to 0.
        	if (apdat_.save_.ints[50] <= 0) {
				if (apdat_.map_.modelTypeTable_[STATE_WORLD_ANIMAL].Size() > 0) {
					game.Building b = (game.Building)apdat_.map_.modelTypeTable_[STATE_WORLD_ANIMAL].ElementAt(0);
	                b.SetFukidashi(8, 40);

					apdat_.ExecEvent(152);
				} else {
					apdat_.eventNum_[152] = 0;
				}
			}
		}
		if (apdat_.lordEvents_.elementCount > 0) {
			// Queued lord events fire one at a time. A wait of 2000 frames starts only while fewer
			// than two lords are both in state 1 and passing Check(1); with two or more the queue
			// holds.
			if (apdat_.lordEventWait_ > 0) {
				if ((--apdat_.lordEventWait_) <= 0) {
					int eventId = ((JInteger)apdat_.lordEvents_.elementData[0]).IntValue();
					apdat_.lordEvents_.RemoveElementAt(0);

					apdat_.ExecEvent(eventId);
				}
			} else {
				int allyCount = 0;
				for (int i = 0; i < apdat_.lordData_.Length; i ++) {
					data.LordData lord = apdat_.lordData_[i];
					if (lord.state_ != 1) {
						continue;
					}
					if (lord.Check(1) == false) {
						continue;
					}
					allyCount ++;
				}
				if (allyCount < 2) {
					apdat_.lordEventWait_ = 2000;
				}
			}
		}
		if (!apdat_.CheckAlreadyEvent(176)) {
			// Event 176 fires once every type-1 lord other than lordGeneral_ is in state 2. It
			// also packs save_.ints[5], [6] and [7] into save_.ints[56].
			bool flag = true;
			for (int i = 0; i < apdat_.lordData_.Length; i ++) {
				if (apdat_.lordData_[i].type_ != 1) {
					continue;
				}
				if (apdat_.lordData_[i] != apdat_.lordGeneral_) {
					if (apdat_.lordData_[i].state_ != 2) {
						flag = false;
						break;
					}
				}
			}
			if (flag) {
				apdat_.save_.ints[56] = apdat_.save_.ints[5] * STATE_JOIN * 4 + apdat_.save_.ints[6] * 4 + apdat_.save_.ints[7];
				apdat_.ExecEvent(176, YEN(50000), new int[] { 50000 });
			}
		}
		
		
		// The same timeSpeed is passed to ProgressTime and used in the end-of-day look-ahead tests
		// below, where save_.ints[8] plus 240 reaching 86400 marks the last step of the day.
		int timeSpeed = 240;
		
        ProgressTime(timeSpeed, frameCount);
		
	  	errLine_ = STATE_TERRITORY_ENABLE;
	  	if (Config.TRIAL_VERSION) {
			int y = apdat_.save_.ints[5];
			int m = apdat_.save_.ints[6];
			int d = apdat_.save_.ints[7];
			int t = apdat_.save_.ints[8];
			// With Config.TRIAL_VERSION set, play stops after year 1 month 2 day 3. Three talk
			// forms are pushed and the last becomes dialog_, which halts later updates through the
			// check at the top.
			if (y > 1 || (y == 1 && m > 2) || (y == 1 && m == 2 && d == 3 && t + timeSpeed >= 86400)) {
				base.Push(SubForm.MakeTalkForm(0, "おつかれさまでした。\nここでLite版は終了となります", null));
				base.Push(SubForm.MakeTalkForm(0, "なお製品版では年数制限なく心ゆくまでゲームが遊べ、天下統一を目指せます。", null));
				base.Push(SubForm.MakeTalkForm(0, "このあと正式版のサイトにアクセスすることが出来ます。", null));
				dialog_ = SubForm.MakeTalkForm(0, "それではまた会いましょう。", null);
				dialog_.dialogId_ = DLGID_TESTLIMIT;
				return base.Push(dialog_);
			}
		}
		
		// A one-time event on year 15, month 2, day 3: save_.ints[STATE_TERRITORY_ENABLE] is set
		// so it cannot repeat, the system save is written, and a SubForm is pushed.
		if (apdat_.save_.ints[STATE_TERRITORY_ENABLE] == 0 &&
		    apdat_.save_.ints[5] == 15 &&
		    apdat_.save_.ints[6] == 2 &&
		    apdat_.save_.ints[7] == 3 &&
		    apdat_.save_.ints[8] + timeSpeed >= 86400) {
		    
			apdat_.save_.ints[STATE_TERRITORY_ENABLE] = 1;
			apdat_.sysSave_.ints[STATE_CAPTURE] = 1;
			apdat_.SaveSystem();
			
			apdat_.ExecEvent(101, apdat_.save_.strs[0] + "\t" + 16, null);
			return base.Push(new SubForm(STATE_CASKET));
		}

      	errLine_ = 15;
		
		if (apdat_.save_.ints[53] > 0) {
			// The countdown is clamped at 0; for example 100 - 240 becomes 0, which shows the
			// ready message in the same frame.
			apdat_.save_.ints[53] = AppData.ClampMin(apdat_.save_.ints[53] - timeSpeed, 0);
			if (apdat_.save_.ints[53] <= 0) {
				apdat_.AddPopupMessage(0, "合戦演習場の準備が出来ました");
			}
		}

		// When the form is not Active(), humans and buildings are not updated.
		if (Active() == false) {
			return true;
		}
		
		AppearTraveler();

      	game.Human human = null;
      	Vector sleeper = null;
		int humanIndex = -1;
		try {
			humanIndex = apdat_.allHumans_.elementCount - 1;
			// Humans are controlled from last to first. An exception ends the whole pass for this
			// frame, and only the human that threw is removed (if Check(2) holds) or stripped of
			// house, workshop, queue and script.
			for ( ; humanIndex >= 0; humanIndex--) {
		      	human = (game.Human)apdat_.allHumans_.elementData[humanIndex];
	
		      	human.Control(humanIndex);
			}
		} catch (System.Exception ee) {
			if (Config.PRINT) {
				Log.Info(ee);
				apdat_.AddErrorLog("human.control[" + humanIndex + "]でｴﾗｰが発生");
				apdat_.AddErrorLog(
					"" + human.characterIndex_ + ":" +
					human.GetCharacter().name_ +
					":state=" + human.state_ +
					(human.GetFirstScript() != null ? ":scr=" : "") +
					(human.GetFirstScript() != null ? human.GetFirstScript()[0].ToString() : "")
					);
			}
			if (human.Check(2)) {
				apdat_.RemoveHuman(human);
			} else {
				if (human.house_ != null && human.house_.human_ == human) {
					human.house_ = null;
				}
				human.SetWorkshop(null);
				human.ClearQueue();
				human.ClearScript();
				human.Check(0);
			}
		}
      	errLine_ = 134;
		try {
			humanIndex = apdat_.allHumans_.elementCount - 1;
			for ( ; humanIndex >= 0; humanIndex--) {
		      	human = (game.Human)apdat_.allHumans_.elementData[humanIndex];
	
		      	// Humans whose Update returns false are collected and removed after the pass, so
		      	// allHumans_ is not changed while it is being walked. The others record their
		      	// position.
		      	bool alive = human.Update(-1);
		      	if (alive == false) {
			        if (sleeper == null) {
				      	sleeper = new Vector();
			        }
			        sleeper.AddElement(human);
		      	} else {
			      	human.RecordPosition();
		      	}
			}
		} catch (System.Exception ee) {
			if (Config.PRINT) {
				Log.Info(ee);
				apdat_.AddErrorLog("human.update[" + humanIndex + "]でｴﾗｰが発生");
				apdat_.AddErrorLog(
					"" + human.characterIndex_ + ":" +
					human.GetCharacter().name_ +
					":state=" + human.state_ +
					(human.GetFirstScript() != null ? ":scr=" : "") +
					(human.GetFirstScript() != null ? human.GetFirstScript()[0].ToString() : "")
					);
			}
			if (human.Check(2)) {
				apdat_.RemoveHuman(human);
			} else {
				if (human.house_ != null && human.house_.human_ == human) {
					human.house_ = null;
				}
				human.SetWorkshop(null);
				human.ClearQueue();
				human.ClearScript();
				human.Check(0);
			}
		}
      	errLine_ = 135;
		if (sleeper != null) {
			for (humanIndex = 0; humanIndex < sleeper.Size(); humanIndex ++) {
				// Each removal has its own try, so one failing removal does not stop the rest.
				try {
					apdat_.RemoveHuman((game.Human)sleeper.ElementAt(humanIndex));
				} catch (System.Exception) {}
			}
		}

      	errLine_ = 22;
		bool updateAroundBuildingsCache = false;
		// map_.update_ is held false while buildings update and set back to true afterwards.
		apdat_.map_.update_ = false;

		// A building that throws is dropped from updateBuildings_. Decrementing i rechecks the
		// element that moved into its slot.
		for (int i = 0; i < apdat_.map_.updateBuildings_.Size(); i ++) {
			try {
				game.Building building = (game.Building)apdat_.map_.updateBuildings_.ElementAt(i);
				bool changed = building.Update();
				if (changed) {
					updateAroundBuildingsCache = true;
			    }
			} catch (System.Exception) {
				apdat_.map_.updateBuildings_.RemoveElementAt(i);
				i --;
			}
		}
		apdat_.map_.update_ = true;
		// The cache and offscreen are rebuilt once, only if at least one building reported a
		// change.
		if (updateAroundBuildingsCache) {
			apdat_.map_.ClearAroundBuildingsCache();
			ResetOffscreen();
		}
		
		apdat_.UpdatePopupMessage();
	} else if (state_ == 1) {
		if (buildEffectWait_ > 0) {
			buildEffectWait_--;
		}
	} else if (state_ == 8) {
		int endX = worldEndCursor_[0];
		int endY = worldEndCursor_[1];
		
		// Casket counters in slot 2 advance only for entries whose slot-1 state is neither 0 nor
		// -1.
		for (int i = 0; i < worldOpenCasket_.Length; i ++) {
			if (worldOpenCasket_[i][1] == 0 ||
				worldOpenCasket_[i][1] == -1) {
				continue;
			}
			worldOpenCasket_[i][2] ++;
		}
		if (worldOpenMode_ == 0) {
			// The cursor eases over frames 5 to 15; smoke is added on frames 1, 5, 9 and so on up
			// to 25, with an explosion at 40. After that the sequence goes to mode 1 at frame 50
			// if there are no caskets, otherwise to mode 2 at frame 60.
			if (frame_ >= 5 && frame_ <= 15) {
				SetCursor(
						Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_ - 5, 0),
						Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_ - 5, 0));
				if (frame_ == 15) {
					worldFocusId_ = openLord_.id_;
				}
			}
			
			if (frame_ <= 25) {
				if (frame_ % 4 == 1) {
					apdat_.AddEffectWorldSmoke(endX - 5 + AppData.Random(10), endY, 5 + AppData.Random(6));
				}
			}
			if (frame_ == 40) {
				apdat_.AddEffectWorldExplosion(endX, endY, 0);
			}
			
			if (frame_ == 41) {
				for (int i = 0; i < worldOpenCasket_.Length; i ++) {
					worldOpenCasket_[i][1] = 1;
					worldOpenCasket_[i][2] = 0;
				}
			}
			if (frame_ == 50 && worldOpenCasket_.Length == 0) {
				worldOpenMode_ = 1;
				frame_ = 0;
			}
			if (frame_ == 60) {
				if (worldOpenCasket_.Length > 0) {
					worldOpenMode_ = 2;
					frame_ = 0;
				}
			}
		} else if (worldOpenMode_ == 1) {
			// For a type-1 lord, roads are redrawn at frame 10. At frame 25 the reward is paid,
			// unclaimed win items and lordless characters still in state 0 are queued as popup
			// scripts, the customer appears, and lord powers are recomputed.
			if (openLord_.type_ == 1) {
				if (frame_ == 10) {
					apdat_.WorldMapRoadUpdate();
					ResetOffscreenWorld();
				}
				if (frame_ == 25) {
					int reward = openLord_.GetRewardMoney();
					apdat_.ExecEvent(126, openLord_.fname_);
					apdat_.ExecEvent(153, YEN(reward), new int[] { reward } );
				
					ChangeState(7);
					for (int i = 0; i < openLord_.winItems_.Length; i ++) {
						if (openLord_.CheckGetWinItem(i)) {
							continue;
						}
						apdat_.AddPopupScriptBuffer(new int[] {
							9, openLord_.winItems_[i][0] },
							-1, null);
					}
					for (int i = 0; i < openLord_.lordlessChara_.Length; i ++) {
						data.Character chara = apdat_.characters_[openLord_.lordlessChara_[i]];
						if (chara.state_ != 0) {
							continue;
						}
						apdat_.AddPopupScriptBuffer(new int[] { STATE_WORLD_ANIMAL, chara.id_ }, -1, null);
					}
					if (openLord_.customer_ != -1) {
						data.Character chara = apdat_.characters_[openLord_.customer_];
						chara.ChangeState(1);
						chara.appearTime_ = 200;
					}
					for (int i = 0; i < apdat_.lordData_.Length; i ++) {
						data.LordData lord = apdat_.lordData_[i];
						lord.UpdatePower();
					}
					apdat_.UpdateLordSoldierRatio();
				}
			}
			if (openLord_.type_ == 4) {
				ChangeState(7);
				for (int i = 0; i < openLord_.winItems_.Length; i ++) {
					if (openLord_.CheckGetWinItem(i)) {
						continue;
					}
					apdat_.AddPopupScriptBuffer(new int[] {
						9, openLord_.winItems_[i][0] },
						-1, null);
				}
				for (int i = 0; i < openLord_.lordlessChara_.Length; i ++) {
					data.Character chara = apdat_.characters_[openLord_.lordlessChara_[i]];
					if (chara.state_ != 0) {
						continue;
					}
					apdat_.AddPopupScriptBuffer(new int[] { STATE_WORLD_ANIMAL, chara.id_ }, -1, null);
				}
				if (openLord_.customer_ != -1) {
					data.Character chara = apdat_.characters_[openLord_.customer_];
					chara.ChangeState(1);
					chara.appearTime_ = 200;
				}
			}
			if (openLord_.type_ == 5) {
				bool flag = true;
				// The loop stops after the first item passing Check(256). The flag stays true only
				// if that item has no stock and no village character has it in equip_[2].
				for (int i = 0; i < apdat_.itemData_.Length; i ++) {
					data.ItemData tItem = apdat_.itemData_[i];
					if (!tItem.Check(256)) {
						continue;
					}
					if (tItem.stock_ > 0) {
						flag = false;
					}
					for (int j = 0; j < apdat_.characters_.Length; j ++) {
						if (!apdat_.characters_[j].CheckVillage()) {
							continue;
						}
						if (apdat_.characters_[j].equip_[2] != tItem.id_) {
							continue;
						}
						flag = false;
						break;
					}
					break;
				}
				if (flag) {
					apdat_.ExecEvent(177);
				} else {
					apdat_.ExecEvent(178, YEN(50000), new int[] { 50000 });
				}
				ChangeState(7);
			}
		} else if (worldOpenMode_ == 2) {
			if (frame_ == 5) {
				worldOpenCasket_[worldOpenCasketIndex_][1] = 2;
				worldOpenCasket_[worldOpenCasketIndex_][2] = 0;
			}
			if (frame_ == 15) {
				worldOpenMode_ = 3;
				frame_ = 0;
			}
		} else if (worldOpenMode_ == 3) {
			// As in the casket state, frame 18 is put back to 17, so the step at 21 and the next
			// casket at 25 run only after frame_ is set beyond 18.
			if (frame_ == 18) {
				frame_ = 17;
			}
			if (frame_ == 21) {
				worldOpenCasket_[worldOpenCasketIndex_][1] = 3;
				worldOpenCasket_[worldOpenCasketIndex_][2] = 0;
			}
			if (frame_ == 25) {
				// Caskets open one by one through modes 2 and 3. After the last, all are set to
				// state 4 and mode 4 returns to mode 1 after 20 frames.
				worldOpenCasketIndex_ ++;
				frame_ = 0;
				if (worldOpenCasketIndex_ < worldOpenCasket_.Length ) {
					worldOpenMode_ = 2;
				} else {
					worldOpenMode_ = 4;
					for (int i = 0; i < worldOpenCasket_.Length; i ++) {
						worldOpenCasket_[i][1] = 4;
						worldOpenCasket_[i][2] = 0;
					}
				}
			}
		} else if (worldOpenMode_ == 4) {
			if (frame_ >= 20) {
				worldOpenMode_ = 1;
				frame_ = 0;
			}
			for (int i = 0; i < worldOpenCasket_.Length; i ++) {
				if (worldOpenCasket_[i][1] != 4) {
					continue;
				}
				// The sound plays at most once per frame, when a casket in state 4 reaches counter
				// STATE_WORLD_ANIMAL.
				if (worldOpenCasket_[i][2] == STATE_WORLD_ANIMAL) {
					apdat_.PlaySe(17);
					break;
				}
			}
		}
	} else if (state_ == 9) {
		int endX = worldEndCursor_[0];
		int endY = worldEndCursor_[1];
		
		if (frame_ >= 5 && frame_ <= 15) {
			SetCursor(
					Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_ - 5, 0),
					Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_ - 5, 0));
		}
		if (frame_ == 20) {
			apdat_.AddEffectWorldExplosion(endX, endY, 0);
		}
	} else if (state_ == 10) {
		int endX = worldEndCursor_[0];
		int endY = worldEndCursor_[1];

		if (frame_ >= 5 && frame_ <= 15) {
			SetCursor(
					Graph.Easing(worldBeginCursor_[0], worldEndCursor_[0], 10, frame_ - 5, 0),
					Graph.Easing(worldBeginCursor_[1], worldEndCursor_[1], 10, frame_ - 5, 0));
		}
		if (frame_ == 20) {
			apdat_.AddEffectWorldExplosion(endX, endY, 0);
		}
		if (frame_ == 40) {
			int[][] script = openLord_.GetWinScript();
			apdat_.save_.ints[STATE_CASKET] = openLord_.talker_;

			apdat_.ExecuteScript(script, true, null, null, 0);
			
			data.Character c = null;
			// The character taken is from the last opcode 9 or 15 in the win script. If it has
			// type 3, event 186 fires once and SubForm 47 opens listing it.
			for (int i = 0; i < script.Length; i ++) {
				if (script[i][0] == 9) {
					c = apdat_.characters_[apdat_.itemData_[script[i][1]].equipSpecial_[1]];
				} else if (script[i][0] == 15) {
					c = apdat_.characters_[script[i][1]];
				}
			}
			if (c != null && c.type_ == 3) {
				if (!apdat_.CheckAlreadyEvent(186)) {
					apdat_.ExecEvent(186, c.name_);
				}
				
				SubForm form = new SubForm(47);
				form.list1_ = new int[] { c.id_ };
				base.Push(form);
			}
			
			ChangeState(7);
		}
	}

	bool result = true;
	
	if (frameCount == 0) {
		// Input is read only on the first sub-frame and never in STATE_JOIN, where result stays
		// true.
		if (state_ != STATE_JOIN) {
			result = Key();
		}
	}

	try {
      	// Buildings flagged invalidAroundInfluence_ are refreshed from last to first. The list is
      	// cleared afterwards even if the loop threw partway.
      	for (int iq = apdat_.map_.invalidBuildings_.Size() - 1; iq >= 0; iq--) {
			game.Building iBuilding =
				(game.Building)apdat_.map_.invalidBuildings_.ElementAt(iq);
	
	      	if (iBuilding.invalidAroundInfluence_) {
				iBuilding.UpdateAroundInfluence(true);
	      	}
		}
  	} catch (System.Exception ee) {
		if (Config.PRINT) {
		    Log.Info(ee);
		}
  	}
  	if (apdat_.map_.invalidBuildings_.Size() > 0) {
		apdat_.map_.invalidBuildings_.RemoveAllElements();
	}
  
  	return result;
  }
}

}
