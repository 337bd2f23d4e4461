/*
 * Confirmation step of an enhancement. LevelEnhance activates it and then calls SetItems, which
 * stores the material in slot 0 of lootItem, lootCount and invCount, the item itself in slot 1,
 * and the inventory slot in invItem. On accept it removes the material one unit at a time and
 * raises the item's upgrade only if every unit was found. Either way it unfreezes the enhance
 * level on screen 21, rebuilds its list and closes.
 */
using System.Collections.Generic;
using LootHero.loot;
using Seltenix.UIFormat;
using ProjectMage.character;

namespace ProjectMage.player.menu.levels
{
	public class LevelEnhanceConfirm : LevelBase
	{
		public LevelEnhanceConfirm(string strScreen, Player player)
		{
			Init(strScreen, player);
		}

		internal override int GetTipType()
		{
			return 31;
		}

		public override void Update(Character character, float frameTime)
		{
			if (CanInput())
			{
				if (player.keys.keyCancel)
				{
					PlayCancel();
					((LevelEnhance)(player.menu.GetLevelByScreen(21))).frozen = false;
					Deactivate();
				}
				if (player.keys.keyAccept)
				{
					PlayConfirm();

					bool good = true;
					// Each pass looks up a fresh inventory slot for one unit. A missing unit marks
					// the attempt as failed, but units already removed stay removed.
					for (int i = 0; i < lootCount[0]; i++)
					{
						int idx = player.equipment.GetItemIdx(lootItem[0], false);
						if (idx > -1)
						{
							player.equipment.RemoveItem(idx, 1);
						}
						else
							good = false;
					}
					if (good)
					{
						PlayerItem pItem = player.equipment.invItem[invItem[0]];
						pItem.upgrade++;
						// Reaching upgrade 10 sets a flag; the enhance list also stops listing
						// items at that level.
						if (pItem.upgrade >= 10)
							player.flags.SetFlag("crft_max_upgrd", true, false);
						Telemetry.Instance.OnPlayerEnhanceItem(pItem.lootIdx, pItem.upgrade);
					}
					LevelEnhance levelEnhance = (LevelEnhance)(player.menu.GetLevelByScreen(21));
					levelEnhance.frozen = false;
					levelEnhance.CreateList();
					Deactivate();
				}
			}
		}

		internal void SetItems(int selInvItem, LevelEnhance levelEnhance)
		{
			PlayerItem pItem = player.equipment.invItem[selInvItem];
			int upgrade = pItem.upgrade;
			int matCount = LevelEnhance.GetMatCount(upgrade);
			int lootIdx = LootCatalog.GetLootIdxOrNegative(LevelEnhance.GetLootStr(LootCatalog.lootDef[pItem.lootIdx], upgrade));

			lootItem = new List<int>();
			lootCount = new List<int>();
			this.invCount = new List<int>();

			// The local invCount shadows the field, which is why the field is written through
			// this.
			int invCount = player.equipment.GetItemCount(lootIdx);
			lootItem.Add(lootIdx);
			lootCount.Add(matCount);
			this.invCount.Add(invCount);

			lootItem.Add(pItem.lootIdx);
			lootCount.Add(1);
			this.invCount.Add(1);

			invItem = new List<int>();
			invItem.Add(selInvItem);
		}
	}
}
