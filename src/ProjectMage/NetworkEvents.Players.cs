/*
 * Keeps the remote copies of players in step with the local ones over the network. On the host,
 * OnHostAccept builds a HostAcceptPacket for each accepted player. A client's OnPacket either
 * records another player's acceptance or, for its own, broadcasts its players through
 * OnPlayerConnect and follows the host's mission. OnPlayerConnect, OnPlayerEquipmentChange,
 * OnPlayerStatsChanged, OnFlagSet and OnCharacterSync each write packets that a matching OnPacket
 * overload reads back into the sender's remote Player or the character list. Strings pass through
 * the shared static buffers hostAcceptIdBuffer, flagsBuffer and flagBuffer, which each write or
 * read fills and uses before it returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NetworkingCommon;

using LootHero.loot;

using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.missions;
using ProjectMage.Networking;
using ProjectMage.player;
using ProjectMage.Testing;

namespace ProjectMage
{
	/// <summary>
	/// Players joining and what they carry: the host letting a player in, each player's name,
	/// stats, equipment and flags, and the host's characters.
	/// </summary>
	public partial class NetworkEvents
	{
		/// <summary>
		/// Writes to target only, or to everyone when target is null. During a full character sync
		/// each packet goes out at once, so the sync never fills the send buffer.
		/// </summary>
		static void WritePacket<T>(INetworkPlayer target, T packet) where T : Packet
		{
			if (target != null) {
				// isFullCharSync is true while OnCharacterSync's loop runs, so character packets
				// go out at once; the other sends in this file pass false or true explicitly.
				NetworkMgr.Instance.WritePacket(target, packet, isFullCharSync);
			}
			else {
				NetworkMgr.Instance.WritePacket(packet, isFullCharSync);
			}
		}

		/// <summary>
		/// Host: tells the player it was let in, playing character charIdx, and tells everyone
		/// else; then tells the player who else was let in before.
		/// </summary>
		public static void OnHostAccept(INetworkPlayer networkPlayer, int charIdx)
		{
			// The fields every receiver shares are filled once here; HostAcceptFor adds the
			// per-player ID, character and faction before each send.
			HostAcceptPacket hostAccept = new HostAcceptPacket();
			hostAccept.packetType = (byte)PacketType.HostAccept;
			// A negative mission means the host is at home, and the receiving partner then starts
			// the home transition instead of a mission one.
			hostAccept.missionId = GameSessionMgr.gameSession.activeMission;
			hostAccept.bountySeed = BountyGenerator.seed;
			hostAccept.x = PlayerMgr.GetMainPlayer().GetCharacter().loc.X;
			hostAccept.y = PlayerMgr.GetMainPlayer().GetCharacter().loc.Y;
			hostAccept.hostNamedMageKills = PlayerMgr.GetNamedMageKills();
			hostAccept.ngLevel = PlayerMgr.GetNgLevel();

			// The packet about the newcomer goes to every remote player, the newcomer included, so
			// everyone learns its ID, character and faction.
			HostAcceptPacket accepted = HostAcceptFor(hostAccept, networkPlayer.UnqiueId, charIdx, NetworkMgr.Instance.GetRemotePlayerData(networkPlayer).faction);
			foreach (INetworkPlayer remote in NetworkMgr.Instance.RemotePlayers.Keys) {
				NetworkMgr.Instance.WritePacket(remote, accepted, false);
			}
			// Then the newcomer hears of each earlier player the host has verified; unverified
			// players are skipped, and so is the newcomer, which already got its own packet above.
			foreach (KeyValuePair<INetworkPlayer, NetworkMgr.RemotePlayerData> other in NetworkMgr.Instance.RemotePlayers) {
				if (other.Key != networkPlayer && other.Value.isHostVerified) {
					NetworkMgr.Instance.WritePacket(networkPlayer, HostAcceptFor(hostAccept, other.Key.UnqiueId, other.Value.charIdx, other.Value.faction), false);
				}
			}
		}

		static unsafe HostAcceptPacket HostAcceptFor(HostAcceptPacket hostAccept, string playerId, int charIdx, PlayerFactions faction)
		{
			hostAccept.charIdx = charIdx;
			hostAccept.faction = (int)faction;
			// playerIdLength is the UTF-8 byte count, not the character count: "aé" is 2
			// characters but 3 bytes.
			hostAccept.playerIdLength = (ushort)utf8Encoding.GetBytes(playerId, 0, playerId.Length, hostAcceptIdBuffer, 0);
			Marshal.Copy(hostAcceptIdBuffer, 0, (IntPtr)hostAccept.playerId, hostAccept.playerIdLength);
			return hostAccept;
		}

		static unsafe void OnPacket(INetworkPlayer sender, HostAcceptPacket hostAccept)
		{
			TestManager.Instance.OnInPacket(hostAccept);

			// Acceptances are taken from the host alone; any other sender is logged and ignored.
			if (!sender.IsHost) {
				LogError("HostAcceptPacket sent from non-Host!", "");
				return;
			}
			Marshal.Copy((IntPtr)hostAccept.playerId, hostAcceptIdBuffer, 0, hostAccept.playerIdLength);
			string playerId = utf8Encoding.GetString(hostAcceptIdBuffer, 0, hostAccept.playerIdLength);
			// A packet naming another player only records that player's acceptance; the local
			// player's own state is untouched.
			if (playerId != NetworkMgr.Instance.LocalPlayerId) {
				NetworkMgr.Instance.HostAcceptedPlayer(playerId, hostAccept);
				return;
			}

			// HostAccepted is read after UpdateHostData has applied the packet; when it is set,
			// our players are sent to everyone through the null target.
			NetworkMgr.Instance.UpdateHostData(hostAccept);
			if (NetworkMgr.Instance.HostAccepted) {
				OnPlayerConnect(null);

				// a co-op partner joins the host where the host is; other factions were sent to the
				// host's mission by UpdateHostData
				if (NetworkMgr.Instance.ActingFaction == PlayerFactions.None) {
					if (hostAccept.missionId < 0) {
						GameSessionMgr.gameSession.StartHomeTransition();
					}
					else {
						GameSessionMgr.gameSession.StartTransition(hostAccept.missionId);
					}
				}
			}
		}

		/// <summary>
		/// Sends the local players to target, or to everyone when target is null: name, stats,
		/// equipment and keys; to a co-op partner also the main player's flags and bounties.
		/// </summary>
		public static unsafe void OnPlayerConnect(INetworkPlayer target)
		{
			// Outside a lobby nothing is sent, the flags and bounties included.
			if (!NetworkMgr.Instance.IsInLobby()) {
				return;
			}

			Player player = PlayerMgr.GetMainPlayer();
			ConnectPacket connectPacket = new ConnectPacket();
			connectPacket.packetType = (byte)PacketType.Connect;
			// The count starts at 1 and becomes 2 when a local co-op player fills the second set
			// of fields.
			connectPacket.playerCount = 1;
			WritePlayer(player, ref connectPacket.level, ref connectPacket.maxUpgrade, ref connectPacket.maxArtifactTier, ref connectPacket.nameLength, connectPacket.name, connectPacket.stats, connectPacket.equipment, connectPacket.equipmentUpgrade, connectPacket.cosmetics, ref connectPacket.abilityItemBits);
			// The first flag is assigned with = and later ones with |=, so this line also clears
			// anything left in flags.
			connectPacket.flags = player.stats.hazeburnt ? ConnectPacket.FLAG_P1_HAZEBURNT : (byte)0;
			if (PlayerMgr.IsLocalCoopMode()) {
				Player player2 = PlayerMgr.GetLocalCoopPlayer();
				connectPacket.playerCount = 2;
				WritePlayer(player2, ref connectPacket.level2, ref connectPacket.maxUpgrade2, ref connectPacket.maxArtifactTier2, ref connectPacket.nameLength2, connectPacket.name2, connectPacket.stats2, connectPacket.equipment2, connectPacket.equipment2Upgrade, connectPacket.cosmetics2, ref connectPacket.abilityItemBits2);
				connectPacket.flags |= player2.stats.hazeburnt ? ConnectPacket.FLAG_P2_HAZEBURNT : (byte)0;
			}
			connectPacket.flags |= ConfigMgr.hideHelm ? ConnectPacket.FLAG_HIDEHELM : (byte)0;

			foreach (PlayerItem item in player.equipment.invItem) {
				// Keys are type 5 items from the main player's inventory alone, up to 32; a 33rd
				// key is left out, and items with lootIdx -1 are skipped.
				if (connectPacket.keyCount < 32 && item.lootIdx > -1 && LootCatalog.lootDef[item.lootIdx].type == 5) {
					connectPacket.keys[connectPacket.keyCount++] = (short)item.lootIdx;
				}
			}
			WritePacket(target, connectPacket);

			// For one target, whether that player is a co-op partner; for a broadcast, whether we
			// act with no faction, as in co-op.
			bool toPartner = target != null ? NetworkMgr.Instance.GetRemotePlayerData(target).IsCoopPlayer() : NetworkMgr.Instance.ActingFaction == PlayerFactions.None;
			if (!toPartner) {
				return;
			}

			SyncFlagsPacket flagsPacket = new SyncFlagsPacket();
			flagsPacket.packetType = (byte)PacketType.SyncFlags;
			// Flags are streamed as one length byte then the UTF-8 bytes of each flag; the first
			// chunk carries FLAG_FIRST so the receiver starts a fresh list.
			flagsPacket.flags = SyncFlagsPacket.FLAG_FIRST;
			int used = 0;
			foreach (string flag in player.flags.flags) {
				int length = utf8Encoding.GetByteCount(flag);
				// When the next flag would overflow flagsBuffer, the chunk so far is sent and a
				// new one starts with no FLAG_FIRST: with a 100-byte buffer, used 95 and a 6-byte
				// flag, 95 + 1 + 6 = 102 sends first.
				if (used + 1 + length > flagsBuffer.Length) {
					WriteCoopPacket(target, FlagsChunk(flagsPacket, used));
					flagsPacket.flags = 0;
					used = 0;
				}
				flagsBuffer[used++] = (byte)length;
				used += utf8Encoding.GetBytes(flag, 0, flag.Length, flagsBuffer, used);
			}
			// The final chunk carries FLAG_LAST; if everything fit in one, that chunk has both
			// flags, and with no flags at all an empty chunk still clears the receiver's list.
			flagsPacket.flags |= SyncFlagsPacket.FLAG_LAST;
			WriteCoopPacket(target, FlagsChunk(flagsPacket, used));

			SyncBountiesPacket bountiesPacket = new SyncBountiesPacket();
			bountiesPacket.packetType = (byte)PacketType.SyncBounties;
			bountiesPacket.bountySeed = player.flags.bountySeed;
			bountiesPacket.bountiesComplete = player.flags.bountiesComplete;
			WriteCoopPacket(target, bountiesPacket);
		}

		/// <summary>
		/// Sent at once: a flags packet takes most of a send buffer.
		/// </summary>
		static void WriteCoopPacket<T>(INetworkPlayer target, T packet) where T : Packet
		{
			if (target != null) {
				NetworkMgr.Instance.WritePacket(target, packet, true);
			}
			else {
				NetworkMgr.Instance.WriteCoopPacket(packet, true);
			}
		}

		static unsafe Networking.SyncFlagsPacket FlagsChunk(Networking.SyncFlagsPacket flagsPacket, int used)
		{
			// byteCount tells the receiver how many bytes of data to parse; only the used part of
			// flagsBuffer is copied.
			flagsPacket.byteCount = (ushort)used;
			Marshal.Copy(flagsBuffer, 0, (IntPtr)flagsPacket.data, used);
			return flagsPacket;
		}

		static unsafe void OnPacket(INetworkPlayer sender, Networking.SyncFlagsPacket flagsPacket)
		{
			TestManager.Instance.OnInPacket(flagsPacket);

			// Flags belong to the sender's main player, remote index 0.
			Player remotePlayer = NetworkMgr.Instance.GetRemotePlayer(sender, 0);
			if (remotePlayer == null) {
				return;
			}
			// Chunks must arrive in order: the first clears the list and later ones append.
			if ((flagsPacket.flags & SyncFlagsPacket.FLAG_FIRST) != 0) {
				remotePlayer.flags.flags.Clear();
			}
			Marshal.Copy((IntPtr)flagsPacket.data, flagsBuffer, 0, flagsPacket.byteCount);
			// Mirrors the writer: read a length byte, decode that many bytes, step past them,
			// until byteCount is used up.
			for (int i = 0; i < flagsPacket.byteCount; ) {
				int length = flagsBuffer[i++];
				remotePlayer.flags.flags.Add(utf8Encoding.GetString(flagsBuffer, i, length));
				i += length;
			}
			if ((flagsPacket.flags & SyncFlagsPacket.FLAG_LAST) != 0) {
				// UpdateNG runs once, after the whole list has arrived.
				remotePlayer.flags.UpdateNG();
			}
		}

		/// <summary>
		/// The ref and pointer parameters aim at the packet's fixed fields, so the same code fills
		/// player 1's and player 2's fields.
		/// </summary>
		static unsafe void WritePlayer(Player player, ref int level, ref byte maxUpgrade, ref byte maxArtifactTier, ref byte nameLength, char* name, byte* stats, short* equipment, byte* equipmentUpgrade, short* cosmetics, ref int abilityItemBits)
		{
			level = player.stats.level;
			maxUpgrade = (byte)player.equipment.GetMaxItemUpgrade(out int artifactTier);
			maxArtifactTier = (byte)artifactTier;
			// Names are cut to MAX_NAME_LENGTH characters and copied as chars, with no UTF-8 step.
			nameLength = (byte)Math.Min(player.name.Length, ConnectPacket.MAX_NAME_LENGTH);
			for (int i = 0; i < nameLength; i++) {
				name[i] = player.name[i];
			}
			for (int i = 0; i < PlayerStats.TOTAL_STATS; i++) {
				// Each stat is cast to a byte, so a value of 300 arrives as 44.
				stats[i] = (byte)player.stats.stat[i];
			}
			WriteEquipment(player, equipment, equipmentUpgrade);
			// At most 11 cosmetic slots are sent, fewer if the player has fewer.
			for (int i = 0; i < 11 && i < player.cosmetic.Length; i++) {
				cosmetics[i] = (short)player.cosmetic[i];
			}
			abilityItemBits = player.equipment.abilityItemBits;
		}

		/// <summary>
		/// The remote copy of a player from what its ConnectPacket carries.
		/// </summary>
		internal static unsafe void ReadPlayer(Player player, int level, byte maxUpgrade, byte maxArtifactTier, byte nameLength, char* name, byte* stats, short* equipment, byte* equipmentUpgrade, short* cosmetics, int abilityItemBits, bool hazeburnt)
		{
			// The length is clamped again on read, so a larger nameLength cannot read past
			// MAX_NAME_LENGTH.
			player.name = new string(name, 0, Math.Min((int)nameLength, ConnectPacket.MAX_NAME_LENGTH));
			player.stats.level = level;
			for (int i = 0; i < PlayerStats.TOTAL_STATS; i++) {
				player.stats.stat[i] = stats[i];
			}
			player.stats.hazeburnt = hazeburnt;
			ReadEquipment(player, maxUpgrade, maxArtifactTier, equipment, equipmentUpgrade);
			for (int i = 0; i < 11 && i < player.cosmetic.Length; i++) {
				player.cosmetic[i] = cosmetics[i];
			}
			player.equipment.SetAbilityItemBits(abilityItemBits);
		}

		/// <summary>
		/// Per slot the loot index (-1 for none) and upgrade; an artifact sends its tier.
		/// </summary>
		static unsafe void WriteEquipment(Player player, short* equipment, byte* equipmentUpgrade)
		{
			for (int i = 0; i < PlayerEquipment.TOTAL_EQUIPMENT_SLOTS; i++) {
				int invIdx = player.equipment.equippedItem[i];
				PlayerItem item = invIdx > -1 ? player.equipment.invItem[invIdx] : null;
				equipment[i] = (short)(item != null ? item.lootIdx : -1);
				equipmentUpgrade[i] = 0;
				if (item != null) {
					// An artifact's upgrade is sent as upgrade / 2000 to fit a byte, and
					// ReadEquipment multiplies back, so 6500 arrives as 6000; other items send
					// their upgrade as is.
					equipmentUpgrade[i] = (byte)(LootCatalog.lootDef[item.lootIdx].type == 6 ? item.upgrade / 2000 : item.upgrade);
				}
			}
		}

		/// <summary>
		/// Replaces what the remote copy has equipped; its keys stay.
		/// </summary>
		static unsafe void ReadEquipment(Player player, byte maxUpgrade, byte maxArtifactTier, short* equipment, byte* equipmentUpgrade)
		{
			// Every non-key item is removed, then each equipped slot gets a fresh single item and
			// equippedItem points at its new index in invItem.
			player.equipment.invItem.RemoveAll(item => LootCatalog.lootDef[item.lootIdx].type != 5);
			for (int i = 0; i < PlayerEquipment.TOTAL_EQUIPMENT_SLOTS; i++) {
				player.equipment.equippedItem[i] = -1;
				if (equipment[i] > -1) {
					int upgrade = LootCatalog.lootDef[equipment[i]].type == 6 ? equipmentUpgrade[i] * 2000 : equipmentUpgrade[i];
					player.equipment.invItem.Add(new PlayerItem(equipment[i], 1, upgrade));
					player.equipment.equippedItem[i] = player.equipment.invItem.Count - 1;
				}
			}
			// The sender's own best upgrade and tier are stored, not values recomputed from this
			// reduced inventory.
			player.equipment.networkMaxUpgrade = maxUpgrade;
			player.equipment.networkMaxArtifactTier = maxArtifactTier;
		}

		/// <summary>
		/// A local player's equipment changed. The main player's best upgrade also goes into
		/// matchmaking when hosting.
		/// </summary>
		public static unsafe void OnPlayerEquipmentChange(Player player)
		{
			// pMaxUpgrade and pMaxArtifactTier hold the main player's last values, so matchmaking
			// is updated only when they change.
			int maxUpgrade = player.equipment.GetMaxItemUpgrade(out int maxArtifactTier);
			if (player == PlayerMgr.GetMainPlayer() && (maxUpgrade != pMaxUpgrade || maxArtifactTier != pMaxArtifactTier)) {
				pMaxUpgrade = maxUpgrade;
				pMaxArtifactTier = maxArtifactTier;
				if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
				}
			}

			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerEquipmentPacket equipmentPacket = new PlayerEquipmentPacket();
				equipmentPacket.packetType = (byte)PacketType.PlayerEquipment;
				// The receiver picks the remote copy by sender and this index, so a local co-op
				// second player updates its own copy.
				equipmentPacket.playerIndex = (byte)player.ID;
				equipmentPacket.maxUpgrade = (byte)maxUpgrade;
				equipmentPacket.maxArtifactTier = (byte)maxArtifactTier;
				equipmentPacket.flags = ConfigMgr.hideHelm ? PlayerEquipmentPacket.FLAG_HIDEHELM : (byte)0;
				WriteEquipment(player, equipmentPacket.equipment, equipmentPacket.equipmentUpgrade);
				NetworkMgr.Instance.WritePacket(equipmentPacket, false);
			}
		}

		static unsafe void OnPacket(INetworkPlayer sender, Networking.PlayerEquipmentPacket equipmentPacket)
		{
			TestManager.Instance.OnInPacket(equipmentPacket);

			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, equipmentPacket.playerIndex);
			if (player == null) {
				return;
			}
			ReadEquipment(player, equipmentPacket.maxUpgrade, equipmentPacket.maxArtifactTier, equipmentPacket.equipment, equipmentPacket.equipmentUpgrade);
			player.networkHideHelm = (equipmentPacket.flags & PlayerEquipmentPacket.FLAG_HIDEHELM) != 0;
			// Co-op scaling is recomputed after every equipment or stats change of a remote
			// player.
			PlayerMgr.UpdateCoopScaling();
		}

		/// <summary>
		/// A local player's level, stats or hazeburnt state changed.
		/// </summary>
		public static unsafe void OnPlayerStatsChanged(Player player)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerStatsPacket statsPacket = new PlayerStatsPacket();
				statsPacket.packetType = (byte)PacketType.PlayerStats;
				statsPacket.playerIndex = (byte)player.ID;
				statsPacket.level = player.stats.level;
				for (int i = 0; i < PlayerStats.TOTAL_STATS; i++) {
					statsPacket.stats[i] = (byte)player.stats.stat[i];
				}
				statsPacket.flags = player.stats.hazeburnt ? PlayerStatsPacket.FLAG_HAZEBURNT : (byte)0;
				NetworkMgr.Instance.WritePacket(statsPacket, false);
			}
		}

		static unsafe void OnPacket(INetworkPlayer sender, Networking.PlayerStatsPacket statsPacket)
		{
			TestManager.Instance.OnInPacket(statsPacket);

			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, statsPacket.playerIndex);
			if (player == null) {
				return;
			}
			player.stats.level = statsPacket.level;
			for (int i = 0; i < PlayerStats.TOTAL_STATS; i++) {
				player.stats.stat[i] = statsPacket.stats[i];
			}
			player.stats.hazeburnt = (statsPacket.flags & PlayerStatsPacket.FLAG_HAZEBURNT) != 0;
			PlayerMgr.UpdateCoopScaling();
		}

		/// <summary>
		/// Tells the co-op partner a flag of ours was set. With setOnPartner the partner sets it on
		/// their own players too, and the items[itemCount] a flagged character dropped (in
		/// flagSetItems) go to a partner who did not have the flag, silverIdx to one who did.
		/// </summary>
		public static unsafe void OnFlagSet(string flag, bool setOnPartner = false, int itemCount = 0, int silverIdx = -1)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				FlagSetPacket flagPacket = new FlagSetPacket();
				flagPacket.packetType = (byte)PacketType.FlagSet;
				flagPacket.flags = setOnPartner ? FlagSetPacket.FLAG_COOP : (byte)0;
				flagPacket.itemCount = (byte)itemCount;
				flagPacket.silverIdx = (short)silverIdx;
				// Item IDs are copied up to flagSetItems.Length, while itemCount goes out as
				// given; the receiver caps its loop by the same length.
				for (int i = 0; i < itemCount && i < flagSetItems.Length; i++) {
					flagPacket.items[i] = (short)flagSetItems[i];
				}
				flagPacket.flagLength = (ushort)utf8Encoding.GetBytes(flag, 0, flag.Length, flagBuffer, 0);
				Marshal.Copy(flagBuffer, 0, (IntPtr)flagPacket.flag, flagPacket.flagLength);
				NetworkMgr.Instance.WriteCoopPacket(flagPacket, false);
			}
		}

		static unsafe void OnPacket(INetworkPlayer sender, Networking.FlagSetPacket flagPacket)
		{
			TestManager.Instance.OnInPacket(flagPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			// Only a co-op partner's flags are taken, and only in remote co-op mode.
			if (!remotePlayerData.IsCoopPlayer() || !NetworkMgr.Instance.IsRemoteCoopMode()) {
				return;
			}
			Marshal.Copy((IntPtr)flagPacket.flag, flagBuffer, 0, flagPacket.flagLength);
			string flag = utf8Encoding.GetString(flagBuffer, 0, flagPacket.flagLength);

			Player remotePlayer = NetworkMgr.Instance.GetRemotePlayer(sender, 0);
			if (remotePlayer != null) {
				// The flag is mirrored onto the partner's copy whether or not FLAG_COOP is set.
				remotePlayer.flags.SetFlag(flag, false);
			}

			if ((flagPacket.flags & FlagSetPacket.FLAG_COOP) != 0) {
				Player player = PlayerMgr.GetMainPlayer();
				if (flagPacket.itemCount > 0) {
					// as CharDeath hands out a flagged character's drops
					if (player.flags.IsCurrentNG() && !player.flags.HasFlag(flag)) {
						for (int i = 0; i < flagPacket.itemCount && i < flagSetItems.Length; i++) {
							player.AddItem(flagPacket.items[i], 1);
						}
					}
					else {
						// A player already holding the flag, or on another NG level, gets one
						// silverIdx item instead of the drops.
						player.AddItem(flagPacket.silverIdx, 1);
					}
				}
				PlayerMgr.SetLocalPlayersFlags(flag);
			}
		}

		/// <summary>
		/// Host: sends its characters to target, or to everyone when target is null, so that the
		/// receivers hold the same ones.
		/// </summary>
		public static void OnCharacterSync(CharacterSyncReason reason, INetworkPlayer target)
		{
			// Only the host sends character syncs.
			if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				CharacterSyncPacket syncPacket = new CharacterSyncPacket();
				syncPacket.packetType = (byte)PacketType.CharacterSync;
				syncPacket.reason = (byte)reason;
				isFullCharSync = true;
				WritePacket(target, syncPacket);
				// Characters from index 7 up are sent, the same range the receiver clears.
				for (int i = 7; i < CharMgr.character.Length; i++) {
					if (CharMgr.character[i].exists) {
						OnCharacterAdd(CharMgr.character[i], target);
					}
				}
				// Reset so later sends fall back to normal writes.
				isFullCharSync = false;
			}
		}

		static void OnPacket(INetworkPlayer sender, Networking.CharacterSyncPacket syncPacket)
		{
			TestManager.Instance.OnInPacket(syncPacket);

			// A sync from anyone but the host is only logged for tests and changes nothing.
			if (sender.IsHost) {
				LogMessage("Character sync: " + (CharacterSyncReason)syncPacket.reason, false);
				// the host's characters follow: drop ours
				for (int i = 7; i < CharMgr.character.Length; i++) {
					Character character = CharMgr.character[i];
					if (character.exists) {
						character.dyingFrame = 0;
						character.exists = false;
						if (character.mageIdx >= 0) {
							// A character's linked mage is removed with it, and mageIdx set to -1
							// so it points at nothing.
							GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx].exists = false;
							character.mageIdx = -1;
						}
					}
				}
			}
		}
	}
}
