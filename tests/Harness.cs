using System;
using System.IO;
using System.Reflection;
using kairo.unity.form;
using main;

namespace Tests {
	// Starts main.Main through the Player's own loop, on a fresh save folder, as the program joins it.
	public sealed class Game : IDisposable {
		public readonly string SaveDir;
		public readonly Player.Runner Runner;
		private readonly bool own_;

		public Game (string saveDir = null) {
			own_ = saveDir == null;
			SaveDir = saveDir ?? NewSaveDir();
			Directory.CreateDirectory(SaveDir);
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
			ResetSingletons();
			Runner = new Player.Runner();
			Runner.Out = new StringWriter();
		}

		// A fresh temporary save folder, for a test that starts the game more than once on it (the test deletes it).
		public static string NewSaveDir () {
			return Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		}

		// The game keeps singletons; a new start in the same process begins without them.
		static void ResetSingletons () {
			foreach (Type inAssembly in new[] { typeof(AppData), typeof(FormManager) }) {
				foreach (Type t in inAssembly.Assembly.GetTypes()) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
						if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType == t || f.Name == "apdat_")) {
							f.SetValue(null, null);
						}
					}
				}
			}
		}

		public AppData Data { get { return AppData.GetInstance(); } }
		public FormBase Top { get { return FormManager.GetInstance().GetTopForm(); } }
		public string Screen { get { return Runner.Screen(); } }

		// Runs frames until the condition holds; fails after max frames.
		public void Until (Func<bool> cond, int max = 600) {
			for (int i = 0; i < max; i++) {
				if (cond()) {
					return;
				}
				Runner.Frame();
			}
			throw new Exception("condition not reached; screen:\n" + Screen);
		}

		// Closes with select whatever dialogs are on top.
		public void Close () {
			while (Top is form.SubForm) {
				Runner.Key("select");
			}
		}

		public void ToTitle () {
			Until(() => Top is form.TitleForm);
			Runner.Frames(2);
		}

		// From the title: スタート, the first empty slot, the three names typed, はじめる; then the opening talks
		// (event 100) closed unless asked not to; ends in the town.
		public void NewGame (string village = "桃源郷", string family = "服部", string leader = "権兵衛", bool closeTalks = true) {
			ToTitle();
			Runner.Key("select");
			Runner.Key("select");
			foreach (string name in new[] { village, family, leader }) {
				Runner.Command("text " + name);
				Runner.Key("select");
				Runner.Key("down");
			}
			Runner.Key("select");
			Until(() => Data.frmGame_ != null && FormManager.GetInstance().GetFormIndex(Data.frmGame_) != -1);
			if (!closeTalks) {
				return;
			}
			for (int i = 0; i < 5 && !(Top is form.GameForm); i++) {
				Runner.Key("select");
			}
			Until(() => Top is form.GameForm);
		}

		// From the title: スタート, the first slot's saved game, 続きから; ends with the game screen on top.
		public void Continue () {
			ToTitle();
			Runner.Key("select");
			Runner.Key("select");
			Runner.Key("select");
			Until(() => Top is form.GameForm);
		}

		public void Dispose () {
			Runner.End();
			if (own_) {
				try { Directory.Delete(SaveDir, true); } catch (IOException) { }
			}
		}
	}
}
