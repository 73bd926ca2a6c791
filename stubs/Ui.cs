// Stand-in for the framework's UI layer (kairo.unity.ui, kairo.unity.util.TextLayout): the renderer
// (Graphics records the text drawn in each frame with its position; images are blank), the resource
// packs (ResourceManager, Seb: plain-text zips built from res/records), the key and touch input the
// Player feeds (Canvas), the system dialog (prints its text) and the application life cycle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.io;
using kairo.unity.sound;
using kairo.unity.util;

namespace kairo.unity.ui {
	// Anchor bits: 1 left, 2 horizontal centre, 4 right, 16 top, 32 vertical centre, 64 bottom.
	public class Graphics {
		public List<(string text, int x, int y)> Texts = new List<(string text, int x, int y)>();
		private int color_;
		private int originX_, originY_;
		private Font font_ = new Font();
		private int[] renderMode_ = { 0, 255, 0 };
		private readonly Stack<int[]> renderModes_ = new Stack<int[]>();
		private readonly Stack<Matrix> matrices_ = new Stack<Matrix>();
		private readonly MeshManager mesh_ = new MeshManager();

		// Back to the state at the start of a frame: no text, no origin, matrix or blending.
		public void Reset() {
			Texts.Clear();
			originX_ = originY_ = 0;
			renderMode_ = new int[] { 0, 255, 0 };
			renderModes_.Clear();
			matrices_.Clear();
		}

		public static int GetColorOfRGB(int r, int g, int b) {
			return ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
		}

		public void SetColor(int color) {
			color_ = color;
		}

		public void SetColor(int r, int g, int b) {
			color_ = GetColorOfRGB(r, g, b);
		}

		public int GetColor() {
			return color_;
		}

		// The top-left corner of a w x h box whose anchor point is x, y.
		public static int[] GetAnchorPosition(int x, int y, int w, int h, int anchor) {
			if ((anchor & 2) != 0) {
				x -= w / 2;
			} else if ((anchor & 4) != 0) {
				x -= w;
			}
			if ((anchor & 32) != 0) {
				y -= h / 2;
			} else if ((anchor & 64) != 0) {
				y -= h;
			}
			return new int[] { x, y };
		}

