using System.Collections.Generic;
using System.Text;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form {
	/// <summary>
	/// The game's form base: the shared singletons, the soft labels, the touch values and the text helpers.
	/// </summary>
	public class MyFormBase : FormBase {
		public AppData apdat_;
		public Canvas canvas_;
		public FormManager formMan_;
		public GameView view_;
		public IApplication app_;
		public SubForm dialog_;
		// left, right, then the two extra soft keys (null when absent)
		string[] softLabels_ = { "", "", null, null };
		Dictionary<int, int> touchValues_ = new Dictionary<int, int>();

		public MyFormBase(int formId) : base(formId) {
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			view_ = GameView.GetInstance();
			app_ = IApplication.GetCurrentApp();
		}

		public override bool Init() {
			base.Init();
			apdat_ = AppData.GetInstance();
			ApplySoftLabel();
			return true;
		}

		public override bool Update() {
			return true;
		}

		public override bool Resume() {
			base.Resume();
			ApplySoftLabel();
			return true;
		}

		public override bool Finish() {
			base.Finish();
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			view_.BeginDraw(this);
		}

		public override int GetTouchValue(int type, int index) {
			int v;
			return touchValues_.TryGetValue(type, out v) ? v : 0;
		}

		public override void SetTouchValue(int type, int value) {
			touchValues_[type] = value;
		}

		/// <summary>The tap of a region drawn by this form (see GameView); true when the form lets the view act on it.</summary>
		public override bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		public bool Push(FormBase form) {
			return formMan_.Push(form);
		}

		public void SetSoftLabel(string left, string right) {
			SetSoftLabel(left, right, null, null);
		}

		public void SetSoftLabel(string left, string right, string left2, string right2) {
			softLabels_ = new string[] { left ?? "", right ?? "", left2, right2 };
			if (formMan_.GetTopForm() == this) {
				ApplySoftLabel();
			}
		}

		/// <summary>The soft labels this form shows: left, right, then the extra ones it has.</summary>
		public string[] GetSoftLabels() {
			List<string> list = new List<string>();
			foreach (string s in softLabels_) {
				if (s != null) {
					list.Add(s);
				}
			}
			return list.ToArray();
		}

		void ApplySoftLabel() {
			canvas_.SetSoftLabel(softLabels_[0], softLabels_[1]);
			canvas_.UpdateSoftLabel();
		}

		/// <summary>True while this form is the top form, the one that takes the keys.</summary>
		public bool Active() {
			return formMan_.GetTopForm() == this;
		}

		/// <summary>The text in the current language.</summary>
		public static string LT(string s) {
			return Language.LT(s);
		}

		/// <summary>
		/// The text in the current language with &lt;0&gt;, &lt;1&gt; … (or %0%, also in full-width digits) filled from the
		/// tab-separated args. An empty format leaves the args as they are.
		/// </summary>
		public static string LT(string fmt, string tabArgs) {
			if (string.IsNullOrEmpty(fmt)) {
				return tabArgs ?? "";
			}
			string[] args = (tabArgs ?? "").Split('\t');
			string s = Language.LT(fmt);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				char close = c == '<' ? '>' : c == '%' ? '%' : '\0';
				if (close != '\0') {
					int n = 0;
					int j = i + 1;
					for (; j < s.Length && Digit(s[j]) >= 0; j++) {
						n = n * 10 + Digit(s[j]);
					}
					if (j > i + 1 && j < s.Length && s[j] == close) {
						if (n < args.Length) {
							sb.Append(args[n]);
						}
						i = j;
						continue;
					}
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		static int Digit(char c) {
			if (c >= '0' && c <= '9') {
				return c - '0';
			}
			if (c >= '０' && c <= '９') {
				return c - '０';
			}
			return -1;
		}

		/// <summary>A text format: "font size,x offset,y offset" (empty parts keep the default).</summary>
		public static TextFormat LF(string s) {
			return TextFormat.Create(s);
		}

		/// <summary>The format s with its font size made small enough that str fits in width.</summary>
		public static TextFormat LF(string s, Graphics g, string str, int width) {
			string[] parts = (s ?? "").Split(',');
			Font font = g.GetFont(null);
			int size = parts[0].Length > 0 ? int.Parse(parts[0]) : font.GetSize();
			string rest = s != null && s.IndexOf(',') >= 0 ? s.Substring(s.IndexOf(',')) : "";
			TextFormat lf = TextFormat.Create(size + rest);
			while (size > 8 && font.StringWidth(lf, str) > width) {
				size--;
				lf = TextFormat.Create(size + rest);
			}
			return lf;
		}

		/// <summary>Money as text: the yen mark and the digits in groups of three.</summary>
		public static string YEN(long v) {
			return (v < 0 ? "-" : "") + "¥" + System.Math.Abs(v).ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static bool Jp() {
			return Language.Japanese();
		}
	}
}
