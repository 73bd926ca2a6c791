// Stand-in for the framework's text entry panel (kfw.panel.MainPanel): the answer is the next text
// the Player queued with QueueText, or the default text when none is queued, cut to the maximum length.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kfw.panel {
	public class MainPanel {
		public delegate void OnFinishMethod(string text);
		private static readonly Queue<string> queued_ = new Queue<string>();
		private readonly string defaultText_;
		private readonly int maxLength_;

		public MainPanel() : this("", "", 14, 2, null) {
		}

		public MainPanel(string label, string defaultText, int maxLength, int mode, object option) {
			defaultText_ = defaultText ?? "";
			maxLength_ = maxLength;
		}

		public static void QueueText(string text) {
			lock (queued_) {
				queued_.Enqueue(text);
			}
		}

		public virtual string Show(Canvas canvas) {
			string text;
			lock (queued_) {
				text = queued_.Count > 0 ? queued_.Dequeue() : defaultText_;
			}
			return text.Length > maxLength_ ? text.Substring(0, maxLength_) : text;
		}

		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
			onFinishMethod(Show(canvas));
		}
	}
}
