/*
 * Connects the shared rater logic to the SessionInfo counters through getter lambdas. Those
 * lambdas read the live values each time they run. It also supplies the check and the action for
 * showing the popup held by Rater.instance.
 */
using MIVEFEN.Rater.Standard;
using UnityEngine;

namespace MIVEFEN.Rater.Example
{
	public class RaterController : StandardRaterBase<RaterController> 
	{
		public override void Init()
		{
			Init(() => SessionInfo.Session,
			     () => SessionInfo.GameCounter,
			     () => SessionInfo.GameBalance,
			     () => SessionInfo.WonInARow,
			     () => CanShowRaterWindow(),
			     () => ShowRaterWindow());

			SetAnalyticsAction(ReportToAnalytics);
		}
		
		bool CanShowRaterWindow()
		{
			// The window is tested through Unity's object-to-bool conversion, so an unassigned or
			// destroyed window counts as false.
			return Rater.instance != null && Rater.instance.raterWindow;
		}
		
		void ShowRaterWindow()
		{
			SwrveEvents.instance.SendEvent("navigation.app_rater.show");
			Rater.instance.raterWindow.SetActive(true);
		}

		void ReportToAnalytics(string category, string action)
		{
		}
	}
}
