/*
 * Turns local gameplay events into network packets and applies packets from other players to the
 * local game, sitting between the game code and NetworkMgr. Game code calls the public On...
 * methods when something happens locally. Most of them build a packet only while in a lobby, then
 * send it to everyone, to the host, to coop partners or to one player. Received bytes enter
 * through the public OnPacket dispatcher, which reads the payload by packet type and calls the
 * matching private OnPacket overload. Authority mostly follows the host: many handlers act only on
 * host packets, and character iteration counters let them drop packets aimed at a reused character
 * slot. The map-load hooks, the deferred return flags and the accept-animation sequence state are
 * static, so every call shares them.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Common;

using NetworkingCommon;

using Bestiary.monsters;

using LootHero.loot;

using Chronicler.dialog;
using Chronicler.missions;

using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.chaosgifts;
using ProjectMage.Networking;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.sfx;
using ProjectMage.storage;
using ProjectMage.Testing;
using ProjectMage.hit;
using ProjectMage.character.buffs;
using ProjectMage.player.menu.levels;

namespace ProjectMage
{
	public partial class NetworkEvents
	{
		/// <summary>
		/// Sent as a byte in GoToMissionPacket, and receivers reject any value at or above
		/// MaxValue. New kinds must therefore be added before MaxValue, and existing ones must keep
		/// their order, because only the numeric value travels.
		/// </summary>
		public enum MissionTransitionType {
			Portal,
			ReturnHome,
			MageClue,
			RetryHunt,
			AbandonHunt,
			ReviveAfterObliterate,
			ReturnToParent,
			MaxValue
		}
		
		/// <summary>
		/// Passed to OnCharacterSync. OnMapLoaded picks MapLoad or MissionSwitch from its newMap
		/// argument, and OnSwitchToMissionComplete uses MissionSwitch. The PlayerSpawn handler uses
		/// PlayerConnect, targeting only the player that just arrived.
		/// </summary>
		public enum CharacterSyncReason { MapLoad, PlayerConnect, Repopulate, MissionSwitch }

		/// <summary>
		/// Deferred requests that OnMapLoaded reads only outside a lobby. Once a map has loaded, a
		/// home transition or a restore transition to the world starts, and home wins when both are
		/// set. Both flags are cleared afterwards, even when GameState.state is 2 and no transition
		/// was started.
		/// </summary>
		public static bool shouldReturnHomeAfterMapLoad = false;
		public static bool shouldReturnToWorldAfterMapLoad = false;

		static byte[] flagsBuffer = new byte[1024];

		static int pMaxUpgrade = -1;
		static int pMaxArtifactTier = -1;

		public static int[] flagSetItems = new int[32];
		static byte[] flagBuffer = new byte[256];
		static System.Text.UTF8Encoding utf8Encoding = new System.Text.UTF8Encoding();
		static byte[] hostAcceptIdBuffer = new byte[256];

		/// <summary>
		/// State of the last accept animation this instance sent. acceptAnimSequence is a byte, so
		/// it wraps from 255 to 0, and it goes up on every send so a returned cancel can be matched
		/// to its request. acceptAnimPlayer and acceptAnimTarget remember who was animating with
		/// whom. acceptAnimTarget goes back to -1 once a cancel is applied, so a second cancel with
		/// the same sequence does nothing.
		/// </summary>
		static byte acceptAnimSequence = 0;
		static int acceptAnimPlayer;	// player index
		static int acceptAnimTarget = -1;	// character index

		static bool isFullCharSync = false;

		static void LogError(string message, int auxData)
		{
			LogError(message, auxData.ToString());
		}

		/// <summary>
		/// Every error goes two ways: it is written to the HUD console with an "Error: " prefix and
		/// the detail appended, and it is reported to telemetry with message and detail kept apart.
		/// The int overload only turns the detail into text.
		/// </summary>
		static void LogError(string message, string auxData = "")
		{
			LogMessage("Error: " + message + " " + auxData, true);
			Telemetry.Instance.OnGameError(message, auxData);
		}
		
		static void LogMessage(string message, bool showInHud)
		{
			hud.GameConsole.WriteLine(message, showInHud);
		}

		/// <summary>
		/// Runs before a map loads. Outside a lobby, every player slot becomes a local,
		/// non-networked player that uses the character with its own index. Only the main player
		/// and, in local coop, the second local player stay active with existing characters. Inside
		/// a lobby, the local players' roles are refreshed instead. If the map being loaded is the
		/// home hub (activeMission -1), the network session is then wound down according to faction
		/// and role.
		/// </summary>
		public static void OnMapLoading()
		{
			// Coop rune state is reset on every map load, before either branch runs, and any
			// running lobby or player search is cancelled.
			PlayerMgr.GetMainPlayer().runes.SetCoopState(0);
			NetworkMgr.Instance.CancelFindLobbyOrPlayer();
			if (!NetworkMgr.Instance.IsInLobby()) {
				for (int i = 0; i < PlayerMgr.player.Length; ++i) {
					Player p = PlayerMgr.player[i];
					Character character = CharMgr.character[i];
					p.charIdx = i;
					p.faction.useNetworkFaction = false;
					p.faction.SetNetworkFaction(PlayerFactions.None);
					character.playerIdx = i;

					// Example: with local coop on, slots for the main player and the local coop
					// player stay active. Every other slot, including slots last used by remote
					// players, is deactivated and its character removed.
					if (p == PlayerMgr.GetMainPlayer() || (PlayerMgr.IsLocalCoopMode() && p == PlayerMgr.GetLocalCoopPlayer())) {
						p.active = true;
						character.exists = true;
					} else {
						p.active = false;
						character.exists = false;
					}
					p.isLocal = true;
				}

				return;
			}

			// The host's main player always takes character 0, and a client takes the index the
			// host assigned to it. The last argument is true for local players here, while
			// OnMapLoaded passes false for remote ones.
			NetworkMgr.Instance.UpdatePlayerRoleCharacter(PlayerMgr.GetMainPlayer(), NetworkMgr.Instance.IsHost() ? 0 : NetworkMgr.Instance.AssignedCharIdx, NetworkMgr.Instance.ActingFaction, NetworkMgr.Instance.IsHost(), true);
			if (PlayerMgr.IsLocalCoopMode()) {
				// The local coop partner always takes character index 1.
				NetworkMgr.Instance.UpdatePlayerRoleCharacter(PlayerMgr.GetLocalCoopPlayer(), 1, NetworkMgr.Instance.ActingFaction, NetworkMgr.Instance.IsHost(), true);
			}
			PlayerMgr.GetMainPlayer().faction.useNetworkFaction = true;

			// At the home hub the acting faction decides the outcome. With no faction, a host of a
			// remote coop group kicks every non-coop player and stays in the session, while a
			// local-coop host leaves the lobby. A player acting for any other faction always
			// leaves.
			if (GameSessionMgr.gameSession.activeMission == -1) {

				// we just got sent back to home hub
				if (NetworkMgr.Instance.ActingFaction == PlayerFactions.None) {
					if (NetworkMgr.Instance.IsHost()) {

						// Remote Coop mode: group leader is sent home, so also send other players home
						if (NetworkMgr.Instance.IsRemoteCoopMode()) {
							// stay in the session
							NetworkMgr.Instance.KickNonCoopPlayers(KickPlayerPacket.KICK_REASON_HOSTLEAVING);
						}
						// local coop - end session
						else {
							NetworkMgr.Instance.LeaveLobby();
						}
					}
				}
				// stop network sessions of other factions when our player gets sent home
				else {
					NetworkMgr.Instance.LeaveLobby();
				}
			}
		}

		/// <summary>
		/// Runs after a map finishes loading. It first turns the colosseum on or off, depending on
		/// whether the active mission is the arena fight. In a lobby, a pending map transition
		/// makes a client clear the non-player characters it holds, then rebuild every
		/// host-verified remote player and announce its own spawn; the host then pushes a character
		/// sync. Outside a lobby it either acts on the deferred return flags or resets the network
		/// faction at the home hub. With multiplayer disabled, only TransitioningMaps is cleared.
		/// </summary>
		public static void OnMapLoaded(bool newMap)
		{
			if (!ConfigMgr.disableMultiplayer) {
				Player player = PlayerMgr.GetMainPlayer();

				// The mission index is looked up from its string id on each call, and only that
				// mission activates the colosseum; every other map deactivates it.
				if (GameSessionMgr.gameSession.activeMission == Chronicler.missions.MissionCatalog.GetMissionIdxFromStr("w_arena_fight")) {
					ColosseumMgr.FindPlayers();
				}
				else {
					ColosseumMgr.Deactivate();
				}

				if (NetworkMgr.Instance.IsInLobby()) {
					// TransitioningMaps is cleared as soon as it is read, so the clean-up and
					// respawn below run once per transition.
					if(NetworkMgr.Instance.TransitioningMaps) {
						NetworkMgr.Instance.TransitioningMaps = false;

						// we are a client who just got sent to a level others started, sync characters
						if (!NetworkMgr.Instance.IsHost() && (!NetworkMgr.Instance.IsRemoteCoopMode() || newMap)) {
							// delete any active characters this client has
							for (int i = 7; i < 320; ++i) {
								// Only indices 7 and up are cleared; lower indices are left to the
								// player respawn below. A character tied to a mage also marks that
								// mage as gone and drops its mageIdx, so no mage entry keeps
								// pointing at a cleared slot. A remote coop client keeps its
								// characters when only the mission changed on the same map, that
								// is when newMap is false.
								if (CharMgr.character[i].exists) {
									CharMgr.character[i].dyingFrame = 0;
									CharMgr.character[i].exists = false;

									if (CharMgr.character[i].mageIdx >= 0) {
										GameSessionMgr.gameSession.mageMgr.mage[CharMgr.character[i].mageIdx].exists = false;
										CharMgr.character[i].mageIdx = -1;
									}
								}
							}
						}

						// spawn remote players
						Dictionary<INetworkPlayer, NetworkMgr.RemotePlayerData>.Enumerator playerDataEnum = NetworkMgr.Instance.RemotePlayers.GetEnumerator();
						// Remote players are rebuilt only when the host has verified them.
						while(playerDataEnum.MoveNext()) {
							if (playerDataEnum.Current.Value.isHostVerified) {
								// A playerId below 0 means this entry never got a local player
								// slot; it is logged and skipped.
								if (playerDataEnum.Current.Value.playerId >= 0) {
									Player remotePlayer = PlayerMgr.player[playerDataEnum.Current.Value.playerId];
									NetworkMgr.Instance.UpdatePlayerRoleCharacter(remotePlayer, playerDataEnum.Current.Value.charIdx, playerDataEnum.Current.Value.faction, playerDataEnum.Current.Key.IsHost, false);
									remotePlayer.faction.useNetworkFaction = true;
									
									// host - also spawn local coop players
									if (playerDataEnum.Current.Key.IsHost && playerDataEnum.Current.Value.player2Id > 0) {
										// A remote host with a splitscreen partner (player2Id
										// above 0) gets that partner on charIdx + 1. Example: a
										// host on character 0 places its partner on character 1.
										remotePlayer = PlayerMgr.player[playerDataEnum.Current.Value.player2Id];
										NetworkMgr.Instance.UpdatePlayerRoleCharacter(remotePlayer, playerDataEnum.Current.Value.charIdx + 1, playerDataEnum.Current.Value.faction, playerDataEnum.Current.Key.IsHost, false);
										remotePlayer.faction.useNetworkFaction = true;
									}

									// tell the others we arrived
									OnPlayerSpawn(player.ID, true);
									// host - also spawn our local coop player
									if (PlayerMgr.IsLocalCoopMode() && NetworkMgr.Instance.IsHost()) {
										OnPlayerSpawn(PlayerMgr.GetLocalCoopPlayer().ID, true);
									}
								}
								else {
									LogError("OnMapLoaded error: playerIdx for remote player isn't set.", "");
								}
							}
						}
					}

					// this is the host - send character sync packet to clients
					if (NetworkMgr.Instance.IsHost()) {
						// Host only: a new map sends MapLoad and a kept map sends MissionSwitch,
						// with a null target so every client is addressed. Lobby and matchmaking
						// data are refreshed after the sync.
						OnCharacterSync(newMap ? CharacterSyncReason.MapLoad : CharacterSyncReason.MissionSwitch, null);

						NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
					}
				} else {
					// Outside a lobby no transition can still be pending, so the flag is cleared
					// unconditionally.
					NetworkMgr.Instance.TransitioningMaps = false;

					if (NetworkEvents.shouldReturnHomeAfterMapLoad || NetworkEvents.shouldReturnToWorldAfterMapLoad) {
						// When GameState.state is 2 no transition starts here. Both flags are
						// still cleared below, so the request is dropped rather than kept for a
						// later load.
						if (GameState.state != 2) {
							if(NetworkEvents.shouldReturnHomeAfterMapLoad) {
								StorageJobMgr.SaveAllLocal();
								GameSessionMgr.gameSession.StartHomeTransition();
							} else {
								GameSessionMgr.gameSession.StartTransition(-1, GameSession.GameStateAction.Restore);
							}
						}
						NetworkEvents.shouldReturnHomeAfterMapLoad = false;
						NetworkEvents.shouldReturnToWorldAfterMapLoad = false;
					} else {

						// At the home hub the main player's network faction is cleared. Queued
						// network actions get a chance to run only when GameState.state is 1. On a
						// mission the host's lobby and matchmaking data are refreshed instead.
						if (GameSessionMgr.gameSession.activeMission == -1) {
							player.faction.useNetworkFaction = false;
							player.faction.SetNetworkFaction(PlayerFactions.None);

							if(GameState.state == 1) {
								NetworkMgr.Instance.ConsiderProcessQueuedNetworkActions();
							}
						} else {
							NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
						}
					}
				}
			} else {
				// With multiplayer disabled nothing else happens, but the transition flag still
				// has to be cleared.
				NetworkMgr.Instance.TransitioningMaps = false;
			}
		}

		/// <summary>
		/// Resyncs characters after a mission switch that kept the current map, with a null target.
		/// </summary>
		public static void OnSwitchToMissionComplete()
		{
			OnCharacterSync(CharacterSyncReason.MissionSwitch, null);
		}

		/// <summary>
		/// Single entry point for received game packets. The packet type picks which FromBytes
		/// reads the payload from data, starting at buffLocation and moving it forward through the
		/// ref; the result goes to the private overload for that type. An unknown type is logged;
		/// the host then kicks the sender, and a client leaves only if the host sent it. Any
		/// exception, whether from parsing or from a handler, counts as a bad packet in the same
		/// way, except for the host case noted in the catch.
		/// </summary>
		public static void OnPacket(PacketType packetType, INetworkPlayer sender, byte[] data, ref int buffLocation)
		{
			try {
				switch (packetType) {
					case PacketType.Connect: OnPacket(sender, ConnectPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterDeath: OnPacket(sender, CharacterDeathPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerDeath: OnPacket(sender, PlayerDeathPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterDamage: OnPacket(sender, CharacterDamagePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterBlocked: OnPacket(sender, CharacterBlockedPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterActivated: OnPacket(sender, CharacterActivatedPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AddParticle: OnPacket(sender, AddParticlePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterSpawn: OnPacket(sender, CharacterSpawnPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerSpawn: OnPacket(sender, PlayerSpawnPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterLeap: OnPacket(sender, CharacterLeapPatcket.FromBytes(data, ref buffLocation)); break;
					case PacketType.FlagSet: OnPacket(sender, FlagSetPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.SetBuff: OnPacket(sender, SetBuffPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterWarp: OnPacket(sender, CharacterWarpPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AssignRune: OnPacket(sender, AssignRunePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.GoToMission: OnPacket(sender, GoToMissionPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.SyncFlags: OnPacket(sender, SyncFlagsPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.RevivePlayer: OnPacket(sender, RevivePlayerPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerRevived: OnPacket(sender, PlayerRevivedPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerEquipment: OnPacket(sender, PlayerEquipmentPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AddPlayerKey: OnPacket(sender, AddPlayerKey.FromBytes(data, ref buffLocation)); break;
					case PacketType.HostAccept: OnPacket(sender, HostAcceptPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.HazeStolen: OnPacket(sender, HazeStolenPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.HazeRitual: OnPacket(sender, HazeRitualPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.MissionComplete: OnPacket(sender, MissionCompletePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.KickPlayer: OnPacket(sender, KickPlayerPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerAcceptAnim: OnPacket(sender, PlayerAcceptAnimPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerCancelAcceptAnim: OnPacket(sender, PlayerCancelAcceptAnimPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AddCharToArena: OnPacket(sender, AddCharToArenaPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerStats: OnPacket(sender, PlayerStatsPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerConsume: OnPacket(sender, PlayerConsumePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerGrapple: OnPacket(sender, PlayerGrapplePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerRiposte: OnPacket(sender, PlayerRipostePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.GoToArena: OnPacket(sender, GoToArenaPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.SetCheckpoint: OnPacket(sender, SetCheckpoinPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.ResetCooldowns: OnPacket(sender, ResetCooldownsPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AddChaosGift: OnPacket(sender, AddChaosGiftPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.ChaosGiftChanged: OnPacket(sender, ChaosGiftChangedPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.HazeHuntChange: OnPacket(sender, HazeHuntChangePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AbilityItems: OnPacket(sender, AbilityItemsPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterSync: OnPacket(sender, CharacterSyncPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterAdd: OnPacket(sender, CharacterAddPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.CharacterRemove: OnPacket(sender, CharacterRemovePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.Restock: OnPacket(sender, RestockPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.SyncBounties: OnPacket(sender, SyncBountiesPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.TriggerGrappleFrame: OnPacket(sender, TriggerGrappleFramePacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerGrappleAttack: OnPacket(sender, PlayerGrappleAttackPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.TryBossForm: OnPacket(sender, TryBossFormPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.GameEnd: OnPacket(sender, GameEndPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.DialogGiveItem: OnPacket(sender, DialogGiveItemPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.DialogText: OnPacket(sender, DialogTextPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.PlayerDuel: OnPacket(sender, PlayerDuelPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.StartColosseum: OnPacket(sender, StartColesseumPacket.FromBytes(data, ref buffLocation)); break;
					case PacketType.AntiCheatMessage: OnPacket(sender, AntiCheatMessagePacket.FromBytes(data, ref buffLocation)); break;
					default:
						LogError("Invalid packet type recieved!", (int)packetType);
						if (NetworkMgr.Instance.IsHost()) {
							NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
						}
						else if (sender.IsHost) {
							NetworkMgr.Instance.LeaveLobby();
						}
						break;
				}
			} catch (Exception) {
				LogError("Packet exception!", (int)packetType);
				if (NetworkMgr.Instance.IsHost()) {
					// A host with only one remote peer, or none (Count of 1 or less), leaves the
					// lobby itself instead of kicking.
					if (NetworkMgr.Instance.RemotePlayers.Count > 1) {
						NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
					} else {
						NetworkMgr.Instance.LeaveLobby();
					}
				}
				else if (sender.IsHost) {
					NetworkMgr.Instance.LeaveLobby();
				}
			}
		}

		/// <summary>
		/// Connect data updates the sender's remote player record in NetworkMgr; most handlers
		/// below look the sender up through that record.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, ConnectPacket connectPacket)
		{
			TestManager.Instance.OnInPacket(connectPacket);
			NetworkMgr.Instance.UpdateRemotePlayer(sender, connectPacket);
		}

		/// <summary>
		/// The sender's bounty seed and completed bounties are copied only when it is the host or
		/// has no faction, which is the coop case. Bounty data from invading factions is ignored.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, SyncBountiesPacket bountiesPacket)
		{
			TestManager.Instance.OnInPacket(bountiesPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost || remotePlayerData.faction == PlayerFactions.None) {
				Player remotePlayer = PlayerMgr.player[remotePlayerData.playerId];
				remotePlayer.flags.bountySeed = bountiesPacket.bountySeed;
				remotePlayer.flags.bountiesComplete = bountiesPacket.bountiesComplete;
			}
		}

		/// <summary>
		/// Host-only broadcast of a non-player death. The packet carries character index, monster
		/// index and iteration, so clients can reject a death for a slot that now holds something
		/// else. It also carries position, a killer index (-1 for none) and a flag byte: bit 1
		/// facing, 2 falling, 4 boss, 8 glowing death. Example: a falling boss with face 1 gives
		/// 1|2|4 = 7.
		/// </summary>
		public static void OnCharacterDeath(Character character, Character killer, bool falling)
		{
			if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				CharacterDeathPacket deathPacket = new CharacterDeathPacket();
				deathPacket.packetType = (byte)PacketType.CharacterDeath;
				deathPacket.characterIndex = (ushort)character.ID;
				deathPacket.killerIndex = (short)(killer != null ? killer.ID : -1);
				deathPacket.monsterIndex = (ushort)character.monsterIdx;
				deathPacket.iteration = character.iteration;
				deathPacket.x = character.loc.X;
				deathPacket.y = character.loc.Y;
				deathPacket.flags = character.face == 1 ? (byte)1 : (byte)0;
				deathPacket.flags |= falling ? (byte)2 : (byte)0;
				deathPacket.flags |= character.boss ? (byte)4 : (byte)0;
				deathPacket.flags |= character.death.glowingDeath ? (byte)8 : (byte)0;
				NetworkMgr.Instance.WritePacket(deathPacket, false);

				// After a boss that is not a mage (mageIdx below 0) dies, the host's local players
				// each get a dawnlight token if a dawnlight ally is present.
				if (character.boss && character.mageIdx < 0 && NetworkMgr.Instance.HasDawnlightAlly()) {
					PlayerMgr.GetMainPlayer().AddItem("token_dawnlight", 1, false);
					if (PlayerMgr.IsLocalCoopMode()) {
						PlayerMgr.GetLocalCoopPlayer().AddItem("token_dawnlight", 1, false);
					}
				}
			}
		}

		/// <summary>
		/// Client side of OnCharacterDeath; only packets from the host are obeyed. The slot must
		/// still hold the same monster and iteration. Otherwise this client's world is out of step
		/// with the host, so it logs the mismatch and leaves the lobby, as it does for an
		/// out-of-range index. The character is made to exist first so the death plays even if this
		/// client had already removed it. HitManager.DoDeath then runs at the host's position with
		/// the host's facing.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterDeathPacket deathPacket)
		{
			TestManager.Instance.OnInPacket(deathPacket);

			if (sender.IsHost) {
				if (CharMgr.character.Length > deathPacket.characterIndex) {
					Character character = CharMgr.character[deathPacket.characterIndex];;
					if (character.monsterIdx == deathPacket.monsterIndex && character.iteration == deathPacket.iteration) {
						// we need to sync this character
						character.exists = true;

						// kill the character, pass killer and falling info, animate death and trigger non-player death dialogs
						character.hp = 0;
						character.loc = new Vector2(deathPacket.x, deathPacket.y);
						character.face = ((deathPacket.flags & 1) == 0) ? 0 : 1;
						character.dyingFrame = 1;
						character.boss = (deathPacket.flags & 4) != 0;
						Character killer = null;
						// killerIndex is checked at both ends because -1 encodes no killer.
						if (deathPacket.killerIndex > -1 && deathPacket.killerIndex < CharMgr.character.Length) {
							killer = CharMgr.character[deathPacket.killerIndex];
							character.lastHitBy = killer.ID;
						}
						character.death.glowingDeath = (deathPacket.flags & 8) != 0;
						HitManager.DoDeath(character, killer, (deathPacket.flags & 2) != 0, -1, true, false);

						// A boss kill completes the mission for a player acting as Dawnlight. A
						// player with no faction gets a dawnlight token instead, if a dawnlight
						// ally is present.
						if (character.boss) {
							if (NetworkMgr.Instance.ActingFaction == PlayerFactions.Dawnlight) {
								NetworkMgr.Instance.ConsiderCompleteMission();
							}
							else if (NetworkMgr.Instance.ActingFaction == PlayerFactions.None) {
								if (NetworkMgr.Instance.HasDawnlightAlly()) {
									PlayerMgr.GetMainPlayer().AddItem("token_dawnlight", 1, false);
								}
							}
						}

						// killing a mage
						if (character.mageIdx >= 0) {
							// Mage characters are also handed to the mage manager after DoDeath
							// has run.
							GameSessionMgr.gameSession.mageMgr.KillMage(character);
						}
					} else {
						LogError("Character death packet for creature we don't know about! expected monsterIdx: ", character.monsterIdx + " iteration: " + character.iteration + " actual monsterIdx: " + deathPacket.monsterIndex + " iteration: " + deathPacket.iteration);
						NetworkMgr.Instance.LeaveLobby();
					}
				} else {
					LogError("Character death packet characterIndex out of range: ", deathPacket.characterIndex);
					NetworkMgr.Instance.LeaveLobby();
				}
			} else {
				LogError("Non-Host sent a Character death packet!", "");
			}
		}

		/// <summary>
		/// Broadcasts a local player's death in a lobby with position, killer (-1 for none) and
		/// flags: bit 1 facing, 2 falling, 4 downed. Then it picks the local follow-up. In the
		/// colosseum the obliterated countdown starts at 5, and the host refreshes matchmaking. A
		/// client on a faction mission returns home after a countdown of 5. A coop client whose
		/// whole group is hazeburnt or dead starts the countdown at 1. Pending player joins are
		/// cleared whenever all coop players are hazeburnt or dead, in a lobby or not.
		/// </summary>
		public static void OnPlayerDeath(Player player, Character killer, bool falling, bool isDowned)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				Character character = player.GetCharacter();

				PlayerDeathPacket deathPacket = new PlayerDeathPacket();
				deathPacket.packetType = (byte)PacketType.PlayerDeath;
				deathPacket.playerIndex = (byte)player.ID;
				deathPacket.killerIndex = (short)(killer != null ? killer.ID : -1);
				deathPacket.x = character.loc.X;
				deathPacket.y = character.loc.Y;
				deathPacket.flags = character.face == 1 ? (byte)1 : (byte)0;
				deathPacket.flags |= falling ? (byte)2 : (byte)0;
				deathPacket.flags |= isDowned ? (byte)4 : (byte)0;
				NetworkMgr.Instance.WritePacket(deathPacket, false);

				if (ColosseumMgr.IsActive) {
					NetworkMgr.Instance.ObliteratedFrame = 5;
				}
				else if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
				}
				// client that died on a network mission - exit
				else if (NetworkMgr.Instance.ActingFaction != PlayerFactions.None) {
					LogMessage("Obliterated! Returning home...", true);
					NetworkMgr.Instance.ObliteratedFrame = 5;
				}
				else if (PlayerMgr.GetAllCoopPlayersHazeburntOrDead()) {
					NetworkMgr.Instance.ObliteratedFrame = 1;
				}
			}

			if (PlayerMgr.GetAllCoopPlayersHazeburntOrDead()) {
				NetworkMgr.Instance.ClearPlayerJoins();
			}
		}

		/// <summary>
		/// Returns false as soon as one host-verified remote player with no faction is alive, where
		/// alive means dyingFrame is 0 or less; a host's splitscreen partner is checked too. An
		/// empty table, or one holding only faction players or unknown players, returns true. Local
		/// players are not checked here.
		/// </summary>
		static bool AreAllCoopPlayersDead()
		{
			Dictionary<INetworkPlayer, NetworkMgr.RemotePlayerData>.Enumerator playerDataEnum = NetworkMgr.Instance.RemotePlayers.GetEnumerator();
			while(playerDataEnum.MoveNext()) {
				if (playerDataEnum.Current.Value.isHostVerified && playerDataEnum.Current.Value.faction == PlayerFactions.None) {
					Player p1 = NetworkMgr.Instance.GetRemotePlayer(playerDataEnum.Current.Key, 0);
					if (p1 != null && p1.GetCharacter().dyingFrame <= 0) {
						return false;
					}

					// host - also include splitscreen players
					if (playerDataEnum.Current.Key.IsHost && playerDataEnum.Current.Value.player2Id > 0) {
						Player p2 = NetworkMgr.Instance.GetRemotePlayer(playerDataEnum.Current.Key, 1);
						if (p2 != null && p2.GetCharacter().dyingFrame <= 0) {
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Gives a faction token for a kill, but only while the local player is alive (dyingFrame 0
		/// or less) and fewer than two kills have been rewarded. inquisitorKills counts rewarded
		/// kills, so the count goes 0 to 1 and 1 to 2 with a token each time, and later calls give
		/// nothing.
		/// </summary>
		static void ConsiderRewardInquisitorKill(Player player, string tokenName)
		{
			if (player.GetCharacter().dyingFrame <= 0 && player.faction.inquisitorKills < 2) {
				player.faction.inquisitorKills++;
				player.AddItem(tokenName, 1, false);
			}
		}

		/// <summary>
		/// Applies a remote player's death locally, then runs the win and loss rules of the local
		/// player's faction. The dead player is looked up relative to the sender and the packet's
		/// player index, so a peer can only report deaths of its own players; unknown or inactive
		/// players are ignored. A killer that is a player gets credit for the kill in the
		/// colosseum.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerDeathPacket deathPacket)
		{
			TestManager.Instance.OnInPacket(deathPacket);
			NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player remotePlayer = NetworkMgr.Instance.GetRemotePlayer(sender, deathPacket.playerIndex);
			if (remotePlayer == null || !remotePlayer.active) {
				return;
			}

			Character character = CharMgr.character[remotePlayer.charIdx];

			// kill the character, pass killer and falling info, animate death and trigger non-player death dialogs
			remotePlayer.networkHp = 0;
			character.hp = 0;
			character.loc = new Vector2(deathPacket.x, deathPacket.y);
			character.face = ((deathPacket.flags & 1) == 0) ? 0 : 1;
			character.dyingFrame = 1;
			bool falling = (deathPacket.flags & 2) != 0;
			bool isDowned = (deathPacket.flags & 4) != 0;
			Character killer = null;
			if (deathPacket.killerIndex > -1 && deathPacket.killerIndex < CharMgr.character.Length) {
				killer = CharMgr.character[deathPacket.killerIndex];
				if (killer.playerIdx >= 0) {
					ColosseumMgr.OnPlayerKill(PlayerMgr.player[killer.playerIdx], remotePlayer);
				}
			}
			HitManager.DoDeath(character, killer, falling, -1, true, isDowned);
			// A falling death replaces the animation DoDeath set with the hitland animation.
			if (falling) {
				character.anim.SetAnim("hitland", false, true);
			}

			Player selfPlayer = PlayerMgr.GetMainPlayer();
			PlayerFactions selfFaction = selfPlayer.faction.GetFaction();

			// The vanquished countdown starts when an invader dies, for the host and for players
			// with no faction or with Dawnlight.
			if (NetworkMgr.Instance.IsHost() || selfFaction == PlayerFactions.None || selfFaction == PlayerFactions.Dawnlight) {
				if(PlayerFaction.IsInvader(remotePlayer.faction.GetFaction())) {
					NetworkMgr.Instance.VanquishedFrame = 5;
				}
			}

			// Per-faction outcome. For Dawnlight, Oathbound and Sheriff, losing every coop player
			// fails the mission; Oathbound wins by killing a Shroud player and Sheriff by killing
			// a BlueHeart player. Shroud, BlueHeart and ChaosEater instead complete their mission
			// once every host and coop player is dead. A downed death uses a delay of 8 instead of
			// 5 wherever a delay is passed.
			switch (selfFaction) {
			case PlayerFactions.None:
				if (PlayerFaction.IsInvader(remotePlayer.faction.GetFaction())) {
					NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
				}
				break;
			case PlayerFactions.Dawnlight:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					// host or coop player died
					if (AreAllCoopPlayersDead()) {
						// Dawnlight passes 5 explicitly, while the other factions use the method's
						// default delay.
						NetworkMgr.Instance.ConsiderFailMission(5);
					}
				}
				else if (PlayerFaction.IsInvader(remotePlayer.faction.GetFaction())) {
					// one of the invaders died - show vanquished message
					NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
					ConsiderRewardInquisitorKill(selfPlayer, "token_dawnlight");
				}
				break;
			case PlayerFactions.Oathbound:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					// host or coop player died
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderFailMission();
					}
				} else if (remotePlayer.faction.GetFaction() == PlayerFactions.Shroud) {
					ConsiderRewardInquisitorKill(selfPlayer, "token_oath");
					NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);
				} else if (PlayerFaction.GetHostile(selfFaction, remotePlayer.faction.GetFaction())) {
					NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
				}
				break;
			case PlayerFactions.Sheriff:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					// host or coop player died
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderFailMission();
					}
				} else if (remotePlayer.faction.GetFaction() == PlayerFactions.BlueHeart) {
					ConsiderRewardInquisitorKill(selfPlayer, "token_sheriff");
					NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);
				} else if (PlayerFaction.GetHostile(selfFaction, remotePlayer.faction.GetFaction())) {
					NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
				}
				break;
			case PlayerFactions.Shroud:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					ConsiderRewardInquisitorKill(selfPlayer, "token_shroud");
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);
					}
				} else if (PlayerFaction.GetHostile(selfFaction, remotePlayer.faction.GetFaction())) {
					ConsiderRewardInquisitorKill(selfPlayer, "token_shroud");
					NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
				}
				break;
			case PlayerFactions.BlueHeart:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					// host or coop player died
					if (selfPlayer.faction.AllHazeRitualsComplete()) {
						ConsiderRewardInquisitorKill(selfPlayer, "token_blueheart");
					}
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);	
					}
				} else if (PlayerFaction.GetHostile(selfFaction, remotePlayer.faction.GetFaction())) {
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);	
					} else {
						NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
					}
				}
				break;
			case PlayerFactions.ChaosEater:
				if (sender.IsHost || remotePlayer.faction.GetFaction() == PlayerFactions.None) {
					// host or coop player died
					ConsiderRewardInquisitorKill(selfPlayer, "token_chaos");
					if (AreAllCoopPlayersDead()) {
						NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);
					}
					else {
						NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
					}
				} else if (PlayerFaction.GetHostile(selfFaction, remotePlayer.faction.GetFaction())) {
					ConsiderRewardInquisitorKill(selfPlayer, "token_chaos");
					// ChaosEater needs two rewarded kills, or one once a chaos present has been
					// received. Example: with chaosPresentReceived true the target drops from 2 to
					// 1, so the first rewarded kill already completes.
					if (selfPlayer.faction.inquisitorKills >= 2 - (selfPlayer.faction.chaosPresentReceived ? 1 : 0)) {
						NetworkMgr.Instance.ConsiderCompleteMission(isDowned ? 8f : 5f);
					}
					else {
						NetworkMgr.Instance.ConsiderShowVanquished(isDowned ? 8f : 5f);
					}
				}
				break;
			}

			// The host refreshes lobby and matchmaking data after any death of a player with no
			// faction.
			if (NetworkMgr.Instance.IsHost() && remotePlayer.faction.GetFaction() == PlayerFactions.None) {
				NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
			}
		}

		/// <summary>
		/// Reports a hit by a local player. Damage, poise, hit kind, block type, hit location and
		/// trajectory go to whoever owns the target: the host for non-player characters, the owning
		/// player for player characters. The target's iteration lets the receiver drop hits on a
		/// slot that has since been reused.
		/// </summary>
		public static void OnCharacterDamageByPlayer(Character character, int playerIdx, Vector2 loc, Vector2 traj, float damage, float poiseAtk, int bigHit, int bludgeon, int blockType)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				CharacterDamagePacket damagePacket = new CharacterDamagePacket();;
				damagePacket.packetType = (byte)PacketType.CharacterDamage;
				damagePacket.characterIndex = (ushort)character.ID;
				damagePacket.playerIndex = (byte)playerIdx;
				damagePacket.locX = loc.X;
				damagePacket.locY = loc.Y;
				// Trajectory travels as shorts, so any fractional part is dropped; for example
				// 12.7 arrives as 12.
				damagePacket.trajX = (short)traj.X;
				damagePacket.trajY = (short)traj.Y;
				damagePacket.poiseAtk = poiseAtk;
				damagePacket.bigHit = (byte)bigHit;
				damagePacket.bludgeon = (byte)bludgeon;
				damagePacket.damage = damage;
				damagePacket.blockType = (byte)blockType;
				damagePacket.iteration = character.iteration;

				// a player is hitting a non-player character - send to host
				int charPlayerIdx = character.playerIdx;
				if (charPlayerIdx < 0) {
					NetworkMgr.Instance.WriteHostPacket(damagePacket);
				}
				// a player is hitting another player - send it to the player
				else {
					NetworkMgr.Instance.WritePacket(charPlayerIdx, damagePacket);
				}
			}
		}

		/// <summary>
		/// Applies a remote player's hit. The attacker must be an active player of the sender. A
		/// hit on a slot whose iteration differs is ignored, and a client that receives such a hit
		/// from the host leaves the lobby. Targets with hp 0 or less are skipped. Every receiver
		/// applies slow time, the hit reaction and lastHitBy, but only the owner subtracts hp,
		/// scaled by the target's damage multiplier. The owner is the local player for itself and
		/// the host for non-player characters.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterDamagePacket damagePacket)
		{
			TestManager.Instance.OnInPacket(damagePacket);

			NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (CharMgr.character.Length > damagePacket.characterIndex) {
				Player player = NetworkMgr.Instance.GetRemotePlayer(sender, damagePacket.playerIndex);
				if (player == null || !player.active) {
					return;
				}

				Character playerCharacter = CharMgr.character[player.charIdx];
				Character character = CharMgr.character[damagePacket.characterIndex];;
				if (character.iteration == damagePacket.iteration) {
					if (character.hp > 0) {
						float slowTime = HitGore.GetBludgeonSlowTime(damagePacket.bludgeon);
						// Slow time only ever grows, so a weaker bludgeon cannot shorten a longer
						// slowdown already running.
						if (slowTime > character.update.slowTime) {
							character.update.slowTime = slowTime;
						}

						// we own the target of this damage - deal damage with difficulty stat multipliers
						if (character.IsLocalPlayer() || (!character.IsPlayer() && NetworkMgr.Instance.IsHost())) {
							HitManager.DealDamage(character, damagePacket.damage * PlayerMgr.GetDamageMultiplier(character));
						}

						// everyone needs to process the effects of the hit
						HitManager.ProcessHit(playerCharacter, character, new Vector2(damagePacket.trajX, damagePacket.trajY), damagePacket.bigHit, damagePacket.poiseAtk, damagePacket.blockType);
						// A player target whose stamina is below 0 is staggered for 3 frames by
						// block types 1, 2 or 5, unless a stagger is already running.
						if (character.playerIdx > -1 && character.stamina < 0) {
							if (character.update.staggerFrame <= 0) {
								if (damagePacket.blockType == 1 || damagePacket.blockType == 5 || damagePacket.blockType == 2) {
									character.anim.SetAnim("hit", false, true);
									character.update.staggerFrame = 3;
								}
							}
						}
						character.lastHitBy = playerCharacter.ID;
						// show the damage locally - only when character is also a player
						if (character.playerIdx >= 0) {
							HitManager.ShowDamage(player.charIdx, new Vector2(damagePacket.locX, damagePacket.locY), damagePacket.damage);
						}
					}
				} else if (sender.IsHost) {
					LogError("Character damage packet for creature we don't know about! expected iteration: ", character.iteration + " actual iteration: " + damagePacket.iteration);
					NetworkMgr.Instance.LeaveLobby();
				}
			}
		}

		/// <summary>
		/// Routes a block like OnCharacterDamageByPlayer routes a hit: to the host for non-player
		/// characters, to the owner for player characters. It carries no damage and no iteration.
		/// </summary>
		public static void OnCharacterBlockedPlayer(int charIdx, int playerIdx, Vector2 loc, Vector2 traj, float poiseAtk, int blockType)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				CharacterBlockedPacket blockedPacket = new CharacterBlockedPacket();;
				blockedPacket.packetType = (byte)PacketType.CharacterBlocked;
				blockedPacket.characterIndex = (ushort)charIdx;
				blockedPacket.playerIndex = (byte)playerIdx;
				blockedPacket.locX = loc.X;
				blockedPacket.locY = loc.Y;
				blockedPacket.trajX = (short)traj.X;
				blockedPacket.trajY = (short)traj.Y;
				blockedPacket.poiseAtk = poiseAtk;
				blockedPacket.blockType = (byte)blockType;

				Character character = CharMgr.character[charIdx];
				// a player is blocking a non-player character - send to host
				int charPlayerIdx = character.playerIdx;
				if (charPlayerIdx < 0) {
					NetworkMgr.Instance.WriteHostPacket(blockedPacket);
				}
				// a player is blocking another player - send it to the target player
				else {
					NetworkMgr.Instance.WritePacket(charPlayerIdx, blockedPacket);
				}
			}
		}

		/// <summary>
		/// Applies a remote block. The attacker is the sender's primary player slot (playerId), and
		/// the blocking character comes from the packet index. ProcessBlock runs whenever the
		/// target is alive; turning to face the attacker and the block reaction run only when
		/// blockType is above 0.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterBlockedPacket blockedPacket)
		{
			TestManager.Instance.OnInPacket(blockedPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (CharMgr.character.Length > blockedPacket.characterIndex) {
				Player remotePlayer = PlayerMgr.player[remotePlayerData.playerId];
				Character playerCharacter = CharMgr.character[remotePlayer.charIdx];
				Character character = CharMgr.character[blockedPacket.characterIndex];
				if (character.hp > 0) {
					HitManager.ProcessBlock(playerCharacter, character, blockedPacket.poiseAtk, blockedPacket.blockType);
					if (blockedPacket.blockType > 0) {
						HitManager.FaceAttacker(playerCharacter, character, new Vector2(blockedPacket.trajX, blockedPacket.trajY), null);
						HitManager.Block(playerCharacter, character, new Vector2(blockedPacket.trajX, blockedPacket.trajY), new Vector2(blockedPacket.locX, blockedPacket.locY), blockedPacket.blockType);
					}
				}
			}
		}

		/// <summary>
		/// Key pickups are mirrored only to coop partners.
		/// </summary>
		public static void OnAddPlayerKey(int keyIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				AddPlayerKey keyPacket = new AddPlayerKey();
				keyPacket.packetType = (byte)PacketType.AddPlayerKey;
				keyPacket.keyIndex = (short)keyIndex;
				NetworkMgr.Instance.WriteCoopPacket(keyPacket, false);
			}
		}

		/// <summary>
		/// Only coop senders are applied: the key index is added as an item to the local copy of
		/// the sender's player.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AddPlayerKey keysPacket)
		{
			TestManager.Instance.OnInPacket(keysPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.IsCoopPlayer()) {
				Player remotePlayer = PlayerMgr.player[remotePlayerData.playerId];
				remotePlayer.AddItem(keysPacket.keyIndex, 1, 0);
			}
		}

		/// <summary>
		/// Tells everyone that a player used an interactable character. Flag bit 1 marks a mage
		/// door, so receivers play mageactivate instead of activate.
		/// </summary>
		public static void OnCharacterActivated(Player player, int charIndex, bool isMageDoor = false)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				CharacterActivatedPacket activatedPacket = new CharacterActivatedPacket();;
				activatedPacket.packetType = (byte)PacketType.CharacterActivated;
				activatedPacket.playerIdx = (byte)player.ID;
				activatedPacket.characterIndex = (ushort)charIndex;
				if (isMageDoor) {
					activatedPacket.flags |= 1;
				}

				NetworkMgr.Instance.WritePacket(activatedPacket, false);
			}
		}

		/// <summary>
		/// Mirrors a remote player's interaction. The target must exist and have a monster, and
		/// type 5 monsters are ignored. Player and target are linked through the grab fields; the
		/// monster type then picks the effect. Chests and switches animate only from their resting
		/// animation. Ziplines with a pair start unless already activated. Mimics lock both
		/// characters against network updates until idle. Other types only log a warning.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterActivatedPacket activatedPacket)
		{
			TestManager.Instance.OnInPacket(activatedPacket);

			if (CharMgr.character.Length > activatedPacket.characterIndex) {
				Player srcPlayer = NetworkMgr.Instance.GetRemotePlayer(sender, activatedPacket.playerIdx);
				if (srcPlayer == null || !srcPlayer.active) {
					return;
				}

				Character targetChar = CharMgr.character[activatedPacket.characterIndex];
				Character playerChar = srcPlayer.GetCharacter();
				if (!targetChar.exists || targetChar.monsterIdx == -1) {
					LogMessage("Warning: CharacterActivatedPacket on inactive target.", false);
					return;
				}
				MonsterDef targMonsterDef = MonsterCatalog.monsterDef[targetChar.monsterIdx];
				if (targMonsterDef.type == 5) {
					return;
				}

				targetChar.grabSatellite = playerChar.ID;
				playerChar.grabAnchor = targetChar.ID;
				playerChar.lastGrabAnchor = targetChar.ID;
				targetChar.grabLockImAnchor = false;
				playerChar.grabLockImAnchor = false;
				bool useActivated = false;
				switch (targMonsterDef.type) {
					case 2:		// chest
						if (targetChar.anim.animName == "chest") {
							useActivated = true;
						}
						break;
					case 3:		// switch
					case 4:
						if (targetChar.anim.animName == "switch") {
							useActivated = true;
						}
						break;
					case 7:		// zipline
						if (targetChar.zipPairIdx > -1 && targetChar.anim.animName != "activated") {
							PlayerPrompts.ActivateZipline(targetChar, false);
						}
						break;
					case 1:		// mimic
						if (targMonsterDef.gameMonster.mimic) {
							playerChar.ignoreNetworkUpdatesUntilIdle = true;
							targetChar.ignoreNetworkUpdatesUntilIdle = true;
							playerChar.anim.SetAnim("mimic", false, true);
						}
						useActivated = true;
						break;
					default:
						ProjectMage.hud.GameConsole.WriteLine("Warning: CharacterActivated packet for unsupported monster type " + MonsterCatalog.monsterDef[playerChar.monsterIdx].type, true);
						break;
				}

				// useActivated is set only while the target still shows its resting animation, so
				// a repeated packet for an opened chest plays nothing again; mimics always play
				// it.
				if (useActivated) {
					if ((activatedPacket.flags & 1) != 0) {
						targetChar.anim.SetAnim("mageactivate", false, true);
					}
					else {
						targetChar.anim.SetAnim("activate", false, true);
					}
				}
			}
		}


		/// <summary>
		/// Broadcasts a particle so it appears for everyone. Trajectory goes as whole-number
		/// shorts, and owner is the index of the character that created it.
		/// </summary>
		public static void OnAddParticle(int list, int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				AddParticlePacket addParticlePacket = new AddParticlePacket();;
				addParticlePacket.packetType = (byte)PacketType.AddParticle;
				addParticlePacket.list = (ushort)list;
				addParticlePacket.type = (ushort)type;
				addParticlePacket.locx = loc.X;
				addParticlePacket.locy = loc.Y;
				addParticlePacket.trajx = (short)traj.X;
				addParticlePacket.trajy = (short)traj.Y;
				addParticlePacket.size = size;
				addParticlePacket.rotation = rotation;
				addParticlePacket.flags = (ushort)flags;
				addParticlePacket.aux = aux;
				addParticlePacket.owner = (short)owner;
				NetworkMgr.Instance.WritePacket(addParticlePacket, false);
			}
		}

		/// <summary>
		/// A particle is only created when its owner index is below the table length and that
		/// character exists here, so effects of characters this instance has not spawned are
		/// dropped.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AddParticlePacket addParticlePacket)
		{
			TestManager.Instance.OnInPacket(addParticlePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (CharMgr.character.Length > addParticlePacket.owner && CharMgr.character[addParticlePacket.owner].exists) {
				ParticleManager.AddHiPriParticle(addParticlePacket.list, addParticlePacket.type, new Vector2(addParticlePacket.locx, addParticlePacket.locy), new Vector2(addParticlePacket.trajx, addParticlePacket.trajy), addParticlePacket.size, addParticlePacket.rotation, addParticlePacket.flags, addParticlePacket.aux, addParticlePacket.owner);
			}
		}

		/// <summary>
		/// Broadcasts the full spawn state of a character: monster, position, state, animation
		/// index, key and frame, parent links, mage slot and iteration. Flag bit 1 carries facing
		/// and bit 2 marks a summoned spawn, which receivers warp in after warpInDelay.
		/// </summary>
		public static void OnCharacterSpawn(int charIndex, bool summoned, float warpInDelay)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				Character character = CharMgr.character[charIndex];

				CharacterSpawnPacket spawnPacket = new CharacterSpawnPacket();;
				spawnPacket.packetType = (byte)PacketType.CharacterSpawn;
				spawnPacket.characterIndex = (ushort)charIndex;
				spawnPacket.monsterIndex = (short)character.monsterIdx;
				spawnPacket.x = character.loc.X;
				spawnPacket.y = character.loc.Y;
				spawnPacket.state = (byte)character.state;
				spawnPacket.anim = (ushort)character.anim.anim;
				spawnPacket.key = (ushort)character.anim.key;
				spawnPacket.animFrame = character.anim.frame;
				spawnPacket.parentMonsterIdx = (short)character.parentMonsterIdx;
				spawnPacket.minionParentIdx = (short)character.minionParentIdx;
				spawnPacket.flags |= character.face == 1 ? (byte)1 : (byte)0;
				spawnPacket.warpInDelay = warpInDelay;
				// A mageIdx of -1 becomes 255 as a byte, which receivers treat as no mage because
				// they only accept values below 4.
				spawnPacket.mageIdx = (byte)character.mageIdx;
				spawnPacket.iteration = character.iteration;
				spawnPacket.flags |= summoned ? (byte)2 : (byte)0;
				NetworkMgr.Instance.WritePacket(spawnPacket, false);
			}
		}

		/// <summary>
		/// Only the host may spawn characters. The slot is re-initialised from the monster name,
		/// then position, facing, state and exact animation frame are copied, so the character
		/// matches the host mid-animation. lastLocalHit and lastLocalActivate are set five minutes
		/// in the past. A summoned spawn warps in after the sent delay and plays a sound.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterSpawnPacket spawnPacket)
		{
			TestManager.Instance.OnInPacket(spawnPacket);

			Character character = CharMgr.character[spawnPacket.characterIndex];
			if (sender.IsHost) {
				MonsterDef monsterDef = MonsterCatalog.monsterDef[spawnPacket.monsterIndex];
				character.Init(new Vector2(spawnPacket.x, spawnPacket.y), ((spawnPacket.flags & 1) == 0) ? 0 : 1, monsterDef.name, -1);
				character.loc.X = spawnPacket.x;
				character.loc.Y = spawnPacket.y;
				character.face = ((spawnPacket.flags & 1) == 0) ? 0 : 1;
				character.state = spawnPacket.state;
				character.anim.anim = spawnPacket.anim;
				character.anim.key = spawnPacket.key;
				character.anim.frame = spawnPacket.animFrame;
				character.dyingFrame = 0;
				character.anim.SetAnimNameFromIdx(character.anim.anim);
				character.anim.ResetFields();
				character.lastLocalHit = DateTime.Now - new TimeSpan(0, 5, 0);
				character.lastLocalActivate = DateTime.Now - new TimeSpan(0, 5, 0);
				character.parentMonsterIdx = spawnPacket.parentMonsterIdx;
				character.minionParentIdx = spawnPacket.minionParentIdx;
				character.iteration = spawnPacket.iteration;
				character.exists = true;

				// mage
				if (monsterDef.gameMonster.mage) {
					// Mage slots run from 0 to 3, and only mage monsters are linked. Any other
					// value, including 255 for no mage, leaves the character without a mage.
					if (spawnPacket.mageIdx < 4) {
						character.mageIdx = spawnPacket.mageIdx;
						GameSessionMgr.gameSession.mageMgr.mage[spawnPacket.mageIdx].Activate(character.ID);
					}
				}
				if ((spawnPacket.flags & 2) != 0) {
					character.warp.SetWarpIn(2f, character.loc, spawnPacket.warpInDelay, 0, true);
					Sound.PlaySnd(Sound.sfxIdx, "summoned", character.loc);
				}
			}
		}

		/// <summary>
		/// Replicate a player character we own on other instances of the game.
		/// </summary>
		/// <param name="playerIndex"></param>
		/// <param name="summoned">the player warps in</param>
		/// <param name="target">only send to this network player. null sends to everyone.</param>
		public static void OnPlayerSpawn(int playerIndex, bool summoned, INetworkPlayer target = null)
		{
			// currentArea is recorded on the player before the lobby check, so it stays current
			// even when nothing is sent.
			Player sendPlayer = PlayerMgr.player[playerIndex];
			sendPlayer.currentArea = GameSessionMgr.gameSession.currentArea;
			if (NetworkMgr.Instance.IsInLobby()) {
				Character character = CharMgr.character[sendPlayer.charIdx];

				// initial spawn for this player character
				PlayerSpawnPacket spawnPacket = new PlayerSpawnPacket();;
				spawnPacket.packetType = (byte)PacketType.PlayerSpawn;
				spawnPacket.playerIndex = (byte)playerIndex;
				spawnPacket.monsterIndex = (ushort)character.monsterIdx;
				spawnPacket.x = character.loc.X;
				spawnPacket.y = character.loc.Y;
				spawnPacket.hp = character.hp;
				spawnPacket.state = (byte)character.state;
				spawnPacket.anim = (ushort)character.anim.anim;
				spawnPacket.key = (ushort)character.anim.key;
				spawnPacket.animFrame = character.anim.frame;
				spawnPacket.currentArea = (byte)sendPlayer.currentArea;
				spawnPacket.flags |= character.face == 1 ? (byte)1 : (byte)0;
				spawnPacket.flags |= summoned ? (byte)2 : (byte)0;

				// A null target broadcasts; a specific target is used when answering a player that
				// has just arrived.
				if (target != null) {
					NetworkMgr.Instance.WritePacket(target, spawnPacket, false);
				}
				else {
					NetworkMgr.Instance.WritePacket(spawnPacket, false);
				}
			}
		}

		/// <summary>
		/// Creates or refreshes a remote player's character from a spawn. Any spawn activates the
		/// player, resets its faction stats and copies position, state, animation frame and hp.
		/// With the summoned bit (2) set, the arrival is also answered with our own players' spawns
		/// and a character sync, sent only to that sender.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerSpawnPacket spawnPacket)
		{
			TestManager.Instance.OnInPacket(spawnPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, spawnPacket.playerIndex);
			if (player == null) {
				return;
			}

			player.active = true;
			player.faction.ResetStats();
			player.currentArea = spawnPacket.currentArea;
			Character character = CharMgr.character[player.charIdx];

			character.loc.X = spawnPacket.x;
			character.loc.Y = spawnPacket.y;
			character.face = ((spawnPacket.flags & 1) == 0) ? 0 : 1;
			character.state = spawnPacket.state;
			character.anim.anim = spawnPacket.anim;
			character.anim.key = spawnPacket.key;
			character.anim.frame = spawnPacket.animFrame;
			character.dyingFrame = 0;
			character.hp = spawnPacket.hp;
			character.anim.SetAnimNameFromIdx(character.anim.anim);
			character.anim.ResetFields();
			character.lastLocalHit = DateTime.Now - new TimeSpan(0, 5, 0);
			character.lastLocalActivate = DateTime.Now - new TimeSpan(0, 5, 0);
			character.exists = true;
			if ((spawnPacket.flags & 2) != 0) {
				character.warp.SetWarpIn(4f, character.loc, 0, 0, true);
				Sound.PlaySnd(Sound.sfxIdx, "summoned", character.loc);
				// the player arrived on the map: it missed our spawn and the host's characters while it loaded
				OnPlayerSpawn(PlayerMgr.GetMainPlayer().ID, false, sender);
				if (PlayerMgr.IsLocalCoopMode()) {
					OnPlayerSpawn(PlayerMgr.GetLocalCoopPlayer().ID, false, sender);
				}
				OnCharacterSync(CharacterSyncReason.PlayerConnect, sender);
			}

			// A host that carries the censer debuff passes it on to the newly spawned remote
			// character with the same remaining and maximum duration.
			if (NetworkMgr.Instance.IsHost() && PlayerMgr.GetMainPlayer().GetCharacter().buffs.buff[CharBuffs.DEBUFF_CENSER].duration > 0) {
				CharBuff activeBuff = PlayerMgr.GetMainPlayer().GetCharacter().buffs.buff[CharBuffs.DEBUFF_CENSER];
				CharBuff.ApplyCenserDebuff(character, activeBuff.duration, activeBuff.maxDuration);
			}
		}

		/// <summary>
		/// A leap is sent as origin, destination and speed, so each receiver builds the arc itself.
		/// </summary>
		public static void OnCharacterLeap(int charIndex, Vector2 orig, Vector2 dest, float speed)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				CharacterLeapPatcket leapPacket = new CharacterLeapPatcket();;
				leapPacket.packetType = (byte)PacketType.CharacterLeap;
				leapPacket.characterIndex = (ushort)charIndex;
				leapPacket.origX = orig.X;
				leapPacket.origY = orig.Y;
				leapPacket.destX = dest.X;
				leapPacket.destY = dest.Y;
				leapPacket.speed = speed;

				NetworkMgr.Instance.WritePacket(leapPacket, false);
			}
		}

		/// <summary>
		/// The leap applies to whatever living, existing character holds the index, and only when
		/// CreateArc succeeds.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterLeapPatcket leapPacket)
		{
			if (CharMgr.character.Length > leapPacket.characterIndex) {
				Character character = CharMgr.character[leapPacket.characterIndex];

				if (character.exists && character.hp > 0) {
					if (character.leap.CreateArc(new Vector2(leapPacket.origX, leapPacket.origY), new Vector2(leapPacket.destX, leapPacket.destY), leapPacket.speed)) {
						character.leap.StartLeap();
					}
				}
			}
		}
		
		/// <summary>
		/// Sends one buff's full state. aux carries extra data used only by the chameleon buff (its
		/// image index), and a maxDuration of 0 keeps the receiver's own maximum.
		/// </summary>
		public static void OnSetBuff(int charIndex, int buff, float val, float duration, float buildValue, int aux = -1, float maxDuration = 0)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				SetBuffPacket setBuffPacket = new SetBuffPacket();;
				setBuffPacket.packetType = (byte)PacketType.SetBuff;
				setBuffPacket.characterIndex = (ushort)charIndex;
				setBuffPacket.buff = (ushort)buff;
				setBuffPacket.val = val;
				setBuffPacket.duration = duration;
				setBuffPacket.buildValue = buildValue;
				setBuffPacket.aux = (short)aux;
				setBuffPacket.maxDuration = maxDuration;

				NetworkMgr.Instance.WritePacket(setBuffPacket, false);
			}
		}

		/// <summary>
		/// Flag bit 1 makes receivers run the buff attack hook instead of setting a buff; no buff
		/// data is filled in.
		/// </summary>
		public static void OnBuffCharAttack(int charIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				SetBuffPacket setBuffPacket = new SetBuffPacket();;
				setBuffPacket.packetType = (byte)PacketType.SetBuff;
				setBuffPacket.characterIndex = (ushort)charIndex;
				setBuffPacket.flags |= 1;

				NetworkMgr.Instance.WritePacket(setBuffPacket, false);
			}
		}

		/// <summary>
		/// Flag bit 2 makes receivers cleanse the character's buffs.
		/// </summary>
		public static void OnBuffCleanse(int charIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				SetBuffPacket setBuffPacket = new SetBuffPacket();;
				setBuffPacket.packetType = (byte)PacketType.SetBuff;
				setBuffPacket.characterIndex = (ushort)charIndex;
				setBuffPacket.flags |= 2;

				NetworkMgr.Instance.WritePacket(setBuffPacket, false);
			}
		}

		/// <summary>
		/// Sends one SetBuff packet for each buff whose duration is above 0. Only chameleon sends
		/// its image as aux; every other buff sends -1.
		/// </summary>
		public static void OnSendAllBuffs(Character character)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				for (int i = 0; i < character.buffs.buff.Length; ++i) {
					if (character.buffs.buff[i].duration > 0) {
						int aux = -1;
						if (i == CharBuffs.BUFF_CHAMELEON) {
							aux = character.buffs.chameleonImg;
						}
						OnSetBuff(character.ID, i, character.buffs.buff[i].power, character.buffs.buff[i].duration, character.buffs.buff[i].build, aux, character.buffs.buff[i].maxDuration);
					}
				}
			}
		}

		/// <summary>
		/// Applies a buff packet to a living, existing character. Bit 1 is checked before bit 2,
		/// and each returns before any buff data is read. A buff index past the character's table
		/// counts as a bad packet: the host kicks the sender, and a client leaves if the host sent
		/// it.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, SetBuffPacket setBuffPacket)
		{
			TestManager.Instance.OnInPacket(setBuffPacket);

			if (CharMgr.character.Length > setBuffPacket.characterIndex) {
				Character character = CharMgr.character[setBuffPacket.characterIndex];
				if (character.exists && character.hp > 0) {
					// attack actions
					if ((setBuffPacket.flags & 1) != 0) {
						character.buffs.CharAttack(false);
						return;
					}
					// cleanse actions
					if ((setBuffPacket.flags & 2) != 0) {
						character.buffs.Cleanse(false);
						return;
					}

					if (setBuffPacket.buff < character.buffs.buff.Length) {
						// chameleon is more complicated so we need aux data
						if (setBuffPacket.buff == CharBuffs.BUFF_CHAMELEON) {
							// A chameleon image is accepted only if it is one of the map's smash
							// images. Otherwise it is logged and the old image kept, but the buff
							// itself is still set.
							if (GameSessionMgr.gameSession.mapMgr.smashMgr.imgIdx.Contains(setBuffPacket.aux)) {
								character.buffs.chameleonImg = setBuffPacket.aux;
							} else {
								LogError("SetBuffPacket.aux out of range!", setBuffPacket.aux);
							}
						}
						character.buffs.SetBuff(setBuffPacket.buff, setBuffPacket.val, setBuffPacket.duration, setBuffPacket.buildValue);
						// A maxDuration of 0 leaves the existing maximum in place.
						if (setBuffPacket.maxDuration > 0) {
							character.buffs.buff[(int)setBuffPacket.buff].maxDuration = setBuffPacket.maxDuration;
						}
					} else {
						LogError("SetBuffPacket.buff out of range: ", setBuffPacket.buff);

						if (NetworkMgr.Instance.IsHost()) {
							NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
						}
						else if (sender.IsHost) {
							NetworkMgr.Instance.LeaveLobby();
						}
					}
				}
			}
		}

		/// <summary>
		/// Announces a warp of a character to dest over duration; receivers apply it only when the
		/// host sent it.
		/// </summary>
		public static void OnCharacterWarp(int charIndex, float duration, Vector2 dest)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				Character character = CharMgr.character[charIndex];

				CharacterWarpPacket warpPacket = new CharacterWarpPacket();;
				warpPacket.packetType = (byte)PacketType.CharacterWarp;
				warpPacket.characterIndex = (ushort)charIndex;
				warpPacket.x = dest.X;
				warpPacket.y = dest.Y;
				warpPacket.duration = duration;

				NetworkMgr.Instance.WritePacket(warpPacket, false);
			}
		}

		/// <summary>
		/// Applied only when the host sent it and the character exists here.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterWarpPacket warpPacket)
		{
			TestManager.Instance.OnInPacket(warpPacket);

			Character character = CharMgr.character[warpPacket.characterIndex];
			if (sender.IsHost && character.exists) {
				character.warp.SetWarp(warpPacket.duration, new Vector2(warpPacket.x, warpPacket.y), 0, true);
			}
		}

		/// <summary>
		/// Rune slot choices are shared only with coop partners.
		/// </summary>
		public static void OnAssignRune(int slotIdx, int runeIdx)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				AssignRunePacket runePacket = new AssignRunePacket();;
				runePacket.packetType = (byte)PacketType.AssignRune;
				runePacket.slotIdx = (short)slotIdx;
				runePacket.runeIdx = (short)runeIdx;

				NetworkMgr.Instance.WriteCoopPacket(runePacket, false);
			}
		}

		/// <summary>
		/// Accepted from the host or coop players. The rune box menu level is set up first when it
		/// is not active, so the assignment lands in a live menu.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AssignRunePacket runePacket)
		{
			TestManager.Instance.OnInPacket(runePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost || remotePlayerData.IsCoopPlayer()) {
				LevelRuneBox runeBox = (LevelRuneBox)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(19);
				if(!runeBox.IsActive()) {
					runeBox.CreateMissions(true);
				}

				// The host runs the full AssignRune, while clients call AssignRuneInternal.
				if (NetworkMgr.Instance.IsHost()) {
					PlayerMgr.GetMainPlayer().runes.AssignRune(runePacket.slotIdx, runePacket.runeIdx);
				} else {
					PlayerMgr.GetMainPlayer().runes.AssignRuneInternal(runePacket.slotIdx, runePacket.runeIdx);
				}
			}
		}

		/// <summary>
		/// Announces a map transition. The gauntlet start tier travels along, or -1 when no
		/// gauntlet is active. The host sends to everyone; a client sends only to the host, which
		/// acts on it and then relays it.
		/// </summary>
		public static void OnGoToMission(int missionIdx, MissionTransitionType transitionType)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				GoToMissionPacket missionPacket = new GoToMissionPacket();;
				missionPacket.packetType = (byte)PacketType.GoToMission;
				missionPacket.missionIdx = (short)missionIdx;
				missionPacket.transitionType = (byte)transitionType;
				if (GauntletMgr.IsActive) {
					missionPacket.gauntletTier = (short)GameSessionMgr.gameSession.gauntletMgr.startTier;
				} else {
					missionPacket.gauntletTier = -1;
				}

				// host - send transition packet to everyone
				if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.WritePacket(missionPacket, false);
				}
				// client - send transition packet to host only
				else {
					NetworkMgr.Instance.WriteHostPacket(missionPacket);
				}
			}
		}

		/// <summary>
		/// Accepts mission indices from 0 to Count - 1 of the catalog. An invalid index is logged
		/// and counts as a bad packet: the host kicks the sender and a client leaves the lobby. It
		/// returns false so callers skip the transition.
		/// </summary>
		static bool CheckMissionIdx(INetworkPlayer sender, int missionIdx)
		{
			if (missionIdx > -1 && missionIdx < Chronicler.missions.MissionCatalog.mission.Count) {
				return true;
			}

			LogError("Invalid missionIdx!", missionIdx);

			if (NetworkMgr.Instance.IsHost()) {
				NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
			}
			else {
				NetworkMgr.Instance.LeaveLobby();
			}
			return false;
		}

		/// <summary>
		/// Accepts transitions from the host or a coop player whose first player is known. A
		/// transition byte at or above MaxValue is a bad packet. Only packets from the host, or
		/// received by the host, are acted on. The host, or a remote coop client, performs the
		/// transition itself. A plain client only follows a host's MageClue; ReturnHome or any
		/// other kind makes it leave the lobby after a delay of 5.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, GoToMissionPacket missionPacket)
		{
			TestManager.Instance.OnInPacket(missionPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (NetworkMgr.Instance.GetRemotePlayer(sender, 0) == null) {
				return;
			}

			if (sender.IsHost || remotePlayerData.IsCoopPlayer()) {

				PlayerMgr.GetMainPlayer().missions.UpdateAvailableMissions(true);

				// Checked before the cast, so an out-of-range byte never becomes an undefined enum
				// value.
				if (missionPacket.transitionType < (byte)MissionTransitionType.MaxValue) {
					MissionTransitionType transitionType = (MissionTransitionType)missionPacket.transitionType;
					if (sender.IsHost || NetworkMgr.Instance.IsHost()) {
						if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
							// A tier below 0 means no gauntlet, so the local start tier is kept.
							if (missionPacket.gauntletTier >= 0) {
								GameSessionMgr.gameSession.gauntletMgr.startTier = missionPacket.gauntletTier;
							}
							switch (transitionType) {
							case MissionTransitionType.Portal:
								if (CheckMissionIdx(sender, missionPacket.missionIdx)) {
									GameSessionMgr.gameSession.StartTransition(missionPacket.missionIdx);
								}
								break;
							case MissionTransitionType.ReturnHome:
								StorageJobMgr.SaveAllLocal();
								GameSessionMgr.gameSession.StartHomeTransition();
								break;
							case MissionTransitionType.ReturnToParent:
								if (CheckMissionIdx(sender, missionPacket.missionIdx)) {
									GameSessionMgr.gameSession.StartParentTransition(missionPacket.missionIdx);
								}
								break;
							case MissionTransitionType.MageClue:
								if (CheckMissionIdx(sender, missionPacket.missionIdx)) {
									GameSessionMgr.gameSession.StartSwitchTransition(missionPacket.missionIdx);
								}
								break;
							case MissionTransitionType.RetryHunt:
								PlayerMgr.GetMainPlayer().stats.hazeburnt = true;
								NetworkMgr.Instance.GetRemotePlayer(sender, 0).stats.hazeburnt = true;
								GameSessionMgr.gameSession.RetryHunt();
								break;
							case MissionTransitionType.AbandonHunt:
								PlayerMgr.GetMainPlayer().stats.hazeburnt = true;
								NetworkMgr.Instance.GetRemotePlayer(sender, 0).stats.hazeburnt = true;
								GameSessionMgr.gameSession.AbandonHunt(missionPacket.missionIdx);
								break;
							case MissionTransitionType.ReviveAfterObliterate:
								PlayerMgr.GetMainPlayer().stats.hazeburnt = true;
								NetworkMgr.Instance.GetRemotePlayer(sender, 0).stats.hazeburnt = true;
								GameSessionMgr.gameSession.ReviveAfterObliterate();
								break;
							}

							// Local data is saved after every transition kind, including
							// ReturnHome, which also saved before starting.
							StorageJobMgr.SaveAllLocal();
						}
						// we're a remote client of the host
						else {
							// A client does not follow while any leave, completion or failure
							// countdown is running.
							if (NetworkMgr.Instance.LeaveLobbyFrame <= 0.0f && NetworkMgr.Instance.MissionCompletedFrame <= 0.0f && NetworkMgr.Instance.MissionFailedFrame <= 0.0f) {
								if (transitionType == MissionTransitionType.ReturnHome) {
									NetworkMgr.Instance.DisplayPlayerLeftNotification(sender.DisplayName);
									LogMessage("Host returned to camp. Returning home.", false);
									NetworkMgr.Instance.ConsiderLeaveLobby(5);
								}
								else if(transitionType == MissionTransitionType.MageClue) {
									if(CheckMissionIdx(sender, missionPacket.missionIdx)) {
										GameSessionMgr.gameSession.StartSwitchTransition(missionPacket.missionIdx);
									}
								}
								else {
									LogMessage("Unsupported map transition " + transitionType + " returning home.", true);
									NetworkMgr.Instance.ConsiderLeaveLobby(5);
								}
							}
							else {
								LogMessage("Ignoring map transition because we're about to leave the network.", false);
							}
						}

						// The host forwards every transition it handled, including one a client
						// requested, so all peers follow. Clients never reach this line, so
						// relaying stops at the host.
						if (NetworkMgr.Instance.IsHost()) {
							OnGoToMission(missionPacket.missionIdx, transitionType);
						}
					}
				} else {
					LogMessage("Invalid mission transition type for GoTOMissionPacket!", false);
					if (NetworkMgr.Instance.IsHost()) {
						NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
					}
					else {
						NetworkMgr.Instance.LeaveLobby();
					}
					return;
				}
			}
		}

		/// <summary>
		/// Ask remote coop players to revive their player character if it is dead.
		/// </summary>
		public static void OnRevivePlayer()
		{
			// Sent only inside a lobby and only to coop partners, and the packet carries nothing
			// but its type.
			if (NetworkMgr.Instance.IsInLobby()) {
				RevivePlayerPacket revivedPacket = new RevivePlayerPacket();
				revivedPacket.packetType = (byte)PacketType.RevivePlayer;

				NetworkMgr.Instance.WriteCoopPacket(revivedPacket, false);
			}
		}

		/// <summary>
		/// Handles a coop revive request. If we are hazeburnt, the sender's player is marked
		/// hazeburnt too. If our main character has hp 0 or less, it is revived: we become
		/// hazeburnt, reviveFrame 2 starts the revive, the revival is broadcast as player index 0,
		/// and XP is recovered.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, RevivePlayerPacket revivePacket)
		{
			TestManager.Instance.OnInPacket(revivePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost || remotePlayerData.IsCoopPlayer()) {
				Player remotePlayer = NetworkMgr.Instance.GetRemotePlayer(sender, 0);
				if (remotePlayer == null || !remotePlayer.active) {
					return;
				}

				Player myPlayer = PlayerMgr.GetMainPlayer();
				Character character = myPlayer.GetCharacter();

				if (myPlayer.stats.hazeburnt) {
					remotePlayer.stats.hazeburnt = true;
				}

				// received from coop player when we should revive our character
				if (character.hp <= 0) {
					myPlayer.stats.hazeburnt = true;
					character.reviveFrame = 2;
					OnPlayerRevived(0);
					myPlayer.stats.RecoverXP();
				}
			}
		}

		/// <summary>
		/// Player was revived, sync with others.
		/// </summary>
		/// <param name="playerIndex">Player who has already revived locally.</param>
		public static void OnPlayerRevived(int playerIndex, bool dontChangeHazeburnt = false)
		{
			// Flag bit 1 tells receivers to leave the reviver's hazeburnt state alone; without it
			// they mark the reviver hazeburnt. The host also refreshes matchmaking.
			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerRevivedPacket revivedPacket = new PlayerRevivedPacket();
				revivedPacket.packetType = (byte)PacketType.PlayerRevived;
				revivedPacket.playerIndex = (byte)playerIndex;
				revivedPacket.flags |= dontChangeHazeburnt ? (byte)1 : (byte)0;

				NetworkMgr.Instance.WritePacket(revivedPacket, false);

				if (NetworkMgr.Instance.IsHost()) {
					// we just revived mid mission expect that to matter for match making
					NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
				}
			}
		}

		/// <summary>
		/// Accepted from senders with no faction, or from anyone while the colosseum is active. The
		/// remote character starts reviving with reviveFrame 2.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerRevivedPacket revivedPacket)
		{
			TestManager.Instance.OnInPacket(revivedPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (ColosseumMgr.IsActive || remotePlayerData.faction == PlayerFactions.None) {
				Player player = NetworkMgr.Instance.GetRemotePlayer(sender, revivedPacket.playerIndex);
				if(player == null || !player.active) {
					return;
				}

				Character character = CharMgr.character[player.charIdx];
				character.reviveFrame = 2;
				if ((revivedPacket.flags & 1) == 0) {
					player.stats.hazeburnt = true;
				}

				// we just revived mid mission expect that to matter for match making
				if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
				}
			}
		}

		/// <summary>
		/// Sends the local count of stolen haze, truncated to a byte.
		/// </summary>
		public static void OnHazeStolen()
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				HazeStolenPacket hazePacket = new HazeStolenPacket();
				hazePacket.packetType = (byte)PacketType.HazeStolen;
				hazePacket.totalHaze = (byte)PlayerMgr.GetMainPlayer().faction.hazeStolen;

				NetworkMgr.Instance.WritePacket(hazePacket, false);
			}
		}

		/// <summary>
		/// Only the host counts haze for the sender's player. While that count is -1 it is taken
		/// from the packet's total; from then on each packet adds one. Example: a count of -1 and
		/// totalHaze 4 gives 4, and the next packet makes it 5.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, HazeStolenPacket hazeStolenPacket)
		{
			TestManager.Instance.OnInPacket(hazeStolenPacket);

			NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, 0);
			if (player == null || !player.active) {
				return;
			}

			if (NetworkMgr.Instance.IsHost()) {
				if (player.faction.hazeStolen > -1) {
					player.faction.hazeStolen++;
				} else {
					player.faction.hazeStolen = hazeStolenPacket.totalHaze;
				}
			}
		}

		public static void OnHazeRitual(Vector2 pos)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				HazeRitualPacket hazeRitual = new HazeRitualPacket();
				hazeRitual.packetType = (byte)PacketType.HazeRitual;
				hazeRitual.x = pos.X;
				hazeRitual.y = pos.Y;

				NetworkMgr.Instance.WritePacket(hazeRitual, false);
			}
		}

		/// <summary>
		/// Host-side haze ritual for a BlueHeart sender with an active player. The ritual number is
		/// the stolen haze divided by three, and only a ritual number above the last one recorded
		/// acts.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, HazeRitualPacket hazeRitual)
		{
			TestManager.Instance.OnInPacket(hazeRitual);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, 0);
			if (player == null || !player.active) {
				return;
			}

			if (NetworkMgr.Instance.IsHost() && remotePlayerData.faction == PlayerFactions.BlueHeart) {
				// every three haze stolen <-> ritual complete. tracked on host
				int ritual = player.faction.hazeStolen / 3;
				if (ritual > player.faction.hazeRituals) {
					player.faction.hazeRituals = ritual;
					int charIdx = -1;
					switch (ritual) {
					case 1:
						charIdx = CharMgr.AddCharacter(new Vector2(hazeRitual.x, hazeRitual.y), 0, "hazesquid");
						break;
					case 2:
						charIdx = CharMgr.AddCharacter(new Vector2(hazeRitual.x, hazeRitual.y), 0, "hazelady");
						break;
					case 3:
						charIdx = CharMgr.AddCharacter(new Vector2(hazeRitual.x, hazeRitual.y), 0, "hazewraith");
						break;
					}

					if (charIdx > -1) {
						Character summon = CharMgr.character[charIdx];
						summon.warp.SetWarpIn(2f, summon.loc, 1, 1, false);
						Sound.PlaySnd(Sound.sfxIdx, "summoned", summon.loc);
						OnCharacterSpawn(charIdx, true, 1);
					}

					// After the third ritual the BlueHeart haze phase starts with 60, and
					// hazeStolen goes back to -1, so counting restarts from the next packet's
					// total.
					if (ritual == 3) {
						GameSessionMgr.gameSession.SetHazePhase(GameSession.HazePhaseMode.BlueHeart, 60);
						player.faction.hazeStolen = -1;
					}
				}
			}
		}

		/// <summary>
		/// Host only: tells clients which mission was completed. It also gives dawnlight tokens to
		/// the local player, and to a local coop partner, when a dawnlight ally is present.
		/// </summary>
		public static void OnMissionComplete(int missionIdx)
		{
			if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				MissionCompletePacket missionComplete = new MissionCompletePacket();
				missionComplete.packetType = (byte)PacketType.MissionComplete;
				missionComplete.missionIdx = missionIdx;
				NetworkMgr.Instance.WritePacket(missionComplete, false);

				if (NetworkMgr.Instance.HasDawnlightAlly()) {
					PlayerMgr.GetMainPlayer().AddItem("token_dawnlight", 1, false);
					if (PlayerMgr.IsLocalCoopMode()) {
						PlayerMgr.GetLocalCoopPlayer().AddItem("token_dawnlight", 1, false);
					}
				}
			}
		}

		/// <summary>
		/// Only the host's word counts. A player with no faction completes the same mission if the
		/// index is valid, and may get a dawnlight token. Dawnlight, Sheriff, Oathbound and
		/// ChaosEater players complete their own mission, while Shroud and BlueHeart fail theirs.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, MissionCompletePacket missionComplete)
		{
			TestManager.Instance.OnInPacket(missionComplete);

			if (sender.IsHost) {
				PlayerFactions mySelfFaction = PlayerMgr.GetMainPlayer().faction.GetFaction();
				switch (mySelfFaction) {
				case PlayerFactions.None:
					if (missionComplete.missionIdx > -1 && missionComplete.missionIdx < Chronicler.missions.MissionCatalog.mission.Count) {
						GameSessionMgr.gameSession.CompleteMission(missionComplete.missionIdx);
					}

					if (NetworkMgr.Instance.HasDawnlightAlly()) {
						PlayerMgr.GetMainPlayer().AddItem("token_dawnlight", 1, false);
					}
					break;
				case PlayerFactions.Dawnlight:
				case PlayerFactions.Sheriff:
				case PlayerFactions.Oathbound:
					NetworkMgr.Instance.ConsiderCompleteMission();
					break;
				case PlayerFactions.Shroud:
				case PlayerFactions.BlueHeart:
					NetworkMgr.Instance.ConsiderFailMission();
					break;
				case PlayerFactions.ChaosEater:
					NetworkMgr.Instance.ConsiderCompleteMission();
					break;
				}
			}
		}

		/// <summary>
		/// Only the host can kick. The reason is only logged, and kick packets from anyone else are
		/// ignored.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, KickPlayerPacket kickPlayer)
		{
			if (sender.IsHost) {
				LogMessage("Kicked by host: " + kickPlayer.reason, false);
				NetworkMgr.Instance.LeaveLobby();
			}
		}

		/// <summary>
		/// Starts a synced interaction animation between two characters. For two specific monster
		/// indices a telemetry event is reported even outside a lobby. In a lobby the sequence
		/// counter goes up and player and target are remembered, so a later cancel can be matched.
		/// Both characters' state, position and facing (bits 1 and 2) and the target's animation
		/// index are then broadcast.
		/// </summary>
		public static void OnPlayerAcceptAnim(Player player, Character target)
		{
			if (target.monsterIdx == 82 || target.monsterIdx == 76) {
				Telemetry.Instance.OnPlayerPetCritter(target.monsterIdx);
			}

			if (NetworkMgr.Instance.IsInLobby()) {
				Character character = player.GetCharacter();

				acceptAnimSequence++;
				acceptAnimPlayer = player.ID;
				acceptAnimTarget = target.ID;
				PlayerAcceptAnimPacket ackAnim = new PlayerAcceptAnimPacket();
				ackAnim.packetType = (byte)PacketType.PlayerAcceptAnim;
				ackAnim.sequence = acceptAnimSequence;
				ackAnim.playerIndex = (byte)player.ID;
				ackAnim.targetIndex = (short)target.ID;
				ackAnim.playerState = (byte)character.state;
				ackAnim.targetState = (byte)target.state;
				ackAnim.playerX = character.loc.X;
				ackAnim.playerY = character.loc.Y;
				ackAnim.targetX = target.loc.X;
				ackAnim.targetY = target.loc.Y;
				ackAnim.anim = target.anim.anim;
				ackAnim.flags |= character.face == 1 ? (byte)1 : (byte)0;
				ackAnim.flags |= target.face == 1 ? (byte)2 : (byte)0;
				NetworkMgr.Instance.WritePacket(ackAnim, false);
			}
		}

		/// <summary>
		/// Applies a remote interaction animation. A host sending a playerIndex above 0 means its
		/// splitscreen partner, and any other sender means its primary player. If this instance
		/// owns the target (a local player, or a non-player on the host) and the target can no
		/// longer interact, a cancel with the same sequence is sent back and nothing changes.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerAcceptAnimPacket acceptAnim)
		{
			TestManager.Instance.OnInPacket(acceptAnim);

			Player player;
			// host's local coop player
			if (sender.IsHost && acceptAnim.playerIndex > 0) {
				player = PlayerMgr.player[NetworkMgr.Instance.GetRemotePlayerData(sender).player2Id];
			}
			else {
				player = PlayerMgr.player[NetworkMgr.Instance.GetRemotePlayerData(sender).playerId];
			}

			if (acceptAnim.targetIndex < CharMgr.character.Length) {
				Character character = CharMgr.character[acceptAnim.targetIndex];
				if (((character.IsPlayer() && character.GetPlayer().isLocal) || (!character.IsPlayer() && NetworkMgr.Instance.IsHost())) && !character.anim.canInteract) {
					OnPlayerCancelAcceptAnim(sender, acceptAnim.sequence);
					return;
				}
				character.grabSatellite = player.charIdx;
				Character playerCharacter = player.GetCharacter();
				playerCharacter.grabAnchor = character.ID;

				playerCharacter.state = acceptAnim.playerState;
				playerCharacter.loc = new Vector2(acceptAnim.playerX, acceptAnim.playerY);
				playerCharacter.face = ((acceptAnim.flags & 1) == 0) ? 0 : 1;
				character.state = acceptAnim.targetState;
				character.loc = new Vector2(acceptAnim.targetX, acceptAnim.targetY);
				character.face = ((acceptAnim.flags & 2) == 0) ? 0 : 1;
				// Otherwise both characters snap to the sender's state, position and facing. A
				// target that can still interact plays its current animation with an "_a" suffix;
				// otherwise it takes the sender's animation index.
				if (!character.anim.canInteract) {
					character.anim.SetAnimNameFromIdx(acceptAnim.anim);
				} else {
					character.anim.SetAnim(character.anim.animName + "_a", false, true);
				}
			}
		}

		/// <summary>
		/// Sent only to the player whose request was refused; the sequence ties the cancel to that
		/// request.
		/// </summary>
		public static void OnPlayerCancelAcceptAnim(INetworkPlayer target, byte sequence)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerCancelAcceptAnimPacket cancelAnim = new PlayerCancelAcceptAnimPacket();
				cancelAnim.packetType = (byte)PacketType.PlayerCancelAcceptAnim;
				cancelAnim.sequence = sequence;
				NetworkMgr.Instance.WritePacket(target, cancelAnim, false);
			}
		}

		/// <summary>
		/// Handles a refusal of our last accept animation. It applies only when the sequence
		/// matches our latest one and a target is still recorded. Example: after sending 5 and then
		/// 6, a cancel for 5 is ignored. Cancelling clears both grab links and returns our player
		/// to idle.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerCancelAcceptAnimPacket cancelAcceptAnim)
		{
			TestManager.Instance.OnInPacket(cancelAcceptAnim);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			// Only a peer entitled to refuse can cancel: the host for a non-player target, or the
			// owner of the targeted player, including the host for its splitscreen player.
			if (acceptAnimSequence == cancelAcceptAnim.sequence && acceptAnimTarget >= 0) {
				Character targetChar = CharMgr.character[acceptAnimTarget];
				bool doCancel = false;
				// if target is not a player, only the host may cancel
				if (!targetChar.IsPlayer()) {
					if (sender.IsHost) {
						doCancel = true;
					}
				}
				// target is player: check if sender is the player being targeted
				else if (remotePlayerData.playerId == CharMgr.character[acceptAnimTarget].GetPlayer().ID ||
					(sender.IsHost && remotePlayerData.player2Id > 0 && remotePlayerData.player2Id == CharMgr.character[acceptAnimTarget].GetPlayer().ID)) {
					doCancel = true;
				}
				if (doCancel) {
					PlayerMgr.player[acceptAnimPlayer].GetCharacter().grabAnchor = -1;
					PlayerMgr.player[acceptAnimPlayer].GetCharacter().anim.SetAnim("idle", false, true);
					CharMgr.character[acceptAnimTarget].grabSatellite = -1;
					acceptAnimTarget = -1;
				}
			}
		}

		/// <summary>
		/// Tells everyone to register a character as one of an arena's bosses.
		/// </summary>
		public static void OnAddCharToArena(int charIdx, int arenaIdx)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				AddCharToArenaPacket addToArena = new AddCharToArenaPacket();
				addToArena.packetType = (byte)PacketType.AddCharToArena;
				addToArena.charIdx = (ushort)charIdx;
				addToArena.arenaIdx = (byte)arenaIdx;
				NetworkMgr.Instance.WritePacket(addToArena, false);
			}
		}

		/// <summary>
		/// Host only. An out-of-range character or arena index logs an error and leaves the lobby
		/// after 5. Otherwise the arena's boss list is created if needed, the character is appended
		/// and it is marked as a boss.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AddCharToArenaPacket addToArena)
		{
			TestManager.Instance.OnInPacket(addToArena);

			if (sender.IsHost) {
				if (addToArena.charIdx >= CharMgr.character.Length) {
					LogError("AddCharToArenaPacket.charIdx out of range!" + addToArena.charIdx, "");
					NetworkMgr.Instance.ConsiderLeaveLobby(5);
				} else if (addToArena.arenaIdx >= GameSessionMgr.gameSession.mapMgr.arenas.arena.Count) {
					LogError("AddCharToArenaPacket.arenaIdx out of range!" + addToArena.arenaIdx, "");
					NetworkMgr.Instance.ConsiderLeaveLobby(5);
				} else {
					if (GameSessionMgr.gameSession.mapMgr.arenas.arena[addToArena.arenaIdx].boss == null) {
						GameSessionMgr.gameSession.mapMgr.arenas.arena[addToArena.arenaIdx].boss = new List<int>();
					}
					GameSessionMgr.gameSession.mapMgr.arenas.arena[addToArena.arenaIdx].boss.Add(addToArena.charIdx);
					CharMgr.character[addToArena.charIdx].boss = true;
				}
			}
		}

		/// <summary>
		/// After a revive has restored the player, its stats are sent in a lobby and the host
		/// refreshes matchmaking. Outside a lobby a host, such as a local coop host, refreshes
		/// matchmaking too.
		/// </summary>
		public static void OnPlayerReviveRestored(Player player)
		{
			// send stats like hp update for every player
			if (NetworkMgr.Instance.IsInLobby()) {
				OnPlayerStatsChanged(player);

				if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
				}
			}
			// local coop host needs to update match making
			else if (NetworkMgr.Instance.IsHost()) {
				NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
			}
		}

		/// <summary>
		/// Reports that a player consumed a target. Both characters' state, position and facing
		/// (bits 1 and 2) are sent, bit 4 marks a zipline, and the target's iteration guards
		/// against a reused slot.
		/// </summary>
		public static void OnPlayerConsume(Player player, Character target)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				Character playerChar = player.GetCharacter();

				PlayerConsumePacket dataPacket = new PlayerConsumePacket();
				dataPacket.packetType = (byte)PacketType.PlayerConsume;
				dataPacket.playerCharIndex = (byte)playerChar.ID;
				dataPacket.playerState = (byte)playerChar.state;
				dataPacket.playerX = playerChar.loc.X;
				dataPacket.playerY = playerChar.loc.Y;
				dataPacket.flags |= playerChar.face == 1 ? (byte)1 : (byte)0;
				dataPacket.target = (byte)target.ID;
				dataPacket.targetState = (byte)target.state;
				dataPacket.targetX = target.loc.X;
				dataPacket.targetY = target.loc.Y;
				dataPacket.flags |= target.face == 1 ? (byte)2 : (byte)0;
				bool isZipline = target.zipPairIdx > -1;
				dataPacket.flags |= isZipline ? (byte)4 : (byte)0;
				dataPacket.iteration = target.iteration;
				// The host, and any zipline ride, broadcasts with the real character index. A
				// client's other consume goes only to the host with the player's own index; the
				// host resolves it relative to the sender and rewrites it before relaying.
				if (NetworkMgr.Instance.IsHost() || isZipline) {
					dataPacket.playerCharIndex = (byte)player.GetCharacter().ID;
					NetworkMgr.Instance.WritePacket(dataPacket, false);
				} else {
					dataPacket.playerCharIndex = (byte)player.ID;
					NetworkMgr.Instance.WriteHostPacket(dataPacket);
				}
			}
		}

		/// <summary>
		/// Three paths. A zipline (bit 4) is ridden by the sender's player, whoever sent it. A
		/// client's consume reaching the host is checked, applied and relayed. A consume relayed by
		/// the host is applied when both characters exist and the target's iteration matches.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerConsumePacket consumePacket)
		{
			TestManager.Instance.OnInPacket(consumePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (consumePacket.target < 320) {
				Character target = CharMgr.character[consumePacket.target];
				// zipline - client activates with all data
				if ((consumePacket.flags & 4) != 0) {
					Player player = NetworkMgr.Instance.GetRemotePlayer(sender, consumePacket.playerCharIndex);
					if(player == null || !player.active) {
						return;
					}
					Character playerChar = player.GetCharacter();
					playerChar.grabLockImAnchor = false;
					playerChar.loc = new Vector2(consumePacket.playerX, consumePacket.playerY);
					playerChar.face = ((consumePacket.flags & 1) == 0) ? 0 : 1;
					playerChar.traj = new Vector2();
					playerChar.networkLocDelta = new Vector2();
					playerChar.keys.Clear();

					Character otherPlayer = null;
					if (sender.IsHost && remotePlayerData.player2Id > 0) {
						// 1 - index picks the other of the host's two players: 0 gives 1 and 1
						// gives 0.
						Player player2 = NetworkMgr.Instance.GetRemotePlayer(sender, 1 - consumePacket.playerCharIndex);
						if (player2 == null) {
							return;
						}
						otherPlayer = player2.GetCharacter();
					}

					playerChar.zipline.Activate(target, otherPlayer);
				}
				else {
					if (!sender.IsHost && NetworkMgr.Instance.IsHost()) {
						Player player = NetworkMgr.Instance.GetRemotePlayer(sender, consumePacket.playerCharIndex);
						if (player == null || !player.active) {
							return;
						}
						// The host applies a client's consume only if the target is less than 1000
						// away from the player, exists, can be consumed, is not warping and has
						// the same iteration. It then rebroadcasts with its own character index.
						Character playerChar = player.GetCharacter();
						// host - target better be at the same position as the client and we shouldn't be still warping in
						if (Vector2.Distance(playerChar.loc, target.loc) < 1000f && target.exists && target.canConsume && !target.warp.active && target.iteration == consumePacket.iteration) {
							ProcessConsumeCharacter(playerChar, target, consumePacket);

							// forward packet to everyone else
							consumePacket.playerCharIndex = (byte)playerChar.ID;
							NetworkMgr.Instance.WritePacket(consumePacket, false);
						}
					}
					// client or coop - other player consumed, sync the action
					else if (sender.IsHost) {
						if (consumePacket.playerCharIndex < 320) {
							Character playerChar = CharMgr.character[consumePacket.playerCharIndex];
							if (playerChar.exists && playerChar.IsPlayer()) {
								Player otherPlayer = playerChar.GetPlayer();
								if (target.exists && target.iteration == consumePacket.iteration) {
									ProcessConsumeCharacter(playerChar, target, consumePacket);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts both characters into the consume pose before the game's consume logic runs. They
		/// are linked through grab fields and snapped to the packet's states, positions and
		/// facings. Motion, buffered input and warp are cleared on the player, and motion and warp
		/// on the target.
		/// </summary>
		static void ProcessConsumeCharacter(Character playerChar, Character target, PlayerConsumePacket consumePacket)
		{
			target.grabSatellite = playerChar.ID;
			playerChar.grabAnchor = target.ID;
			playerChar.lastGrabAnchor = target.ID;
			target.grabLockImAnchor = false;
			playerChar.grabLockImAnchor = false;
			// trigger snap, animation
			playerChar.state = consumePacket.playerState;
			playerChar.loc = new Vector2(consumePacket.playerX, consumePacket.playerY);
			playerChar.face = ((consumePacket.flags & 1) == 0) ? 0 : 1;
			playerChar.traj = new Vector2();
			playerChar.networkLocDelta = new Vector2();
			playerChar.keys.Clear();
			playerChar.warp.active = false;

			// have target snap too
			target.state = consumePacket.targetState;
			target.loc = new Vector2(consumePacket.targetX, consumePacket.targetY);
			target.face = ((consumePacket.flags & 2) == 0) ? 0 : 1;
			target.traj = new Vector2();
			// The target ignores network updates until idle, so later movement updates cannot pull
			// it out of the consume.
			target.ignoreNetworkUpdatesUntilIdle = true;
			target.warp.active = false;

			PlayerPrompts.ConsumeCharacter(playerChar.GetPlayer(), target);
		}

		/// <summary>
		/// Grapple start: the player's position and facing plus the grapple point.
		/// </summary>
		public static void OnPlayerGrapple(Player player, Vector2 loc)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerGrapplePacket grapplePacket = new PlayerGrapplePacket();;
				grapplePacket.packetType = (byte)PacketType.PlayerGrapple;
				grapplePacket.playerIndex = (byte)player.ID;
				Character character = player.GetCharacter();
				Vector2 pos = character.loc;
				grapplePacket.playerX = pos.X;
				grapplePacket.playerY = pos.Y;
				grapplePacket.targetX = loc.X;
				grapplePacket.targetY = loc.Y;
				grapplePacket.flags |= character.face == 1 ? (byte)1 : (byte)0;
				
				NetworkMgr.Instance.WritePacket(grapplePacket, false);
			}
		}
		
		/// <summary>
		/// Snaps the sender's active player to the reported position and facing, then starts the
		/// grapple toward the target point.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerGrapplePacket grapplePacket)
		{
			TestManager.Instance.OnInPacket(grapplePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, grapplePacket.playerIndex);
			if (player == null || !player.active) {
				return;
			}
			Character character = player.GetCharacter();
			character.loc = new Vector2(grapplePacket.playerX, grapplePacket.playerY);
			character.face = ((grapplePacket.flags & 1) == 0) ? 0 : 1;
			character.updateAnim.StartGrapple(new Vector2(grapplePacket.targetX, grapplePacket.targetY));
		}

		/// <summary>
		/// Riposte: the player's index, both positions and the target's iteration.
		/// </summary>
		public static void OnPlayerRiposte(Player player, Character targ)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				PlayerRipostePacket ripostePacket = new PlayerRipostePacket();;
				ripostePacket.packetType = (byte)PacketType.PlayerRiposte;
				ripostePacket.playerIndex = (byte)player.ID;
				ripostePacket.target = (ushort)targ.ID;
				ripostePacket.x = player.GetCharacter().loc.X;
				ripostePacket.y = player.GetCharacter().loc.Y;
				ripostePacket.tx = targ.loc.X;
				ripostePacket.ty = targ.loc.Y;
				ripostePacket.iteration = targ.iteration;

				NetworkMgr.Instance.WritePacket(ripostePacket, false);
			}
		}

		/// <summary>
		/// Applies a remote riposte when the target exists with the same iteration; an out-of-range
		/// target logs an error and leaves the lobby after 5. The player's network movement delta
		/// and buffered keys are cleared before the riposte starts.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerRipostePacket ripostePacket)
		{
			TestManager.Instance.OnInPacket(ripostePacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, ripostePacket.playerIndex);
			if (player == null || !player.active) {
				return;
			}

			if (ripostePacket.target < CharMgr.character.Length) {
				Character target = CharMgr.character[ripostePacket.target];
				if (target.exists && target.iteration == ripostePacket.iteration) {
					Character playerChar = player.GetCharacter();
					playerChar.networkLocDelta = new Vector2();
					playerChar.keys.Clear();

					PlayerPrompts.Riposte(player, target);
				}
			}
			else {
				LogError("ripostePacket.target out of range!" + ripostePacket.target, "");
				NetworkMgr.Instance.ConsiderLeaveLobby(5);
			}
		}

		/// <summary>
		/// Sends an arena entry to everyone in a lobby: entry point, arena index, boss character,
		/// monster and boss position.
		/// </summary>
		public static void OnGoToArena(Vector2 loc, int arenaIdx, Character boss)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				GoToArenaPacket arenaPacket = new GoToArenaPacket();
				arenaPacket.packetType = (byte)PacketType.GoToArena;
				arenaPacket.x = loc.X;
				arenaPacket.y = loc.Y;
				arenaPacket.arenaIdx = (byte)arenaIdx;
				arenaPacket.bossIdx = (ushort)boss.ID;
				arenaPacket.monsterIdx = (ushort)boss.monsterIdx;
				arenaPacket.bossX = boss.loc.X;
				arenaPacket.bossY = boss.loc.Y;
				NetworkMgr.Instance.WritePacket(arenaPacket, false);
			}

			// Lobby search is reset and matchmaking refreshed whether or not a lobby is active.
			NetworkMgr.Instance.ResetFindLobby(false);
			NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
		}

		/// <summary>
		/// Host only. An instance that can enter arenas checks the boss index and monster index,
		/// makes that character the arena's only boss, moves the main player into the arena and
		/// activates it. If the arena cannot be activated, it logs an error and leaves the lobby.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, GoToArenaPacket arenaPacket)
		{
			TestManager.Instance.OnInPacket(arenaPacket);

			if (sender.IsHost) {
				if (NetworkMgr.Instance.CanEnterArena()) {
					if (arenaPacket.bossIdx >= CharMgr.character.Length) {
						LogError("GoToArenaPacket bossIdx out of range!" + arenaPacket.bossIdx, "");
						NetworkMgr.Instance.LeaveLobby();
					} else if (arenaPacket.monsterIdx >= MonsterCatalog.monsterDef.Count) {
						LogError("GoToArenaPacket monsterIdx out of range!" + arenaPacket.monsterIdx, "");
						NetworkMgr.Instance.LeaveLobby();
					} else {
						GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaPacket.arenaIdx].boss = new List<int>() { arenaPacket.bossIdx };
						Character boss = CharMgr.character[arenaPacket.bossIdx];
						boss.boss = true;
						// The boss is re-initialised at the host's position only when it is
						// missing here or holds a different monster, so a boss already in sync
						// keeps its state.
						if (!boss.exists || boss.monsterIdx != arenaPacket.monsterIdx) {
							boss.Init(new Vector2(arenaPacket.bossX, arenaPacket.bossY), 0, MonsterCatalog.monsterDef[arenaPacket.monsterIdx].name, -1);
						}
						GameSessionMgr.gameSession.mapMgr.arenas.GoToArena(new Vector2(arenaPacket.x, arenaPacket.y), PlayerMgr.GetMainPlayer());
						if(!GameSessionMgr.gameSession.mapMgr.arenas.ActivateArena(arenaPacket.arenaIdx)) {
							LogError("GoToArenaPacket arenaIdx out of range!", arenaPacket.arenaIdx);
							NetworkMgr.Instance.LeaveLobby();
							return;
						}
					}
				} else {
					// An instance that cannot enter ends its mission instead, with success or
					// failure as SuccessOnEnterAreana decides.
					if (NetworkMgr.Instance.SuccessOnEnterAreana()) {
						NetworkMgr.Instance.ConsiderCompleteMission();
					} else {
						NetworkMgr.Instance.ConsiderFailMission();
					}
				}
			} else {
				LogError("GoToArenaPacket sent from non-Host!", "");
			}
		}

		/// <summary>
		/// The checkpoint position is shared with coop partners.
		/// </summary>
		public static void OnSetCheckpoint(Vector2 loc)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				SetCheckpoinPacket checkpointPacket = new SetCheckpoinPacket();
				checkpointPacket.packetType = (byte)PacketType.SetCheckpoint;
				checkpointPacket.x = loc.X;
				checkpointPacket.y = loc.Y;
				NetworkMgr.Instance.WriteCoopPacket(checkpointPacket, false);
			}
		}

		/// <summary>
		/// Accepted from the host or coop players; anything else is only logged.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, SetCheckpoinPacket checkpointPacket)
		{
			TestManager.Instance.OnInPacket(checkpointPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost || remotePlayerData.IsCoopPlayer()) {
				LogMessage("Set checkpoint packet (" + checkpointPacket.x + ", " + checkpointPacket.y + ")", false);
				GameSessionMgr.gameSession.SetCheckpoint(new Vector2(checkpointPacket.x, checkpointPacket.y));
			} else {
				LogError("SetCheckpoinPacket sent from non-Coop!", "");
			}
		}

		/// <summary>
		/// The host resets its own matchmaking cooldowns, and a remote coop client asks the host
		/// to. Other clients do nothing.
		/// </summary>
		public static void OnResetMatchMakingCooldowns()
		{
			if (NetworkMgr.Instance.IsHost()) {
				NetworkMgr.Instance.ResetMatchmakingCooldowns();
			}
			else if (NetworkMgr.Instance.IsRemoteCoopMode()) {
				ResetCooldownsPacket cooldownPacket = new ResetCooldownsPacket();
				cooldownPacket.packetType = (byte)PacketType.ResetCooldowns;
				NetworkMgr.Instance.WriteHostPacket(cooldownPacket);
			}
		}

		/// <summary>
		/// Only coop players may reset the host's cooldowns.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, ResetCooldownsPacket resetCooldownsPacket)
		{
			TestManager.Instance.OnInPacket(resetCooldownsPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.IsCoopPlayer()) {
				NetworkMgr.Instance.ResetMatchmakingCooldowns();
			} else {
				LogError("Non-coop player requested resetting cooldowns!", "");
			}
		}

		/// <summary>
		/// Broadcasts a new chaos gift. The gift type is encoded in flag bits: Good sets none, Evil
		/// sets 2 and Surprise sets 4. Any other type is logged and nothing is sent.
		/// </summary>
		public static void OnAddChaosGift(ChaosGift gift, int giftIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				AddChaosGiftPacket giftPacket = new AddChaosGiftPacket();
				giftPacket.packetType = (byte)PacketType.AddChaosGift;
				switch (gift.type) {
				case ChaosGiftType.Good:
					break;
				case ChaosGiftType.Evil:
					giftPacket.flags |= 2;
					break;
				case ChaosGiftType.Surprise:
					giftPacket.flags |= 4;
					break;
				default:
					LogError("Unsupported gift type!", (int)gift.type);
					return;
				}
				giftPacket.giftindex = (byte)giftIndex;
				giftPacket.giftx = gift.loc.X;
				giftPacket.gifty = gift.loc.Y;
				NetworkMgr.Instance.WritePacket(giftPacket, false);
			}
		}

		/// <summary>
		/// Only a ChaosEater sender can place gifts. The receiver reads bit 2 as Evil, otherwise
		/// Good, and passes bit 1 to AddGift as a 0 or 1 argument.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AddChaosGiftPacket addChaosGiftPacket)
		{
			TestManager.Instance.OnInPacket(addChaosGiftPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.faction == PlayerFactions.ChaosEater) {
				ChaosGiftType giftType = ChaosGiftType.Good;
				if ((addChaosGiftPacket.flags & 2) != 0) {
					giftType = ChaosGiftType.Evil;
				}
				GameSessionMgr.gameSession.chaosGiftMgr.AddGift(new Vector2(addChaosGiftPacket.giftx, addChaosGiftPacket.gifty), (addChaosGiftPacket.flags & 1) == 0 ? 0 : 1, giftType, addChaosGiftPacket.giftindex);
			} else {
				LogError("Non-chaos player added chaos gift!", "");
			}
		}

		/// <summary>
		/// Builds the shared part of a gift change packet with the same type bits as
		/// OnAddChaosGift. Here an unsupported type is logged, but the packet is still built and
		/// returned.
		/// </summary>
		static ChaosGiftChangedPacket CreateChaosGiftChangedPacket(ChaosGift gift, int giftIndex)
		{
			ChaosGiftChangedPacket giftPacket = new ChaosGiftChangedPacket();
			giftPacket.packetType = (byte)PacketType.ChaosGiftChanged;
			switch (gift.type) {
			case ChaosGiftType.Evil:
				giftPacket.flags |= 2;
				break;
			case ChaosGiftType.Surprise:
				giftPacket.flags |= 4;
				break;
			case ChaosGiftType.Good:
				break;
			default:
				LogError("CreateChaosGiftChangedPacket unsupported gift type: ", (int)gift.type);
				break;
			}
			giftPacket.giftindex = (byte)giftIndex;
			giftPacket.giftx = gift.loc.X;
			giftPacket.gifty = gift.loc.Y;
			return giftPacket;
		}

		/// <summary>
		/// A pickup carries the index of the player who picked the gift up.
		/// </summary>
		public static void OnPickupChaosGift(Player player, ChaosGift gift, int giftIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				ChaosGiftChangedPacket giftPacket = CreateChaosGiftChangedPacket(gift, giftIndex);
				giftPacket.playerIndex = (byte)player.ID;
				NetworkMgr.Instance.WritePacket(giftPacket, false);
			}
		}

		/// <summary>
		/// Flag bit 32 marks an expiry rather than a pickup.
		/// </summary>
		public static void OnExpireChaosGift(ChaosGift gift, int giftIndex)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				ChaosGiftChangedPacket giftPacket = CreateChaosGiftChangedPacket(gift, giftIndex);
				giftPacket.flags |= 32;
				NetworkMgr.Instance.WritePacket(giftPacket, false);
			}
		}

		/// <summary>
		/// Applied for active players of senders with no faction. The gift is first added at the
		/// packet's position, then expired (bit 32) or picked up by the sender's player.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, ChaosGiftChangedPacket pickupChaosGiftPacket)
		{
			TestManager.Instance.OnInPacket(pickupChaosGiftPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			Player player = NetworkMgr.Instance.GetRemotePlayer(sender, pickupChaosGiftPacket.playerIndex);
			if (player == null || !player.active) {
				return;
			}
			if (remotePlayerData.faction == PlayerFactions.None) {
				ChaosGiftType giftType = ChaosGiftType.Good;
				if ((pickupChaosGiftPacket.flags & 2) != 0) {
					giftType = ChaosGiftType.Evil;
				}

				GameSessionMgr.gameSession.chaosGiftMgr.AddGift(new Vector2(pickupChaosGiftPacket.giftx, pickupChaosGiftPacket.gifty), (pickupChaosGiftPacket.flags & 1) == 0 ? 0 : 1, giftType, pickupChaosGiftPacket.giftindex);
				if ((pickupChaosGiftPacket.flags & 32) != 0) {
					GameSessionMgr.gameSession.chaosGiftMgr.ExpireGift(pickupChaosGiftPacket.giftindex);
				} else {
					GameSessionMgr.gameSession.chaosGiftMgr.CharPickupGift(player.GetCharacter(), pickupChaosGiftPacket.giftindex);
					Player selfPlayer = PlayerMgr.GetMainPlayer();
					// The first pickup seen by a local ChaosEater gives it a token. With a Good
					// gift it also completes the mission once inquisitorKills reaches the
					// threshold, which is now 1 because chaosPresentReceived has just been set.
					if (NetworkMgr.Instance.ActingFaction == PlayerFactions.ChaosEater && !selfPlayer.faction.chaosPresentReceived) {
						selfPlayer.faction.chaosPresentReceived = true;
						selfPlayer.AddItem("token_chaos", 1, false);
						// complete mission if already killed enough
						if (giftType == ChaosGiftType.Good && selfPlayer.faction.inquisitorKills >= 2 - (selfPlayer.faction.chaosPresentReceived ? 1 : 0)) {
							NetworkMgr.Instance.ConsiderCompleteMission();
						}
					}
				}
			} else {
				LogError("Non-host or coop player picked up chaos gift!", "");
			}
		}

		/// <summary>
		/// Sends the current haze phase frame and mode.
		/// </summary>
		public static void OnHazeHuntChanged()
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				HazeHuntChangePacket hazeHuntPacket = new HazeHuntChangePacket();
				hazeHuntPacket.packetType = (byte)PacketType.HazeHuntChange;
				hazeHuntPacket.frame = GameSessionMgr.gameSession.HazePhaseFrame;
				hazeHuntPacket.mode = (byte)GameSessionMgr.gameSession.HazeMode;
				NetworkMgr.Instance.WritePacket(hazeHuntPacket, false);
			}
		}

		/// <summary>
		/// Host only. Mode bytes not defined in HazePhaseMode are logged and ignored; otherwise the
		/// local haze phase is set to the host's mode and frame.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, HazeHuntChangePacket hazeHuntChangedPacket)
		{
			TestManager.Instance.OnInPacket(hazeHuntChangedPacket);

			NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost) {
				GameSession.HazePhaseMode hazeMode = (GameSession.HazePhaseMode)hazeHuntChangedPacket.mode;
				if (Enum.IsDefined(hazeMode.GetType(), hazeMode)) {
					GameSessionMgr.gameSession.SetHazePhase(hazeMode, hazeHuntChangedPacket.frame);

					// A local BlueHeart player completes its mission when the mode is BlueHeart
					// and the frame is below 0.
					Player active = PlayerMgr.GetMainPlayer();
					// could be blueheart win condition
					if(active.faction.GetFaction() == PlayerFactions.BlueHeart && hazeMode == GameSession.HazePhaseMode.BlueHeart && hazeHuntChangedPacket.frame < 0) {
						NetworkMgr.Instance.ConsiderCompleteMission();
					}
				} else {
					LogError("Invalid HazePhaseMode", (int)hazeHuntChangedPacket.mode);
				}
			} else {
				LogError("Non-host sent haze hunt changed packet!", "");
			}
		}

		/// <summary>
		/// The host or a remote coop client sends a player's ability item bits. In any lobby, a
		/// present dawnlight ally also earns that player a token.
		/// </summary>
		public static void OnAbilityItemsChanged(Player player)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
					AbilityItemsPacket itemPacket = new AbilityItemsPacket();
					itemPacket.packetType = (byte)PacketType.AbilityItems;
					itemPacket.playerIndex = (byte)player.ID;
					itemPacket.abilityItemBits = player.equipment.abilityItemBits;
					NetworkMgr.Instance.WritePacket(itemPacket, false);
				}

				if (NetworkMgr.Instance.HasDawnlightAlly()) {
					player.AddItem("token_dawnlight", 1, false);
				}
			}
		}

		/// <summary>
		/// For host senders or senders with no faction: copies the ability bits to the sender's
		/// player copy when it is known. Then it applies the same per-faction outcome as a mission
		/// completion: no faction may get a dawnlight token, Dawnlight, Oathbound, Sheriff and
		/// ChaosEater complete, and Shroud and BlueHeart fail.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, AbilityItemsPacket abilityItemsPacket)
		{
			TestManager.Instance.OnInPacket(abilityItemsPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if(sender.IsHost || remotePlayerData.faction == PlayerFactions.None) {
				Player player = NetworkMgr.Instance.GetRemotePlayer(sender, abilityItemsPacket.playerIndex);
				if (player != null) {
					player.equipment.SetAbilityItemBits(abilityItemsPacket.abilityItemBits);
				}
					
				PlayerFactions selfFaction = PlayerMgr.GetMainPlayer().faction.GetFaction();
				switch(selfFaction) {
				case PlayerFactions.None:
					if(NetworkMgr.Instance.HasDawnlightAlly()) {
						PlayerMgr.GetMainPlayer().AddItem("token_dawnlight", 1, false);
					}
					break;
				case PlayerFactions.Dawnlight:
				case PlayerFactions.Oathbound:
				case PlayerFactions.Sheriff:
					NetworkMgr.Instance.ConsiderCompleteMission();
					break;
				case PlayerFactions.Shroud:
				case PlayerFactions.BlueHeart:
					NetworkMgr.Instance.ConsiderFailMission();
					break;
				case PlayerFactions.ChaosEater:
					NetworkMgr.Instance.ConsiderCompleteMission();
					break;
				}
			}
		}

		/// <summary>
		/// Recreates a host character locally from a CharacterAdd packet. An index below 7 or past
		/// the table, a map index past the level layer, or a mage slot of 4 or more ends the lobby
		/// session and returns false. A mapIndex below 0 means the character did not come from the
		/// level layer: it gets facing 0 and skips the map script and the existence settings below.
		/// </summary>
		static bool AddCharacter(int activeMission, byte iteration, byte upTier, byte mageInfo, ushort characterIndex, short mapIndex, ushort monsterIndex, float x, float y, byte flags)
		{
			// mageInfo packs two 4-bit values, each stored plus one so 0 means none: the low
			// nibble is the mage slot and the high nibble the mission target. Example: 0x23 gives
			// mage 2 and target 1, and 0 gives -1 for both.
			int mageIdx = (mageInfo & 0b1111) - 1; // 4 bits
			int missionTargetIdx = (mageInfo >> 4) - 1; // 4 bits

			if (characterIndex < 7 || characterIndex >= CharMgr.character.Length) {
				LogError("AddCharacter characterIndex is out of range!", characterIndex);
				NetworkMgr.Instance.LeaveLobby();
				return false;
			}
			if (mapIndex >= GameSessionMgr.gameSession.mapMgr.map.layer[ProjectMage.map.MapMgr.LAYER_LEVEL].seg.Length) {
				LogError("AddCharacter mapIndex is out of range!", mapIndex);
				NetworkMgr.Instance.LeaveLobby();
				return false;
			}
			if (mageIdx >= 4) {
				LogError("AddCharacter mageIndex is out of range!", mageIdx);
				NetworkMgr.Instance.LeaveLobby();
				return false;
			}
			
			Character character = CharMgr.character[characterIndex];;
			// Facing for a map character is 1 minus its segment's intFlag; for example, intFlag 1
			// gives facing 0.
			character.Init(new Vector2(x, y), mapIndex < 0 ? 0 : 1 - GameSessionMgr.gameSession.mapMgr.map.layer[ProjectMage.map.MapMgr.LAYER_LEVEL].seg[mapIndex].intFlag, MonsterCatalog.monsterDef[monsterIndex].name, -1);
			character.iteration = iteration;
			character.mapIdx = mapIndex;
			if(character.mapIdx >= 0) {
				// Bit 1 is the sender's activated flag, read here as checkpoint. It reaches the
				// map script as checkpoint and, negated, as the last argument. Monsters whose
				// definition flags contain 0 then play the checkpoint animation.
				bool checkpoint = (flags & 1) != 0;
				if (GameSessionMgr.gameSession.mapMgr.map.layer[ProjectMage.map.MapMgr.LAYER_LEVEL].seg[character.mapIdx].strFlag != null) {
					GameSessionMgr.gameSession.mapMgr.ProcessCharacterMapScript(character, MonsterCatalog.monsterDef[character.monsterIdx], GameSessionMgr.gameSession.mapMgr.map.layer[ProjectMage.map.MapMgr.LAYER_LEVEL].seg[character.mapIdx], activeMission, true, checkpoint, !checkpoint);
				}
				character.exists = true;
				character.removeIfNotVis = false;
				if (checkpoint) {
					if (MonsterCatalog.monsterDef[character.monsterIdx].flags != null) {
						if (MonsterCatalog.monsterDef[character.monsterIdx].flags.Contains(0)) {
							character.anim.SetAnim("checkpoint", false, true);
						}
					}
				}
			}

			// With a mage slot, the mage is tied to this character and its mission target set when
			// the target index fits the active mission's target list; an out-of-range target is
			// only logged.
			if (mageIdx >= 0) {
				character.mageIdx = mageIdx;
				GameSessionMgr.gameSession.mageMgr.mage[mageIdx].Activate(character.ID);
				GameSessionMgr.gameSession.mageMgr.mage[mageIdx].missionTargetIdx = missionTargetIdx;

				if (GameSessionMgr.gameSession.activeMission > -1) {
					Mission mission = MissionCatalog.mission[activeMission];
					if (missionTargetIdx >= 0 && missionTargetIdx < mission.target.Count) {
						GameSessionMgr.gameSession.mageMgr.SetMissionTarget(mission.target[missionTargetIdx], mageIdx);
					} else if(missionTargetIdx >= 0) {
						LogError("AddCharacter missionTargetIndex out of range!", missionTargetIdx);
					}
				}
			}
			else if (character.boss) {
				// this boss might be related to an arena stage
				GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(character);
			}
			return true;
		}

		/// <summary>
		/// Works out from monster type and current animation whether an interactable has already
		/// fired, for the activated bit of CharacterAdd. Chests and switches count once they have
		/// left their resting animation. Ziplines count when activated, or when definition flag 0
		/// is set and the animation is not switch. Type 5 counts with definition flag 1 or 2 while
		/// character.flag is null. Every other type counts as not activated.
		/// </summary>
		static bool GetIsCharacterActivated(Character character)
		{
			bool activated = false;
			MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
			switch (monsterDef.type) {
				case 2:		// chest
					if (character.anim.animName != "chest") {
						activated = true;
					}
					break;
				case 3:		// switch
				case 4:
					if (character.anim.animName != "switch") {
						activated = true;
					}
					break;
				case 7:		// zipline
					if ((monsterDef.flags.Contains(0) && character.anim.animName != "switch") || character.anim.animName == "activated") {
						activated = true;
					}
					break;
				case 5:
					if (monsterDef.flags.Contains(1) || monsterDef.flags.Contains(2)) {
						if (character.flag == null) {
							activated = true;
						}
					}
					break;
			}
			return activated;
		}
		
		// updated in server event loop
		public static void OnCharacterAdd(Character character, INetworkPlayer target = null)
		{
			// Host-only send of a character's full creation data to one target, or with target
			// null. missionIdx carries the active mission, so receivers can check it and resolve
			// mage targets.
			if(NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				CharacterAddPacket addPacket = new CharacterAddPacket();;
				addPacket.packetType = (byte)PacketType.CharacterAdd;
				addPacket.iteration = character.iteration;
				addPacket.upTier = (byte)character.upTier;
				addPacket.missionIdx = (short)GameSessionMgr.gameSession.activeMission;
				// Example: mageIdx 2 with missionTargetIdx 1 gives 3 | (2 << 4) = 0x23; no mage
				// gives 0.
				addPacket.mageInfo = (byte)(character.mageIdx + 1); // 4 bits
				if (character.mageIdx >= 0 && GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx].missionTargetIdx >= 0) {
					addPacket.mageInfo |= (byte)((GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx].missionTargetIdx + 1) << 4); // 4 bits
				}
				addPacket.characterIndex = (ushort)character.ID;
				addPacket.mapIndex = (short)character.mapIdx;
				addPacket.monsterIndex = (ushort)character.monsterIdx;
				addPacket.x = character.loc.X;
				addPacket.y = character.loc.Y;
				bool activated = GetIsCharacterActivated(character);
				addPacket.flags |= activated ? (byte)1 : (byte)0;
				WritePacket(target, addPacket);
			}
		}

		/// <summary>
		/// Only the host may add characters. A missionIdx of -1, the home hub, skips the catalog
		/// check; any other value must be a valid mission, or the sender is treated as sending a
		/// bad packet.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterAddPacket characterAddPacket)
		{
			// do not allow remote packets to add character
			if (sender.IsHost) {
				if (characterAddPacket.missionIdx == -1 || CheckMissionIdx(sender, characterAddPacket.missionIdx)) {
					AddCharacter(characterAddPacket.missionIdx, characterAddPacket.iteration, characterAddPacket.upTier, characterAddPacket.mageInfo, characterAddPacket.characterIndex, characterAddPacket.mapIndex, characterAddPacket.monsterIndex, characterAddPacket.x, characterAddPacket.y, characterAddPacket.flags);
				}
			}
		}
		
		// updated in server event loop
		public static void OnCharacterRemove(int index)
		{
			// Host only. Clients receiving it clear exists on indices 7 and up.
			if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				CharacterRemovePacket removePacket = new CharacterRemovePacket();;
				removePacket.packetType = (byte)PacketType.CharacterRemove;
				removePacket.characterIndex = (ushort)index;
				NetworkMgr.Instance.WritePacket(removePacket, false);
			}
		}

		/// <summary>
		/// Only host packets count. An index from 7 up to the table length stops existing, and
		/// anything else logs an error and leaves the lobby.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, CharacterRemovePacket characterRemovePacket)
		{
			// do not allow remote packets to remove charcters
			if (sender.IsHost) {
				if (characterRemovePacket.characterIndex >= 7 && characterRemovePacket.characterIndex < CharMgr.character.Length) {
					CharMgr.character[characterRemovePacket.characterIndex].exists = false;
				} else {
					LogError("CharacterRemovePacket.characterIndex is out of range!", characterRemovePacket.characterIndex);
					NetworkMgr.Instance.LeaveLobby();
				}
			}
		}

		/// <summary>
		/// Restock at a position and facing (bit 1), sent by the host or a remote coop client.
		/// </summary>
		public static void OnPlayerRestock(Vector2 loc, int face)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
					RestockPacket restockPacket = new RestockPacket();
					restockPacket.packetType = (byte)PacketType.Restock;
					restockPacket.flags |= face == 1 ? (byte)1 : (byte)0;
					restockPacket.x = loc.X;
					restockPacket.y = loc.Y;

					NetworkMgr.Instance.WritePacket(restockPacket, false);
				}
			}
		}

		static void OnPacket(INetworkPlayer sender, RestockPacket restockPacket)
		{
			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			// only the host or coop players may restock us
			bool canRestock = sender.IsHost || remotePlayerData.faction == PlayerFactions.None;
			// clients of another faction only restock as an active dawnlight ally
			if (canRestock && !NetworkMgr.Instance.IsHost()) {
				// A client on a faction mission accepts only as Dawnlight, and only while no
				// completion, failure, obliteration or leave countdown is running and its player
				// is alive. Clients with no faction, and the host, skip this check.
				PlayerFactions selfFaction = PlayerMgr.GetMainPlayer().faction.GetFaction();
				if (selfFaction != PlayerFactions.None) {
					canRestock = selfFaction == PlayerFactions.Dawnlight && NetworkMgr.Instance.MissionCompletedFrame <= 0 && NetworkMgr.Instance.MissionFailedFrame <= 0 && NetworkMgr.Instance.ObliteratedFrame <= 0 && NetworkMgr.Instance.LeaveLobbyFrame <= 0 && PlayerMgr.GetMainPlayer().GetCharacter().dyingFrame <= 0;
				}
			}
			if (canRestock) {
				Character character = PlayerMgr.GetMainPlayer().GetCharacter();
				LevelCheckpoint.Restock(new Vector2(restockPacket.x, restockPacket.y), ((restockPacket.flags & 1) == 0) ? 0 : 1, true);
			}
		}
		
		/// <summary>
		/// Tells others that a target's grapple frame was triggered; the iteration guards against a
		/// reused slot.
		/// </summary>
		internal static void OnTriggerGrappleFrame(Character targ)
		{
			if(NetworkMgr.Instance.IsInLobby()) {
				TriggerGrappleFramePacket grapplePacket = new TriggerGrappleFramePacket();
				grapplePacket.packetType = (byte)PacketType.TriggerGrappleFrame;
				grapplePacket.iteration = targ.iteration;
				grapplePacket.characterIndex = (ushort)targ.ID;
				NetworkMgr.Instance.WritePacket(grapplePacket, false);
			}
		}
		
		/// <summary>
		/// Host only. The target must exist with the same iteration, and its monster must allow
		/// grapple attacks; otherwise the packet is only logged. An out-of-range index logs an
		/// error and leaves the lobby.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, TriggerGrappleFramePacket grapplePacket)
		{
			NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost) {
				if (CharMgr.character.Length > grapplePacket.characterIndex) {
					Character targ = CharMgr.character[grapplePacket.characterIndex];
					if (targ.exists && targ.iteration == grapplePacket.iteration) {
						if(MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.canGrappleAtk) {
							HitManager.TriggerGrappleFrame(targ);
						} else {
							LogError("TriggerGrappleFrame canGrappleAtk is false for target!", "");
						}
					} else {
						LogError("TriggerGrappleFrame wrong character iteration!", "");
					}
				} else {
					LogError("TriggerGrappleFramePacket characterIndex is out of range!", grapplePacket.characterIndex);
					NetworkMgr.Instance.LeaveLobby();
				}
			}
		}

		public static void OnPlayerGrappleAttack(Player player, Vector2 loc, int targetIdx)
		{
			if(NetworkMgr.Instance.IsInLobby()) {
				PlayerGrappleAttackPacket grapplePacket = new PlayerGrappleAttackPacket();
				grapplePacket.packetType = (byte)PacketType.PlayerGrappleAttack;
				Character playerChar = player.GetCharacter();
				// local coop player character index needs to be set from client perspective
				grapplePacket.playerCharIndex = NetworkMgr.Instance.IsHost() ? (ushort)playerChar.ID : (ushort)player.ID;
				Character target = CharMgr.character[targetIdx];
				grapplePacket.playerX = playerChar.loc.X;
				grapplePacket.playerY = playerChar.loc.Y;
				grapplePacket.targetX = loc.X;
				grapplePacket.targetY = loc.Y;
				grapplePacket.flags |= playerChar.face == 1 ? (byte)1 : (byte)0;
				
				grapplePacket.targetIndex = (ushort)targetIdx;
				grapplePacket.iteration = target.iteration;

				// The host broadcasts, and a client sends only to the host, which checks the
				// packet and rebroadcasts it with its own character index.
				if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.WritePacket(grapplePacket, false);
				}
				else {
					NetworkMgr.Instance.WriteHostPacket(grapplePacket);
				}
			}
		}
		
		/// <summary>
		/// Handles both directions. From the host, playerCharIndex is a character index, accepted
		/// below 7, and that player character is snapped into place and starts its grapple attack.
		/// On the host, a client's packet counts only while the target is stunned (grappleStunFrame
		/// above 0). The client's player is snapped, started, set to ignore network updates until
		/// idle, and the packet is rebroadcast. A client receiving a packet from another client
		/// only logs it.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerGrappleAttackPacket grapplePacket)
		{
			TestManager.Instance.OnInPacket(grapplePacket);

			if (grapplePacket.targetIndex < 320) {
				Character target = CharMgr.character[grapplePacket.targetIndex];
				if(target.exists && target.iteration == grapplePacket.iteration) {
					// host forwarded a grapple attack
					if (sender.IsHost) {
						if (grapplePacket.playerCharIndex < 7) {
							Character playerChar = CharMgr.character[grapplePacket.playerCharIndex];
							if (playerChar.exists && playerChar.IsPlayer()) {
								playerChar.loc = new Vector2(grapplePacket.playerX, grapplePacket.playerY);
								playerChar.face = ((grapplePacket.flags & 1) == 0) ? 0 : 1;
								playerChar.updateAnim.StartGrappleAtk(new Vector2(grapplePacket.targetX, grapplePacket.targetY), grapplePacket.targetIndex);
							}
						}
					}
					// host receives packets from clients to reduce number of broadcasts
					else if (NetworkMgr.Instance.IsHost()) {
						// host just has to sanity check the grapple atk stun frame
						if (target.update.grappleStunFrame > 0) {
							Player player = NetworkMgr.Instance.GetRemotePlayer(sender, grapplePacket.playerCharIndex);
							if(player == null || !player.active) {
								return;
							}

							Character playerChar = player.GetCharacter();
							if (playerChar.exists && playerChar.IsPlayer()) {
								playerChar.loc = new Vector2(grapplePacket.playerX, grapplePacket.playerY);
								playerChar.face = ((grapplePacket.flags & 1) == 0) ? 0 : 1;
								playerChar.updateAnim.StartGrappleAtk(new Vector2(grapplePacket.targetX, grapplePacket.targetY), grapplePacket.targetIndex);
								playerChar.ignoreNetworkUpdatesUntilIdle = true;
								
								// change to idx on host to broadcast
								grapplePacket.playerCharIndex = (ushort)playerChar.ID;
								NetworkMgr.Instance.WritePacket(grapplePacket, false);
							}
						}
					} else {
						LogError("Invalid PlayerGrappleAttackPacket sent to/from non-Host.", sender.DisplayName);
					}
				}
			}
		}

		/// <summary>
		/// Requests or confirms a boss form change. bossIdx is the current character; newIdx and
		/// iteration describe the created boss and stay 0 when bossChar is null. The host
		/// broadcasts, and a client sends to the host.
		/// </summary>
		public static void OnTryBossForm(Player player, int otherIdx, Character bossChar)
		{
			TryBossFormPacket formPacket = new TryBossFormPacket();
			formPacket.packetType = (byte)PacketType.TryBossForm;
			formPacket.bossIdx = (ushort)otherIdx;
			if (bossChar != null) {
				formPacket.newIdx = (ushort)bossChar.ID;
				formPacket.iteration = bossChar.iteration;
			}
			formPacket.playerCharIdx = (byte)player.GetCharacter().ID;

			if (NetworkMgr.Instance.IsHost()) {
				NetworkMgr.Instance.WritePacket(formPacket, false);
			}
			else {
				NetworkMgr.Instance.WriteHostPacket(formPacket);
			}
		}

		/// <summary>
		/// bossIdx must lie from 7 to 319 and playerCharIdx below 7; otherwise the session ends.
		/// From the host, the change is applied with the host's new index and iteration. On the
		/// host, a coop client's request makes the host run TryBossForm itself with -1. If a boss
		/// results, it broadcasts the outcome, so every player, the requester included, applies the
		/// host's version.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, TryBossFormPacket bossFormPacket)
		{
			TestManager.Instance.OnInPacket(bossFormPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (bossFormPacket.bossIdx >= 7 && bossFormPacket.bossIdx < 320) {
				if (bossFormPacket.playerCharIdx < 7) {
					if (sender.IsHost) {
						Character playerCharacter = CharMgr.character[bossFormPacket.playerCharIdx];
						if (playerCharacter.exists && playerCharacter.playerIdx >= 0) {
							PlayerDialog.TryBossForm(playerCharacter.GetPlayer(), bossFormPacket.bossIdx, bossFormPacket.newIdx, bossFormPacket.iteration);
						} else {
							LogError("TryBossFormPacket playerCharIdx points to inactive player!", playerCharacter.playerIdx);
							NetworkMgr.Instance.LeaveLobby();
						}
					}
					else if (NetworkMgr.Instance.IsHost() && remotePlayerData.IsCoopPlayer()) {
						Character playerCharacter = CharMgr.character[bossFormPacket.playerCharIdx];
						if (playerCharacter.exists && playerCharacter.playerIdx >= 0) {
							Player player = playerCharacter.GetPlayer();
							// remote player requested the boss form - make boss here
							Character bossChar = PlayerDialog.TryBossForm(player, bossFormPacket.bossIdx, -1, 0);
							if (bossChar != null) {
								OnTryBossForm(player, bossFormPacket.bossIdx, bossChar);
							}
						} else {
							LogError("TryBossFormPacket playerCharIdx points to inactive player!", playerCharacter.playerIdx);
							NetworkMgr.Instance.LeaveLobby();
						}
					}
				} else {
					LogError("TryBossFormPacket playerCharIdx is out of range!", bossFormPacket.playerCharIdx);
					NetworkMgr.Instance.LeaveLobby();
				}
			} else {
				LogError("TryBossFormPacket bossIdx is out of range!", bossFormPacket.bossIdx);
				NetworkMgr.Instance.LeaveLobby();
			}
		}

		/// <summary>
		/// Marks the end of the game. In a lobby, packets are ignored from now until leaving. In
		/// remote coop, the ending and the other character's index are also sent to coop partners,
		/// with true as WriteCoopPacket's second argument.
		/// </summary>
		public static void OnGameEnd(int ending, Character other)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				// no one gets any more network events after this since we're leaving the game
				NetworkMgr.Instance.IgnorePacketUntilLeave = true;
				// send final events to coop players for story correctness
				if (NetworkMgr.Instance.IsRemoteCoopMode()) {
					GameEndPacket gameEndPacket = new GameEndPacket();
					gameEndPacket.packetType = (byte)PacketType.GameEnd;
					gameEndPacket.ending = (byte)ending;
					gameEndPacket.target = (ushort)other.ID;

					NetworkMgr.Instance.WriteCoopPacket(gameEndPacket, true);

					NetworkMgr.Instance.IgnorePacketUntilLeave = true;
				}
			}
		}

		/// <summary>
		/// Accepted from the host or senders with no faction, in remote coop only. It stops packet
		/// processing and plays the same ending for the local coop player with the given character.
		/// Endings 0 and 1 are known; any other value logs an error and leaves the lobby.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, GameEndPacket gameEndPacket)
		{
			TestManager.Instance.OnInPacket(gameEndPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (sender.IsHost || remotePlayerData.faction == PlayerFactions.None) {
				if (NetworkMgr.Instance.IsRemoteCoopMode()) {
					Player active = PlayerMgr.GetLocalOrRemoteCoopPlayer();
					NetworkMgr.Instance.IgnorePacketUntilLeave = true;
					switch (gameEndPacket.ending) {
						case 0:
							// divine god climb
							LevelSideChoice.DivineClimb(active, CharMgr.character[gameEndPacket.target]);
							break;
						case 1:
							// divine god devours you
							LevelSideChoice.DivineDevour(active, CharMgr.character[gameEndPacket.target]);
							break;
						default:
							LogError("GameEndPacket unknown ending!", "");
							NetworkMgr.Instance.LeaveLobby();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Scratch buffer shared by all anti-cheat messages and overwritten by each one. Its
		/// 256-byte length is the largest payload accepted.
		/// </summary>
		static byte[] antiCheatBuffer = new byte[256];
		/// <summary>
		/// Copies an anti-cheat payload from the packet's unmanaged buffer into antiCheatBuffer and
		/// passes it, with its size, to the platform layer along with the sender's id. An oversized
		/// payload is a bad packet; a zero-size payload is only logged.
		/// </summary>
		static unsafe void OnPacket(INetworkPlayer sender, AntiCheatMessagePacket antiCheatPacket)
		{
			TestManager.Instance.OnInPacket(antiCheatPacket);

			if (antiCheatPacket.bufferSize > antiCheatBuffer.Length) {
				LogError("AntiCheatMessagePacket bufferSize out of range: ", antiCheatPacket.bufferSize.ToString());
				if (NetworkMgr.Instance.IsHost()) {
					NetworkMgr.Instance.KickPlayer(sender, Networking.KickPlayerPacket.KICK_REASON_BADPACKET);
				}
				else if (sender.IsHost) {
					NetworkMgr.Instance.LeaveLobby();
				}
			} else if (antiCheatPacket.bufferSize > 0) {
				Marshal.Copy((IntPtr)antiCheatPacket.buffer, antiCheatBuffer, 0, (int)antiCheatPacket.bufferSize);
				PlatformMgr.Instance.OnAntiCheatMessageFromPlayer(sender.UnqiueId, antiCheatBuffer, antiCheatPacket.bufferSize);
			} else {
				LogError("AntiCheatMessagePacket with a size of 0!", "");
			}
		}

		/// <summary>
		/// The host or a remote coop client mirrors dialog item gifts to coop partners.
		/// </summary>
		public static void OnDialogGiveItem(int itemIdx, int count)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
					DialogGiveItemPacket itemPacket = new DialogGiveItemPacket();
					itemPacket.packetType = (byte)PacketType.DialogGiveItem;
					itemPacket.count = count;
					itemPacket.itemIdx = itemIdx;
					NetworkMgr.Instance.WriteCoopPacket(itemPacket, false);
				}
			}
		}

		/// <summary>
		/// Applied only for coop senders in remote coop. An item index outside the loot catalog is
		/// logged.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, DialogGiveItemPacket giveItemPacket)
		{
			TestManager.Instance.OnInPacket(giveItemPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.IsCoopPlayer() && NetworkMgr.Instance.IsRemoteCoopMode()) {
				if (giveItemPacket.itemIdx < LootCatalog.lootDef.Count && giveItemPacket.itemIdx > -1) {
					// don't give another copy of an item we already have
					if (PlayerMgr.GetMainPlayer().flags.IsCurrentNG()) {
						// An item is added only when the main player passes IsCurrentNG and does
						// not already hold it, so a repeated gift does not duplicate it.
						if (PlayerMgr.GetMainPlayer().equipment.GetItemIdx(giveItemPacket.itemIdx, true) > -1) {
							LogMessage("DialogGiveItemPacket was for an item we already have " + giveItemPacket.itemIdx, false);
							return;
						}
						PlayerMgr.GetMainPlayer().AddItem(giveItemPacket.itemIdx, giveItemPacket.count);
					}
				} else {
					LogError("DialogGiveItemPacket itemIdx out of range!", giveItemPacket.itemIdx);
				}
			}
		}

		/// <summary>
		/// Shares the current dialog line: NPC character index, dialog node and line index. A
		/// negative node or character index closes the dialog on the receiver.
		/// </summary>
		public static void OnDialogText(int otherIdx, int nodeIdx, int talkLineIdx)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
					DialogTextPacket dialogPacket = new DialogTextPacket();
					dialogPacket.packetType = (byte)PacketType.DialogText;
					dialogPacket.otherIdx = otherIdx;
					dialogPacket.nodeIdx = nodeIdx;
					dialogPacket.talkLineIdx = talkLineIdx;
					NetworkMgr.Instance.WriteCoopPacket(dialogPacket, false);
				}
			}
		}

		/// <summary>
		/// Mirrors a coop partner's dialog onto the local copy of that partner's player. The other
		/// index must lie from 7 to 314 and be an NPC, and the node must exist in its dialog. The
		/// line is then shown in the dialog menu level if it exists in the current language, and
		/// the level is activated when needed. A bad line index alone is ignored without closing
		/// the dialog; other failures log an error and close it.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, DialogTextPacket dialogPacket)
		{
			TestManager.Instance.OnInPacket(dialogPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.IsCoopPlayer() && NetworkMgr.Instance.IsRemoteCoopMode()) {
				Player player = PlayerMgr.player[remotePlayerData.playerId];
				bool terminateDialog = false;
				if (dialogPacket.nodeIdx < 0 || dialogPacket.otherIdx < 0) {
					terminateDialog = true;
				} else if (dialogPacket.otherIdx >= 7 && dialogPacket.otherIdx < 315) {
					Character other = CharMgr.character[dialogPacket.otherIdx];
					if (other.npcIdx > -1) {
						NPCDialog dialogDef = DialogMgr.npcDialog[other.npcIdx];
						if (dialogPacket.nodeIdx < dialogDef.nodes.Count) {
							string[] text = dialogDef.nodes[dialogPacket.nodeIdx].text[Game1.language].text;
							if (dialogPacket.talkLineIdx > -1 && dialogPacket.talkLineIdx < text.Length) {
								player.dialog.otherIdx = dialogPacket.otherIdx;
								player.dialog.nodeIdx = dialogPacket.nodeIdx;
								player.dialog.talkLineIdx = dialogPacket.talkLineIdx;
								player.dialog.active = true;
								LevelDialog dialogLvl = (LevelDialog)player.menu.GetLevelByScreen(7);
								if (!dialogLvl.IsActive()) {
									dialogLvl.Activate();
								}
								dialogLvl.SetText(text[dialogPacket.talkLineIdx], other);
							}
						} else {
							LogError("DialogTextPacket dialogPacket.nodeIdx out of range!", dialogPacket.otherIdx);
							terminateDialog = true;
						}
					} else {
						LogError("DialogTextPacket otherIdx is for a non-NPC!", dialogPacket.otherIdx);
						terminateDialog = true;
					}
				} else {
					LogError("DialogTextPacket otherIdx out of range!", dialogPacket.otherIdx);
					terminateDialog = true;
				}

				if (terminateDialog) {
					player.dialog.KillDialog();
					player.menu.GetLevelByScreen(7).Deactivate();
				}
			}
		}

		/// <summary>
		/// Starts or ends a coop duel, sent as state 1 or 0.
		/// </summary>
		public static void OnPlayerDuel(bool start)
		{
			if (NetworkMgr.Instance.IsInLobby()) {
				if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
					PlayerDuelPacket duelPacket = new PlayerDuelPacket();
					duelPacket.packetType = (byte)PacketType.PlayerDuel;
					duelPacket.state = start ? (byte)1 : (byte)0;
					NetworkMgr.Instance.WriteCoopPacket(duelPacket, false);
				}
			}
		}

		/// <summary>
		/// Remote coop partners turn PvP on only for state 1; any other value turns it off.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, PlayerDuelPacket duelPacket)
		{
			TestManager.Instance.OnInPacket(duelPacket);

			NetworkMgr.RemotePlayerData remotePlayerData = NetworkMgr.Instance.GetRemotePlayerData(sender);
			if (remotePlayerData.IsCoopPlayer() && NetworkMgr.Instance.IsRemoteCoopMode()) {
				GameSessionMgr.gameSession.pvpMode = duelPacket.state == 1;
			}
		}

		/// <summary>
		/// Host only: each remote player gets its own packet, with an index counting from 1 in the
		/// order of the remote player table. Example: three remote players get 1, 2 and 3.
		/// </summary>
		public static void OnStartColosseum()
		{
			if (NetworkMgr.Instance.IsInLobby() && NetworkMgr.Instance.IsHost()) {
				int i = 0;
				Dictionary<INetworkPlayer, NetworkMgr.RemotePlayerData>.Enumerator playerDataEnum = NetworkMgr.Instance.RemotePlayers.GetEnumerator();
				while(playerDataEnum.MoveNext()) {
					i++;
					StartColesseumPacket startColPacket = new StartColesseumPacket();
					startColPacket.packetType = (byte)PacketType.StartColosseum;
					startColPacket.index = (byte)i;
					NetworkMgr.Instance.WritePacket(playerDataEnum.Current.Key, startColPacket, false);
				}
			}
		}

		/// <summary>
		/// Only the host can start the colosseum; its index is passed to PrepareToStart.
		/// </summary>
		static void OnPacket(INetworkPlayer sender, StartColesseumPacket startColesseumPacket)
		{
			TestManager.Instance.OnInPacket(startColesseumPacket);

			if (sender.IsHost) {
				ColosseumMgr.PrepareToStart(startColesseumPacket.index);
			}
		}
	}
}
