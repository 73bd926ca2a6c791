/*
 * Runs the app's boot screen: it prepares the system save, starts a worker thread that may
 * register over HTTP and then loads every resource and data table into AppData, and paints a
 * progress box while that happens. Init runs on the form's side, then starts the thread whose Run
 * method moves state_ from boot to registration or load, and then to finish or error. Update and
 * Draw only poll state_, loadCnt_ and loadMax_, which the worker writes. On finish, Update hands
 * control to the title form; on error it shows a dialog and removes all forms.
 */
using System;
using System.Threading;

using java.io;
using java.lang;
using java.util;

using data;
using game;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using panel;

namespace form {

public class BootForm : MyFormBase, JRunnable {
	
	/// <summary>
	/// The STATE_ values index softLabels_ in ChangeState, and the RESLOAD_SEB_ values pick sprite
	/// banks of the boot resource resLoad_.
	/// </summary>
	private const int WAIT = 4, RESLOAD_SEB_LOAD = 0, RESLOAD_SEB_BG = 1, RESLOAD_SEB_SCROLL = 2, RESLOAD_SEB_MINAKO = 3, RESLOAD_SEB_SHURIKEN = 4, RESLOAD_SEB_EFFECT = 5, STATE_BOOT = 0, STATE_LOAD = 1, STATE_REGIST = 2, STATE_ERROR = 3, STATE_FINISH = 4;
	
	/// <summary>
	/// Counts 0..15 in Update and is reset by ChangeState, so frame_ / 8 % 2 alternates between 0
	/// and 1 every eight updates.
	/// </summary>
	private int frame_;
	
	private int loop_;
	
	/// <summary>
	/// loadCnt_ and loadMax_ feed the progress bar; finishAnimFrame_ counts updates spent in
	/// STATE_FINISH; preFinishState_ records, from Draw, which state was showing before finish.
	/// </summary>
	private int bowWait_, loadMax_, loadCnt_, finishAnimFrame_, preFinishState_;
	
	/// <summary>
	/// Raw registration response, which Run reads after loading to decide whether to pause.
	/// </summary>
	private byte[] regist_;
	
	private String error_;
	
	private JThread th_;
	
	/// <summary>
	/// Exception behind an error state, handed to SpForm when the key is held as the error is
	/// dismissed.
	/// </summary>
	private Exception e_;
	
	private ResourceManager resLoad_;
	
	private int state_;
	
	private static object[] classes_;
	
	/// <summary>
	/// Static, so the objects built in ClassLoad are created once per process and kept alive
	/// afterwards.
	/// </summary>
	private static Vector classLoad_;
	
	/// <summary>
	/// One label pair per state constant, so it needs five rows for ChangeState(0..4).
	/// </summary>
	private static readonly int[][] softLabels_ = new int[][] { new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0} };
	
	public BootForm() : base(0) {
		
	}
	
	public static  bool verStringFlag = false;
	
	public override String ToString() {
		return "BootForm:" + state_;
	}
	
	/// <summary>
	/// Must finish before Update runs, because it loads resLoad_ and starts the worker thread,
	/// which Draw and Update both depend on.
	/// </summary>
	public override bool Init() {
		base.Init();
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		formMan_ = FormManager.GetInstance();
		canvas_.DecideKeyState();
		// When the system save cannot be loaded, the record store and a fresh system save are
		// created first.
		if (!apdat_.LoadSystem()) {
			InitApp();
		}
		bool sys_save_changed = false;
		// Each row is {date slot, name slot, money slot, record number}; a slot still holding -1
		// is filled from that saved game's record.
		foreach (int[] s in new int[][] { new int[] {6, 3, 5, 1}, new int[] {7, 4, 6, 2}, new int[] {8, 7, 9, 3}, new int[] {9, 8, 10, 4} }) {
			int dateIndex = s[0], nameIndex = s[1], moneyIndex = s[2], record = s[3];
			if (apdat_.sysSave_.ints[dateIndex] != -1) {
				continue;
			}
			try {
				// A missing or unreadable record throws, and the empty catch leaves the slot at -1
				// so the next boot tries again.
				byte[] data = RecordStore.ReadRecord(AppData.RS_SYSTEM, record);
				Property sav = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
				sav.Load(data);
				// Packs year, month and week into one int; for example year 3, month 5, week 2
				// gives 3*1000000 + 5*10000 + 2 = 3050002.
				apdat_.sysSave_.ints[dateIndex] = sav.ints[AppData.SAVEI_YEAR] * 100 * 10000 + sav.ints[AppData.SAVEI_MONTH] * 10000 + sav.ints[AppData.SAVEI_WEEK];
				apdat_.sysSave_.strs[moneyIndex] = JString.ValueOf(sav.lngs[AppData.SAVEL_MONEY]);
				apdat_.sysSave_.strs[nameIndex] = sav.strs[AppData.SAVES_NAME];
				sys_save_changed = true;
			}
			catch (Exception e) {
			}
		}
		// The system save is written back only when at least one slot was filled.
		if (sys_save_changed) {
			apdat_.SaveSystem();
		}
		canvas_.SetKeyRepeatInterval(10);
		canvas_.SetKeyDoubleInterval(4);
		resLoad_ = new ResourceManager(null, null, null, null, null, null, null);
		// resLoad_ holds only the boot screen's own art; Finish disposes it.
		resLoad_.Load(Storage.Read(3, false, "load.dat"), 3);
		loop_ = 0;
		bowWait_ = 0;
		// State is set to boot before the thread starts, because Run only takes its first branch
		// when state_ is STATE_BOOT.
		ChangeState(STATE_BOOT);
		error_ = null;
		regist_ = null;
		th_ = new JThread(this);
		th_.Start();
		return true;
	}
	
