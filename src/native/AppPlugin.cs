/*
 * Calls static methods of the Android classes plugin.Config and plugin.Utility, whose handles are
 * created once in the static constructor. Init calls from the caller's thread, while Finish,
 * ShowPurchaseLog and LaunchMailer run their call through RunOnUiThread, with ShowPurchaseLog
 * passing the Java int result back.
 */
using UnityEngine;
using System.Threading;
using kairo.unity.ui;

namespace native {
	public static class AppPlugin {
		private static AndroidJavaClass Config;
		private static AndroidJavaClass Utility;

		static AppPlugin () {
			Config = new AndroidJavaClass("plugin.Config");
			Utility = new AndroidJavaClass("plugin.Utility");
		}

		public static void Init (int language, bool log, string licenseKey) {
			Config.CallStatic("init", language, log, licenseKey);
		}

		public static void Finish () {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				Config.CallStatic("finish");
			}), true);
		}
		public static int ShowPurchaseLog (string title, int num, string text, bool log) {
			return (int)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(delegate {
				return Utility.CallStatic<int>("showPurchaseLog", title, num, text, log);
			}), true);
		}

		public static void LaunchMailer (string subject, string text) {
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(delegate {
				Utility.CallStatic("launchMailer", subject, text);
			}), true);
		}
	}
}
