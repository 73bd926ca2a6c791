// Stand-in for the framework's drawing helpers: easing curves and 2D matrices (kairo.unity.graph),
// the engine's render textures and draw depth (kairo.unity.graphics: Offscreen calls the render
// callbacks it is given, into a blank image).
using System;
using kairo.unity.ui;

namespace kairo.unity.graph {
	public class Graph {
		// From v0 at frame 0 to v1 at frame length (frames outside are held). edging -100..100
		// bends the curve: above 0 it starts fast and slows down, below 0 it starts slow.
		public static int Easing(int v0, int v1, int length, int frame, int edging) {
			if (length <= 0 || frame >= length) {
				return v1;
			}
			if (frame <= 0) {
				return v0;
			}
			float t = (float)frame / length;
			float e = Math.Clamp(edging, -100, 100) / 100f;
			float curve = e > 0 ? 1 - (1 - t) * (1 - t) : t * t;
			float p = t + Math.Abs(e) * (curve - t);
			return v0 + (int)((v1 - v0) * p);
		}
	}

	// Scale about a pivot point.
	public class Matrix {
		private readonly float sx_, sy_, px_, py_;

		private Matrix(float sx, float sy, float px, float py) {
			sx_ = sx;
			sy_ = sy;
			px_ = px;
			py_ = py;
		}

		public static Matrix ScaleTemporary(float sx, float sy, float px, float py) {
			return new Matrix(sx, sy, px, py);
		}

		public float InverseX(float x) {
			return px_ + (x - px_) / sx_;
		}

		public float InverseY(float y) {
			return py_ + (y - py_) / sy_;
		}
	}
}

namespace kairo.unity.graphics {
	// A render texture: when its image is used in a frame, it is first rendered for that frame: the
	// layout callback sizes it, then the dynamic callback draws it (and asks for the static part with
	// RenderStatics). Its Graphics records into the screen's text list, as its image goes on the screen.
	public class Offscreen {
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode);

		private readonly RenderMethod dynamics_, statics_;
		private readonly GetLayoutMethod layout_;
		private Image image_;
		private Graphics graphics_;
		private int renderedFrame_ = -1;
		public bool IsEmpty = true;

		private Offscreen(RenderMethod dynamics, RenderMethod statics, GetLayoutMethod layout) {
			dynamics_ = dynamics;
			statics_ = statics;
			layout_ = layout;
		}

		public static Offscreen CreateOffscreen(RenderMethod dynamics, RenderMethod statics, GetLayoutMethod layout, int flags) {
			return new Offscreen(dynamics, statics, layout);
		}

		public static void SetLowDepthScaling(float scaling) {
		}

		public Image Image {
			get {
				Canvas canvas = Canvas.GetInstance();
				if (renderedFrame_ != canvas.FrameCount) {
					renderedFrame_ = canvas.FrameCount;
					Render(canvas);
				}
				return image_;
			}
		}

		private void Render(Canvas canvas) {
			layout_(out int w, out int h, out Image.Format format, out Image.Filter filter);
			if (image_ == null || image_.GetWidth() != w || image_.GetHeight() != h) {
				image_ = Image.CreateImage(w, h, format, filter);
				graphics_ = image_.GetGraphics();
				IsEmpty = true;
			}
			graphics_.Texts = canvas.GetGraphics().Texts;
			if (dynamics_(graphics_, this)) {
				IsEmpty = false;
			}
		}

		public void RenderStatics() {
			statics_(graphics_, this);
		}

		public void SetStaticsTransform(float x, float y, float z, float sx, float sy) {
		}

		public void SetDynamicsTransform(float x, float y, float z, float sx, float sy) {
		}

		// The blank image has nothing to clear.
		public void Clear(int r, int g, int b, int a) {
		}

		public void Dispose() {
			if (image_ != null) {
				image_.Dispose();
			}
			image_ = null;
		}
	}

	public class MeshManager {
		public void SetDepth(int depth, bool front) {
		}

		public void SetDepthFront() {
		}
	}
}
