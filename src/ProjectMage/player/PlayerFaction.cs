/*
 * Holds a player's faction state and persistent progress flags. PlayerFaction picks the active
 * faction from a local value, a network-assigned value or a colosseum override. It applies static
 * hostility rules between factions and uses the active faction to decide monster hostility, arena
 * triggering and XP loss on death. It also counts haze thefts toward rituals. PlayerFlags keeps a
 * list of string flags, a bounty bitmask tied to a seed, and a new-game level that is rebuilt from
 * prefixed flags after each load or copy. It serializes these to a binary stream in a fixed order
 * that Read must mirror.
 */
using System;
using System.Collections.Generic;
using Common;
using ProjectMage.hud;
using ProjectMage.gamestate;
using ProjectMage.character;
using ProjectMage.player.trophies;

namespace ProjectMage.player
{
	/// <summary>
	/// Per-player faction state owned by the Player given to the constructor, whose isLocal,
	/// character and AddItem calls the methods rely on.
	/// </summary>
	public class PlayerFaction
	{
        private Player p;
        public PlayerFactions faction; // for non networked games, player's faction
        /// <summary>
        /// Selects between faction and actingNetworkFaction in GetFaction. When false, IsInvader,
        /// GetIsHostileToMonsters, CanTriggerArena and DropXpOnDeath return their defaults whatever
        /// either field holds.
        /// </summary>
        public bool useNetworkFaction;

        // Network faction
        private PlayerFactions actingNetworkFaction;
        /// <summary>
        /// Countdown in the same units as frameTime that Update keeps cycling; callers can read it
        /// to pace hints.
        /// </summary>
        public float hintFrame;
        public const int MAX_INQUISITOR_KILL_BONUS = 2;
        public int inquisitorKills;
        public const int HAZE_TO_RITUAL = 3; // Player must steal hazes in multiples of this before a ritual occurs
        public const int RITUALS_TO_HUNT = 3; // Number of rituals the player must perform to complete them all
        public int hazeStolen;
        public int hazeRituals;
        public const int CHAOS_KILLS_TO_COMPLETE = 2;
        public bool chaosPresentReceived;

        /// <summary>
        /// Clears only the progress counters and leaves the faction selection untouched; Reset
        /// calls it as its last step.
        /// </summary>
        public void ResetStats()
        {
            hazeStolen = 0;
            hazeRituals = 0;
            inquisitorKills = 0;
            chaosPresentReceived = false;
        }

        /// <summary>
        /// Does not set useNetworkFaction, so the stored value is only read once that flag is true.
        /// </summary>
        public void SetNetworkFaction(PlayerFactions faction)
        {
            this.actingNetworkFaction = faction;
        }

		public PlayerFactions GetFaction()
		{
            // Checked before both faction fields: while the colosseum runs, the local player
            // reports None and every other player reports Gladiator.
            if (ColosseumMgr.IsActive)
            {
                if (p.isLocal)
                    return PlayerFactions.None;
                else
                    return PlayerFactions.Gladiator;
            }

            if (useNetworkFaction)
			    return actingNetworkFaction;
            return faction;
		}

        public void Update(float frameTime)
        {
            // Example: hintFrame 0.5 with frames of 1.0 gives -0.5, -1.5, -2.5, then -3.5, which
            // triggers a reroll to a value from 1 to 2.
            hintFrame -= frameTime;
            if (hintFrame < -3.0f)
            {
                hintFrame = Rand.GetRandomFloat(1.0f, 2.0f);
            }
        }

        /// <summary>
        /// Reset runs here so every field starts as None, false or zero.
        /// </summary>
        public PlayerFaction(Player p)
        {
            this.p = p;
            Reset();
        }
        public void Reset()
        {
            faction = PlayerFactions.None;
            useNetworkFaction = false;
            actingNetworkFaction = PlayerFactions.None;
            ResetStats();
        }

        /// <summary>
        /// Shared by all instances and used only by Update.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Display name for a faction; any value without a case, including Invalid, yields
        /// "Invalid".
        /// </summary>
        public static string GetFactionName(PlayerFactions faction)
        {
			switch (faction)
			{
				case PlayerFactions.None: return "No Faction";
                case PlayerFactions.Dawnlight: return "Dawnlight Order";
                case PlayerFactions.Shroud: return "Shrouded Alliance";
                case PlayerFactions.BlueHeart: return "Blueheart Runner";
                case PlayerFactions.Sheriff: return "Sheriff Inquisitor";
                case PlayerFactions.Oathbound: return "Oathbound Watcher";
                case PlayerFactions.ChaosEater: return "Chaos Eater";
                case PlayerFactions.Shadow: return "Shadow";
                case PlayerFactions.Gladiator: return "Gladiator";
				default: return "Invalid";
			}
        }

