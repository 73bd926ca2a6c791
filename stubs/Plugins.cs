// Stand-in for the Java side of the Android plug-in (plugin.Config, plugin.Utility, plugin.WebBox),
// reached through UnityEngine.AndroidJavaClass: each call is recorded; nothing is granted or bought.
using System;
using System.Collections.Generic;

namespace plugin {
	public static class Config {
		// The arguments of init: language, log, licence key.
		public static object[] InitArgs;
		public static bool Finished;

		public static object Call(string method, object[] args) {
			switch (method) {
			case "init":
				InitArgs = args;
				Finished = false;
				return null;
			case "finish":
				Finished = true;
				return null;
			}
			throw new Exception("no method plugin.Config." + method);
		}
	}

	public static class Utility {
		public static readonly List<object[]> PurchaseLogRequests = new List<object[]>();
		public static string MailSubject, MailText;

		public static object Call(string method, object[] args) {
			switch (method) {
			case "showPurchaseLog":
				// Billing answers unpaid: no item has been bought.
				PurchaseLogRequests.Add(args);
				return 0;
			case "launchMailer":
				MailSubject = (string)args[0];
				MailText = (string)args[1];
				return null;
			}
			throw new Exception("no method plugin.Utility." + method);
		}
	}

	public static class WebBox {
		public static bool Created, Visible;
		public static int[] Rect;
		public static string Url;

		public static object Call(string method, object[] args) {
			switch (method) {
			case "create":
				Created = true;
				Visible = false;
				return null;
			case "setViewRect":
				Rect = new int[] { (int)args[0], (int)args[1], (int)args[2], (int)args[3] };
				return null;
			case "loadUrl":
				Url = (string)args[0];
				return null;
			case "visible":
				return Visible;
			case "setVisible":
				Visible = (bool)args[0];
				return null;
			case "dispose":
				Created = false;
				Visible = false;
				return null;
			}
			throw new Exception("no method plugin.WebBox." + method);
		}
	}
}