		public void SetOrigin(int x, int y) {
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX() {
			return originX_;
		}

		public int GetOriginY() {
			return originY_;
		}

		public Font GetFont(Font font) {
			return font_;
		}

		public void SetFont(Font font) {
			font_ = font;
		}

		public void DrawString(string str, float x, float y) {
			DrawString(str, x, y, 0);
		}

		public void DrawString(string str, float x, float y, int anchor) {
			Texts.Add((str, (int)x + originX_, (int)y + originY_));
		}

		public void DrawString(TextFormat format, string str, float x, float y) {
			DrawString(format, str, x, y, 0);
		}

		// The format's offsets apply to the text of other languages only, as in the callers.
		public void DrawString(TextFormat format, string str, float x, float y, int anchor) {
			if (format != null && !Language.Japanese()) {
				x = format.GetX(x);
				y = format.GetY(y);
				anchor = format.GetAnchor(anchor);
			}
			DrawString(str, x, y, anchor);
		}

		public void DrawStringBold(string str, float x, float y, int edgeColor) {
			DrawString(str, x, y, 0);
		}

		public void DrawStringBold(string str, float x, float y, int edgeColor, int anchor) {
			DrawString(str, x, y, anchor);
		}

		public void DrawStringBold(TextFormat format, string str, float x, float y, int edgeColor, int anchor) {
			DrawString(format, str, x, y, anchor);
		}

		// Clips are not kept: the text records take no notice of them.
		public void SetClip(float x, float y, float w, float h) {
		}

		public void ClearClip() {
		}

		public void ClipRect(float x, float y, float w, float h, bool push) {
		}

		public void PopClip() {
		}

		public void SetImageClip(float x, float y, float w, float h) {
		}

		public void ClearImageClip() {
		}

		// Operator 0 copies, 1 blends (src and dst ratios out of 255), 2 multiplies.
		public void SetRenderMode() {
			SetRenderMode(0, 255, 0);
		}

		public void SetRenderMode(int op, int srcRatio) {
			SetRenderMode(op, srcRatio, 255 - srcRatio);
		}

		public void SetRenderMode(int op, int srcRatio, int dstRatio) {
			renderMode_ = new int[] { op, srcRatio, dstRatio };
		}

		public void PushRenderMode(int op, int srcRatio, int dstRatio) {
			renderModes_.Push(renderMode_);
			SetRenderMode(op, srcRatio, dstRatio);
		}

		public void PopRenderMode() {
			renderMode_ = renderModes_.Pop();
		}

		public int GetRenderModeOperator() {
			return renderMode_[0];
		}

		public int GetRenderModeSrcRatio() {
			return renderMode_[1];
		}

		public void PushMatrix(Matrix m) {
			matrices_.Push(m);
		}

		public void PopMatrix() {
			matrices_.Pop();
		}

		// Turns x, y into the coordinates of the pushed matrix until EndLocalCoordination.
		public void BeginLocalCoordination(ref int x, ref int y) {
			if (matrices_.Count > 0) {
				Matrix m = matrices_.Peek();
				x = (int)m.InverseX(x);
				y = (int)m.InverseY(y);
			}
		}

		public void EndLocalCoordination() {
		}

		public void SetFlipMode(int mode) {
		}

		public void SetCameraDepth(float depth) {
		}

		public MeshManager GetMeshManager() {
			return mesh_;
		}

		public void SetSharpnessEnable(bool enable) {
		}

		public void SetSharpnessEnable(bool enable, int level, int width, int height) {
		}

		// Drawing with blank images and no pixels: nothing to do.
		public void FillRect(float x, float y, float w, float h) {
		}

		public void FillRoundRect(float x, float y, float w, float h, float r) {
		}

		public void FillArc(float x, float y, float w, float h, int start, int arc) {
		}

		public void FillTriangle(float x1, float y1, float x2, float y2, float x3, float y3) {
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width) {
		}

		public void DrawImage(Image img, float x, float y) {
		}

		public void DrawImage(Image img, float x, float y, float sx, float sy, float w, float h) {
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, float sx, float sy, float sw, float sh) {
		}

		public void CopyArea(float x, float y, float w, float h, float dx, float dy) {
		}

		public void Dispose(bool disposeImage) {
			Texts.Clear();
		}
	}

	// Text size in pixels: half-width characters (ASCII, half-width kana) take half of it.
	public class Font {
		private int size_ = 12;

		public int GetSize() {
			return size_;
		}

		public void SetSize(int size) {
			size_ = size;
		}

		public int GetHeight() {
			return size_;
		}

		public int StringWidth(string str) {
			return Width(str, size_);
		}

		public int StringWidth(TextFormat format, string str) {
			return Width(str, format != null && format.GetFont() != -1 ? format.GetFont() : size_);
		}

		private static int Width(string str, int size) {
			int w = 0;
			foreach (char c in str) {
				w += (c < 0x80 || (c >= 0xff61 && c <= 0xff9f)) ? size / 2 : size;
			}
			return w;
		}
	}

	// A text format written "size,dx,dy[,anchor]"; an empty field keeps the caller's value.
	public class TextFormat {
		private int font_ = -1;
		private float dx_, dy_;
		private int anchor_ = -1;

		public static TextFormat Create(string format) {
			TextFormat f = new TextFormat();
			string[] p = (format ?? "").Split(',');
			if (p.Length > 0 && p[0].Trim() != "") {
				f.font_ = int.Parse(p[0]);
			}
			if (p.Length > 1 && p[1].Trim() != "") {
				f.dx_ = float.Parse(p[1]);
			}
			if (p.Length > 2 && p[2].Trim() != "") {
				f.dy_ = float.Parse(p[2]);
			}
			if (p.Length > 3 && p[3].Trim() != "") {
				f.anchor_ = int.Parse(p[3]);
			}
			return f;
		}

		public int GetFont() {
			return font_;
		}

		public float GetX(float x) {
			return x + dx_;
		}

		public float GetY(float y) {
			return y + dy_;
		}

