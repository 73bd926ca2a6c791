/*
 * Runs the title screen. Init loads the title resources, applies the saved volume levels, resets
 * character data, prepares the new-game dialog and picks up to three characters to run across a
 * scrolling backdrop. Update moves those fighters and the camera every frame, then handles input
 * in one of two states, the top menu or the save-slot chooser. It starts GameForm either after
 * loading a slot or when the new-game dialog comes back with result 1. Draw paints parallax
 * layers, the z-sorted fighters, the logo and the menu or slot window, and registers touch areas
 * that GetTouchValue and SetTouchValue map back to selMenu_ and selectSaveType_.
 */
using System;
using java.util;
using java.lang;
using main;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.util;
using battle;
using surface;

namespace form
{
	public class TitleForm : MyFormBase
	{
		/// <summary>
		/// Soft-key labels for each state, indexed by state_: the menu row pairs site with exit,
		/// and the save-slot row pairs none with back.
		/// </summary>
		static readonly int[][] softLabels_ = new int[][] {
			new int[] { AppData.SOFT_SITE, AppData.SOFT_SYURYOU },
			new int[] { AppData.SOFT_NONE, AppData.SOFT_MODORU },
		};
		
		/**
		 * 0: タイトル
		 * 1: セーブスロット
		 */
		const int STATE_MENU = 0;
		const int STATE_SAVESLOT = 1;
		/// <summary>
		/// MENU_END is also used as the item count when selMenu_ wraps, so the menu has two
		/// entries, matching the two strings in title.
		/// </summary>
		const int MENU_START = 0;
		const int MENU_RANKING = 1;
		const int MENU_END = 2;
		int state_;
		int selMenu_;
		/// <summary>
		/// Counts the consecutive frames that key bit 2048 has been held. It is reset to 0 on
		/// release, and Update also reads the count at release for the debug reset.
		/// </summary>
		int poundPressCount_ = 0;
		bool star_ = false;
		int selectSaveType_; // 0: 中断, 1: セーブ
		/// <summary>
		/// Save slot index, 0 or 1, added to the AUTO1 or SAVE1 base to reach that slot's sysSave_
		/// entries.
		/// </summary>
		int selectSave_;
		int currentSave_;
		Vector objects_;
		/// <summary>
		/// In trial builds the second menu entry links to the full version instead of opening the
		/// ranking form.
		/// </summary>
		string[] title = new string[]{"スタート", Config.TRIAL_VERSION ? "正式版へ" : "ハイスコア"};
		internal int x_ = 60;
		internal int y_ = 60;
		int logoFrame_;

		/// <summary>
		/// Horizontal camera offset. It only grows and follows the lead fighter, and Draw divides
		/// it to get the parallax layers.
		/// </summary>
		int camX_;
		internal int frame_;
		internal long[] time_;

		SubForm newGameDialog_;
		string ver_;

		public TitleForm()
			: base(1)
		{
		}

		public override string ToString() {
			return "TitleForm:" + state_;
		}

		public override bool Init()
		{
			base.Init();
			canvas_.SetBackground(Graphics.GetColorOfRGB(255, 255, 255));

			// The title resources are kept in apdat_ so Finish can dispose of them when the form
			// closes.
			apdat_.resTitle_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resTitle_.Load(RecordStore.ReadRecord(AppData.RS_RESOURCE, AppData.RSRES_TITLE), 3);
			ChangeState(STATE_MENU);
			selMenu_ = MENU_START;
			selectSave_ = apdat_.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE];
			logoFrame_ = 0;
			currentSave_ = apdat_.sysSave_.ints[AppData.SYSSAVEI_CURRENT_SAVE];
			selectSaveType_ = 1;
			camX_ = 0;

