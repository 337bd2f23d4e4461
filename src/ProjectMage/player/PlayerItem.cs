/*
 * Models one inventory stack of a loot catalog entry: its catalog index, count, upgrade level and
 * stockpile flag, plus extra artifact data for some entries. Every constructor and Read end in
 * SetArtifactData, so qualifying entries always get their artifact data, which is not itself
 * serialized. Write and Read use one fixed field order. The GetItemDesc methods build
 * markup-tagged tooltip text: GetPageCount sets how many pages an entry has, each page before the
 * last goes to a type-specific builder, and the last page shows the catalog description. Building
 * element text overwrites the shared HitManager.hVals buffer.
 */
using Common;
using System;
using System.IO;
namespace ProjectMage.player
{
	public class PlayerItem
	{
		public const int MAX_UPGRADE = 10;
		public const int MAX_ARTIFACT_TIER = 40;
		/// <summary>
		/// Each item owns its own Rand instance, which is passed to artifactData.Populate whenever
		/// artifact data is rebuilt.
		/// </summary>
		private Rand Rand = new Rand();
		public int lootIdx;
		public int count;
		public int upgrade;
		public bool stockPiled;
		/// <summary>
		/// Stays null unless the catalog entry has type 6 and subtype 3, 4 or 5. When it is set,
		/// GetItemDesc uses its GetDesc instead of the charm text.
		/// </summary>
		public PlayerArtifactData artifactData;
		public float tempSortValue;
		/// <summary>
		/// Loads the fields in the same order that Write stores them, then rebuilds artifact data
		/// through Read.
		/// </summary>
		public PlayerItem(BinaryReader reader)
		{
			this.Read(reader);
		}
		/// <summary>
		/// Creates a single item at the catalog's base upgrade for this index.
		/// </summary>
		public PlayerItem(int lootIdx)
		{
			this.lootIdx = lootIdx;
			this.count = 1;
			this.upgrade = LootHero.loot.LootCatalog.GetBaseUpgrade(lootIdx);
			this.stockPiled = false;
			this.SetArtifactData();
		}
		public PlayerItem(int lootIdx, int count, int upgrade)
		{
			this.lootIdx = lootIdx;
			this.count = count;
			this.upgrade = upgrade;
			this.stockPiled = false;
			this.SetArtifactData();
		}
		/// <summary>
		/// Resolves the index from the loot name first, because the base-upgrade lookup on the next
		/// lines reads the resolved this.lootIdx.
		/// </summary>
		public PlayerItem(string loot, int count)
		{
			this.lootIdx = LootHero.loot.LootCatalog.GetLootIdx(loot);
			this.count = count;
			this.upgrade = LootHero.loot.LootCatalog.GetBaseUpgrade(this.lootIdx);
			this.stockPiled = false;
			this.SetArtifactData();
		}
		/// <summary>
		/// Copies the four stored fields but not artifactData. The copy gets its own Rand and
		/// freshly populated artifact data from SetArtifactData.
		/// </summary>
		public PlayerItem(PlayerItem playerItem)
		{
			this.lootIdx = playerItem.lootIdx;
			this.count = playerItem.count;
			this.upgrade = playerItem.upgrade;
			this.stockPiled = playerItem.stockPiled;
			this.SetArtifactData();
		}
		/// <summary>
		/// Writes int, int, int, bool in a fixed order. Read must consume the same sequence, so
		/// changing the order or adding a field here breaks loading of data written before.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(this.lootIdx);
			writer.Write(this.count);
			writer.Write(this.upgrade);
			writer.Write(this.stockPiled);
		}
		public void Read(BinaryReader reader)
		{
			this.lootIdx = reader.ReadInt32();
			this.count = reader.ReadInt32();
			this.upgrade = reader.ReadInt32();
			this.stockPiled = reader.ReadBoolean();
			// Artifact data is not in the stream, so it is regenerated after every load.
			this.SetArtifactData();
		}
		internal void SetArtifactData()
		{
			// The Count check runs first and short-circuits, so an index at or past the end of the
			// catalog never reaches the lootDef lookups.
			if (this.lootIdx < LootHero.loot.LootCatalog.lootDef.Count && LootHero.loot.LootCatalog.lootDef[this.lootIdx].type == 6 && (LootHero.loot.LootCatalog.lootDef[this.lootIdx].subType == 3 || LootHero.loot.LootCatalog.lootDef[this.lootIdx].subType == 4 || LootHero.loot.LootCatalog.lootDef[this.lootIdx].subType == 5))
			{
				// An existing instance is reused and repopulated, for example when Read is called
				// again on an item already built.
				if (this.artifactData == null)
				{
					this.artifactData = new PlayerArtifactData();
				}
				this.artifactData.Populate(this, this.Rand, 0);
			}
		}
		/// <summary>
		/// Passes 0 as the preview upgrade. With a non-negative scaling field and stored upgrade,
		/// the preview multiplier is then never larger than the stored one, so no upgrade preview
		/// is shown.
		/// </summary>
		public string GetItemDesc(Player player, int page)
		{
			return this.GetItemDesc(player, 0, page);
		}
		/// <summary>
		/// Clears the shared HitManager.hVals buffer, has the player's equipment fill it (melee
		/// values for type 1, ranged values otherwise), then joins the tagged names of each slot
		/// with a positive value.
		/// </summary>
		private string GetElemDesc(LootHero.loot.LootDef lDef, Player p)
		{
			string text = "";
			for (int i = 0; i < ProjectMage.hit.HitManager.hVals.Length; i++)
			{
				ProjectMage.hit.HitManager.hVals[i] = 0f;
			}
			if (lDef.type == 1)
			{
				p.equipment.PopulateElemVals(lDef, ProjectMage.hit.HitManager.hVals, 1f);
			}
			else
			{
				p.equipment.PopulateRangedElemVals(lDef, ProjectMage.hit.HitManager.hVals, 1f);
			}
			// Marks the first name written, so "/" goes only between names. For example, positive
			// slots 0 and 3 give the name for slot 0, then "/", then the name for slot 3.
			bool flag = true;
			for (int i = 0; i < ProjectMage.hit.HitManager.hVals.Length; i++)
			{
				if (ProjectMage.hit.HitManager.hVals[i] > 0f)
				{
					if (flag)
					{
						flag = false;
					}
					else
					{
						text += "/";
					}
					switch (i)
					{
					case 0:
						text = text + "[W]" + Chronicler.dialog.LocStrings.GetLocStr(868) + "[w]";
						break;
					case 1:
						text = text + "[O]" + Chronicler.dialog.LocStrings.GetLocStr(665) + "[o]";
						break;
					case 2:
						text = text + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(562) + "[l]";
						break;
					case 3:
						text = text + "[E]" + Chronicler.dialog.LocStrings.GetLocStr(873) + "[e]";
						break;
					case 4:
						text = text + "[I]" + Chronicler.dialog.LocStrings.GetLocStr(811) + "[i]";
						break;
					case 5:
						text = text + "[P]" + Chronicler.dialog.LocStrings.GetLocStr(595) + "[p]";
						break;
					}
				}
			}
			return text;
		}
		/// <summary>
		/// Has the same layout as page 0 of GetWeaponDesc. It reads its number from lootField[20]
		/// and takes its fifth scaling stat from lootField[19].
		/// </summary>
		private string GetRangedDesc(Player player, LootHero.loot.LootDef lDef, int upgrade, int lootUpgrade, int page)
		{
			string text = "";
			char c = 'ผ';
			int key = 960;
			// Any subtype not listed keeps the defaults set above, which match case 1.
			switch (lDef.subType)
			{
			case 1:
				c = 'ผ';
				key = 960;
				break;
			case 3:
				c = 'ท';
				key = 996;
				break;
			case 6:
				c = 'ป';
				key = 1044;
				break;
			case 0:
				c = 'บ';
				key = 963;
				break;
			case 7:
				c = 'น';
				key = 957;
				break;
			case 8:
				c = 'ธ';
				key = 1047;
				break;
			}
			// Loc string 556 is a template: "*" is replaced by the number from lootField[20], and
			// "^" by the localized string for the chosen key.
			text = c.ToString() + " " + Chronicler.dialog.LocStrings.GetLocStr(556);
			text = text.Replace("*", lDef.lootField[20].iData.ToString());
			text = text.Replace("^", Chronicler.dialog.LocStrings.GetLocStr(key));
			// When the requirements are not met, the whole line is wrapped in a pair of markup
			// glyphs.
			if (!player.equipment.GetRequirementsFulfilled(lDef, false))
			{
				text = "ˬ" + text + "˭";
			}
			text += "\r\n";
			// num is the multiplier at the stored upgrade and num2 at the preview upgrade.
			// Example: field 12 = 0.1, stored 2, preview 5 gives 1.2 and 1.5, so a base of 10
			// prints 12.0 and then a preview of 15.0. The preview appears only when num2 > num.
			float num = 1f + lDef.lootField[12].fData * lootUpgrade;
			float num2 = 1f + lDef.lootField[12].fData * upgrade;
			text = text + "ʤ˽ [W]" + Chronicler.dialog.LocStrings.GetLocStr(449) + "[w]: ˯" + string.Format("{0:0.0}", lDef.lootField[0].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[0].fData * num2) + "˫") : "") + "\r\n";
			// lootField[1] holds a percentage, so 25 becomes 0.25 and prints as "25%". The line is
			// skipped when flag 4 is set.
			if (lDef.lootField[1].fData > 0f && !lDef.HasFlag(4))
			{
				text = text + "ʫ˽ " + this.GetElemDesc(lDef, player) + ": ˯" + string.Format("{0:0%}", lDef.lootField[1].fData * 0.01f) + "˰\r\n";
			}
			// num3 counts the scaling entries already printed and drives the two-column layout.
			// num4 counts how many of the five scaling fields are positive, for ScalingToString.
			int num3 = 0;
			int num4 = 0;
			if (lDef.lootField[8].fData > 0f)
			{
				num4++;
			}
			if (lDef.lootField[9].fData > 0f)
			{
				num4++;
			}
			if (lDef.lootField[10].fData > 0f)
			{
				num4++;
			}
			if (lDef.lootField[19].fData > 0f)
			{
				num4++;
			}
			if (lDef.lootField[11].fData > 0f)
			{
				num4++;
			}
			// Entries alternate between columns. An even num3 gets left-column markers and ends
			// with a column separator; an odd num3 gets right-column markers and ends with a line
			// break.
			if (lDef.lootField[8].fData > 0f)
			{
				// ScalingToString returns a letter, and a string argument ignores the "0.0"
				// format, so the letter prints unchanged.
				text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(933) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[8].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
			}
			if (lDef.lootField[9].fData > 0f)
			{
				text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(931) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[9].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
			}
			if (lDef.lootField[10].fData > 0f)
			{
				text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(929) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[10].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
			}
			if (lDef.lootField[19].fData > 0f)
			{
				text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(930) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[19].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
			}
			if (lDef.lootField[11].fData > 0f)
			{
				text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(932) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[11].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
			}
			// An odd count means the last entry ended with a column separator instead of a line
			// break, so one is added here.
			if (num3 % 2 == 1)
			{
				text += "\r\n";
			}
			text += "\r\n";
			return text;
		}
		/// <summary>
		/// Only reads the counter's parity: even gives the first-column marker, odd the second. The
		/// counter is left unchanged.
		/// </summary>
		private string MidOrRightAlign(ref int line)
		{
			if (line % 2 == 0)
			{
				return "ʧ";
			}
			return "ʣ";
		}
		/// <summary>
		/// Advances the counter, then tests the value it had before. Entry 0 returns the column
		/// separator and entry 1 returns CRLF. It must come last in each entry, because NewLine and
		/// MidOrRightAlign read the counter before it moves.
		/// </summary>
		private string ColumnOrLineBreak(ref int line)
		{
			line++;
			if ((line - 1) % 2 == 0)
			{
				return "ʦ";
			}
			return "\r\n";
		}
		/// <summary>
		/// Chooses the line-start marker by the counter's parity without changing it.
		/// </summary>
		private string NewLine(ref int line)
		{
			if (line % 2 == 0)
			{
				return "ʤ";
			}
			return "˿";
		}
		private string NewLineNoLine(ref int line)
		{
			if (line % 2 == 0)
			{
				return "˿";
			}
			return "˿";
		}
		/// <summary>
		/// When more than one scaling field is positive, the value is multiplied by that count. It
		/// is then graded against multiples of 0.7: at least 4.2 is S, 3.5 is A, 2.8 is B, 2.1 is
		/// C, 1.4 is D, any positive value is E, and anything else is "-". Example: 1.5 with two
		/// positive fields gives 3.0, which is B.
		/// </summary>
		private string ScalingToString(float scaling, int scaleCount)
		{
			if (scaleCount > 1)
			{
				scaling *= scaleCount;
			}
			float num = 0.7f;
			if (scaling >= 6f * num)
			{
				return "S";
			}
			if (scaling >= 5f * num)
			{
				return "A";
			}
			if (scaling >= 4f * num)
			{
				return "B";
			}
			if (scaling >= 3f * num)
			{
				return "C";
			}
			if (scaling >= 2f * num)
			{
				return "D";
			}
			if (scaling > 0f)
			{
				return "E";
			}
			return "-";
		}
		/// <summary>
		/// Types 0, 2 and 6 get 2 pages. Type 3 gets 2 pages only with a replenish index or
		/// lootField[40] set, and 1 page otherwise. Type 1 gets 2 pages plus one per magicIdx entry
		/// above -1. Every other type gets 1 page. GetItemDesc always uses the last page for the
		/// description, so magicIdx {5, 7, -1} gives 4 pages: stats, two magic pages, then the
		/// description.
		/// </summary>
		public int GetPageCount(Player player, LootHero.loot.LootDef lDef)
		{
			int result = 1;
			int type = lDef.type;
			if (type <= 1)
			{
				if (type != 0)
				{
					if (type == 1)
					{
						result = 2;
						for (int i = 0; i < lDef.magicIdx.Length; i++)
						{
							if (lDef.magicIdx[i] > -1)
							{
								result++;
							}
						}
					}
				}
				else
				{
					result = 2;
				}
			}
			else if (type != 2)
			{
				if (type != 3)
				{
					if (type == 6)
					{
						result = 2;
					}
				}
				else if (lDef.replenishIdx > -1 || lDef.lootField[40].bData)
				{
					result = 2;
				}
			}
			else
			{
				result = 2;
			}
			return result;
		}
		/// <summary>
		/// Page 0 lists the weapon's stats. Page p of 1 or more describes the catalog entry at
		/// magicIdx[p - 1], and gives empty text if that slot is missing or -1.
		/// </summary>
		private string GetWeaponDesc(Player player, LootHero.loot.LootDef lDef, int upgrade, int lootUpgrade, int page)
		{
			string text = "";
			if (page == 0)
			{
				char c = 'ช';
				int key = 1053;
				// Subtypes grouped under one case share an icon and a key. Unlisted subtypes keep
				// the case-0 defaults.
				switch (lDef.subType)
				{
				case 0:
				case 17:
				case 19:
					c = 'ช';
					key = 1053;
					break;
				case 1:
				case 21:
					c = 'ซ';
					key = 1050;
					break;
				case 2:
				case 20:
					c = 'ฌ';
					key = 954;
					break;
				case 9:
					c = 'ญ';
					key = 987;
					break;
				case 10:
					c = 'ฎ';
					key = 999;
					break;
				case 13:
				case 16:
					c = 'ฏ';
					key = 1002;
					break;
				case 3:
					c = 'ฐ';
					key = 981;
					break;
				case 6:
				case 14:
				case 22:
					c = 'ฑ';
					key = 972;
					break;
				case 7:
					c = 'ฒ';
					key = 1041;
					break;
				case 4:
					c = 'ณ';
					key = 975;
					break;
				case 5:
					c = 'ด';
					key = 969;
					break;
				case 11:
					c = 'ถ';
					key = 1056;
					break;
				case 8:
				case 15:
				case 18:
					c = 'ต';
					key = 978;
					break;
				}
				text = c.ToString() + " " + Chronicler.dialog.LocStrings.GetLocStr(556);
				// Melee weapons take the template number from lootField[23], where ranged ones use
				// lootField[20].
				text = text.Replace("*", lDef.lootField[23].iData.ToString());
				text = text.Replace("^", Chronicler.dialog.LocStrings.GetLocStr(key));
				if (!player.equipment.GetRequirementsFulfilled(lDef, false))
				{
					text = "ˬ" + text + "˭";
				}
				text += "\r\n";
				float num = 1f + lDef.lootField[12].fData * lootUpgrade;
				float num2 = 1f + lDef.lootField[12].fData * upgrade;
				text = text + "ʤ˽ [W]" + Chronicler.dialog.LocStrings.GetLocStr(449) + "[w]: ˯" + string.Format("{0:0.0}", lDef.lootField[0].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[0].fData * num2) + "˫") : "") + "\r\n";
				if (lDef.lootField[1].fData > 0f && !lDef.HasFlag(4))
				{
					text = text + "ʫ˽ " + this.GetElemDesc(lDef, player) + ": ˯" + string.Format("{0:0%}", lDef.lootField[1].fData * 0.01f) + "˰\r\n";
				}
				int num3 = 0;
				int num4 = 0;
				if (lDef.lootField[8].fData > 0f)
				{
					num4++;
				}
				if (lDef.lootField[9].fData > 0f)
				{
					num4++;
				}
				if (lDef.lootField[10].fData > 0f)
				{
					num4++;
				}
				// lootField[22] is the fifth scaling stat here, where the ranged description uses
				// lootField[19].
				if (lDef.lootField[22].fData > 0f)
				{
					num4++;
				}
				if (lDef.lootField[11].fData > 0f)
				{
					num4++;
				}
				if (lDef.lootField[8].fData > 0f)
				{
					text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(933) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[8].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
				}
				if (lDef.lootField[9].fData > 0f)
				{
					text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(931) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[9].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
				}
				if (lDef.lootField[10].fData > 0f)
				{
					text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(929) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[10].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
				}
				if (lDef.lootField[22].fData > 0f)
				{
					text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(930) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[22].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
				}
				if (lDef.lootField[11].fData > 0f)
				{
					text = text + this.NewLine(ref num3) + "[L]" + Chronicler.dialog.LocStrings.GetLocStr(932) + "[l]: " + this.MidOrRightAlign(ref num3) + "˯" + string.Format("{0:0.0}", this.ScalingToString(lDef.lootField[11].fData, num4)) + "˰" + this.ColumnOrLineBreak(ref num3);
				}
				if (num3 % 2 == 1)
				{
					text += "\r\n";
				}
				// Two closing lines show lootField[31] and lootField[32] as percentages, the
				// second with a leading minus. For example, 15 prints as "-15%".
				text = text + "ʫ˾ [W]" + Chronicler.dialog.LocStrings.GetLocStr(592) + "[w]: ˯" + string.Format("{0:0%}", lDef.lootField[31].fData * 0.01f) + "˰\r\n";
				text = text + "ʤ˾ [W]" + Chronicler.dialog.LocStrings.GetLocStr(474) + "[w]: ˯-" + string.Format("{0:0%}", lDef.lootField[32].fData * 0.01f) + "˰\r\n";
			}
			else
			{
				if (lDef.magicIdx != null)
				{
					// num5 is the magic slot. Slots 1 and 2 get their own pair of glyphs, and any
					// other slot keeps the slot-0 pair. Local co-op players get different c3
					// glyphs for slots 0 to 2.
					int num5 = page - 1;
					if (num5 < lDef.magicIdx.Length && lDef.magicIdx[num5] > -1)
					{
						LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[lDef.magicIdx[num5]];
						char c2 = 'Ⱦ';
						char c3 = 'ʨ';
						if (num5 == 1)
						{
							c2 = 'ȿ';
							c3 = 'ʩ';
						}
						else if (num5 == 2)
						{
							c2 = 'Ɂ';
							c3 = 'ʪ';
						}
						if (player.IsLocalCoopPlayer())
						{
							switch (num5)
							{
							case 0:
								c3 = 'ˀ';
								break;
							case 1:
								c3 = 'ʴ';
								break;
							case 2:
								c3 = 'ˁ';
								break;
							}
						}
						// Titles and descriptions are per-language arrays indexed by
						// Game1.language cast to int.
						string text2 = lootDef.title[(int)Game1.language];
						string text3 = lootDef.description[(int)Game1.language];
						string text4 = "";
						char c4 = 'ฟ';
						int key2 = 993;
						float fData = lootDef.lootField[0].fData;
						float num6 = lootDef.lootField[3].iData;
						// The weapon's own lootField[27], not the magic entry's, chooses the
						// alternative icon and key for the requirement line.
						if (lDef.lootField[27].bData)
						{
							c4 = 'ภ';
							key2 = 966;
						}
						text4 = c4.ToString() + " " + Chronicler.dialog.LocStrings.GetLocStr(556);
						text4 = text4.Replace("*", lootDef.lootField[2].iData.ToString());
						text4 = text4.Replace("^", Chronicler.dialog.LocStrings.GetLocStr(key2));
						// The requirement check is per slot and uses the weapon definition and
						// slot index, not the magic entry.
						if (!player.equipment.GetMagicRequirementFulfilled(lDef, num5))
						{
							text4 = "ˬ" + text4 + "˭";
						}
						string text5 = text;
						text = string.Concat(new string[]
						{
							text5,
							"ʤ",
							c3.ToString(),
							"˲",
							text2,
							"˳(Ⱥ ",
							c2.ToString(),
							")\r\nʫ",
							text4,
							"\r\nʫ ₠˴",
							Chronicler.dialog.LocStrings.GetLocStr(574),
							": ˵˺",
							fData.ToString(),
							"˻\r\nʫ ₠˴",
							Chronicler.dialog.LocStrings.GetLocStr(569),
							": ˵˲",
							num6.ToString(),
							"˳\r\n"
						});
						// Weapon flags 21 and 22 each add a tagged note in front of the magic
						// entry's description.
						if (lDef.HasFlag(21))
						{
							text += "˸";
							text += Chronicler.dialog.LocStrings.GetLocStr(1106);
							text += "˹ ";
						}
						if (lDef.HasFlag(22))
						{
							text += "˲";
							text += Chronicler.dialog.LocStrings.GetLocStr(1105);
							text += "˳ ";
						}
						text = text + text3 + "\r\n\r\n";
					}
				}
			}
			return text;
		}
		/// <summary>
		/// lootField[17] chooses the icon and key, and lootField[16] fills the template number.
		/// Fields 0 to 5 print as three two-column rows. They scale by a fixed 0.15 per upgrade
		/// instead of lootField[12]: a value of 20 at stored upgrade 2 shows 26.0, and a preview at
		/// upgrade 4 shows 32.0.
		/// </summary>
		private string GetArmorDesc(Player player, LootHero.loot.LootDef lDef, int upgrade, int lootUpgrade, int page)
		{
			string text = "";
			char c = 'พ';
			int key = 984;
			if (lDef.lootField[17].bData)
			{
				c = 'พ';
				key = 984;
			}
			else
			{
				c = 'ฝ';
				key = 990;
			}
			text = c.ToString() + " " + Chronicler.dialog.LocStrings.GetLocStr(556);
			text = text.Replace("*", lDef.lootField[16].iData.ToString());
			text = text.Replace("^", Chronicler.dialog.LocStrings.GetLocStr(key));
			if (!player.equipment.GetRequirementsFulfilled(lDef, false))
			{
				text = "ˬ" + text + "˭";
			}
			text += "\r\n";
			text = text + "ʤ˾ " + Chronicler.dialog.LocStrings.GetLocStr(598) + ": \r\n";
			float num = 1f + 0.15f * lootUpgrade;
			float num2 = 1f + 0.15f * upgrade;
			text = text + "˿[W]" + Chronicler.dialog.LocStrings.GetLocStr(603) + "[w]: ʧ˯" + string.Format("{0:0.0}", lDef.lootField[0].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[0].fData * num2) + "˫") : "") + "ʦ[O]" + Chronicler.dialog.LocStrings.GetLocStr(601) + "[o]: ʣ˯" + string.Format("{0:0.0}", lDef.lootField[1].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[1].fData * num2) + "˫") : "") + "\r\n";
			text = text + "˿[L]" + Chronicler.dialog.LocStrings.GetLocStr(599) + "[l]: ʧ˯" + string.Format("{0:0.0}", lDef.lootField[2].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[2].fData * num2) + "˫") : "") + "ʦ[E]" + Chronicler.dialog.LocStrings.GetLocStr(604) + "[e]: ʣ˯" + string.Format("{0:0.0}", lDef.lootField[3].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[3].fData * num2) + "˫") : "") + "\r\n";
			text = text + "˿[I]" + Chronicler.dialog.LocStrings.GetLocStr(602) + "[i]: ʧ˯" + string.Format("{0:0.0}", lDef.lootField[4].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[4].fData * num2) + "˫") : "") + "ʦ[P]" + Chronicler.dialog.LocStrings.GetLocStr(600) + "[p]: ʣ˯" + string.Format("{0:0.0}", lDef.lootField[5].fData * num) + "˰" + ((num2 > num) ? ("˼˪" + string.Format("{0:0.0}", lDef.lootField[5].fData * num2) + "˫") : "") + "\r\n";
			// lootField[6] prints unscaled. The second column with lootField[13] appears only when
			// that field is positive.
			text = text + "ʤ" + Chronicler.dialog.LocStrings.GetLocStr(1113) + ": ˯ʧ" + string.Format("{0:0.0}", lDef.lootField[6].fData) + "˰";
			if (lDef.lootField[13].fData > 0f)
			{
				text += "ʦ";
				text = text + Chronicler.dialog.LocStrings.GetLocStr(872) + ": ˯ʣ" + string.Format("{0:0.0}", lDef.lootField[13].fData) + "˰";
			}
			text += "\r\n";
			return text;
		}
		/// <summary>
		/// Returns empty text for an index outside the catalog. It records the described index in
		/// equipment.lastDescribedLootDef before any paging. upgrade is the preview level, while
		/// this.upgrade is passed to the builders as the stored level.
		/// </summary>
		public string GetItemDesc(Player player, int upgrade, int page)
		{
			string text = "";
			if (this.lootIdx > -1 && this.lootIdx < LootHero.loot.LootCatalog.lootDef.Count)
			{
				LootHero.loot.LootDef lDef = LootHero.loot.LootCatalog.lootDef[this.lootIdx];
				int pageCount = this.GetPageCount(player, lDef);
				int num = this.upgrade;
				player.equipment.lastDescribedLootDef = this.lootIdx;
				// Swaps pages 0 and 1 for two-page consumables. Page 0 becomes 1, which is the
				// last page, so it shows the description; page 1 becomes 0 and shows the
				// consumable details.
				if (lDef.type == 3 && pageCount == 2)
				{
					page = 1 - page;
				}
				// Every page before the last goes to the type builder. The last page, or any page
				// number past it, falls through to the description below.
				if (page < pageCount - 1)
				{
					int type = lDef.type;
					switch (type)
					{
					case 0:
						text = this.GetArmorDesc(player, lDef, upgrade, num, page);
						break;
					case 1:
						text = this.GetWeaponDesc(player, lDef, upgrade, num, page);
						break;
					case 2:
						text = this.GetRangedDesc(player, lDef, upgrade, num, page);
						break;
					case 3:
						text = this.GetConsumableDesc(player, lDef, page);
						break;
					case 6:
						// Artifacts with data use their own text. Without it, subtypes 0 to 2 get
						// the charm text, subtype 6 gets a fixed two-string line, and other
						// subtypes give empty text.
						if (this.artifactData != null)
						{
							text = this.artifactData.GetDesc(this);
						}
						else
						{
							int subType = lDef.subType;
							if (subType < 0 || subType > 2)
							{
								if (subType == 6)
								{
									text = "˯" + Chronicler.dialog.LocStrings.GetLocStr(615) + ": ˰" + Chronicler.dialog.LocStrings.GetLocStr(616) + "\r\n";
								}
							}
							else
							{
								text = this.GetCharmDesc(player, lDef);
							}
						}
						break;
					}
					return text;
				}
				int type2 = lDef.type;
				// Type 1 shows only the text before the first '|', with trailing CR, LF and spaces
				// trimmed. Type 4 adds a rarity line wrapped in rarity color markers. Every other
				// type shows the full description followed by CRLF.
				if (type2 != 1)
				{
					if (type2 != 4)
					{
						text = text + lDef.description[(int)Game1.language] + "\r\n";
					}
					else
					{
						int rarity = lDef.GetRarity(null);
						text = text + lDef.GetColorOnRarity(rarity) + Chronicler.dialog.LocStrings.GetLocStr(899).Replace("*", lDef.GetRarityString(rarity)) + lDef.GetColorOffRarity(rarity) + "\r\n";
						text = text + lDef.description[(int)Game1.language] + "\r\n";
					}
				}
				else
				{
					string text2 = lDef.description[(int)Game1.language].Split(new char[]
					{
						'|'
					})[0];
					if (text2 == null)
					{
						text2 = "";
					}
					text2 = text2.TrimEnd(new char[]
					{
						'\r',
						'\n',
						' '
					});
					text += text2;
				}
			}
			return text;
		}
		/// <summary>
		/// The header names subtypes 0 to 2 only. Each flag with a mapping appends its loc string
		/// directly, with no separator between them. Flags with no case, such as 9 or 21 to 28, add
		/// nothing. The closing note appears only if at least one flag matched.
		/// </summary>
		private string GetCharmDesc(Player player, LootHero.loot.LootDef lDef)
		{
			string text = "";
			text = "˴" + Chronicler.dialog.LocStrings.GetLocStr(501) + "˵: ";
			int key = -1;
			switch (lDef.subType)
			{
			case 2:
				key = 504;
				break;
			case 0:
				key = 537;
				break;
			case 1:
				key = 498;
				break;
			}
			if (key > -1)
			{
				text = text + "˯" + Chronicler.dialog.LocStrings.GetLocStr(key) + "˰\r\n";
			}
			bool flag = false;
			if (lDef.flags != null && lDef.flags.Count > 0)
			{
				foreach (int i in lDef.flags)
				{
					key = -1;
					switch (i)
					{
					case 0:
						key = 508;
						break;
					case 1:
						key = 511;
						break;
					case 2:
						key = 502;
						break;
					case 3:
						key = 533;
						break;
					case 4:
						key = 522;
						break;
					case 5:
						key = 506;
						break;
					case 6:
						key = 521;
						break;
					case 7:
						key = 513;
						break;
					case 8:
						key = 514;
						break;
					case 10:
						key = 532;
						break;
					case 11:
						key = 545;
						break;
					case 12:
						key = 548;
						break;
					case 13:
						key = 543;
						break;
					case 14:
						key = 505;
						break;
					case 15:
						key = 515;
						break;
					case 16:
						key = 512;
						break;
					case 17:
						key = 503;
						break;
					case 18:
						key = 534;
						break;
					case 19:
						key = 523;
						break;
					case 20:
						key = 507;
						break;
					case 29:
						key = 500;
						break;
					case 30:
						key = 520;
						break;
					case 31:
						key = 525;
						break;
					case 32:
						key = 528;
						break;
					case 33:
						key = 526;
						break;
					case 34:
						key = 538;
						break;
					case 35:
						key = 509;
						break;
					case 36:
						key = 519;
						break;
					case 37:
						key = 535;
						break;
					case 38:
						key = 524;
						break;
					case 39:
						key = 544;
						break;
					case 40:
						key = 530;
						break;
					case 41:
						key = 529;
						break;
					case 42:
						key = 540;
						break;
					case 43:
						key = 539;
						break;
					case 44:
						key = 536;
						break;
					case 45:
						key = 531;
						break;
					case 46:
						key = 541;
						break;
					case 47:
						key = 547;
						break;
					case 48:
						key = 499;
						break;
					case 49:
						key = 542;
						break;
					case 50:
						key = 510;
						break;
					case 51:
						key = 527;
						break;
					case 52:
						key = 516;
						break;
					case 53:
						key = 517;
						break;
					case 54:
						key = 518;
						break;
					}
					if (key > -1)
					{
						text += Chronicler.dialog.LocStrings.GetLocStr(key);
						flag = true;
					}
				}
			}
			if (flag)
			{
				text = text + " ˸" + Chronicler.dialog.LocStrings.GetLocStr(546) + "˹\r\n\r\n";
			}
			return text;
		}
		/// <summary>
		/// A replenish entry shows the linked definition's title, an optional note when flag 56 is
		/// set, and the amount lootField[1] + lootField[5] × stored upgrade; for example, 3 + 2 × 4
		/// = 11. Otherwise, when lootField[40] is set, a line shows lootField[41]. These two cases
		/// are exactly the ones GetPageCount gives a second page.
		/// </summary>
		private string GetConsumableDesc(Player player, LootHero.loot.LootDef lDef, int page)
		{
			if (lDef.replenishIdx > -1)
			{
				LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[lDef.replenishIdx];
				player.IsLocalCoopPlayer();
				string text = string.Concat(new string[]
				{
					"ʤ˪",
					Chronicler.dialog.LocStrings.GetLocStr(907),
					" ˫ʨ˲",
					lootDef.title[(int)Game1.language],
					"˳",
					lDef.HasFlag(56) ? ("\r\n" + Chronicler.dialog.LocStrings.GetLocStr(740)) : "",
					"\r\n"
				});
				text = text + "ʫ" + Chronicler.dialog.LocStrings.GetLocStr(818) + " ˯" + (lDef.lootField[1].iData + lDef.lootField[5].iData * this.upgrade).ToString() + "˰\r\n";
				return text;
			}
			if (lDef.lootField[40].bData)
			{
				return string.Concat(new string[]
				{
					"ʤ˪",
					Chronicler.dialog.LocStrings.GetLocStr(1104),
					"˫\r\n",
					Chronicler.dialog.LocStrings.GetLocStr(339),
					" ˯",
					lDef.lootField[41].iData.ToString(),
					"˰"
				});
			}
			// Reached only when neither case holds. GetPageCount then gives one page, so
			// GetItemDesc shows the description instead of calling this method.
			return "";
		}
	}
}
