using java.lang;
using java.util;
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
		// left, right
		string[] softLabels_ = { "", "" };
		// {type, value} pairs
		Vector touchValues_ = new Vector();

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
			for (int i = 0; i < touchValues_.Size(); i++) {
				int[] tv = (int[])touchValues_.ElementAt(i);
				if (tv[0] == type) {
					return tv[1];
				}
			}
			return 0;
		}

		public override void SetTouchValue(int type, int value) {
			for (int i = 0; i < touchValues_.Size(); i++) {
				int[] tv = (int[])touchValues_.ElementAt(i);
				if (tv[0] == type) {
					tv[1] = value;
					return;
				}
			}
			touchValues_.AddElement(new int[] { type, value });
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

		/// <summary>The two extra soft keys are not shown here.</summary>
		public void SetSoftLabel(string left, string right, string left2, string right2) {
			softLabels_ = new string[] { left, right };
			if (formMan_.GetTopForm() == this) {
				ApplySoftLabel();
			}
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
			if (StringEx.Length(fmt) == 0) {
				return tabArgs;
			}
			string[] args = StringUtil.Split(tabArgs, "\t");
			string s = Language.LT(fmt);
			int len = StringEx.Length(s);
			string result = string.Empty;
			for (int i = 0; i < len; i++) {
				char c = StringEx.CharAt(s, i);
				char close = c == '<' ? '>' : c == '%' ? '%' : '\0';
				if (close != '\0') {
					int n = 0;
					int j = i + 1;
					for (; j < len && Digit(StringEx.CharAt(s, j)) >= 0; j++) {
						n = n * 10 + Digit(StringEx.CharAt(s, j));
					}
					if (j > i + 1 && j < len && StringEx.CharAt(s, j) == close) {
						if (n < args.Length) {
							result += args[n];
						}
						i = j;
						continue;
					}
				}
				result += c;
			}
			return result;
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
			string[] parts = StringUtil.Split(s, ",");
			Font font = g.GetFont(null);
			int size = StringEx.Length(parts[0]) > 0 ? JInteger.ParseInt(parts[0]) : font.GetSize();
			string rest = s.IndexOf(',') >= 0 ? s.Substring(s.IndexOf(',')) : "";
			TextFormat lf = TextFormat.Create(size + rest);
			while (size > 8 && font.StringWidth(lf, str) > width) {
				size--;
				lf = TextFormat.Create(size + rest);
			}
			return lf;
		}

		/// <summary>Money as text: the yen mark and the digits in groups of three.</summary>
		public static string YEN(long v) {
			if (v < 0) {
				return "-¥" + AppData.CommaSeparate(-v);
			}
			return "¥" + AppData.CommaSeparate(v);
		}

		public static bool Jp() {
			return Language.Japanese();
		}
	}
}