			frame_ = 0;
			SoundPlayer sound = SoundPlayer.GetInstance();
			// Saved levels are scaled by 51, so level 5 gives volume 255; level 0 mutes the
			// channel instead.
			sound.SetVolume(0, apdat_.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL] * 51);
			sound.SetMute(0, apdat_.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL] == 0);
			sound.SetVolume(1, apdat_.sysSave_.ints[AppData.SYSSAVEI_SE_LEVEL] * 51);
			sound.SetMute(1, apdat_.sysSave_.ints[AppData.SYSSAVEI_SE_LEVEL] == 0);
			apdat_.PlayBgm(0);

			poundPressCount_ = 0;
			star_ = false;

			// Character state is reloaded from its source data and reset with NewGame, so the
			// title scene and the new-game dialog start from fresh character data.
			for (int i = 0; i < apdat_.characterSource_.Length; i++) {
				if (apdat_.characterSource_[i] != null) {
					apdat_.characters_[i].Load(apdat_.characterSource_[i]);
				}
			}
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				apdat_.characters_[i].NewGame();
			}
			for (int i = 0; i < apdat_.motionSetData_.Length; i++) {
				if (apdat_.motionSetData_[i] != null) {
					apdat_.motionSetData_[i].NewGame();
				}
			}

			// The player's own character is the first one with FLAG_MAKE set. Its name fills the
			// third text field of the dialog, and its id picks the initial list entry.
			data.Character ownChara = null;
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				if (!apdat_.characters_[i].Check(data.Character.FLAG_MAKE)) {
					continue;
				}
				ownChara = apdat_.characters_[i];
				break;
			}
			newGameDialog_ = new SubForm(35);
			newGameDialog_.textAry_ = new string[] { LT("雪隠れの里") + "\b", LT("服部") + "\b", ownChara.name_ };
			// Only characters marked in takeCharas_ that are not animals can be chosen in the
			// new-game dialog. list1_ holds their indexes.
			Vector chvec = new Vector();
			for (int i = 0; i < apdat_.takeCharas_.Length; i++) {
				if (!apdat_.takeCharas_[i]) {
					continue;
				}
				if (apdat_.characters_[i].type_ == data.Character.TYPE_ANIMAL) {
					continue;
				}
				chvec.AddElement(new JInteger(i));
			}
			newGameDialog_.list1_ = apdat_.IntegerVectorToIntAry(chvec);
			if (chvec.Size() > 0) {
				newGameDialog_.value1_ = AppData.Search(newGameDialog_.list1_, ownChara.id_);
			}

			objects_ = new Vector();
			Vector vec = new Vector();
			// Cast for the title scene: villagers that are initial or recorded as met in the
			// system save, and animals that are recorded with ratioValue_ <= 0.
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				data.Character chara = apdat_.characters_[i];
				bool flag = false;
				if (chara.type_ == data.Character.TYPE_VILLAGER) {
					if (chara.Check(data.Character.FLAG_INIT_VILLAGER)
						|| apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS][i] == 1) {
						flag = true;
					}
				} else if (chara.type_ == data.Character.TYPE_ANIMAL) {
					if (chara.ratioValue_ <= 0
						&& apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS][i] == 1) {
					flag = true;
					}
				}
				if (flag) {
					vec.AddElement(new JInteger(i));
				}
			}
			int[] idxs = apdat_.IntegerVectorToIntAry(vec);
			// Each position is swapped with a random one to shuffle the cast before the first few
			// are taken.
			for (int i = 0; i < idxs.Length; i++) {
				int j = AppData.Random(idxs.Length);
				AppData.ArrayChange(idxs, i, j);
			}
			// Takes at most three characters. With five candidates mlist has 3 entries; with one
			// candidate it has 1.
			int[] mlist = new int[AppData.ClampMax(3, idxs.Length)];
			JSystem.Arraycopy(idxs, 0, mlist, 0, mlist.Length);
			// A bubble sort orders the chosen characters by type_ in ascending order.
			for (int i = 0; i < mlist.Length - 1; i++) {
				for (int j = mlist.Length - 1; j > i; j--) {
					if (apdat_.characters_[mlist[j - 1]].type_ > apdat_.characters_[mlist[j]].type_) {
						AppData.ArrayChange(mlist, j - 1, j);
					}
				}
			}
			// Fighters start staggered. Index 0 goes to x 60, z -8; index 1 to x 80, z -4; index 2
			// to x 30, z 0. Each stays hidden for 10, 13 or 16 frames before it appears.
			apdat_.viewFighters2_ = new FastVector();
			for (int i = 0; i < mlist.Length; i++) {
				Fighter ch = new Fighter(0, mlist[i]);
				apdat_.viewFighters2_.AddElement(ch);
				ch.x_ = 80;
				ch.z_ = -4;
				if (i == 0) {
					ch.z_ -= 4;
					ch.x_ -= 20;
				} else if (i == 2) {
					ch.z_ += 4;
					ch.x_ -= 50;
				}
				ch.ChangeState(Fighter.STATE_HIDE);
				ch.AddCommandWait(10 + i * 3);
				ch.AddCommandState(Fighter.STATE_NORMAL);
				ch.AddCommandAppear();
			}
			
			IApplication app = IApplication.GetCurrentApp();
			// Linear filtering is on unless both sides of the screen exceed 480.
			canvas_.SetLinearFilterEnable(app.GetWidth() <= 480 || !(app.GetHeight() > 480));
			if (Config.TRIAL_VERSION && Config.ADMOB_ENABLE) {
				// When the screen is wider than it is tall, the orientation value moves one step
				// on, modulo 4, before it is stored in the system save.
				int ori = app_.GetOrientation();
				if (app_.GetWidth() > app_.GetHeight()) {
					ori = (ori + 1) % 4;
				}
				apdat_.sysSave_.ints[12] = ori;
			}

			return true;
		}

		public override bool Update()
		{
			base.Update();
			
			// newGameDialog_ is pushed by NewGame and closes with result 1 on confirm. The result
			// is reset to -1 at once, so a later frame cannot start a second game.
			if (newGameDialog_.result_ == 1) {
				newGameDialog_.result_ = -1;
				try {
					for (int i = 0; i < apdat_.characterSource_.Length; i++) {
						if (apdat_.characterSource_[i] != null) {
							apdat_.characters_[i].Load(apdat_.characterSource_[i]);
						}
					}
					// With no selectable character, -1 is passed as the own character id.
					int ownChID = -1;
					if (newGameDialog_.list1_.Length > 0) {
						ownChID = newGameDialog_.list1_[newGameDialog_.value1_];
					}
					apdat_.NewGame(selectSave_, newGameDialog_.textAry_[0], newGameDialog_.textAry_[1], ownChID, newGameDialog_.textAry_[2]);
				} catch (Exception e) {
					apdat_.save_ = null;
					if (Config.PRINT) {
						Log.Info(e);
					}
					apdat_.save_ = null;
					return Push(SubForm.MakeDialog("ゲーム開始に失敗しました"));
				}
				apdat_.frmGame_ = new GameForm();
				return formMan_.ChangeCurrentForm(apdat_.frmGame_);
			}
			
			// The frame counter wraps to 0 rather than overflowing into negative values.
			frame_ = (frame_ + 1) % int.MaxValue;
			logoFrame_ = AppData.ClampMax(logoFrame_ + 1, int.MaxValue - 1);
			
			int prevPressCount = poundPressCount_;
			if (canvas_.CheckKeyState(2048)) {
				poundPressCount_++;
			} else {
				poundPressCount_ = 0;
			}
			// Holding the key for more than 40 frames turns on the star marker. Only Init clears
			// it again.
			if (40 < poundPressCount_) {
				star_ = true;
			}
			
			// At frame 40 every fighter switches to dashing and is sent toward a very distant x at
			// its own depth, so they keep running across the screen.
			if (frame_ == 40) {
				for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++) {
					Fighter ch = (Fighter)apdat_.viewFighters2_.elementData[i];
					ch.maxSpeed_ = 12;
					ch.speed_ = 2;
					ch.flag_ |= Fighter.FLAG_DASH;
					ch.AddCommandMove(int.MaxValue/2, (int)ch.z_);
				}
			}
			
			int maxX = int.MinValue;
			for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++) {
				Fighter ch = (Fighter)apdat_.viewFighters2_.elementData[i];
				ch.Update();
				ch.Move();
				if (maxX < ch.x_) {
					maxX = (int)ch.x_;
				}
			}
			// The camera keeps the front-most fighter at most 120 pixels right of the camX_
			// offset. A fighter at x 300 moves camX_ to 180.
			if (camX_ + 120 < maxX) {
				camX_ = maxX - 120;
			}
			
			if (state_ == STATE_MENU) {
				// Debug builds only: a short press of 1 to 19 frames, detected on release through
				// prevPressCount, clears the download flag and count, empties the resource store,
				// saves the system data and returns to the boot form.
				if (Config.DEBUG_CMD_DEV && poundPressCount_ == 0 && 0 < prevPressCount && prevPressCount < 20 && !Config.PTW) {
					apdat_.sysSave_.ints[AppData.SYSSAVEI_FLAG] = BitUtil.Off(apdat_.sysSave_.ints[AppData.SYSSAVEI_FLAG], AppData.SYSSAVE_FLAG_RES_DOWNLOADED);
					apdat_.sysSave_.ints[AppData.SYSSAVEI_DLCNT] = 0;
					RecordStore rs = null;
					try {
						rs = RecordStore.OpenRecordStore(AppData.RS_RESOURCE);
						rs.RemoveAllRecord();
						apdat_.SaveSystem();
					} catch (Exception e) {
						if (Config.PRINT) {
							Log.Info(e);
						}
					} finally {
						if (rs != null) {
							try {
								rs.CloseRecordStore();
							} catch (Exception e) {
							}
						}
						rs = null;
					}
					return formMan_.ChangeCurrentForm(apdat_.frmBoot_);
				}
				
				apdat_.resCom_.seb[10].Frame();
				if (canvas_.CheckKeyRepeat(65536)) {
					// Adding MENU_END before the modulo keeps the result non-negative: (0 - 1 + 2)
					// % 2 = 1.
					selMenu_ = (selMenu_ - 1 + MENU_END) % MENU_END;
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					selMenu_ = (selMenu_ + 1 + MENU_END) % MENU_END;
				}

				// dialog_ is the exit-confirm dialog pushed below. value1_ tells which request it
				// came from, result_ 0 means the first button, and the reference is cleared
				// whatever the answer.
				if (dialog_ != null) {
					if (dialog_.value1_ == 0 && dialog_.result_ == 0) {
						dialog_ = null;
						return formMan_.RemoveAllForms();
					} else if (dialog_.value1_ == 1 && dialog_.result_ == 0) {
						dialog_ = null;
						Canvas.OpenBrowser(Config.URL_SITE);
					}
					dialog_ = null;
				}
				if (apdat_.IsPushSoftLabel(AppData.SOFT_SYURYOU)) {
					dialog_ = SubForm.MakeDialog("ゲームを終了します", "はい\tいいえ", 1);
					dialog_.value1_ = 0;
					return formMan_.Push(dialog_);
				}else if (apdat_.IsPushSoftLabel(AppData.SOFT_SITE)) {
					Canvas.OpenBrowser(Config.URL_SITE);
					return true;
				}

				if (canvas_.CheckKeyPulse(1048576)) {
					// Confirming forces the logo animation to at least frame 32 before the menu
					// action runs.
					if (logoFrame_ < 32) {
						logoFrame_ = 32;
					}
					if (selMenu_ == MENU_START) {
						ChangeState(STATE_SAVESLOT);
					}else if (selMenu_ == MENU_RANKING) {
						if (Config.TRIAL_VERSION) {
							string pkg = IApplication.GetCurrentApp().GetPackageName();
							// In trial builds the store page URL is built from the package name
							// with its last character dropped.
							pkg = StringEx.SubstringJ(pkg, 0, StringEx.Length(pkg) - 1);
							Canvas.OpenBrowser("market://details?id=" + pkg + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + pkg + "_lite%26utm_campaign%3Dbanner");
						}else{
							return Push(new RankForm());
						}
					}
				}
			} else if (state_ == STATE_SAVESLOT) {
				apdat_.resCom_.seb[10].Frame();
				if (canvas_.CheckKeyRepeat(65536)) {
					selectSave_ = (selectSave_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					selectSave_ = (selectSave_ + 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(131072)) {
					selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;
				}
				if (canvas_.CheckKeyRepeat(524288)) {
					selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;
				}

				// Here dialog_ is the load dialog pushed for save data. Result 0 continues, 1
				// starts a new game in the slot, and 2 clears the slot by setting its date to -1
				// and writing an empty record.
				if (dialog_ != null) {
					if (dialog_.result_ == 0) {
						ContinueGame();
					} else if (dialog_.result_ == 1) {
						NewGame();
					} else if (dialog_.result_ == 2) {
						apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] = -1;
						try {
							apdat_.SaveSystem();
						} catch (Exception e) {
						}
						RecordStore.WriteRecord(AppData.RS_SYSTEM, (selectSaveType_ == 0 ? AppData.RSSYS_AUTO1 : AppData.RSSYS_SAVE1) + selectSave_, new byte[0]);
					}
					dialog_ = null;
					return false;
				}
				if (canvas_.CheckKeyPulse(1048576)) {
					// A date of -1 marks an empty slot. Confirming on an empty slot opens the
					// new-game dialog; interrupted data loads at once; save data first asks
					// through a dialog.
					if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] != -1) {
						if (selectSaveType_ == 0) {
							ContinueGame();
							return true;
						} else {
							// The dialog's vertical position moves by 47 per row, the same spacing
							// Draw uses between slot rows.
							dialog_ = new SubForm(16, 136, 105 + selectSaveType_ * 47);
							dialog_.value1_ = selectSave_;
							return Push(dialog_);
						}
					} else {
						NewGame();
						return false;
					}
				}
				if (apdat_.IsPushSoftLabel(AppData.SOFT_MODORU)) {
					ChangeState(STATE_MENU);
				}
			}

			return true;
		}

		void ContinueGame()
		{
			// The slot is checked again because ContinueGame is also reached from the load
			// dialog's result.
			if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_] != -1) {
				try {
					// Soft labels are cleared before the load, so they do not stay on screen while
					// GameForm takes over.
					canvas_.SetSoftLabel("", "");
					canvas_.UpdateSoftLabel();
					apdat_.LoadGame(selectSave_, selectSaveType_ == 0);
					apdat_.frmGame_ = new GameForm();
					formMan_.ChangeCurrentForm(apdat_.frmGame_);
				} catch (Exception e) {
					apdat_.save_ = null;
					if (Config.PRINT) {
						Log.Info(e);
					}
					formMan_.Push(SubForm.MakeDialog("ロードに失敗しました"));
				}
			} else {
				formMan_.Push(SubForm.MakeDialog("セーブデータがありません"));
			}
		}

		void NewGame()
		{
			// The target slot goes into arg1_. The dialog's outcome is read at the start of the
			// next Update.
			newGameDialog_.arg1_ = selectSave_;
			Push(newGameDialog_);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);

			// A bubble sort orders objects_ by their Y entry in ascending order.
			for (int i = 0; i < objects_.Size() - 1; i++) {
				for (int j = objects_.Size() - 1; j > i; j--) {
					int[] o1 = (int[])objects_.ElementAt(j - 1);
					int[] o2 = (int[])objects_.ElementAt(j);
					int y1 = o1[OBJP_Y];
					int y2 = o2[OBJP_Y];
					if (y1 > y2) {
						objects_.SetElementAt(o1, j);
						objects_.SetElementAt(o2, j - 1);
					}
				}
			}

			int width = view_.GetGameWidth();
			int height = view_.GetGameHeight();
			// py anchors the scene to the bottom of the view. A height of 320 gives py 80; a
			// height of 240 gives 0.
			int py = height - 240;
			g.SetColor(79, 194, 249);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			// Each layer scrolls at camX_ divided by its factor (20, 12, 8, then 1) and is tiled
			// from a negative start. With camX_ 480 and width 240 the first layer starts at -24.
			for(int x = -camX_ / 20 % width; x < width; x += 240){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,144+py,0,0);
			}
			for(int x = -camX_ / 12 % width; x < width; x += 240){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,140+py,0,4);
			}
			for(int x = -camX_ / 8 % 30; x < width; x += 30){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,186+py,0,5);
			}
			
			for(int x = -camX_ / 1 % width; x < width; x += 240){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,246+py,0,59);
			}
			for(int x = -camX_ / 1 % (width + 60); x < width + 60; x += 100){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,185+py,0,105);
			}
			
			apdat_.ClearZSortObjects(0);
			for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++) {
				Fighter ch = (Fighter)apdat_.viewFighters2_.elementData[i];
				ch.UpdatePaintInfo(-camX_, 200+py);
				for (int j = 0; j < ch.paintNum_; j++) {
					int[] pi = ch.paintInfo_[j];
					// A paint entry whose second value is unset (-1) gets 3000 plus the fighter
					// index, so fighter 2 uses 3002.
					if (pi[1] == -1) {
						pi[1] = 3000 + i;
					}
					apdat_.InsertGameObject(0, pi[0], pi[1], pi[2], pi[3], pi[4], pi[5], pi[6], 0, pi[8]);
				}
			}
			apdat_.Zsort(0);
			apdat_.DrawZSortObjects(g, 0);
			
			// The logo is drawn after the fighters, and the two ground strips after it, so those
			// strips cover both.
			apdat_.resTitle_.DrawSeb(g,0,5+py/2,1);
			
			for(int x = -camX_ / 1 % (width); x < width; x += 40){
				apdat_.resStgObj_.DrawSeb(g, x
				                            ,230+py,0,50);
			}
			for(int x = -camX_ / 1 % (width); x < width; x += 40){
				apdat_.resStgObj_.DrawSeb(g, x
				                              ,240+py,0,51);
			}

			if (state_ == STATE_MENU) {
				if (state_ == STATE_MENU) {
					for (int i = 0; i < title.Length; i++) {
						// Menu items are centered at x 60 and 180, each with an 80 by 26 touch
						// area whose index is the item number.
						int x = i == 0 ? 60 : 180;
						int yy = 227+py;
						apdat_.resTitle_.DrawSeb(g, x, yy, 0, i == selMenu_ ? 1 : 0);
						if (i == selMenu_) {
							g.SetColor(apdat_.COLOR_SELECT_TEXT);
							g.DrawString(LF(",-1"), title[i], x, yy + 1, 34);
						} else {
							g.SetColor(0, 0, 0);
							g.DrawString(LF(",-1"), title[i], x, yy + 1, 34);
						}
			    		GameView.AddTouch(g, 0, x - 40, yy - 13, 80, 26, i);
					}
				}
				if (Config.DEBUG && Config.SHOW_DEBUG && !Config.PTW && !formMan_.IsPause()) {
					if (ver_ == null) {
						ver_ = "ver [" + 2 + "." + StringUtil.FormatString(JString.ValueOf(1), 2, '0') + "]";
					}
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.DrawString(ver_, 2, 2);
					g.DrawString("DEBUG MODE", view_.GetGameWidth() - 2, 2, 4);
				}
			}
			if (star_) {
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString("☆", 2, 1);
			}
			
			if (state_ == STATE_SAVESLOT) {
				// The slot window is drawn while this form is on top, or while a menu SubForm with
				// id 5 covers it, so it stays visible behind the load dialog.
				if (apdat_.IsTopForm(this)
				    || formMan_.GetTopForm().GetId() == 5
				    && ((SubForm)formMan_.GetTopForm()).IsMenu()) {
					int windowWidth = 198;
					int offx = 146;
					int offy = py / 2;
					apdat_.DrawWindow(g, windowWidth, offx, offy, "セーブスロット " + (selectSave_ + 1) + "/2");
					if (Active()) {
						// The arrow touch areas move by 0 to 3 pixels, following frame_ % 20 / 5.
						GameView.AddTouch(g, 1, 34 - frame_ % 20 / 5, 54 + offy, apdat_.resCom_.seb[1], 3, 16);
						GameView.AddTouch(g, 1,
						                   203 + frame_ % 20 / 5, 54 + offy, apdat_.resCom_.seb[1], 1, 18);
					}
					int y2 = offy + 74 + 6;
					g.SetColor(60, 100, 200);
					apdat_.DrawHuman(g, 48, y2 + 14, 4, 0, 38);
					apdat_.DrawResident(g, 192, y2 + 14, 0, 0, apdat_.characters_[0].talk_);
					if (selectSaveType_ == 0) {
						g.DrawString("中断データから再開", 120, y2 - 11, 2);
					} else {
						g.DrawString("セーブデータを読込", 120, y2 - 11, 2);
					}
					int posX = 29;
					int boxWidth = 181;
					int boxHeight = 41;
					y2 += 4;
					// Row 0 shows the interrupted data and row 1 the save data for the current
					// selectSave_.
					for (int i = 0; i < 2; i++) {
						apdat_.DrawBox(g, posX, y2, posX + boxWidth, y2 + boxHeight);
						int saveDate = apdat_.sysSave_.ints[(i == 0 ? AppData.SYSSAVEI_AUTO1_DATE : AppData.SYSSAVEI_SAVE1_DATE) + selectSave_];
						// An empty interrupted-data row is dimmed with a half-transparent black
						// fill and gets no touch area.
						if (saveDate == -1 && i == 0) {
							apdat_.resCom_.DrawSeb(g, posX + 10, y2 + 15, 78, 1);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString("中断データなし", 7 + posX + boxWidth / 2, y2 + 15, 2);
							g.SetRenderMode(1, 128);
							g.SetColor(0, 0, 0);
							g.FillRect(posX, y2, boxWidth, boxHeight);
							g.SetRenderMode();
							if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
								apdat_.resCom_.seb[10].Draw(g,
								                                                        7 + posX + boxWidth - 40, y2 + 21, apdat_.resCom_.img, -1);
							}
						} else if (saveDate == -1 && i == 1) {
							if (selectSaveType_ == i) {
								g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
								g.FillRect(7 + posX + boxWidth / 2 - 36 - 5, y2 + 15 - 1, 82, 14);
							}
							// Touch values pack 131072 with the row index. GetTouchValue and
							// SetTouchValue mask off the low bits and map this to selectSaveType_.
							GameView.AddTouch(g, 3, 0, y2 - 5, 240, boxHeight + 10, 131072 | i);
							apdat_.resCom_.DrawSeb(g, posX + 10, y2 + 15, 78, 0);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString("空きスロット", 7 + posX + boxWidth / 2, y2 + 15, 2);
							if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
								apdat_.resCom_.seb[10].Draw(g,
								                                                       7 + posX + boxWidth - 40, y2 + 21, apdat_.resCom_.img, -1);
							}
						} else {
							if (selectSaveType_ == i) {
								g.SetColor(Graphics.GetColorOfRGB(200, 200, 255));
								g.FillRect(7 + posX + 90 - 42 - 5, y2 + 7 - 1, 94, 14);
							}
							GameView.AddTouch(g, 3, 0, y2 - 5, 240, boxHeight + 10, 131072 | i);
							apdat_.resCom_.DrawSeb(g, posX + 10, y2 + 6, 78, i == 0 ? 1 : 0);
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							TextLayout.Draw(g, apdat_.sysSave_.strs[(i == 0 ? AppData.SYSSAVES_AUTO1_NAME : AppData.SYSSAVES_SAVE1_NAME) + selectSave_], 7 + posX + 90 - 42,
							                y2 + 7, 84, 12, Graphics.GetColorOfRGB(30, 30, 30), 0, 34);
							// The date is stored as year * 1000000 + month * 10000 + week, each
							// from 0. The value 2030001 reads as year 2, month 3, week 1 and is
							// shown as 3, 4, 2.
							int year = saveDate / 1000000;
							int month = saveDate % (1000000) / 10000;
							int week = saveDate % 10000;
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							g.DrawString(LF("10,,+2"),LT("<0>年<1>月<2>週", StringUtil.FormatString(JString.ValueOf(year + 1), 2, ' ')
							                 + "\t" + StringUtil.FormatString(JString.ValueOf(month + 1), 2, ' ', false)
							                 + "\t" + JString.ValueOf(week + 1))
							         , 7 + posX + 70 - 72, y2 + 24);
							// The money is stored as a decimal string and parsed to a long before
							// YEN formats it.
							g.DrawString(YEN(JLong.ParseLong(apdat_.sysSave_.strs[(i == 0 ? AppData.SYSSAVES_AUTO1_MONEY : AppData.SYSSAVES_SAVE1_MONEY) + selectSave_])),
							               posX + 172, y2 + 24, 4);
							if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
								apdat_.resCom_.seb[10].Draw(g,
								                                                       7 + posX + 90 + 55, y2 + 12, apdat_.resCom_.img, -1);
							}
						}
						y2 += 47;
					}
					y2 -= 2;
					g.SetColor(Graphics.GetColorOfRGB(125, 158, 116));
					g.DrawString("データを選択してください", 120, y2+0, 2);
				}
			}
			if(Config.TRIAL_VERSION){
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold("Lite版", 235, 5, Graphics.GetColorOfRGB(0, 0, 0), 4);
			}
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public override bool Finish()
		{
			// Disposes the title resources and fighters that Init stored in apdat_, and clears
			// those references so no other code keeps using them.
			base.Finish();

			if (apdat_.resTitle_ != null) {
				apdat_.resTitle_.Dispose();
			}
			apdat_.resTitle_ = null;

			if (apdat_.viewFighters2_ != null) {
				for (int i = 0; i < apdat_.viewFighters2_.elementCount; i++) {
					Fighter ch = (Fighter)apdat_.viewFighters2_.elementData[i];
					ch.Dispose();
				}
				apdat_.viewFighters2_.RemoveAllElements();
			}
			apdat_.viewFighters2_ = null;
			
			return true;
		}

		void ChangeState(int state)
		{
			// state must be 0 or 1, because it indexes softLabels_ directly. state_ changes after
			// the labels are set.
			int[] sls = softLabels_[state];
			if (sls != null) {
				base.SetSoftLabel(AppData.softLabels_[sls[0]], AppData.softLabels_[sls[1]]);
			}
			state_ = state;
		}

		int[] AddTitleObj(int type, int x, int y, int seb, int frame, int index, int wait, int count) {
			// Builds one object record as an int array laid out by the OBJP_ indexes, with
			// OBJP_END as its length.
			int[] obj = new int[OBJP_END];
			obj[OBJP_TYPE] = type;
			obj[OBJP_X] = x;
			obj[OBJP_Y] = y;
			obj[OBJP_SEB] = seb;
			obj[OBJP_FRAME] = frame;
			obj[OBJP_INDEX] = index;
			obj[OBJP_WAIT] = wait;
			obj[OBJP_COUNT] = count;
			return obj;
		}

		internal static readonly int OBJP_TYPE = 0;
		internal static readonly int OBJP_X = 1;
		internal static readonly int OBJP_Y = 2;
		internal static readonly int OBJP_SEB = 3;
		internal static readonly int OBJP_FRAME = 4;
		internal static readonly int OBJP_INDEX = 5;
		internal static readonly int OBJP_WAIT = 6;
		internal static readonly int OBJP_COUNT = 7;
		internal static readonly int OBJP_END = 8;
		
		internal static readonly int OBJTYPE_TITLE = 0;
		
		public override int GetTouchValue(int type, int index)
		{
			// Only the high 16 bits choose the touch kind. The low bits, such as a row index, are
			// dropped before the switch.
			type = (int)(type & 0xffff0000L);
			switch (type) {
			case GameView.TOUCH_MENU:
				return selMenu_;
			case 131072:
				return selectSaveType_;
			default:
				return base.GetTouchValue(type, index);
			}
		}
		
		public override void SetTouchValue(int type, int value)
		{
			// Uses the same masking as GetTouchValue. A value for the 131072 kind sets
			// selectSaveType_ directly, so tapping a row selects it.
			type = (int)(type & 0xffff0000L);
			switch (type) {
			case GameView.TOUCH_MENU:
				selMenu_ = value;
				break;
			case 131072:
				selectSaveType_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