		public int GetAnchor(int anchor) {
			return anchor_ == -1 ? anchor : anchor_;
		}
	}

	// A blank image of a given size.
	public class Image {
		public enum Format { ARGB4444, ARGB8888 }
		public enum Filter { NEAREST }

		private readonly int width_, height_;
		private Graphics graphics_;

		public Image(int width, int height) {
			width_ = width;
			height_ = height;
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter) {
			return new Image(width, height);
		}

		public int GetWidth() {
			return width_;
		}

		public int GetHeight() {
			return height_;
		}

		public Graphics GetGraphics() {
			if (graphics_ == null) {
				graphics_ = new Graphics();
			}
			return graphics_;
		}

		public void SetTransparentColor(int color) {
		}

		public void SetTransparentEnabled(bool enabled) {
		}

		public void Dispose() {
			graphics_ = null;
		}
	}

	// An animation: frames of sprite rows {layer, image, sx, sy, w, h, ox, oy, flipX, flipY};
	// image -1 is an empty layer. Every frame has GetLayersNum() rows.
	public class Seb {
		private readonly ResourceManager manager_;
		private readonly int[][][] frames_;
		private int frame_;

		public Seb(ResourceManager manager, int[][][] frames) {
			manager_ = manager;
			frames_ = frames;
		}

		// Parses one seb.inf line: frames split by '|', sprites by ';', a sprite being
		// "image sx sy w h ox oy [flipX flipY]" or "-" for an empty layer.
		public static Seb Parse(ResourceManager manager, string line) {
			string[] fs = line.Split('|');
			int[][][] frames = new int[fs.Length][][];
			int layers = 0;
			for (int f = 0; f < fs.Length; f++) {
				string[] ss = fs[f].Split(';');
				frames[f] = new int[ss.Length][];
				for (int s = 0; s < ss.Length; s++) {
					int[] row = new int[10];
					row[0] = s;
					row[1] = -1;
					string[] v = ss[s].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (!(v.Length == 1 && v[0] == "-")) {
						for (int i = 0; i < v.Length && i < 9; i++) {
							row[i + 1] = int.Parse(v[i]);
						}
					}
					frames[f][s] = row;
				}
				layers = Math.Max(layers, ss.Length);
			}
			for (int f = 0; f < frames.Length; f++) {
				int n = frames[f].Length;
				if (n < layers) {
					Array.Resize(ref frames[f], layers);
					for (int s = n; s < layers; s++) {
						frames[f][s] = new int[] { s, -1, 0, 0, 0, 0, 0, 0, 0, 0 };
					}
				}
			}
			return new Seb(manager, frames);
		}

		// Frame numbers past the last frame wrap round, as an animation does.
		private int[][] Rows(int frame) {
			int n = frames_.Length;
			return frames_[((frame % n) + n) % n];
		}

		public int[][] GetSprites(int frame) {
			return Rows(frame);
		}

		public int[] GetSprite(int frame, int layer) {
			return Rows(frame)[layer];
		}

		public int GetMaxFrame() {
			return frames_.Length;
		}

		public int GetLayersNum() {
			return frames_[0].Length;
		}

		public ResourceManager GetManager() {
			return manager_;
		}

		// {x, y, width, height} of the frame's sprites around the draw point.
		public short[] GetBoundingRect(int frame) {
			int[] r = Bounds(Rows(frame), null);
			return new short[] { (short)r[0], (short)r[1], (short)(r[2] - r[0]), (short)(r[3] - r[1]) };
		}

		// {left, top, right, bottom} over every frame.
		public int[] GetBoundingRect() {
			int[] r = null;
			foreach (int[][] rows in frames_) {
				r = Bounds(rows, r);
			}
			return r;
		}

		private static int[] Bounds(int[][] rows, int[] r) {
			foreach (int[] s in rows) {
				if (s[1] < 0) {
					continue;
				}
				if (r == null) {
					r = new int[] { s[6], s[7], s[6] + s[4], s[7] + s[5] };
				} else {
					r[0] = Math.Min(r[0], s[6]);
					r[1] = Math.Min(r[1], s[7]);
					r[2] = Math.Max(r[2], s[6] + s[4]);
					r[3] = Math.Max(r[3], s[7] + s[5]);
				}
			}
			return r ?? new int[4];
		}

