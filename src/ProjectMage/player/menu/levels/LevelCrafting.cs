/*
 * Builds and runs the crafting grid. CreateList scans the loot catalog for items with at least one
 * material the player holds. It merges them into groups that share a material, then lays each
 * group out from a fresh grid row, ordered by type and subType. Update handles paging, the info
 * view toggle and selection, and opens LevelCraftConfirm only when every material requirement is
 * met, freezing itself meanwhile. UpdateSelected rebuilds the title, description, stat values and
 * material lines for the highlighted cell. GetMatLootIdx and GetMatLootCount map a recipe's
 * material slots to lootField positions and are shared with LevelCraftConfirm.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;
using Seltenix.UIFormat;
using ProjectMage.character;
using LootHero.loot;
using ProjectMage.hud;
using ProjectMage.player.menu.levels.crafting;

namespace ProjectMage.player.menu.levels
{
  public class LevelCrafting : LevelBase
  {
    //IDX's for blocktext, and for screen fields
    public const int DATA_IDX_DESC = 0; 
    public const int DATA_IDX_VALUES = 1;
    public const int DATA_IDX_CRAFTING = 2;
    /// <summary>
    /// Slot in blockText where CreateList puts the message shown when nothing can be crafted.
    /// </summary>
    public const int DATA_IDX_NOGO = 3;
    public const int DATA_IDX_CRAFT_TEXT = 4;

    //component idx
    public int textBoxComponentIdx;
    public int craftingListComponentIdx;

    public List<CraftingGroup> craftingGroup;

    /// <summary>
    /// Built for the highlighted item to get its page count and description text.
    /// </summary>
    private PlayerItem tItem = null;

    public LevelCrafting(string strScreen, Player player)
    {
      this.Init(strScreen, player);
      this.textBoxComponentIdx = this.GetComponentIdx("Description");
      this.craftingListComponentIdx = this.GetComponentIdx("Crafting List");
    }

    public override void Activate()
    {
      base.Activate();

      this.player.equipment.UpdateHasItemList();
    }

    /// <summary>
    /// Only loot types 0, 1, 2 and 6 have materials; each maps slots 0, 1 and 2 to the lootField
    /// holding a material name. For example, type 1 uses fields 2, 4 and 6. An empty name or any
    /// other type gives -1.
    /// </summary>
    public static int GetMatLootIdx(LootDef lDef, int slot)
    {
      switch (lDef.type)
      {
        case 0:
          int wBaseIdx = slot == 1 ? 9 : slot == 0 ? 7 : 11;
          if (lDef.lootField[wBaseIdx].strData != "")
            return LootCatalog.GetLootIdx(lDef.lootField[wBaseIdx].strData);
          break;
        case 1:
          int aBaseIdx = slot == 1 ? 4 : slot == 0 ? 2 : 6;
          if (lDef.lootField[aBaseIdx].strData != "")
            return LootCatalog.GetLootIdx(lDef.lootField[aBaseIdx].strData);
          break;
        case 2:
          int hBaseIdx = slot == 1 ? 4 : slot == 0 ? 2 : 6;
          if (lDef.lootField[hBaseIdx].strData != "")
            return LootCatalog.GetLootIdx(lDef.lootField[hBaseIdx].strData);
          break;
        case 6:
          int sBaseIdx = slot == 1 ? 2 : slot == 0 ? 0 : 4;
          if (lDef.lootField[sBaseIdx].strData != "")
            return LootCatalog.GetLootIdx(lDef.lootField[sBaseIdx].strData);
          break;
      }
      return -1;
    }
    /// <summary>
    /// The count sits in the field just after its name's field, such as 3 for type 1 slot 0. It is
    /// read without checking the name, so callers only ask after GetMatLootIdx returns a valid
    /// index.
    /// </summary>
    public static int GetMatLootCount(LootDef lDef, int slot)
    {
      switch (lDef.type)
      {
        case 0:
          int wBaseIdx = slot == 1 ? 10 : slot == 0 ? 8 : 12;
          return lDef.lootField[wBaseIdx].iData;
        case 1:
          int aBaseIdx = slot == 1 ? 5 : slot == 0 ? 3 : 7;
          return lDef.lootField[aBaseIdx].iData;
        case 2:
          int hBaseIdx = slot == 1 ? 5 : slot == 0 ? 3 : 7;
          return lDef.lootField[hBaseIdx].iData;
        case 6:
          int sBaseIdx = slot == 1 ? 3 : slot == 0 ? 1 : 5;
          return lDef.lootField[sBaseIdx].iData;
      }
      return 0;
    }

    internal override int GetTipType()
    {
      return 12;
    }

    /// <summary>
    /// Collects every non-empty material name for the recipe, but returns null unless the player
    /// holds at least one of them. This null is what keeps unreachable recipes out of the grid.
    /// </summary>
    List<string> GetCraftingMats(LootDef lDef)
    {
      List<string> mats = new List<string>();
      bool hasMat = false;
      switch (lDef.type)
      {
        case 0:
          for (int i = 0; i < 3; i++)
          {
            int baseIdx = i == 1 ? 9 : i == 0 ? 7 : 11;
            if (lDef.lootField[baseIdx].strData != "")
            {
              mats.Add(lDef.lootField[baseIdx].strData);
              if (player.equipment.GetItemCount(lDef.lootField[baseIdx].strData, false) > 0)
                hasMat = true;
            }
          }
          break;
        case 1:
          for (int i = 0; i < 3; i++)
          {
            int baseIdx = i == 1 ? 4 : i == 0 ? 2 : 6;
            if (lDef.lootField[baseIdx].strData != "")
            {
              mats.Add(lDef.lootField[baseIdx].strData);
              if (player.equipment.GetItemCount(lDef.lootField[baseIdx].strData, false) > 0)
                hasMat = true;
            }
          }
          break;
        case 2:
          for (int i = 0; i < 3; i++)
          {
            int baseIdx = i == 1 ? 4 : i == 0 ? 2 : 6;
            if (lDef.lootField[baseIdx].strData != "")
            {
              mats.Add(lDef.lootField[baseIdx].strData);
              if (player.equipment.GetItemCount(lDef.lootField[baseIdx].strData, false) > 0)
                hasMat = true;
            }
          }
          break;
        case 6:
          for (int i = 0; i < 3; i++)
          {
            int baseIdx = i == 1 ? 2 : i == 0 ? 0 : 4;
            if (lDef.lootField[baseIdx].strData != "")
            {
              mats.Add(lDef.lootField[baseIdx].strData);
              if (player.equipment.GetItemCount(lDef.lootField[baseIdx].strData, false) > 0)
                hasMat = true;
            }
          }
          break;
      }

      if (hasMat)
        return mats;
      else
        return null;
    }

    public void CreateList()
    {
      // Upgrade preview state is reset and paging returns to 0 before the list is rebuilt.
      player.upgrades.Reset();

      page = 0;
      SetPlayerValues(1);
      UpdatePlayerValues(1);
      if (blockText == null)
        blockText = new List<StringBuilder[]>();
      // Pads blockText to at least four entries so blockText[3] can be assigned below.
      for (; blockText.Count <= 3; )
        blockText.Add(null); 

      craftingGroup = new List<CraftingGroup>();

      lootItem = new List<int>();
      lootCount = new List<int>();
      invCount = new List<int>();

      List<string> mats;

      for (int i = 0; i < LootCatalog.lootDef.Count; i++)
      {
        LootDef lDef = LootCatalog.lootDef[i];

        mats = GetCraftingMats(lDef);
        if (mats != null)
        {
          bool foundFit = false;
          // An item joins the first group sharing any material and adds its other materials to
          // that group. With A {x,y}, then B {y,z}, then C {w}, A and B share a group and C starts
          // a new one. Groups are never merged afterwards, so a later item {w,x} joins only the
          // first group.
          foreach (CraftingGroup group in craftingGroup)
          {
            foreach (string lDefMat in mats)
            {
              if (group.materials.Contains(lDefMat))
              {
                foundFit = true;
                break;
              }
            }

            if (foundFit)
            {
              foreach (string lDefMat in mats)
              {
                if (!group.materials.Contains(lDefMat))
                {
                  group.materials.Add(lDefMat);
                }
              }

              group.lootIdx.Add(i);
              break;
            }
          }

          if (!foundFit)
          {
            CraftingGroup nGroup = new CraftingGroup();
            nGroup.materials = new List<string>();
            foreach (string lDefMat in mats)
            {
              nGroup.materials.Add(lDefMat);
            }
            nGroup.lootIdx = new List<int>();
            nGroup.lootIdx.Add(i);

            craftingGroup.Add(nGroup);
          }
        }
      }

      int cLIdx = -1;
      // The last component of type 14 sets the column count from its int data 2; without one, 4
      // columns are assumed.
      for (int i = 0; i < screen.uiComponent.Count; i++)
      {
        if (screen.uiComponent[i].type == 14)
          cLIdx = i;
      }

      int columns = 4;
      if (cLIdx > -1)
        columns = screen.uiComponent[cLIdx].GetIntData(2);

      // Each group after the first is preceded by -1 cells that fill the previous group's last
      // row. With 4 columns and 6 earlier items, 6 % 4 = 2 leaves 2 empty cells and the new group
      // starts at cell 8. With 8 earlier items, no padding is added.
      for (int i = 0; i < craftingGroup.Count; i++)
      {
        if (i > 0)          
        {
          int addToGroup = craftingGroup[i - 1].lootIdx.Count;

          int emptyCol = columns - (addToGroup % columns);

          //if we actually have to fill in the new group's first row
          if (emptyCol != columns)
          {
            for (int j = 0; j < emptyCol; j++)
              lootItem.Add(-1);
          }
        }

        // Seven passes order a group's items: type 0 with subType 0 to 3 in turn, then every item
        // of types 1, 2 and 6. Within a pass, items keep catalog order.
        for (int j = 0; j < 7; j++)
        {
          int subType = 1, wepType = 0;

          switch (j)
          {
            case 0:
              subType = 0;
              wepType = 0;
              break;
            case 1:
              subType = 1;
              wepType = 0;
              break;
            case 2:
              subType = 2;
              wepType = 0;
              break;
            case 3:
              subType = 3;
              wepType = 0;
              break;
            case 4:
              subType = -1;
              wepType = 1;
              break;
            case 5:
              subType = -1;
              wepType = 2;
              break;
            case 6:
              subType = -1;
              wepType = 6;
              break;
          }

          for (int k = 0; k < craftingGroup[i].lootIdx.Count; k++)
          {
            LootDef lDef = LootCatalog.lootDef[craftingGroup[i].lootIdx[k]];
            if (lDef.type == wepType)
            {
              if (subType == -1 || lDef.subType == subType)
              {
                lootItem.Add(craftingGroup[i].lootIdx[k]);
              }
            }
          }
        }
      }

      // An empty grid shows the localized message in blockText[3]; otherwise the slot is cleared.
      if (lootItem == null || lootItem.Count < 1)
        blockText[3] = WordWrap.Wrap(player, Chronicler.dialog.LocStrings.GetLocStr(838), 32, 0);
      else
        blockText[3] = null;

      this.UpdateSelected();
    }

    public override void Update(Character character, float frameTime)
    {
      if (totalPages > 0)
      {
        if (this.player.keys.keyPageRight || this.player.keys.keyPageLeft)
        {
          if (this.player.keys.keyPageLeft)
            page = (page + (totalPages - 1)) % totalPages;
          if (this.player.keys.keyPageRight)
            page = (page + 1) % totalPages;
          PlaySelect();
          this.UpdateSelected();
        }
      }

      if (this.player.keys.keyCancel)
      {
        PlayCancel();
        this.Deactivate();
      }
      else if (this.player.keys.keyXOption)
      {
        PlaySelect();
        // Toggles infoViewMode between 0 and 1.
        player.menu.infoViewMode = (this.player.menu.infoViewMode + 1) % 2;
        UpdateSelected();
      }

      if (this.player.keys.keyAccept)
      {
        int cLIdx = -1;
        for (int i = 0; i < screen.uiComponent.Count; i++)
        {
          if (screen.uiComponent[i].type == 14)
            cLIdx = i;
        }
        if (cLIdx > -1)
        {
          int columns = screen.uiComponent[cLIdx].GetIntData(2);
          // Cells are row-major; with 4 columns, selX 1 and selY 2 give slot 9. Padding cells hold
          // -1 and are rejected with out-of-range slots.
          int slot = selX + selY * columns;

          if (slot > -1 && slot < lootItem.Count && lootItem[slot] > -1)
          {
            LootDef lDef = LootCatalog.lootDef[lootItem[slot]];
            bool enoughMats = true;
            //can't craft if we don't have enough items...
            for (int i = 0; i < 3; i++)
            {
              int matIdx = GetMatLootIdx(lDef, i);
              if (matIdx > -1)
              {
                int matCount = GetMatLootCount(lDef, i);
                int pHCount = this.player.equipment.GetItemCount(matIdx);
                // Any material held in smaller amounts than required blocks the confirm screen.
                if (pHCount < matCount)
                  enoughMats = false;
              }
            }
            if (enoughMats)
            {
              PlayAccept();
              LevelCraftConfirm levelCraftConfirm = (LevelCraftConfirm)this.player.menu.GetLevelByScreen(13);
              // This level freezes while the confirm screen is open, and LevelCraftConfirm clears
              // the flag when it closes. SetItems runs after Activate.
              this.frozen = true;
              levelCraftConfirm.Activate();
              levelCraftConfirm.SetItems(lootItem[slot], this);
            }
          }
        }
      }
      
      // Position is saved before base.Update moves the cursor so a move can be detected below.
      int prevX = this.selX;
      int prevY = this.selY;
      base.Update(character, frameTime);
      UpdateTextBoxScroll(frameTime, this.textBoxComponentIdx, LevelCrafting.DATA_IDX_DESC);
      UpdateCraftingListScroll(frameTime, this.craftingListComponentIdx, LevelCrafting.DATA_IDX_CRAFTING);

      if (selX < 0)
        selX = 0;
      
      if (prevX != this.selX || prevY != this.selY)
      {
        page = 0;
        this.PlaySelect();
        this.UpdateSelected();
      }
      else
      {
        // A mouse hover change refreshes the selection without a sound, and the flag is cleared so
        // the refresh happens once.
        if (mouseHoverChange)
        {
          page = 0;
          UpdateSelected();
          mouseHoverChange = false;
        }
      }
    }

    public void UpdateSelected()
    {
      this.SetPlayerValues(1);
      this.UpdatePlayerValues(1);
      if (this.blockText == null) 
        this.blockText = new List<StringBuilder[]>();
      // Pads blockText to five entries so DATA_IDX_CRAFT_TEXT (4) is a valid index. Description
      // and material text are cleared first, so a padding cell shows nothing.
      for (; this.blockText.Count < 5; )
        this.blockText.Add(null); 
      
      this.blockText[LevelCrafting.DATA_IDX_DESC] = null;
      this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT] = null;

      if (this.text == null)
        this.text = new List<StringBuilder>(); 

      for (; this.text.Count < 1; )
        this.text.Add(null);
      
      if (this.selComponentIdx.Count > 0)
      {
        UIComponent cmp = this.screen.uiComponent[this.selComponentIdx[0]];
        // Columns come from the first selected component's int data 2, which may differ from the
        // type-14 lookup Update uses.
        int slot = this.selX + this.selY * cmp.GetIntData(2);
        if (slot > -1 && this.lootItem.Count > slot)
        {        
          //Update page selection
          int lootIdx = this.lootItem[slot];
          if (lootIdx > -1)
          {
            // Any exception while building this cell's text is swallowed, leaving whatever was
            // filled before it.
            try 
            {
              LootDef lDef = LootCatalog.lootDef[lootIdx];

              tItem = new PlayerItem(lootIdx);
              totalPages = tItem.GetPageCount(player, lDef);

              this.text[0] = new StringBuilder(lDef.title[Game1.language]);
              int lineLength = this.screen.uiComponent[this.textBoxComponentIdx].GetCharsPerLine();

              this.blockText[LevelCrafting.DATA_IDX_DESC] = WordWrap.Wrap(player, tItem.GetItemDesc(player, 0, this.page), lineLength, 2);

              // Upgrade preview is switched on only for computing DATA_IDX_VALUES against this
              // item at the player's level, then switched off again.
              this.player.upgrades.active = true;
              this.player.upgrades.level = this.player.stats.level;
              this.player.upgrades.switchLootIdx = lootIdx;
              this.UpdatePlayerValues(LevelCrafting.DATA_IDX_VALUES);
              this.player.upgrades.active = false;

              if (this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT] == null)
                this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT] = new StringBuilder[6]; //hardcap here, so we don't need to resize each time

              // Each material slot fills two entries: the name at i*2 and the count at i*2+1, so
              // slot 1 uses entries 2 and 3. The count reads held/required with different
              // surrounding glyphs when held is less than required, such as 2/5.
              for (int i = 0; i < 3; i++)
              {
                int matIdx = GetMatLootIdx(lDef, i);
                if (matIdx > -1)
                {
                  LootDef matDef = LootCatalog.lootDef[matIdx];
                  this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT][i * 2] = new StringBuilder(matDef.title[Game1.language]);
                  int matCount = GetMatLootCount(lDef, i);
                  int pHCount = this.player.equipment.GetItemCount(matIdx);
                  this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT][i * 2 + 1] = new StringBuilder((pHCount >= matCount ? "˪" : "ˬ") + pHCount + "/" + matCount + (pHCount >= matCount ? "˫" : "˭"));
                }
                else
                {
                  this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT][i * 2] = null;
                  this.blockText[LevelCrafting.DATA_IDX_CRAFT_TEXT][i * 2 + 1] = null;
                }
              }
            }
            catch { }
          }
        }
      }
    }
  }
} // namespace ProjectMage
