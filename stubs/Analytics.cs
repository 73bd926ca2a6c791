// Stand-in for the analytics service (kairo.unity.analytics): page views are only recorded; a dispatch
// counts the ones it would have sent.
using System.Collections.Generic;

namespace kairo.unity.analytics {
	public class AnalyticsTracker {
		public static readonly List<(string id, string page)> PageViews = new List<(string id, string page)>();
		// How many of PageViews the dispatches have sent.
		public static int Dispatched;

		public static void TrackPageView(bool packageName, string id, string[] pages) {
			foreach (string page in pages) {
				PageViews.Add((id, page));
			}
		}

		public static void Dispatch() {
			Dispatched = PageViews.Count;
		}
	}
}
