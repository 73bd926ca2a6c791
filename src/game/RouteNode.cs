namespace game {
	/// <summary>
	/// A cell visited by Map.SearchRoute: the cost so far, the cost plus the estimate to the goal,
	/// and the cell it was reached from.
	/// </summary>
	public class RouteNode {
		public int xi_;
		public int yi_;
		public int cost_;
		public int score_;
		public bool closed_;
		public RouteNode parent_;

		public RouteNode(int xi, int yi) {
			xi_ = xi;
			yi_ = yi;
		}
	}
}
