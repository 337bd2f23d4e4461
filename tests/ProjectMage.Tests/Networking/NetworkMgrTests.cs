/*
 * Drives NetworkMgr.Instance, joined by OnlineSession to a host's lobby, through lobby roles,
 * faction-based permissions, packet handling during a map transition and the SendBuffer packet
 * format. Each test calls OnlineSession.InLobbyAs first, because NetworkMgr.Instance is shared
 * between tests; it rejoins if an earlier test left the lobby and resets the acting faction and
 * LeavingLobby. ReadBuffer frames packets behind a count byte and a two-byte sequence number. The
 * tests feed the framed bytes to OnPacketReceived on the events channel as if the host had sent
 * them.
 */
using System;
using System.Text;
using Common.gamestate;
using ProjectMage.missions;
using ProjectMage.Networking;
using ProjectMage.player;
using Xunit;

namespace ProjectMage.Tests.Networking
{
	public class NetworkMgrTests
	{
		/// <summary>
		/// Channel passed to OnPacketReceived for event packets.
		/// </summary>
		const byte EVENTS = 1;

		[Fact]
		public void JoiningAsShroudTakesTheInvaderRole()
		{
			OnlineSession.InLobbyAs(PlayerFactions.Shroud);

			// Counted on the host's lobby, which registered the guest as INVADER.
			Assert.Equal(1, OnlineSession.host.CurrentLobby.GetFilledRoles("INVADER"));
			Assert.Equal(0, OnlineSession.host.CurrentLobby.GetFilledRoles("ALLY"));
		}

		[Fact]
		public void OffHostTheActingFactionDecidesWhatThePlayerMayUse()
		{
			OnlineSession.InLobbyAs(PlayerFactions.Shroud);
			NetworkMgr net = NetworkMgr.Instance;
			Assert.False(net.IsHost());
			// As Shroud, none of these checks hold.
			Assert.False(net.CanTalkToNpc() || net.CanHarvest() || net.CanUseSwitch() || net.CanUseChest() || net.CanUseClues() || net.CanConsume() || net.CanEnterArena() || net.SuccessOnEnterAreana());

			net.ActingFaction = PlayerFactions.Sheriff;
			Assert.True(net.CanHarvest() && net.CanConsume() && net.SuccessOnEnterAreana());
			Assert.False(net.CanTalkToNpc() || net.CanUseSwitch() || net.CanUseChest() || net.CanUseClues() || net.CanEnterArena());

			net.ActingFaction = PlayerFactions.Dawnlight;
			Assert.True(net.CanTalkToNpc() && net.CanHarvest() && net.CanUseSwitch() && net.CanUseChest() && net.CanUseClues() && net.CanConsume() && net.CanEnterArena());
			Assert.False(net.SuccessOnEnterAreana());
		}

		[Fact]
		public void WhileTransitioningOnlyTheHostsAcceptGetsThroughAndAWrongSeedLeaves()
		{
			OnlineSession.InLobbyAs(PlayerFactions.Shroud);
			NetworkMgr net = NetworkMgr.Instance;
			// Transitioning with no accept yet; AssignedCharIdx is 0, so the test can see that the
			// rejected accept leaves it unchanged.
			net.TransitioningMaps = true;
			net.HostAccepted = false;
			net.AssignedCharIdx = 0;

			NetworkMgr.SendBuffer hostSide = new NetworkMgr.SendBuffer();
			hostSide.WritePacket(new PlayerDuelPacket { packetType = (byte)PacketType.PlayerDuel, state = 1 });
			hostSide.ReadBuffer(1, out byte[] duel, out int duelCount);
			// A duel packet is dropped while transitioning, so OnPacketReceived returns false.
			Assert.False(net.OnPacketReceived((uint)duelCount, duel, 0, OnlineSession.hostPeer, EVENTS));

			// The seed is one more than BountyGenerator.seed, so it cannot match the local one.
			hostSide.WritePacket(new HostAcceptPacket { packetType = (byte)PacketType.HostAccept, charIdx = 3, faction = (int)PlayerFactions.Shroud, missionId = 2, bountySeed = BountyGenerator.seed + 1 });
			hostSide.ReadBuffer(2, out byte[] accept, out int acceptCount);
			// The accepted player's id (playerIdLength, then UTF-8), as the host's NetworkEvents writes it.
			byte[] id = Encoding.UTF8.GetBytes(net.LocalPlayerId);
			// The packet starts after the 3-byte header; the id length goes at packet offset 33
			// and the UTF-8 bytes start at 35.
			BitConverter.TryWriteBytes(new Span<byte>(accept, 3 + 33, 2), (ushort)id.Length);
			id.CopyTo(accept, 3 + 35);

			// The accept is handled, but the seed mismatch makes the game leave: HostAccepted
			// stays false and the lobby is dropped.
			Assert.True(net.OnPacketReceived((uint)acceptCount, accept, 0, OnlineSession.hostPeer, EVENTS));
			Assert.Contains(GameLog.GetAllLogsDump(), line => line.EndsWith("Host bounty seed doesn't match."));
			Assert.False(net.HostAccepted);
			Assert.Equal(0, net.AssignedCharIdx);
			Assert.True(net.LeavingLobby);
			Assert.Null(net.CurrentLobby);
		}

		[Fact]
		public void SendBufferCountsAndNumbersItsPacketsSplitsAtTheMtuAndLeavesWhenFull()
		{
			HostAcceptPacket packet = new HostAcceptPacket { packetType = (byte)PacketType.HostAccept };
			// Packets that fit after the 3-byte header in 1200 bytes; writing one more than that
			// spills into a second buffer.
			int perBuffer = (1200 - 3) / packet.Size();
			NetworkMgr.SendBuffer buffer = new NetworkMgr.SendBuffer();
			for (int i = 0; i <= perBuffer; i++)
			{
				Assert.True(buffer.WritePacket(packet));
			}

			Assert.True(buffer.ReadBuffer(7, out byte[] first, out int firstCount));
			// The first byte is the packet count, followed by the sequence number as BitConverter
			// reads it.
			Assert.Equal(perBuffer, first[0]);
			Assert.Equal(7, BitConverter.ToUInt16(first, 1));
			Assert.Equal(3 + perBuffer * packet.Size(), firstCount);
			Assert.True(buffer.ReadBuffer(8, out byte[] second, out int secondCount));
			Assert.Equal(1, second[0]);
			Assert.Equal(3 + packet.Size(), secondCount);
			// Both buffers have been read, so ReadBuffer returns false.
			Assert.False(buffer.ReadBuffer(9, out _, out _));

			OnlineSession.InLobbyAs(PlayerFactions.Shroud);
			NetworkMgr.SendBuffer unsent = new NetworkMgr.SendBuffer();
			// Four full buffers' worth of packets are accepted; the next write fails and the game
			// leaves the lobby, which is why the session is joined first.
			for (int i = 0; i < 4 * perBuffer; i++)
			{
				Assert.True(unsent.WritePacket(packet));
			}
			Assert.False(unsent.WritePacket(packet));
			Assert.True(NetworkMgr.Instance.LeavingLobby);
			Assert.Null(NetworkMgr.Instance.CurrentLobby);
		}
	}
}
