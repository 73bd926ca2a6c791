/*
 * Joins page path segments into one slash-separated page and forwards it, with a property id, to
 * the kairo.unity.analytics tracker; DispatchPageView separately asks that tracker to dispatch.
 */
using kairo.unity.analytics;
using UnityEngine;
namespace analytics
{
	public class AnalyticsTracker
	{
		private const string PROPERTY_ID = "UA-00000000-0";
		
		public AnalyticsTracker()
		{
		}
		
		public static void TrackPageView (bool packageName, params string[] p)
		{
			TrackPageViewId(packageName, PROPERTY_ID, p);
		}
		
		public static void TrackPageViewId (bool packageName, string id, params string[] p)
		{
			string page = string.Empty;
			// Slashes go only between segments, so ("home", "settings") becomes "home/settings"
			// and an empty array leaves page empty.
			for(int i = 0; i < p.Length; i++) {
				if (i != 0) {
					page += "/";
				}
				page += p[i];
			}
			kairo.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, new string[] { page });
		}
		
		public static void DispatchPageView ()
		{
			kairo.unity.analytics.AnalyticsTracker.Dispatch();
		}
	}
}
