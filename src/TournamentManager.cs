/*
 * Keeps one State object for the save, replaced whole on join, reset and load, and serialized as
 * JSON under the "Tournament" key. Every server call runs in a coroutine that polls its Parse task
 * each frame, turns a fault into a ServerResult through ResultOf and passes the result to an
 * optional callback. A repeating CheckTournament refreshes the join window when it closes and
 * uploads progress that PlayerSystem's progress event marked pending. The in-progress flags are
 * set before the first yield, so only one ranking retrieval and one upload can run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Parse;
using UnityEngine;

/// <summary>
/// The player's tournament: joining a room on the server, the join window and end times from the
/// server's clock, progress uploads, the room's ranking, and trophies with the tiers they reach.
/// </summary>
public class TournamentManager : MonoSingleton<TournamentManager>, ISaveGameDataHandler
{
	/// <summary>
	/// The numeric values matter: ResultOf turns a fault message such as "-1" or "402" into the
	/// member with that value.
	/// </summary>
	public enum ServerResult
	{
		CHEATER = -1,
		SUCCESS = 1,
		FAILED = 2,
		NO_INTERNET = 3,
		UPLOAD_IN_PROGRESS = 4,
		VERSION_MISMATCH = 402
	}

	/// <summary>
	/// Only Joined lets progress be recorded and uploaded; Left keeps the room but stops both.
	/// </summary>
	public enum PlayerStatus
	{
		NotJoined,
		Joined,
		Left
	}

	public class TournamentRankingData
	{
		public int rank;

		public string playerName;

		public int prestigeLevel;

		public int progress;

		public int trophies;

		/// <summary>
		/// True for the row whose server objectId equals the saved RoomPlayerId.
		/// </summary>
		public bool isSamePlayer;
	}

	/// <summary>
	/// What is saved: the room joined, its times, the tier it was joined at, trophies, and the last
	/// progress not yet uploaded.
	/// </summary>
	private class State
	{
		public string RoomId;

		public string RoomPlayerId;

		public PlayerStatus Status;

		/// <summary>
		/// The tier at joining; AddTrophy changes Trophies but never this.
		/// </summary>
		public int Tier;

		public int Trophies;

		public DateTime Date;

		/// <summary>
		/// Null until a join succeeds; read TournamentEndTime only after
		/// HasValueForTournamentEndTime, as Value throws on null.
		/// </summary>
		public DateTime? End;

		public DateTime? PlayerEnd;

		public int Progress;

		/// <summary>
		/// Set when progress changes during the run; cleared when an upload of that same value
		/// succeeds, on leaving, or when the state is replaced.
		/// </summary>
		public bool Pending;
	}

	/// <summary>
	/// Seconds of Time.time between upload attempts.
	/// </summary>
	private const float UPLOAD_INTERVAL = 60f;

	private State state = new State();

	/// <summary>
	/// Starts at 0, so the first upload waits until Time.time reaches 60; it is set when an attempt
	/// starts, so a failed one also waits a minute.
	/// </summary>
	private float lastUploadTime;

	/// <summary>
	/// Built once and cached, so the fallback tier is the same object on every read.
	/// </summary>
	private TournamentTierSettings[] noTiers;

	private List<TournamentRankingData> rankingsList = new List<TournamentRankingData>();

	private List<TournamentRankingData> adjacentRankingList = new List<TournamentRankingData>();

	public event Action OnJoinTournament;

	public event Action OnTournamentTimeUpdated;

	public event Action OnRankingUpdated;

	public List<TournamentRankingData> RankingsList { get { return rankingsList; } }

	public List<TournamentRankingData> AdjacentRankingList { get { return adjacentRankingList; } }

	/// <summary>
	/// -1 while the player is not in the fetched list.
	/// </summary>
	public int PlayerCurrentRankingIndex { get; private set; }

	public DateTime? LastRankingUpdateTime { get; private set; }

	public DateTime TournamentJoinStartTime { get; private set; }

	public DateTime TournamentJoinEndTime { get; private set; }

	public bool IsRetrieveInProgress { get; private set; }

	public bool IsUploadInProgress { get; private set; }

	public string TournamentRoomId { get { return state.RoomId; } }

	public bool HasTournamentRoomId { get { return !string.IsNullOrEmpty(state.RoomId); } }

	public PlayerStatus CurrentPlayerStatus { get { return state.Status; } }

	public int PlayerTier { get { return state.Tier; } }

	public int PlayerTrophies { get { return state.Trophies; } }

	public DateTime TournamentDate { get { return state.Date; } }

	public bool HasValueForTournamentEndTime { get { return state.End.HasValue; } }

	public DateTime TournamentEndTime { get { return state.End.Value; } }

	public bool HasValueForTournamentPlayerEndTime { get { return state.PlayerEnd.HasValue; } }

	public DateTime TournamentPlayerEndTime { get { return state.PlayerEnd.Value; } }

	public bool HasTournamentEnded { get { return HasValueForTournamentEndTime && MonoSingleton<TimeManager>.Instance.ServerUtcTime >= TournamentEndTime; } }

	public bool HasPlayerTournamentEnded { get { return HasValueForTournamentPlayerEndTime && MonoSingleton<TimeManager>.Instance.ServerUtcTime >= TournamentPlayerEndTime; } }

	public bool HasPendingUploadProgress { get { return state.Pending; } }

	public bool IsConnectionReachable { get { return NetworkUtils.IsConnectionReachable(); } }

	public int defaultMaxPlayersPerRoom { get { return FormulaSettings.Instance.tournamentVars.defaultMaxPlayersPerRoom; } }

	public bool IsTournamentAvailableForJoin
	{
		get
		{
			DateTime now = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
			// A half-open window; while both times are DateTime.MaxValue the second test always
			// fails, so joining stays closed until the server answers.
			return now >= TournamentJoinStartTime && now < TournamentJoinEndTime;
		}
	}

	protected override void init()
	{
		base.init();
		// MaxValue marks the window as unknown, which the expiry test in CheckTournament skips.
		TournamentJoinStartTime = TournamentJoinEndTime = DateTime.MaxValue;
		PlayerCurrentRankingIndex = -1;
		SaveGameSystem.Instance.RegisterSaveGameData("Tournament", this);
	}

	private void Start()
	{
		PlayerSystem.Instance.OnProgressIncrease += PlayerProgressIncreaseHandler;
		// Called by name: first after one second, then every second.
		InvokeRepeating("CheckTournament", 1f, 1f);
		CheckTimeLeftToJoinTournament(null);
	}

	private void OnDestroy()
	{
		if (PlayerSystem.IsInstanceReady)
			PlayerSystem.Instance.OnProgressIncrease -= PlayerProgressIncreaseHandler;
	}

	/// <summary>
	/// Only progress made while the player's own run lasts counts for the tournament.
	/// </summary>
	private void PlayerProgressIncreaseHandler(int progress)
	{
		// The stored value is read from PlayerSystem.Progress, not from the event argument.
		if (state.Status == PlayerStatus.Joined && !HasPlayerTournamentEnded)
		{
			state.Progress = PlayerSystem.Instance.Progress;
			state.Pending = true;
		}
	}

	/// <summary>
	/// Once a second: asks for the next join window when this one closed, and uploads pending
	/// progress at most once a minute, offering the reconnect button when that fails.
	/// </summary>
	private void CheckTournament()
	{
		if (TournamentJoinEndTime != DateTime.MaxValue && MonoSingleton<TimeManager>.Instance.ServerUtcTime >= TournamentJoinEndTime)
		{
			// Reset before asking, so this branch does not ask again every second while the
			// request is pending.
			TournamentJoinStartTime = TournamentJoinEndTime = DateTime.MaxValue;
			CheckTimeLeftToJoinTournament(null);
		}
		if (state.Pending && state.Status == PlayerStatus.Joined && !IsUploadInProgress && Time.time - lastUploadTime >= UPLOAD_INTERVAL)
		{
			RetryUpdateTournamentRoomPlayer(state.RoomId, PlayerSystem.Instance.Name, PlayerSystem.Instance.PrestigeCount, delegate(ServerResult result)
			{
				if (result == ServerResult.NO_INTERNET || result == ServerResult.FAILED)
				{
					// Only network failures show the reconnect button; a refused or
					// version-mismatched upload does not.
					MonoSingleton<UIManager>.Instance.ShowReconnectTournamentButton(true);
				}
			});
		}
	}

	/// <summary>
	/// A refused call carries its result code as the message (e.g. "-1" for a cheater); any other
	/// fault is a failure. CoopManager reads its calls the same way.
	/// </summary>
	internal static T ResultOf<T>(Task task, T success, T failed) where T : struct, Enum
	{
		if (!task.IsFaulted && !task.IsCanceled)
		{
			return success;
		}
		// A cancelled task has no exception, so its empty message parses to nothing and yields
		// failed.
		string message = task.Exception == null ? string.Empty : task.Exception.InnerExceptions[0].Message;
		Debug.Log(message);
		int code;
		// With ServerResult, "-1" gives CHEATER, while "7" (no such member) or any text gives
		// FAILED.
		return int.TryParse(message, out code) && Enum.IsDefined(typeof(T), code) ? (T)Enum.ToObject(typeof(T), code) : failed;
	}

	private static ServerResult ResultOf(Task task)
	{
		return ResultOf(task, ServerResult.SUCCESS, ServerResult.FAILED);
	}

	private static DateTime DateOf(object unixMilliseconds)
	{
		// Convert.ToInt64 takes whatever numeric type the decoded dictionary holds; the result has
		// DateTimeKind.Utc.
		return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(unixMilliseconds)).UtcDateTime;
	}

	private static Task<T> Call<T>(string function, Dictionary<string, object> valueParams)
	{
		// Parameters are encrypted before they reach the cloud function.
		return ParseCloud.CallFunctionAsync<T>(function, SecureUtils.EncryptCloudCodeParams(valueParams));
	}

	public void JoinTournament(int prestigeLevel, string playerName, int startingProgress, List<string> cheatAttempts, Action<ServerResult> callback)
	{
		if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(ServerResult.NO_INTERNET);
			return;
		}
		// A Parse user is needed first, so without one an anonymous sign-in runs before the join.
		if (ParseUser.CurrentUser != null)
		{
			StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, startingProgress, cheatAttempts, callback));
			return;
		}
		MonoSingleton<CloudSaveManager>.Instance.SignInAsAnonymous(delegate(CloudSaveManager.CloudResult result)
		{
			if (result == CloudSaveManager.CloudResult.SUCCESS)
			{
				StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, startingProgress, cheatAttempts, callback));
			}
			else if (callback != null)
			{
				callback(ServerResult.FAILED);
			}
		});
	}

	private IEnumerator JoinTournamentCoroutine(int prestigeLevel, string playerName, int startingProgress, List<string> cheatAttempts, Action<ServerResult> callback)
	{
		// Taken before the call so that the tier sent and the tier saved are the same.
		int tier = GetCurrentTierSettings().tier;
		Task<string> task = Call<string>("joinTournament", new Dictionary<string, object>
		{
			{ "playerName", playerName },
			{ "prestigeLevel", prestigeLevel },
			{ "progress", startingProgress },
			{ "cheatAttempts", cheatAttempts },
			{ "tier", tier },
			{ "trophies", state.Trophies },
			{ "versionCode", MonoSingleton<GameVersion>.Instance.GetVersionCode() },
			{ "platform", MonoSingleton<GameSettings>.Instance.Platform }
		});
		while (!task.IsCompleted)
		{
			yield return null;
		}
		ServerResult result = ResultOf(task);
		if (result == ServerResult.SUCCESS)
		{
			Dictionary<string, object> room = SecureUtils.DecryptDictionary(task.Result);
			// The old state is dropped except for trophies, which also clears Pending and sets
			// progress to the starting value.
			state = new State
			{
				RoomId = (string)room["tournamentRoomId"],
				RoomPlayerId = (string)room["tournamentRoomPlayerId"],
				Status = PlayerStatus.Joined,
				Tier = tier,
				Trophies = state.Trophies,
				Date = DateOf(room["tournamentDate"]),
				End = DateOf(room["endTime"]),
				PlayerEnd = DateOf(room["playerEndTime"]),
				Progress = startingProgress
			};
			// The old room's ranking is cleared so it is not shown for the new one.
			ClearRankings();
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedTournamentsJoined);
			if (OnJoinTournament != null)
				OnJoinTournament();
		}
		if (callback != null)
			callback(result);
	}

	public void CheckTimeLeftToJoinTournament(Action<ServerResult> callback)
	{
		if (!IsConnectionReachable)
		{
			if (callback != null)
				callback(ServerResult.NO_INTERNET);
			return;
		}
		StartCoroutine(CheckTimeLeftToJoinTournamentCoroutine(callback));
	}

	private IEnumerator CheckTimeLeftToJoinTournamentCoroutine(Action<ServerResult> callback)
	{
		// This call sends no parameters, so it goes to Parse directly instead of through Call.
		Task<string> task = ParseCloud.CallFunctionAsync<string>("getTournamentJoinTime", null);
		while (!task.IsCompleted)
		{
			yield return null;
		}
		ServerResult result = ResultOf(task);
		if (result == ServerResult.SUCCESS)
		{
			Dictionary<string, object> times = SecureUtils.DecryptDictionary(task.Result);
			TournamentJoinStartTime = DateOf(times["joinStartTime"]);
			TournamentJoinEndTime = DateOf(times["joinEndTime"]);
			if (OnTournamentTimeUpdated != null)
				OnTournamentTimeUpdated();
		}
		if (callback != null)
			callback(result);
	}

	public void RetrieveTournamentRoomPlayersRanking(string roomId, Action<ServerResult> callback = null)
	{
		// A retrieval already running reports FAILED; otherwise an unreachable network reports
		// NO_INTERNET.
		if (!IsConnectionReachable || IsRetrieveInProgress)
		{
			if (callback != null)
				callback(IsRetrieveInProgress ? ServerResult.FAILED : ServerResult.NO_INTERNET);
			return;
		}
		StartCoroutine(RetrieveTournamentRoomPlayersRankingCoroutine(roomId, callback));
	}

	/// <summary>
	/// The server sends the room's players best progress first; the player's neighbours (one above,
	/// one below) make the adjacent list shown under the top ranks.
	/// </summary>
	private IEnumerator RetrieveTournamentRoomPlayersRankingCoroutine(string roomId, Action<ServerResult> callback)
	{
		IsRetrieveInProgress = true;
		Task<string> task = Call<string>("getTournamentRoomPlayers", new Dictionary<string, object> { { "tournamentRoomId", roomId } });
		while (!task.IsCompleted)
		{
			yield return null;
		}
		IsRetrieveInProgress = false;
		ServerResult result = ResultOf(task);
		if (result == ServerResult.SUCCESS)
		{
			List<Dictionary<string, object>> players = SecureUtils.DecryptDictionaryList(task.Result);
			// Cleared only on success, so a failed fetch keeps the previous ranking.
			ClearRankings();
			for (int i = 0; i < players.Count; i++)
			{
				TournamentRankingData data = new TournamentRankingData
				{
					rank = i + 1,
					playerName = (string)players[i]["playerName"],
					prestigeLevel = Convert.ToInt32(players[i]["prestigeLevel"]),
					progress = Convert.ToInt32(players[i]["progress"]),
					trophies = Convert.ToInt32(players[i]["trophies"]),
					isSamePlayer = (string)players[i]["objectId"] == state.RoomPlayerId
				};
				// If the player is missing, the index stays -1 from ClearRankings.
				if (data.isSamePlayer)
					PlayerCurrentRankingIndex = i;
				rankingsList.Add(data);
			}
			// With index -1 nothing is added; index 0 tries -1, 0 and 1, and HasIndex drops -1,
			// leaving the player and the one below; index 4 gives 3, 4 and 5.
			for (int j = PlayerCurrentRankingIndex - 1; PlayerCurrentRankingIndex >= 0 && j <= PlayerCurrentRankingIndex + 1; j++)
			{
				if (rankingsList.HasIndex(j))
					adjacentRankingList.Add(rankingsList[j]);
			}
			LastRankingUpdateTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
			if (OnRankingUpdated != null)
				OnRankingUpdated();
		}
		if (callback != null)
			callback(result);
	}

	private void ClearRankings()
	{
		rankingsList.Clear();
		adjacentRankingList.Clear();
		PlayerCurrentRankingIndex = -1;
		LastRankingUpdateTime = null;
	}

	public void RetryUpdateTournamentRoomPlayer(string roomId, string playerName, int prestigeLevel, Action<ServerResult> callback)
	{
		// Chosen first: an upload already running wins over a missing connection.
		ServerResult result = IsUploadInProgress ? ServerResult.UPLOAD_IN_PROGRESS : ServerResult.NO_INTERNET;
		if (IsUploadInProgress || !IsConnectionReachable)
		{
			if (callback != null)
				callback(result);
			return;
		}
		StartCoroutine(UpdateTournamentRoomPlayerCoroutine(roomId, playerName, prestigeLevel, callback));
	}

	private IEnumerator UpdateTournamentRoomPlayerCoroutine(string roomId, string playerName, int prestigeLevel, Action<ServerResult> callback)
	{
		IsUploadInProgress = true;
		lastUploadTime = Time.time;
		// A snapshot, compared after the call to see whether newer progress arrived meanwhile.
		int progress = state.Progress;
		Task<bool> task = Call<bool>("updateTournamentRoomPlayerEnc", new Dictionary<string, object>
		{
			{ "tournamentRoomId", roomId },
			{ "tournamentRoomPlayerId", state.RoomPlayerId },
			{ "playerName", playerName },
			{ "prestigeLevel", prestigeLevel },
			{ "progress", progress }
		});
		while (!task.IsCompleted)
		{
			yield return null;
		}
		IsUploadInProgress = false;
		ServerResult result = ResultOf(task);
		// A later increase made while this upload ran stays pending.
		if (result == ServerResult.SUCCESS && state.Progress == progress)
			state.Pending = false;
		if (callback != null)
			callback(result);
	}

	public void WaitForUploadInProgress(Action callback)
	{
		StartCoroutine(WaitForUploadInProgressCoroutine(callback));
	}

	private IEnumerator WaitForUploadInProgressCoroutine(Action callback)
	{
		// If nothing is uploading, the callback runs at once, inside WaitForUploadInProgress.
		while (IsUploadInProgress)
		{
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// The player stays in the ranking with the progress made so far but uploads no more.
	/// </summary>
	public void LeaveTournament()
	{
		// Left stops both the progress handler and the uploads in CheckTournament.
		state.Status = PlayerStatus.Left;
		state.Pending = false;
		// The leave request is not awaited; offline, the player leaves only locally.
		if (IsConnectionReachable)
			Call<bool>("leaveTournament", new Dictionary<string, object> { { "tournamentRoomPlayerId", state.RoomPlayerId } });
	}

	/// <summary>
	/// After the prize is claimed: no room any more, trophies kept.
	/// </summary>
	public void ResetTournament()
	{
		// Trophies carry over to the next tournament; everything else returns to its default.
		state = new State { Trophies = state.Trophies };
		ClearRankings();
	}

	/// <summary>
	/// True when the trophies reach a higher tier.
	/// </summary>
	public bool AddTrophy(int amount)
	{
		// Compares the tier before and after: with tier 1 from 0 trophies and tier 2 from 100, 90
		// trophies plus 20 give 110, reaching tier 2, so true.
		int tier = GetCurrentTierSettings().tier;
		state.Trophies += amount;
		return GetCurrentTierSettings().tier > tier;
	}

	/// <summary>
	/// The tiers played now; without any, one tier without prizes stands for all.
	/// </summary>
	private TournamentTierSettings[] Tiers
	{
		get
		{
			TournamentTierSettings[] tiers = FormulaSettings.Instance.tournamentVars.tiers;
			if (tiers != null && tiers.Length > 0)
			{
				return tiers;
			}
			if (noTiers == null)
			{
				// A fresh instance with default fields and no prizes, so prize lookups find
				// nothing.
				noTiers = new TournamentTierSettings[] { ScriptableObject.CreateInstance<TournamentTierSettings>() };
				noTiers[0].prizes = new TournamentPrizeSettings[0];
			}
			return noTiers;
		}
	}

	public TournamentTierSettings GetDefaultTierSettings()
	{
		// Tiers never returns an empty array, so First always has an element.
		return Tiers.OrderBy(t => t.tier).First();
	}

	/// <summary>
	/// The tier with the highest trophy minimum that the player's trophies reach.
	/// </summary>
	public TournamentTierSettings GetCurrentTierSettings()
	{
		// With minimums 0, 100 and 300 and 150 trophies, the 100 tier wins; if no minimum is
		// reached, the tier with the lowest number is used.
		return Tiers.Where(t => t.minimumTrophies <= state.Trophies).OrderBy(t => t.minimumTrophies).LastOrDefault() ?? GetDefaultTierSettings();
	}

	/// <summary>
	/// The prize of the bracket the rank falls in (the last one whose lower bound the rank reaches)
	/// among the tier's prizes; a tournament joined before tiers existed uses the tierless prizes.
	/// </summary>
	public TournamentPrizeSettings GetPrizeSetting(int tier, int rank)
	{
		FormulaSettings.TournamentVariables vars = FormulaSettings.Instance.tournamentVars;
		// allTiers is searched when set, otherwise the tiers played now.
		TournamentTierSettings settings = (vars.allTiers ?? Tiers).FirstOrDefault(t => t.tier == tier);
		TournamentPrizeSettings[] prizes = settings != null ? settings.prizes : vars.prizes ?? new TournamentPrizeSettings[0];
		// The last match is taken, so bounds must be listed low to high: with 1, 2, 4 and 11, rank
		// 5 gets the bound-4 prize; no match gives a new empty setting.
		return prizes.LastOrDefault(p => p.rankLowerBound <= rank) ?? new TournamentPrizeSettings();
	}

	public string GetSaveGameData()
	{
		// The private State is serialized as a whole by Json.NET.
		return JsonConvert.SerializeObject(state);
	}

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		// Data that deserializes to null gives a fresh State; rankings are not saved, so they are
		// cleared.
		state = JsonConvert.DeserializeObject<State>(dataString) ?? new State();
		ClearRankings();
	}
}
