/*
 * Checks the game's server-backed parts against a local server whose data is kept in
 * parse-server.json under the persistent data path: the settings row picked for the platform, the
 * server clock, and a cloud save that signs in, uploads and reads the game back. Each test starts
 * from TestGame.Fresh and advances frames or seconds through Player, so the asynchronous calls
 * have finished before the asserts run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class ParseTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this reset runs before each one.
    /// </summary>
    public ParseTests()
    {
        TestGame.Fresh();
    }

    [Fact]
    public void GameSettingsLoadsThePlatformsSettingsRow()
    {
        // Two Settings rows for two platforms; the asserts expect the android row's minimum 7 and
        // current 9, so the other row must be passed over.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "parse-server.json"), "{'classes':{'Settings':{" +
            "'a':{'objectId':'a','platform':'ios','minimumVersion':3}," +
            "'b':{'objectId':'b','platform':'android','minimumVersion':7,'currentVersion':9}}},'sessions':{}}");
        MonoSingleton<GameSettings>.Instance.Load();
        // The load completes asynchronously, and one second of play lets its callback set both
        // values.
        Player.RunSeconds(1f);
        Assert.Equal(7, MonoSingleton<GameSettings>.Instance.MinimumVersion);
        Assert.Equal(9, MonoSingleton<GameSettings>.Instance.CurrentVersion);
    }

    [Fact]
    public void TimeManagerSyncsToTheServerClock()
    {
        TimeManager time = MonoSingleton<TimeManager>.Instance;
        Player.RunFrames(2);
        Assert.True(time.IsServerTimeSync);
        // The synced clock must agree with the local UTC clock to within five seconds either way.
        Assert.InRange((time.ServerUtcTime - DateTime.UtcNow).TotalSeconds, -5, 5);
    }

    [Fact]
    public void CloudSaveGetsBackTheUploadedGame()
    {
        CloudSaveManager cloud = MonoSingleton<CloudSaveManager>.Instance;
        var results = new List<CloudSaveManager.CloudResult>();
        cloud.SignInAsAnonymous(results.Add);
        Player.RunFrames(2);
        cloud.UploadToCloud(cloud.Username, "{\"saved\":\"1\"}", "Crab", false, string.Empty, 1, 1);
        Player.RunFrames(2);
        // The sign-in gave the first SUCCESS; this check finds the uploaded game, answers
        // REQUIRE_RESTART and makes the uploaded string the local save.
        cloud.CheckCloudData(string.Empty, results.Add);
        Player.RunFrames(2);
        Assert.Equal(new[] { CloudSaveManager.CloudResult.SUCCESS, CloudSaveManager.CloudResult.REQUIRE_RESTART }, results);
        Assert.Equal("{\"saved\":\"1\"}", SaveGameSystem.Instance.GetSaveData());
    }

    [Fact]
    public void CloudSaveSignsInAgainWhenItsSessionIsGone()
    {
        CloudSaveManager cloud = MonoSingleton<CloudSaveManager>.Instance;
        var results = new List<CloudSaveManager.CloudResult>();
        cloud.SignInAsAnonymous(results.Add);
        Player.RunFrames(2);
        // The server data is copied to a fresh directory with its sessions emptied, next to the
        // same user file, and GAME_DATA_DIR points the game at that copy, so the stored session is
        // no longer known to the server.
        string old = Application.persistentDataPath, moved = Directory.CreateTempSubdirectory().FullName;
        JObject server = JObject.Parse(File.ReadAllText(Path.Combine(old, "parse-server.json")));
        server["sessions"] = new JObject();
        File.WriteAllText(Path.Combine(moved, "parse-server.json"), server.ToString());
        File.Copy(Path.Combine(old, "parse-user.json"), Path.Combine(moved, "parse-user.json"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", moved);
        cloud.CheckCloudData(string.Empty, results.Add);
        Player.RunFrames(2);
        // The second SUCCESS comes from the check going through after the game has signed in
        // again.
        Assert.Equal(new[] { CloudSaveManager.CloudResult.SUCCESS, CloudSaveManager.CloudResult.SUCCESS }, results);
    }
}