	/// <summary>
	/// Polls the state that the worker thread writes; each normal pass sleeps 50 ms, which paces
	/// frame_.
	/// </summary>
	public override bool Update() {
		base.Update();
		if (resLoad_ != null) {
			resLoad_.seb[0].Frame();
		}
		if (canvas_.CheckKeyPulse(2)) {
			Config.SHOW_DEBUG = !Config.SHOW_DEBUG;
		}
		frame_ = (frame_ + 1) % 16;
		if (state_ == STATE_ERROR) {
			// Error handling takes two passes: the first pushes a dialog and returns, the next
			// finds dialog_ set and tears down all forms.
			if (dialog_ != null) {
				if ((canvas_.GetKeypadState() & 2048) != 0) {
					formMan_.Push(new SpForm(e_));
				}
				return formMan_.RemoveAllForms();
			}
			// The styled SubForm dialogs need the common resources, so they are used only once
			// resCom_ exists; otherwise a plain Dialog is shown.
			if (apdat_.resCom_ != null) {
				if (Http.GetErrorCode() == -1) {
					dialog_ = SubForm.MakeNoMymenu(error_);
				}
				else {
					dialog_ = SubForm.MakeDialog(error_);
				}
				return formMan_.Push(dialog_);
			}
			Dialog dlg = new Dialog(0, "ｴﾗｰ");
			dlg.SetText(error_);
			dlg.Show();
			if ((canvas_.GetKeypadState() & 2048) != 0) {
				formMan_.Push(new SpForm(e_));
			}
			return formMan_.RemoveAllForms();
		}
		if (state_ == STATE_FINISH) {
			finishAnimFrame_ = (finishAnimFrame_ + 1) % int.MaxValue;
			// After a load, twelve updates are spent in finish to play the bar's break-apart
			// animation; from registration or boot, the title opens at once.
			if ((finishAnimFrame_ < 12) && (preFinishState_ == STATE_LOAD)) {
				return true;
			}
			AppData.versionVisible_ = false;
			formMan_.ChangeCurrentForm(apdat_.frmTitle_);
		}
		JThread.Sleep(50);
		return true;
	}
	
	/// <summary>
	/// Fills the screen, tiles sprite 0 of the background bank using its width s[4] and height s[5]
	/// as steps, then centres a 240x240 drawing area; for example a 480-wide screen gives an x
	/// origin of (480-240)/2 = 120.
	/// </summary>
	public void SmartBeginPaint(Graphics g) {
		g.SetColor(Graphics.GetColorOfRGB(246, 254, 255));
		g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
		int[] s = resLoad_.seb[RESLOAD_SEB_BG].GetSprite(0, 0);
		for (int x = 0; x < view_.GetGameWidth(); x += s[4]) {
			for (int y = 0; y < view_.GetGameHeight(); y += s[5]) {
				g.DrawImage(resLoad_.img[s[1]], x, y, s[2], s[3], s[4], s[5]);
			}
		}
		g.SetOrigin(((view_.GetGameWidth() - 240) / 2), ((view_.GetGameHeight() - 240) / 2));
	}
	
