namespace game {
	/// <summary>
	/// A script put off until hour_ (-1 = any hour) and then wait_ more frames; it runs
	/// AppData.GetDelayScript(delayId_) from line_ with args_ and argi_, rideChara_ going into
	/// save_.ints[13].
	/// </summary>
	public class DelayEvent {
		public int delayId_;
		public int line_;
		public string args_;
		public int[] argi_;
		public int rideChara_ = -1;
		public int hour_ = -1;
		public int wait_;

		public DelayEvent() {
		}
	}
}
