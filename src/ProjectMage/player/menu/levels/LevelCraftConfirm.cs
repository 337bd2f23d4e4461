/*
 * Confirms crafting of one item chosen in LevelCrafting. SetItems fills three parallel lists:
 * index 0 holds the item to craft with zero counts, and each later index holds a material with its
 * required and held amounts. On accept, Update removes the materials unit by unit. If every unit
 * is found, it grants the item at its base upgrade, sets a flag and reports telemetry. Cancel and
 * accept both unfreeze the crafting level before closing, and accept also refreshes its selection.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ProjectMage.character;
using ProjectMage.sfx;
using LootHero.loot;
using ProjectMage.hud;
using ProjectMage.gamestate;

namespace ProjectMage.player.menu.levels
{
  public class LevelCraftConfirm : LevelMenuListBase
  {
    /// <summary>
    /// lootItem, lootCount and invCount share indices; the crafted item is at 0 and materials start
    /// at 1.
    /// </summary>
    const int IDX_LOOT_TO_CRAFT = 0;

    public LevelCraftConfirm(string strScreen, Player player)
    {
      this.Init(strScreen, player);  
    }

    public void SetItems(int lootDefIdx, LevelCrafting levelCrafting)
    {      
      LootDef ld = LootCatalog.lootDef[lootDefIdx];
      lootItem = new List<int>();
      lootCount = new List<int>();
      invCount = new List<int>();

      lootItem.Add(lootDefIdx);
      lootCount.Add(0);
      invCount.Add(0);
      // Up to three material slots are checked. A slot whose index is -1 is skipped, so a recipe
      // with two materials gives lists of length 3.
      for (int i = 0; i < 3; i++)
      {
        int matIdx = LevelCrafting.GetMatLootIdx(ld, i);
        if (matIdx > -1)
        {
          lootItem.Add(matIdx);
          lootCount.Add(LevelCrafting.GetMatLootCount(ld, i));
          invCount.Add(player.equipment.GetItemCount(matIdx));
        }
      }
    }

    internal override int GetTipType()
    {
      return 26;
    }

    public override void Update(Character character, float frameTime)
    {
      if (CanInput())
      {
        if (this.player.keys.keyCancel)
        {
          PlayCancel();
          this.player.menu.GetLevelByScreen(12).frozen = false;
          Deactivate();
        }

        if (this.player.keys.keyAccept)
        {
          PlayConfirm();
          bool foundAllMats = true;
          // Starts at 1 so the crafted item itself is not consumed.
          for (int i = 1; i < lootItem.Count; i++)
          {
            LootDef matDef = LootCatalog.lootDef[lootItem[i]];
            // Removes one unit per pass, looking the item up by name each time; a requirement of 3
            // performs three lookups and removals.
            for (int j = 0; j < lootCount[i]; j++)
            {
              int pIdx = this.player.equipment.GetItemIdx(matDef.name, false);
              if (pIdx > -1)
              {
                this.player.equipment.RemoveItem(pIdx, 1);
              }
              else
              {
                foundAllMats = false;
              }
            }
          }

          if (foundAllMats)
          {
            // The item is granted only when no lookup failed.
            this.player.AddItem(lootItem[IDX_LOOT_TO_CRAFT], 1, LootCatalog.GetBaseUpgrade(lootItem[IDX_LOOT_TO_CRAFT]));
            this.player.flags.SetFlag("crft_frst_crft", true, false);
            player.equipment.UpdateHasItemList();
            Telemetry.Instance.OnPlayerCraftItem(lootItem[IDX_LOOT_TO_CRAFT]);
          }

          // The level at screen 12 is cast to LevelCrafting; UpdateSelected redraws its
          // held/required counts after the removal.
          LevelCrafting levelCrafting = (LevelCrafting)(this.player.menu.GetLevelByScreen(12));
          levelCrafting.frozen = false;
          levelCrafting.UpdateSelected();
          Deactivate();
        }
      }
    }
  }
} // namespace ProjectMage