        /// <summary>
        /// Returns RGB components from 0 to 1. None, Shadow and any unlisted value keep the white
        /// default, and Shroud and Gladiator share pure red.
        /// </summary>
        public static Vector3 GetFactionColor(PlayerFactions faction)
        {
            float r = 1.0f, g = 1.0f, b = 1.0f;

            switch (faction)
            {
                case PlayerFactions.Dawnlight:
                    r = 1.0f; g = 1.0f; b = 0.0f;
                    break;
                case PlayerFactions.BlueHeart:
                    r = 0.0f; g = 0.0f; b = 1.0f;
                    break;
                case PlayerFactions.Shroud:
                    r = 1.0f; g = 0.0f; b = 0.0f;
                    break;
                case PlayerFactions.ChaosEater:
                    r = 1.0f; g = 0.0f; b = 1.0f;
                    break;
                case PlayerFactions.Sheriff:
                    r = 0.0f; g = 1.0f; b = 1.0f;
                    break;
                case PlayerFactions.Oathbound:
                    r = 1.0f; g = 1.0f; b = 1.0f;
                    break;
                case PlayerFactions.Gladiator:
                    r = 1.0f; g = 0.0f; b = 0.0f;
                    break;
            }
            return new Vector3(r, g, b);
        }

		/// <summary>
		/// Each call counts one stolen haze until every ritual is done; after that, calls change
		/// nothing. Every third haze completes a ritual and raises the ritual event at a point 200
		/// units up (negative y) from the character.
		/// </summary>
		public void HazeRitual()
		{
            if (!AllHazeRitualsComplete())
			{
				hazeStolen++;
                NetworkEvents.OnHazeStolen();

                if (hazeStolen % HAZE_TO_RITUAL == 0)
				{
                    hazeRituals++;
                    NetworkEvents.OnHazeRitual(p.GetCharacter().loc + new Vector2(0f, -200f));

                    // Example: the ninth haze makes 9 / 3 = 3, which reaches RITUALS_TO_HUNT, so
                    // the token is granted. Later calls stop at the guard above, so it is granted
                    // once until ResetStats.
                    if (AllHazeRitualsComplete())
                        p.AddItem("token_blueheart", 1, false);
				}
			}
		}

        public bool AllHazeRitualsComplete()
        {
            // Integer division: 8 stolen gives 2 and returns false; 9 gives 3 and returns true.
            return hazeStolen / HAZE_TO_RITUAL >= RITUALS_TO_HUNT;
        }

        #region Hostility Rules

        /// <summary>
        /// This function determines whether the two factions are hostile to each other.
        /// </summary>
        /// <param name="faction1">The attacker.</param>
        /// <param name="faction2">The target.</param>
        /// <returns>Hostility between the two factions.</returns>
        public static bool GetHostile(PlayerFactions faction1, PlayerFactions faction2)
        {
            // Hostility is symmetric: one direction is enough. Oathbound against Shroud is
            // hostile, while Oathbound against Dawnlight is not hostile either way.
            return GetHostileOneWay(faction1, faction2) || GetHostileOneWay(faction2, faction1);
        }

