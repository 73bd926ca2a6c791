/*
 * Forwards web view commands to the Android class plugin.WebBox, whose handle is created once in
 * the static constructor. Every call runs through RunOnUiThread; Create and Visible return a value
 * from it, and Create reports true whenever the Java create call returns, since that call gives no
 * result.
 */
using UnityEngine;
using kairo.unity.ui;
using System.Threading;

namespace native {
	public static class WebBoxPlugin {
		private static AndroidJavaClass WebBox;

		static WebBoxPlugin () {
			WebBox = new AndroidJavaClass("plugin.WebBox");
		}

		public static bool Create () {
			return (bool)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(delegate {
				WebBox.CallStatic("create");
				return true;
			}), true);
		}
		public static void SetViewRect (int x, int y, int width, int height) {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				WebBox.CallStatic("setViewRect", x, y, width, height);
			}), true);
		}
		public static void LoadUrl (string url) {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				WebBox.CallStatic("loadUrl", url);
			}), true);
		}
		public static void Dispose () {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				WebBox.CallStatic("dispose");
			}), true);
		}
		public static bool Visible () {
			return (bool)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(delegate {
				return WebBox.CallStatic<bool>("visible");
			}), true);
		}
		public static void SetVisible (bool visible) {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				WebBox.CallStatic("setVisible", visible);
			}), true);
		}
	}
}
