/*
 * Tests TournamentManager on a fresh save folder. Each server call hands results.Add as its
 * callback, so the ServerResult of every reply is collected in call order. Frames are run after
 * each call so its reply can arrive before the test reads the manager's state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TournamentTests
{
    readonly TournamentManager tournament;
    readonly List<TournamentManager.ServerResult> results = new List<TournamentManager.ServerResult>();

    public TournamentTests()
    {
        TestGame.Fresh();
        tournament = MonoSingleton<TournamentManager>.Instance;
        // The two frames run before any test calls the manager.
        Player.RunFrames(2);
    }

    void Join(string name)
    {
        tournament.JoinTournament(1, name, 0, new List<string>(), results.Add);
        // Five frames pass for the join's reply to land in results.
        Player.RunFrames(5);
    }

    [Fact]
    public void JoinedTournamentRanksTheUploadedProgress()
    {
        Join("Tester");
        PlayerSystem.Instance.IncreaseProgress(12);
        // The progress raised by 12 is uploaded again for the same room and name.
        tournament.RetryUpdateTournamentRoomPlayer(tournament.TournamentRoomId, "Tester", 1, results.Add);
        Player.RunFrames(2);
        tournament.RetrieveTournamentRoomPlayersRanking(tournament.TournamentRoomId, results.Add);
        Player.RunFrames(2);
        // There are three successes, in order: join, upload and ranking fetch.
        Assert.Equal(Enumerable.Repeat(TournamentManager.ServerResult.SUCCESS, 3), results);
        Assert.Equal(TournamentManager.PlayerStatus.Joined, tournament.CurrentPlayerStatus);
        Assert.False(tournament.HasPendingUploadProgress);
        // PlayerCurrentRankingIndex points into RankingsList at the entry for this player.
        TournamentManager.TournamentRankingData me = tournament.RankingsList[tournament.PlayerCurrentRankingIndex];
        Assert.True(me.isSamePlayer);
        Assert.Equal(("Tester", 1, (int)PlayerSystem.Instance.Progress), (me.playerName, me.rank, me.progress));
        Assert.True(tournament.IsTournamentAvailableForJoin);
    }

    [Fact]
    public void TrophiesPromoteAndRanksPickTheirBracket()
    {
        FormulaSettings.TournamentVariables vars = FormulaSettings.Instance.tournamentVars;
        TournamentTierSettings top = vars.tiers.OrderBy(t => t.minimumTrophies).Last();
        // One trophy short of the top tier's minimum gives false. The next trophy reaches the
        // minimum and gives true.
        Assert.False(tournament.AddTrophy(top.minimumTrophies - 1));
        Assert.True(tournament.AddTrophy(1));
        Assert.Same(top, tournament.GetCurrentTierSettings());
        // A rank just below the second prize's lower bound still falls in the first prize bracket.
        Assert.Equal(top.prizes[0].gemRewardAmount, tournament.GetPrizeSetting(top.tier, top.prizes[1].rankLowerBound - 1).gemRewardAmount);
        // Rank 1000 falls in the last bracket.
        Assert.Equal(top.prizes.Last().gemRewardAmount, tournament.GetPrizeSetting(top.tier, 1000).gemRewardAmount);
        // Tier 0 is expected to pay from the general vars.prizes list.
        Assert.Equal(vars.prizes[0].gemRewardAmount, tournament.GetPrizeSetting(0, 1).gemRewardAmount);
    }
}
