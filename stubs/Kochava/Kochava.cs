// Stands in for the Kochava Unity SDK (namespace Kochava), an install-attribution and analytics service.
// A plain stand-in: configuration and events are accepted and nothing is recorded or sent.
namespace Kochava
{
	public enum DebugLogLevel { none, info }

	public enum EventType { Purchase }

	public class Event
	{
		public string orderId;
		public string name;
		public double price;
		public string currency;

		public Event(EventType eventType) { }
	}

	public static class Tracker
	{
		public static class Config
		{
			public static void SetAppGuid(string appGuid) { }
			public static void SetLogLevel(DebugLogLevel logLevel) { }
		}

		public static void Initialize() { }
		public static void SendEvent(string eventName, string eventInfo) { }
		public static void SendEvent(Event kochavaEvent) { }
	}
}
