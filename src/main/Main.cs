/*
 * Runs the app's lifecycle on top of IApplication. OnCreate starts the native plugin, sets the 240
 * by 280 viewport, shows the boot form and loads soft key labels and UI text. OnUpdate then steps
 * the FormManager each frame, counts down the jingle and turns any failure into an error dialog.
 * OnSuspend saves a running game and OnDestroy closes the plugin, while SetJingle and the frame
 * loop share the static jingle fields.
 */
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.common.cfg;
using System;
using kairo.unity.form;
using kairo.unity.sound;
using java.lang;
using analytics;
using form;

namespace main {
	public class Main : IApplication {
		public static SoundBase jingle_;
		public static int jingleWait_;

		public Main () {
			base.Init(this);
		}
		
		public static Main GetInstance () {
			return (Main) IApplication.GetCurrentApp();
		}

		protected override void OnCreate () {
			base.OnCreate();
			native.AppPlugin.Init(Language.Get(), Config.PRINT, Config.BASE64_PUBLIC_KEY);
			SetViewport(240,280);
			AppData apdat = AppData.GetInstance();
			Canvas display = Canvas.GetInstance();
			display.SetBackground(Graphics.GetColorOfRGB(0, 0, 0));
			FormManager formManager = FormManager.GetInstance();
			display.SetDisplayCurrent(this);
			
			formManager.ChangeCurrentForm(apdat.frmBoot_);
			JarInflater inflater = null;
			try {
				// Both tables come from the archive in record 1 as tab-separated lines, and
				// text.txt also turns literal \n into line breaks; a missing file keeps the
				// current table, and any failure is only logged so startup goes on.
				inflater = new JarInflater(RecordStore.ReadRecord(1, 0));
				string[] texts = null;
				string[][] table = null;
				texts = StringUtil.LoadStringArray(inflater, "softkey.txt");
				if (texts != null) {
					table = new string[texts.Length][];
					for (int i = 0; i < table.Length; i++) {
						table[i] = StringUtil.Split(texts[i], "\t", false, false, false);
					}
					Language.SetSoftLabelTable(table);
				}
				texts = StringUtil.LoadStringArray(inflater, "text.txt");
				if (texts != null) {
					table = new string[texts.Length][];
					for (int i = 0; i < table.Length; i++) {
						texts[i] = StringUtil.Replace(texts[i], "\\n", "\n");
						table[i] = StringUtil.Split(texts[i], "\t", false, false, false);
					}
					Language.SetTextTable(table);
				}
			} catch (System.Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
			}
			finally 
			{
				if (inflater != null)
				{
					inflater.Close();
				}
			}
		}

