using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

/// <summary>
/// Loads active and future events from the Parse cloud and keeps the active list in ObscuredPrefs
/// for offline starts. Only completed event codes go into the save game.
/// </summary>
public class EventsManager : MonoSingleton<EventsManager>, ISaveGameDataHandler
{
	private const string CACHE_KEY = "CACHE_EVENT";

	public EventData[] eventDataList;

	private bool isEventLoaded;

	private bool isEventLoadedFromServer;

	private bool isFutureEventLoadedFromServer;

	private Dictionary<string, EventsManager.Event> activeEventsByEventCode = new Dictionary<string, EventsManager.Event>();

	private List<EventsManager.Event> activeEventsList = new List<EventsManager.Event>();

	private List<string> completedEventsList = new List<string>();

	private Dictionary<string, EventsManager.Event> futureEventsByEventCode = new Dictionary<string, EventsManager.Event>();

	public event Action OnEventLoaded;

	public event Action OnEventUpdated;

	public bool IsEventLoaded
	{
		get
		{
			return isEventLoaded;
		}
	}

	public bool IsEventLoadedFromServer
	{
		get
		{
			return isEventLoadedFromServer;
		}
	}

	public bool IsFutureEventLoadedFromServer
	{
		get
		{
			return isFutureEventLoadedFromServer;
		}
	}

	protected override void init()
	{
		base.init();
		SaveGameSystem.Instance.RegisterSaveGameData("Events", this);
	}

	/// <summary>
	/// Both loads run in parallel. The server time sync handler reschedules the state-change timer
	/// once real server time is known.
	/// </summary>
	public void Load()
	{
		base.StartCoroutine(LoadEventsAsync());
		base.StartCoroutine(LoadFutureEventsAsync());
		MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
	}

	/// <summary>
	/// The server is tried first. The cache is read only when that attempt did not succeed.
	/// </summary>
	public IEnumerator LoadEventsAsync()
	{
		yield return base.StartCoroutine(LoadEventsFromServerAsync());
		if (!isEventLoadedFromServer)
		{
			if (ObscuredPrefs.HasKey("CACHE_EVENT"))
			{
				string json = ObscuredPrefs.GetString("CACHE_EVENT");
				List<EventsManager.CachedEvent> cachedEvents = JsonConvert.DeserializeObject<List<EventsManager.CachedEvent>>(json);
				// Device UTC is used until server time is synced. Cached events whose end has
				// already passed are discarded.
				DateTime now = DateTime.UtcNow;
				if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
				{
					now = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
				}
				for (int i = 0; i < cachedEvents.Count; i++)
				{
					EventsManager.CachedEvent cachedEvent = cachedEvents[i];
					if (cachedEvent.endDate.CompareTo(now) > 0)
					{
						EventsManager.Event evt = new EventsManager.Event(cachedEvent);
						AddActiveEvent(evt);
					}
				}
			}
			// Polls the server every 120 s until one load succeeds.
			base.StartCoroutine(CheckLoadFromServer());
		}
		// Fires after either path, even when both produced no events.
		isEventLoaded = true;
		if (this.OnEventLoaded != null)
		{
			this.OnEventLoaded();
		}
	}

	public IEnumerator LoadFutureEventsAsync()
	{
		yield return base.StartCoroutine(LoadFutureEventsFromServerAsync());
	}

