using kairo.unity.form;
using kairo.unity.ui;

namespace surface {
	/// <summary>
	/// The game's view on the screen: its place, size and scale, the touch effects, and the touch regions the forms
	/// register while they draw. A tap on a region drawn by the top form acts by its kind, once the form's OnTouchEvent
	/// lets it through: 0 a menu command (SetTouchValue(196608, value)), 3 a row (value = type | index:
	/// SetTouchValue(type, index)), each followed by the select key; 2 the select key; 1 and 4 the key 1 &lt;&lt; value.
	/// Other kinds are the form's own (SetTouchValue(kind, value), then select).
	/// </summary>
	public class GameView {
		public const int TOUCH_MENU = 196608;
		const int KEY_SELECT = 1048576;
		static GameView instance_;
		public int lastTouchX;
		public int lastTouchY;
		FormBase drawing_;
		int touchId_ = -1;
		int firstTouchId_ = -1;

		public static GameView GetInstance() {
			if (instance_ == null) {
				instance_ = new GameView();
			}
			return instance_;
		}

		/// <summary>The view's left edge on the screen (the console screen is the game area itself: 0, 0, 100 %).</summary>
		public int GetX() {
			return 0;
		}

		public int GetY() {
			return 0;
		}

		/// <summary>Screen pixels per game pixel, in percent.</summary>
		public int GetScaleRatio() {
			return 100;
		}

		public int GetGameWidth() {
			return IApplication.GetCurrentApp().GetWidth();
		}

		public int GetGameHeight() {
			return IApplication.GetCurrentApp().GetHeight();
		}

		/// <summary>The width of the soft key bars at the sides of the view (none: the soft keys are keys).</summary>
		public int GetSideSoftWidth() {
			return 0;
		}

		/// <summary>True while a touch is held on a region of the kind.</summary>
		public bool CheckTouch(int kind) {
			return touchId_ == kind;
		}

		/// <summary>True when the touch held now began on a region of the kind.</summary>
		public bool CheckFirstTouch(int kind) {
			return firstTouchId_ == kind;
		}

		/// <summary>Part index of the view's highlight bar (8 left end, 9 middle, 10 right end), stretched to w x h.</summary>
		public void DrawScaledImage(Graphics g, float x, float y, float w, float h, int index) {
			g.FillRect(x, y, w, h);
		}

		/// <summary>Marks what a touch picked (nothing draws the marks here).</summary>
		public TouchEffect AddEffect(int type, int x, int y, int time, object arg) {
			return new TouchEffect(arg);
		}

		/// <summary>A form starts drawing: its regions are its own.</summary>
		public void BeginDraw(FormBase form) {
			drawing_ = form;
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value) {
			AddTouch(g, kind, x, y, w, h, value, null);
		}

		public static void AddTouch(Graphics g, int kind, int x, int y, int w, int h, int value, TouchOption option) {
			GetInstance().Add(kind, x + g.GetOriginX(), y + g.GetOriginY(), w, h, value, option);
		}

		/// <summary>Draws the seb's frame at (x, y) and makes its box a region for the key 1 &lt;&lt; key.</summary>
		public static void AddTouch(Graphics g, int kind, int x, int y, Seb seb, int frame, int key) {
			seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			short[] r = seb.GetBoundingRect(frame);
			AddTouch(g, kind, x + r[0], y + r[1], r[2], r[3], key);
		}

		/// <summary>The whole view as a region.</summary>
		public static void AddTouch(int kind) {
			GameView view = GetInstance();
			view.Add(kind, 0, 0, view.GetGameWidth(), view.GetGameHeight(), 0, null);
		}

		void Add(int kind, int x, int y, int w, int h, int value, TouchOption option) {
			FormBase owner = drawing_;
			Canvas.GetInstance().AddTouchComponent(new TouchComponent(kind, x, y, w, h, value, option, e => OnTouch(owner, e)));
		}

		void OnTouch(FormBase owner, TouchEvent e) {
			lastTouchX = e.x;
			lastTouchY = e.y;
			if (e.type == TouchEvent.DOWN) {
				firstTouchId_ = touchId_ = e.component.id;
			} else if (e.type == TouchEvent.UP || e.type == 3) {
				firstTouchId_ = touchId_ = -1;
			}
			if (e.type != TouchEvent.CLICK || owner != FormManager.GetInstance().GetTopForm()) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			int value = e.component.value;
			switch (e.component.id) {
			case 0:
				owner.SetTouchValue(TOUCH_MENU, value);
				canvas.KeyClick(KEY_SELECT);
				break;
			case 1:
			case 4:
				canvas.KeyClick(1 << value);
				break;
			case 2:
				canvas.KeyClick(KEY_SELECT);
				break;
			case 3:
				owner.SetTouchValue((int)(value & 0xffff0000), value & 0xffff);
				canvas.KeyClick(KEY_SELECT);
				break;
			default:
				owner.SetTouchValue(e.component.id, value);
				canvas.KeyClick(KEY_SELECT);
				break;
			}
		}
	}
}
