using System;
using System.Linq;
using Chronicler.dialog;
using Common;
using Chronicler.missions;
using NetworkingCommon;
using NetworkingPlayFab;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.Networking;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The colosseum's end on the running game: a second gladiator (a stand-in on loopback in this
	/// process) joins the game's lobby, the fight starts, the game's hero kills it, and when it
	/// leaves after the shortest ranked fight the match completes with the win, the token and the
	/// summary, whose "back" goes to the arena.
	/// </summary>
	[Collection("Game")]
	public class ColosseumEndTests : IDisposable
	{
		readonly ProjectMage.Tests.Networking.OnlineSession.Joiner side = new ProjectMage.Tests.Networking.OnlineSession.Joiner();
		NetworkMgrPlayFab other;
		KeptPlayer kept;

		int Tokens()
		{
			return GameRun.Do(() => PlayerMgr.GetMainPlayer().equipment.invItem.Where(i => LootHero.loot.LootCatalog.lootDef[i.lootIdx].name == "token_arena").Sum(i => i.count));
		}

		[Fact]
		public void TheOtherGladiatorSlainAndGoneTheMatchEndsWithTheWinTheTokenAndTheSummary()
		{
			Camp.Enter();
			kept = KeptPlayer.Take(null);
			int fight = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("w_arena_fight"));
			GameRun.Do(() =>
			{
				NetworkMgr.Instance.CancelFindLobbyOrPlayer();
				NetworkMgr.Instance.ActingFaction = PlayerFactions.None;
				GameSessionMgr.gameSession.StartTransition(fight);
			});
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.activeMission == fight && GameSessionMgr.gameSession.worldWarpFrame <= 0
				&& ColosseumMgr.State == ColosseumMgr.ColosseumState.FindingPlayers && NetworkMgr.Instance.CurrentLobby != null && NetworkMgr.Instance.CurrentLobby.IsHost, 20));
			int tokens = Tokens();

			// The matchmaker found another gladiator for the game's lobby; it joins.
			other = new NetworkMgrPlayFab(side, null);
			GameRun.Do(() =>
			{
				other.Initialize();
				other.Login("gladiator", true, null);
				NetworkMgr.Instance.OnFindPlayerComplete(new PlayerMatch { playerId = other.LocalPlayerId, displayName = "Gladiator", playerFaction = (int)PlayerFactions.Gladiator, playerRole = "GLADIATOR" }, NetworkResult.Success);
				other.JoinLobby(NetworkMgr.Instance.CurrentLobby.LobbyId, NetworkMgr.Instance.LocalPlayerId, "GLADIATOR", "Host");
			});
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return NetworkMgr.Instance.RemotePlayers.Count == 1 && side.host != null; }, 10));
			ProjectMage.player.Player gladiator = GameRun.Do(() => PlayerMgr.player[NetworkMgr.Instance.RemotePlayers.Values.First().playerId]);
			// Its hello as a game sends it (NetworkEvents.OnPlayerConnect): a player like ours, named Gladiator.
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return side.received.Any(r => r.Key == PacketType.Connect); }, 10));
			ConnectPacket hostHello = GameRun.Do(() => (ConnectPacket)side.received.First(r => r.Key == PacketType.Connect).Value);
			byte[] hello = new byte[hostHello.Size()];
			int at = 0;
			hostHello.ToBytes(hello, ref at);
			// packed: type, count, max upgrade, max artifact tier, the level (4), name length, name (UTF-16)
			hello[8] = 9;
			System.Text.Encoding.Unicode.GetBytes("Gladiator").CopyTo(hello, 9);
			at = 0;
			side.Send(other, ConnectPacket.FromBytes(hello, ref at), 1);
			// it has loaded the colosseum and tells of its hero there
			side.Send(other, new PlayerSpawnPacket { packetType = (byte)PacketType.PlayerSpawn, playerIndex = 0, monsterIndex = (ushort)GameRun.Do(() => Bestiary.monsters.MonsterCatalog.GetMonsterIdx("hero")), x = 2000, y = 1440, hp = 100, flags = 2 }, 1);
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return gladiator.active && !gladiator.isLocal && gladiator.name == "Gladiator" && CharMgr.character[gladiator.charIdx].exists; }, 10));

			// The search's timeout starts the match: the countdown, then the fight.
			GameRun.Do(() => ColosseumMgr.ConsiderEarlyStart());
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return ColosseumMgr.State == ColosseumMgr.ColosseumState.Combat; }, 15));

			// The other game tells of its hero's death by ours.
			side.Send(other, new PlayerDeathPacket { packetType = (byte)PacketType.PlayerDeath, playerIndex = 0, killerIndex = (short)GameRun.Do(() => PlayerMgr.GetMainPlayer().GetCharacter().ID), x = 2000, y = 1440 }, 1);
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return ColosseumMgr.PlayerKills[0] == 1; }, 10));
			Assert.Equal(0, GameRun.Do(() => ColosseumMgr.PlayerKills[gladiator.ID]));

			// After the shortest ranked fight the other game leaves: the match is over.
			Assert.True(GameRun.WaitFor(() => { other.Update(0.1f); return ColosseumMgr.TimeRamining <= ColosseumMgr.COMBAT_TIME_IN_SECONDS - ColosseumMgr.MIN_COMBAT_TIME_IN_SECONDS - 1; }, 40));
			GameRun.Do(() => other.LeaveLobby());
			Assert.True(GameRun.WaitFor(() => ColosseumMgr.State == ColosseumMgr.ColosseumState.Completed, 10));
			Assert.Null(GameRun.Do(() => NetworkMgr.Instance.CurrentLobby));
			// the winner of two: 2 tokens
			Assert.Equal(tokens + 2, Tokens());

			// Three seconds on, the summary: the win and the ranking; "back" goes to the arena.
			LevelMidChoice summary = GameRun.Do(() => (LevelMidChoice)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE));
			Assert.True(GameRun.WaitFor(() => summary.IsActive() && summary.choice == LevelMidChoice.CHOICE_COLOSSEUM_COMPLETE, 6));
			string text = GameRun.Do(() => string.Concat(summary.blockText[0].Select(l => l.ToString())).Replace(" ", ""));
			Assert.StartsWith(GameRun.Do(() => DialogMgr.GetLocStr(1130)).Replace(" ", ""), text);
			Assert.Contains(GameRun.Do(() => PlayerMgr.GetMainPlayer().name) + "(1)", text);
			Assert.Contains("Gladiator(0)", text);
			int arena = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr("w_arena"));
			Assert.True(UserKeys.PressUntil(Keys.Right, () => summary.selX == 1));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => GameSessionMgr.gameSession.IsTransitionInProgress() || GameSessionMgr.gameSession.activeMission == arena), GameRun.Do(() => "sel " + summary.selX + " active " + summary.IsActive() + " input " + summary.CanInput() + " alpha " + summary.alpha + " frozen " + summary.frozen + " state " + GameState.state + " warp " + GameSessionMgr.gameSession.worldWarpFrame));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.activeMission == arena && GameSessionMgr.gameSession.currentArea == MissionCatalog.mission[arena].area && ColosseumMgr.State == ColosseumMgr.ColosseumState.Inactive, 15));
		}

		public void Dispose()
		{
			if (other != null)
			{
				GameRun.Do(() => { if (other.CurrentLobby != null) other.LeaveLobby(); });
			}
			GameRun.Do(() => NetworkMgr.Instance.LeaveLobby());
			GameRun.Frames(3);
			kept?.Give();
			Camp.Leave();
		}
	}
}
