namespace surface {
	/// <summary>A mark on what a touch picked (arg_: the picked thing).</summary>
	public class TouchEffect {
		public object arg_;

		public TouchEffect(object arg) {
			arg_ = arg;
		}
	}
}
