using kairo.unity.util;

namespace form {
	/// <summary>The battle: its fighters (battle.Fighter), all of them and the ones that came out of the ranks.</summary>
	public class ActionForm : MyFormBase {
		public FastVector allFighters_ = new FastVector();
		public FastVector pop_ = new FastVector();

		public ActionForm() : base(3) {
		}

		public override string ToString() {
			return "ActionForm";
		}
	}
}
