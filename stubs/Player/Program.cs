// Stand-in for the engine's player: a console program that does the engine's part and no more.
// It creates main.Main, runs its life cycle once a frame (update, then draw), feeds it the input
// typed as commands, and prints what the screen shows.
using System;
using System.IO;
using System.Text;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;

namespace Player {
	public class Runner {
		// Key names of the Player's `key` command and their Canvas bits.
		public static int KeyBits (string name) {
			switch (name) {
			case "*": return 1 << 10;
			case "#": return 1 << 11;
			case "left": return 1 << 16;
			case "up": return 1 << 17;
			case "right": return 1 << 18;
			case "down": return 1 << 19;
			case "select": return 1 << 20;
			case "soft1": return 1 << 21;
			case "soft2": return 1 << 22;
			}
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') {
				return 1 << (name[0] - '0');
			}
			throw new ArgumentException("unknown key: " + name);
		}

		public main.Main App { get; private set; }
		public TextWriter Out { get; set; } = Console.Out;

		public Runner () {
			App = new main.Main();
			App.Create();
		}

		public bool Ended { get { return App.IsTerminated || FormManager.GetInstance().GetFormsNum() == 0; } }

		// One frame: the keys held, update, then draw.
		public void Frame (int keys = 0) {
			if (Ended) {
				return;
			}
			Canvas.GetInstance().SetInput(keys);
			App.Update();
			App.Draw();
		}

		public void Frames (int n) {
			for (int i = 0; i < n && !Ended; i++) {
				Frame();
			}
		}

		public void Key (string name) {
			Frame(KeyBits(name));
			Frame();
		}

		public void Touch (int x, int y) {
			Canvas.GetInstance().PostTouch(new TouchEvent(TouchEvent.TAP, x, y, 0, 0));
			Frame();
		}

		public void Drag (int x1, int y1, int x2, int y2) {
			Canvas.GetInstance().PostTouch(new TouchEvent(TouchEvent.DRAG, x1, y1, x2 - x1, y2 - y1));
			Frame();
		}

		// Two fingers at (x, y) pinch by n: the change in their distance (spreading is positive).
		public void Pinch (int x, int y, int n) {
			Canvas canvas = Canvas.GetInstance();
			canvas.PostTouch(new TouchEvent(TouchEvent.DOWN, x, y, 0, 0));
			canvas.PostTouch(new TouchEvent(TouchEvent.PINCH, x, y, 0, 0) { pinch = n });
			canvas.PostTouch(new TouchEvent(TouchEvent.UP, x, y, 0, 0));
			Frame();
		}

		// The form stack, each text drawn in the last frame with its position, the soft labels, and the music
		// on channel 0 with its volume.
		public string Screen () {
			StringBuilder sb = new StringBuilder();
			FormManager fm = FormManager.GetInstance();
			sb.Append("forms:");
			for (int i = 0; i < fm.GetFormsNum(); i++) {
				sb.Append(' ').Append(fm.GetForm(i));
			}
			sb.Append('\n');
			foreach (var t in Canvas.GetInstance().GetGraphics().Texts) {
				sb.Append("  (").Append(t.x).Append(',').Append(t.y).Append(") ").Append(t.text.Replace("\n", "\\n")).Append('\n');
			}
			Canvas canvas = Canvas.GetInstance();
			sb.Append("soft: ").Append(canvas.GetSoftLabelL()).Append(" | ").Append(canvas.GetSoftLabelR()).Append('\n');
			kairo.unity.util.SoundPlayer sound = kairo.unity.util.SoundPlayer.GetInstance();
			kairo.unity.sound.SoundBase music = sound.Music();
			sb.Append("music: ").Append(music == null ? "-" : music.Index + " at " + (sound.Mute[0] ? 0 : sound.Volume[0])).Append('\n');
			return sb.ToString();
		}

		// Runs one command line; false at an unknown command.
		public bool Command (string line) {
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("//")) {
				return true;
			}
			switch (w[0]) {
			case "frames": Frames(int.Parse(w[1])); return true;
			case "key": Key(w[1]); return true;
			case "touch": Touch(int.Parse(w[1]), int.Parse(w[2])); return true;
			case "drag": Drag(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4])); return true;
			case "pinch": Pinch(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3])); return true;
			case "text": kfw.panel.MainPanel.QueueText(line.Trim().Substring(4).Trim()); return true;
			case "screen": Out.Write(Screen()); return true;
			}
			return false;
		}

		// The app goes to the background, then ends, as the engine closes it.
		public void End () {
			App.Suspend();
			App.Destroy();
		}
	}

	public static class Program {
		public static int Main (string[] args) {
			Console.OutputEncoding = Encoding.UTF8;
			if (Environment.GetEnvironmentVariable("GAME_REGIST_SERVER") != "off") {
				RegistServer.Start(kairo.common.cfg.Config.REGIST_URL);
			}
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Runner runner = new Runner();
			string line;
			while ((line = input.ReadLine()) != null) {
				if (!runner.Command(line)) {
					Console.WriteLine("unknown command: " + line);
				}
				if (runner.Ended) {
					Console.WriteLine("[the app has ended]");
					break;
				}
			}
			runner.End();
			RegistServer.Stop();
			return 0;
		}
	}
}
