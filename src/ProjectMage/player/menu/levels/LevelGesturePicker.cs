/*
 * Lists the gesture items the player owns, filtered by four mood categories. On accept it equips
 * the chosen gesture into the slot under the LevelGestures cursor. LevelGestures opens it with
 * Activate followed by CreateList, and ReturnLevel hands control back with LevelGestures' cursor
 * kept. Cursor and focus movement follow the same pattern as the shop level, but without
 * empty-category skipping or paging keys.
 */
using Common;
using LootHero.loot;
using Seltenix;
using Seltenix.UIFormat;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using ProjectMage.character;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
	public class LevelGesturePicker:LevelBase
	{
		int lastSelCat = 0;

		/// <summary>
		/// Screen component indices looked up by name; the Category Bar index tells bar focus apart
		/// from list focus.
		/// </summary>
		public int itemListComponentIdx;
		public int textBoxComponentIdx;
		public int categoryBarComponentIdx;

		const int TEXT_DATA_IDX = 0;
		const int INVENTORY_DATA_IDX = 1;
		const int PLAYER_VALUES_DATA_IDX = 2;
		/// <summary>
		/// Component type of a gesture slot in the LevelGestures screen.
		/// </summary>
		const int TYPE_EQUIPMENTSLOT = 12;
		const int SCREEN_GESTURES = 35;

		/// <summary>
		/// Category ids do not match their flag numbers: CreateList maps friendly to 1, neutral to
		/// 3, angry to 2 and coop to 0.
		/// </summary>
		public const int CATEGORY_FRIENDLY = 0;
		public const int CATEGORY_NEUTRAL = 1;
		public const int CATEGORY_ANGRY = 2;
		public const int CATEGORY_COOP = 3;
		int lastSelItemX = 0;

		public LevelGesturePicker(string strScreen, Player player)
			: base()
		{
			Init(strScreen, player);

			itemListComponentIdx = GetComponentIdx("Item List");
			textBoxComponentIdx = GetComponentIdx("Description");
			categoryBarComponentIdx = GetComponentIdx("Category Bar");

			// One icon per category, in category order; the icon count sets the wrap length for
			// category cycling.
			icons = new List<int>();
			icons.Add(45);
			icons.Add(46);
			icons.Add(47);
			icons.Add(44);
			selCategory = 0;
		}

		/// <summary>
		/// Fills invItem with the inventory positions of gesture items that have a positive count
		/// and carry the category flag, then refreshes the details. A category outside 0..3 leaves
		/// catFlag at -1 and shows every gesture.
		/// </summary>
		public void CreateList()
		{
			if (text == null)
			{
				text = new List<System.Text.StringBuilder>();
			}
			if (text.Count < 1)
			{
				text.Add(null);
			}
			text[0] = null;
			int sTypeIdx = -1;
			invItem = new List<int>();
			{
				sTypeIdx = (int)PlayerEquipment.UniqueType.gestures;
			}
			int catFlag = -1;
			switch (selCategory)
			{
				case CATEGORY_FRIENDLY:
					catFlag = 1;
					break;
				case CATEGORY_NEUTRAL:
					catFlag = 3;
					break;
				case CATEGORY_ANGRY:
					catFlag = 2;
					break;
				case CATEGORY_COOP:
					catFlag = 0;
					break;
			}
			for (int i = 0; i < player.equipment.invItem.Count; i++)
			{
				PlayerItem pItem = player.equipment.invItem[i];
				if (pItem.count > 0)
				{
					LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
					if (lDef.type == sTypeIdx)
					{
						if ((catFlag == -1) || (lDef.flags.Contains(catFlag)))
						{
							invItem.Add(i);
						}
					}
				}
			}
			UpdateSelected();
		}

		/// <summary>
		/// LevelGestures' cursor is saved before its Activate and written back afterwards.
		/// UpdateText is then called again, because the call inside Activate ran before the cursor
		/// was restored.
		/// </summary>
		private void ReturnLevel()
		{
			Deactivate();
			LevelGestures levelGestures = (LevelGestures)player.menu.GetLevelByScreen(SCREEN_GESTURES);
			int tX = levelGestures.selX;
			int tY = levelGestures.selY;
			levelGestures.Activate();
			levelGestures.selX = tX;
			levelGestures.selY = tY;
			levelGestures.UpdateText();
		}

		public override void Update(ProjectMage.character.Character character, float frameTime)
		{
			if (selComponent < selComponentIdx.Count)
			{
				UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
				UpdateKeys(uiComponent, frameTime);
			}
		}

		private void UpdateKeys(UIComponent uiComponent, float frameTime)
		{

			// Input is handled only when CanInput allows it; otherwise the whole frame is skipped.
			if (CanInput())
			{
				int curSelCategory = selCategory;
				if (icons != null)
				{
					if (icons.Count > 0)
					{
						if (player.keys.keyCatLeft)
						{
							PlaySelect();
							// Adding count-1 steps back with wrap-around, so with four icons
							// category 0 goes to 3.
							selCategory = (selCategory + (icons.Count - 1)) % icons.Count;
							lastSelCat = selCategory;
							if (selComponentIdx[selComponent] == itemListComponentIdx)
							{
								selX = 0;
								selY = 0;
							}
							CreateList();
						}
						if (player.keys.keyCatRight)
						{
							PlaySelect();
							selCategory = (selCategory + 1) % icons.Count;
							lastSelCat = selCategory;
							if (selComponentIdx[selComponent] == itemListComponentIdx)
							{
								selX = 0;
								selY = 0;
							}
							CreateList();
						}
					}
				}
				if (player.keys.keyCancel)
				{
					PlayCancel();
					ReturnLevel();
				}
				else if (player.keys.keyAccept)
				{
					PlayAccept();
					if (selComponentIdx[selComponent] == categoryBarComponentIdx)
					{
						selCategory = selX;
						CreateList();
					}
					else
					{
						// The slot being filled is whatever component sits under LevelGestures'
						// cursor; nothing is equipped unless that component is a gesture slot.
						UIComponent uiComponent2 = ((LevelGestures)player.menu.GetLevelByScreen(SCREEN_GESTURES)).GetSelComponent();
						if (selComponentIdx.Count > 0)
						{
							UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
							if (uiComponent2.type == TYPE_EQUIPMENTSLOT)
							{
								int gType = uiComponent2.GetIntData(12);
								// Row-major index: column plus row times the row width stored in
								// data field 2 of the first selectable component.
								int idx = selX + (selY * itemListComponent.GetIntData(2));
								if ((idx > -1) && (idx < invItem.Count))
								{
									// Clears every gesture slot in 25..29 that already holds this
									// item before equipping it, so the same gesture does not stay
									// in two slots.
									CheckRemove(gType, 25, 29, invItem[idx]);
									player.equipment.EquipItem(gType, invItem[idx]);
									ReturnLevel();
								}
							}
						}
					}
				}
				int oldX = selX;
				int oldY = selY;
				if (selComponentIdx[selComponent] == categoryBarComponentIdx)
				{
					lastSelCat = selX;
				}
				if (selComponentIdx[selComponent] == itemListComponentIdx)
				{
					lastSelItemX = selX;
				}
				if (player.keys.keyRight)
				{
					selX++;
					if (selX >= uiComponent.GetSelXMax())
					{
						selX = 0;
					}
				}
				if (player.keys.keyLeft)
				{
					selX--;
					if (selX < 0)
					{
						selX = uiComponent.GetSelXMax() - 1;
					}
				}
				UpdateTextBoxScroll(frameTime, textBoxComponentIdx, TEXT_DATA_IDX);
				UpdateItemListScroll(frameTime, itemListComponentIdx, INVENTORY_DATA_IDX);

				int selXMax = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax();
				int oldComponent = selComponent;
				if (player.keys.keyDown)
				{
					selY++;
					if (selY >= uiComponent.GetSelYMax())
					{
						selComponent++;
						if (selComponent >= selComponentIdx.Count)
						{
							selComponent = 0;
						}
						selY = 0;
						// On entering the list, the remembered column is restored and clamped to
						// the list width; on the bar, the remembered category column is restored.
						if (selComponentIdx[selComponent] == itemListComponentIdx)
						{
							selX = lastSelItemX;
							int selXmax = screen.uiComponent[itemListComponentIdx].GetSelXMax();
							if (selX > selXmax - 1)
							{
								selX = selXmax - 1;
							}
						}
						else
						{
							selX = lastSelCat;
						}
					}
				}
				if (player.keys.keyUp)
				{
					selY--;
					if (selY < 0)
					{
						selComponent--;
						if (selComponent < 0)
						{
							selComponent = selComponentIdx.Count - 1;
						}
						selY = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() - 1;
						if (selComponentIdx[selComponent] == itemListComponentIdx)
						{
							selX = lastSelItemX;
							int selXmax = screen.uiComponent[itemListComponentIdx].GetSelXMax();
							if (selX >= selXmax)
							{
								selX = selXmax - 1;
							}
						}
						else
						{
							selX = lastSelCat;
						}
					}
				}
				// Unlike the shop level, a pure change of focused component also plays the select
				// sound.
				if ((selX != oldX) || (selY != oldY) || (selComponent != oldComponent))
				{
					PlaySelect();
				}
				// Together the two tests pass only when focus ends somewhere other than the
				// category bar, so moving onto or along the bar never refreshes the description.
				if ((selComponentIdx[selComponent] != categoryBarComponentIdx)
				 || (selComponentIdx[oldComponent] == categoryBarComponentIdx))
				{
					if ((selComponentIdx[selComponent] != categoryBarComponentIdx)
					|| (selComponentIdx[oldComponent] != categoryBarComponentIdx))
					{
						if ((oldX != selX) || (oldY != selY) || (oldComponent != selComponent) || (selCategory != curSelCategory))
						{
							UpdateSelected();
						}
					}
				}
			}
		}
		internal override int GetTipType()
		{
			return 5;
		}

		/// <summary>
		/// Shows the title and wrapped description of the highlighted gesture, using the
		/// description box's own characters per line. An out-of-range index leaves the previous
		/// texts as they were.
		/// </summary>
		private void UpdateSelected()
		{
			if (blockText == null)
			{
				blockText = new List<System.Text.StringBuilder[]>();
			}
			if (blockText.Count < 1)
			{
				blockText.Add(null);
			}
			blockText[0] = null;
			if (text == null)
			{
				text = new List<System.Text.StringBuilder>();
			}
			if (text.Count < 1)
			{
				text.Add(null);
			}
			if (selComponentIdx.Count > 0)
			{
				UIComponent itemListComponent = screen.uiComponent[selComponentIdx[0]];
				int idx = selX + (selY * itemListComponent.GetIntData(2));
				if (idx > -1 && (idx < invItem.Count))
				{
					int invIdx = invItem[idx];
					PlayerItem pItem = player.equipment.invItem[invIdx];
					LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
					text[0] = new System.Text.StringBuilder(lDef.title[Game1.language]);
					int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
					blockText[0] = WordWrap.Wrap(player, pItem.GetItemDesc(player, page), charsPerLine, 2);
				}
			}
		}

		/// <summary>
		/// Does nothing unless loadoutType lies within min..max; otherwise it sets every slot in
		/// that range holding invItemIdx to -1.
		/// </summary>
		private void CheckRemove(int loadoutType, int min, int max, int invItemIdx)
		{
			if ((loadoutType >= min) && (loadoutType <= max))
			{
				for (int i = min; i <= max; i++)
				{
					if (player.equipment.equippedItem[i] == invItemIdx)
					{
						player.equipment.equippedItem[i] = -1;
					}
				}
			}
		}		
	}
}
