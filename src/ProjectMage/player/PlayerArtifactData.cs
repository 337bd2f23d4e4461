using System;

using Common;
using LootHero.loot;
using Chronicler.dialog;

namespace ProjectMage.player
{
	/// <summary>
	/// The rolled bonuses of an artifact (type 6, subtypes 3 to 5). Nothing of it is saved: the
	/// item's upgrade holds tier * TIER_STEP + seed, and the values are rebuilt from that.
	/// </summary>
	public class PlayerArtifactData
	{
		/// <summary>
		/// The artifact values PlayerEquipment.GetArtifactVal sums, by field.
		/// </summary>
		public const int TOTAL_FIELDS = 35;
		/// <summary>
		/// PlayerEquipment.GetMaxItemUpgrade reads the tier as upgrade / 2000. Seeds run from 1
		/// to 1999; 0 marks an item not rolled yet.
		/// </summary>
		public const int TIER_STEP = 2000;

		public float[] value = new float[TOTAL_FIELDS];
		/// <summary>
		/// MapPickup.RARITY_COMMON to RARITY_EPIC; an artifact rolls rarity + 1 bonuses.
		/// </summary>
		public int rarity;

		/// <summary>
		/// The fields each subtype draws from: attack (3), defense (4) and utility (5).
		/// </summary>
		private static readonly int[] attackFields = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 26, 27, 33, 34 };
		private static readonly int[] defenseFields = { 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 };
		private static readonly int[] utilityFields = { 28, 29, 30, 31, 32 };

		/// <summary>
		/// The name of each field, from the STR_ARTIFACT_ strings.
		/// </summary>
		private static readonly int[] fieldStr = {
			LocStrings.STR_ARTIFACT_MELEE_DAMAGE, LocStrings.STR_ARTIFACT_ATTACK_SPEED,
			LocStrings.STR_ARTIFACT_POISE_DAMAGE, LocStrings.STR_ARTIFACT_STAMINA_REDUCTION,
			LocStrings.STR_ARTIFACT_DAMAGE_VS_MAGES, LocStrings.STR_ARTIFACT_DAMAGE_VS_MINIONS,
			LocStrings.STR_ARTIFACT_DAMAGE_VS_UNDEAD, LocStrings.STR_ARTIFACT_DAMAGE_VS_SCAVENGERS,
			LocStrings.STR_ARTIFACT_DAMAGE_VS_GUARDIANS, LocStrings.STR_ARTIFACT_DAMAGE_VS_HAZEBURNT,
			LocStrings.STR_ARTIFACT_RAGE_BUILDUP, LocStrings.STR_ARTIFACT_MELEE_REACH,
			LocStrings.STR_ARTIFACT_DAMAGE_VS_INQUISITORS, LocStrings.STR_ARTIFACT_MAX_HP,
			LocStrings.STR_ARTIFACT_MAX_FOCUS, LocStrings.STR_ARTIFACT_MAX_STAMINA,
			LocStrings.STR_ARTIFACT_DAMAGE_RECEIVED, LocStrings.STR_ARTIFACT_STAMINA_RECOVERY,
			LocStrings.STR_ARTIFACT_PHYSICAL_DEFENSE, LocStrings.STR_ARTIFACT_FIRE_DEFENSE,
			LocStrings.STR_ARTIFACT_COLD_DEFENSE, LocStrings.STR_ARTIFACT_POISON_DEFENSE,
			LocStrings.STR_ARTIFACT_LIGHT_DEFENSE, LocStrings.STR_ARTIFACT_DARK_DEFENSE,
			LocStrings.STR_ARTIFACT_POISE_RECOVERY, LocStrings.STR_ARTIFACT_MAX_POISE,
			LocStrings.STR_ARTIFACT_RANGED_DAMAGE, LocStrings.STR_ARTIFACT_CHANCE_OF_FREE_AMMO,
			LocStrings.STR_ARTIFACT_ITEM_FIND, LocStrings.STR_ARTIFACT_SILVER_FIND,
			LocStrings.STR_ARTIFACT_SALT_FIND, LocStrings.STR_ARTIFACT_SILVER_RETAINED_ON_DEATH,
			LocStrings.STR_ARTIFACT_SALT_RETAINED_ON_DEATH, LocStrings.STR_ARTIFACT_ALCHEMY_DAMAGE,
			LocStrings.STR_ARTIFACT_RUNIC_ARTS
		};