		// Advances the animation by one frame.
		public void Frame() {
			frame_ = (frame_ + 1) % frames_.Length;
		}

		public int GetFrame() {
			return frame_;
		}

		// Draws the animation's current frame.
		public void Draw(Graphics g, float x, float y, Image[] imgs, int layer) {
			DrawFrame(g, x, y, imgs, frame_, layer);
		}

		// layer -1 draws every layer.
		public void DrawFrame(Graphics g, float x, float y, Image[] imgs, int frame, int layer) {
			int[][] rows = Rows(frame);
			for (int i = 0; i < rows.Length; i++) {
				int[] s = rows[i];
				if ((layer != -1 && i != layer) || s[1] < 0) {
					continue;
				}
				int flip = s[8] + s[9] * 2;
				if (flip != 0) {
					g.SetFlipMode(flip);
				}
				g.DrawImage(imgs[s[1]], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
				if (flip != 0) {
					g.SetFlipMode(0);
				}
			}
		}
	}

	// A resource pack: a zip holding img.inf (one image a line: "width height"), seb.inf (one seb a
	// line, see Seb.Parse) and snd.inf (one sound a line: "frames"). Text after '#' describes the
	// blank placeholder. The names of the first three files can be given; null keeps the default.
	public class ResourceManager {
		public Image[] img = new Image[0];
		public Seb[] seb = new Seb[0];
		public SoundBase[] sound = new SoundBase[0];
		private readonly string imgName_, sebName_, sndName_;

		public ResourceManager(string imgName) : this(imgName, null, null, null, null, null, null) {
		}

		public ResourceManager(string imgName, string sebName, string sndName, string name4, string name5, string name6, string name7) {
			imgName_ = imgName ?? "img.inf";
			sebName_ = sebName ?? "seb.inf";
			sndName_ = sndName ?? "snd.inf";
		}

		public ResourceManager SetRecordNameBits(int bits) {
			return this;
		}

		public void Load(byte[] zip, int mode) {
			JarInflater inf = new JarInflater(zip);
			try {
				Load(inf, mode);
			} finally {
				inf.Close();
			}
		}

		// A file of the app's data folder (<app folder>/records/<name>).
		public void Load(string name, int mode) {
			Load(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "records", name)), mode);
		}

		public void Load(JarInflater inf, int mode) {
			List<Image> imgs = new List<Image>();
			foreach (string[] v in Lines(inf, imgName_)) {
				imgs.Add(new Image(int.Parse(v[0]), int.Parse(v[1])));
			}
			img = imgs.ToArray();
			List<Seb> sebs = new List<Seb>();
			foreach (string line in RawLines(inf, sebName_)) {
				sebs.Add(Seb.Parse(this, line));
			}
			seb = sebs.ToArray();
			List<SoundBase> snds = new List<SoundBase>();
			foreach (string[] v in Lines(inf, sndName_)) {
				snds.Add(new SoundBase(snds.Count, int.Parse(v[0])));
			}
			sound = snds.ToArray();
		}

		// The file's lines without the '#' descriptions and without empty lines.
		private static List<string> RawLines(JarInflater inf, string name) {
			List<string> lines = new List<string>();
			byte[] data = inf.GetData(name);
			if (data == null) {
				return lines;
			}
			foreach (string l in System.Text.Encoding.UTF8.GetString(data).Split('\n')) {
				int c = l.IndexOf('#');
				string s = (c >= 0 ? l.Substring(0, c) : l).Trim();
				if (s != "") {
					lines.Add(s);
				}
			}
			return lines;
		}

