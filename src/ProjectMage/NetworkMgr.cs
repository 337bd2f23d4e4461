/*
 * Runs the game's online session layer as one shared instance. It drives lobby creation,
 * matchmaking and joins through a network implementation and a matchmaker, answers their
 * callbacks, and carries game state between local and remote players. Each Update tick, limited to
 * about 90 per second, pumps both layers and counts down cooldowns and timeouts. While in a lobby
 * it also writes player and character update packets into channel send buffers and flushes them to
 * peers. Incoming datagrams go through OnPacketReceived, which applies update-channel packets to
 * characters itself and hands all other packets to NetworkEvents. A create, find or join that may
 * fail or must wait is kept as one queued action, which the login, leave and match callbacks
 * start, retry or drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NetworkingCommon;

using Common;
using SimpleJSON;

using Bestiary.monsters;

using ProjectMage.CommonMonoGame.extension;
using ProjectMage.Networking;
using ProjectMage.character;
using ProjectMage.character.def;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.gamestate.mage;
using ProjectMage.gamestate.messageposts;
using ProjectMage.gamestate.outro;
using ProjectMage.hud;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.missions;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using ProjectMage.Testing;
using ProjectMage.sfx;
using ProjectMage.storage;
using NetworkingPlayFab;

namespace ProjectMage
{
    /// <summary>
    /// Receives the implementation's callbacks (login, config, lobby join and leave, find results,
    /// packets) and keeps RemotePlayers, the map from each connected peer to the Player slots,
    /// faction and send buffer that stand for it.
    /// </summary>
    public class NetworkMgr : INetworkMgrCallback
    {
        /// <summary>
        /// The single shared instance; the nested action classes and SendBuffer reach back into the
        /// manager through this field rather than holding a reference.
        /// </summary>
        public static NetworkMgr Instance = new NetworkMgr();

        /// <summary>
        /// Static field initializers run in textual order, so Instance is already built when it is
        /// handed to the matchmaker here; placing these lines above Instance would pass null to the
        /// constructors.
        /// </summary>
        private static MatchmakingMgr matchmakingMgr = new MatchmakingMgrPlayFab(Instance);
        /// <summary>
        /// The network implementation is given the matchmaker as well, so matchmakingMgr has to be
        /// initialized on the line before this one.
        /// </summary>
        private static INetworkMgrImpl networkMgrImpl = new NetworkMgrPlayFab(Instance, matchmakingMgr);
        private static RemoteConfigMgr remoteConfigMgr = new RemoteConfigMgrPlayFab(Instance);

        /// <summary>
        /// Members go from narrowest to widest. UpdateMatchPlatforms compares settings with &gt;=,
        /// so reordering them changes which platform tags get advertised.
        /// </summary>
        public enum MatchPlatforms
        {
            LocalPlatformOnly,
            ConsoleOnly,
            Everyone,
        }

        /// <summary>
        /// Sent as the HOPPER matchmaking attribute. UpdateLobbyAndMatchmaking appends "j" to it
        /// when Jail is set, so a jailed host advertises a different value from a normal one.
        /// </summary>
        private string hopper = "DEV_2.0.0.0";

        private enum NetworkActionType
        {
            None,
            CreateLobby,
            FindLobby,
            JoinLobby
        }

        /// <summary>
        /// Base for a lobby operation held in queuedNetworkAction so it can be started again later.
        /// Start counts the attempt and subclasses then make the real call on Instance. Retry
        /// timing uses totalAttempts as an index into timeBetweenAttempts, which makes that list's
        /// length the attempt limit.
        /// </summary>
        private class NetworkAction
        {
            public NetworkActionType Type;

            /// <summary>
            /// ShouldRetryNow refuses while this is set, and Start sets it again for each attempt.
            /// </summary>
            private bool isCurrentlyTrying = true;
            private int totalAttempts;
            private DateTime lastAttemptTime;

            /// <summary>
            /// Shared by every action instance. The entry at index totalAttempts is the wait before
            /// that attempt may run, and the list count caps the number of attempts.
            /// </summary>
            private static List<TimeSpan> timeBetweenAttempts = new List<TimeSpan>();

            private int maxAttempts => timeBetweenAttempts.Count;

            /// <summary>
            /// All three tests must pass: not mid-attempt, attempts remaining, and the wait for the
            /// current attempt count has elapsed since OnQueueRetry stamped lastAttemptTime. The
            /// count test comes before the indexer, so the list is never read past its end.
            /// </summary>
            public bool ShouldRetryNow()
            {
                return !isCurrentlyTrying && totalAttempts < timeBetweenAttempts.Count && DateTime.Now - lastAttemptTime >= timeBetweenAttempts[totalAttempts];
            }

            /// <summary>
            /// Subclasses call this before their lobby call, so totalAttempts already includes the
            /// attempt in progress when a failure callback later calls OnQueueRetry.
            /// </summary>
            public virtual void Start()
            {
                isCurrentlyTrying = true;
                totalAttempts++;
            }

            /// <summary>
            /// Called from the failure callbacks. When attempts remain it stamps the time that
            /// ShouldRetryNow measures from and returns true. False tells the caller to stop, clear
            /// the queue and run its exhausted handler.
            /// </summary>
            public bool OnQueueRetry()
            {
                if (totalAttempts < timeBetweenAttempts.Count)
                {
                    lastAttemptTime = DateTime.Now;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps the create arguments so the same request can be issued again after login, after
        /// leaving a lobby, or on a retry. Passcode is not passed to the implementation directly;
        /// OnLobbyJoinComplete applies it through UpdateLobby once hosting starts.
        /// </summary>
        private class CreateLobbyNetworkAction : NetworkAction
        {
            public uint MaxPlayers;
            public LobbyJoinability Joinability;
            public string Passcode;

            public CreateLobbyNetworkAction(uint maxPlayers, LobbyJoinability joinability, string passcode)
            {
                Type = NetworkActionType.CreateLobby;
                MaxPlayers = maxPlayers;
                Joinability = joinability;
                Passcode = passcode;
            }

            public override void Start()
            {
                base.Start();
                // CreateLobby finds this object already queued with type CreateLobby and keeps it
                // rather than replacing it, so the attempt count carries over between tries.
                Instance.CreateLobby(MaxPlayers, Joinability, Passcode);
            }
        }

        /// <summary>
        /// Start goes through FindLobby, which finds this action already queued with type FindLobby
        /// and keeps it, so repeated starts do not pile up new actions.
        /// </summary>
        private class FindLobbyNetworkAction : NetworkAction
        {
            public PlayerFactions PlayerFaction;
            public string Passcode;
            public bool IsArena;

            public FindLobbyNetworkAction(PlayerFactions playerFaction, string passcode, bool isArena = false)
            {
                Type = NetworkActionType.FindLobby;
                PlayerFaction = playerFaction;
                Passcode = passcode;
                IsArena = isArena;
            }

            public override void Start()
            {
                base.Start();
                Instance.FindLobby(PlayerFaction, Passcode);
            }
        }

        /// <summary>
        /// Queued by OnFindLobbyComplete when a lobby is found while this client is still in
        /// another one. OnLobbyLeaveComplete starts it once the leave finishes, and JoinLobby then
        /// clears it from the queue before joining.
        /// </summary>
        private class JoinLobbyNetworkAction : NetworkAction
        {
            public PlayerFactions PlayerFaction;
            public string LobbyId;
            public string HostId;
            public string HostDisplayName;

            public JoinLobbyNetworkAction(PlayerFactions playerFaction, string lobbyId, string hostId, string hostDisplayName)
            {
                Type = NetworkActionType.JoinLobby;
                PlayerFaction = playerFaction;
                LobbyId = lobbyId;
                HostId = hostId;
                HostDisplayName = hostDisplayName;
            }

            public override void Start()
            {
                base.Start();
                Instance.JoinLobby(LobbyId, HostId, PlayerFaction, HostDisplayName);
            }
        }

        /// <summary>
        /// Character slot the host gave this client: CreateLobby resets it to 0 and UpdateHostData
        /// sets it from the HostAcceptPacket.
        /// </summary>
        public int AssignedCharIdx { get; set; }
        /// <summary>
        /// Faction this client plays under in another player's world; None is used for co-op and
        /// hosting. It takes FindingLobbyAsFaction when a lobby is found, goes back to None after
        /// most leaves, and is what the Can* permission checks switch on.
        /// </summary>
        public PlayerFactions ActingFaction { get; set; }

        /// <summary>
        /// Round-robin index into RemotePlayers that picks which peer receives character updates on
        /// the current tick.
        /// </summary>
        public int updateSendCount;
        /// <summary>
        /// Sequence number written into every outgoing datagram. It is pre-incremented on each
        /// buffer read and shared by all buffers, peers and channels, so it wraps from 65535 back
        /// to 0.
        /// </summary>
        private ushort lastOutgoingNetworkUpdate;

        /// <summary>
        /// Two countdown slots, one for each invader that a cooldown can block.
        /// GetInvasionCooldowns counts the running ones, and that count is taken off the advertised
        /// invader slots.
        /// </summary>
        private float[] invasionCooldownFrames = new float[2];
        /// <summary>
        /// Chaos, guardian and host-guardian cooldowns count down in the same frame-time units.
        /// When any of them crosses zero, matchmaking is refreshed so the role can be advertised
        /// again.
        /// </summary>
        private float chaosCooldownFrame;
        private float guardianCooldownFrame;
        private float guardianHostCooldownFrame;

        /// <summary>
        /// Becomes true only once remote config has loaded in OnGetConfigComplete, not at login
        /// success, so lobby requests wait for config.
        /// </summary>
        public bool IsLoggedIn { get; private set; }
        /// <summary>
        /// True once the login flow has ended, whether it succeeded or failed; Login sets it back
        /// to false.
        /// </summary>
        public bool IsLoginComplete;
        /// <summary>
        /// At most one pending lobby operation. A new request usually replaces it, but CreateLobby
        /// and FindLobby keep an existing action of their own type so its retry count survives.
        /// </summary>
        private NetworkAction queuedNetworkAction;

        /// <summary>
        /// Crossplay value last applied; Update compares it with the live setting to notice a
        /// change and rebuild platforms.
        /// </summary>
        private int pCrossplay = 1;

        /// <summary>
        /// Set to 30 when a client joins a lobby. Update counts it down and, if the host has not
        /// accepted by zero, shows an error and leaves. UpdateHostData sets it to 0.
        /// </summary>
        public float HostAcceptTimeoutFrame;

        /// <summary>
        /// Obliterated, Vanquished, MissionCompleted, MissionFailed and LeaveLobby are delay timers
        /// that Update runs down with frame time. Each one acts once when it crosses zero while a
        /// lobby still exists.
        /// </summary>
        public float ObliteratedFrame;
        public float VanquishedFrame;

        public float MissionCompletedFrame;
        public float MissionFailedFrame;
        public float LeaveLobbyFrame;

        /// <summary>
        /// Last equipped-item arrays broadcast for local players 0 and 1. Update compares them with
        /// the live arrays, copies any change in and raises the equipment event. CopyTo into these
        /// 31-entry arrays needs equippedItem to be no longer than that.
        /// </summary>
        public List<int[]> LocalPlayerEquipment = new List<int[]>
        {
            new int[31],
            new int[31]
        };

        /// <summary>
        /// Bit set of character IDs already written in the current batch, five 64-bit words long.
        /// It is cleared before each batch so that WriteCharacterUpdatePacket, which also recurses
        /// into targets, writes each character only once.
        /// </summary>
        private ulong[] updatedCharacters = new ulong[5];

        /// <summary>
        /// Time this client last started hosting a lobby; ConsiderRecreateLobby measures the
        /// lobby's age from it.
        /// </summary>
        private DateTime networkCreateTime;
        /// <summary>
        /// Cooldown lengths in frame-time units: 1200 after an invader or chaos player leaves, 120
        /// after a Dawnlight ally joins, 120 after leaving as a guardian, and 600 on the host after
        /// a guardian leaves.
        /// </summary>
        private const float invaderCooldown = 1200f;
        private const float initialInvaderCooldown = 120f;
        private const float guardianCooldown = 120f;
        private const float guardianHostCooldown = 600f;
        private const int maxInvaderPlayers = 2;

        /// <summary>
        /// One entry per connected peer, added in OnPlayerJoined and removed in OnPlayerLeft or by
        /// ClearRemotePlayers. Its enumeration order is what updateSendCount and the ElementAt
        /// loops walk.
        /// </summary>
        public Dictionary<INetworkPlayer, RemotePlayerData> RemotePlayers = new Dictionary<INetworkPlayer, RemotePlayerData>();

        private const int maxAllyPlayers = 2;
        public bool Jail;

        private bool pHideHelm;

        /// <summary>
        /// Packet structs reused for every write and read instead of being allocated per packet. On
        /// receive, the last decoded mage and interaction extensions stay in these fields.
        /// </summary>
        private PlayerUpdatePacket playerUpdatePacket;
        private CharacterUpdatePacket characterUpdatePacket;

        private MageUpdatePacketExtension mageUpdatePacket;
        private InteractiveUpdatePacketExtension interactUpdatePacket;

        /// <summary>
        /// Frame time banked since the last processed tick; Update runs its body only once at least
        /// 1/90 has built up.
        /// </summary>
        private float lastUpdateFrame;

        /// <summary>
        /// Faction this client is searching under; Invalid means it is not searching as a visitor.
        /// It also steers which queue and roles a host advertises, and a solo host may set it to a
        /// guardian faction for fill-in.
        /// </summary>
        public PlayerFactions FindingLobbyAsFaction = PlayerFactions.Invalid;

        /// <summary>
        /// Set by RequestAid and RequestInvader; UpdateLobbyAndMatchmaking reads them to open ally
        /// or invader slots, and ResetFindLobby clears both.
        /// </summary>
        public bool FindingAlly;
        public bool FindingInvasion;
        private string lobbyPasscode;

        /// <summary>
        /// Matchmaking attributes by name. They persist between calls, are changed in place by
        /// UpdateMatchmakingAttribute, and the whole set is passed to FindMatch each time.
        /// </summary>
        private Dictionary<string, INetworkAttribute> attributes = new Dictionary<string, INetworkAttribute>();
        /// <summary>
        /// Open slot count per role string advertised by the host; an empty dictionary advertises
        /// no open roles.
        /// </summary>
        private Dictionary<string, int> roles = new Dictionary<string, int>();
        private List<string> matchPlatforms = new List<string>();
        private List<string> invaderList = new List<string>();
        private List<string> mapsList = new List<string>();
        /// <summary>
        /// Passed to FindMatch unchanged here; ResetFindLobby sets it to null.
        /// </summary>
        private List<ISessionCriteria> sessionCriteria;

        /// <summary>
        /// Set once the host's accept packet has been applied; cleared when the lobby is left.
        /// </summary>
        public bool HostAccepted;
        public int hostNamedMageKills;
        public int hostNgLevel;

        /// <summary>
        /// True while a remote co-op partner (faction None on both sides) is connected;
        /// IsRemoteCoopMode reads it.
        /// </summary>
        private bool hasRemoteCoopPlayer;
        private int helperPlayerCount;

        /// <summary>
        /// One shared buffer per channel: Updates (unreliable in-order) and Events (reliable
        /// in-order). Per-peer event buffers are kept in RemotePlayerData instead.
        /// </summary>
        private SendBuffer[] sendBuffers = new SendBuffer[Channel.Count];

        /// <summary>
        /// Bit set of 256 map flags, eight per byte.
        /// </summary>
        public byte[] remoteMapFlags = new byte[32];

        /// <summary>
        /// LeavingLobby is true between LeaveLobby and its completion; it suppresses the
        /// player-left notice.
        /// </summary>
        public bool LeavingLobby;
        /// <summary>
        /// Set in OnPlayerLeft when a co-op partner leaves, so the leave completion sends this
        /// client home; cleared at the end of OnLobbyLeaveComplete.
        /// </summary>
        private bool shouldReturnToCampAfterLeave;
        public bool shouldntWarpAfterLeave;
        /// <summary>
        /// While set, OnPacketReceived discards every datagram and Update sends nothing;
        /// OnLobbyLeaveComplete clears it.
        /// </summary>
        internal bool IgnorePacketUntilLeave = false;

        /// <summary>
        /// When false, every player update snaps the remote character to the received position.
        /// </summary>
        public bool enableAdvanceNetworkPrediction = true;


        /// <summary>
        /// A client keeps control of an enemy for 2 seconds after hitting it locally. Remote
        /// character updates are ignored for 10 seconds after a local activate unless they carry a
        /// hit.
        /// </summary>
        private static TimeSpan timeToControlAfterHit = new TimeSpan(0, 0, 2);
        private static TimeSpan timeToControlAfterActivate = new TimeSpan(0, 0, 10);

        public void LogError(string message, int auxData)
        {
            LogError(message, auxData.ToString());
        }

        /// <summary>
        /// Logs to the console with the HUD flag set and also reports the message to telemetry.
        /// </summary>
        public void LogError(string message, string auxData = "")
        {
            LogMessage("Error: " + message + " " + auxData, true);

            Telemetry.Instance.OnGameError(message, auxData);
        }

        public void LogMessage(string message, bool showInHud)
        {
            GameConsole.WriteLine(message, showInHud);
        }

        /// <summary>
        /// The network objects are only set up in a 64-bit process. Update, OnExiting and
        /// OnGetConfigComplete return early in a 32-bit one, so sendBuffers stays unfilled there.
        /// The crossplay setting and platform list are read in either case.
        /// </summary>
        public void Initialize()
        {
            if (Environment.Is64BitProcess)
            {
                networkMgrImpl.Initialize();

                // OnPacketReceived chooses its handling by asking for a channel's property, so
                // both channels have to be set before packets arrive.
                networkMgrImpl.SetChannelProperty(Channel.Updates, NetworkingCommon.ChannelProperty.UnreliableInOrder);
                networkMgrImpl.SetChannelProperty(Channel.Events, NetworkingCommon.ChannelProperty.ReliableInOrder);

                for (int i = 0; i < Channel.Count; i++)
                {
                    sendBuffers[i] = new SendBuffer();
                }
            }
            else
            {
                LogMessage("Online multiplayer is not supported on 32-bit operating system.", true);
            }

            pCrossplay = ConfigMgr.crossplay;
            UpdateMatchPlatforms();
        }

        /// <summary>
        /// The host controls every character and each side controls its own player characters. A
        /// client also takes a non-mage, non-boss character for 2 seconds after hitting it, unless
        /// a remote hit landed within that window. Example: local hit 1 s ago and remote hit 3 s
        /// ago gives control; a remote hit 1 s ago does not.
        /// </summary>
        public bool InControlOfCharacter(Character character)
        {
            return IsHost() || character.IsLocalPlayer() || (DateTime.Now - character.lastLocalHit <= NetworkMgr.timeToControlAfterHit && DateTime.Now - character.lastRemoteHit > NetworkMgr.timeToControlAfterHit && character.mageIdx < 0 && !character.boss);
        }

        public void Update(float frameTime)
        {
            if (!Environment.Is64BitProcess)
            {
                return;
            }

            // Frame time is banked until 1/90 of a second has built up, and the banked total
            // becomes frameTime so countdowns still lose all elapsed time. Example: frames of
            // 0.005 bank 0.005 and 0.010, then run once with 0.015.
            lastUpdateFrame += frameTime;
            frameTime = lastUpdateFrame;
            if (lastUpdateFrame < 1 / 90f)
            {
                return;
            }
            lastUpdateFrame = 0;

            // The network and matchmaking layers are pumped even outside gameplay; everything
            // after the next check needs GameState.state 1.
            networkMgrImpl.Update(frameTime);
            matchmakingMgr.Update(frameTime);

            if (GameState.state != 1)
            {
                return;
            }

            // A crossplay change rebuilds the platform list and resubmits matchmaking with it.
            if (pCrossplay != ConfigMgr.crossplay)
            {
                pCrossplay = ConfigMgr.crossplay;
                UpdateMatchPlatforms();
                UpdateLobbyAndMatchmaking();
            }

            // Slot 9 decides which guardian faction a solo host may fill in as, so a change there
            // re-advertises during an active mission. This runs before the loop below copies the
            // new array, so it fires once per change.
            if (LocalPlayerEquipment[0][9] != PlayerMgr.GetMainPlayer().equipment.equippedItem[9] && IsHost() && !PlayerMgr.IsLocalOrRemoteCoopMode() && GameSessionMgr.gameSession.activeMission > 0)
            {
                UpdateLobbyAndMatchmaking();
            }

            // Records the main player's position while its character state is 0; the position is
            // exposed as LastGroundedPosition.
            if (PlayerMgr.GetMainPlayer().GetCharacter().state == 0)
            {
                LastGroundedPosition = PlayerMgr.GetMainPlayer().GetCharacter().loc;
            }

            // A hide-helm toggle raises the equipment event for every active local player, even
            // when the item arrays have not changed.
            bool sendItemUpdate = false;
            if (ConfigMgr.hideHelm != pHideHelm)
            {
                pHideHelm = ConfigMgr.hideHelm;
                sendItemUpdate = true;
            }

            for (int i = 0; i < 2; i++)
            {
                Player player = PlayerMgr.player[i];
                if (!player.active || !player.isLocal)
                {
                    continue;
                }

                if (!LocalPlayerEquipment[i].SequenceEqual(player.equipment.equippedItem))
                {
                    player.equipment.equippedItem.CopyTo(LocalPlayerEquipment[i], 0);
                    NetworkEvents.OnPlayerEquipmentChange(player);
                }
                else if (sendItemUpdate)
                {
                    NetworkEvents.OnPlayerEquipmentChange(player);
                }
            }

            // Each cooldown that reaches zero re-runs UpdateLobbyAndMatchmaking, since the role
            // counts it advertises depend on which cooldowns are still running.
            for (int i = 0; i < invasionCooldownFrames.Length; i++)
            {
                if (invasionCooldownFrames[i] > 0)
                {
                    invasionCooldownFrames[i] -= frameTime;
                    if (invasionCooldownFrames[i] <= 0)
                    {
                        LogMessage("Invasion cooldown ended.", false);
                        UpdateLobbyAndMatchmaking();
                    }
                }
            }

            if (chaosCooldownFrame > 0)
            {
                chaosCooldownFrame -= frameTime;
                if (chaosCooldownFrame <= 0)
                {
                    LogMessage("Chaos cooldown ended.", false);
                    UpdateLobbyAndMatchmaking();
                }
            }

            if (guardianCooldownFrame > 0)
            {
                guardianCooldownFrame -= frameTime;
                if (guardianCooldownFrame <= 0)
                {
                    LogMessage("Guardian cooldown ended.", false);
                    UpdateLobbyAndMatchmaking();
                }
            }

            if (guardianHostCooldownFrame > 0)
            {
                guardianHostCooldownFrame -= frameTime;
                if (guardianHostCooldownFrame <= 0)
                {
                    LogMessage("Guardian host cooldown ended.", false);
                    UpdateLobbyAndMatchmaking();
                }
            }

            // Packets are sent only while in a lobby and not discarding until the leave. Otherwise
            // a queued action whose retry delay has passed is started again.
            if (networkMgrImpl.CurrentLobby != null && !IgnorePacketUntilLeave)
            {
                // send updates of local players to remote players.
                if (!TransitioningMaps && RemotePlayers.Count > 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Player player = PlayerMgr.player[i];
                        if (!player.active || !player.isLocal)
                        {
                            continue;
                        }

                        Character character = CharMgr.character[player.charIdx];
                        // Characters waiting to go idle and characters in the grapple attack are
                        // left out, so the remote copy keeps whatever it last received.
                        if (character.ignoreNetworkUpdatesUntilIdle)
                        {
                            continue;
                        }

                        // Not ideal, but the grapple/artifact hook animation doesn't sync well and this reduces the visual difference.
                        if (character.update.grappleFrame > 0 || character.anim.animName == "grappleatk")
                        {
                            continue;
                        }

                        // Position and slow time are sent as floats, and trajectory is truncated
                        // to whole shorts.
                        playerUpdatePacket.packetType = (byte)Networking.PacketType.PlayerUpdate;
                        playerUpdatePacket.playerIndex = (byte)i;
                        playerUpdatePacket.x = character.loc.X;
                        playerUpdatePacket.y = character.loc.Y;

                        playerUpdatePacket.slowTime = character.update.slowTime;
                        playerUpdatePacket.trajx = (short)character.traj.X;
                        playerUpdatePacket.trajy = (short)character.traj.Y;

                        // Use normalized health bar instead of raw float health value for better bandwidth usage.
                        playerUpdatePacket.hp = (ushort)Math.Min(ushort.MaxValue, 65535 * (Math.Max(0, character.hp) / (player.stats.GetMaxHP(true) * (player.stats.hazeburnt ? 0.75f : 1.0f))));

                        playerUpdatePacket.state = (byte)character.state;

                        // Drop, parry and stagger timers are sent as fixed point with the receiver
                        // dividing by 65535, so only values from 0 to 1 make the round trip.
                        playerUpdatePacket.dropFrame = (ushort)(65535 * Math.Max(0.0f, character.update.dropFrame));
                        playerUpdatePacket.parryFrame = (ushort)(65535 * Math.Max(0.0f, character.update.parryFrame));
                        playerUpdatePacket.staggerFrame = (ushort)(65535 * Math.Max(0.0f, character.update.staggerFrame));

                        playerUpdatePacket.consumableIdx = (short)character.draw.consumableIdx;

                        // The current sequence's entry in pastSequences supplies the animation
                        // index and key frame. The receiver compares these with its own history to
                        // decide whether to restart the animation.
                        playerUpdatePacket.anim = (ushort)character.anim.pastSequences[character.anim.sequence].Key;
                        playerUpdatePacket.animKey = (byte)character.anim.pastSequences[character.anim.sequence].Value;
                        playerUpdatePacket.animFrame = character.anim.frame;
                        playerUpdatePacket.animSquence = character.anim.sequence;

                        playerUpdatePacket.aimY = character.keys.keyMove.Y;

                        playerUpdatePacket.iteration = character.iteration;

                        // One bit per boolean state or input, decoded with the same flags in
                        // OnPacketReceived. The walking bit is combined with the left and right
                        // bits so the receiver can tell walking from running.
                        playerUpdatePacket.flags = character.face == 1 ? PlayerUpdatePacket.FLAG_FACE : (ushort)0;
                        playerUpdatePacket.flags |= character.draw.aiming ? PlayerUpdatePacket.FLAG_AIMING : (ushort)0;
                        playerUpdatePacket.flags |= character.ethereal ? PlayerUpdatePacket.FLAG_ETHEREAL : (ushort)0;
                        playerUpdatePacket.flags |= (character.keys.keyBlock && character.stamina > 0) ? PlayerUpdatePacket.FLAG_BLOCKING : (ushort)0;
                        playerUpdatePacket.flags |= (character.keys.keyLeftRun || character.keys.keyLeftWalk) ? PlayerUpdatePacket.FLAG_MOVINGLEFT : (ushort)0;
                        playerUpdatePacket.flags |= (character.keys.keyRightRun || character.keys.keyRightWalk) ? PlayerUpdatePacket.FLAG_MOVINGRIGHT : (ushort)0;
                        playerUpdatePacket.flags |= (character.keys.keyRightWalk || character.keys.keyLeftWalk) ? PlayerUpdatePacket.FLAG_WALKING : (ushort)0;
                        playerUpdatePacket.flags |= character.keys.keyUp ? PlayerUpdatePacket.FLAG_KEYUP : (ushort)0;
                        playerUpdatePacket.flags |= character.keys.keyDown ? PlayerUpdatePacket.FLAG_KEYDOWN : (ushort)0;
                        playerUpdatePacket.flags |= character.anim.canInteract ? PlayerUpdatePacket.FLAG_CANINTERACT : (ushort)0;
                        playerUpdatePacket.flags |= character.grabDist != 0 ? PlayerUpdatePacket.FLAG_ISINTERACTING : (ushort)0;
                        playerUpdatePacket.flags |= character.floating ? PlayerUpdatePacket.FLAG_FLOATING : (ushort)0;
                        playerUpdatePacket.flags |= character.keys.keyHoldB ? PlayerUpdatePacket.FLAG_HOLDB : (ushort)0;
                        playerUpdatePacket.flags |= player.equipment.currentWeaponSlot > 0 ? PlayerUpdatePacket.FLAG_WEAPONSLOT : (ushort)0;
                        playerUpdatePacket.flags |= character.zipline.active ? PlayerUpdatePacket.FLAG_RIDINGZIPLINE : (ushort)0;

                        // Written to the shared Updates buffer, which goes to only one peer per
                        // tick (see below).
                        sendBuffers[Channel.Updates].WritePacket(playerUpdatePacket);

                        // The receiver reads this extension right after the player packet whenever
                        // FLAG_ISINTERACTING is set, and counts it as one of the datagram's
                        // packets.
                        if (character.grabDist != 0)
                        {
                            interactUpdatePacket.grabdist = (short)character.grabDist;
                            sendBuffers[Channel.Updates].WritePacket(interactUpdatePacket, 0);
                        }

                        if (!LocalPlayerEquipment[i].SequenceEqual(player.equipment.equippedItem))
                        {
                            player.equipment.equippedItem.CopyTo(LocalPlayerEquipment[i], 0);
                            NetworkEvents.OnPlayerEquipmentChange(player);
                        }
                    }

                    // only send one character update per tick.
                    updateSendCount = (updateSendCount + 1) % RemotePlayers.Count;
                    INetworkPlayer keyToBroadcastTo = RemotePlayers.Keys.ElementAt(updateSendCount);

                    Array.Clear(updatedCharacters, 0, updatedCharacters.Length);
                    // The host sends each peer the characters in that peer's network list, found
                    // at playerId - 1. A client takes all active characters and keeps only those
                    // it currently controls.
                    if (RemotePlayers[keyToBroadcastTo].playerId > -1)
                    {
                        CharMgr.DrawList charList = IsHost() ? CharMgr.networkList[RemotePlayers[keyToBroadcastTo].playerId - 1] : CharMgr.activeChars;

                        for (int i = 0; i < charList.total; i++)
                        {
                            int activeCharIdx = charList.list[i];
                            // Only character indexes 7 through 319 are sent here, the same range
                            // OnPacketReceived accepts.
                            if (activeCharIdx >= 7 && activeCharIdx < 320)
                            {
                                Character character = CharMgr.character[activeCharIdx];
                                if (InControlOfCharacter(character))
                                {
                                    WriteCharacterUpdatePacket(character);
                                }
                            }
                        }
                    }

                    // The Updates buffer, which holds the local player packets written above, goes
                    // only to this one peer on this tick.
                    SendPacket(keyToBroadcastTo, sendBuffers[Channel.Updates], Channel.Updates);
                }

                // flush packets to remote players.
                foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> player in RemotePlayers)
                {
                    SendPacket(player.Key, player.Value.sendBuffer, Channel.Events);
                }

                // flush to everyone.
                for (byte i = 1; i < Channel.Count; i++)
                {
                    BroadcastPacket(sendBuffers[i], i);
                }
            }
            else if (queuedNetworkAction != null && queuedNetworkAction.ShouldRetryNow())
            {
                queuedNetworkAction.Start();
            }

            // The host did not accept this client within the timeout: an error is shown and the
            // lobby is left.
            if (HostAcceptTimeoutFrame > 0)
            {
                HostAcceptTimeoutFrame -= frameTime;
                if (HostAcceptTimeoutFrame <= 0 && networkMgrImpl.CurrentLobby != null)
                {
                    ShowConnectErrorMessage();
                    HostAcceptTimeoutFrame = 0;
                    LogMessage("Host accept timed out.", true);

                    if (ColosseumMgr.IsActive && ColosseumMgr.State == ColosseumMgr.ColosseumState.FindingPlayers)
                    {
                        queuedNetworkAction = new CreateLobbyNetworkAction(6, LobbyJoinability.Open, "");
                    }

                    LeaveLobby(false);
                }
            }

            if (LeaveLobbyFrame > 0)
            {
                LeaveLobbyFrame -= frameTime;
                if (LeaveLobbyFrame <= 0 && networkMgrImpl.CurrentLobby != null)
                {
                    LeaveLobbyFrame = 0;
                    LeaveLobby();
                }
            }

            // Once the timer expires, the vanquished message is shown and all consumables are
            // refilled.
            if (VanquishedFrame > 0)
            {
                VanquishedFrame -= frameTime;
                if (VanquishedFrame <= 0 && networkMgrImpl.CurrentLobby != null)
                {
                    PlayerMgr.ReplenishAllConsumables();
                    VanquishedFrame = 0;
                    GameSessionMgr.gameSession.bigGameMessage.Add(4);
                }
            }

            // The obliterated message shows when the timer expires. A visiting faction or a
            // colosseum player then has the timer cleared and either respawns in the colosseum or
            // leaves after 5.
            if (ObliteratedFrame > 0)
            {
                ObliteratedFrame -= frameTime;
                if (ObliteratedFrame <= 0 && networkMgrImpl.CurrentLobby != null)
                {
                    GameSessionMgr.gameSession.bigGameMessage.Add(3);

                    if (ActingFaction != PlayerFactions.None || ColosseumMgr.IsActive)
                    {
                        ObliteratedFrame = 0;
                        if (ColosseumMgr.IsActive)
                        {
                            ColosseumMgr.OnRespawn();
                        }
                        else
                        {
                            LeaveLobbyFrame = 5;
                        }
                    }
                }
            }

            // The mission is credited only if the main player has a quickplay mission index. The
            // lobby is then left after 15 for a Dawnlight player and after 5 for others.
            if (MissionCompletedFrame > 0)
            {
                MissionCompletedFrame -= frameTime;
                if (MissionCompletedFrame <= 0 && networkMgrImpl.CurrentLobby != null)
                {
                    MissionCompletedFrame = 0;

                    int missionIdx = GameSessionMgr.gameSession.GetFactionQuickplayMissionIdx(PlayerMgr.GetMainPlayer());
                    if (missionIdx >= 0)
                    {
                        GameSessionMgr.gameSession.bigGameMessage.Add(2);
                        GameSessionMgr.gameSession.missionState = 3;
                        PlayerMgr.CompleteMission(missionIdx);
                    }
                    else
                    {
                        LogMessage("Tried to complete a mission for player with no quickplay mission index!", false);
                    }

                    if (PlayerMgr.GetMainPlayer().faction.GetFaction() == PlayerFactions.Dawnlight)
                    {
                        LeaveLobbyFrame = 15;
                    }
                    else
                    {
                        LeaveLobbyFrame = 5;
                    }
                }
            }

            // Unlike the other timers, mission failure acts on the first tick after it is set; its
            // value only serves as a flag.
            if (MissionFailedFrame > 0)
            {
                MissionFailedFrame = 0;
                if (networkMgrImpl.CurrentLobby != null)
                {
                    GameSessionMgr.gameSession.bigGameMessage.Add(5);
                    GameSessionMgr.gameSession.missionState = 0;

                    LeaveLobbyFrame = 5;
                }
            }
        }

        /// <summary>
        /// Cancels matchmaking tickets and leaves any lobby before the final pump below. The 64-bit
        /// check matches Initialize, which only creates the implementation objects' state in that
        /// case.
        /// </summary>
        public void OnExiting()
        {
            if (!Environment.Is64BitProcess)
            {
                return;
            }

            matchmakingMgr.CancelAllMatchmakingTickets();

            if (IsInLobby())
            {
                LeaveLobby();
            }

            // Pumps the network subsystem one more time so that it can send a leave packet to the
            // remote players and perform other cleanup functions.
            networkMgrImpl.Update(0);
        }

        /// <summary>
        /// IsLoginComplete goes false here and becomes true again in OnLoginComplete on failure or
        /// in OnGetConfigComplete. The matchmaker logs in alongside with a null argument.
        /// </summary>
        public void Login()
        {
            IsLoginComplete = false;
            LogMessage("Logging in...", false);
            networkMgrImpl.Login(PlatformMgr.Instance.GetAuthTicket(), true, PlatformMgr.Instance.GetIssuerId());
            matchmakingMgr.Login((string)null);
        }

        public void Logout()
        {
            networkMgrImpl.Logout(true);
            IsLoggedIn = false;
        }

        /// <summary>
        /// Success does not mark the client as logged in yet. It starts the remote config fetch,
        /// and OnGetConfigComplete finishes the flow.
        /// </summary>
        public void OnLoginComplete(NetworkingCommon.NetworkResult result)
        {
            LogMessage("Login complete: " + result, false);
            if (result == NetworkingCommon.NetworkResult.Success)
            {
                remoteConfigMgr.GetConfig(PlatformMgr.Instance.PlatformString);
            }
            else
            {
                IsLoggedIn = false;
                IsLoginComplete = true;
            }
        }

        public void Suspend()
        {
            networkMgrImpl.Suspend();
        }

        public void Resume()
        {
            networkMgrImpl.Resume();
        }

        /// <summary>
        /// On success, a create or find request made before login runs now; a queued join is left
        /// where it is. IsLoginComplete becomes true whether or not config loaded.
        /// </summary>
        public void OnGetConfigComplete(NetworkingCommon.NetworkResult result)
        {
            if (!Environment.Is64BitProcess) return;

            if (result == NetworkingCommon.NetworkResult.Success)
            {
                IsLoggedIn = true;
                if (queuedNetworkAction != null &&
                    (queuedNetworkAction.Type == NetworkActionType.CreateLobby ||
                    queuedNetworkAction.Type == NetworkActionType.FindLobby))
                {
                    queuedNetworkAction.Start();
                }
            }
            else
            {
                IsLoggedIn = false;
            }
            IsLoginComplete = true;
        }

        /// <summary>
        /// Runs a queued create or find once logged in and in GameState.state 1; other queued types
        /// are not started from here.
        /// </summary>
        public void ConsiderProcessQueuedNetworkActions()
        {
            if (IsLoggedIn && queuedNetworkAction != null && GameState.state == 1)
            {
                if (queuedNetworkAction.Type == NetworkActionType.CreateLobby ||
                    queuedNetworkAction.Type == NetworkActionType.FindLobby)
                {
                    queuedNetworkAction.Start();
                }
            }
        }

        public bool TransitioningMaps { get; set; }
        public Vector2 LastGroundedPosition { get; private set; }

        /// <summary>
        /// With no lobby the local player counts as host, so offline play follows host paths such
        /// as InControlOfCharacter and the Can* checks.
        /// </summary>
        public bool IsHost()
        {
            return networkMgrImpl.CurrentLobby == null || networkMgrImpl.CurrentLobby.IsHost;
        }

        public bool IsRemoteCoopMode()
        {
            return networkMgrImpl.CurrentLobby != null && hasRemoteCoopPlayer;
        }

        /// <summary>
        /// Counts active, non-local players in slots 1 to 6 whose faction is None or Dawnlight,
        /// plus one for a local co-op partner.
        /// </summary>
        public int GetAllyCount()
        {
            int count = 0;
            for (int i = 1; i < 7; i++)
            {
                if (PlayerMgr.player[i].active && !PlayerMgr.player[i].isLocal)
                {
                    if (PlayerMgr.player[i].faction.GetFaction() == PlayerFactions.None || PlayerMgr.player[i].faction.GetFaction() == PlayerFactions.Dawnlight)
                    {
                        count++;
                    }
                }
            }
            return count + (PlayerMgr.IsLocalCoopMode() ? 1 : 0);

        }

        /// <summary>
        /// Asks the lobby how many slots of that role are filled, passing the role name from
        /// RoleToString. Returns 0 outside a lobby.
        /// </summary>
        public int GetRoleCountHost(int playerRole)
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                return CurrentLobby.GetFilledRoles(RoleToString(playerRole));
            }
            return 0;
        }

        /// <summary>
        /// Role 1 is the ally role; a local co-op partner adds one.
        /// </summary>
        public int GetAllyCountForHost()
        {
            return GetRoleCountHost(1) + (PlayerMgr.IsLocalCoopMode() ? 1 : 0);
        }

        public int GetInvaderCountForHost()
        {
            return GetRoleCountHost(2);
        }

        public int GetChaosCountForHost()
        {
            return GetRoleCountHost(4);
        }

        /// <summary>
        /// Uses the dictionary indexer, so an unknown peer throws instead of returning null.
        /// </summary>
        public RemotePlayerData GetRemotePlayerData(INetworkPlayer networkPlayer)
        {
            return RemotePlayers[networkPlayer];
        }

        /// <summary>
        /// An index above 0 selects the second Player only for the host peer, which can bring a
        /// local co-op partner; for any other peer the first Player is returned whatever the index.
        /// Returns null when that slot has not been assigned.
        /// </summary>
        public Player GetRemotePlayer(INetworkPlayer networkPlayer, int index = 0)
        {
            Player player = null;
            if (networkPlayer.IsHost && index > 0)
            {
                if (RemotePlayers[networkPlayer].player2Id > -1)
                {
                    player = PlayerMgr.player[RemotePlayers[networkPlayer].player2Id];
                }
            }
            else
            {
                if (RemotePlayers[networkPlayer].playerId > -1)
                {
                    player = PlayerMgr.player[RemotePlayers[networkPlayer].playerId];
                }
            }
            return player;
        }

        public Vector2 HostPosition { get; private set; }

        /// <summary>
        /// Byte index / 8, bit index % 8: index 11 reads bit 3 of byte 1. SetMapFlagIndex refuses
        /// indexes of 256 and above; this reader expects the index to be in range.
        /// </summary>
        public bool HasMapFlagIndex(int index)
        {
            return (remoteMapFlags[index / 8] & (1 << (index % 8))) != 0;
        }

        /// <summary>
        /// Out-of-range indexes are logged through LogError rather than written.
        /// </summary>
        public void SetMapFlagIndex(int index)
        {
            if (index / 8 < remoteMapFlags.Length)
            {
                remoteMapFlags[index / 8] |= (byte)(1 << (index % 8));
            }
            else
            {
                LogError("SetMapFlagIndex index out of range!", index);
            }
        }

        /// <summary>
        /// The host is never an invader; a client is one when its ActingFaction is an invader
        /// faction.
        /// </summary>
        public bool IsInvader()
        {
            return !IsHost() && PlayerFaction.IsInvader(ActingFaction);
        }

        /// <summary>
        /// For a client, each Can* check allows or forbids an action depending on ActingFaction.
        /// Host and offline play always get true, and so does any faction a switch does not list.
        /// Here only None and Dawnlight may talk to NPCs.
        /// </summary>
        public bool CanTalkToNpc()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                    case PlayerFactions.ChaosEater:
                    case PlayerFactions.Gladiator:
                    case PlayerFactions.Invalid:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sheriff and Oathbound may harvest, unlike in the NPC check; Gladiator and Invalid are
        /// not listed and so also get true.
        /// </summary>
        public bool CanHarvest()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.ChaosEater:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only None and Dawnlight are allowed among the listed factions; Invalid is not listed and
        /// gets true.
        /// </summary>
        public bool CanUseSwitch()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                    case PlayerFactions.ChaosEater:
                    case PlayerFactions.Gladiator:
                        return false;
                }
            }
            return true;
        }

        public bool CanUseChest()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                    case PlayerFactions.ChaosEater:
                    case PlayerFactions.Gladiator:
                        return false;
                }
            }
            return true;
        }

        public bool CanUseClues()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                    case PlayerFactions.ChaosEater:
                    case PlayerFactions.Gladiator:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same split as harvesting: the invader and chaos factions are refused, guardians and
        /// co-op allowed, and unlisted factions get true.
        /// </summary>
        public bool CanConsume()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.ChaosEater:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gladiator and Invalid are not listed here and are therefore allowed in.
        /// </summary>
        public bool CanEnterArena()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return true;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                    case PlayerFactions.ChaosEater:
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the other checks, a client's default here is false: only Sheriff and Oathbound
        /// return true. The host always gets true.
        /// </summary>
        public bool SuccessOnEnterAreana()
        {
            if (!IsHost())
            {
                switch (ActingFaction)
                {
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                        return true;
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                    case PlayerFactions.ChaosEater:
                        return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a visitor's faction to the role number that RoleToString turns into a matchmaking
        /// role; factions not listed end up as 1. For a host, index 0 gives 0, which RoleToString
        /// does not accept.
        /// </summary>
        private static int PlayerRoleFromFaction(PlayerFactions faction, bool isHost, int index)
        {
            if (!isHost)
            {
                switch (faction)
                {
                    case PlayerFactions.None:
                    case PlayerFactions.Dawnlight:
                        return 1;
                    case PlayerFactions.Sheriff:
                    case PlayerFactions.Oathbound:
                        return 3;
                    case PlayerFactions.Shroud:
                    case PlayerFactions.BlueHeart:
                        return 2;
                    case PlayerFactions.ChaosEater:
                        return 4;
                    case PlayerFactions.Gladiator:
                        return 5;
                }
            }
            else
            {
                // Host only supports local coop for now.
                if (index == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Any other number throws, including 0 and the host role from PlayerRoleFromFaction.
        /// </summary>
        public static string RoleToString(int role)
        {
            switch (role)
            {
                case 1: return "ALLY";
                case 3: return "GUARDIAN";
                case 2: return "INVADER";
                case 4: return "CHAOS";
                case 5: return "GLADIATOR";
            }
            throw new ArgumentOutOfRangeException(nameof(role));
        }

        /// <summary>
        /// Invalid gives null, which is what FindMatch receives when no visitor search is running.
        /// </summary>
        private static string FactionToRoleString(PlayerFactions faction)
        {
            if (faction == PlayerFactions.Invalid)
            {
                return null;
            }
            return RoleToString(PlayerRoleFromFaction(faction, false, 0));
        }

        public bool CanPlayOnline()
        {
            return !ConfigMgr.disableMultiplayer && PlatformMgr.Instance.CanPlayOnline();
        }

        public bool IsOnlineRestricted()
        {
            return ConfigMgr.disableMultiplayer || PlatformMgr.Instance.OnlineRestricted();
        }

        /// <summary>
        /// Stricter than checking CurrentLobby: the lobby state must also be Connected or Hosting,
        /// so a lobby that is still joining or leaving does not count.
        /// </summary>
        public bool IsInLobby()
        {
            return networkMgrImpl.CurrentLobby != null && (networkMgrImpl.LobbyState == LobbyState.Connected || networkMgrImpl.LobbyState == LobbyState.Hosting);
        }

        public ILobby CurrentLobby => networkMgrImpl.CurrentLobby;
        public string LocalPlayerId => networkMgrImpl.LocalPlayerId;

        /// <summary>
        /// Disabled multiplayer only logs. When not logged in, the request is queued for
        /// OnGetConfigComplete. When logged in and lobby-free, role state is reset, a create action
        /// is kept or queued for retries, and the implementation is asked with maxPlayers alone.
        /// </summary>
        public void CreateLobby(uint maxPlayers, LobbyJoinability joinability, string passcode = "")
        {
            if (CanPlayOnline())
            {
                if (IsLoggedIn)
                {
                    if (networkMgrImpl.CurrentLobby == null)
                    {
                        AssignedCharIdx = 0;
                        ActingFaction = PlayerFactions.None;

                        LogMessage("Creating lobby...", true);

                        if (queuedNetworkAction == null || queuedNetworkAction.Type != NetworkActionType.CreateLobby)
                        {
                            queuedNetworkAction = new CreateLobbyNetworkAction(maxPlayers, joinability, passcode);
                        }

                        networkMgrImpl.CreateLobby(maxPlayers);
                    }
                    else
                    {
                        LogError("Can't create a lobby while currently in another lobby.", "");
                    }
                }
                else
                {
                    queuedNetworkAction = new CreateLobbyNetworkAction(maxPlayers, joinability, passcode);
                }
            }
            else
            {
                LogMessage("Can't create lobby when multiplayer is disabled.", false);
            }
        }

        /// <summary>
        /// The passcode is stored and then used by UpdateLobbyAndMatchmaking as the co-op PASS
        /// attribute.
        /// </summary>
        public void UpdateLobby(string passcode)
        {
            lobbyPasscode = passcode;
            UpdateLobbyAndMatchmaking();
        }

        /// <summary>
        /// Adds, updates in place or removes one attribute. An existing entry is cast to
        /// NetworkAttribute&lt;T&gt;, so every call for a given name must use the same T; removing
        /// a name that is absent does nothing.
        /// </summary>
        private void UpdateMatchmakingAttribute<T>(string name, T value, bool remove = false)
        {
            if (attributes.TryGetValue(name, out INetworkAttribute attributeObj))
            {
                if (remove)
                {
                    attributes.Remove(name);
                }
                else
                {
                    (attributeObj as NetworkAttribute<T>).Value = value;
                }
            }
            else if (!remove)
            {
                attributes[name] = new NetworkAttribute<T>(value, true);
            }
        }

        /// <summary>
        /// Crossplay 0 limits matching to this platform, 2 to consoles, and any other value allows
        /// everyone. The platform's tag is added, then "con" on a console when consoles are
        /// allowed, then "xplay" for everyone. Example: a "psn" client with crossplay 1 gets
        /// ["psn", "con", "xplay"], while a "pc" client never gets "con".
        /// </summary>
        public void UpdateMatchPlatforms()
        {
            MatchPlatforms crossplaySetting = MatchPlatforms.Everyone;
            switch (ConfigMgr.crossplay)
            {
                case 0:
                    crossplaySetting = MatchPlatforms.LocalPlatformOnly;
                    break;
                case 2:
                    crossplaySetting = MatchPlatforms.ConsoleOnly;
                    break;
            }

            matchPlatforms.Clear();

            if (PlatformMgr.Instance.CurrentPlatform == PlatformType.EGS || PlatformMgr.Instance.CurrentPlatform == PlatformType.Steam)
            {
                matchPlatforms.Add("pc");
            }
            else if (PlatformMgr.Instance.CurrentPlatform == PlatformType.PlayStation)
            {
                matchPlatforms.Add("psn");
                if (crossplaySetting >= MatchPlatforms.ConsoleOnly)
                {
                    matchPlatforms.Add("con");
                }
            }
            else if (PlatformMgr.Instance.CurrentPlatform == PlatformType.NintendoSwitch)
            {
                matchPlatforms.Add("nso");
                if (crossplaySetting >= MatchPlatforms.ConsoleOnly)
                {
                    matchPlatforms.Add("con");
                }
            }
            else if (PlatformMgr.Instance.CurrentPlatform == PlatformType.Xbox)
            {
                matchPlatforms.Add("xbl");
                if (crossplaySetting >= MatchPlatforms.ConsoleOnly)
                {
                    matchPlatforms.Add("con");
                }
            }
            if (crossplaySetting >= MatchPlatforms.Everyone)
            {
                matchPlatforms.Add("xplay");
            }

            // A host keeps only the tags that every connected peer also lists, so later matches
            // stay within what all current players accept.
            if (IsHost())
            {
                foreach (INetworkPlayer networkPlayer in RemotePlayers.Keys)
                {
                    if (networkPlayer.MatchPlatforms != null)
                    {
                        for (int i = 0; i < matchPlatforms.Count; i++)
                        {
                            if (!networkPlayer.MatchPlatforms.Contains(matchPlatforms[i]))
                            {
                                // The index steps back after RemoveAt so the element that moves
                                // into this slot is not skipped.
                                matchPlatforms.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
            }
        }

        private int GetInvasionCooldowns()
        {
            int count = 0;
            for (int i = 0; i < invasionCooldownFrames.Length; i++)
            {
                if (invasionCooldownFrames[i] > 0)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Fills the first idle slot; when both slots are already running, the new cooldown is
        /// dropped.
        /// </summary>
        private void SetInvasionCooldown(float cooldown)
        {
            for (int i = 0; i < invasionCooldownFrames.Length; i++)
            {
                if (invasionCooldownFrames[i] <= 0)
                {
                    invasionCooldownFrames[i] = cooldown;
                    break;
                }
            }
        }

        /// <summary>
        /// Host only, and skipped while changing maps. It rebuilds the queue, attributes and role
        /// counts from game state and then submits one FindMatch. Order: choose the queue, set map
        /// and player attributes, work out roles, pick a guardian fill-in faction, then set
        /// INVADER, ISHOST and PCNT.
        /// </summary>
        public void UpdateLobbyAndMatchmaking()
        {
            if (IsHost() && !TransitioningMaps)
            {
                string queueName;
                // Arena PvP always matches as Gladiator in its own queue. With no active mission
                // and no visitor search the co-op queue is used. Every other case hunts, with a
                // MAPS list.
                if (IsArenaPVP())
                {
                    FindingLobbyAsFaction = PlayerFactions.Gladiator;
                    queueName = MatchmakingMgr.QUEUE_ARENAPVP;
                    UpdateMatchmakingAttribute("MAPS", (List<string>)null, remove: true);
                }
                else if (GameSessionMgr.gameSession.activeMission < 0 && (FindingLobbyAsFaction == PlayerFactions.Invalid || FindingLobbyAsFaction == PlayerFactions.None))
                {
                    queueName = MatchmakingMgr.QUEUE_COOP;
                    UpdateMatchmakingAttribute("MAPS", (List<string>)null, remove: true);
                }
                else
                {
                    queueName = MatchmakingMgr.QUEUE_HUNT;
                    // In area 0 the list is rebuilt from area-unlock flags. Areas 1 to 5 are all
                    // open once ngLevel is above 0, while area 6 always needs its own flag.
                    if (GameSessionMgr.gameSession.currentArea == 0)
                    {
                        Player player = PlayerMgr.GetMainPlayer();

                        mapsList.Clear();
                        if (player.flags.ngLevel > 0 || player.flags.HasFlag("v$t_AREA_VIL_VILLAGE")) mapsList.Add("1");
                        if (player.flags.ngLevel > 0 || player.flags.HasFlag("v$t_AREA_WST_PLAIN")) mapsList.Add("2");
                        if (player.flags.ngLevel > 0 || player.flags.HasFlag("v$t_AREA_SWAMP_CENTRAL")) mapsList.Add("3");
                        if (player.flags.ngLevel > 0 || player.flags.HasFlag("v$t_AREA_MTN_PATH")) mapsList.Add("4");
                        if (player.flags.ngLevel > 0 || player.flags.HasFlag("v$t_AREA_ELDER_PLAIN")) mapsList.Add("5");
                        if (player.flags.HasFlag("v$t_AREA_NOWHERE")) mapsList.Add("6");
                    }
                    else
                    {
                        // In any other area the list is reduced to that area's number, and the
                        // number is added if missing. Example: [1, 2, 3] in area 2 becomes [2],
                        // and an empty list in area 4 becomes [4].
                        string currentMap = GameSessionMgr.gameSession.currentArea.ToString();
                        for (int i = 0; i < mapsList.Count; i++)
                        {
                            if (mapsList[i] != currentMap)
                            {
                                mapsList.RemoveAt(i);
                                i--;
                            }
                        }
                        if (!mapsList.Contains(currentMap))
                        {
                            mapsList.Add(currentMap);
                        }
                    }
                    UpdateMatchmakingAttribute("MAPS", mapsList);
                }

                if (Jail)
                {
                    UpdateMatchmakingAttribute("HOPPER", hopper + "j");
                }
                else
                {
                    UpdateMatchmakingAttribute("HOPPER", hopper);
                }

                // Seconds given to the matchmaker; the colosseum search cuts it to 60 once a peer
                // has joined.
                int matchTimeout = 240;

                bool hazeburntOrCoopDead = PlayerMgr.GetAllCoopPlayersHazeburntOrDead();

                bool shouldBeHost = false;
                bool isInArenaMap = false;
                bool isEmptyHuntLobby = false;
                bool isEmptyChaosLobby = false;
                invaderList.Clear();

                // Co-op matching uses only the passcode, so level, upgrade and seed are removed.
                // PASS is removed when the passcode is empty.
                if (queueName == MatchmakingMgr.QUEUE_COOP)
                {
                    UpdateMatchmakingAttribute("PASS", lobbyPasscode, string.IsNullOrEmpty(lobbyPasscode));
                    UpdateMatchmakingAttribute("LEVEL", 0, true);
                    UpdateMatchmakingAttribute("UPGRADE", 0, true);
                    UpdateMatchmakingAttribute("SEED", 0, true);
                }
                else
                {
                    // The hunt and arena queues send "-" when no multiplayer password is set, so
                    // PASS is always present. A visitor search further down sends the real
                    // password or removes PASS.
                    UpdateMatchmakingAttribute("PASS", string.IsNullOrWhiteSpace(ConfigMgr.multiplayerPassword) ? "-" : ConfigMgr.multiplayerPassword);

                    // With a co-op partner, the lower of the two levels and of the two upgrade
                    // maxima is advertised.
                    if (PlayerMgr.IsLocalOrRemoteCoopMode())
                    {
                        UpdateMatchmakingAttribute("LEVEL", Math.Min(PlayerMgr.GetMainPlayer().stats.level, PlayerMgr.GetLocalOrRemoteCoopPlayer().stats.level));
                        UpdateMatchmakingAttribute("UPGRADE", Math.Min(PlayerMgr.GetMainPlayer().equipment.GetMaxItemUpgrade(out _), PlayerMgr.GetLocalOrRemoteCoopPlayer().equipment.GetMaxItemUpgrade(out _)));
                    }
                    else
                    {
                        UpdateMatchmakingAttribute("LEVEL", PlayerMgr.GetMainPlayer().stats.level);
                        UpdateMatchmakingAttribute("UPGRADE", PlayerMgr.GetMainPlayer().equipment.GetMaxItemUpgrade(out _));
                    }

                    UpdateMatchmakingAttribute("SEED", BountyGenerator.seed);

                    // A host whose co-op players are all hazeburnt or dead stops looking for an
                    // ally.
                    if (hazeburntOrCoopDead)
                    {
                        FindingAlly = false;
                    }
                }

                if (networkMgrImpl.CurrentLobby != null)
                {
                    // An empty lobby close to its timeout is left and recreated, and no roles are
                    // worked out on this call.
                    if (!ConsiderRecreateLobby())
                    {
                        bool shouldMatchmake = false;
                        // With no active mission, one ally slot is open unless the host is already
                        // in co-op; every other role is closed.
                        if (GameSessionMgr.gameSession.activeMission < 0)
                        {
                            shouldMatchmake = true;
                            if (PlayerMgr.IsLocalOrRemoteCoopMode())
                            {
                                roles[RoleToString(1)] = 0;
                            }
                            else
                            {
                                roles[RoleToString(1)] = 1;
                            }
                            roles[RoleToString(2)] = 0;
                            roles[RoleToString(3)] = 0;
                            roles[RoleToString(4)] = 0;
                            roles[RoleToString(5)] = 0;
                        }
                        else if (IsArenaPVP())
                        {
                            roles[RoleToString(1)] = 0;
                            roles[RoleToString(2)] = 0;
                            roles[RoleToString(3)] = 0;
                            roles[RoleToString(4)] = 0;
                            if (ColosseumMgr.IsActive && ColosseumMgr.State == ColosseumMgr.ColosseumState.FindingPlayers)
                            {
                                shouldMatchmake = true;
                                roles[RoleToString(5)] = 5;
                                if (RemotePlayers.Count > 0)
                                {
                                    matchTimeout = 60;
                                }
                            }
                            else
                            {
                                shouldMatchmake = false;
                                roles[RoleToString(5)] = 0;
                            }
                        }
                        else if (!hazeburntOrCoopDead || FindingInvasion || GameSessionMgr.gameSession.currentArea == 6)
                        {
                            roles[RoleToString(5)] = 0;
                            shouldMatchmake = true;
                            if (GameSessionMgr.gameSession.missionState != 2)
                            {
                                shouldMatchmake = false;
                                LogMessage("Not matchmaking because mission state is " + GameSessionMgr.gameSession.missionState, false);
                            }

                            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas != null &&
                                GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                            {
                                MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                                for (int i = 0; i < 7; i++)
                                {
                                    Player player = PlayerMgr.player[i];
                                    if (player.active && arena.IsInRect(player.GetCharacter().loc))
                                    {
                                        LogMessage("Not matchmaking because a player is in an active arena.", false);
                                        shouldMatchmake = false;
                                        isInArenaMap = true;
                                        break;
                                    }
                                }
                            }
                            if (shouldMatchmake)
                            {
                                for (int i = 0; i < 7; i++)
                                {
                                    Player player = PlayerMgr.player[i];
                                    if (player.active && player.faction.GetFaction() == PlayerFactions.None && player.GetCharacter().dyingFrame > 0 && player.GetCharacter().reviveFrame <= 0)
                                    {
                                        LogMessage("Not matchmaking because a cooperative player is dead.", false);
                                        shouldMatchmake = false;
                                        break;
                                    }
                                }
                            }
                            if (shouldMatchmake)
                            {
                                // Two ally slots open only while a boss target exists and the host
                                // asked for aid.
                                if (CharMgr.bossTargetExists && FindingAlly)
                                {
                                    roles[RoleToString(1)] = 2;
                                }
                                else
                                {
                                    roles[RoleToString(1)] = 0;
                                }

                                // allyCount caps the invader slots. Example: one Dawnlight ally
                                // filled and one invasion cooldown running gives 1 - 1 = 0, so the
                                // invader role closes; without inquisition researched the count is
                                // 0 from the start.
                                bool inquisitionResearched = PlayerEquipment.IsAbilityUnlocked(0);
                                int allyCount = networkMgrImpl.CurrentLobby.GetFilledRoles(RoleToString(1)) + (PlayerMgr.IsLocalCoopMode() ? 1 : 0);
                                // Prevent main player from inviting another player into their lobby if they didn't go into the outro loop and unpause co-op.
                                if (!inquisitionResearched || (PlayerMgr.IsLocalOrRemoteCoopMode() && allyCount == 1))
                                {
                                    allyCount = 0;
                                }

                                // Capped at 2; area 6 always counts at least 1.
                                allyCount = Math.Min(allyCount, maxAllyPlayers);
                                if (GameSessionMgr.gameSession.currentArea == 6)
                                {
                                    allyCount = Math.Max(allyCount, 1);
                                }

                                // Invaders count towards ally count if allies aren't already filled and cooldown is up.
                                int invaderCount = GetInvaderCountForHost();
                                // When an invasion is requested, one more invader than already
                                // present is allowed, up to 2: one present gives 2. Otherwise the
                                // slots come from allyCount minus running cooldowns.
                                int invaderPlayerCount = FindingInvasion ? Math.Min(invaderCount + 1, maxInvaderPlayers) : allyCount - GetInvasionCooldowns();
                                if (invaderPlayerCount <= 0)
                                {
                                    roles[RoleToString(2)] = 0;
                                    // A host searching as Shroud or BlueHeart with no invader slot
                                    // is flagged as an empty hunt lobby for FindMatch.
                                    if (FindingLobbyAsFaction == PlayerFactions.Shroud || FindingLobbyAsFaction == PlayerFactions.BlueHeart)
                                    {
                                        isEmptyHuntLobby = true;
                                    }
                                }
                                else
                                {
                                    if (FindingLobbyAsFaction == PlayerFactions.ChaosEater)
                                    {
                                        roles[RoleToString(2)] = 0;
                                    }
                                    else
                                    {
                                        roles[RoleToString(2)] = invaderPlayerCount;
                                    }
                                }

                                // Mark lobby with chaos 1 if cooldown is up.
                                if (chaosCooldownFrame > 0 || hazeburntOrCoopDead || !inquisitionResearched || allyCount + invaderCount == 0)
                                {
                                    roles[RoleToString(4)] = 0;
                                    if (FindingLobbyAsFaction == PlayerFactions.ChaosEater)
                                    {
                                        isEmptyChaosLobby = true;
                                    }
                                }
                                else
                                {
                                    if (FindingLobbyAsFaction == PlayerFactions.Shroud || FindingLobbyAsFaction == PlayerFactions.BlueHeart)
                                    {
                                        roles[RoleToString(4)] = 0;
                                    }
                                    else
                                    {
                                        roles[RoleToString(4)] = 1;
                                    }
                                }

                                // Without a visitor search, the host lists None in INVADER, and
                                // any connected Oathbound or Sheriff peer adds its faction and
                                // opens one guardian slot once the host guardian cooldown is over.
                                if (FindingLobbyAsFaction == PlayerFactions.Invalid)
                                {
                                    roles[RoleToString(3)] = 0;
                                    invaderList.Add(PlayerFaction.GetFactionName(PlayerFactions.None));

                                    // Add guardians if cooldown is up.
                                    if (guardianHostCooldownFrame <= 0)
                                    {
                                        for (int i = 0; i < networkMgrImpl.CurrentLobby.Players.Count; i++)
                                        {
                                            foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> data in RemotePlayers)
                                            {
                                                bool finished = false;
                                                switch (data.Value.faction)
                                                {
                                                    case PlayerFactions.Oathbound:
                                                    case PlayerFactions.Sheriff:
                                                        invaderList.Add(PlayerFaction.GetFactionName(data.Value.faction));
                                                        roles[RoleToString(3)] = 1;
                                                        finished = true;
                                                        break;
                                                }
                                                if (finished) break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Every case that declines to matchmake clears roles, advertising no open
                        // slots.
                        if (!shouldMatchmake)
                        {
                            roles.Clear();
                        }
                    }
                }
                // Not in a lobby.
                else if (IsArenaPVP() || GameSessionMgr.gameSession.currentArea != 0 && GameSessionMgr.gameSession.activeMission >= 0 && (FindingAlly || FindingInvasion))
                {
                    LogMessage("Warning: Wasn't in a lobby to host. Creating a new one.", true);
                    Instance.CreateLobby(7, LobbyJoinability.Open, "");
                }
                
                // CurrentLobby is still null right after that create, since creation finishes in a
                // callback. The empty-lobby flags are set from the search faction and no roles are
                // advertised.
                if (CurrentLobby == null)
                {
                    if (FindingLobbyAsFaction == PlayerFactions.Shroud || FindingLobbyAsFaction == PlayerFactions.BlueHeart)
                    {
                        isEmptyHuntLobby = true;
                    }
                    if (FindingLobbyAsFaction == PlayerFactions.ChaosEater)
                    {
                        isEmptyChaosLobby = true;
                    }
                    roles.Clear();
                }

                // The incomplete open world lobby fill-in will only take into account invaders and guardians and ignore other factions.
                PlayerFactions invaderFaction = PlayerFactions.Invalid;
                // A solo host hunting outside area 0, off guardian cooldown and not in an arena,
                // may fill in as a guardian. The faction comes from the item in equipment slot 9:
                // loot flag 24 gives Oathbound, 26 gives Sheriff, anything else leaves Invalid.
                if (GameSessionMgr.gameSession.currentArea != 0 && !isInArenaMap && guardianCooldownFrame <= 0 && IsHost() && !PlayerMgr.IsLocalOrRemoteCoopMode() && RemotePlayers.Count == 0 && queueName == MatchmakingMgr.QUEUE_HUNT)
                {
                    Player mainPlayer = PlayerMgr.GetMainPlayer();
                    if (mainPlayer.GetCharacter().dyingFrame <= 0)
                    {
                        LootHero.loot.LootDef lootDef = null;
                        // Use the equipment to determine which faction will the host take.
                        if (mainPlayer.equipment.equippedItem[9] > -1)
                        {
                            PlayerItem item = mainPlayer.equipment.invItem[mainPlayer.equipment.equippedItem[9]];
                            lootDef = LootHero.loot.LootCatalog.lootDef[item.lootIdx];

                            if (lootDef.flags != null)
                            {
                                if (lootDef.flags.Contains(24))
                                {
                                    invaderFaction = PlayerFactions.Oathbound;
                                }
                                else if (lootDef.flags.Contains(26))
                                {
                                    invaderFaction = PlayerFactions.Sheriff;
                                }
                            }
                        }
                    }
                }

                // A solo host not seeking anyone then searches as that guardian faction and lists
                // the invader it answers: Sheriff pairs with BlueHeart, Oathbound with Shroud. In
                // area 0 FindingLobbyAsFaction is left as it was.
                if (RemotePlayers.Count == 0 && !FindingAlly && !FindingInvasion && !isInArenaMap)
                {
                    if (FindingLobbyAsFaction == PlayerFactions.Invalid || FindingLobbyAsFaction == PlayerFactions.Oathbound || FindingLobbyAsFaction == PlayerFactions.Sheriff)
                    {
                        if (GameSessionMgr.gameSession.currentArea != 0)
                        {
                            FindingLobbyAsFaction = invaderFaction;
                        }
                        switch (FindingLobbyAsFaction)
                        {
                            case PlayerFactions.Sheriff:
                                invaderList.Clear();
                                invaderList.Add(PlayerFaction.GetFactionName(PlayerFactions.BlueHeart));
                                break;

                            case PlayerFactions.Oathbound:
                                invaderList.Clear();
                                invaderList.Add(PlayerFaction.GetFactionName(PlayerFactions.Shroud));
                                break;
                        }
                    }
                }

                // INVADER is removed whenever the list is empty.
                UpdateMatchmakingAttribute("INVADER", invaderList, invaderList.Count <= 0);

                if (IsArenaPVP())
                {
                    if (CurrentLobby != null && CurrentLobby.IsHost && CurrentLobby.Players.Count > 0)
                    {
                        shouldBeHost = true;
                    }
                }
                else if (GameSessionMgr.gameSession.activeMission < 0 && RemotePlayers.Count == 0 || !hazeburntOrCoopDead || FindingInvasion)
                {
                    if (networkMgrImpl.CurrentLobby != null && FindingLobbyAsFaction == PlayerFactions.Invalid)
                    {
                        shouldBeHost = true;
                    }
                }
                if (shouldBeHost)
                {
                    UpdateMatchmakingAttribute("ISHOST", 1);
                }
                else
                {
                    UpdateMatchmakingAttribute("ISHOST", 0, true);
                }

                // PCNT counts one or two local players plus every connected peer.
                UpdateMatchmakingAttribute("PCNT", (PlayerMgr.IsLocalCoopMode() ? 2 : 1) + RemotePlayers.Count);

                // In the outro or an arena, the visitor search is dropped and no roles are
                // advertised.
                if (OutroManager.active || isInArenaMap)
                {
                    FindingLobbyAsFaction = PlayerFactions.Invalid;
                    roles.Clear();
                    LogMessage("Not matching because we're in the outro or arena.", false);
                }

                bool isInvader = PlayerFaction.IsInvader(FindingLobbyAsFaction);
                if (isInvader)
                {
                    UpdateMatchmakingAttribute("PASS", ConfigMgr.multiplayerPassword, string.IsNullOrWhiteSpace(ConfigMgr.multiplayerPassword));
                }
                PlayerFactions sessionCriteriaFaction = FindingLobbyAsFaction;

                // Don't find games when gladiator tour is complete and can exit colosseum.
                if (sessionCriteriaFaction == PlayerFactions.Gladiator && ColosseumMgr.State != ColosseumMgr.ColosseumState.FindingPlayers)
                {
                    sessionCriteriaFaction = PlayerFactions.Invalid;
                }
                // The lobby id is offered only when this client hosts for others, in the arena or
                // with shouldBeHost; otherwise null is passed.
                matchmakingMgr.FindMatch(queueName, matchTimeout, matchPlatforms, (IsArenaPVP() || shouldBeHost) && CurrentLobby != null ? CurrentLobby.LobbyId : null, PlatformMgr.Instance.GetAccountName(PlayerMgr.GetMainPlayer()), roles, attributes, (int)sessionCriteriaFaction, FactionToRoleString(sessionCriteriaFaction), isInvader, sessionCriteria, isEmptyHuntLobby, isEmptyChaosLobby);
            }
        }

        /// <summary>
        /// Each blocked case logs a message and returns false. True needs a logged-in host in
        /// GameState.state 1 with fewer than 2 allies, missionState 2, not hazeburnt, and no player
        /// inside the active arena.
        /// </summary>
        public bool CanRequestAid()
        {
            bool isValid = false;

            if (CanPlayOnline() && IsLoggedIn && GameState.state == 1)
            {
                if (IsHost())
                {
                    if (GetAllyCountForHost() < maxAllyPlayers)
                    {
                        if (GameSessionMgr.gameSession.missionState != 2)
                        {
                            LogMessage("Can only request aid from another inquisitor while out in the field.", true);
                        }
                        else if (PlayerMgr.GetMainPlayer().stats.hazeburnt)
                        {
                            LogMessage("Can't request aid from another inquisitor while hazeburnt.", true);
                        }
                        else
                        {
                            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas != null && GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                            {
                                MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                                for (int i = 0; i < 7; i++)
                                {
                                    Player player = PlayerMgr.player[i];
                                    if (player.active && arena.IsInRect(player.GetCharacter().loc))
                                    {
                                        LogMessage("Can't request aid in an active arena.", false);
                                        return false;
                                    }
                                }
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        LogMessage("Can't request aid from another inquisitor if there's already a cooperator.", true);
                    }
                }
                else
                {
                    LogMessage("Can't request aid from another inquisitor if not in your own would.", true);
                }
            }
            else
            {
                LogMessage("Can't request aid while not connected to the network.", true);
                return false;
            }
            return isValid;
        }

        /// <summary>
        /// Same checks as CanRequestAid, except that invaders must be below 2 and hazeburnt hosts
        /// are not refused.
        /// </summary>
        public bool CanRequestInvasion()
        {
            bool isValid = false;

            if (CanPlayOnline() && IsLoggedIn && GameState.state == 1)
            {
                if (IsHost())
                {
                    if (GetInvaderCountForHost() < maxInvaderPlayers)
                    {
                        if (GameSessionMgr.gameSession.missionState != 2)
                        {
                            LogMessage("Can only request invasion from another inquisitor while out in the field.", true);
                        }
                        else
                        {
                            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas != null && GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                            {
                                MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                                for (int i = 0; i < 7; i++)
                                {
                                    Player player = PlayerMgr.player[i];
                                    if (player.active && arena.IsInRect(player.GetCharacter().loc))
                                    {
                                        LogMessage("Can't request invasion in an active arena.", false);
                                        return false;
                                    }
                                }
                            }
                            isValid = true;
                        }
                    }
                    else
                    {
                        LogMessage("Can't request invasion from another inquisitor if there's already max invaders.", true);
                    }
                }
                else
                {
                    LogMessage("Can't request invasion from another inquisitor if not in your own would.", true);
                }
            }
            else
            {
                LogMessage("Can't request invasion while not connected to the network.", true);
                return false;
            }
            return isValid;
        }

        /// <summary>
        /// Makes the host seek an ally: the passcode and visitor faction are cleared, and
        /// UpdateLobbyAndMatchmaking then advertises, or creates a lobby when none exists during a
        /// mission.
        /// </summary>
        public bool RequestAid()
        {
            if (CanRequestAid())
            {
                lobbyPasscode = "";
                FindingLobbyAsFaction = PlayerFactions.Invalid;
                FindingAlly = true;
                FindingInvasion = false;
                UpdateLobbyAndMatchmaking();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like RequestAid, but it creates the lobby directly when none exists, so no single
        /// matchmaking pass is spent without one.
        /// </summary>
        public bool RequestInvader()
        {
            if (CanRequestInvasion())
            {
                lobbyPasscode = "";
                FindingLobbyAsFaction = PlayerFactions.Invalid;
                FindingAlly = false;
                FindingInvasion = true;

                // Since we're not currently hosting, host first.
                if (CurrentLobby != null)
                {
                    UpdateLobbyAndMatchmaking();
                }
                else
                {
                    CreateLobby(7, LobbyJoinability.Open, "");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Linear scans over RemotePlayers by faction; an empty dictionary gives false.
        /// </summary>
        public bool HasRemotePlayerWithFaction(PlayerFactions faction)
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                if (RemotePlayers[networkPlayer].faction == faction)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasInvaders()
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                if (PlayerFaction.IsInvader(RemotePlayers[networkPlayer].faction))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasDawnlightAlly()
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                if (RemotePlayers[networkPlayer].faction == PlayerFactions.Dawnlight)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Allowed only without local co-op and when lobby-free or hosting a lobby with no peers;
        /// using an item also needs missionState 2. The arena check runs afterwards and only when
        /// everything else passed.
        /// </summary>
        public bool CanFindLobby(PlayerFactions playerFaction, string passcode = "", bool usingItem = false)
        {
            bool isValid = false;

            if (CanPlayOnline() && IsLoggedIn && GameState.state == 1)
            {
                if (!PlayerMgr.IsLocalCoopMode() && (CurrentLobby == null || (CurrentLobby.IsHost && RemotePlayers.Count() == 0)))
                {
                    if (usingItem && GameSessionMgr.gameSession.missionState != 2)
                    {
                        if (PlayerFaction.IsInvader(playerFaction))
                        {
                            LogMessage("Can only invade another world while out in the field.", true);
                        }
                        else
                        {
                            LogMessage("Can only aid another inquisitor while out in the field.", true);
                        }
                    }
                    else
                    {
                        isValid = true;
                    }
                }
                else
                {
                    if (PlayerFaction.IsInvader(playerFaction))
                    {
                        LogMessage("Can't invade a world while connected with another inquisitor.", true);
                    }
                    else
                    {
                        LogMessage("Can't aid an inquisitor while already connected with another inquisitor.", true);
                    }
                }
            }
            else
            {
                LogMessage("Can't find lobby while not connected to the network.", true);
                return false;
            }

            if (isValid && GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas != null &&
                GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
            {
                MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                for (int i = 0; i < 7; i++)
                {
                    Player player = PlayerMgr.player[i];
                    if (player.active && arena.IsInRect(player.GetCharacter().loc))
                    {
                        LogMessage("Can't find lobby in an active arena.", false);
                        return false;
                    }
                }
            }
            return isValid;
        }

        public bool CanFindColosseum()
        {
            bool isValid = false;

            if (CanPlayOnline() && IsLoggedIn && GameState.state == 1)
            {
                if (!PlayerMgr.IsLocalCoopMode() && (CurrentLobby == null || (CurrentLobby.IsHost && RemotePlayers.Count() == 0)))
                {
                    isValid = true;
                }
                else
                {
                    LogMessage("Can't find an coloeeeum while already connected with another inquisitor.", true);
                }
            }
            else
            {
                LogMessage("Can't find a colosseum while not connected to the network.", true);
            }

            return isValid;
        }

        /// <summary>
        /// ResetFindLobby runs first, so starting a new search outside area 0 while one is active
        /// gives back the previous search's item. A find action is then queued unless one exists,
        /// and matchmaking is resubmitted under the new faction.
        /// </summary>
        public bool FindLobby(PlayerFactions playerFaction, string passcode = "", bool usingItem = false)
        {
            ResetFindLobby(false);

            if (CanFindLobby(playerFaction, passcode, usingItem))
            {
                FindingAlly = false;
                FindingInvasion = false;
                lobbyPasscode = passcode;
                FindingLobbyAsFaction = playerFaction;

                LogMessage("Finding lobby...", true);

                // If we reconnect a lot, don't append more network actions.
                if (queuedNetworkAction == null || queuedNetworkAction.Type != NetworkActionType.FindLobby)
                {
                    queuedNetworkAction = new FindLobbyNetworkAction(playerFaction, passcode);
                }

                UpdateLobbyAndMatchmaking();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A search that ends without a lobby outside area 0 gives back the item used to start it:
        /// "shroud_page" for Shroud, "blue_candle" for BlueHeart, "chaos_flesh" for ChaosEater.
        /// Passing true, as the success paths do, skips the refund.
        /// </summary>
        public void ResetFindLobby(bool lobbyFound)
        {
            if (!lobbyFound && FindingLobbyAsFaction != PlayerFactions.Invalid && GameSessionMgr.gameSession.currentArea != 0)
            {
                switch (FindingLobbyAsFaction)
                {
                    case PlayerFactions.Shroud:
                        PlayerMgr.GetMainPlayer().AddItem("shroud_page", 1);
                        break;

                    case PlayerFactions.BlueHeart:
                        PlayerMgr.GetMainPlayer().AddItem("blue_candle", 1);
                        break;

                    case PlayerFactions.ChaosEater:
                        PlayerMgr.GetMainPlayer().AddItem("chaos_flesh", 1);
                        break;
                }
            }
            FindingAlly = false;
            FindingInvasion = false;
            lobbyPasscode = null;
            FindingLobbyAsFaction = PlayerFactions.Invalid;
            sessionCriteria = null;
        }

        /// <summary>
        /// Drops a queued find but leaves a queued create or join in place, then cancels the live
        /// match ticket.
        /// </summary>
        public void CancelFindLobbyOrPlayer()
        {
            LogMessage("Canceling find lobby or player.", false);

            ResetFindLobby(false);

            if (queuedNetworkAction != null && queuedNetworkAction.Type == NetworkActionType.FindLobby)
            {
                queuedNetworkAction = null;
            }

            matchmakingMgr.CancelMatchTicket();
        }

        public bool IsArenaPVP()
        {
            return ColosseumMgr.IsActive && GameSessionMgr.gameSession.currentArea == 8;
        }

        /// <summary>
        /// Host side: the matchmaker has placed a player. The display name is filtered first, and
        /// the search is dropped without refund if play ended or a map change is in progress.
        /// Outside the arena, the match is used only when the faction's role string equals the role
        /// it was matched for.
        /// </summary>
        public void OnFindPlayerComplete(PlayerMatch match, NetworkingCommon.NetworkResult result)
        {
            if (match.displayName != null)
            {
                match.displayName = PlatformMgr.Instance.FilterString(match.displayName);
            }

            if (GameState.state != 1)
            {
                LogMessage("Find player completed but we're no longer playing.", false);
                ResetFindLobby(true);
                return;
            }
            else if (TransitioningMaps)
            {
                LogMessage("Find player completed but we're transitioning maps.", false);
                ResetFindLobby(true);
                return;
            }

            // The search state is cleared unless the host is still seeking an ally and the match's
            // faction is not 2.
            if (!FindingAlly || match.playerFaction == 2)
            {
                ResetFindLobby(false);
            }

            LogMessage("Find player complete: " + result, true);

            Testing.TestManager.Instance.OnMatchFound();

            bool success = false;
            if (result == NetworkingCommon.NetworkResult.Success)
            {
                success = true;

                if (success)
                {
                    if (IsArenaPVP())
                    {
                        LogMessage("Found player for arena.", true);
                        networkMgrImpl.OnFindPlayerComplete(match);
                    }
                    else if (FactionToRoleString((PlayerFactions)match.playerFaction) == match.playerRole)
                    {
                        networkMgrImpl.OnFindPlayerComplete(match);
                        if (!ColosseumMgr.IsActive)
                        {
                            var notification = (LevelNotification)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(34);
                            if (match.displayName != null)
                            {
                                notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(887) + " " + match.displayName, 5.0f);
                            }
                            else
                            {
                                notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(887), 5.0f);
                            }
                        }
                    }
                    else
                    {
                        LogMessage("Matched player faction doesn't match the role!", true);
                        success = false;
                    }
                }
            }

            if (success)
            {
                PlatformMgr.Instance.OnPlayerJoinedSession(match.playerId);
            }
            else
            {
                // A failed or mismatched match shows the connect error and re-advertises, so the
                // host keeps searching.
                ShowConnectErrorMessage();
                UpdateLobbyAndMatchmaking();
            }
        }

        public void ClearPlayerJoins()
        {
            networkMgrImpl.ClearJoins();
        }

        /// <summary>
        /// Only invasion and chaos cooldowns are cleared; guardian cooldowns keep running.
        /// </summary>
        public void ResetMatchmakingCooldowns()
        {
            for (int i = 0; i < invasionCooldownFrames.Length; i++)
            {
                invasionCooldownFrames[i] = 0;
            }
            chaosCooldownFrame = 0;
            UpdateLobbyAndMatchmaking();
        }

        /// <summary>
        /// A queued join is removed first so a later leave does not start it again.
        /// </summary>
        public void JoinLobby(string lobbyId, string hostId, PlayerFactions faction, string hostDisplayName)
        {
            if (queuedNetworkAction != null && queuedNetworkAction.Type == NetworkActionType.JoinLobby)
            {
                queuedNetworkAction = null;
            }

            networkMgrImpl.JoinLobby(lobbyId, hostId, FactionToRoleString(faction), hostDisplayName);
        }

        private void ShowConnectErrorMessage()
        {
            var notification = (LevelNotification)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(34);
            notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(881), 5.0f);
        }

        /// <summary>
        /// Client side: on success, ActingFaction takes the search faction before ResetFindLobby
        /// clears it, so these two lines must stay in this order. If still in a lobby, such as this
        /// client's own empty host lobby, the join is queued and the lobby left first.
        /// </summary>
        public void OnFindLobbyComplete(LobbyMatch match, NetworkResult result)
        {
            if (match.displayName != null)
            {
                match.displayName = PlatformMgr.Instance.FilterString(match.displayName);
            }

            if (GameState.state != 1)
            {
                LogMessage("Find lobby but we're no longer playing.", false);
                ResetFindLobby(true);
                return;
            }
            else if (TransitioningMaps)
            {
                LogMessage("Find lobby but we're transitioning maps.", false);
                ResetFindLobby(true);
                return;
            }

            LogMessage("Find lobby complete: " + result, true);

            bool success = false;
            if (result == NetworkingCommon.NetworkResult.Success)
            {
                success = true;

                if (success)
                {
                    PlatformMgr.Instance.OnPlayerJoinedSession(match.hostId);

                    LogMessage("Joining lobby...", true);
                    Testing.TestManager.Instance.OnMatchFound();
                    ActingFaction = FindingLobbyAsFaction;

                    ResetFindLobby(true);

                    if (CurrentLobby == null)
                    {
                        networkMgrImpl.JoinLobby(match.lobbyId, match.hostId, FactionToRoleString(ActingFaction), match.displayName);
                    }
                    else
                    {
                        queuedNetworkAction = new JoinLobbyNetworkAction(ActingFaction, match.lobbyId, match.hostId, match.displayName);
                        LeaveLobby(true);
                    }

                    var notification = (LevelNotification)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(34);
                    if (match.displayName != null)
                    {
                        notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(882) + " " + match.displayName, 5.0f);
                    }
                    else
                    {
                        notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(882), 5.0f);
                    }
                }
            }

            // A failure with a find action queued shows the error and either stamps the retry time
            // or, when attempts are spent, drops the search with a refund and runs the exhausted
            // handler.
            if (!success)
            {
                if (queuedNetworkAction != null && queuedNetworkAction.Type == NetworkActionType.FindLobby)
                {
                    ShowConnectErrorMessage();

                    if (!queuedNetworkAction.OnQueueRetry())
                    {
                        LogMessage("Exhausted find lobby attempts.", true);
                        ResetFindLobby(false);

                        queuedNetworkAction = null;

                        OnFindLobbyExhausted();
                    }
                }
            }
        }

        /// <summary>
        /// On timeout an empty old lobby is recreated first; only when none is recreated may the
        /// colosseum start early.
        /// </summary>
        public void OnMatchTimeout()
        {
            if (!ConsiderRecreateLobby())
            {
                if (ColosseumMgr.IsActive)
                {
                    ColosseumMgr.ConsiderEarlyStart();
                }
            }
        }

        public void OnPlayerJoinTimeout(PlayerMatch match)
        {
            PlatformMgr.Instance.OnPlayerLeftSession(match.playerId);

            ShowConnectErrorMessage();

            if (IsHost())
            {
                UpdateLobbyAndMatchmaking();
            }
        }

        /// <summary>
        /// Adding the 240 s match timeout to the lobby's age and comparing with 9 minutes recreates
        /// an empty hosted lobby once it is 5 minutes old. Example: 5 min old gives 4 + 5 = 9, so
        /// it is recreated. The replacement keeps the context: a live mission, a co-op passcode in
        /// area 0, or the arena.
        /// </summary>
        public bool ConsiderRecreateLobby()
        {
            if (IsInLobby() && IsHost() && RemotePlayers.Count == 0 && TimeSpan.FromSeconds(240) + (DateTime.Now - networkCreateTime) >= TimeSpan.FromMinutes(9))
            {
                LogMessage("Recreating empty lobby before it times out.", false);

                if (GameSessionMgr.gameSession.missionState == 2 && !PlayerMgr.GetAllCoopPlayersHazeburntOrDead())
                {
                    queuedNetworkAction = new CreateLobbyNetworkAction(5, LobbyJoinability.Open, "");
                }
                else if (GameSessionMgr.gameSession.currentArea == 0 && PlayerMgr.GetMainPlayer().runes.coopState == 1 && !string.IsNullOrEmpty(PlayerMgr.GetMainPlayer().runes.coopWord))
                {
                    queuedNetworkAction = new CreateLobbyNetworkAction(5, LobbyJoinability.Open, PlayerMgr.GetMainPlayer().runes.coopWord);
                }
                else if (IsArenaPVP())
                {
                    queuedNetworkAction = new CreateLobbyNetworkAction(6, LobbyJoinability.Open, "");
                }
                else
                {
                    queuedNetworkAction = null;
                }

                // Leaving with the queue kept lets OnLobbyLeaveComplete start the replacement
                // create, or do nothing if none was chosen.
                LeaveLobby(true);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when host cross world or coop has failed.
        /// </summary>
        private void OnCreateLobbyExhausted()
        {
            if (PlayerMgr.GetMainPlayer().runes.coopState == 1)
            {
                LogMessage("Cooperation host has failed.", true);
                PlayerMgr.GetMainPlayer().runes.coopState = 0;
                PlayerMgr.GetMainPlayer().runes.KillCoopRunes();
            }
            else
            {
                LogMessage("Host is now playing offline.", true);
            }
        }

        /// <summary>
        /// Called when client failed to join open world lobby or coop.
        /// </summary>
        private void OnFindLobbyExhausted()
        {
            if (GameSessionMgr.gameSession.missionState == 5)
            {
                if (Instance.IsHost())
                {
                    LogMessage("Quickplay join has failed.", true);
                    GameSessionMgr.gameSession.missionState = 0;
                    PlayerMgr.GetMainPlayer().runes.KillMissionRunes();

                    // if we're host and cross world fails, lets return to grounded state.
                    Character mainPlayerCharacter = PlayerMgr.GetMainPlayer().GetCharacter();
                    mainPlayerCharacter.anim.SetAnim("fly", false);
                    mainPlayerCharacter.state = 1;
                    mainPlayerCharacter.traj = default(Vector2);
                    mainPlayerCharacter.loc.Y -= 200; // in order to return to the ground, move character higher than upwards map warp.
                }
            }
            else if (PlayerMgr.GetMainPlayer().runes.coopState == 2)
            {
                LogMessage("Cooperation join has failed.", true);
                PlayerMgr.GetMainPlayer().runes.coopState = 0;
                PlayerMgr.GetMainPlayer().runes.KillCoopRunes();
            }
        }

        /// <summary>
        /// Moves a player onto character slot charIdx and reinitialises it as a hero at the old
        /// character's position and facing; host players get faction None. A local player that
        /// owned its old character swaps: the player that had the new slot gets the old one back,
        /// hidden. A remote player's new character stays hidden until it spawns.
        /// </summary>
        public void UpdatePlayerRoleCharacter(Player player, int charIdx, PlayerFactions playerFaction, bool isHost, bool isLocal)
        {
            player.faction.SetNetworkFaction(isHost ? PlayerFactions.None : playerFaction);

            int oldCharIdx = player.charIdx;
            // Read before Init, which is given player.ID for the new slot.
            int oldPlayerid = CharMgr.character[charIdx].playerIdx;

            bool isPrimaryFaction = CharMgr.character[oldCharIdx].playerIdx == player.ID;

            player.charIdx = charIdx;
            CharMgr.character[charIdx].Init(CharMgr.character[oldCharIdx].loc, CharMgr.character[oldCharIdx].face, "hero", player.ID);

            // When moving character swap them back.
            if (isLocal && oldCharIdx != player.charIdx && isPrimaryFaction)
            {
                PlayerMgr.player[oldPlayerid].charIdx = oldCharIdx;

                CharMgr.character[oldCharIdx].playerIdx = PlayerMgr.player[oldPlayerid].ID;
                CharMgr.character[oldCharIdx].exists = false;
            }
            else if (!isLocal)
            {
                CharMgr.character[charIdx].exists = false;
            }
        }

        /// <summary>
        /// LeavingLobby is cleared whatever the result. On success a host records its start time
        /// and applies a queued create's passcode, while a client waits for the host accept. On
        /// failure a queued create or find either schedules a retry or is dropped with its
        /// exhausted handler.
        /// </summary>
        public void OnLobbyJoinComplete(ILobby lobby, NetworkResult result)
        {
            LogMessage("Join lobby complete: " + result, true);
            LeavingLobby = false;

            if (result == NetworkingCommon.NetworkResult.Success)
            {
                PlatformMgr.Instance.OnSessionBegin();

                if (lobby.IsHost)
                {
                    PlayerMgr.GetMainPlayer().faction.useNetworkFaction = true;
                    PlayerMgr.GetMainPlayer().faction.SetNetworkFaction(PlayerFactions.None);

                    networkCreateTime = DateTime.Now;

                    // This might have been a fill in host request.
                    if (queuedNetworkAction != null && queuedNetworkAction.Type == NetworkActionType.CreateLobby)
                    {
                        CreateLobbyNetworkAction action = queuedNetworkAction as CreateLobbyNetworkAction;
                        UpdateLobby(action.Passcode);
                    }
                }
                else
                {
                    // A client starts the 30 host-accept countdown and treats itself as changing
                    // maps, which holds back gameplay packets until the host accepts.
                    HostAcceptTimeoutFrame = 30;
                    TransitioningMaps = true;
                }

                // Any queued action is done once a lobby is joined or hosted.
                queuedNetworkAction = null;
            }
            else
            {
                if (queuedNetworkAction != null)
                {
                    switch (queuedNetworkAction.Type)
                    {
                        case NetworkActionType.CreateLobby:
                            if (!queuedNetworkAction.OnQueueRetry())
                            {
                                ShowConnectErrorMessage();

                                LogMessage("Exhausted create lobby attempts.", true);
                                queuedNetworkAction = null;

                                OnCreateLobbyExhausted();
                            }
                            break;
                        case NetworkActionType.FindLobby:
                            ShowConnectErrorMessage();
                            if (!queuedNetworkAction.OnQueueRetry())
                            {
                                LogMessage("Exhausted find lobby attempts.", true);
                                queuedNetworkAction = null;

                                OnFindLobbyExhausted();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Visitors leave when the host's bounty seed differs or the host has no active mission; a
        /// co-op partner (None) accepts either. The host's seed then replaces the local one before
        /// bounties are generated, and visitors start the move to the host's mission.
        /// </summary>
        public void UpdateHostData(HostAcceptPacket hostAccept)
        {
            HostAcceptTimeoutFrame = 0;

            if (hostAccept.bountySeed != BountyGenerator.seed && ActingFaction != PlayerFactions.None)
            {
                LogMessage("Host bounty seed doesn't match.", true);
                LeaveLobby();
                return;
            }

            if (hostAccept.missionId < 0 && ActingFaction != PlayerFactions.None)
            {
                LogMessage("No active missions.", true);
                LeaveLobby();
                return;
            }

            HostAccepted = true;

            AssignedCharIdx = hostAccept.charIdx;

            HostPosition = new Vector2(hostAccept.x, hostAccept.y);

            hostNamedMageKills = hostAccept.hostNamedMageKills;
            hostNgLevel = hostAccept.ngLevel;

            // Get the bounty seed and load platforms needed for the mission.
            BountyGenerator.seed = hostAccept.bountySeed;
            BountyGenerator.PopulateBounties(BountyGenerator.seed);

            if (ActingFaction != PlayerFactions.None)
            {
                GameSessionMgr.gameSession.StartTransition(hostAccept.missionId, GameSession.GameStateAction.Save);
            }
        }

        /// <summary>
        /// Runs on a client when the host reports accepting another player. That peer's entry
        /// becomes verified with the host-assigned character and faction, and a visiting faction is
        /// announced unless a map change or leave is pending.
        /// </summary>
        public void HostAcceptedPlayer(string playerId, HostAcceptPacket hostAccept)
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                if (networkPlayer.UnqiueId == playerId)
                {
                    PlayerFactions faction = (PlayerFactions)hostAccept.faction;
                    RemotePlayerData playerData = RemotePlayers[networkPlayer];
                    playerData.isHostVerified = true;
                    playerData.charIdx = hostAccept.charIdx;
                    playerData.faction = faction;
                    // its Connect came first: its character is made a hero now, so its PlayerSpawn lands
                    if (playerData.playerId >= 0)
                    {
                        UpdatePlayerRoleCharacter(PlayerMgr.player[playerData.playerId], playerData.charIdx, faction, false, false);
                    }
                    NetworkEvents.OnPlayerConnect(networkPlayer);

                    if (faction != PlayerFactions.None && faction != PlayerFactions.Invalid && !TransitioningMaps && LeaveLobbyFrame <= 0)
                    {
                        GameSessionMgr.gameSession.bigGameMessage.AddMatchmade(hostAccept.faction, networkPlayer.DisplayName);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Takes a remote player's ConnectPacket into the Player objects standing for them (the
        /// host's second one as well), taking free ones the first time.
        /// </summary>
        public unsafe void UpdateRemotePlayer(INetworkPlayer sender, ConnectPacket connectPacket)
        {
            RemotePlayerData playerData = RemotePlayers[sender];
            // At most two players per packet. A free Player slot is taken the first time each one
            // appears.
            for (int i = 0; i < connectPacket.playerCount && i < 2; i++)
            {
                int playerId = i == 0 ? playerData.playerId : playerData.player2Id;
                if (playerId < 0)
                {
                    Player freePlayer = PlayerMgr.FindNextAvailablePlayer();
                    if (freePlayer == null)
                    {
                        LogError("No available Player objects for remote player.", "");
                        // Running out of slots returns early, skipping the co-op flag and the
                        // scaling update below.
                        return;
                    }
                    playerId = freePlayer.ID;
                    if (i == 0)
                    {
                        playerData.playerId = playerId;
                    }
                    else
                    {
                        playerData.player2Id = playerId;
                    }
                    // another player the host let in before: its character is made a hero, so its PlayerSpawn lands
                    if (i == 0 && !sender.IsHost && playerData.isHostVerified)
                    {
                        UpdatePlayerRoleCharacter(PlayerMgr.player[playerId], playerData.charIdx, playerData.faction, false, false);
                    }
                }

                Player player = PlayerMgr.player[playerId];
                player.isLocal = false;
                player.faction.useNetworkFaction = true;
                // Players from the host peer always show as None, and others show the faction the
                // host assigned.
                player.faction.SetNetworkFaction(sender.IsHost ? PlayerFactions.None : playerData.faction);
                player.networkHideHelm = (connectPacket.flags & ConnectPacket.FLAG_HIDEHELM) != 0;
                if (i == 0)
                {
                    NetworkEvents.ReadPlayer(player, connectPacket.level, connectPacket.maxUpgrade, connectPacket.maxArtifactTier, connectPacket.nameLength, connectPacket.name, connectPacket.stats, connectPacket.equipment, connectPacket.equipmentUpgrade, connectPacket.cosmetics, connectPacket.abilityItemBits, (connectPacket.flags & ConnectPacket.FLAG_P1_HAZEBURNT) != 0);
                    // Key items are added one each, up to 32.
                    for (int k = 0; k < connectPacket.keyCount && k < 32; k++)
                    {
                        player.AddItem(connectPacket.keys[k], 1, 0);
                    }
                }
                else
                {
                    NetworkEvents.ReadPlayer(player, connectPacket.level2, connectPacket.maxUpgrade2, connectPacket.maxArtifactTier2, connectPacket.nameLength2, connectPacket.name2, connectPacket.stats2, connectPacket.equipment2, connectPacket.equipment2Upgrade, connectPacket.cosmetics2, connectPacket.abilityItemBits2, (connectPacket.flags & ConnectPacket.FLAG_P2_HAZEBURNT) != 0);
                }
            }

            // A None-faction peer while this client also acts as None is a co-op partner, which
            // IsRemoteCoopMode then reports.
            if (playerData.faction == PlayerFactions.None && ActingFaction == PlayerFactions.None)
            {
                hasRemoteCoopPlayer = true;
            }
            PlayerMgr.UpdateCoopScaling();
        }

        /// <summary>
        /// keepQueuedNetworkAction lets callers leave in order to run a queued create or join
        /// afterwards. Without it the queue is dropped and any search is reset with its item given
        /// back. The leave finishes in OnLobbyLeaveComplete.
        /// </summary>
        public void LeaveLobby(bool keepQueuedNetworkAction = false)
        {
            if (!keepQueuedNetworkAction)
            {
                queuedNetworkAction = null;

                ResetFindLobby(false);
            }

            if (networkMgrImpl.CurrentLobby != null)
            {
                LogMessage("Leaving lobby...", true);
                LeavingLobby = true;

                networkMgrImpl.LeaveLobby();
            }
            else
            {
                LogMessage("Can't leave lobby while not in a lobby.", false);
            }
        }

        /// <summary>
        /// Each peer's Player slots are cleaned up before the dictionary is emptied, then the co-op
        /// and helper counts are reset and co-op scaling recomputed.
        /// </summary>
        private void ClearRemotePlayers()
        {
            foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> networkPlayer in RemotePlayers)
            {
                CleanUpRemotePlayerData(networkPlayer.Key);
            }
            RemotePlayers.Clear();
            hasRemoteCoopPlayer = false;
            helperPlayerCount = 0;
            PlayerMgr.UpdateCoopScaling();
        }

        /// <summary>
        /// saveState is taken before TransitioningMaps is cleared: a leave during a map change
        /// skips the warping below unless a world warp is running. All timers, peers and the
        /// host-accept state are reset, and leaving as a guardian starts the guardian cooldown.
        /// </summary>
        public void OnLobbyLeaveComplete(bool wasHost, NetworkResult result, LeaveLobbyReason reason)
        {
            LogMessage("Leave lobby complete: " + reason + " : " + result, true);
            PlatformMgr.Instance.OnSessionEnd();

            bool saveState = !TransitioningMaps || GameSessionMgr.gameSession.worldWarpFrame > 0;

            TransitioningMaps = false;
            LeavingLobby = false;

            HostAcceptTimeoutFrame = 0;
            LeaveLobbyFrame = 0;
            VanquishedFrame = 0;
            ObliteratedFrame = 0;
            MissionFailedFrame = 0;
            IgnorePacketUntilLeave = false;

            HostAccepted = false;

            ClearRemotePlayers();

            if (ActingFaction == PlayerFactions.Oathbound || ActingFaction == PlayerFactions.Sheriff)
            {
                guardianCooldownFrame = guardianCooldown;
            }

            if (saveState)
            {
                // A queued join means the client goes straight into another lobby, so no warp
                // happens and ActingFaction stays as it is.
                if (queuedNetworkAction == null || queuedNetworkAction.Type != NetworkActionType.JoinLobby)
                {
                    if (GameState.state != 2 &&
                        !IgnorePacketUntilLeave && !shouldntWarpAfterLeave)
                    {
                        // A host only moves when asked to return to camp. A client always flags a
                        // map change and then goes home or restores its own world. Either one
                        // defers to the map load when a world warp is running.
                        if (wasHost)
                        {
                            if (shouldReturnToCampAfterLeave)
                            {
                                // There is a timing issue where lobby leave gets called before the current map finishes transitioning.
                                // Setting this transition to true ensures the game does not transition to the new map and proceeds to home.
                                TransitioningMaps = true;

                                if (GameSessionMgr.gameSession.worldWarpFrame > 0)
                                {
                                    NetworkEvents.shouldReturnHomeAfterMapLoad = true;
                                }
                                else
                                {
                                    StorageJobMgr.SaveAllLocal();
                                    GameSessionMgr.gameSession.StartHomeTransition();
                                }
                            }
                        }
                        else
                        {
                            TransitioningMaps = true;
                            if (shouldReturnToCampAfterLeave)
                            {
                                if (GameSessionMgr.gameSession.worldWarpFrame > 0)
                                {
                                    NetworkEvents.shouldReturnHomeAfterMapLoad = true;
                                }
                                else
                                {
                                    StorageJobMgr.SaveAllLocal();
                                    GameSessionMgr.gameSession.StartHomeTransition();
                                }
                            }
                            else
                            {
                                if (GameSessionMgr.gameSession.worldWarpFrame > 0)
                                {
                                    NetworkEvents.shouldReturnToWorldAfterMapLoad = true;
                                }
                                else
                                {
                                    // The local save happens only when the saved active mission is
                                    // -1, before restoring the client's own world.
                                    if (GameSessionMgr.gameSession.savedActiveMission == -1)
                                    {
                                        StorageJobMgr.SaveAllLocal();
                                    }
                                    GameSessionMgr.gameSession.StartTransition(-1, GameSession.GameStateAction.Restore);
                                }
                            }
                        }
                    }
                    ActingFaction = PlayerFactions.None;
                }
            }

            // A queued create, find or join left by LeaveLobby(true) or OnFindLobbyComplete starts
            // once the old lobby is gone.
            if (queuedNetworkAction != null)
            {
                switch (queuedNetworkAction.Type)
                {
                    case NetworkActionType.CreateLobby:
                    case NetworkActionType.FindLobby:
                    case NetworkActionType.JoinLobby:
                        queuedNetworkAction.Start();
                        break;
                }
            }

            shouldReturnToCampAfterLeave = false;
            shouldntWarpAfterLeave = false;
        }

        /// <summary>
        /// Every peer gets an entry before anything else. A host then refuses a join while a local
        /// player stands in the active arena, a MatchMadeFaction 5 join unless a BlueHeart peer is
        /// present, a 6 join unless a Shroud peer is, and any join without a free Player slot.
        /// Refused peers are kicked.
        /// </summary>
        public void OnPlayerJoined(INetworkPlayer networkPlayer)
        {
            LogMessage("OnPlayerJoined " + networkPlayer.UnqiueId, false);
            RemotePlayers[networkPlayer] = new RemotePlayerData();

            if (IsHost())
            {
                bool success = true;

                if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && GameSessionMgr.gameSession.mapMgr.arenas != null &&
                    GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                {
                    MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];

                    for (int i = 0; i < 7; i++)
                    {
                        Player player = PlayerMgr.player[i];
                        if (player.active && player.isLocal && arena.IsInRect(player.GetCharacter().loc))
                        {
                            LogMessage("Player tried to join but we're already in an active arena.", true);
                            success = false;
                            break;
                        }
                    }
                }

                if (networkPlayer.MatchMadeFaction == 5)
                {
                    bool foundBlueheart = false;
                    foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> player in RemotePlayers)
                    {
                        if (player.Value.faction == PlayerFactions.BlueHeart)
                        {
                            foundBlueheart = true;
                            break;
                        }
                    }

                    if (!foundBlueheart)
                    {
                        LogMessage("Sheriff joined but the Blueheart is already gone.", true);
                        success = false;
                    }
                }
                else if (networkPlayer.MatchMadeFaction == 6)
                {
                    bool foundShroud = false;
                    foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> player in RemotePlayers)
                    {
                        if (player.Value.faction == PlayerFactions.Shroud)
                        {
                            foundShroud = true;
                            break;
                        }
                    }

                    if (!foundShroud)
                    {
                        LogMessage("Oathbound joined but the Shroud is already gone.", true);
                        success = false;
                    }
                }

                queuedNetworkAction = null;
                RemotePlayers[networkPlayer].isHostVerified = true;

                Player nextFreePlayer = PlayerMgr.FindNextAvailablePlayer();
                if (nextFreePlayer == null)
                {
                    LogError("No available Player objects for player join.", "");
                    success = false;
                }

                if (success)
                {
                    UpdateMatchPlatforms();

                    // The new player's character slot equals its Player ID, and the entry records
                    // both along with the matched faction before the hero character is set up.
                    nextFreePlayer.charIdx = nextFreePlayer.ID;
                    RemotePlayers[networkPlayer].playerId = nextFreePlayer.ID;
                    RemotePlayers[networkPlayer].charIdx = nextFreePlayer.charIdx;
                    RemotePlayers[networkPlayer].faction = (PlayerFactions)networkPlayer.MatchMadeFaction;
                    UpdatePlayerRoleCharacter(nextFreePlayer, nextFreePlayer.charIdx, RemotePlayers[networkPlayer].faction, false, false);
                    // A Dawnlight ally starts an initial invasion cooldown, keeping one invader
                    // slot shut for a while.
                    if (RemotePlayers[networkPlayer].faction == PlayerFactions.Dawnlight)
                    {
                        SetInvasionCooldown(initialInvaderCooldown);
                    }

                    NetworkEvents.OnHostAccept(networkPlayer, RemotePlayers[networkPlayer].charIdx);
                    NetworkEvents.OnPlayerConnect(networkPlayer);

                    NetworkEvents.OnCharacterSync(NetworkEvents.CharacterSyncReason.PlayerConnect, networkPlayer);

                    GameSessionMgr.gameSession.bigGameMessage.AddMatchmade(networkPlayer.MatchMadeFaction, networkPlayer.DisplayName);
                }
                else
                {
                    KickPlayer(networkPlayer, KickPlayerPacket.KICK_REASON_INVALIDJOIN);
                }
            }
            else
            {
                // On a client, the host peer is trusted at once with character 0 and faction None.
                if (networkPlayer.IsHost)
                {
                    RemotePlayers[networkPlayer].isHostVerified = true;
                    RemotePlayers[networkPlayer].charIdx = 0;
                    RemotePlayers[networkPlayer].faction = PlayerFactions.None;
                }
            }
        }

        /// <summary>
        /// Deactivates both Player slots of the peer and plays the warp-out and sound at its
        /// character. The dictionary entry is left for the caller to remove.
        /// </summary>
        private void CleanUpRemotePlayerData(INetworkPlayer networkPlayer)
        {
            for (int i = 0; i < 2; i++)
            {
                int specificPlayerId = (i == 0 ? RemotePlayers[networkPlayer].playerId : RemotePlayers[networkPlayer].player2Id);
                if (specificPlayerId > -1)
                {
                    Player player = PlayerMgr.player[specificPlayerId];
                    Character character = CharMgr.character[player.charIdx];

                    player.active = false;
                    character.warp.SetWarpOut(2);
                    Sound.PlaySnd(Sound.sfxIdx, "summoned", character.loc, false, -1);

                    LogMessage("Player left (" + PlayerFaction.GetFactionName(player.faction.GetFaction()) + ")", true);
                }
            }
        }

        /// <summary>
        /// Silent while this client is itself leaving, so a full teardown does not show one notice
        /// per peer.
        /// </summary>
        public void DisplayPlayerLeftNotification(string name)
        {
            if (!Instance.LeavingLobby && Instance.LeaveLobbyFrame <= 0)
            {
                var notification = (LevelNotification)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(34);
                if (name != null)
                {
                    notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(888) + " " + name, 5.0f);
                }
                else
                {
                    notification.Activate(Chronicler.dialog.DialogMgr.GetLocStr(888), 5.0f);
                }
            }
        }

        /// <summary>
        /// Cleanup runs first, then reactions by faction, host cooldowns, removal, a platform
        /// recompute, and either re-advertising or leaving an empty lobby. The faction switches
        /// read the entry, so Remove has to stay after them.
        /// </summary>
        public void OnPlayerLeft(INetworkPlayer networkPlayer)
        {
            if (RemotePlayers.ContainsKey(networkPlayer))
            {
                DisplayPlayerLeftNotification(networkPlayer.DisplayName);

                CleanUpRemotePlayerData(networkPlayer);

                switch (RemotePlayers[networkPlayer].faction)
                {
                    // A co-op partner leaving ends the session for the host or a co-op client, and
                    // sends it home unless the outro is running.
                    case PlayerFactions.None:
                        hasRemoteCoopPlayer = false;
                        if (IsHost() || ActingFaction == PlayerFactions.None)
                        {
                            if (!OutroManager.active)
                            {
                                shouldReturnToCampAfterLeave = true;
                            }
                            LeaveLobby();
                        }
                        break;
                    // The invader a guardian was answering has left, so the guardian's mission
                    // completes.
                    case PlayerFactions.Shroud:
                        if (ActingFaction == PlayerFactions.Oathbound)
                        {
                            ConsiderCompleteMission();
                        }
                        break;
                    case PlayerFactions.BlueHeart:
                        if (IsHost() && GameSessionMgr.gameSession.HazeMode == GameSession.HazePhaseMode.BlueHeart && GameSessionMgr.gameSession.HazePhaseFrame > 0)
                        {
                            GameSessionMgr.gameSession.SetHazePhase(GameSession.HazePhaseMode.BlueHeart, 0);
                        }
                        if (ActingFaction == PlayerFactions.Sheriff)
                        {
                            ConsiderCompleteMission();
                        }
                        break;
                    case PlayerFactions.ChaosEater:
                        // Ends an active chaos haze phase by setting the BlueHeart phase to 0.
                        if (IsHost() && GameSessionMgr.gameSession.HazeMode == GameSession.HazePhaseMode.Chaos && GameSessionMgr.gameSession.HazePhaseFrame > 0)
                        {
                            GameSessionMgr.gameSession.SetHazePhase(GameSession.HazePhaseMode.BlueHeart, 0);
                        }
                        break;
                }

                if (IsHost())
                {
                    PlatformMgr.Instance.OnPlayerLeftSession(networkPlayer.UnqiueId);

                    switch (RemotePlayers[networkPlayer].faction)
                    {
                        // On the host, allies and guardians reduce the helper count; guardians
                        // also start the host-guardian cooldown. Invaders take an invasion
                        // cooldown slot and chaos starts its own cooldown, both of length 1200.
                        case PlayerFactions.None:
                        case PlayerFactions.Dawnlight:
                            helperPlayerCount--;
                            break;
                        case PlayerFactions.Sheriff:
                        case PlayerFactions.Oathbound:
                            guardianHostCooldownFrame = guardianHostCooldown;
                            helperPlayerCount--;
                            break;
                        case PlayerFactions.Shroud:
                        case PlayerFactions.BlueHeart:
                            SetInvasionCooldown(invaderCooldown);
                            break;
                        case PlayerFactions.ChaosEater:
                            chaosCooldownFrame = invaderCooldown;
                            break;
                    }
                }

                RemotePlayers.Remove(networkPlayer);
                UpdateMatchPlatforms();

                if (IsHost())
                {
                    // With peers left, or in the colosseum, the host re-advertises. Otherwise it
                    // leaves the empty lobby, queueing a fresh 5-player lobby when still in a live
                    // mission with co-op players standing.
                    if (RemotePlayers.Count > 0 || ColosseumMgr.IsActive)
                    {
                        UpdateLobbyAndMatchmaking();
                    }
                    else
                    {
                        if (GameSessionMgr.gameSession.missionState == 2 && GameSessionMgr.gameSession.activeMission > -1 && !PlayerMgr.GetAllCoopPlayersHazeburntOrDead())
                        {
                            queuedNetworkAction = new CreateLobbyNetworkAction(5, LobbyJoinability.Open, "");
                        }
                        else
                        {
                            queuedNetworkAction = null;
                        }

                        LeaveLobby(true);
                    }
                }

                PlayerMgr.UpdateCoopScaling();
            }
        }

        /// <summary>
        /// Written into that peer's own buffer and sent at once on the Events channel.
        /// </summary>
        public void KickPlayer(INetworkPlayer player, byte reason)
        {
            KickPlayerPacket packet = new KickPlayerPacket();
            packet.packetType = (byte)Networking.PacketType.KickPlayer;
            packet.reason = reason;
            WritePacket(player, packet, true);
        }

        /// <summary>
        /// Kicks every non-co-op peer and also clears joins still in progress, so none arrive after
        /// the kick.
        /// </summary>
        public void KickNonCoopPlayers(byte reason)
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                if (RemotePlayers[networkPlayer].faction != PlayerFactions.None)
                {
                    KickPlayer(networkPlayer, reason);
                }
            }
            networkMgrImpl.ClearPendingNetworkJoins();
        }

        public void KickNonCoopNonInvaderPlayers(byte reason)
        {
            for (int i = 0; i < RemotePlayers.Keys.Count; i++)
            {
                INetworkPlayer networkPlayer = RemotePlayers.Keys.ElementAt(i);

                RemotePlayerData data = RemotePlayers[networkPlayer];
                if (data.faction != PlayerFactions.None && !PlayerFaction.IsInvader(data.faction))
                {
                    KickPlayer(networkPlayer, reason);
                }
            }
        }

        /// <summary>
        /// Drains every filled buffer in the ring, each as its own datagram with the next sequence
        /// number.
        /// </summary>
        public void SendPacket(INetworkPlayer targetPlayer, SendBuffer sendBuffer, byte channel)
        {
            while (sendBuffer.ReadBuffer(++lastOutgoingNetworkUpdate, out byte[] buffer, out int byteCount))
            {
                networkMgrImpl.SendPacket(targetPlayer, buffer, byteCount, channel);
            }
        }

        /// <summary>
        /// Writes a packet to the event send buffer that is broadcast to every player in the lobby.
        /// </summary>
        public void WritePacket<T>(T packet, bool sendImmediately = false) where T : Packet
        {
            // Outside a lobby the packet is dropped, including its test hook.
            if (networkMgrImpl.CurrentLobby != null)
            {
                TestManager.Instance.OnOutPacket(packet);

                sendBuffers[Channel.Events].WritePacket(packet);

                if (sendImmediately)
                {
                    BroadcastPacket(sendBuffers[Channel.Events], Channel.Events);
                }
            }
        }

        /// <summary>
        /// Writes a packet to the send buffer for the specified player index.
        /// </summary>
        public void WritePacket<T>(int targerPlayerIndex, T packet) where T : Packet
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                TestManager.Instance.OnOutPacket(packet);

                foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> player in RemotePlayers)
                {
                    if (player.Value.playerId == targerPlayerIndex || player.Value.player2Id == targerPlayerIndex)
                    {
                        RemotePlayers[player.Key].sendBuffer.WritePacket(packet);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so an unknown peer throws.
        /// </summary>
        public void WritePacket<T>(INetworkPlayer targerPlayer, T packet, bool sendImmediately = false) where T : Packet
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                TestManager.Instance.OnOutPacket(packet);

                RemotePlayers[targerPlayer].sendBuffer.WritePacket(packet);

                if (sendImmediately)
                {
                    SendPacket(targerPlayer, RemotePlayers[targerPlayer].sendBuffer, Channel.Events);
                }
            }
        }

        /// <summary>
        /// Logs instead of writing when the host peer is not in RemotePlayers.
        /// </summary>
        public void WriteHostPacket<T>(T packet) where T : Packet
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                TestManager.Instance.OnOutPacket(packet);

                if (networkMgrImpl.CurrentLobby.HostPlayer != null && RemotePlayers.ContainsKey(networkMgrImpl.CurrentLobby.HostPlayer))
                {
                    RemotePlayers[networkMgrImpl.CurrentLobby.HostPlayer].sendBuffer.WritePacket(packet);
                }
                else
                {
                    LogMessage("Couldn't send host packet.", false);
                }
            }
        }

        /// <summary>
        /// Goes to the first co-op peer. Without sendImmediately the loop stops and Update's flush
        /// sends it later; with it, the buffer is sent now and the method returns.
        /// </summary>
        public void WriteCoopPacket<T>(T packet, bool sendImmediately = false) where T : Packet
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                TestManager.Instance.OnOutPacket(packet);

                foreach (KeyValuePair<INetworkPlayer, RemotePlayerData> player in RemotePlayers)
                {
                    // Right now we can only be co-op with the host so stop the search there.
                    if (player.Value.faction == PlayerFactions.None)
                    {
                        RemotePlayers[player.Key].sendBuffer.WritePacket(packet);
                        if (!sendImmediately)
                        {
                            break;
                        }
                        SendPacket(player.Key, RemotePlayers[player.Key].sendBuffer, Channel.Events);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each filled buffer gets one sequence number and is sent to every player listed in the
        /// lobby.
        /// </summary>
        public void BroadcastPacket(SendBuffer sendBuffer, byte channel)
        {
            if (networkMgrImpl.CurrentLobby != null)
            {
                while (sendBuffer.ReadBuffer(++lastOutgoingNetworkUpdate, out byte[] buffer, out int byteCount))
                {
                    foreach (INetworkPlayer player in networkMgrImpl.CurrentLobby.Players)
                    {
                        networkMgrImpl.SendPacket(player, buffer, byteCount, channel);
                    }
                }
            }
        }

        public static bool ShouldAcceptPacket(ushort prevUpdate, ushort newUpdate)
        {
            return true;
        }

        /// <summary>
        /// Datagram layout: 1 byte packet count, a 2-byte sequence, then the packets.
        /// Update-channel packets are applied here and every other packet goes to
        /// NetworkEvents.OnPacket in order. Returns false for an unknown sender or a gated packet.
        /// </summary>
        public bool OnPacketReceived(uint dataSize, byte[] data, int buffLocation, INetworkPlayer sender, byte channel)
        {
            // Returns true so the data counts as handled while waiting for the leave.
            if (IgnorePacketUntilLeave)
            {
                return true;
            }

            if (!RemotePlayers.ContainsKey(sender))
            {
                return false;
            }

            byte packetCount = data[buffLocation];
            ushort sequence = BitConverter.ToUInt16(data, buffLocation + 1);
            buffLocation += 3;

            RemotePlayerData remotePlayerData = RemotePlayers[sender];
            bool isHostUpdate = false;
            // The first datagram from a peer sets lastNetworkUpdate to one below its sequence.
            if (!remotePlayerData.receivedFirstUpdate)
            {
                remotePlayerData.receivedFirstUpdate = true;
                remotePlayerData.lastNetworkUpdate = (ushort)(sequence - 1);
            }

            for (int i = 0; i < packetCount; i++)
            {
                Networking.PacketType packetType = (Networking.PacketType)data[buffLocation];
                if (networkMgrImpl.GetChannelProperty(channel) == NetworkingCommon.ChannelProperty.UnreliableInOrder)
                {
                    isHostUpdate = sender.IsHost;
                    switch (packetType)
                    {
                        case Networking.PacketType.PlayerUpdate:
                        {
                            playerUpdatePacket = PlayerUpdatePacket.FromBytes(data, ref buffLocation);
                            // The extension counts toward packetCount, so i advances once more to
                            // step over it.
                            if ((playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_ISINTERACTING) != 0)
                            {
                                interactUpdatePacket = InteractiveUpdatePacketExtension.FromBytes(data, ref buffLocation);
                                i++;
                            }

                            // These skips happen after the bytes are read, so buffLocation stays
                            // aligned for the packets that follow.
                            if (TransitioningMaps || RemotePlayers[sender].playerId <= -1)
                            {
                                continue;
                            }

                            Player player;
                            if (sender.IsHost && playerUpdatePacket.playerIndex > 0)
                            {
                                if (RemotePlayers[sender].player2Id <= -1)
                                {
                                    continue;
                                }
                                player = PlayerMgr.player[RemotePlayers[sender].player2Id];
                            }
                            else
                            {
                                player = PlayerMgr.player[RemotePlayers[sender].playerId];
                            }
                            // The health bar is taken even when the rest of the update is ignored
                            // below.
                            player.networkHp = playerUpdatePacket.hp;

                            Character character = CharMgr.character[player.charIdx];
                            // A character held by a grab satellite or anchor keeps its local
                            // state.
                            if (!ShouldAcceptPacket(remotePlayerData.lastNetworkUpdate, sequence) || character.grabSatellite >= 0 || character.grabAnchor >= 0)
                            {
                                continue;
                            }

                            bool keyLeftWalk = false;
                            bool keyRightWalk = false;
                            bool keyLeftRun = false;
                            bool keyRightRun = false;
                            if ((playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_WALKING) != 0)
                            {
                                keyLeftWalk = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_MOVINGLEFT) != 0;
                                keyRightWalk = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_MOVINGRIGHT) != 0;
                            }
                            else
                            {
                                keyLeftRun = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_MOVINGLEFT) != 0;
                                keyRightRun = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_MOVINGRIGHT) != 0;
                            }

                            Vector2 packetLoc = new Vector2(playerUpdatePacket.x, playerUpdatePacket.y);
                            // With prediction on, the local position is kept and only snapped when
                            // something differs: a new animation, more than 500 units away, a
                            // sequence change, other movement keys or floating state, or
                            // trajectory components summing below 0.1. Otherwise only velocity and
                            // state are taken.
                            if (character.exists)
                            {
                                if (!enableAdvanceNetworkPrediction ||
                                    character.lastNetworkAnim != playerUpdatePacket.anim ||
                                    Vector2.Distance(character.loc, packetLoc) > 500f ||
                                    character.anim.sequence != playerUpdatePacket.animSquence ||
                                    character.keys.keyLeftRun != keyLeftRun ||
                                    character.keys.keyRightRun != keyRightRun ||
                                    character.keys.keyLeftWalk != keyLeftWalk ||
                                    character.keys.keyRightWalk != keyRightWalk ||
                                    character.floating != ((playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_FLOATING) != 0) ||
                                    playerUpdatePacket.trajx + playerUpdatePacket.trajy < 0.1f)
                                {
                                    character.lastNetworkAnim = playerUpdatePacket.anim;
                                    character.networkLocDelta = default(Vector2);
                                    character.loc = packetLoc;
                                }
                            }

                            character.traj.X = playerUpdatePacket.trajx;
                            character.traj.Y = playerUpdatePacket.trajy;

                            ConsiderUpdatingAnimation(character, playerUpdatePacket.animSquence, playerUpdatePacket.anim, playerUpdatePacket.animKey, playerUpdatePacket.state, playerUpdatePacket.animFrame, packetLoc);

                            // This reads draw.aiming before the packet's aiming flag is applied
                            // further down, so it follows the value from the previous update.
                            if (character.draw.aiming)
                            {
                                character.update.aimDisable = false;
                                character.draw.rangedDraw = true;
                            }
                            else
                            {
                                character.update.aimDisable = true;
                                character.draw.rangedDraw = false;
                            }

                            character.update.slowTime = playerUpdatePacket.slowTime;
                            character.state = playerUpdatePacket.state;

                            // Decodes the 0..65535 fixed-point timers back to 0..1.
                            character.update.dropFrame = playerUpdatePacket.dropFrame / 65535f;
                            character.update.parryFrame = playerUpdatePacket.parryFrame / 65535f;
                            character.update.staggerFrame = playerUpdatePacket.staggerFrame / 65535f;

                            // During "devour" the consumable index is forced to 1000 whatever the
                            // packet says.
                            if (character.anim.animName == "devour")
                            {
                                character.draw.consumableIdx = 1000;
                            }
                            else
                            {
                                character.draw.consumableIdx = playerUpdatePacket.consumableIdx;
                            }

                            character.keys.keyMove.Y = playerUpdatePacket.aimY;

                            character.face = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_FACE) != 0 ? 1 : 0;
                            character.draw.aiming = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_AIMING) != 0;
                            character.ethereal = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_ETHEREAL) != 0;
                            character.keys.keyBlock = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_BLOCKING) != 0;
                            character.keys.keyLeftRun = keyLeftRun;
                            character.keys.keyRightRun = keyRightRun;
                            character.keys.keyLeftWalk = keyLeftWalk;
                            character.keys.keyRightWalk = keyRightWalk;
                            character.keys.keyUp = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_KEYUP) != 0;
                            character.keys.keyDown = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_KEYDOWN) != 0;
                            character.anim.canInteract = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_CANINTERACT) != 0;
                            character.floating = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_FLOATING) != 0;
                            character.keys.keyHoldB = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_HOLDB) != 0;
                            player.equipment.currentWeaponSlot = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_WEAPONSLOT) != 0 ? 1 : 0;
                            // The zipline flag can only switch riding off here; it is never
                            // switched on from the network.
                            if (character.zipline.active)
                            {
                                character.zipline.active = (playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_RIDINGZIPLINE) != 0;
                            }

                            character.iteration = playerUpdatePacket.iteration;

                            if ((playerUpdatePacket.flags & PlayerUpdatePacket.FLAG_ISINTERACTING) != 0)
                            {
                                character.grabDist = interactUpdatePacket.grabdist;
                            }
                            continue;
                        }

                        case Networking.PacketType.CharacterUpdate:
                        {
                            // Mage (flag 2) and interaction (flag 32) extensions follow in that
                            // order, each counted as one packet.
                            characterUpdatePacket = CharacterUpdatePacket.FromBytes(data, ref buffLocation);
                            if ((characterUpdatePacket.flags & 2) != 0)
                            {
                                mageUpdatePacket = MageUpdatePacketExtension.FromBytes(data, ref buffLocation);
                                i++;
                            }
                            if ((characterUpdatePacket.flags & 32) != 0)
                            {
                                interactUpdatePacket = InteractiveUpdatePacketExtension.FromBytes(data, ref buffLocation);
                                i++;
                            }

                            if (TransitioningMaps)
                            {
                                continue;
                            }

                            // Only indexes 7 to 319 are accepted, matching the range the sender
                            // writes.
                            if (characterUpdatePacket.characterIndex < 7 || characterUpdatePacket.characterIndex >= 320)
                            {
                                continue;
                            }

                            Character updatedCharacter = CharMgr.character[characterUpdatePacket.characterIndex];
                            // The local character in that slot must have the same monster index
                            // and iteration as the sender's, or the packet is ignored.
                            if (!ShouldAcceptPacket(remotePlayerData.lastNetworkUpdate, sequence) || updatedCharacter.monsterIdx != characterUpdatePacket.monsterIndex || updatedCharacter.iteration != characterUpdatePacket.iteration)
                            {
                                continue;
                            }

                            if (updatedCharacter.dyingFrame == 0)
                            {
                                bool wasHit = (characterUpdatePacket.flags & 4) != 0;
                                // Remote state wins when the sender hit the character, or when
                                // this client has neither hit it within 2 s nor activated it
                                // within 10 s.
                                if (wasHit || (DateTime.Now - updatedCharacter.lastLocalHit > timeToControlAfterHit && DateTime.Now - updatedCharacter.lastLocalActivate > timeToControlAfterActivate))
                                {
                                    if (!updatedCharacter.exists || (!updatedCharacter.leap.active && !updatedCharacter.warp.active && !updatedCharacter.ignoreNetworkUpdatesUntilIdle))
                                    {
                                        ConsiderUpdatingAnimation(updatedCharacter, characterUpdatePacket.animSquence, characterUpdatePacket.anim, characterUpdatePacket.animKey, characterUpdatePacket.state, 0, default(Vector2));

                                        if (characterUpdatePacket.state == 2)
                                        {
                                            updatedCharacter.hoverTarg = new Vector2(characterUpdatePacket.hoverx, characterUpdatePacket.hovery);
                                        }
                                        else
                                        {
                                            updatedCharacter.traj = new Vector2(characterUpdatePacket.trajx, characterUpdatePacket.trajy);
                                        }

                                        updatedCharacter.update.slowTime = characterUpdatePacket.slowTime;
                                        updatedCharacter.charAI.targetIdx = characterUpdatePacket.targetIndex;

                                        // Movement keys come from the packet unless the character
                                        // is a non-mage monster with a target, its monster reports
                                        // idle or running, and it already holds a run or backup
                                        // key; in that case local AI keeps steering.
                                        if (updatedCharacter.mageIdx >= 0 || updatedCharacter.charAI.targetIdx < 0 || updatedCharacter.monsterIdx < 0 ||
                                            !MonsterCatalog.monsterDef[updatedCharacter.monsterIdx].gameMonster.GetIdleOrRunning(updatedCharacter) ||
                                            (!updatedCharacter.keys.keyLeftRun && !updatedCharacter.keys.keyRightRun && !updatedCharacter.keys.keyLeftBackup && !updatedCharacter.keys.keyRightBackup))
                                        {
                                            bool keyLeftBackup = false;
                                            bool keyRightBackup = false;
                                            bool keyLeftRun = false;
                                            bool keyRightRun = false;

                                            updatedCharacter.face = (characterUpdatePacket.flags & 1) != 0 ? 1 : 0;
                                            if ((characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_BACKUP) != 0)
                                            {
                                                keyLeftBackup = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_MOVINGLEFT) != 0;
                                                keyRightBackup = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_MOVINGRIGHT) != 0;
                                            }
                                            else
                                            {
                                                keyLeftRun = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_MOVINGLEFT) != 0;
                                                keyRightRun = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_MOVINGRIGHT) != 0;
                                            }

                                            updatedCharacter.keys.keyLeftRun = keyLeftRun;
                                            updatedCharacter.keys.keyRightRun = keyRightRun;
                                            updatedCharacter.keys.keyLeftBackup = keyLeftBackup;
                                            updatedCharacter.keys.keyRightBackup = keyRightBackup;
                                            updatedCharacter.keys.keyUp = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_KEYUP) != 0;
                                            updatedCharacter.keys.keyDown = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_KEYDOWN) != 0;
                                        }

                                        updatedCharacter.keys.keyBlock = (characterUpdatePacket.flags & CharacterUpdatePacket.FLAG_BLOCKING) != 0;
                                        updatedCharacter.state = characterUpdatePacket.state;

                                        // Clients take the low 4 bits as alert state and the high
                                        // 4 as job, matching the packing in
                                        // WriteCharacterUpdatePacket.
                                        if (!IsHost())
                                        {
                                            updatedCharacter.charAI.alertState = characterUpdatePacket.alertAndJobState & 15;
                                            updatedCharacter.charAI.alertFrame = 5;
                                            updatedCharacter.charAI.job.job = characterUpdatePacket.alertAndJobState >> 4;
                                            updatedCharacter.charAI.job.jobFrame = 5;
                                            updatedCharacter.boss = (characterUpdatePacket.flags & 8) != 0;
                                            updatedCharacter.anim.canInteract = (characterUpdatePacket.flags & 16) != 0;
                                            updatedCharacter.ethereal = (characterUpdatePacket.flags & 64) != 0;
                                            updatedCharacter.upTier = characterUpdatePacket.upTier;
                                        }

                                        // For mages and bosses the cooldown bits only set a floor:
                                        // attack to 1, strong and special to half of their
                                        // maximum.
                                        if (updatedCharacter.IsMageOrBoss())
                                        {
                                            if ((characterUpdatePacket.flags & 128) != 0)
                                            {
                                                updatedCharacter.charAI.job.attackCooldown = 1;
                                            }
                                            if ((characterUpdatePacket.flags & 256) != 0)
                                            {
                                                updatedCharacter.charAI.job.strongCooldown = updatedCharacter.charAI.job.strongCooldownMax / 2;
                                            }
                                            if ((characterUpdatePacket.flags & 512) != 0)
                                            {
                                                updatedCharacter.charAI.job.specialCooldown = updatedCharacter.charAI.job.specialCooldownMax / 2;
                                            }
                                        }

                                        if (updatedCharacter.IsMage())
                                        {
                                            Mage mage = updatedCharacter.AsMage();
                                            // The cycle only moves forward, calling NextCycle
                                            // until it catches up with the sender's.
                                            while (mage.cycle < mageUpdatePacket.mageCycle)
                                            {
                                                mage.NextCycle();
                                            }
                                            mage.phase = mageUpdatePacket.magePhase;
                                            mage.optional = (mageUpdatePacket.flags & 1) != 0;
                                            mage.missionInvisible = (mageUpdatePacket.flags & 2) != 0;
                                        }

                                        if ((characterUpdatePacket.flags & 32) != 0)
                                        {
                                            updatedCharacter.grabDist = interactUpdatePacket.grabdist;
                                        }

                                        // Only the host's health values are applied.
                                        if (sender.IsHost)
                                        {
                                            updatedCharacter.hp = characterUpdatePacket.hp;
                                        }

                                        Vector2 packetLoc = new Vector2(characterUpdatePacket.x, characterUpdatePacket.y);
                                        // An existing character records the position gap in
                                        // networkLocDelta instead of jumping; a hidden one is
                                        // placed, shown, and its mage record marked as existing.
                                        if (updatedCharacter.exists)
                                        {
                                            updatedCharacter.networkLocDelta = packetLoc - updatedCharacter.loc;
                                        }
                                        else
                                        {
                                            updatedCharacter.networkLocDelta = default(Vector2);
                                            updatedCharacter.loc = packetLoc;
                                            updatedCharacter.exists = true;
                                            if ((characterUpdatePacket.flags & 2) != 0 && mageUpdatePacket.mageIdx < 4)
                                            {
                                                GameSessionMgr.gameSession.mageMgr.mage[mageUpdatePacket.mageIdx].exists = true;
                                            }
                                        }

                                        // A remote hit stamps lastRemoteHit, and on a client also
                                        // clears the local hit, ending InControlOfCharacter's
                                        // takeover.
                                        if (wasHit)
                                        {
                                            updatedCharacter.lastRemoteHit = DateTime.Now;
                                            if (!IsHost())
                                            {
                                                updatedCharacter.lastLocalHit = DateTime.MinValue;
                                            }
                                        }
                                    }
                                }
                            }

                            // Host datagrams refresh the character's timestamp, which the stale
                            // sweep below reads.
                            if (isHostUpdate)
                            {
                                updatedCharacter.lastNetworkUpdate = DateTime.Now;
                            }
                            continue;
                        }

                        default:
                            // Only player and character updates may travel on the unreliable
                            // channel.
                            throw new InvalidOperationException("Unexpected packet type on the update channel: " + packetType);
                    }
                }

                // While changing maps or before the host has verified the sender, only HostAccept,
                // type 0, SyncFlags and KickPlayer pass; anything else returns false and drops the
                // rest of the datagram.
                if (TransitioningMaps || !remotePlayerData.isHostVerified)
                {
                    if (packetType != Networking.PacketType.HostAccept && packetType != 0 && packetType != Networking.PacketType.SyncFlags && packetType != Networking.PacketType.KickPlayer)
                    {
                        return false;
                    }
                }

                NetworkEvents.OnPacket(packetType, sender, data, ref buffLocation);
            }

            // After a host datagram, living characters of monster type 1 with no host update for
            // over a second are hidden and their warp and leap stopped.
            if (!TransitioningMaps && ShouldAcceptPacket(remotePlayerData.lastNetworkUpdate, sequence))
            {
                remotePlayerData.lastNetworkUpdate = sequence;
                if (isHostUpdate)
                {
                    for (int charIdx = 7; charIdx < 320; charIdx++)
                    {
                        Character staleCharacter = CharMgr.character[charIdx];
                        if (staleCharacter.exists && staleCharacter.dyingFrame == 0 && MonsterCatalog.monsterDef[staleCharacter.monsterIdx].type == 1 && DateTime.Now - staleCharacter.lastNetworkUpdate > TimeSpan.FromSeconds(1))
                        {
                            staleCharacter.exists = false;
                            staleCharacter.warp.active = false;
                            staleCharacter.leap.active = false;
                            if (staleCharacter.IsMage())
                            {
                                GameSessionMgr.gameSession.mageMgr.mage[staleCharacter.mageIdx].exists = false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each character at most once per batch, using bit ID % 64 + 1 of word ID / 64 (ID
        /// 70 uses bit 7 of word 1). Player characters, hidden ones, monster types 5, 2 and 3, and
        /// leaping characters are skipped. After writing, it recurses into the character's target.
        /// </summary>
        private void WriteCharacterUpdatePacket(Character character)
        {
            if ((updatedCharacters[character.ID / 64] & (1UL << (character.ID % 64 + 1))) != 0)
            {
                return;
            }
            updatedCharacters[character.ID / 64] |= 1UL << (character.ID % 64 + 1);

            int monsterType = MonsterCatalog.monsterDef[character.monsterIdx].type;
            if (character.playerIdx < 0 && character.exists && monsterType != 5 && monsterType != 2 && monsterType != 3 && !character.leap.active)
            {
                characterUpdatePacket.packetType = (byte)Networking.PacketType.CharacterUpdate;
                characterUpdatePacket.characterIndex = (ushort)character.ID;
                characterUpdatePacket.monsterIndex = (ushort)character.monsterIdx;
                characterUpdatePacket.x = character.loc.X;
                characterUpdatePacket.y = character.loc.Y;
                characterUpdatePacket.slowTime = character.update.slowTime;
                // In state 2 the hover trajectory is sent instead of the normal one, and the
                // receiver puts state-2 values into hoverTarg.
                characterUpdatePacket.trajx = character.state == 2 ? (short)character.hoverTraj.X : (short)character.traj.X;
                characterUpdatePacket.trajy = character.state == 2 ? (short)character.hoverTraj.Y : (short)character.traj.Y;
                characterUpdatePacket.hoverx = (short)character.hoverTarg.X;
                characterUpdatePacket.hovery = (short)character.hoverTarg.Y;
                // A living character with health below 1 still sends 1, so a live one never reads
                // as 0: 0.4 sends 1, 0 sends 0.
                characterUpdatePacket.hp = (ushort)(character.hp > 0 ? Math.Max(character.hp, 1f) : 0f);
                characterUpdatePacket.state = (byte)character.state;
                characterUpdatePacket.anim = (ushort)character.anim.pastSequences[character.anim.sequence].Key;
                characterUpdatePacket.animKey = (byte)character.anim.pastSequences[character.anim.sequence].Value;
                characterUpdatePacket.animSquence = character.anim.sequence;
                characterUpdatePacket.targetIndex = (short)character.charAI.targetIdx;
                // Alert state goes in the low 4 bits and job in the high bits; values over 15
                // would run into each other.
                characterUpdatePacket.alertAndJobState = (byte)(character.charAI.alertState + (character.charAI.job.job << 4));
                characterUpdatePacket.upTier = (byte)character.upTier;
                characterUpdatePacket.iteration = character.iteration;

                characterUpdatePacket.flags = character.face == 1 ? (ushort)1 : (ushort)0;
                characterUpdatePacket.flags |= (ushort)((character.keys.keyBlock && character.stamina > 0) ? CharacterUpdatePacket.FLAG_BLOCKING : 0);
                characterUpdatePacket.flags |= (ushort)((character.keys.keyLeftRun || character.keys.keyLeftWalk || character.keys.keyLeftBackup) ? CharacterUpdatePacket.FLAG_MOVINGLEFT : 0);
                characterUpdatePacket.flags |= (ushort)((character.keys.keyRightRun || character.keys.keyRightWalk || character.keys.keyRightBackup) ? CharacterUpdatePacket.FLAG_MOVINGRIGHT : 0);
                characterUpdatePacket.flags |= (ushort)((character.keys.keyLeftBackup || character.keys.keyRightBackup) ? CharacterUpdatePacket.FLAG_BACKUP : 0);
                characterUpdatePacket.flags |= (ushort)(character.keys.keyUp ? CharacterUpdatePacket.FLAG_KEYUP : 0);
                characterUpdatePacket.flags |= (ushort)(character.keys.keyDown ? CharacterUpdatePacket.FLAG_KEYDOWN : 0);
                // Bit 4 marks a local hit within the last 2 seconds and lets the receiver accept
                // this update over its own control.
                characterUpdatePacket.flags |= (ushort)(DateTime.Now - character.lastLocalHit <= timeToControlAfterHit ? 4 : 0);
                characterUpdatePacket.flags |= (ushort)(character.boss ? 8 : 0);
                characterUpdatePacket.flags |= (ushort)(character.IsMage() ? 2 : 0);
                characterUpdatePacket.flags |= (ushort)(character.anim.canInteract ? 16 : 0);
                characterUpdatePacket.flags |= (ushort)(character.grabDist != 0 ? 32 : 0);
                characterUpdatePacket.flags |= (ushort)(character.ethereal ? 64 : 0);
                characterUpdatePacket.flags |= (ushort)(character.charAI.job.attackCooldown >= 1 ? 128 : 0);
                characterUpdatePacket.flags |= (ushort)(character.charAI.job.strongCooldown >= character.charAI.job.strongCooldownMax / 2 ? 256 : 0);
                characterUpdatePacket.flags |= (ushort)(character.charAI.job.specialCooldown >= character.charAI.job.specialCooldownMax / 2 ? 512 : 0);

                // The extension sizes are reserved with the main packet so both extensions land in
                // the same datagram right after it.
                int extensionSize = 0;
                if (character.IsMage())
                {
                    extensionSize += mageUpdatePacket.Size();
                }
                if (character.grabDist != 0)
                {
                    extensionSize += interactUpdatePacket.Size();
                }

                sendBuffers[Channel.Updates].WritePacket(characterUpdatePacket, extensionSize);

                if (character.IsMage())
                {
                    Mage mage = character.AsMage();
                    mageUpdatePacket.mageIdx = (byte)character.mageIdx;
                    mageUpdatePacket.magePhase = (byte)mage.phase;
                    mageUpdatePacket.mageCycle = (byte)mage.cycle;
                    mageUpdatePacket.flags = mage.optional ? (byte)1 : (byte)0;
                    mageUpdatePacket.flags |= (byte)(mage.missionInvisible ? 2 : 0);
                    sendBuffers[Channel.Updates].WritePacket(mageUpdatePacket, 0);
                }

                if (character.grabDist != 0)
                {
                    interactUpdatePacket.grabdist = (short)character.grabDist;
                    sendBuffers[Channel.Updates].WritePacket(interactUpdatePacket, 0);
                }

                // Writing the target as well keeps attacker and target consistent; the bit set
                // ends any cycle between characters targeting each other.
                if (character.charAI.targetIdx >= 7 && character.charAI.targetIdx < 320 && CharMgr.character[character.charAI.targetIdx].exists)
                {
                    WriteCharacterUpdatePacket(CharMgr.character[character.charAI.targetIdx]);
                }
            }
        }

        /// <summary>
        /// Ignores animation or key indexes beyond the character's definition. A key strictly
        /// between the first and last is moved forward one (key 2 of 5 becomes 3). The animation
        /// restarts only on a state change for non-players, or when this sequence's recorded
        /// animation or key differs.
        /// </summary>
        private void ConsiderUpdatingAnimation(Character character, byte sequence, int anim, int key, int state, float frame, Vector2 loc)
        {
            int defIdx = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster.defIdx;
            Cyrira.character.def.CharDef charDef = CharDefMgr.charDefList[defIdx];
            if (anim >= charDef.animation.Count)
            {
                return;
            }

            int keyFrameCount = charDef.animation[anim].keyFrame.Count;
            if (key >= keyFrameCount)
            {
                return;
            }

            if (key > 0 && key < keyFrameCount - 1)
            {
                key++;
            }

            KeyValuePair<int, int> pastSequence;
            if ((character.state != state && character.playerIdx < 0) ||
                !character.anim.pastSequences.TryGetValue(sequence, out pastSequence) ||
                pastSequence.Key != anim ||
                pastSequence.Value != key)
            {
                // Player characters run the current animation's scripts and triggers before
                // switching, except on ladders; the grapple attack is never interrupted.
                if (character.playerIdx > -1)
                {
                    switch (character.anim.animName)
                    {
                        case "ladder":
                        case "ladderup":
                        case "ladderdown":
                        case "ladderupon":
                        case "ladderupoff":
                        case "ladderdownon":
                        case "ladderdownoff":
                            break;
                        case "grappleatk":
                            return;
                        default:
                            character.anim.DoScriptsAndTriggers();
                            break;
                    }
                }

                character.anim.SetAnimNameFromIdx(anim);
                // The sequence is stored one below the received value and the history is cleared
                // before jumping to the key.
                character.anim.sequence = (byte)(sequence - 1);
                character.anim.pastSequences.Clear();
                character.anim.Gotoframe(key);

                // Ladder animations also take the sender's position and frame so the climber stays
                // on the ladder.
                if (character.playerIdx > -1)
                {
                    switch (character.anim.animName)
                    {
                        case "ladder":
                        case "ladderup":
                        case "ladderdown":
                        case "ladderupon":
                        case "ladderupoff":
                        case "ladderdownon":
                        case "ladderdownoff":
                            character.loc = loc;
                            character.anim.frame = frame;
                            break;
                        case "treehook":
                            character.grabFlip = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only one end-of-mission timer can be pending. If one already is, or missionState is not
        /// 2, a leave is scheduled at twice the delay unless one is set: the default 5 leaves after
        /// 10.
        /// </summary>
        public void ConsiderCompleteMission(float frame = 5f)
        {
            if (GameSessionMgr.gameSession.missionState == 2 && MissionCompletedFrame <= 0 && MissionFailedFrame <= 0 && LeaveLobbyFrame <= 0)
            {
                LogMessage("ConsiderCompleteMission true", false);
                MissionCompletedFrame = frame;
            }
            else
            {
                if (LeaveLobbyFrame <= 0)
                {
                    LeaveLobbyFrame = frame * 2;
                }
                LogMessage("ConsiderCompleteMission false", false);
            }
        }

        /// <summary>
        /// Same gating as ConsiderCompleteMission, starting the failure timer instead.
        /// </summary>
        public void ConsiderFailMission(float frame = 5f)
        {
            if (GameSessionMgr.gameSession.missionState == 2 && MissionCompletedFrame <= 0 && MissionFailedFrame <= 0 && LeaveLobbyFrame <= 0)
            {
                LogMessage("ConsiderFailMission true", false);
                MissionFailedFrame = frame;
            }
            else
            {
                if (LeaveLobbyFrame <= 0)
                {
                    LeaveLobbyFrame = frame * 2;
                }
                LogMessage("ConsiderFailMission false", false);
            }
        }

        /// <summary>
        /// Needs no mission state; when a completion or failure is already pending, the leave falls
        /// back to twice the delay.
        /// </summary>
        public void ConsiderLeaveLobby(float frame = 5f)
        {
            if (MissionCompletedFrame <= 0 && MissionFailedFrame <= 0 && LeaveLobbyFrame <= 0)
            {
                LogMessage("ConsiderLeaveLobby true", false);
                LeaveLobbyFrame = frame;
            }
            else
            {
                if (LeaveLobbyFrame <= 0)
                {
                    LeaveLobbyFrame = frame * 2;
                }
                LogMessage("ConsiderLeaveLobby false", false);
            }
        }

        /// <summary>
        /// Unlike the other Consider methods, a refusal here schedules nothing.
        /// </summary>
        public void ConsiderShowVanquished(float frame = 5f)
        {
            if (GameSessionMgr.gameSession.missionState == 2 && MissionCompletedFrame <= 0 && MissionFailedFrame <= 0 && LeaveLobbyFrame <= 0)
            {
                LogMessage("ConsiderShowVanquished true", false);
                VanquishedFrame = frame;
            }
            else
            {
                LogMessage("ConsiderShowVanquished false", false);
            }
        }

        /// <summary>
        /// Posting and requesting are skipped when not logged in. Both pass the message
        /// dictionary's word hash along with the map.
        /// </summary>
        public void PostTemporaryMessage(int map, int messageLength, short[] message, Vector2 position)
        {
            if (IsLoggedIn)
            {
                networkMgrImpl.PostTemporaryMessage(MessageDictionary.wordsHash, map, messageLength, message, position);
            }
        }

        public void RequestTemporaryMessages(int map, int maxResults)
        {
            if (IsLoggedIn)
            {
                networkMgrImpl.RequestTempraryMessages(MessageDictionary.wordsHash, map, maxResults);
            }
        }

        /// <summary>
        /// Unlike posting and requesting, reading does not check login and goes straight to the
        /// implementation.
        /// </summary>
        public bool GetTemporaryMessage(int map, out List<TemporaryMessageEntry> outMessages)
        {
            return networkMgrImpl.GetTemporaryMessage(MessageDictionary.wordsHash, map, out outMessages);
        }

        public void SetNetworkSimulation(NetworkSimulation simulation)
        {
            networkMgrImpl.SetNetworkSimulation(simulation);
        }

        /// <summary>
        /// Logs the ticket JSON and hands it to the test manager.
        /// </summary>
        public void LogMatchmakingTicket(JSONObject data)
        {
            LogMessage(data.ToString(), false);
            TestManager.Instance.OnMatchmakingTicket(data);
        }

        public void LogMatchmakingTicketStatus(string status, JSONObject attributes)
        {
            TestManager.Instance.OnMatchStatus(status, attributes);
        }

        /// <summary>
        /// The values double as sendBuffers indexes and channel ids; Count sizes the array and
        /// bounds the broadcast loop.
        /// </summary>
        private class Channel
        {
            public static byte Updates = 0;
            public static byte Events = 1;
            public static byte Count = 2;
        }

        /// <summary>
        /// A ring of four 1200-byte datagrams. The writer fills the current one and moves on when
        /// the next packet will not fit, and the reader drains from its own index, stamping each
        /// sequence on the way out.
        /// </summary>
        public class SendBuffer
        {
            private List<byte[]> buffer = new List<byte[]>
            {
                new byte[1200],
                new byte[1200],
                new byte[1200],
                new byte[1200]
            };

            // 0: 1 byte packet count
            // 1-2: 2 byte sequence count
            private int[] bufferPos = new int[4] { 3, 3, 3, 3 };

            private int currentBufferWrite;
            private int currentBufferRead;

            private byte packetCount
            {
                get
                {
                    return buffer[currentBufferWrite][0];
                }
                set
                {
                    buffer[currentBufferWrite][0] = value;
                }
            }

            /// <summary>
            /// Adds the fill positions of buffers 0 through the write index, header bytes included;
            /// reports 0 when buffer 0 holds no packets.
            /// </summary>
            public int ByteCount()
            {
                int byteCount = 0;
                if (bufferPos[0] > 3)
                {
                    for (int i = 0; i < currentBufferWrite + 1; i++)
                    {
                        byteCount += bufferPos[i];
                    }
                }
                return byteCount;
            }

            /// <summary>
            /// Stamps the sequence into bytes 1 and 2 and hands out the buffer array itself, so the
            /// caller must send it before the next write reuses it. The read index only moves while
            /// it is behind the writer.
            /// </summary>
            public bool ReadBuffer(ushort sequence, out byte[] outBuffer, out int byteCount)
            {
                outBuffer = null;
                byteCount = 0;
                if (bufferPos[currentBufferRead] > 3)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(sequence), 0, buffer[currentBufferRead], 1, 2);

                    outBuffer = buffer[currentBufferRead];
                    byteCount = bufferPos[currentBufferRead];
                    bufferPos[currentBufferRead] = 3;

                    if (currentBufferRead != currentBufferWrite)
                    {
                        currentBufferRead = (currentBufferRead + 1) % buffer.Count;
                    }

                    return true;
                }
                return false;
            }

            /// <summary>
            /// Tries the write buffer; when packet plus extensionSize will not fit, it moves to the
            /// next one and tries again. Example: 1190 bytes used and a 20-byte packet moves on.
            /// Catching up to the read index means all four are full: it logs, leaves the lobby and
            /// returns false.
            /// </summary>
            public bool WritePacket<T>(T packet, int extensionSize = 0) where T : Packet
            {
                while (true)
                {
                    // Clear packet count when we are starting a new write.
                    if (bufferPos[currentBufferWrite] == 3)
                    {
                        // A fresh buffer (position 3, just past the header) has its packet count
                        // reset before the first write.
                        packetCount = 0;
                    }

                    if (buffer[currentBufferWrite].Length - bufferPos[currentBufferWrite] >= packet.Size() + extensionSize)
                    {
                        packet.ToBytes(buffer[currentBufferWrite], ref bufferPos[currentBufferWrite]);
                        packetCount++;

                        return true;
                    }
                    else
                    {
                        currentBufferWrite = (currentBufferWrite + 1) % buffer.Count;

                        Instance.LogMessage("Warning: Send buffer larger than MTU.", false);
                    }

                    // Our entire buffer loop was full.
                    if (currentBufferWrite == currentBufferRead)
                    {
                        Instance.LogError("Send buffer is full!", "");
                        Instance.LeaveLobby();
                        return false;
                    }
                }
            }
        };

        /// <summary>
        /// -1 means no Player slot assigned yet and Invalid means no faction set yet;
        /// OnPlayerJoined, HostAcceptedPlayer and UpdateRemotePlayer fill them in.
        /// </summary>
        public class RemotePlayerData
        {
            public int playerId = -1;
            public int player2Id = -1;
            public int charIdx = -1;
            public PlayerFactions faction = PlayerFactions.Invalid;
            public bool isHostVerified;
            /// <summary>
            /// Sequence tracking for this peer, started from its first datagram in
            /// OnPacketReceived.
            /// </summary>
            public ushort lastNetworkUpdate;
            public bool receivedFirstUpdate;
            /// <summary>
            /// Reliable per-peer queue, flushed on the Events channel each tick or at once by the
            /// sendImmediately writers.
            /// </summary>
            public SendBuffer sendBuffer = new SendBuffer();

            public bool IsCoopPlayer()
            {
                return faction == PlayerFactions.None;
            }
        };
    }
}
