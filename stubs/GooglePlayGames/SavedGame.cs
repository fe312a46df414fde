// Stand-in for the Google Play Games plug-in's saved games: each saved game is a file in the save folder.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata chosenMetadata);
	}

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		TimeSpan TotalTimePlayed { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public interface ISavedGameClient
	{
		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void Delete(ISavedGameMetadata metadata);
	}

	public struct SavedGameMetadataUpdate
	{
		public TimeSpan? UpdatedPlayedTime { get; private set; }

		public struct Builder
		{
			TimeSpan? playedTime;

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime) { playedTime = newPlayedTime; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime }; }
		}
	}

	/// <summary>The saved games of the signed-in player: one JSON file per name, holding the data and the played time.</summary>
	class SavedGameFiles : ISavedGameClient
	{
		class Metadata : ISavedGameMetadata
		{
			[JsonIgnore] public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
			public byte[] Data { get; set; }
			[JsonIgnore] public DateTime LastModifiedTimestamp { get; set; }
		}

		static string PathOf(string filename)
		{
			return Path.Combine(Application.persistentDataPath, "savedgames", PlayGamesPlatform.Instance.GetUserId(), filename + ".json");
		}

		/// <summary>
		/// This stub never reads source or prefetchDataOnConflict and never calls conflictCallback,
		/// so no conflict is ever reported. The plug-in calls conflictCallback when the cloud and
		/// local versions of the saved game differ.
		/// </summary>
		public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string path = PathOf(filename);
			var game = File.Exists(path) ? JsonConvert.DeserializeObject<Metadata>(File.ReadAllText(path)) : new Metadata { Filename = filename, Data = new byte[0] };
			game.LastModifiedTimestamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.UtcNow;
			game.IsOpen = true;
			// Here completedCallback runs before this method returns. The plug-in answers later,
			// once its request to the game service completes.
			completedCallback(SavedGameRequestStatus.Success, game);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			var game = metadata as Metadata;
			if (game == null || !game.IsOpen) completedCallback(SavedGameRequestStatus.BadInputError, null);
			else completedCallback(SavedGameRequestStatus.Success, game.Data);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			var game = metadata as Metadata;
			if (game == null || !game.IsOpen || updatedBinaryData == null)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			game.Data = updatedBinaryData;
			game.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime ?? game.TotalTimePlayed;
			game.IsOpen = false;
			string path = PathOf(game.Filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(game));
			game.LastModifiedTimestamp = File.GetLastWriteTimeUtc(path);
			callback(SavedGameRequestStatus.Success, game);
		}

		public void Delete(ISavedGameMetadata metadata) { File.Delete(PathOf(metadata.Filename)); }
	}
}
