namespace surface {
	/// <summary>A mark the view keeps for a while on what a touch picked (arg_: the picked thing).</summary>
	public class TouchEffect {
		public int type_;
		public int x_;
		public int y_;
		/// <summary>Frames left.</summary>
		public int time_;
		public object arg_;

		public TouchEffect(int type, int x, int y, int time, object arg) {
			type_ = type;
			x_ = x;
			y_ = y;
			time_ = time;
			arg_ = arg;
		}
	}
}
