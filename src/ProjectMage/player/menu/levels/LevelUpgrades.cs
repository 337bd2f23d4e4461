using System.Collections.Generic;
using System.Text;
using LootHero.loot;
using LootHero.loot.types;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
	/// <summary>
	/// The hunter-tool upgrade screen opened at an upgrade station: lists the carried consumables
	/// that can still be expanded, shows the materials of their next expansion tier and opens the
	/// confirmation when the player holds them all. An item's upgrade is the number of tiers it
	/// has been expanded by.
	/// </summary>
	public class LevelUpgrades : LevelBase
	{
		public const int DATA_IDX_DESC = 0;
		public const int DATA_IDX_VALUES = 1;
		public const int DATA_IDX_UPGRADES = 2;

		/// <summary>
		/// The expansion tiers a consumable's loot fields hold.
		/// </summary>
		public const int MAX_TIERS = 8;

		public int textBoxComponentIdx;
		public int upgradeListComponentIdx;

		public LevelUpgrades(string strScreen, Player player)
		{
			Init(strScreen, player);
			textBoxComponentIdx = GetComponentIdx("Description");
			upgradeListComponentIdx = GetComponentIdx("Upgrade List");
		}

		/// <summary>
		/// The loot field holding material slot (0 or 1) of the item's next expansion tier, or -1
		/// when the item cannot be expanded again or has no such slot.
		/// </summary>
		private static int GetMatField(PlayerItem item, int slot)
		{
			LootDef lDef = LootCatalog.lootDef[item.lootIdx];
			if (lDef.type != 3 || slot < 0 || slot > 1 || !lDef.lootField[LootConsumable.FIELD_EXPANDABLE].bData ||
				item.upgrade >= lDef.lootField[LootConsumable.FIELD_EXPANSION_MAX].iData || item.upgrade >= MAX_TIERS)
			{
				return -1;
			}
			return LootConsumable.FIELD_EXPANSION_1_LOOT_1 + item.upgrade * 4 + slot * 2;
		}

		public static int GetMatLootIdx(PlayerItem item, int slot)
		{
			int field = GetMatField(item, slot);
			if (field > -1)
			{
				LootDef lDef = LootCatalog.lootDef[item.lootIdx];
				if (lDef.lootField[field].strData != "")
				{
					return LootCatalog.GetLootIdx(lDef.lootField[field].strData);
				}
			}
			return -1;
		}

		/// <summary>
		/// The count field follows each material name field.
		/// </summary>
		public static int GetMatLootCount(PlayerItem item, int slot)
		{
			int field = GetMatField(item, slot);
			if (field > -1)
			{
				return LootCatalog.lootDef[item.lootIdx].lootField[field + 1].iData;
			}
			return 0;
		}

		/// <summary>
		/// True when the item has a next tier and the player holds every material it asks for.
		/// </summary>
		public bool HasMats(PlayerItem item)
		{
			if (GetMatField(item, 0) < 0)
			{
				return false;
			}
			for (int i = 0; i < 2; i++)
			{
				int matIdx = GetMatLootIdx(item, i);
				if (matIdx > -1 && player.equipment.GetItemCount(matIdx) < GetMatLootCount(item, i))
				{
					return false;
				}
			}
			return true;
		}

		internal override int GetTipType()
		{
			return TIP_TYPE_UPGRADE_CLOSE;
		}

		/// <summary>
		/// Lists every unstockpiled consumable with a tier left to expand, empty ones included.
		/// </summary>
		public void CreateList()
		{
			page = 0;
			invItem = new List<int>();
			invCount = new List<int>();
			for (int i = 0; i < player.equipment.invItem.Count; i++)
			{
				PlayerItem pItem = player.equipment.invItem[i];
				if (pItem != null && pItem.lootIdx > -1 && !pItem.stockPiled && GetMatField(pItem, 0) > -1)
				{
					invItem.Add(i);
					invCount.Add(pItem.count);
				}
			}
			UpdateSelected();
		}

		public override void Update(Character character, float frameTime)
		{
			if (CanInput())
			{
				if (player.keys.keyCancel)
				{
					PlayCancel();
					Deactivate();
					return;
				}
				if (player.keys.keyAccept)
				{
					int slot = GetSelectedSlot();
					if (slot > -1 && HasMats(player.equipment.invItem[invItem[slot]]))
					{
						PlayAccept();
						LevelUpgradeConfirm levelUpgradeConfirm = (LevelUpgradeConfirm)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_UPGRADE_CONFIRM);
						// Frozen until the confirmation closes.
						frozen = true;
						levelUpgradeConfirm.Activate();
						levelUpgradeConfirm.SetItems(invItem[slot]);
					}
					else
					{
						PlayCancel();
					}
				}
			}

			int prevX = selX;
			int prevY = selY;
			base.Update(character, frameTime);
			UpdateTextBoxScroll(frameTime, textBoxComponentIdx, DATA_IDX_DESC);
			UpdateUpgradeListScroll(frameTime, upgradeListComponentIdx, DATA_IDX_UPGRADES);
			if (prevX != selX || prevY != selY || mouseHoverChange)
			{
				if (prevX != selX || prevY != selY)
				{
					PlaySelect();
				}
				mouseHoverChange = false;
				page = 0;
				UpdateSelected();
			}
		}

		/// <summary>
		/// The list position under the cursor (selX + selY * columns), or -1 off the list.
		/// </summary>
		private int GetSelectedSlot()
		{
			if (invItem == null || upgradeListComponentIdx < 0)
			{
				return -1;
			}
			int columns = screen.uiComponent[upgradeListComponentIdx].GetIntData(Seltenix.UIFormat.UIDefs.UIDefUpgradeList.FIELD_COLUMNS);
			int slot = selX + selY * columns;
			if (slot < 0 || slot >= invItem.Count)
			{
				return -1;
			}
			return slot;
		}

		/// <summary>
		/// Shows the selected item's title and its description at the next tier.
		/// </summary>
		private void UpdateSelected()
		{
			SetPlayerValues(DATA_IDX_VALUES);
			if (blockText == null)
			{
				blockText = new List<StringBuilder[]>();
			}
			while (blockText.Count <= DATA_IDX_UPGRADES)
			{
				blockText.Add(null);
			}
			blockText[DATA_IDX_DESC] = null;
			if (text == null)
			{
				text = new List<StringBuilder>();
			}
			if (text.Count < 1)
			{
				text.Add(null);
			}
			text[0] = null;
			int slot = GetSelectedSlot();
			if (slot > -1)
			{
				PlayerItem pItem = player.equipment.invItem[invItem[slot]];
				LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
				totalPages = pItem.GetPageCount(player, lDef);
				text[0] = new StringBuilder(lDef.title[Game1.language]);
				int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
				blockText[DATA_IDX_DESC] = WordWrap.Wrap(player, pItem.GetItemDesc(player, pItem.upgrade + 1, page), charsPerLine, 2);
			}
		}
	}
}
