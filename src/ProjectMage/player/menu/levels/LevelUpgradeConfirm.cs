using System.Collections.Generic;
using LootHero.loot;
using ProjectMage.character;

namespace ProjectMage.player.menu.levels
{
	/// <summary>
	/// Confirmation for expanding one consumable by a tier. SetItems must run before Accept: it
	/// fills lootItem, lootCount and invCount with the item (row 0) and its materials, and invItem
	/// with the capacity before and after, which the upgrade value box shows.
	/// </summary>
	public class LevelUpgradeConfirm : LevelBase
	{
		private int upgradeInvIdx = -1;

		public LevelUpgradeConfirm(string strScreen, Player player)
		{
			Init(strScreen, player);
		}

		internal override int GetTipType()
		{
			return TIP_TYPE_ACCEPT_CANCEL;
		}

		internal void SetItems(int selInvItem)
		{
			upgradeInvIdx = selInvItem;
			PlayerItem pItem = player.equipment.invItem[selInvItem];
			LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];

			lootItem = new List<int>();
			lootCount = new List<int>();
			invCount = new List<int>();
			lootItem.Add(pItem.lootIdx);
			lootCount.Add(0);
			invCount.Add(0);
			for (int i = 0; i < 2; i++)
			{
				int matIdx = LevelUpgrades.GetMatLootIdx(pItem, i);
				if (matIdx > -1)
				{
					lootItem.Add(matIdx);
					lootCount.Add(LevelUpgrades.GetMatLootCount(pItem, i));
					invCount.Add(player.equipment.GetItemCount(matIdx));
				}
			}

			// Capacity is the base count plus one step per tier, as the upgrade list shows it.
			int capacity = lDef.lootField[1].iData + pItem.upgrade * lDef.lootField[5].iData;
			invItem = new List<int>();
			invItem.Add(capacity);
			invItem.Add(capacity + lDef.lootField[5].iData);
		}

		public override void Update(Character character, float frameTime)
		{
			if (CanInput())
			{
				if (player.keys.keyCancel)
				{
					PlayCancel();
					player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_UPGRADES).frozen = false;
					Deactivate();
				}
				else if (player.keys.keyAccept)
				{
					PlayConfirm();
					// Materials go one unit at a time; if any are missing the tier is not added,
					// and the units already taken stay taken, as on the crafting confirm.
					bool foundAllMats = true;
					for (int i = 1; i < lootItem.Count; i++)
					{
						for (int j = 0; j < lootCount[i]; j++)
						{
							int idx = player.equipment.GetItemIdx(lootItem[i], false);
							if (idx > -1)
							{
								player.equipment.RemoveItem(idx, 1);
							}
							else
							{
								foundAllMats = false;
							}
						}
					}
					if (foundAllMats)
					{
						PlayerItem pItem = player.equipment.invItem[upgradeInvIdx];
						pItem.upgrade++;
						Telemetry.Instance.OnPlayerUpgradeItem(pItem.lootIdx, pItem.upgrade);
					}
					LevelUpgrades levelUpgrades = (LevelUpgrades)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_UPGRADES);
					levelUpgrades.frozen = false;
					levelUpgrades.CreateList();
					Deactivate();
				}
			}
		}
	}
}