	private IEnumerator LoadEventsFromServerAsync()
	{
		// Returning without setting isEventLoadedFromServer is what sends LoadEventsAsync to the
		// cache.
		if (!NetworkUtils.IsConnectionReachable())
		{
			yield break;
		}
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams["gameVersionCode"] = MonoSingleton<GameVersion>.Instance.GetVersionCode();
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getActiveEvents2", requestParams);
		// The task is polled once per frame and abandoned after 10 s. It is not cancelled.
		Timeout timeout = TimeoutHelper.CreateTimeout(10f);
		while (!task.IsCompleted && !timeout.HasReached)
		{
			yield return null;
		}
		if (ParseUtils.CheckTaskSuccess("LoadEventsAsync", task, timeout))
		{
			List<JsonObject> serverEvents = SecureUtils.DecryptParseObjectList(task.Result);
			List<EventsManager.CachedEvent> eventsToCache = new List<EventsManager.CachedEvent>(serverEvents.Count);
			activeEventsList.Clear();
			activeEventsByEventCode.Clear();
			for (int i = 0; i < serverEvents.Count; i++)
			{
				EventsManager.Event evt = new EventsManager.Event(serverEvents[i]);
				AddActiveEvent(evt);
				EventsManager.CachedEvent item = new EventsManager.CachedEvent(evt);
				eventsToCache.Add(item);
			}
			isEventLoadedFromServer = true;
			// The cache is overwritten with exactly this server list. CachedEvent has no
			// eventData; AddActiveEvent resolves it again on restore.
			string value = JsonConvert.SerializeObject(eventsToCache);
			ObscuredPrefs.SetString("CACHE_EVENT", value);
			RecalculateTimeout();
		}
	}

	private IEnumerator LoadFutureEventsFromServerAsync()
	{
		if (!NetworkUtils.IsConnectionReachable())
		{
			yield break;
		}
		Dictionary<string, object> requestParams = new Dictionary<string, object>();
		requestParams["gameVersionCode"] = MonoSingleton<GameVersion>.Instance.GetVersionCode();
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getFutureEvents", requestParams);
		Timeout timeout = TimeoutHelper.CreateTimeout(10f);
		while (!task.IsCompleted && !timeout.HasReached)
		{
			yield return null;
		}
		if (ParseUtils.CheckTaskSuccess("LoadFutureEventsAsync", task, timeout))
		{
			List<JsonObject> list = SecureUtils.DecryptParseObjectList(task.Result);
			for (int i = 0; i < list.Count; i++)
			{
				EventsManager.Event evt = new EventsManager.Event(list[i]);
				AddFutureEvent(evt);
			}
			isFutureEventLoadedFromServer = true;
		}
	}

	private IEnumerator CheckLoadFromServer()
	{
		while (!isEventLoadedFromServer)
		{
			yield return new WaitForSeconds(120f);
			yield return base.StartCoroutine(LoadEventsFromServerAsync());
		}
	}

	/// <summary>
	/// An unknown or already removed code reports Ended.
	/// </summary>
	public EventsManager.EventStatus CheckEventStatus(string eventCode, bool checkIsFromServer = true)
	{
		if (activeEventsByEventCode.ContainsKey(eventCode))
		{
			return CheckEventStatus(activeEventsByEventCode[eventCode], checkIsFromServer);
		}
		return EventsManager.EventStatus.Ended;
	}

