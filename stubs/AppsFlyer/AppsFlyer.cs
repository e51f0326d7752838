// Stands in for the AppsFlyer Unity plug-in (global class AppsFlyer), an install-attribution and analytics
// service. A plain stand-in: every call is accepted and nothing is recorded or sent.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void setAppID(string appID) { }
	public static void init(string devKey, string callbackObject) { }
	public static void setCustomerUserID(string id) { }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
