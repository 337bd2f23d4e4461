using System;
using System.Collections.Generic;
using System.Linq;
using NetworkingCommon;
using NetworkingPlayFab;
using SimpleJSON;
using Bestiary.monsters;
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
	/// The online jobs as the running game takes them: the co-op word carved on the board hosts a
	/// lobby; a second game (a stand-in on loopback in this process) joins it, arrives on the map,
	/// gets the host's hero and characters, moves, and leaves; the host plays on alone.
	/// </summary>
	[Collection("Game")]
	public class OnlineJobsTests : IDisposable
	{
		const byte UPDATES = 0, EVENTS = 1;

		NetworkMgrPlayFab joiner;
		readonly ProjectMage.Tests.Networking.OnlineSession.Joiner side = new ProjectMage.Tests.Networking.OnlineSession.Joiner();

		[Fact]
		public void TheGuestOfTheCoopWordGetsTheHostsHeroAndCharactersMovesAndLeavesAndTheHostPlaysOn()
		{
			Camp.Enter();
			GameRun.Do(() =>
			{
				NetworkMgr.Instance.LeaveLobby();
				// as the camp's map load leaves it (Camp.Enter starts the game without one)
				NetworkMgr.Instance.TransitioningMaps = false;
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

			joiner = new NetworkMgrPlayFab(side, null);
			GameRun.Do(() =>
			{
				joiner.Initialize();
				joiner.Login("joiner", true, null);
				// The matchmaking stand-in's answer to the host, which takes it only while playing:
				// this player was found for the lobby.
				NetworkMgr.Instance.OnFindPlayerComplete(new PlayerMatch { playerId = joiner.LocalPlayerId, displayName = "Joiner", playerFaction = (int)PlayerFactions.None, playerRole = "ALLY" }, NetworkResult.Success);
				joiner.JoinLobby(NetworkMgr.Instance.CurrentLobby.LobbyId, NetworkMgr.Instance.LocalPlayerId, "ALLY", "Host");
			});
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return NetworkMgr.Instance.RemotePlayers.Count > 0 && side.host != null; }, 10));
			ProjectMage.player.Player guest = GameRun.Do(() => PlayerMgr.player[NetworkMgr.Instance.RemotePlayers.Values.First().playerId]);
			Assert.Equal(GameRun.Do(() => MonsterCatalog.GetMonsterIdx("hero")), GameRun.Do(() => CharMgr.character[guest.charIdx].monsterIdx));
			GameRun.Do(() => side.received.Clear());

			// The guest has loaded the camp and tells the others it arrived (NetworkEvents.OnMapLoaded).
			side.Send(joiner, new PlayerSpawnPacket { packetType = (byte)PacketType.PlayerSpawn, playerIndex = 0, monsterIndex = (ushort)GameRun.Do(() => MonsterCatalog.GetMonsterIdx("hero")), x = 2500, y = 1440, hp = 50, flags = 2 }, EVENTS);
			int hostChars = GameRun.Do(() => CharMgr.character.Skip(7).Count(c => c.exists));
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return side.received.Count(p => p.Key == PacketType.CharacterAdd) >= hostChars; }, 10), string.Join(",", side.received.Select(p => p.Key)));
			GameRun.Do(() =>
			{
				// the host sees the guest where it arrived ...
				Character guestHero = CharMgr.character[guest.charIdx];
				Assert.True(guest.active && guestHero.exists);
				Assert.Equal(2500, guestHero.loc.X);
				// ... and the guest gets the host's hero, then the host's characters
				PlayerSpawnPacket hostSpawn = (PlayerSpawnPacket)side.received.First(p => p.Key == PacketType.PlayerSpawn).Value;
				Assert.Equal(0, hostSpawn.playerIndex);
				Assert.Equal(PlayerMgr.player[0].GetCharacter().loc.X, hostSpawn.x);
				Assert.Contains(side.received, p => p.Key == PacketType.CharacterSync);
				Assert.Equal(CharMgr.character.Skip(7).Where(c => c.exists).Select(c => c.monsterIdx), side.received.Where(p => p.Key == PacketType.CharacterAdd).Select(p => (int)((CharacterAddPacket)p.Value).monsterIndex));
			});

			// The guest walks: its updates move its hero on the host.
			side.Send(joiner, new PlayerUpdatePacket { packetType = (byte)PacketType.PlayerUpdate, playerIndex = 0, x = 2800, y = 1440, hp = 40000 }, UPDATES);
			Assert.True(GameRun.WaitFor(() => CharMgr.character[guest.charIdx].loc.X == 2800, 10));
			// It draws its second weapon: the update's weapon slot flag.
			side.Send(joiner, new PlayerUpdatePacket { packetType = (byte)PacketType.PlayerUpdate, playerIndex = 0, x = 2800, y = 1440, hp = 40000, flags = PlayerUpdatePacket.FLAG_WEAPONSLOT }, UPDATES);
			Assert.True(GameRun.WaitFor(() => guest.equipment.currentWeaponSlot != 0, 10));
			Assert.Equal(1, GameRun.Do(() => guest.equipment.currentWeaponSlot));

			GameRun.Do(() => joiner.LeaveLobby());
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return NetworkMgr.Instance.RemotePlayers.Count == 0; }, 10));
			GameRun.Do(() =>
			{
				// The co-op partner gone, the host leaves the lobby and plays on alone.
				Assert.Null(NetworkMgr.Instance.CurrentLobby);
				Assert.False(guest.active);
				Assert.True(PlayerMgr.player[0].active);
				PlayerMgr.player[0].runes.SetCoopState(PlayerRunes.COOP_STATE_NONE);
			});
		}

		[Fact]
		public void AGuestTakesTheHostsMapCharactersAlsoWhereTheirMapSegmentCarriesNoScript()
		{
			Camp.Enter();
			GameRun.Do(() => NetworkMgr.Instance.LeaveLobby());
			// The other game hosts; the game is matched to it as a co-op partner and joins.
			joiner = new NetworkMgrPlayFab(side, null);
			GameRun.Do(() =>
			{
				joiner.Initialize();
				joiner.Login("host", true, null);
				joiner.CreateLobby(5);
				joiner.OnFindPlayerComplete(new PlayerMatch { playerId = NetworkMgr.Instance.LocalPlayerId, displayName = "Guest", playerFaction = (int)PlayerFactions.None, playerRole = "ALLY" });
				NetworkMgr.Instance.JoinLobby(joiner.CurrentLobby.LobbyId, joiner.LocalPlayerId, PlayerFactions.None, "Host");
			});
			Assert.True(GameRun.WaitFor(() => { joiner.Update(0.1f); return side.host != null && NetworkMgr.Instance.RemotePlayers.Keys.Any(p => p.IsHost); }, 10));

			// The camp's medic: a map character whose segment has no script.
			Character medic = GameRun.Do(() => CharMgr.character.First(c => c.exists && MonsterCatalog.monsterDef[c.monsterIdx].name == "medic"));
			Assert.Null(GameRun.Do(() => GameSessionMgr.gameSession.mapMgr.map.layer[ProjectMage.map.MapMgr.LAYER_LEVEL].seg[medic.mapIdx].strFlag));
			// The guest has loaded the map; the host sends its characters.
			GameRun.Do(() => NetworkMgr.Instance.TransitioningMaps = false);
			NetworkMgr.SendBuffer buffer = new NetworkMgr.SendBuffer();
			buffer.WritePacket(new CharacterSyncPacket { packetType = (byte)PacketType.CharacterSync, reason = (byte)NetworkEvents.CharacterSyncReason.MapLoad });
			buffer.WritePacket(new CharacterAddPacket { packetType = (byte)PacketType.CharacterAdd, characterIndex = 200, monsterIndex = (ushort)medic.monsterIdx, mapIndex = (short)medic.mapIdx, missionIdx = -1, x = 2300, y = 1440, iteration = 9 });
			buffer.ReadBuffer(1, out byte[] bytes, out int count);
			GameRun.Do(() => joiner.SendPacket(side.host, bytes, count, EVENTS));

			Assert.True(GameRun.WaitFor(() => CharMgr.character[200].exists, 10));
			GameRun.Do(() =>
			{
				Assert.Equal(medic.monsterIdx, CharMgr.character[200].monsterIdx);
				Assert.Equal(9, CharMgr.character[200].iteration);
				Assert.False(medic.exists);
				Assert.NotNull(NetworkMgr.Instance.CurrentLobby);
			});
		}

		public void Dispose()
		{
			if (joiner != null && joiner.CurrentLobby != null)
			{
				GameRun.Do(() => joiner.LeaveLobby());
			}
			GameRun.Do(() => { NetworkMgr.Instance.LeaveLobby(); PlayerMgr.player[0].runes.SetCoopState(PlayerRunes.COOP_STATE_NONE); });
			Camp.Leave();
		}
	}
}