	/// <summary>
	/// Order matters: Completed wins over Offline, and Offline wins over any date check. A start
	/// equal to now is still NotStarted. An end equal to now is still Active.
	/// </summary>
	public EventsManager.EventStatus CheckEventStatus(EventsManager.Event evt, bool checkIsFromServer = true)
	{
		if (completedEventsList.Contains(evt.eventCode))
		{
			return EventsManager.EventStatus.Completed;
		}
		if (checkIsFromServer && !isEventLoadedFromServer)
		{
			return EventsManager.EventStatus.Offline;
		}
		if (evt.startDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
		{
			return EventsManager.EventStatus.NotStarted;
		}
		if (evt.endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
		{
			return EventsManager.EventStatus.Active;
		}
		if (evt.endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
		{
			// Ended events are dropped from active tracking as a side effect of the status query.
			RemoveActiveEvent(evt);
			for (int i = 0; i < activeEventsList.Count; i++)
			{
				if (activeEventsList[i].eventCode == evt.eventCode)
				{
					activeEventsByEventCode.Add(activeEventsList[i].eventCode, activeEventsList[i]);
				}
			}
		}
		return EventsManager.EventStatus.Ended;
	}

	public bool CheckIsEventActive(string eventCode, bool checkIsFromServer = true)
	{
		return CheckEventStatus(eventCode, checkIsFromServer) == EventsManager.EventStatus.Active;
	}

	public bool CheckIsEventFromTheFuture(string eventCode, bool checkIsFromServer = true)
	{
		// IsActive looks only at the end date, so a future event counts once loaded and until it
		// ends.
		if (checkIsFromServer && !isFutureEventLoadedFromServer)
		{
			return false;
		}
		if (futureEventsByEventCode.ContainsKey(eventCode) && futureEventsByEventCode[eventCode].IsActive)
		{
			return true;
		}
		return false;
	}

	public bool CheckIsEventComplete(string eventCode)
	{
		if (completedEventsList.Contains(eventCode))
		{
			return true;
		}
		return false;
	}

	public EventsManager.Event GetEventByEventCode(string eventCode)
	{
		if (activeEventsByEventCode.ContainsKey(eventCode))
		{
			return activeEventsByEventCode[eventCode];
		}
		return null;
	}

	public EventsManager.Event GetFutureEventByEventCode(string eventCode)
	{
		if (futureEventsByEventCode.ContainsKey(eventCode))
		{
			return futureEventsByEventCode[eventCode];
		}
		return null;
	}

	private void AddFutureEvent(EventsManager.Event evt)
	{
		if (!futureEventsByEventCode.ContainsKey(evt.eventCode))
		{
			futureEventsByEventCode.Add(evt.eventCode, evt);
		}
	}

	private void RemoveFutureEvent(EventsManager.Event evt)
	{
		if (futureEventsByEventCode.ContainsKey(evt.eventCode))
		{
			futureEventsByEventCode.Remove(evt.eventCode);
		}
	}

	private void AddActiveEvent(EventsManager.Event evt)
	{
		// Contains compares Event references. Completed codes are never re-added. For a repeated
		// code the dictionary keeps the first Event.
		if (!activeEventsList.Contains(evt) && !CheckIsEventComplete(evt.eventCode))
		{
			activeEventsList.Add(evt);
			if (!activeEventsByEventCode.ContainsKey(evt.eventCode))
			{
				activeEventsByEventCode.Add(evt.eventCode, evt);
			}
			// eventData is taken from the last matching entry in eventDataList. It stays null when
			// no entry matches.
			for (int i = 0; i < eventDataList.Length; i++)
			{
				if (eventDataList[i].eventCode == evt.eventCode)
				{
					evt.eventData = eventDataList[i];
				}
			}
		}
	}

	private void RemoveActiveEvent(EventsManager.Event evt)
	{
		if (activeEventsList.Contains(evt))
		{
			activeEventsList.Remove(evt);
			if (activeEventsByEventCode.ContainsKey(evt.eventCode))
			{
				activeEventsByEventCode.Remove(evt.eventCode);
			}
		}
	}

	public void CompleteEvent(string eventCode)
	{
		EventsManager.Event eventByEventCode = GetEventByEventCode(eventCode);
		if (eventByEventCode != null)
		{
			CompleteEvent(eventByEventCode);
		}
	}

	public void CompleteEvent(EventsManager.Event evt)
	{
		// Only an event still in the active list can be completed, so a code is not added to
		// completedEventsList twice through this path.
		if (activeEventsList.Contains(evt))
		{
			completedEventsList.Add(evt.eventCode);
			RemoveActiveEvent(evt);
		}
	}

	/// <summary>
	/// Schedules one timer for the nearest start or end. Example: now 12:00, one event starts 12:30
	/// and another ends 14:00, so 1801 s.
	/// </summary>
	private void RecalculateTimeout()
	{
		DateTime maxValue = DateTime.MaxValue;
		for (int i = activeEventsList.Count - 1; i >= 0; i--)
		{
			EventsManager.Event evt = activeEventsList[i];
			EventsManager.EventStatus eventStatus = CheckEventStatus(evt);
			// Ended statuses keep MaxValue and never shorten the wait.
			DateTime dateTime = DateTime.MaxValue;
			switch (eventStatus)
			{
			case EventsManager.EventStatus.NotStarted:
				dateTime = evt.startDate;
				break;
			case EventsManager.EventStatus.Active:
				dateTime = evt.endDate;
				break;
			}
			if (dateTime.CompareTo(maxValue) < 0)
			{
				maxValue = dateTime;
			}
		}
		// The extra second lands past the boundary, so the >= comparisons in CheckEventStatus have
		// already flipped. With nothing pending, the wait is measured to DateTime.MaxValue.
		float seconds = Convert.ToSingle((maxValue - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds + 1.0);
		// Cancelling first keeps a single pending timer under this key.
		MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("EventsStateChanged");
		MonoSingleton<TimeoutHelper>.Instance.SetTimeout("EventsStateChanged", seconds, EventTimeoutReachedHandler);
	}

	private void EventTimeoutReachedHandler()
	{
		RecalculateTimeout();
		if (this.OnEventUpdated != null)
		{
			this.OnEventUpdated();
		}
	}

	private void ServerTimeSyncedHandler()
	{
		RecalculateTimeout();
		if (this.OnEventUpdated != null)
		{
			this.OnEventUpdated();
		}
	}

	public string GetSaveGameData()
	{
		// Active and future events are not saved. They come back from the server or the cache.
		EventsManagerSaveData saveData = new EventsManagerSaveData
		{
			completedEvents = new List<string>(completedEventsList)
		};
		return JsonConvert.SerializeObject(saveData);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		EventsManagerSaveData eventsManagerSaveData = JsonConvert.DeserializeObject<EventsManagerSaveData>(dataString);
		completedEventsList = new List<string>(eventsManagerSaveData.completedEvents);
	}

	public class Event
	{
		public string id;

		public string eventCode;

		public DateTime startDate;

		public DateTime endDate;

		public EventData eventData;

		public string serverEventDataString;

		public Event()
		{
		}

		public Event(JsonObject obj)
		{
			id = obj.ObjectId;
			eventCode = obj.Get<string>("eventCode");
			startDate = obj.GetJsonDateTime("startDate");
			endDate = obj.GetJsonDateTime("endDate");
			serverEventDataString = obj.Get<string>("eventData");
		}

		public Event(EventsManager.CachedEvent cachedEvent)
		{
			id = cachedEvent.id;
			eventCode = cachedEvent.eventCode;
			startDate = cachedEvent.startDate;
			endDate = cachedEvent.endDate;
			serverEventDataString = cachedEvent.serverEventDataString;
		}

		public bool IsActive
		{
			get
			{
				return endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0;
			}
		}

		/// <summary>
		/// Higher prestige unlocks regardless of progress. Equal prestige needs progress at least
		/// the requirement. Example with requirement prestige 2, progress 50: (10,3) true, (49,2)
		/// false, (50,2) true.
		/// </summary>
		public bool CheckIsUnlocked(int progress, int prestige)
		{
			if (prestige > eventData.unlockPrestigeRequirement)
			{
				return true;
			}
			if (prestige == eventData.unlockPrestigeRequirement && progress >= eventData.unlockProgressRequirement)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// JSON-serialisable copy of Event without the eventData reference.
	/// </summary>
	public class CachedEvent
	{
		public string id;

		public string eventCode;

		public DateTime startDate;

		public DateTime endDate;

		public string serverEventDataString;

		public CachedEvent()
		{
		}

		public CachedEvent(EventsManager.Event evt)
		{
			id = evt.id;
			eventCode = evt.eventCode;
			startDate = evt.startDate;
			endDate = evt.endDate;
			serverEventDataString = evt.serverEventDataString;
		}
	}

	public enum EventStatus
	{
		NotStarted,
		Active,
		Completed,
		Ended,
		/// <summary>
		/// Reported while no server load of active events has succeeded and checkIsFromServer is
		/// set.
		/// </summary>
		Offline
	}
}