		private static IEnumerable<string[]> Lines(JarInflater inf, string name) {
			foreach (string l in RawLines(inf, name)) {
				yield return l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		public void DrawSeb(Graphics g, float x, float y, int index) {
			seb[index].Draw(g, x, y, img, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame) {
			seb[index].DrawFrame(g, x, y, img, frame, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int layer) {
			seb[index].DrawFrame(g, x, y, img, frame, layer);
		}

		// Draws the seb's current frame with its bounding box placed by the anchor at x, y.
		public void DrawSebAnchor(Graphics g, float x, float y, int index, int anchor) {
			Seb s = seb[index];
			short[] r = s.GetBoundingRect(s.GetFrame());
			int[] p = Graphics.GetAnchorPosition((int)x, (int)y, r[2], r[3], anchor);
			s.Draw(g, p[0] - r[0], p[1] - r[1], img, -1);
		}

		public void Dispose() {
			foreach (Image i in img) {
				i.Dispose();
			}
			foreach (SoundBase s in sound) {
				s.Stop();
			}
			img = new Image[0];
			seb = new Seb[0];
			sound = new SoundBase[0];
		}
	}

	// The system message box: Show prints "[dialog] <title>: <text>" and keeps it in Shown.
	public class Dialog {
		public static readonly List<(string title, string text)> Shown = new List<(string title, string text)>();
		private readonly string title_;
		private string text_ = "";

		public Dialog(int type, string title) {
			title_ = title;
		}

		public void SetText(string text) {
			text_ = text;
		}

		public void Show() {
			lock (Shown) {
				Shown.Add((title_, text_));
			}
			Console.WriteLine("[dialog] " + title_ + ": " + text_);
		}
	}

	// A touch as the form gets it: type DOWN, MOVE (dx, dy since the last event), CLICK (a tap), UP,
	// PINCH (pinch); component is the touch region hit where the gesture began.
	// TAP (x, y) and DRAG (x, y by dx, dy) are whole gestures the Player posts; Canvas splits them.
	public class TouchEvent {
		public const int DOWN = 0, UP = 1, CLICK = 5, MOVE = 8, PINCH = 12, TAP = -1, DRAG = -2;
		public int type, x, y, dx, dy, pinch;
		public TouchComponent component;

		public TouchEvent(int type, int x, int y, int dx, int dy) {
			this.type = type;
			this.x = x;
			this.y = y;
			this.dx = dx;
			this.dy = dy;
		}
	}

	// A touch region registered while drawing (Canvas.AddTouchComponent). After the top form's
	// OnTouchEvent returns true, the event goes on to handler (the region's own action), if any.
	public class TouchComponent {
		public delegate void Handler(TouchEvent e);
		public int id, value, x, y, w, h;
		public Handler handler;

		public TouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option, Handler handler) {
			this.id = id;
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.value = value;
			this.handler = handler;
		}

		public bool Contains(int px, int py) {
			return x <= px && px < x + w && y <= py && py < y + h;
		}
	}

	public class TouchOption {
		public static TouchOption Create(int flag) {
			return new TouchOption();
		}

		public static TouchOption Drag(int x, int y) {
			return new TouchOption();
		}

		public TouchOption Flag(int flag) {
			return this;
		}
	}

	// The screen and the keys. Key bits: '0'-'9' 1<<0..1<<9, '*' 1<<10, '#' 1<<11, left 1<<16,
	// up 1<<17, right 1<<18, down 1<<19, select 1<<20, soft1 1<<21, soft2 1<<22.
	public class Canvas {
		private static Canvas instance_;
		public static string LastBrowserUrl;
		// The number of the frame being drawn.
		public int FrameCount;
		private readonly Graphics graphics_ = new Graphics();
		private int input_, state_, pulse_;
		private readonly int[] held_ = new int[32];
		private int repeatInterval_ = 10, doubleInterval_ = 4;
		private readonly List<TouchEvent> touches_ = new List<TouchEvent>();
		private List<TouchComponent> components_ = new List<TouchComponent>();
		private List<TouchComponent> drawing_ = new List<TouchComponent>();
		private TouchComponent gesture_;
		private string softLabelL_ = "", softLabelR_ = "";

		public static Canvas GetInstance() {
			if (instance_ == null) {
				instance_ = new Canvas();
			}
			return instance_;
		}

		public Graphics GetGraphics() {
			return graphics_;
		}

		// Starts drawing a frame: clears the recorded texts and the touch regions being drawn; the
		// regions of the frame before stay in force for the input until this frame is drawn.
		public void BeginFrame() {
			FrameCount++;
			graphics_.Reset();
			drawing_ = new List<TouchComponent>();
		}

		public void EndFrame() {
			components_ = drawing_;
		}

		public void AddTouchComponent(TouchComponent c) {
			drawing_.Add(c);
		}

		// The keys held now (from the Player), used by the next DecideKeyState.
		public void SetInput(int heldKeyBits) {
			input_ = heldKeyBits;
		}

		// A TAP becomes DOWN, CLICK, UP; a DRAG becomes DOWN, MOVE, UP.
		public void PostTouch(TouchEvent e) {
			lock (touches_) {
				if (e.type == TouchEvent.TAP) {
					touches_.Add(new TouchEvent(TouchEvent.DOWN, e.x, e.y, 0, 0));
					touches_.Add(new TouchEvent(TouchEvent.CLICK, e.x, e.y, 0, 0));
					touches_.Add(new TouchEvent(TouchEvent.UP, e.x, e.y, 0, 0));
				} else if (e.type == TouchEvent.DRAG) {
					touches_.Add(new TouchEvent(TouchEvent.DOWN, e.x, e.y, 0, 0));
					touches_.Add(new TouchEvent(TouchEvent.MOVE, e.x + e.dx, e.y + e.dy, e.dx, e.dy));
					touches_.Add(new TouchEvent(TouchEvent.UP, e.x + e.dx, e.y + e.dy, 0, 0));
				} else {
					touches_.Add(e);
				}
			}
		}

		// The queued touches, each with the region hit where its gesture began (the last one
		// registered there), or none.
		public List<TouchEvent> TakeTouches() {
			List<TouchEvent> list;
			lock (touches_) {
				list = new List<TouchEvent>(touches_);
				touches_.Clear();
			}
			foreach (TouchEvent e in list) {
				if (e.type == TouchEvent.DOWN) {
					gesture_ = null;
					for (int i = components_.Count - 1; i >= 0; i--) {
						if (components_[i].Contains(e.x, e.y)) {
							gesture_ = components_[i];
							break;
						}
					}
				}
				e.component = gesture_;
			}
			return list;
		}

		// Latches the keys of this frame: held, newly pressed (pulse) and how long each is held.
		public void DecideKeyState() {
			int prev = state_;
			state_ = input_;
			pulse_ = state_ & ~prev;
			for (int i = 0; i < 32; i++) {
				held_[i] = (state_ & (1 << i)) != 0 ? held_[i] + 1 : 0;
			}
		}

		public int GetKeypadState() {
			return state_;
		}

		public bool CheckKeyPulse(int bits) {
			return (pulse_ & bits) != 0;
		}

		public bool CheckKeyState(int bits) {
			return (state_ & bits) != 0;
		}

		// True when newly pressed, then, held for repeatInterval frames, every doubleInterval frames.
		public bool CheckKeyRepeat(int bits) {
			if (CheckKeyPulse(bits)) {
				return true;
			}
			for (int i = 0; i < 32; i++) {
				int h = held_[i] - 1;
				if ((bits & (1 << i)) != 0 && h >= repeatInterval_ && (h - repeatInterval_) % doubleInterval_ == 0) {
					return true;
				}
			}
			return false;
		}

		public void SetKeyRepeatInterval(int frames) {
			repeatInterval_ = frames;
		}

		public void SetKeyDoubleInterval(int frames) {
			doubleInterval_ = Math.Max(1, frames);
		}

		// A key press made by the game (a touch standing for a key): it counts for this frame.
		public void KeyClick(int bits) {
			pulse_ |= bits;
			state_ |= bits;
		}

		public void SetSoftLabel(string left, string right) {
			softLabelL_ = left ?? "";
			softLabelR_ = right ?? "";
		}

		public void UpdateSoftLabel() {
		}

		public string GetSoftLabelL() {
			return softLabelL_;
		}

		public string GetSoftLabelR() {
			return softLabelR_;
		}

		public void SetBackground(int color) {
		}

		public void SetDisplayCurrent(IApplication app) {
		}

		public void SetLinearFilterEnable(bool enable) {
		}

		public static void OpenBrowser(string url) {
			LastBrowserUrl = url;
			Console.WriteLine("[browser] " + url);
		}
	}

	// The application and its life cycle. The engine side (Create, Update, Draw, Suspend,
	// Destroy) is what the Player calls.
	public abstract class IApplication {
		public delegate object UIMethod();
		private static IApplication current_;
		private int width_, height_;
		private int orientation_, defaultOrientation_;
		public bool IsTerminated;

		protected void Init(IApplication app) {
			current_ = app;
		}

		public static IApplication GetCurrentApp() {
			return current_;
		}

		protected virtual void OnCreate() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnDraw() { }
		protected virtual void OnResume() { }
		protected virtual void OnSuspend() { }
		protected virtual void OnDestroy() { }
		public abstract FormManagerBase GetFormManager();

		public void SetViewport(int width, int height) {
			width_ = width;
			height_ = height;
		}

		public int GetWidth() {
			return width_;
		}

		public int GetHeight() {
			return height_;
		}

		// The Lite build's package: the full version's with one letter more (the title's store link cuts it).
		public string GetPackageName() {
			return "com.example.townbuilderl";
		}

		// 0-3, quarter turns from the orientation the app started in.
		public int GetOrientation() {
			return orientation_;
		}

		public void SetOrientation(int orientation) {
			orientation_ = orientation;
		}

		public void ResetOrientation() {
			orientation_ = defaultOrientation_;
		}

		public void Terminate() {
			IsTerminated = true;
		}

		// There is one thread for the UI here: the call runs at once on the calling thread.
		public void RunOnUiThread(ThreadStart method, bool wait) {
			method();
		}

		public object RunOnUiThread(UIMethod method, bool wait) {
			return method();
		}

		public void Create() {
			OnCreate();
		}

		// One frame of the game: latch the keys, run the app, let the sounds play on by a frame.
		public void Update() {
			if (IsTerminated) {
				return;
			}
			Canvas.GetInstance().DecideKeyState();
			OnUpdate();
			SoundPlayer.GetInstance().Update();
		}

		public void Draw() {
			if (IsTerminated) {
				return;
			}
			Canvas canvas = Canvas.GetInstance();
			canvas.BeginFrame();
			OnDraw();
			canvas.EndFrame();
		}

		public void Suspend() {
			OnSuspend();
		}

		public void Destroy() {
			OnDestroy();
		}
	}
}

namespace kairo.unity.util {
	using kairo.unity.ui;

	// Draws text in a box (x, y, w, h), wrapped at the box width and at "\n" / "<br>", each line
	// placed by the anchor's horizontal bits and the block by its vertical bits.
	public class TextLayout {
		public static void Draw(Graphics g, string str, int x, int y, int w, int h, int color, int flags, int anchor) {
			Font font = g.GetFont(null);
			// Colour tags (<co=r,g,b>…</co>) only colour their text, which this renderer does not keep.
			string[] lines = Wrap(font, System.Text.RegularExpressions.Regex.Replace(str, "</?co[^>]*>", ""), w);
			int lh = font.GetHeight();
			int top = y;
			if ((anchor & 32) != 0) {
				top = y + (h - lines.Length * lh) / 2;
			} else if ((anchor & 64) != 0) {
				top = y + h - lines.Length * lh;
			}
			g.SetColor(color);
			for (int i = 0; i < lines.Length; i++) {
				int lw = font.StringWidth(lines[i]);
				int lx = (anchor & 2) != 0 ? x + (w - lw) / 2 : (anchor & 4) != 0 ? x + w - lw : x;
				g.DrawString(lines[i], lx, top + i * lh);
			}
		}

		// The lines of str: broken at "\n" / "<br>" and where a line gets wider than w.
		public static string[] Wrap(Font font, string str, int w) {
			List<string> lines = new List<string>();
			foreach (string para in str.Replace("<br>", "\n").Split('\n')) {
				string line = "";
				foreach (char c in para) {
					if (line != "" && font.StringWidth(line + c) > w) {
						lines.Add(line);
						line = "";
					}
					line += c;
				}
				lines.Add(line);
			}
			return lines.ToArray();
		}
	}
}
