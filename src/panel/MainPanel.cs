/*
 * Adapts kfw's MainPanel: the label constructors pass a default maximum length of 14 with the
 * fixed arguments 2 and null, and both Show overloads defer to the base.
 */
using kairo.unity.ui;
using kfw.panel;

namespace panel {
	public class MainPanel : kfw.panel.MainPanel {
		public MainPanel () : base() {
		}
		public MainPanel (string label, string defaultText) : base(label, defaultText, 14, 2, null) {
		}
		public MainPanel (string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null) {
		}
		public override string Show (Canvas canvas) {
			return base.Show(canvas);
		}
		public override void Show (Canvas canvas, kfw.panel.MainPanel.OnFinishMethod onFinishMethod) {
			base.Show(canvas, onFinishMethod);
		}
	}
}