	/// <summary>
	/// Every path resets the origin at the end so the centring from SmartBeginPaint does not carry
	/// into later drawing.
	/// </summary>
	public override void Draw(Graphics g) {
		base.Draw(g);
		SmartBeginPaint(g);
		if (state_ == STATE_BOOT) {
			
		}
		else if (state_ == STATE_LOAD) {
			String str = LT("ｱﾌﾟﾘ起動中");
			// preFinishState_ is only set here, so Update's finish delay depends on a load frame
			// having been drawn.
			preFinishState_ = state_;
			LoadBox(g, str, loadCnt_, loadMax_);
		}
		else if (state_ == STATE_REGIST) {
			if (Config.REGIST_ENABLE) {
				String str = "  " + LT("認証中");
				preFinishState_ = state_;
				LoadBox(g, str, 0, 0);
			}
		}
		else if ((state_ == STATE_FINISH) && (preFinishState_ == STATE_LOAD)) {
			String str = "ｱﾌﾟﾘ起動中";
			LoadBox(g, str, loadCnt_, loadMax_);
		}
		g.SetOrigin(0, 0);
	}
	
	public override bool Resume() {
		base.Resume();
		return true;
	}
	
	public override bool Finish() {
		base.Finish();
		if (resLoad_ != null) {
			resLoad_.Dispose();
		}
		resLoad_ = null;
		return true;
	}
	