        /// <summary>
        /// This function determines whether the two factions are hostile to each other, viewing me as the attacker and the other faction as the defender.
        /// </summary>
        /// <param name="myfaction">The attacker's faction.</param>
        /// <param name="otherfaction">The defender's faction.</param>
        /// <returns>Hostility between the two factions.</returns>
        public static bool GetHostileOneWay(PlayerFactions myfaction, PlayerFactions otherfaction)
        {
            // Cases that break, and factions without a case such as None and Invalid, fall to
            // false. ChaosEater and Shadow return true even against their own faction.
            switch (myfaction)
            {
                // The ChaosEater is hostile towards everyone.
                case PlayerFactions.ChaosEater:
                    return true;

                // Oathbound are only hostile towards the Shroud.
                case PlayerFactions.Oathbound:
                    if (otherfaction == PlayerFactions.Shroud)
                        return true;
                    break;

                // Blueheart are hostile towards everyone but other Blueheart.
                case PlayerFactions.BlueHeart:
                    if (otherfaction == PlayerFactions.BlueHeart)
                        return false;
                    return true;

                // Dawnlight are hostile towards the Shroud, Blueheart, and Chaos.
                case PlayerFactions.Dawnlight:
                    if (otherfaction == PlayerFactions.Shroud || otherfaction == PlayerFactions.BlueHeart || otherfaction == PlayerFactions.ChaosEater)
                        return true;
                    break;

                // Sheriffs are hostile towards the Shroud, Blueheart, and Chaos.
                case PlayerFactions.Sheriff:
                    if (otherfaction == PlayerFactions.Shroud || otherfaction == PlayerFactions.BlueHeart || otherfaction == PlayerFactions.ChaosEater)
                        return true;
                    break;

                // Shroud are hostile towards everyone but the Shroud.
                case PlayerFactions.Shroud:
                    if (otherfaction == PlayerFactions.Shroud)
                        return false;
                    return true;
                case PlayerFactions.Shadow:
                    return true;
                case PlayerFactions.Gladiator:
                    // Depends only on global colosseum state, not on the other faction.
                    return ColosseumMgr.IsActive && ColosseumMgr.State == ColosseumMgr.ColosseumState.Combat; // Gladiators are only hostile during colosseum combat
            }

            // Everyone else isn't going to be hostile towards the other factions.
            return false;
        }

        /// <summary>
        /// Gladiator and Invalid have no true case, so they count as non-invaders.
        /// </summary>
        public static bool IsInvader(PlayerFactions faction)
        {
            switch (faction)
            {
                case PlayerFactions.Invalid: return false;
                case PlayerFactions.None: return false;
                case PlayerFactions.Dawnlight: return false;
                case PlayerFactions.Shroud: return true;
                case PlayerFactions.BlueHeart: return true;
                case PlayerFactions.Sheriff: return false;
                case PlayerFactions.Oathbound: return false;
                case PlayerFactions.ChaosEater: return true;
                case PlayerFactions.Shadow: return true;
            }
            return false;
        }

        /// <summary>
        /// Without a network faction this is always false, whatever the local faction field holds.
        /// </summary>
        public bool IsInvader()
        {
            if (useNetworkFaction)
                return IsInvader(actingNetworkFaction);
            return false;
        }

