namespace surface {
	/// <summary>A mark the view keeps for a while on what a touch picked (arg_: the picked thing).</summary>
	public class TouchEffect {
		/// <summary>Frames left.</summary>
		public int time_;
		public object arg_;

		public TouchEffect(int type, int x, int y, int time, object arg) {
			time_ = time;
			arg_ = arg;
		}
	}
}
