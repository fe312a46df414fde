// Stand-in for the GameAnalytics SDK: events are kept in a list instead of being sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType { Source = 1, Sink = 2 }

	public enum GAProgressionStatus { Start = 1, Complete = 2, Fail = 3 }

	public static class GameAnalytics
	{
		public static readonly List<string> Events = new List<string>();
		public static bool IsInitialized { get; private set; }
		public static bool ManualSessionHandling { get; private set; }

		public static void Initialize() { IsInitialized = true; }
		public static void SetEnabledManualSessionHandling(bool enabled) { ManualSessionHandling = enabled; }

		public static void NewDesignEvent(string eventName) { Add("design", eventName); }
		public static void NewDesignEvent(string eventName, float eventValue) { Add("design", eventName, eventValue); }
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01) { Add("progression", status, progression01); }

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Add("resource", flowType, currency, amount, itemType, itemId);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			// The receipt and signature are dropped here, while the GameAnalytics SDK sends them
			// so that the purchase can be validated.
			Add("business", currency, amount, itemType, itemId, cartType);
		}

		static void Add(params object[] parts) { Events.Add(string.Join(":", parts)); }
	}
}