        /// <summary>
        /// This function determines whether this player is hostile towards monsters of the specified type.
        /// </summary>
        /// <param name="isBoss">True if the monster is a boss type, false otherwise.</param>
        /// <returns>Hostility towards monsters of the specified type.</returns>
        public bool GetIsHostileToMonsters(bool isBoss)
        {
            if (useNetworkFaction)
            {
                switch (actingNetworkFaction)
                {
                    case PlayerFactions.Invalid: return true;
                    case PlayerFactions.None: return true;
                    case PlayerFactions.Dawnlight: return true;
                    // A Shroud player attacks non-boss monsters only while the buff at index 14
                    // has a positive duration.
                    case PlayerFactions.Shroud: return p.GetCharacter().buffs.buff[14].duration > 0 && !isBoss;
                    case PlayerFactions.BlueHeart: return !isBoss;
                    case PlayerFactions.Sheriff: return !isBoss;
                    case PlayerFactions.Oathbound: return !isBoss;
                    case PlayerFactions.ChaosEater: return !isBoss;
                    // Shadow never fights monsters; Gladiator and other unlisted values fall
                    // through to the final true.
                    case PlayerFactions.Shadow: return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This function determines whether this player is able to trigger the arena.
        /// </summary>
        /// <returns>Ability to trigger the arena.</returns>
        public bool CanTriggerArena()
        {
            // Only Invalid, None, Dawnlight, unlisted values such as Gladiator, and non-network
            // play may trigger the arena.
            if (useNetworkFaction)
            {
                switch (actingNetworkFaction)
                {
                    case PlayerFactions.Invalid: return true;
                    case PlayerFactions.None: return true;
                    case PlayerFactions.Dawnlight: return true;
                    case PlayerFactions.Shroud: return false;
                    case PlayerFactions.BlueHeart: return false;
                    case PlayerFactions.Sheriff: return false;
                    case PlayerFactions.Oathbound: return false;
                    case PlayerFactions.ChaosEater: return false;
                    case PlayerFactions.Shadow: return false;
                }
            }
            return true;
        }

        #endregion

        #region Death Rules

        /// <summary>
        /// XP is dropped in non-network play or for Invalid and None; every other network faction
        /// keeps it.
        /// </summary>
        public bool DropXpOnDeath()
        {
            if (useNetworkFaction)
			{
				switch (actingNetworkFaction)
				{
					case PlayerFactions.Invalid:	return true;
					case PlayerFactions.None:		return true;
					case PlayerFactions.Dawnlight:	return false;
					case PlayerFactions.Shroud:		return false;
					case PlayerFactions.BlueHeart:	return false;
					case PlayerFactions.Sheriff:	return false;
					case PlayerFactions.Oathbound:	return false;
					case PlayerFactions.ChaosEater:	return false;
                    case PlayerFactions.Shadow:     return false;
                    default:                        return false;
				}
			}
			return true;
        }

        #endregion

        /// <summary>
        /// Copies only the local faction; network selection and ritual and kill counters stay as
        /// they were.
        /// </summary>
        internal void CopyFrom(PlayerFaction otherFaction)
        {
            faction = otherFaction.faction;
        }
    }

	/// <summary>
	/// Flag, bounty and new-game-level state for the Player passed to the constructor.
	/// </summary>
	public class PlayerFlags
	{
		private Player p;
		public List<string> flags;
		public int bountySeed;
		public int bountiesComplete;
		public int ngLevel;

        /// <summary>
        /// Prefix for new-game-level flags; level 2 is stored as "$&amp;ng_2".
        /// </summary>
        private const string NG_PREFIX = "$&ng_";

		/// <summary>
		/// Zeroes the count of eight named items, plus every upgrade without the PERMADEATH flag.
		/// It then rebuilds the flag list holding only the new level flag and any of seven kept
		/// flags that were present. Bounty state is cleared too.
		/// </summary>
		public void SetNG(int level, PlayerEquipment equipment)
		{
            //clear consumables and non-permadeath upgrades from equipment
            for (int i = 0; i < 8; i++)
            {
                String itmName = null;
                switch (i)
                {
                    case 0: itmName = "health_potion"; break;
                    case 1: itmName = "power_stones"; break;
                    case 2: itmName = "grappling_hook"; break;
                    case 3: itmName = "moon_stone"; break;
                    case 4: itmName = "parachute"; break;
                    case 5: itmName = "truedevour"; break;
                    case 6: itmName = "sight_potion"; break;
                    case 7: itmName = "blind_potion"; break;
                }
                foreach (PlayerItem itm in equipment.invItem)
                {
                    LootHero.loot.LootDef l = LootHero.loot.LootCatalog.lootDef[itm.lootIdx];
                    if (l.name == itmName)
                        itm.count = 0;
                    // Tested only on the first pass, so upgrades are cleared by one scan of the
                    // inventory instead of eight.
                    if (i == 0 && l.type == LootHero.loot.LootDef.TYPE_UPGRADE && !l.flags.Contains(LootHero.loot.LootFlags.PERMADEATH))
                        itm.count = 0;
                }
            }

            // Read before Reset, because Reset replaces the list and every flag would be lost.
            bool g = flags.Contains("v$t_AREA_NOWHERE");
            bool a = flags.Contains("dawnlight_saved");
            bool b = flags.Contains("shroud_saved");
            bool c = flags.Contains("blueheart_saved");
            bool d = flags.Contains("oath_saved");
            bool e = flags.Contains("sheriff_saved");
            bool f = flags.Contains("chaos_saved");
           
            // Dropping the old list also drops earlier level flags, so UpdateNG later finds
            // exactly this level.
            Reset();
            ngLevel = level;
            flags.Add(NG_PREFIX + ngLevel);
            if (g)
                flags.Add("v$t_AREA_NOWHERE");
            if (a)
                flags.Add("dawnlight_saved");
            if (b)
                flags.Add("shroud_saved");
            if (c)
                flags.Add("blueheart_saved");
            if (d)
                flags.Add("oath_saved");
            if (e)
                flags.Add("sheriff_saved");
            if (f)
                flags.Add("chaos_saved");
		}

		/// <summary>
		/// Rebuilds ngLevel as the highest numeric suffix among prefixed flags. A bare prefix or a
		/// non-numeric suffix is skipped, and no match leaves 0. Example: "$&amp;ng_1" and
		/// "$&amp;ng_3" give 3.
		/// </summary>
		public void UpdateNG()
		{
			ngLevel = 0;
			foreach (string flag in flags)
			{
                if (flag.StartsWith(NG_PREFIX) && flag.Length > NG_PREFIX.Length)
                {
                    int temp = 0;
                    if (int.TryParse(flag.Substring(NG_PREFIX.Length), out temp))
                    {
                        if (temp > ngLevel)
                            ngLevel = temp;
                    }
                }
			}
		}

        /// <summary>
        /// True when this player's level matches the level PlayerMgr reports; SetFlag relies on it.
        /// </summary>
        public bool IsCurrentNG()
        {
            return ngLevel == PlayerMgr.GetNgLevel();
        }

		public PlayerFlags(Player p)
		{
			this.p = p;
			Reset();
		}
		public void Reset()
		{
			// A new list is assigned rather than cleared, so any outside reference to the old list
			// keeps its contents.
			flags = new List<string>();
			bountySeed = 0;
			bountiesComplete = 0;
			ngLevel = 0;
		}

		public bool HasFlag(string flag)
		{
            // Also true when the remote config reports the flag, so SetFlag never adds such a flag
            // locally.
            return flags.Contains(flag) || NetworkingCommon.RemoteConfigMgr.Instance.HasFlag(flag);
		}

		/// <summary>
		/// Completion bits count only for the seed stored with them; a different seed reads as
		/// incomplete.
		/// </summary>
		public bool IsBountyComplete(int seed, int slot)
		{
			if (seed != bountySeed)
				return false;
			return (bountiesComplete & (1<<slot)) != 0;
		}

        /// <summary>
        /// Does nothing unless ngOverride is set or the level is current. It returns whether a
        /// newly added flag unlocked missions, and false when the flag already exists or is
        /// skipped.
        /// </summary>
        public bool SetFlag(string flag, bool showMissionUnlocks = true, bool ngOverride = false)
        {
            bool gotUnlockedMissions = false;

            if (ngOverride || IsCurrentNG())
            {
                if (!HasFlag(flag))
                {
                    flags.Add(flag);

                    GameConsole.WriteLine("SetFlag " + flag + " Player " + p.ID, true);

                    if (showMissionUnlocks)
                        gotUnlockedMissions = p.missions.CheckIfFlagUnlocksAnyMissions(flag);

                    // Only the local player runs trophy checks and marks the session as needing a
                    // closed check.
                    if (p.isLocal)
                    {
                        TrophyMgr.CheckFlag(flag, p, true);
                        GameSessionMgr.gameSession.needsCheckClosed = true;
                    }
                }
            }

            return gotUnlockedMissions;
        }

		/// <summary>
		/// A new seed discards all earlier bits. Example: seed 5 slot 2, then seed 5 slot 0 gives 5
		/// (binary 101); then seed 7 slot 1 gives 2.
		/// </summary>
		public void SetBountyComplete(int seed, int slot)
		{
			if (seed != bountySeed)
			{
				bountySeed = seed;
				bountiesComplete = 1<<slot;
			}
			else
				bountiesComplete |= 1<<slot;
		}

		/// <summary>
		/// Writes the count, each length-prefixed string, then the seed and the mask. ngLevel is
		/// not written because Read derives it, so both methods must keep this order.
		/// </summary>
		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(flags.Count);
			for (int i = 0; i < flags.Count; i++)
				writer.Write(flags[i]);
			writer.Write(bountySeed);
			writer.Write(bountiesComplete);
		}
		public void Read(System.IO.BinaryReader reader)
		{
			int count = reader.ReadInt32();
			flags = new List<string>();
			for (int i = 0; i < count; i++)
			{
				string s = reader.ReadString();
				flags.Add(s);
			}
			bountySeed = reader.ReadInt32();
			bountiesComplete = reader.ReadInt32();
			// Rebuilds ngLevel from the loaded flags, then adds a fixed flag when the level is
			// above zero and the flag is missing.
			UpdateNG();
            if (ngLevel > 0 && !flags.Contains("$1ntr0"))
            {
                flags.Add("$1ntr0");
            }
		}

        /// <summary>
        /// Copies the list element by element so later changes to either player stay separate.
        /// ngLevel is recomputed from the flags instead of copied.
        /// </summary>
        internal void CopyFrom(PlayerFlags otherFlags)
        {
            int cnt = otherFlags.flags.Count;
            flags = new List<string>();
            for (int i = 0; i < cnt; ++i)
                flags.Add(otherFlags.flags[i]);

            bountySeed = otherFlags.bountySeed;
            bountiesComplete = otherFlags.bountiesComplete;
            UpdateNG();
        }
	}

}
