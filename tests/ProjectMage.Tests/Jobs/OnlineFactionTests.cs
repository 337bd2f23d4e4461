using System;
using System.Collections.Generic;
using System.Linq;
using Chronicler.missions;
using Common;
using NetworkingCommon;
using NetworkingPlayFab;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.gamestate.messageposts;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using SimpleJSON;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The online jobs a faction item, a message item or the colosseum start, on the running game
	/// with a second player: a stand-in in this process over loopback, matched through the
	/// matchmaking stand-in as another game would be.
	/// </summary>
	[Collection("Game")]
	public class OnlineFactionTests : IDisposable
	{
		/// <summary>
		/// The second player's side: takes the matchmaker's answers.
		/// </summary>
		class OtherSide : INetworkMgrCallback
		{
			public LobbyMatch lobbyFound;
			public PlayerMatch playerFound;
			public void OnLoginComplete(NetworkResult result) { }
			public void OnGetConfigComplete(NetworkResult result) { }
			public void OnLobbyJoinComplete(ILobby lobby, NetworkResult result) { }
			public void OnLobbyLeaveComplete(bool wasHost, NetworkResult result, LeaveLobbyReason reason) { }
			public void OnPlayerJoined(INetworkPlayer networkPlayer) { }
			public void OnPlayerLeft(INetworkPlayer networkPlayer) { }
			public bool OnPacketReceived(uint dataSize, byte[] data, int buffLocation, INetworkPlayer sender, byte channel) { return true; }
			public void OnFindLobbyComplete(LobbyMatch match, NetworkResult result) { if (result == NetworkResult.Success) lobbyFound = match; }
			public void OnFindPlayerComplete(PlayerMatch match, NetworkResult result) { if (result == NetworkResult.Success) playerFound = match; }
			public void OnMatchTimeout() { }
			public void OnPlayerJoinTimeout(PlayerMatch match) { }
			public void LogMatchmakingTicket(JSONObject data) { }
			public void LogMatchmakingTicketStatus(string status, JSONObject attributes) { }
		}

		OtherSide side = new OtherSide();
		NetworkMgrPlayFab other;
		MatchmakingMgrPlayFab otherMatchmaking;

		/// <summary>
		/// The second player signed in, and its ticket in the queue with the game's own attributes
		/// (version, password, seed, maps), looking for role as faction.
		/// </summary>
		void OtherLooksFor(string queue, string lobbyId, string role, PlayerFactions faction, Dictionary<string, int> roles)
		{
			var attributes = GameRun.Do(() => new Dictionary<string, INetworkAttribute>((Dictionary<string, INetworkAttribute>)typeof(NetworkMgr).GetField("attributes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(NetworkMgr.Instance)));
			otherMatchmaking.FindMatch(queue, 60, new List<string> { "pc", "xplay" }, lobbyId, "Other", roles, attributes, (int)faction, role, false, null, false, false);
		}

		void StartOther()
		{
			otherMatchmaking = new MatchmakingMgrPlayFab(side);
			other = new NetworkMgrPlayFab(side, otherMatchmaking);
			GameRun.Do(() =>
			{
				other.Initialize();
				other.Login("other", true, null);
				otherMatchmaking.Login(other.LocalPlayerId);
			});
		}

		bool Pump(Func<bool> done, double seconds = 10)
		{
			return GameRun.WaitFor(() => { otherMatchmaking?.Update(0.5f); other?.Update(0.1f); return done(); }, seconds);
		}

		static void EnterMission(string mission)
		{
			Camp.Enter();
			int idx = GameRun.Do(() => MissionCatalog.GetMissionIdxFromStr(mission));
			GameRun.Do(() =>
			{
				// within the colosseum's amounts (a surplus is handed back as the item's Replenish
				// Loot)
				foreach (PlayerItem item in PlayerMgr.GetMainPlayer().equipment.invItem)
				{
					if (ColosseumMgr.GetReplenishAmount(LootHero.loot.LootCatalog.lootDef[item.lootIdx], out int amount)) item.count = Math.Min(item.count, amount);
				}
				NetworkMgr.Instance.CancelFindLobbyOrPlayer();
				NetworkMgr.Instance.ActingFaction = PlayerFactions.None;
			});
			bool there = false;
			for (int t = 0; t < 3 && !there; t++)
			{
				GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(idx));
				there = GameRun.WaitFor(() => GameSessionMgr.gameSession.activeMission == idx && GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.missionState == 2, 15);
			}
			Assert.True(there, GameRun.Do(() => "mission " + GameSessionMgr.gameSession.activeMission + " warp " + GameSessionMgr.gameSession.worldWarpFrame + " state " + GameSessionMgr.gameSession.missionState + " game " + GameState.state));
		}

		/// <summary>
		/// Uses the item from the first tool slot as the use key does, its choice accepted.
		/// </summary>
		static void UseItem(string name)
		{
			GameRun.Do(() =>
			{
				ProjectMage.player.Player p = PlayerMgr.GetMainPlayer();
				p.AddItem(name, 1, true);
				p.equipment.EquipItem(PlayerEquipment.TOOLS_IDX + 1, p.equipment.GetItemIdx(name, true));
				p.equipment.selTool = 1;
				p.equipment.UseItem(p.GetCharacter(), true);
			});
		}

		[Fact]
		public void TheDawnlightCallAsksForAidAndAnAllyFoundByTheMatchmakerJoinsAsDawnlight()
		{
			EnterMission("w_nowhere");
			GameRun.WaitFor(() => CharMgr.bossTargetExists, 5);
			UseItem("dawnlight_call");
			Assert.True(GameRun.WaitFor(() => NetworkMgr.Instance.CurrentLobby != null && NetworkMgr.Instance.CurrentLobby.IsHost, 10));

			// Another game's dawnlight candle: its ticket looks for an ally's place in the same map.
			StartOther();
			OtherLooksFor(MatchmakingMgr.QUEUE_HUNT, null, "ALLY", PlayerFactions.Dawnlight, new Dictionary<string, int>());
			Assert.True(Pump(() => side.lobbyFound != null));
			Assert.Equal(GameRun.Do(() => NetworkMgr.Instance.CurrentLobby.LobbyId), side.lobbyFound.lobbyId);
			GameRun.Do(() => other.JoinLobby(side.lobbyFound.lobbyId, side.lobbyFound.hostId, "ALLY", side.lobbyFound.displayName));
			Assert.True(Pump(() => NetworkMgr.Instance.RemotePlayers.Values.Any(r => r.isHostVerified && r.faction == PlayerFactions.Dawnlight)));

			// The ally leaves: the host plays on in its world.
			GameRun.Do(() => other.LeaveLobby());
			Assert.True(Pump(() => NetworkMgr.Instance.RemotePlayers.Count == 0));
		}

		[Fact]
		public void AMessageWrittenWithTheMessageItemIsPostedAndAnotherGameReadsItForThatMap()
		{
			EnterMission("w_village");
			UseItem("message_post");
			Assert.True(GameRun.WaitFor(() => UserKeys.Screen(57), 5));
			// two words from the list, then post it (Tab, Accept)
			UserKeys.Press(Keys.Space, Keys.Space);
			Assert.True(UserKeys.PressUntil(Keys.Tab, () => UserKeys.Screen(26)));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => !UserKeys.Screen(26)));
			var written = GameRun.Do(() => { var w = (LevelWriteMessage)UserKeys.P0.menu.GetLevelByScreen(57); return w.wordBuffer.Take(w.wordLength).ToArray(); });
			Assert.NotEmpty(written);
			Assert.True(GameRun.WaitFor(() => UserKeys.P0.GetCharacter().anim.animName != "finishpost", 5));

			// Another game loading the village asks the stand-in for its messages: the newest is ours.
			StartOther();
			List<TemporaryMessageEntry> messages = null;
			GameRun.Do(() =>
			{
				other.RequestTempraryMessages(MessageDictionary.wordsHash, GameSessionMgr.gameSession.worldWarpArea, 1);
				other.GetTemporaryMessage(MessageDictionary.wordsHash, GameSessionMgr.gameSession.worldWarpArea, out messages);
			});
			Assert.Single(messages);
			Assert.Equal(written, messages[0].message);
		}

		[Fact]
		public void TwoColosseumGamesEachHostingALobbyShareOneAndItsClockRuns()
		{
			EnterMission("w_arena_fight");
			Assert.True(GameRun.WaitFor(() => ColosseumMgr.State == ColosseumMgr.ColosseumState.FindingPlayers && NetworkMgr.Instance.CurrentLobby != null, 10));

			// The other game in the colosseum hosts its own lobby and looks for gladiators too.
			StartOther();
			GameRun.Do(() => other.CreateLobby(6));
			Assert.True(Pump(() => other.CurrentLobby != null));
			OtherLooksFor(MatchmakingMgr.QUEUE_ARENAPVP, other.CurrentLobby.LobbyId, "GLADIATOR", PlayerFactions.Gladiator, new Dictionary<string, int> { { "GLADIATOR", 5 } });
			Assert.True(Pump(() => side.lobbyFound != null || side.playerFound != null));
			if (side.lobbyFound != null)
			{
				// ours was the lobby to join
				GameRun.Do(() => { other.LeaveLobby(); other.JoinLobby(side.lobbyFound.lobbyId, side.lobbyFound.hostId, "GLADIATOR", side.lobbyFound.displayName); });
			}
			else
			{
				// the game joins the other's lobby
				other.OnFindPlayerComplete(side.playerFound);
			}
			Assert.True(Pump(() => NetworkMgr.Instance.CurrentLobby != null && other.CurrentLobby != null && NetworkMgr.Instance.CurrentLobby.LobbyId == other.CurrentLobby.LobbyId && NetworkMgr.Instance.RemotePlayers.Count == 1));
			// a second gladiator in the lobby: the colosseum's clock counts down from its minute
			Assert.True(Pump(() => ColosseumMgr.State == ColosseumMgr.ColosseumState.FindingPlayers && ColosseumMgr.TimeRamining < 60, 5));
		}

		public void Dispose()
		{
			if (other != null)
			{
				GameRun.Do(() => { otherMatchmaking.CancelMatchTicket(); if (other.CurrentLobby != null) other.LeaveLobby(); });
			}
			GameRun.Do(() => NetworkMgr.Instance.LeaveLobby());
			// a game sent home by the lobby's end goes there before it is taken to the title
			GameRun.Frames(3);
			Camp.Leave();
			GameRun.Frames(1);
			if (GameRun.Do(() => GameState.state == GameState.STATE_PLAYING))
			{
				Camp.Leave();
			}
		}
	}
}
