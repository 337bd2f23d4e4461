/*
 * Runs a networked arena match as a static state machine that moves Inactive → FindingPlayers →
 * PreparingToStart → Combat → Completed, driven by Update(frameTime) once per frame. One shared
 * timer, frame, is reset at each transition and read by Update, TimeRamining and TimeMax, while
 * pFrame and pRemotePlayerCount keep the previous frame's values so Update can spot whole-second
 * ticks and lobby size changes. Seven-slot arrays indexed like PlayerMgr.player hold names, active
 * and early-leave flags, kills and streaks. StartCombat fills the names and flags, OnPlayerKill
 * updates the counts, and CompleteMatch ranks the slots and pays tokens to the main player based
 * on slot 0's kills.
 */
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using System.Text;
using System;
using System.Collections.Generic;
using Common;
using ProjectMage.character;
using System.Linq;
using Chronicler.dialog;

namespace ProjectMage
{
	public class ColosseumMgr
	{
		/// <summary>
		/// With the local player the lobby holds 6, shown as "n/6"; the host starts preparing
		/// automatically once 5 remote players are present.
		/// </summary>
		public const int MAX_REMOTE_PLAYERS = 5;
		/// <summary>
		/// Every 3 active players add one token to first and runner-up rewards, e.g. 7 active gives
		/// +2; with fewer than 3 the runner-up is not marked in the results.
		/// </summary>
		public const int ADDITIONAL_TOKEN_PLAYER_COUNT = 3;
		/// <summary>
		/// Only used by OnRespawn to pick a random arena spawn.
		/// </summary>
		private static Random rand = new Random();
		public const int COMBAT_TIME_IN_SECONDS = 5 * 60;

		/// <summary>
		/// Slots that go inactive with more than 15 s of combat left are flagged as leaving early;
		/// a match ended before twice that (30 s) gives no ranking or tokens.
		/// </summary>
		public const int COMBAT_LEAVE_EARLY_TIME_IN_SECONDS = 15;
		public const int MIN_COMBAT_TIME_IN_SECONDS = 2 * COMBAT_LEAVE_EARLY_TIME_IN_SECONDS;
		public const int PREPARE_TIME_IN_SECONDS = 10;
		/// <summary>
		/// Backing field; all changes should go through State so logging and coop scaling run.
		/// </summary>
		private static ColosseumState _state = ColosseumState.Inactive;
		/// <summary>
		/// Names and active flags are snapshotted in StartCombat, so the results still list players
		/// who dropped out.
		/// </summary>
		public static string[] playerNames = new string[7];
		public static bool[] playerActive = new bool[7];
		public static bool[] playerLeftEarly = new bool[7];
		/// <summary>
		/// Cleared only by ResetPlayerKills in FindPlayers, and only incremented while State is
		/// Combat.
		/// </summary>
		public static int[] PlayerKills = new int[7];
		/// <summary>
		/// Consecutive kills without dying; the victim's streak is zeroed on each kill.
		/// </summary>
		private static int[] killStreaks = new int[7];
		/// <summary>
		/// Built by CompleteMatch and shown by Update about 3 seconds after entering Completed.
		/// </summary>
		private static StringBuilder completeMessageSb = new StringBuilder();

		public static ColosseumState State
		{
			get { return _state; }
			set
			{
				if (_state != value)
				{
					ColosseumState oldState = _state;
					ColosseumMgr.LogMessage("Colosseum state " + _state.ToString() + " to " + value.ToString());
					_state = value;
					// Coop scaling is recalculated only when entering or leaving Inactive, not on
					// moves between the active phases.
					if (value == ColosseumState.Inactive || oldState == ColosseumState.Inactive)
					{
						PlayerMgr.UpdateCoopScaling();
					}
				}
			}
		}

		/// <summary>
		/// Unlike TimeRamining this is not clamped and ignores State, so it only means combat time
		/// left while in Combat; e.g. frame 310 gives -10.
		/// </summary>
		public static float GetTimeRemaining()
		{
			return COMBAT_TIME_IN_SECONDS - frame;
		}
		private static void LogMessage(string message)
		{
			NetworkMgr.Instance.LogMessage(message, false);
		}

