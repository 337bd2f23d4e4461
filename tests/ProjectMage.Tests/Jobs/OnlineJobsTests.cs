using System.Linq;
using NetworkingCommon;
using NetworkingPlayFab;
using SimpleJSON;
using Bestiary.monsters;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The online jobs as the running game takes them: the co-op word carved on the board hosts a
	/// lobby, a player that joins it gets a hero, leaves, and the host plays on alone.
	/// </summary>
	[Collection("Game")]
	public class OnlineJobsTests
	{
		[Fact]
		public void TheCoopWordHostsALobbyAJoinerGetsAHeroAndTheHostPlaysOnAloneWhenTheyLeave()
		{
			GameRun.Game.ToString();
			GameRun.Do(() =>
			{
				NetworkMgr.Instance.LeaveLobby();
				ProjectMage.player.Player player = PlayerMgr.player[0];
				// The board as the word carve opens it the first time: its components are not made yet.
				LevelRuneBox board = (LevelRuneBox)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
				board.selComponentIdx = null;
				player.runes.coopRuneSlot = null;
				board.CreateMissions(false);
				int[] word = { 0, 1, 1, 0 };
				for (int i = 0; i < player.runes.coopRuneSlot.Length; i++)
				{
					player.runes.coopRuneSlot[i] = i < word.Length ? word[i] : -1;
				}
				Assert.True(player.runes.SetCoopState(PlayerRunes.COOP_STATE_HOSTING));
				Assert.Equal("ABBA", player.runes.coopWord);
			});
			Assert.True(GameRun.WaitFor(() => NetworkMgr.Instance.CurrentLobby != null && NetworkMgr.Instance.CurrentLobby.IsHost, 10));

			NetworkMgrPlayFab joiner = new NetworkMgrPlayFab(new ProjectMage.Tests.Networking.OnlineSession.QuietSide(), null);
			GameRun.Do(() =>
			{
				joiner.Initialize();
				joiner.Login("joiner", true, null);
				// The matchmaking stand-in's answer to the host, which takes it only while playing:
				// this player was found for the lobby.
				int state = GameState.state;
				GameState.state = GameState.STATE_PLAYING;
				NetworkMgr.Instance.OnFindPlayerComplete(new PlayerMatch { playerId = joiner.LocalPlayerId, displayName = "Joiner", playerFaction = (int)PlayerFactions.None, playerRole = "ALLY" }, NetworkResult.Success);
				GameState.state = state;
				joiner.JoinLobby(NetworkMgr.Instance.CurrentLobby.LobbyId, NetworkMgr.Instance.LocalPlayerId, "ALLY", "Host");
			});
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return NetworkMgr.Instance.RemotePlayers.Count > 0; }, 10));
			GameRun.Do(() =>
			{
				ProjectMage.player.Player joined = PlayerMgr.player[NetworkMgr.Instance.RemotePlayers.Values.First().playerId];
				Assert.Equal(MonsterCatalog.GetMonsterIdx("hero"), CharMgr.character[joined.charIdx].monsterIdx);
				joiner.LeaveLobby();
			});
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return NetworkMgr.Instance.RemotePlayers.Count == 0; }, 10));
			GameRun.Do(() =>
			{
				// The co-op partner gone, the host leaves the lobby and plays on alone.
				Assert.Null(NetworkMgr.Instance.CurrentLobby);
				Assert.True(PlayerMgr.player[0].active);
				PlayerMgr.player[0].runes.SetCoopState(PlayerRunes.COOP_STATE_NONE);
			});
		}
	}
}