		protected override void OnUpdate () {
			AppData apdat = AppData.GetInstance();
			Canvas canvas = Canvas.GetInstance();
			FormManager formManager = FormManager.GetInstance();
			try {
				// The target is reset to 20 every frame before the debug overrides, so an override
				// lasts only while its flag or key holds.
				formManager.SetTargetFps(20);
				formManager.Execute();
				apdat.PlaySeFinal();
				// Once the jingle reports state 3 or 0, jingleWait_ counts down one per frame;
				// with the default 20 it clears on the 21st such frame, which also restores the
				// BGM volume.
				if (jingle_ != null) {
					if ((jingle_.GetState() == 3) ||
						(jingle_.GetState() == 0)) {
						if (jingleWait_-- <= 0) {
							SetJingle(null);
						}
					}
				}
				if (Config.FPS_UNLIMITED) {
					formManager.SetTargetFps(120);
				}
				if (Config.DEBUG_FAST && canvas.CheckKeyState(16)) {
					formManager.SetTargetFps(400);
				}
				if (Config.DEBUG_SLOW && canvas.CheckKeyState(1024)) {
					formManager.SetTargetFps(2);
				}
				// With vsync off, Unity's targetFrameRate takes effect and follows the form
				// manager's target.
				UnityEngine.QualitySettings.vSyncCount = 0;
				UnityEngine.Application.targetFrameRate = formManager.GetTargetFps();
			} catch (NotPermitException e) {
				Dialog dialog = new Dialog(0, "確認");
				dialog.SetText(Language.LT("起動できません。", "") + "<br>" + e.DisplayMessage);
				dialog.Show();
				formManager.RemoveAllForms();
				if (formManager.GetFormsNum() == 0) {
					Terminate();
				}
			} catch (System.Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
				// With a loaded save, the exception and the open form list are appended to the
				// system save error log, kept to its last 1024 characters, and saved; a failing
				// save is ignored so the dialog still shows. Holding key bit 2048 swaps the forms
				// for an SpForm holding the exception.
				bool sp = false;
				if (apdat.save_ == null) {
					Dialog d = new Dialog(0, "ｴﾗｰ");
					d.SetText("エラーが発生しました。" + (Config.DEBUG ? "\n" + e : ""));
					d.Show();
					if ((canvas.GetKeypadState() & 2048) != 0) {
						sp = true;
					}
				} else {
					string s = "";
					for (int i = 0; i < formManager.GetFormsNum(); i++) {
						s += formManager.GetForm(i) + "\n";
					}
					apdat.sysSave_.strs[AppData.SYSSAVES_ERROR] += e + ":" + s;
					if (apdat.sysSave_.strs[AppData.SYSSAVES_ERROR].Length > 1024) {
						apdat.sysSave_.strs[AppData.SYSSAVES_ERROR] = apdat.sysSave_.strs[AppData.SYSSAVES_ERROR].Substring(apdat.sysSave_.strs[AppData.SYSSAVES_ERROR].Length - 1024);
					}
					try {
						apdat.SaveSystem();
					} catch (System.Exception e1) {
					}
					Dialog d = new Dialog(0, "ｴﾗｰ");
					d.SetText("エラーが発生しました。" + (Config.DEBUG ? "\n" + e : ""));
					d.Show();
					if ((canvas.GetKeypadState() & 2048) != 0) {
						sp = true;
					}
				}
				if (sp) {
					formManager.RemoveAllForms();
					formManager.Push(new SpForm(e));
				} else {
					formManager.RemoveAllForms();
				}
				if (formManager.GetFormsNum() == 0) {
					Terminate();
				}
			}
		}
		
		protected override void OnDraw()
		{
			try {
				FormManager formManager = FormManager.GetInstance();
				formManager.OnDraw();
			} catch (System.Exception e) {
				Log.Info(e);
			}
		}
		
		protected override void OnResume()
		{
		}

		protected override void OnSuspend()
		{
			AnalyticsTracker.DispatchPageView();
			// A game left by the app's suspend is kept as the slot's interrupted (auto) save.
			AppData apdat = AppData.GetInstance();
			if (apdat.save_ != null && FormManager.GetInstance().GetFormIndex(apdat.frmGame_) != -1) {
				apdat.SaveGame(AppData.currentSaveSlot_, true);
			}
		}

		protected override void OnDestroy()
		{
			native.AppPlugin.Finish();
		}

		//音楽再生(短音)
		public static void SetJingle (SoundBase sound, int wait = 20) {
			AppData apdat = AppData.GetInstance();
			SoundPlayer player = SoundPlayer.GetInstance();
			jingle_ = sound;
			jingleWait_ = wait;
			if (jingle_ == null) {
				// A set jingle mutes channel 0. Clearing it restores the BGM level times 51,
				// e.g. 5 gives 255.
				player.SetVolume(0, apdat.sysSave_.ints[AppData.SYSSAVEI_BGM_LEVEL] * 51);
			} else {
				player.SetVolume(0, 0);
			}
		}
		//ジングル中の音楽を取得
		public static SoundBase GetJingle () {
			return jingle_;
		}

		public override FormManagerBase GetFormManager () {
			return FormManager.GetInstance();
		}
	}
}