		/// <summary>
		/// With a target tier, or for an item not rolled yet, draws a new seed from rand at that
		/// tier (capped at MAX_ARTIFACT_TIER) into the item's upgrade. Then rebuilds the values.
		/// </summary>
		public void Populate(PlayerItem item, Rand rand, int targTier)
		{
			if (targTier > 0 || item.upgrade % TIER_STEP == 0)
			{
				int tier = targTier > 0 ? targTier : item.upgrade / TIER_STEP;
				item.upgrade = Math.Min(tier, PlayerItem.MAX_ARTIFACT_TIER) * TIER_STEP + rand.GetRandomInt(1, TIER_STEP);
			}
			Roll(item, LootCatalog.lootDef[item.lootIdx]);
		}

		/// <summary>
		/// Re-roll: moves to the next seed at the same tier and rebuilds the values.
		/// </summary>
		public void GetNextSeed(PlayerItem item, LootDef lDef)
		{
			int seed = item.upgrade % TIER_STEP;
			item.upgrade = (item.upgrade / TIER_STEP) * TIER_STEP + seed % (TIER_STEP - 1) + 1;
			Roll(item, lDef);
		}

		/// <summary>
		/// The same seed always gives the same rarity and bonuses. The tier is capped by the
		/// owner's scaling, and each bonus is (1 + tier / 2) times 0.5 to 1, rounded.
		/// </summary>
		private void Roll(PlayerItem item, LootDef lDef)
		{
			for (int i = 0; i < value.Length; i++)
			{
				value[i] = 0;
			}

			int tier = item.upgrade / TIER_STEP;
			Player owner = GetOwner(item);
			if (owner != null)
			{
				tier = owner.equipment.GetScaledArtifactTier(tier);
			}

			Rand r = new Rand(item.lootIdx * TIER_STEP + item.upgrade % TIER_STEP);
			float f = r.GetRandomFloat(0f, 1f);
			rarity = f < 0.5f ? 0 : f < 0.75f ? 1 : f < 0.9f ? 2 : f < 0.97f ? 3 : 4;

			int[] fields = lDef.subType == LootDef.SUBTYPE_LAMP ? attackFields :
				lDef.subType == LootDef.SUBTYPE_NECKLACE ? defenseFields : utilityFields;
			int lines = Math.Min(rarity + 1, fields.Length);
			for (int i = 0; i < lines; i++)
			{
				int field = fields[r.GetRandomInt(0, fields.Length)];
				while (value[field] > 0)
				{
					field = fields[(Array.IndexOf(fields, field) + 1) % fields.Length];
				}
				value[field] = (float)Math.Round((1f + tier * 0.5f) * r.GetRandomFloat(0.5f, 1f));
				if (value[field] < 1)
				{
					value[field] = 1;
				}
			}
		}

		private static Player GetOwner(PlayerItem item)
		{
			if (PlayerMgr.player != null)
			{
				foreach (Player p in PlayerMgr.player)
				{
					if (p != null && p.equipment != null && p.equipment.invItem.Contains(item))
					{
						return p;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The item page: the artifact's kind, its rarity in the rarity colour, then one line per
		/// bonus.
		/// </summary>
		public string GetDesc(PlayerItem item)
		{
			LootDef lDef = LootCatalog.lootDef[item.lootIdx];
			int sub = lDef.subType == LootDef.SUBTYPE_LAMP ? LocStrings.STR_ARTIFACT_SUB_ATTACK :
				lDef.subType == LootDef.SUBTYPE_NECKLACE ? LocStrings.STR_ARTIFACT_SUB_DEFENSE : LocStrings.STR_ARTIFACT_SUB_UTILITY;
			string text = "˯" + LocStrings.GetLocStr(sub) + "˰\r\n";
			text = text + lDef.GetColorOnRarity(rarity) + lDef.GetRarityString(rarity) + lDef.GetColorOffRarity(rarity) + "\r\n";
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] > 0)
				{
					text = text + LocStrings.GetLocStr(fieldStr[i]) + ": +" + (int)value[i] + "\r\n";
				}
			}
			return text;
		}
	}
}
