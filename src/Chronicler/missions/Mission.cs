/*
 * Holds one mission definition: localized title and description text, hunt targets, mission flags,
 * area and challenge tier, runes, unlock names and a table of typed fields. From these it builds
 * the binary record, the player's completion flag and the long description text. The BinaryReader
 * constructor and Write must walk the same order of values. MissionCatalog reads a list of these
 * and then calls SetAreaTier on each, which scans that same catalog. Bounty missions track
 * completion per seed and slot instead of by a named flag. The getters index 13-entry language
 * arrays by Game1.language, so that value must stay below 13.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LootHero.loot;
using ProjectMage;
using ProjectMage.player;
using ProjectMage.gamestate;
using Seltenix.hud;
using System.Text;

namespace Chronicler.missions
{
	public class Mission
	{
		/// <summary>
		/// Per-language StringBuilder copies of the title and description, indexed like _title and
		/// _desc. Only SetTitle and SetDescription keep them in step; writing _title or _desc
		/// directly leaves these unchanged.
		/// </summary>
		private StringBuilder[] titleStr = new StringBuilder[13];
		private StringBuilder[] descStr = new StringBuilder[13];
		/// <summary>
		/// Each entry is the title with one extra leading character, built in SetTitle.
		/// </summary>
		private StringBuilder[] completedTitleStr = new StringBuilder[13];

		public string[] _title = new string[13];
		public string[] _desc = new string[13];

		public string name;
		/// <summary>
		/// Tier of the world mission that covers this mission's area. It is set from challengeTier
		/// on read and recomputed by SetAreaTier.
		/// </summary>
		public int areaTier;

		public const int RUNE_COUNT = 5;

		public MissionFields fields;

		public List<MissionTarget> target;
		public List<int> flags;

		public int area;
		public int value;
		public int challengeTier;
		/// <summary>
		/// Always RUNE_COUNT long: every constructor and CopyFrom allocate five entries, and the
		/// binary record stores exactly five with no count before them.
		/// </summary>
		public int[] runes;
		public List<string> unlocks;

		public const int MISSION_TYPE_WORLD = 0;
		public const int MISSION_TYPE_MAIN = 1;
		public const int MISSION_TYPE_SIDE = 2;
		public const int MISSION_TYPE_BOUNTY = 3;
		public const int MISSION_TYPE_QUICKPLAY = 4;
		public const int MISSION_TYPE_BOUNTY_TEMPLATE = 5;
		public const int MISSION_TYPE_GAUNTLET = 6;
		/// <summary>
		/// The type and field names some callers use. The saved game is the world mission the
		/// player roams between hunts; the faction a quickplay portal joins is the join string.
		/// </summary>
		public const int TYPE_QUICKPLAY = MISSION_TYPE_QUICKPLAY;
		public const int TYPE_SAVED_GAME = MISSION_TYPE_WORLD;
		public const int FIELD_FACTION = MissionFields.FIELD_JOIN_STRING;
		/// <summary>
		/// Journal missions are the named main hunts (a new journal entry); event missions are the
		/// side hunts that unlock from targets shared with a completed mission.
		/// </summary>
		public static class eType
		{
			public const int Journal = MISSION_TYPE_MAIN;
			public const int Event = MISSION_TYPE_SIDE;
		}
		/// <summary>
		/// seed and bountySlot matter only for bounty missions, where they key completion. Neither
		/// is written by Write nor copied by CopyFrom.
		/// </summary>
		public int seed;
		public int bountySlot;

		public string GetTitle()
		{
			return _title[Game1.language];
		}

		public string GetDescription()
		{
			return _desc[Game1.language];
		}

		public string GetTitle( int language )
		{
			return _title[language];
		}

		public string GetDescription( int language )
		{
			return _desc[language];
		}

		/// <summary>
		/// Updates the string and both StringBuilder caches for one language together, so
		/// GetTitleStr and GetCompletedTitleStr agree with GetTitle.
		/// </summary>
		public void SetTitle(string newTitle, int language )
		{
			_title[language] = newTitle;
			titleStr[language] = new StringBuilder(newTitle);
			completedTitleStr[language] = new StringBuilder("ʯ" + newTitle);
		}

		public void SetDescription(string newDesc, int language )
		{
			_desc[language] = newDesc;
			descStr[language] = new StringBuilder(newDesc);
		}

		/// <summary>
		/// Bounties record completion under their seed and slot rather than a flag name, so two
		/// bounties with the same name but different seeds stay separate. Every other type sets the
		/// named flag.
		/// </summary>
		public void SetMissionFlag(Player p)
		{
			if (GetMissionType() != MISSION_TYPE_BOUNTY)
			{
				p.flags.SetFlag(GetMissionFlag(), true, false);
			}
			else
			{
				p.flags.SetBountyComplete(seed,bountySlot);
			}
		}

		public bool HasMissionFlag(Player p)
		{
			if (GetMissionType() != MISSION_TYPE_BOUNTY)
			{
				return p.flags.HasFlag(GetMissionFlag());
			}
			else
			{
				return p.flags.IsBountyComplete(seed,bountySlot);
			}
		}

		public string GetMissionFlag()
		{
			if (GetMissionType() == MISSION_TYPE_BOUNTY)
			{
				return "@misn_" + name + "_" + seed;
			}
			return "@misn_" + name;
		}

		/// <summary>
		/// Clears only the runtime progress of each target; definition data and player flags are
		/// left as they are.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < target.Count; i++)
			{
				MissionTarget targ = target[i];
				targ.targetKillCount = 0;
				targ.targetMageIdx = -1;
			}
		}

		/// <summary>
		/// World missions take their own challengeTier. Any other type takes the challengeTier of
		/// the last world mission in MissionCatalog with the same area, and stays 0 when none
		/// matches, so the catalog must be fully loaded first.
		/// </summary>
		public void SetAreaTier()
		{
			areaTier = 0;

			int missionType = GetMissionType();

			if (missionType == MISSION_TYPE_WORLD)
			{
				areaTier = challengeTier;
				return;
			}

			for (int i = 0; i < MissionCatalog.mission.Count; i++)
			{
				Mission mission = MissionCatalog.mission[i];
				if (mission.GetMissionType() == MISSION_TYPE_WORLD && mission.area == area)
				{
					areaTier = mission.challengeTier;
				}
			}
		}

		/// <summary>
		/// Maps the join string field (index 20, FIELD_JOIN_STRING) to a faction. Any other text,
		/// including null or empty, gives PlayerFactions.None.
		/// </summary>
		public PlayerFactions GetFactionIdx()
		{
			PlayerFactions faction = PlayerFactions.None;
			string factionStr = fields.missionField[20].strData;
			switch (factionStr)
			{
				case "blueheart":
					faction = PlayerFactions.BlueHeart;
					break;
				case "dawnlight":
					faction = PlayerFactions.Dawnlight;
					break;
				case "shroud":
					faction = PlayerFactions.Shroud;
					break;
				case "sheriff":
					faction = PlayerFactions.Sheriff;
					break;
				case "oathbound":
					faction = PlayerFactions.Oathbound;
					break;
				case "chaos":
					faction = PlayerFactions.ChaosEater;
					break;
			}
			return faction;
		}

		/// <summary>
		/// Default fields leave the type at 0, which is MISSION_TYPE_WORLD. Callers building
		/// another kind must set FIELD_TYPE themselves, as the catalog does for blank bounties.
		/// </summary>
		public Mission()
		{
			for (int i = 0; i < _title.Length; i++)
			{
				SetTitle("New Mission", i);
			}

			for (int i = 0; i < _desc.Length; i++)
			{
				SetDescription("Mission description.", i);
			}

			target = new List<MissionTarget>();
			flags = new List<int>();
			runes = new int[RUNE_COUNT];
			unlocks = new List<string>();
			fields = new MissionFields();
		}

		public StringBuilder GetTitleStr()
		{
			return titleStr[Game1.language];
		}

		public StringBuilder GetCompletedTitleStr()
		{
			return completedTitleStr[Game1.language];
		}

		public StringBuilder GetDescStr()
		{
			return descStr[Game1.language];
		}

		public Mission(Mission copyMission)
		{
			CopyFrom(copyMission);
		}

		/// <summary>
		/// Deep copies targets, flags, runes, unlocks and fields. The StringBuilder caches are
		/// assigned by reference, so they are shared with the source.
		/// </summary>
		public void CopyFrom(Mission copyMission)
		{
			name = copyMission.name;

			for (int i = 0; i < 13; i++)
			{
				this._title[i] = copyMission._title[i];
				this.titleStr[i] = copyMission.titleStr[i];
				this.completedTitleStr[i] = copyMission.completedTitleStr[i];
				this._desc[i] = copyMission._desc[i];
				this.descStr[i] = copyMission.descStr[i];
			}

			target = new List<MissionTarget>();
			for (int i = 0; i < copyMission.target.Count; i++)
			{
				target.Add(new MissionTarget(copyMission.target[i]));
			}
			flags = new List<int>();
			for (int i = 0; i < copyMission.flags.Count; i++)
			{
				flags.Add(copyMission.flags[i]);
			}
			area = copyMission.area;
			value = copyMission.value;
			challengeTier = copyMission.challengeTier;
			runes = new int[RUNE_COUNT];
			for (int i = 0; i < RUNE_COUNT; i++)
			{
				runes[i] = copyMission.runes[i];
			}
			unlocks = new List<string>();
			for (int i = 0; i < copyMission.unlocks.Count; i++)
			{
				unlocks.Add(copyMission.unlocks[i]);
			}
			fields = new MissionFields(copyMission.fields);
		}

		/// <summary>
		/// Linear search of this mission's own flag list; it does not touch the player flags used
		/// by HasMissionFlag.
		/// </summary>
		public bool HasFlag(int idx)
		{
			for (int i = 0; i < flags.Count; i++)
			{
				if (flags[i] == idx)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reads the layout Write produces, in the same order: name, 13 titles, 13 descriptions,
		/// counted targets, counted flags, area, value, challengeTier, five runes, counted unlocks,
		/// then the field table.
		/// </summary>
		public Mission( BinaryReader reader )
		{
			name = reader.ReadString();
			target = new List<MissionTarget>();

			for (int i = 0; i < _title.Length; i++)
			{
				SetTitle(reader.ReadString(), i);
			}

			for (int i = 0; i < _desc.Length; i++)
			{
				SetDescription(reader.ReadString(), i);
			}
				            
			MissionTarget missionTarget;
            int targetCount = reader.ReadInt32();
            for (int i = 0; i < targetCount; i++)
            {
				missionTarget = new MissionTarget(reader);
				target.Add(missionTarget);
			}

			flags = new List<int>();
			int flagCount = reader.ReadInt32();
			for (int i = 0; i < flagCount; i++)
			{
				flags.Add(reader.ReadInt32());
			}

			area = reader.ReadInt32();
			value = reader.ReadInt32();
			challengeTier = reader.ReadInt32();
			runes = new int[RUNE_COUNT];
			for (int i = 0; i < RUNE_COUNT; i++)
			{
				runes[i] = reader.ReadInt32();
			}
			unlocks = new List<string>();
			int unlockCount = reader.ReadInt32();
			for (int i = 0; i < unlockCount; i++)
			{
				unlocks.Add(reader.ReadString());
			}
			fields = new MissionFields(reader);
			// Provisional value; MissionCatalog.Read replaces it through SetAreaTier once all
			// missions are loaded.
			areaTier = challengeTier;			
		}

		/// <summary>
		/// Any change to this order must be matched in the BinaryReader constructor, or every later
		/// mission in the stream is misread.
		/// </summary>
		internal void Write(BinaryWriter writer)
		{
			writer.Write(name);
			for (int i = 0; i < _title.Length; i++)
			{
				writer.Write(_title[i]);
			}
			for (int i = 0; i < _desc.Length; i++)
			{
				writer.Write(_desc[i]);
			}

			writer.Write(target.Count);
            for (int i = 0; i < target.Count; i++)
            { 
				target[i].Write(writer);
			}
			writer.Write(flags.Count);
			for (int i = 0; i < flags.Count; i++)
			{
				writer.Write(flags[i]);
			}
			writer.Write(area);
			writer.Write(value);
			writer.Write(challengeTier);
			for (int i = 0; i < RUNE_COUNT; i++)
			{
				writer.Write(runes[i]);
			}
			writer.Write( unlocks.Count );
			for (int i = 0; i < unlocks.Count; i++)
			{
				writer.Write( unlocks[i] );
			}
			fields.Write(writer);
		}

		/// <summary>
		/// Relies on MissionFields keeping its list sorted, so that index FIELD_TYPE holds the
		/// field with that ID.
		/// </summary>
		public int GetMissionType()
		{
			return fields.missionField[MissionFields.FIELD_TYPE].iData;
		}

		/// <summary>
		/// Builds the text in sections: a header with area and displayed tier for non-world
		/// missions, the description, target lines, reward lines and a final line with two numbers.
		/// World missions stop after the description. As a side effect it fills Text.lootDefIdx, so
		/// each loot character in the string maps back to a loot entry.
		/// </summary>
		public string GetLongDescription( bool runeBox, bool coop )
		{
			string str = "";

			// The local shadows the field with the adjusted tier. The header shows it plus one, so
			// adjusted tier 0 reads as 1.
			int challengeTier = GameSessionMgr.gameSession.missionTierAdjustor.GetNGAdjustedTier(this.challengeTier);

			if (GetMissionType() != MISSION_TYPE_WORLD)
			{
				str += "˯" + Chronicler.dialog.LocStrings.GetLocStr(351) + ": " + "˰" + MissionAreas.GetAreaName(area) + ", " + "ˬ" + Chronicler.dialog.LocStrings.GetLocStr(1065) + ": " + "˭" + ( challengeTier + 1).ToString() + "\r\n" + "˱" + "\r\n";
			}
			str += _desc[Game1.language] + "\r\n" + "˱" + "\r\n";
			if (GetMissionType() == MISSION_TYPE_WORLD)
			{
				return str;
			}
			for (int i = 0; i < target.Count; i++)
			{
				MissionTarget m = target[i];
				// Targets carrying flag 19 are left out of the list entirely.
				if (m.targetFlags.Contains(19))
				{
					continue;
				}
				// The completion mark is omitted when runeBox is true. The progress count appears
				// only for multi-kill targets still open: 2 of 5 kills shows (2/5), while 5 of 5
				// or a single-kill target shows none.
				str += "ʫ" + (runeBox ? "" : ( (m.targetKillCount < m.targetCount) ? "ʮ" : "ʯ")) + "˯" + m.title[Game1.language] + "˰" + ((m.targetCount > 1) & (m.targetKillCount < m.targetCount) ? " (" + m.targetKillCount + "/" + m.targetCount + ")" : "") + "\r\n";
				if (m.description[Game1.language] != "")
				{
					str += m.description[Game1.language] + "\r\n";
				}
			}
			if (target.Count > 0)
			{
				str += "˱" + "\r\n";
			}

			// Loot character slots start at 3, or 13 in coop. They advance by one per shown item
			// or by two per shown range, and Text.lootDefIdx records only slots below 20.
			int lootChar = 3;
			if (coop)
			{
				lootChar += 10;
			}

			for (int i = 0; i < 5; i++)
			{
				int itemIdx = -1;
				int itemCountIdx = -1;
				int itemChanceIdx = -1;
				switch (i)
				{
					case 0:
						itemIdx = MissionFields.FIELD_ITEM_1;
						itemCountIdx =MissionFields.FIELD_ITEM_1_MAX_COUNT;
						itemChanceIdx = MissionFields.FIELD_ITEM_1_ODDS;
						break;
					case 1:
						itemIdx = MissionFields.FIELD_ITEM_2;
						itemCountIdx = MissionFields.FIELD_ITEM_2_MAX_COUNT;
						itemChanceIdx = MissionFields.FIELD_ITEM_2_ODDS;
						break;
					case 2:
						itemIdx = MissionFields.FIELD_ITEM_3;
						itemCountIdx = MissionFields.FIELD_ITEM_3_MAX_COUNT;
						itemChanceIdx = MissionFields.FIELD_ITEM_3_ODDS;
						break;
					case 3:
						itemIdx = MissionFields.FIELD_ITEM_4;
						itemCountIdx = MissionFields.FIELD_ITEM_4_MAX_COUNT;
						itemChanceIdx = MissionFields.FIELD_ITEM_4_ODDS;
						break;
					case 4:
						itemIdx = MissionFields.FIELD_ITEM_5;
						itemCountIdx = MissionFields.FIELD_ITEM_5_MAX_COUNT;
						itemChanceIdx = MissionFields.FIELD_ITEM_5_ODDS;
						break;
				}
				if (itemIdx > -1 && itemCountIdx > -1 && itemChanceIdx > -1)
				{
					string itemName = fields.missionField[itemIdx].strData;
					// Item slots with an empty name, or a name LootCatalog does not know, add no
					// line.
					if (itemName != null && itemName != "")
					{
						int lootIdx = LootCatalog.GetLootIdxOrNegative(itemName);
						if (lootIdx > -1)
						{
							float itemChance = fields.missionField[itemChanceIdx].fData;
							int maxItemCount = fields.missionField[itemCountIdx].iData;

							if ( GameSessionMgr.gameSession.missionTierAdjustor.NeedsSplitUpgradeItemDrops(lootIdx))
							{
								// Split upgrade items are listed once per element count. With two
								// elements each line shows half the odds, so 50% becomes 25%.
								int iterations = GameSessionMgr.gameSession.missionTierAdjustor.GetUpgradeElemCount(this);
								if (iterations == 2)
								{
									itemChance /= 2f;
								}

								for (int j = 0; j < iterations; j++)
								{
									int lootIdxUp = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem( lootIdx, this, null, true, false, false, j, null );
									int lootIdxDown = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem( lootIdx, this, null, false, true, false, j, null );

									// When the down-adjusted index is higher, both bounds are
									// shown as a range using two loot characters; otherwise only
									// the up-adjusted item is shown.
									if (lootIdxDown > lootIdxUp)
									{
										LootDef lootNameUp = LootCatalog.lootDef[lootIdxUp];
										if (itemChance < 100)
										{
											str += "˯";
										}
										str += Text.GetLootCharFromInt(lootChar) + " -  " + Text.GetLootCharFromInt(lootChar + 1) + " " + lootNameUp.title[Game1.language];
										if (lootChar < 20)
										{
											Text.lootDefIdx[lootChar] = lootIdxUp;
										}
										if (lootChar + 1 < 20)
										{
											Text.lootDefIdx[lootChar + 1] = lootIdxDown;
										}

										lootChar += 2;
									}
									else
									{
										LootDef lootDef = LootCatalog.lootDef[lootIdxUp];
										if (itemChance < 100)
										{
											str += "˯";
										}
										str += Text.GetLootCharFromInt(lootChar) + " " + lootDef.title[Game1.language];
										if (lootChar < 20)
										{
											Text.lootDefIdx[lootChar] = lootIdxUp;
										}
										lootChar++;
									}

									// Every element line but the last is finished here with its
									// count and odds. The last falls through to the shared suffix
									// below, so each line is closed once.
									if (j < iterations - 1)
									{
										if (maxItemCount > 1)
										{
											str += " x 1-" + maxItemCount;
										}
										if (itemChance < 100)
										{
											str += " (" + itemChance + "%)";
										}
										if (itemChanceIdx < 100)
										{
											str += "˰";
										}
										str += "\r\n";
									}
								}

							}
							else
							{
								LootDef lootDef = LootCatalog.lootDef[lootIdx];
								if (itemChance < 100)
								{
									str += "˯";
								}
								str += Text.GetLootCharFromInt(lootChar) + " " + lootDef.title[Game1.language];
								if (lootChar < 20)
								{
									Text.lootDefIdx[lootChar] = lootIdx;
								}
								lootChar++;
							}
							
							// The count reads as a range from one, so a max count of 3 shows x
							// 1-3. Odds of 100 or more are not printed.
							if (maxItemCount > 1)
							{
								str += " x 1-" + maxItemCount;
							}
							if (itemChance < 100)
							{
								str += " (" + itemChance + "%)";
							}
							if (itemChanceIdx < 100)
							{
								str += "˰";
							}
							str += "\r\n";
						}
					}
				}
			}

			str += "˱" + "\r\n";

			// The first number comes from FIELD_XP and the second from FIELD_GOLD. Both are scaled
			// by the same adjustment and truncated, so 100 with an adjustment of 1.5 shows 150.
			float xpMin = fields.missionField[MissionFields.FIELD_XP].iData;
			float xpMax = fields.missionField[MissionFields.FIELD_GOLD].iData;
			xpMin *= GameSessionMgr.gameSession.missionTierAdjustor.GetXPAdjust(this, null);
			xpMax *= GameSessionMgr.gameSession.missionTierAdjustor.GetXPAdjust(this, null);
			str += "ʱ" + ((int)xpMin).ToString() + "ʦ" + "ʰ" + ((int)xpMax).ToString() + "\r\n";

			return str;
		}

    }
}
