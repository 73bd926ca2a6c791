// Stand-in for the game engine's API (UnityEngine): frame settings, the touch count, and the bridge
// to the Android plug-in's Java classes, which reaches the C# stand-ins of stubs/Plugins.cs by class name.
using System;

namespace UnityEngine {
	public class QualitySettings {
		public static int vSyncCount;
	}

	public class Application {
		public static int targetFrameRate;
	}

	public class Input {
		public static int touchCount;
	}

	public class AndroidJavaClass {
		private readonly string className_;

		public AndroidJavaClass(string className) {
			className_ = className;
		}

		public void CallStatic(string method, params object[] args) {
			Dispatch(method, args);
		}

		public T CallStatic<T>(string method, params object[] args) {
			return (T)Dispatch(method, args);
		}

		private object Dispatch(string method, object[] args) {
			switch (className_) {
			case "plugin.Config":
				return plugin.Config.Call(method, args);
			case "plugin.Utility":
				return plugin.Utility.Call(method, args);
			case "plugin.WebBox":
				return plugin.WebBox.Call(method, args);
			}
			throw new Exception("no Java class " + className_);
		}
	}
}
