// Stand-in for the framework's math helpers (kairo.unity.math.KairoMath: hit tests and triangle
// circles) and the 3D utilities (kairo.unity.m3d4.util3d: Vector3D, FastMath).
using System;

namespace kairo.unity.math {
	public class KairoMath {
		// Whether the rectangles (x, y, w, h) overlap.
		public static bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2) {
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		// Whether the point (px, py) lies in the rectangle (x, y, w, h).
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h) {
			return x <= px && px < x + w && y <= py && py < y + h;
		}

		// The circles of the triangle ABC as result = {center x, center y, radius}.
		public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result) {
			return Weighted(ax, ay, bx, by, cx, cy, 1, 1, 1, result);
		}

		public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, float[] result) {
			float d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
			float a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			result[0] = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d;
			result[1] = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d;
			result[2] = Dist(result[0], result[1], ax, ay);
			return result;
		}

		// The excircle tangent to side 0 = BC, 1 = CA, 2 = AB (opposite A, B, C).
		public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side, float[] result) {
			return Weighted(ax, ay, bx, by, cx, cy, side == 0 ? -1 : 1, side == 1 ? -1 : 1, side == 2 ? -1 : 1, result);
		}

		// The point (sa*a*A + sb*b*B + sc*c*C) / (sa*a + sb*b + sc*c) with a, b, c the side lengths
		// opposite A, B, C; its radius is twice the area over the same weight sum.
		private static float[] Weighted(float ax, float ay, float bx, float by, float cx, float cy, int sa, int sb, int sc, float[] result) {
			float a = sa * Dist(bx, by, cx, cy), b = sb * Dist(cx, cy, ax, ay), c = sc * Dist(ax, ay, bx, by);
			float p = a + b + c;
			result[0] = (a * ax + b * bx + c * cx) / p;
			result[1] = (a * ay + b * by + c * cy) / p;
			result[2] = Math.Abs((bx - ax) * (cy - ay) - (cx - ax) * (by - ay)) / Math.Abs(p);
			return result;
		}

		private static float Dist(float x1, float y1, float x2, float y2) {
			return MathF.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
		}
	}
}

namespace kairo.unity.m3d4.util3d {
	public class Vector3D {
		private float x_, z_;

		public void Set(float x, float y, float z) {
			x_ = x;
			z_ = z;
		}

		public float GetX() {
			return x_;
		}

		public float GetZ() {
			return z_;
		}
	}

	public class FastMath {
		public static float Sqrt(float v) {
			return MathF.Sqrt(v);
		}

		// Sine of an angle in degrees.
		public static float Sin(float degrees) {
			return MathF.Sin(degrees * MathF.PI / 180f);
		}

		public static float Abs(float v) {
			return Math.Abs(v);
		}
	}
}