		/// <summary>
		/// Seconds left in the current phase, never below 0. While searching with no remote players
		/// it stays at the full 60; once someone joins it counts down, e.g. 45 s after the last
		/// count change it returns 15.
		/// </summary>
		public static int TimeRamining
		{
			get
			{
				switch (State)
				{
					case ColosseumState.FindingPlayers:
						if (NetworkMgr.Instance.RemotePlayers.Count < 1)
						{
							return 60;
						}
						else
						{
							return Math.Max(0, 60 - (int)frame);
						}
					case ColosseumState.PreparingToStart:
						return Math.Max(0, PREPARE_TIME_IN_SECONDS - (int)frame);
					case ColosseumState.Combat:
						return Math.Max(0, COMBAT_TIME_IN_SECONDS - (int)frame);
					case ColosseumState.Inactive:
					case ColosseumState.Completed:
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Full length of the current phase, paired with TimeRamining; Inactive and Completed
		/// report the prepare length rather than 0.
		/// </summary>
		public static int TimeMax
		{
			get
			{
				switch (State)
				{
					case ColosseumState.FindingPlayers:
						return 60;
					case ColosseumState.PreparingToStart:
						return PREPARE_TIME_IN_SECONDS;
					case ColosseumState.Combat:
						return COMBAT_TIME_IN_SECONDS;
					case ColosseumState.Inactive:
					case ColosseumState.Completed:
					default:
						return PREPARE_TIME_IN_SECONDS;
				}
			}
		}

		/// <summary>
		/// Seconds since the last phase change; every transition sets it to 0 before switching
		/// State.
		/// </summary>
		private static float frame;
		/// <summary>
		/// frame as it was at the end of the previous Update, used to detect boundaries being
		/// crossed.
		/// </summary>
		private static float pFrame;
		private static int pRemotePlayerCount;

		public static void Update(float frameTime)
		{
			// Time is added before the state checks, so every branch sees this frame's elapsed
			// total; Inactive pins it back to 0.
			frame += frameTime;
			switch (State)
			{
				case ColosseumState.Inactive:
					frame = 0;
					break;
				case ColosseumState.FindingPlayers:
					bool countChanged = pRemotePlayerCount != NetworkMgr.Instance.RemotePlayers.Count;
					// A join or leave restarts the 60 s countdown.
					if (countChanged)
					{
						frame = 0;
						// the host searches again with the new count; that search's timeout starts the match
						NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
					}
					// Also refreshes every 10 s: e.g. pFrame 9.98 and frame 10.01 give 0 vs 1 in
					// the integer division.
					if (countChanged || (int)pFrame / PREPARE_TIME_IN_SECONDS != (int)frame / PREPARE_TIME_IN_SECONDS)
					{
						UpdatePlayerCountDisplay();
					}
					// Only the host auto-starts a full lobby, always at arena spawn 0.
					if (NetworkMgr.Instance.IsHost() && NetworkMgr.Instance.RemotePlayers.Count >= MAX_REMOTE_PLAYERS)
					{
						PrepareToStart(0);
					}
					break;
				case ColosseumState.PreparingToStart:
					// If every opponent leaves during the countdown, the lobby goes back to
					// searching with a fresh timer.
					if (NetworkMgr.Instance.RemotePlayers.Count == 0)
					{
						frame = 0;
						State = ColosseumState.FindingPlayers;
						NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
					}
					else
					{
						// Fires once per whole second; e.g. pFrame 2.99 and frame 3.02 show 7
						// seconds left. When remain reaches 0 the final message shows on the same
						// frame combat starts.
						if ((int)frame != (int)pFrame)
						{
							int remain = PREPARE_TIME_IN_SECONDS - (int)frame;
							if (remain > 0)
							{
								ShowMessage(DialogMgr.GetLocStr(1125).Replace("[t0]", remain.ToString()));
							}
							else
							{
								ShowMessage(DialogMgr.GetLocStr(1141));
							}
						}
						if (frame >= PREPARE_TIME_IN_SECONDS)
						{
							StartCombat();
						}
					}
					break;
				case ColosseumState.Combat:
					// The match ends when all opponents are gone or 300 s have passed.
					if (NetworkMgr.Instance.RemotePlayers.Count == 0 || frame >= COMBAT_TIME_IN_SECONDS)
					{
						CompleteMatch();
					}
					else
					{
						for (int idx = 0; idx < 7; idx++)
						{
							// Flagged at most once per slot, and only while more than 15 s remain,
							// so a disconnect in the last 15 s does not count as leaving early.
							if (playerActive[idx] && !playerLeftEarly[idx] && COMBAT_TIME_IN_SECONDS - frame > COMBAT_LEAVE_EARLY_TIME_IN_SECONDS && !PlayerMgr.player[idx].active)
							{
								ColosseumMgr.LogMessage("Player left colosseum early: " + playerNames[idx]);
								playerLeftEarly[idx] = true;
							}
						}
					}
					break;
				case ColosseumState.Completed:
					// Opens the result choice exactly once, on the frame where the timer crosses 3
					// s.
					if (frame > 3f && pFrame <= 3f)
					{
						PlayerMgr.GetMainPlayer().menu.CloseAllNonHud(true);

						LevelMidChoice levelChoice = (LevelMidChoice)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_MID_CHOICE);
						levelChoice.SetChoice(LevelMidChoice.CHOICE_COLOSSEUM_COMPLETE, completeMessageSb.ToString(), Chronicler.dialog.DialogMgr.GetLocStr(1121), Chronicler.dialog.DialogMgr.GetLocStr(834));
						levelChoice.Activate();
					}
					break;
			}
			// Stored after every branch so the next frame compares against this frame's values.
			pFrame = frame;
			pRemotePlayerCount = NetworkMgr.Instance.RemotePlayers.Count;
		}

		public static void Deactivate()
		{
			State = ColosseumState.Inactive;
		}

		public static bool IsActive
		{
			get
			{
				return State != ColosseumState.Inactive;
			}
		}

		/// <summary>
		/// Starts a fresh search. Kills and streaks are zeroed here, and the main character's
		/// consumables, HP, MP and rage are refilled to their maximums.
		/// </summary>
		public static void FindPlayers()
		{
			frame = 0;
			State = ColosseumState.FindingPlayers;
			ResetPlayerKills();
			UpdatePlayerCountDisplay();
			Player player = PlayerMgr.GetMainPlayer();
			Character character = player.GetCharacter();
			player.equipment.ReplenishMaterialsAndConsumables();
			var mDef = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
			character.hp = mDef.gameMonster.GetMaxHP(character);
			character.mp = mDef.gameMonster.GetMaxMP(character);
			character.rage = character.GetPlayer().stats.GetMaxRage();
		}
		/// <summary>
		/// Lets the host start early with at least one opponent; it does nothing for clients or
		/// outside FindingPlayers.
		/// </summary>
		public static void ConsiderEarlyStart()
		{
			if (State == ColosseumState.FindingPlayers && NetworkMgr.Instance.IsHost())
			{
				if (NetworkMgr.Instance.RemotePlayers.Count > 0)
				{
					PrepareToStart(0);
				}
			}
		}

		/// <summary>
		/// index picks the arenaSpawn entry StartCombat will use. The host announces the start and
		/// updates matchmaking; a client stops its lobby from leaving when the host leaves.
		/// </summary>
		public static void PrepareToStart(int index)
		{
			spawnLocationIdx = index;
			frame = 0;
			State = ColosseumState.PreparingToStart;
			if (NetworkMgr.Instance.IsHost())
			{
				NetworkEvents.OnStartColosseum();
				NetworkMgr.Instance.UpdateLobbyAndMatchmaking();
			}
			else if (NetworkMgr.Instance.CurrentLobby != null)
			{
				NetworkMgr.Instance.CurrentLobby.ShouldLeaveIfHostLeaves = false;
			}
		}
		private static int spawnLocationIdx;

		/// <summary>
		/// Snapshots every slot's active flag and name and clears early-leave flags, then moves the
		/// main character to the chosen arena spawn through Restock and refills rage.
		/// </summary>
		public static void StartCombat()
		{
			frame = 0;
			State = ColosseumState.Combat;
			for (int i = 0; i < 7; i++)
			{
				playerActive[i] = PlayerMgr.player[i].active;
				playerNames[i] = PlayerMgr.player[i].name;
				playerLeftEarly[i] = false;
			}
			PlayerMgr.GetMainPlayer().menu.CloseAllNonHud(true);
			Vector2 location = GameSessionMgr.gameSession.mapMgr.arenaSpawn[spawnLocationIdx];
			Character character = PlayerMgr.GetMainPlayer().GetCharacter();
			ProjectMage.player.menu.levels.LevelCheckpoint.Restock(location, character.face, false);
			character.rage = character.GetPlayer().stats.GetMaxRage();
		}

		/// <summary>
		/// Counts only during Combat. The killer's count and streak rise before any message is
		/// chosen, so the first kill has streak 1. Messages go to a local death, to a kill between
		/// two other players, or to the main player's streak reaching 2, 5, 10, 15, 20, 25 or 30.
		/// </summary>
		public static void OnPlayerKill(Player killer, Player target)
		{
			if (State == ColosseumState.Combat)
			{
				PlayerKills[killer.ID]++;
				killStreaks[killer.ID]++;
				killStreaks[target.ID] = 0;
				if (target == PlayerMgr.GetMainPlayer())
				{
					ShowMessage(DialogMgr.GetLocStr(1127).Replace("[p0]", killer.name));
				}
				else if (killer != PlayerMgr.GetMainPlayer())
				{
					ShowMessage(DialogMgr.GetLocStr(1126).Replace("[p0]", killer.name).Replace("[p1]", target.name));
				}
				else // main player kills opponent
				{
					switch (killStreaks[killer.ID])
					{
						case 2:
							ShowMessage(DialogMgr.GetLocStr(1134));
							break;
						case 5:
							ShowMessage(DialogMgr.GetLocStr(1135));
							break;
						case 10:
							ShowMessage(DialogMgr.GetLocStr(1136));
							break;
						case 15:
							ShowMessage(DialogMgr.GetLocStr(1137));
							break;
						case 20:
							ShowMessage(DialogMgr.GetLocStr(1138));
							break;
						case 25:
							ShowMessage(DialogMgr.GetLocStr(1139));
							break;
						case 30:
							ShowMessage(DialogMgr.GetLocStr(1140));
							break;
					}
				}
			}
		}

		private static void UpdatePlayerCountDisplay()
		{
			// Shows remote count plus one over MAX_REMOTE_PLAYERS plus one, e.g. 2 opponents gives
			// "3/6".
			ShowMessage(DialogMgr.GetLocStr(1128) + "\n" + (NetworkMgr.Instance.RemotePlayers.Count + 1).ToString() + "/" + (MAX_REMOTE_PLAYERS + 1).ToString());
		}

		/// <summary>
		/// Builds the results text, awards tokens and leaves the lobby. Only active slots with
		/// kills that did not leave early can rank; an equal count never displaces first place but
		/// can take runner-up. E.g. kills 4,6,6,1 in slots 0-3 give first slot 1 and runner-up slot
		/// 2 (both 6), so slot 0 with 4 kills gets 1 token.
		/// </summary>
		private static void CompleteMatch()
		{
			int firstPlace = -1, firstPlaceKills = 0, runnerUp = -1, runnerUpKills = 0;
			completeMessageSb = new StringBuilder();
			if (frame >= MIN_COMBAT_TIME_IN_SECONDS)
			{
				int tokenAmount = 0;
				int activePlayerCount = 0;
				for (int i = 0; i < 7; i++)
				{
					if (playerActive[i])
					{
						++activePlayerCount;
						if (!playerLeftEarly[i] && PlayerKills[i] > 0)
						{
							if (PlayerKills[i] > firstPlaceKills)
							{
								runnerUp = firstPlace;
								runnerUpKills = firstPlaceKills;
								firstPlace = i;
								firstPlaceKills = PlayerKills[i];
							}
							else if (PlayerKills[i] > runnerUpKills)
							{
								runnerUp = i;
								runnerUpKills = PlayerKills[i];
							}
						}
					}
				}

				// Slot 0 tying or beating the top count gets 2 + active/3 tokens, e.g. 4 active
				// players gives 3.
				if (firstPlace >= 0 && PlayerKills[0] >= firstPlaceKills)
				{
					completeMessageSb.AppendLine(DialogMgr.GetLocStr(1130) + "\n" + DialogMgr.GetLocStr(1129));
					tokenAmount = 2 + (activePlayerCount / ADDITIONAL_TOKEN_PLAYER_COUNT);
				}
				else
				{
					completeMessageSb.AppendLine(DialogMgr.GetLocStr(1131) + "\n" + DialogMgr.GetLocStr(1129));
					// Matching the runner-up count gives 1 + active/3; otherwise any kill at all
					// gives 1 token.
					if (runnerUp >= 0 && PlayerKills[0] >= runnerUpKills)
					{
						tokenAmount = 1 + (activePlayerCount / ADDITIONAL_TOKEN_PLAYER_COUNT);
					}
					else if (PlayerKills[0] > 0)
					{
						tokenAmount = 1;
					}
				}

				var player = PlayerMgr.GetMainPlayer();

				if (tokenAmount > 0)
				{
					player.AddItem("token_arena", tokenAmount);
				}
				if (activePlayerCount / ADDITIONAL_TOKEN_PLAYER_COUNT <= 0)
				{
					runnerUp = -1;
				}

				List<int> playerIndicies = new List<int>();

				for (int i = 0; i < 7; i++)
				{
					if (playerActive[i])
					{
						playerIndicies.Add(i);
					}
				}
				// Sorts by kills, highest first; the 10000 offset pushes early leavers below
				// everyone else, and OrderBy keeps slot order for ties.
				playerIndicies = playerIndicies.OrderBy(x => -1 * (PlayerKills[x] - (playerLeftEarly[x] ? 10000 : 0))).ToList();
				completeMessageSb.AppendLine("");
				foreach (int i in playerIndicies)
				{
					string prefix = "";
					string suffix = "";
					// Paired marker characters wrap early leavers, players matching first-place
					// kills, or players matching runner-up kills, checked in that order.
					if (playerLeftEarly[i])
					{
						prefix = ((char)0x2f4).ToString();
						suffix = ((char)0x2f5).ToString();
					}
					else if (firstPlace >= 0 && PlayerKills[i] >= firstPlaceKills)
					{
						prefix = ((char)0x2ea).ToString();
						suffix = ((char)0x2eb).ToString();
					}
					else if (runnerUp >= 0 && PlayerKills[i] >= runnerUpKills)
					{
						prefix = ((char)0x2ef).ToString();
						suffix = ((char)0x2f0).ToString();
					}
					completeMessageSb.AppendLine(prefix + playerNames[i] + " (" + PlayerKills[i] + ")" + suffix);
				}
			}
			else
			{
				// A match shorter than MIN_COMBAT_TIME_IN_SECONDS gives no ranking list and no
				// tokens.
				completeMessageSb.AppendLine(DialogMgr.GetLocStr(1132) + "\n" + DialogMgr.GetLocStr(1129));
			}
			// The timer is reset so the Completed branch in Update can count its 3 s delay from
			// here.
			frame = 0;
			State = ColosseumState.Completed;
			NetworkMgr.Instance.shouldntWarpAfterLeave = true;
			NetworkMgr.Instance.LeaveLobby(false);
			ProjectMage.player.menu.levels.LevelCheckpoint.Restock(GameSessionMgr.gameSession.mapMgr.playerSpawn[0], 0, false);
		}

		private static void ResetPlayerKills()
		{
			for (int i = 0; i < 7; i++)
			{
				PlayerKills[i] = 0;
				killStreaks[i] = 0;
			}
		}

		/// <summary>
		/// Revives the main character and reports it to the network. During combat it redraws
		/// random arena spawns until one is more than 500 units from the current position;
		/// otherwise it uses player spawn 0.
		/// </summary>
		public static void OnRespawn()
		{
			Player player = PlayerMgr.GetMainPlayer();
			Character character = player.GetCharacter();
			{
				character.reviveFrame = 2;
				NetworkEvents.OnPlayerRevived(player.ID, true);
				player.equipment.CanReplenishConsumables();

				Vector2 location;
				if (State == ColosseumState.Combat)
				{
					do
					{
						location = GameSessionMgr.gameSession.mapMgr.arenaSpawn[rand.Next(GameSessionMgr.gameSession.mapMgr.arenaSpawn.Count)];
					}
					while (Vector2.Distance(location, character.loc) <= 500);
				}
				else
				{
					location = GameSessionMgr.gameSession.mapMgr.playerSpawn[0];
				}
				character.loc = location;
			}
		}

		/// <summary>
		/// Logs the text and shows it as a notification for 5 seconds.
		/// </summary>
		private static void ShowMessage(string message)
		{
			LogMessage(message);
			((LevelNotification)PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_NOTIFICATION)).Activate(message, 5f);
		}

		/// <summary>
		/// Gives a fixed refill count for three named loot items and returns true; any other item
		/// yields 0 and false.
		/// </summary>
		internal static bool GetReplenishAmount(LootHero.loot.LootDef lDef, out int amount)
		{
			switch (lDef.name)
			{
				case "health_potion":
					amount = 1;
					break;
				case "focus_potion":
					amount = 2;
					break;
				case "arrow":
					amount = 24;
					break;
				default:
					amount = 0;
					return false;
			}
			return true;
		}

		public enum ColosseumState
		{
			Inactive = 0,
			FindingPlayers = 1,
			PreparingToStart = 2,
			Combat = 3,
			Completed = 4
		}



	}
}
