/*
 * Shows a grid of gesture slots. Each slot is a type-12 component whose column and row are in data
 * fields 9 and 10 and whose equipment slot index is in field 12. Accept plays the gesture equipped
 * under the cursor, the Y option opens LevelGesturePicker to change that slot, and left/right jump
 * to the nearest slot with wrap-around. UpdateText keeps text[0] set to the title of the equipped
 * gesture under the cursor; LevelGesturePicker calls it again after restoring the cursor.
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

namespace ProjectMage.player.menu.levels
{
	public class LevelGestures:LevelBase
	{
		const int TYPE_EQUIPMENTSLOT = 12;
		const int SCREEN_GESTURE_PICKER = 36;

		public LevelGestures(string strScreen, Player player)
			: base()
		{
			Init(strScreen, player);
		}
		/// <summary>
		/// The text list is rebuilt with one slot before activation, because UpdateText writes
		/// text[0].
		/// </summary>
		public override void Activate()
		{
			equipMode = -1;
			text = new List<System.Text.StringBuilder>();
			text.Add(new System.Text.StringBuilder());
			base.Activate();
			UpdateText();
		}

		/// <summary>
		/// Returns the first slot component at the cursor's grid position, or null when no slot is
		/// there.
		/// </summary>
		public UIComponent GetSelComponent()
		{
			for (int i = 0; i < screen.uiComponent.Count; i++)
			{
				UIComponent uiComponent = screen.uiComponent[i];
				if (uiComponent.type == TYPE_EQUIPMENTSLOT)
				{
					if ((uiComponent.GetIntData(9) == selX) && (uiComponent.GetIntData(10) == selY))
					{
						return uiComponent;
					}					
				}
			}
			return null;
		}

		internal override int GetTipType()
		{
			return 4;
		}

		public override void Update(ProjectMage.character.Character character, float frameTime)
		{
			if (CanInput())
			{
				if (player.keys.keyCancel || player.keys.keyInv)
				{
					Deactivate();
					PlayCancel();
					return;
				}
				else if (player.keys.keyAccept)
				{
					// The equipment slot is taken from the column alone, starting at 25; for
					// example, column 2 plays slot 27. The animation name is in field 0 of the
					// gesture's definition, and it plays only when the character allows menu
					// animations.
					int slot = selX + 25;
					if ((player.equipment.equippedItem[slot] > -1) && (player.equipment.CanSetAnimationFromMenu(character)))
					{
						PlayerItem gesture = player.equipment.invItem[player.equipment.equippedItem[slot]];
						LootDef gestureDef = LootCatalog.lootDef[gesture.lootIdx];
						character.anim.SetAnim(gestureDef.lootField[0].strData, false, true);
					}
				}
				else if (player.keys.keyYOption)
				{
					PlayAccept();
					UIComponent uiComponent = GetSelComponent();
					if (uiComponent != null)
					{
						LevelGesturePicker gesturePicker = (LevelGesturePicker)player.menu.GetLevelByScreen(SCREEN_GESTURE_PICKER);
						// The picker is activated before its list is built, and this level is then
						// closed so only the picker takes input.
						gesturePicker.Activate();
						gesturePicker.CreateList();
						Deactivate();
					}
				}
				// A search only starts on left or right; up and down just shift the search point
				// when they are held at the same moment.
				if (player.keys.keyLeft || player.keys.keyRight)
				{
					PlaySelect();
					float searchX = selX;
					float searchY = selY;
					if (player.keys.keyLeft)
					{
						searchX -= 1.1f;
					}
					if (player.keys.keyRight)
					{
						searchX += 1.1f;
					}
					if (player.keys.keyUp)
					{
						searchY -= 1.1f;
					}
					if (player.keys.keyDown)
					{
						searchY += 1.1f;
					}
					// The search point is 1.1 cells from the cursor. It wraps to the opposite edge
					// when it passes the grid extent by more than 0.5. Example: cursor (0,0) with
					// left and a largest column of 4 searches at (4,0). The nearest other slot by
					// Manhattan distance is then chosen, and ties go to the later component.
					int closestIndex = -1;
					float closestDist = 0;
					int maxX = 0;
					int maxY = 0;
					for (int i = 0; i < screen.uiComponent.Count; i++)
					{
						UIComponent uiComponent = screen.uiComponent[i];
						if (uiComponent.type == TYPE_EQUIPMENTSLOT)
						{
							int x = uiComponent.GetIntData(9);
							int y = uiComponent.GetIntData(10);
							if (x > maxX)
							{
								maxX = x;
							}
							if (y > maxY)
							{
								maxY = y;
							}
						}
					}
					if (searchX < -0.5f)
					{
						searchX = maxX;
					}
					if (searchY < -0.5f)
					{
						searchY = maxY;
					}
					if (searchX > maxX + 0.5f)
					{
						searchX = 0;
					}
					if (searchY > maxY + 0.5f)
					{
						searchY = 0;
					}
					for (int i = 0; i < screen.uiComponent.Count; i++)
					{
						UIComponent uiComponent = screen.uiComponent[i];
						if (uiComponent.type == TYPE_EQUIPMENTSLOT)
						{
							int x = uiComponent.GetIntData(9);
							int y = uiComponent.GetIntData(10);
							if ((x != selX) || (y != selY))
							{
								Vector2 pos = new Vector2(x, y);
								float dist = Math.Abs(pos.X - searchX) + Math.Abs(pos.Y - searchY);
								if ((closestIndex == -1) || (dist <= closestDist))
								{
									closestDist = dist;
									closestIndex = i;
								}
							}
						}
					}
					if (closestIndex > -1)
					{
						UIComponent uiComponent = screen.uiComponent[closestIndex];
						int x = uiComponent.GetIntData(9);
						int y = uiComponent.GetIntData(10);
						selX = x;
						selY = y;
						UpdateText();
					}
				}
			}
		}

		/// <summary>
		/// Sets text[0] to the title of the gesture equipped in the slot under the cursor. It stays
		/// null when that slot is empty or its inventory index is out of range.
		/// </summary>
		public void UpdateText()
		{
			text[0] = null;
			for (int i = 0; i < screen.uiComponent.Count; i++)
			{
				UIComponent uiComponent = screen.uiComponent[i];
				if (uiComponent.type == TYPE_EQUIPMENTSLOT)
				{
					int x = uiComponent.GetIntData(9);
					int y = uiComponent.GetIntData(10);
					if ((selX == x) && (selY ==y))
					{
						int gType = uiComponent.GetIntData(12);
						if (player.equipment.equippedItem[gType] > -1)
						{
							int invIdx = player.equipment.equippedItem[gType];
							if ((invIdx > -1) && (invIdx < player.equipment.invItem.Count))
							{
								PlayerItem pItem = player.equipment.invItem[invIdx];
								LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
								text[0] = new System.Text.StringBuilder(lDef.title[Game1.language]);
							}
						}
					}
				}
			}
		}
	}
}