	/// <summary>
	/// Draws the box, scroll, spinning shurikens, label, progress bar and character in the centred
	/// 240x240 space; num of 0 hides the bar.
	/// </summary>
	public  void LoadBox(Graphics g, String str, int cnt, int num) {
		g.SetSharpnessEnable(true, 1, 48, 48);
		loop_ = (loop_ + 1) % int.MaxValue;
		resLoad_.DrawSeb(g, 0, 0, RESLOAD_SEB_LOAD, 0);
		// With x at 130, the scroll ends sit at 55 and 185, and middle pieces are drawn every 8
		// pixels (k = 0..128) inside a clip of that span.
		int x = 130, cx = 185, cy = 114;
		resLoad_.DrawSeb(g, cx, cy, RESLOAD_SEB_SCROLL, 2);
		resLoad_.DrawSeb(g, cx - x, cy, RESLOAD_SEB_SCROLL, 1);
		if (x > 0) {
			g.SetClip(cx - x, 0, x, 240);
			for (int k = 0; k < x; k += 8) {
				resLoad_.DrawSeb(g, cx - x + k, cy, RESLOAD_SEB_SCROLL, 3);
			}
			g.ClearClip();
		}
		resLoad_.DrawSeb(g, 71, 95, RESLOAD_SEB_SHURIKEN, frame_ / 8 % 2);
		resLoad_.DrawSeb(g, 155, 95, RESLOAD_SEB_SHURIKEN, frame_ / 8 % 2);
		if (num > 0) {
			int i;
			int ix = 57, ituki = 78, iy = 129;
			// In finish, the bar is redrawn as two pieces split at ituki (78 px): the left one
			// shifts up and left by i, the right one down and right, so it looks as if it breaks.
			if ((state_ == STATE_FINISH) && (finishAnimFrame_ > 0)) {
				i = AppData.ClampMax(finishAnimFrame_, 3);
				g.SetColor(Graphics.GetColorOfRGB(255, 164, 0));
				g.FillRect(ix - i - 3, iy - i - 1, ituki, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 164, 0));
				g.FillRect(ix - i - 3, iy + 1 - i - 1, ituki + 1, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 122, 0));
				g.FillRect(ix - i - 3, iy + 2 - i - 1, ituki + 2, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 122, 0));
				g.FillRect(ix - i - 3, iy + 3 - i - 1, ituki + 3, 1);
				g.SetColor(Graphics.GetColorOfRGB(128, 64, 0));
				g.FillRect(ix - i - 3, iy + 4 - i - 1, ituki + 4, 1);
				ix += ituki;
				i = AppData.ClampMax(finishAnimFrame_, 3);
				g.SetColor(Graphics.GetColorOfRGB(255, 164, 0));
				g.FillRect(ix + 1 + i, iy + 1 + i, 102 - ituki, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 164, 0));
				g.FillRect(ix + 2 + i, iy + 1 + 1 + i, 102 - ituki - 1, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 122, 0));
				g.FillRect(ix + 3 + i, iy + 2 + 1 + i, 102 - ituki - 2, 1);
				g.SetColor(Graphics.GetColorOfRGB(255, 122, 0));
				g.FillRect(ix + 4 + i, iy + 3 + 1 + i, 102 - ituki - 3, 1);
				g.SetColor(Graphics.GetColorOfRGB(128, 64, 0));
				g.FillRect(ix + 5 + i, iy + 4 + 1 + i, 102 - ituki - 4, 1);
			}
			else {
				// Bar width scales to 102 px; for example cnt 12 of num 24 gives 12*102/24 = 51
				// px.
				i = cnt * 102 / num;
				g.SetColor(Graphics.GetColorOfRGB(255, 164, 0));
				g.FillRect(ix, iy, i, 5);
				g.SetColor(Graphics.GetColorOfRGB(255, 122, 0));
				g.FillRect(ix, iy + 2, i, 2);
				g.SetColor(Graphics.GetColorOfRGB(128, 64, 0));
				g.FillRect(ix, iy + 4, i, 1);
			}
		}
		g.SetColor(Graphics.GetColorOfRGB(160, 160, 160));
		g.DrawString(str, 91, 98);
		g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
		g.DrawString(str, 91, 97);
		
		int effectFrame = 0;
		if ((state_ != STATE_FINISH) || (finishAnimFrame_ < 1)) {
			resLoad_.DrawSeb(g, 175, 137, RESLOAD_SEB_MINAKO, frame_ / 8 % 2);
		}
		else {
			resLoad_.DrawSeb(g, 175, 137, RESLOAD_SEB_MINAKO, 2);
			// For finishAnimFrame_ 1 and 2 the effect frame is 0, for 3 and 4 it is 1, and from 5
			// on no effect is drawn.
			effectFrame = (finishAnimFrame_ - 1) / 2;
			if (effectFrame < 2) {
				resLoad_.DrawSeb(g, 175, 137, RESLOAD_SEB_EFFECT, effectFrame);
			}
		}
		
		g.ClearClip();
		g.SetSharpnessEnable(false);
	}
	
	/// <summary>
	/// Called from both Init and the worker thread; it resets frame_ so each state's animation
	/// starts from zero.
	/// </summary>
	private void ChangeState(int state) {
		int[] s = softLabels_[state];
		SetSoftLabel(AppData.softLabels_[s[0]], AppData.softLabels_[s[1]], null, null);
		state_ = state;
		frame_ = 0;
	}
	
	/// <summary>
	/// Creates the record store with one 4096-byte record and four 102400-byte ones, closing it
	/// even if adding fails, and then writes a fresh system save.
	/// </summary>
	private void InitApp() {
		RecordStore.CreateRecordStore();
		RecordStore sav = null;
		try {
			sav = RecordStore.OpenRecordStore(0);
			sav.AddRecord(4096);
			sav.AddRecord(102400);
			sav.AddRecord(102400);
			sav.AddRecord(102400);
			sav.AddRecord(102400);
		} finally {
			if (sav != null) {
				sav.CloseRecordStore();
			}
			sav = null;
		}
		apdat_.InitSystemSaveData();
		apdat_.SaveSystem();
	}
	
	/// <summary>
	/// Worker thread body; each stage runs only if the one before left state_ at the expected
	/// value, and every failure sets e_ and error_ and switches to STATE_ERROR.
	/// </summary>
	public void Run() {
		loadMax_ = 0;
		loadCnt_ = 0;
		ClassLoad();
		try {
			if (state_ == STATE_BOOT) {
				try {
					// Raises the stored value in ints[0] to at least 201.
					if (apdat_.sysSave_.ints[0] < 201) {
						apdat_.sysSave_.ints[0] = 201;
						apdat_.SaveSystem();
					}
					// ints[5] counts boots until the next registration; registration sets it to 30
					// and each successful load takes one off, so a 30-boot cycle ends at 0 and
					// registers again.
					if ((apdat_.sysSave_.ints[5] <= 0) && Config.REGIST_ENABLE) {
						ChangeState(STATE_REGIST);
					}
					else {
						ChangeState(STATE_LOAD);
					}
				}
				catch (Exception ee) {
					if (Config.PRINT) {
						Log.Info(ee);
					}
					e_ = ee;
					error_ = "読み込みに失敗しました。";
					ChangeState(STATE_ERROR);
					return;
				}
			}
			if ((state_ == STATE_REGIST) && Config.REGIST_ENABLE) {
				try {
					regist_ = apdat_.CgiRegist("-1", "0");
					apdat_.sysSave_.ints[5] = 30;
					apdat_.SaveSystem();
					ChangeState(STATE_LOAD);
				}
				catch (Exception ee) {
					if (Config.PRINT) {
						Log.Info(ee);
					}
					e_ = ee;
					error_ = apdat_.GetHttpErrorText();
					ChangeState(STATE_ERROR);
					return;
				}
			}
			if (state_ == STATE_LOAD) {
				try {
					Load();
					apdat_.sysSave_.ints[5] -= 1;
					apdat_.SaveSystem();
				}
				catch (Exception ee) {
					if (Config.PRINT) {
						Log.Info(ee);
					}
					e_ = ee;
					Log.Info(string.Empty + e_);
					error_ = "読み込みに失敗しました。";
					ChangeState(STATE_ERROR);
					return;
				}
			}
			// Pauses 5 × 50 ms before finishing, unless the second line of the registration
			// response parses above 201, or the response cannot be parsed.
			try {
				bowWait_ = 5;
				if (regist_ != null) {
					String[] str = StringUtil.Split(JString.New(regist_), "\n");
					if (JInteger.ParseInt(str[1]) > 201) {
						bowWait_ = 0;
					}
				}
			}
			catch (Exception e) {
				bowWait_ = 0;
			}
			while (bowWait_ > 0) {
				try {
					JThread.Sleep(50);
				}
				catch (ThreadAbortException e) {
				}
				bowWait_--;
				// That key skips the remaining pause.
				if (canvas_.CheckKeyPulse(1048576)) {
					bowWait_ = 0;
				}
			}
			ChangeState(STATE_FINISH);
		} finally {
			// Runs on every exit, including error returns, so th_ is cleared whenever the thread
			// ends.
			th_ = null;
		}
	}
	
	/// <summary>
	/// Each step disposes the old AppData resource before replacing it, so a reload does not keep
	/// two copies.
	/// </summary>
	public void Load() {
		// Must equal the number of loadCnt_++ steps below (24) for the bar to reach full; add to
		// it when adding a step.
		loadMax_ = 24;
		loadCnt_ = 0;
		if (apdat_.resCom_ != null) {
			apdat_.resCom_.Dispose();
		}
		apdat_.resCom_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		// STATE_LOAD's value, 1, is what ReadRecord receives as its first argument here and in
		// every read below.
		apdat_.resCom_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_COM), 3);
		loadCnt_++;
		if (apdat_.resGame_ != null) {
			apdat_.resGame_.Dispose();
		}
		apdat_.resGame_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resGame_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_GAME), 3);
		loadCnt_++;
		if (apdat_.resChip_[0] != null) {
			apdat_.resChip_[0].Dispose();
		}
		apdat_.resChip_[0] = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resChip_[0].Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_CHIP), 3);
		loadCnt_++;
		if (apdat_.resBody_ != null) {
			apdat_.resBody_.Dispose();
		}
		apdat_.resBody_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(2);
		apdat_.resBody_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_BODY), 3);
		// For each sprite bank of the body, the sprites of frame 0 whose field [1] is 0 set the
		// head height to the negated field [7]; the last such sprite wins and a bank with none
		// stays 0.
		apdat_.bodyHeadHeight_ = new int[apdat_.resBody_.seb.Length];
		for (int i = 0; i < apdat_.bodyHeadHeight_.Length; i++) {
			int[][] sprs = apdat_.resBody_.seb[i].GetSprites(0);
			for (int k = 0; k < sprs.Length; k++) {
				if (sprs[k][1] != 0) {
					continue;
				}
				apdat_.bodyHeadHeight_[i] = -sprs[k][7];
			}
		}
		loadCnt_++;
		if (apdat_.resHead_ != null) {
			apdat_.resHead_.Dispose();
		}
		apdat_.resHead_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resHead_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_HEAD), 3);
		loadCnt_++;
		if (apdat_.resResident_ != null) {
			apdat_.resResident_.Dispose();
		}
		apdat_.resResident_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resResident_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_RESIDENT), 3);
		loadCnt_++;
		JarInflater inf = null;
		// One archive holds a part per name, so resEquipAction_ and resEquipNormal_ may have at
		// most four entries.
		String[] imgname = new String[] {"arms", "helm", "armor", "leg"};
		try {
			inf = new JarInflater(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_EQUIP_ACTION));
			for (int i = 0; i < apdat_.resEquipAction_.Length; i++) {
				if (apdat_.resEquipAction_[i] != null) {
					apdat_.resEquipAction_[i].Dispose();
				}
				apdat_.resEquipAction_[i] = new ResourceManager(imgname[i] + "_img.inf", imgname[i] + "_seb.inf", null, null, null, null, null).SetRecordNameBits(0);
				apdat_.resEquipAction_[i].Load(inf, 3);
			}
			if (apdat_.resFlight_ != null) {
				apdat_.resFlight_.Dispose();
			}
			apdat_.resFlight_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			// The flight resource is read from the same archive as the equipment, before the
			// finally closes it.
			apdat_.resFlight_.Load(inf, 3);
		} finally {
			if (inf != null) {
				inf.Close();
			}
			inf = null;
		}
		loadCnt_++;
		try {
			inf = new JarInflater(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_EQUIP_NORMAL));
			for (int i = 0; i < apdat_.resEquipNormal_.Length; i++) {
				if (apdat_.resEquipNormal_[i] != null) {
					apdat_.resEquipNormal_[i].Dispose();
				}
				apdat_.resEquipNormal_[i] = new ResourceManager(imgname[i] + "_img.inf", imgname[i] + "_seb.inf", null, null, null, null, null).SetRecordNameBits(0);
				apdat_.resEquipNormal_[i].Load(inf, 3);
			}
		} finally {
			if (inf != null) {
				inf.Close();
			}
			inf = null;
		}
		loadCnt_++;
		if (apdat_.resBattle_ != null) {
			apdat_.resBattle_.Dispose();
		}
		apdat_.resBattle_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resBattle_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_BATTLE), 3);
		loadCnt_++;
		if (apdat_.resStgObj_ != null) {
			apdat_.resStgObj_.Dispose();
		}
		apdat_.resStgObj_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resStgObj_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_STGOBJ), 3);
		loadCnt_++;
		if (apdat_.resGadget_ != null) {
			apdat_.resGadget_.Dispose();
		}
		apdat_.resGadget_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resGadget_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_GADGET), 3);
		loadCnt_++;
		if (apdat_.resWorld_ != null) {
			apdat_.resWorld_.Dispose();
		}
		apdat_.resWorld_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resWorld_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_WORLD), 3);
		loadCnt_++;
		if (apdat_.resFlag_ != null) {
			apdat_.resFlag_.Dispose();
		}
		apdat_.resFlag_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resFlag_.Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_FLAG), 3);
		loadCnt_++;
		if (apdat_.resSound_ != null) {
			apdat_.resSound_.Dispose();
		}
		apdat_.resSound_ = null;
		apdat_.resSound_ = new ResourceManager(null, null, null, null, null, null, null);
		apdat_.resSound_.Load(AppData.RSFILENAMESS[RESLOAD_SEB_BG][4], 3);
		// Sounds whose index is in AppData.BGM are set to type 0 and loop forever; all others are
		// set to type 1.
		for (int i = 0; i < apdat_.resSound_.sound.Length; i++) {
			int idx = AppData.Search(AppData.BGM, i);
			if (idx == -1) {
				apdat_.resSound_.sound[i].SetSoundType(1);
			}
			else {
				apdat_.resSound_.sound[i].SetSoundType(0);
				apdat_.resSound_.sound[i].SetLoop(-1);
			}
		}
		loadCnt_++;
		
		AppData.Gc();
		if (apdat_.resChip_[1] != null) {
			apdat_.resChip_[1].Dispose();
		}
		apdat_.resChip_[1] = new ResourceManager("img0.inf", null, null, null, null, null, null).SetRecordNameBits(0);
		apdat_.resChip_[1].Load(RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_SEASON_CHIP), 3);
		loadCnt_++;
		
		// This archive holds the text tables below; a failure in any of them is logged with how
		// far loading got and rethrown to Run.
		byte[] data = RecordStore.ReadRecord(STATE_LOAD, AppData.RSRES_XLS);
		loadCnt_++;
		String[] s;
		try {
			inf = new JarInflater(data);
			InputStream ips = null;
			try {
				ips = inf.GetInputStream("manual.txt");
				byte[] d = StreamUtil.Read(ips);
				apdat_.manualTexts_ = StringUtil.Split(JString.New(d), "|");
			}
			finally {
				if (ips != null) {
					ips.Close();
				}
				ips = null;
			}
			loadCnt_++;
			try {
				ips = inf.GetInputStream("talk.txt");
				byte[] d = StreamUtil.Read(ips);
				AppData.talks_ = StringUtil.Split(JString.New(d), "|");
			}
			finally {
				if (ips != null) {
					ips.Close();
				}
				ips = null;
			}
			loadCnt_++;
			try {
				ips = inf.GetInputStream("news.txt");
				byte[] d = StreamUtil.Read(ips);
				String[] news = StringUtil.Split(JString.New(d), "|");
				apdat_.newsTypes_ = new int[news.Length];
				apdat_.newsTitles_ = new String[news.Length];
				apdat_.newsTexts_ = new String[news.Length];
				for (int i = 0; i < news.Length; i++) {
					// Each news entry is tab-separated into type, title and text, with the type
					// parsed as an int.
					String[] fields = StringUtil.Split(news[i], "\t");
					apdat_.newsTypes_[i] = JInteger.ParseInt(fields[0]);
					apdat_.newsTitles_[i] = fields[1];
					apdat_.newsTexts_[i] = fields[2];
				}
			}
			finally {
				if (ips != null) {
					ips.Close();
				}
				ips = null;
			}
			loadCnt_++;
			Vector updateEvents = new Vector();
			s = StringUtil.LoadStringArray(inf, "events.txt");
			apdat_.eventData_ = new EventData[s.Length];
			for (int i = 0; i < s.Length; i++) {
				apdat_.eventData_[i] = new EventData(s[i]);
				// An event goes into the update list when its termsScript_ is empty or the first
				// value of its first entry is not 0.
				if ((apdat_.eventData_[i].termsScript_.Length == 0) || (apdat_.eventData_[i].termsScript_.Length == 0) || (apdat_.eventData_[i].termsScript_[0][0] != 0)) {
					updateEvents.AddElement(apdat_.eventData_[i]);
				}
			}
			// updateEvents already holds the event objects, so it is unaffected by how
			// AdjustDataList rearranges the main list.
			apdat_.eventData_ = (EventData[])apdat_.AdjustDataList(apdat_.eventData_, 1);
			apdat_.updateEventData_ = new EventData[updateEvents.Size()];
			for (int i = 0; i < apdat_.updateEventData_.Length; i++) {
				apdat_.updateEventData_[i] = (EventData)updateEvents.ElementAt(i);
			}
			loadCnt_++;
			try {
				ips = inf.GetInputStream("evtmsgs.txt");
				byte[] d = StreamUtil.Read(ips);
				apdat_.eventMsgs_ = StringUtil.Split(JString.New(d), "|");
			}
			finally {
				if (ips != null) {
					ips.Close();
				}
				ips = null;
			}
			loadCnt_++;
			try {
				ips = inf.GetInputStream("strtbl.txt");
				byte[] d = StreamUtil.Read(ips);
				EventData.LoadStringTable(JString.New(d));
			}
			finally {
				if (ips != null) {
					ips.Close();
				}
				ips = null;
			}
			loadCnt_++;
			apdat_.characterSource_ = StringUtil.LoadStringArray(inf, "charas.txt");
			apdat_.characters_ = new Character[apdat_.characterSource_.Length];
			for (int i = 0; i < apdat_.characterSource_.Length; i++) {
				apdat_.characters_[i] = new Character(i, apdat_.characterSource_[i]);
				// Characters without FLAG_MAKE keep their Character object but lose their source
				// string.
				if (!apdat_.characters_[i].Check(Character.FLAG_MAKE)) {
					apdat_.characterSource_[i] = null;
				}
			}
			s = StringUtil.LoadStringArray(inf, "chips.txt");
			apdat_.chipModels_ = new ChipModel[s.Length];
			for (int i = 0; i < apdat_.chipModels_.Length; i++) {
				apdat_.chipModels_[i] = new ChipModel(i, s[i]);
			}
			apdat_.chipModels_ = (ChipModel[])apdat_.AdjustDataList(apdat_.chipModels_, 0);
			loadCnt_++;
			s = StringUtil.LoadStringArray(inf, "items.txt");
			apdat_.itemData_ = new ItemData[s.Length];
			for (int i = 0; i < apdat_.itemData_.Length; i++) {
				apdat_.itemData_[i] = new ItemData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "territories.txt");
			apdat_.territoryData_ = new TerritoryData[s.Length];
			for (int i = 0; i < apdat_.territoryData_.Length; i++) {
				apdat_.territoryData_[i] = new TerritoryData(s[i]);
			}
			apdat_.territoryData_ = (TerritoryData[])apdat_.AdjustDataList(apdat_.territoryData_, 2);
			s = StringUtil.LoadStringArray(inf, "skills.txt");
			apdat_.skillData_ = new SkillData[s.Length];
			for (int i = 0; i < apdat_.skillData_.Length; i++) {
				apdat_.skillData_[i] = new SkillData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "equipImages.txt");
			apdat_.equipImageData_ = new EquipImageData[s.Length];
			for (int i = 0; i < apdat_.equipImageData_.Length; i++) {
				apdat_.equipImageData_[i] = new EquipImageData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "flights.txt");
			apdat_.flightData_ = new FlightData[s.Length];
			for (int i = 0; i < apdat_.flightData_.Length; i++) {
				apdat_.flightData_[i] = new FlightData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "motions.txt");
			apdat_.motionSetData_ = new MotionSetData[s.Length];
			for (int i = 0; i < apdat_.motionSetData_.Length; i++) {
				apdat_.motionSetData_[i] = new MotionSetData(s[i]);
			}
			apdat_.motionSetData_ = (MotionSetData[])apdat_.AdjustDataList(apdat_.motionSetData_, 3);
			s = StringUtil.LoadStringArray(inf, "stageObjects.txt");
			apdat_.stageObjectData_ = new StageObjectData[s.Length];
			for (int i = 0; i < apdat_.stageObjectData_.Length; i++) {
				apdat_.stageObjectData_[i] = new StageObjectData(s[i]);
			}
			apdat_.stageObjectData_ = (StageObjectData[])apdat_.AdjustDataList(apdat_.stageObjectData_, 4);
			s = StringUtil.LoadStringArray(inf, "stages.txt");
			apdat_.stageData_ = new StageData[s.Length];
			for (int i = 0; i < apdat_.stageData_.Length; i++) {
				apdat_.stageData_[i] = new StageData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "lords.txt");
			apdat_.lordData_ = new LordData[s.Length];
			for (int i = 0; i < apdat_.lordData_.Length; i++) {
				apdat_.lordData_[i] = new LordData(i, s[i]);
			}
			s = StringUtil.LoadStringArray(inf, "imperial.txt");
			apdat_.imperialData_ = new ImperialData[s.Length];
			for (int i = 0; i < apdat_.imperialData_.Length; i++) {
				apdat_.imperialData_[i] = new ImperialData(i, s[i]);
			}
			apdat_.worldMapSource_ = AppData.GetInt2Array(JString.New(inf.GetData("world.txt")));
		} catch (Exception e) {
			if (Config.PRINT) {
				Log.Info("読み込み=" + loadCnt_);
			}
			throw e;
		} finally {
			if (inf != null) {
				inf.Close();
			}
			inf = null;
			s = null;
			data = null;
		}
		AppData.Gc();
		loadCnt_++;
		// An empty character flags array is sized to the character count, which is only known
		// after charas.txt is read.
		if (apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS].Length == 0) {
			apdat_.sysSave_.bins[AppData.SYSSAVEB_CHARAS] = new byte[apdat_.characters_.Length];
		}
		apdat_.LoadTakeData();
		Log.Info("読み込み=" + loadCnt_ + "/" + loadMax_);
	}
	
	/// <summary>
	/// Builds one instance of each listed type the first time a boot runs and keeps them in
	/// classLoad_.
	/// </summary>
	private void ClassLoad() {
		if (classLoad_ == null) {
			classLoad_ = new Vector();
			classLoad_.AddElement(new SubForm());
			classLoad_.AddElement(new RankForm());
			classLoad_.AddElement(new DelayEvent());
			classLoad_.AddElement(new Human(true));
			classLoad_.AddElement(new Map());
			classLoad_.AddElement(new MapChip());
			classLoad_.AddElement(new MainPanel());
			classLoad_.AddElement(new TextLayout());
			classLoad_.AddElement(new DelayEvent());
			classLoad_.AddElement(new EventData());
			classLoad_.AddElement(new Character());
			classLoad_.AddElement(new ChipModel());
			classLoad_.AddElement(new ItemData());
			classLoad_.AddElement(new Building());
			classLoad_.AddElement(new Map());
			classLoad_.AddElement(new MapChip());
			classLoad_.AddElement(new RouteNode(-1, -1));
			classLoad_.AddElement(new DelayEvent());
		}
	}

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

}
