/*
 * Defines two editor-placeable UI elements for an upgrade menu, both reading their lists, scroll
 * and selection from uiComponent.screen.level. UIDefUpgradeList draws a scrollable grid over
 * level.invItem, whose entries index the player's inventory. Each cell gets a box and an icon,
 * plus a text column showing current and next values for loot of type 3. GetMaxScroll feeds both
 * Draw and the scroll bar, while GetSelXMax and GetSelYMax keep the cursor on filled cells of the
 * row-major layout. UIDefUpgradeValue draws one box comparing two numbers. They come either from
 * the first two invItem entries or, in enhancement mode, from a rune's upgrade level drawn before
 * and after a temporary increment.
 */
using System;
using System.Collections.Generic;
using Common;
using LootHero.loot;
using ProjectMage;
using ProjectMage.player;
using ProjectMage.player.menu;

namespace Seltenix.UIFormat.UIDefs {
	public class UIDefUpgradeList : UIDefBase {
		public const int FIELD_LOC_X = 0;
		public const int FIELD_LOC_Y = 1;
		public const int FIELD_COLUMNS = 2;
		public const int FIELD_ROWS = 3;
		public const int FIELD_COLUMN_WIDTH = 4;
		public const int FIELD_ROW_HEIGHT = 5;
		public const int FIELD_BOX_TYPE = 6;
		public const int FIELD_SEL_BOX_TYPE = 7;
		public const int FIELD_BOX_ALPHA = 8;
		public const int FIELD_SEL_BOX_ALPHA = 9;
		/// <summary>
		/// Also keys level.componentScroll, so each list keeps its own scroll offset.
		/// </summary>
		public const int FIELD_DATA_IDX = 10;
		public const int FIELD_COL_SPREAD = 11;
		public const int FIELD_TEXT_COL_WIDTH = 12;

		public UIDefUpgradeList() {
			name = "Upgrade List";
		}

		public override List<UIDefField> GetUIDefFields() {
			return new List<UIDefField> {
				new UIDefField(FIELD_DATA_IDX, 0),

				new UIDefField(FIELD_LOC_X, 1),
				new UIDefField(FIELD_LOC_Y, 1),

				new UIDefField(FIELD_BOX_TYPE, 4),
				new UIDefField(FIELD_BOX_ALPHA, 1),
				new UIDefField(FIELD_SEL_BOX_TYPE, 4),
				new UIDefField(FIELD_SEL_BOX_ALPHA, 1),
				new UIDefField(FIELD_COLUMNS, 0),
				new UIDefField(FIELD_ROWS, 0),
				new UIDefField(FIELD_COLUMN_WIDTH, 1),
				new UIDefField(FIELD_ROW_HEIGHT, 1),
				new UIDefField(FIELD_COL_SPREAD, 1),
				new UIDefField(FIELD_TEXT_COL_WIDTH, 1)
			};
		}

		/// <summary>
		/// Size is columns * column width by rows * row height, padded 4 per side. For example, 3
		/// columns of 40 and 2 rows of 30 at (10,10) give (6,6,128,68); column spread and the text
		/// column are not included.
		/// </summary>
		public override Rectangle GetBounds(UIComponent uiComponent) {
			int boundsOffset = 4;
			Vector2 loc = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
			Vector2 size = new Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH), uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
			return new Rectangle(
				(int)(loc.X - boundsOffset),
				(int)(loc.Y - boundsOffset),
				(int)(size.X + boundsOffset * 2),
				(int)(size.Y + boundsOffset * 2)
			);
		}

		public override Rectangle GetRect(UIComponent uiComponent) {
			Vector2 loc = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
			Vector2 size = new Vector2(uiComponent.GetIntData(FIELD_COLUMNS) * uiComponent.GetFloatData(FIELD_COLUMN_WIDTH), uiComponent.GetIntData(FIELD_ROWS) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT));
			return new Rectangle(
				(int)loc.X,
				(int)loc.Y,
				(int)size.X,
				(int)size.Y
			);
		}

		public override void SetLoc(UIComponent uiComponent, Vector2 loc) {
			uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
			uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
		}

		/// <summary>
		/// Returns 10 when the list is null or fits in the visible rows. For example, 7 items in 3
		/// columns are (7-1)/3 = 2, then 3 rows; with 2 visible rows of height 30 the result is
		/// (3-2)*30 = 30. An empty list gives (-1)/3 = 0 by integer truncation, so 1 row.
		/// </summary>
		public override float GetMaxScroll(UIComponent uiComponent) {
			float maxScroll = 10;
			int columns = uiComponent.GetIntData(FIELD_COLUMNS);
			int rows = uiComponent.GetIntData(FIELD_ROWS);
			List<int> slotInv = uiComponent.screen.level.invItem;
			if(slotInv != null) {
				int lastRow = (slotInv.Count - 1) / columns; //track last filled row
				lastRow++; //scroll one row at a time
				if(lastRow > rows) { //visible rows
					maxScroll = (lastRow - rows) * uiComponent.GetFloatData(FIELD_ROW_HEIGHT);
				}
			}
			return maxScroll;
		}

		public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
			float scroll = 0;
			float maxScroll = 10;
			Vector2 scaledPos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
			int columns = uiComponent.GetIntData(FIELD_COLUMNS);
			int rows = uiComponent.GetIntData(FIELD_ROWS);
			float colWidth = uiComponent.GetFloatData(FIELD_COLUMN_WIDTH) * scale;
			float rowHeight = uiComponent.GetFloatData(FIELD_ROW_HEIGHT) * scale;
			float colSpread = uiComponent.GetFloatData(FIELD_COL_SPREAD) * scale;
			float textColSpread = uiComponent.GetFloatData(FIELD_TEXT_COL_WIDTH) * scale;
			int visibleRows = rows;
			int selX = uiComponent.screen.level.selX;
			int selY = uiComponent.screen.level.selY;

			int upgradeId = uiComponent.GetIntData(FIELD_DATA_IDX);
			LevelBase menu = uiComponent.screen.level;
			// Lists without a stored entry draw unscrolled.
			if(menu.componentScroll != null && menu.componentScroll.ContainsKey(upgradeId)) {
				scroll = menu.componentScroll[upgradeId];
			}
			List<int> slotInv = uiComponent.screen.level.invItem;
			// Extends the loop to every filled row so rows scrolled out of view still get drawn
			// and faded.
			if(slotInv != null) {
				int largestRow = (slotInv.Count - 1) / columns;
				if(largestRow + 1 > visibleRows) {
					visibleRows = largestRow + 1;
				}
			}
			maxScroll = GetMaxScroll(uiComponent);
			//---draw boxes---
			for(int i = 0; i < columns; i++) {
				for(int j = 0; j < visibleRows; j++) {
					float indexAlpha = alpha;
					// Alpha drops 0.05 per unscaled unit beyond the window. For example, at scale
					// 1, row height 30 and scroll 40, row 1 sits 10 units above, so alpha falls by
					// 0.5; rows past the last visible row fade the same way.
					if(j * rowHeight - scroll * scale < 0) { //above
						indexAlpha += ((j * rowHeight - scroll * scale) / scale) * 0.05f;
					}
					if(j * rowHeight - scroll * scale > (rows - 1) * rowHeight) { //below
						indexAlpha -= (j * rowHeight - scroll * scale - (rows - 1) * rowHeight) / scale * 0.05f;
					}

					if(indexAlpha > 0) {
						float emptyAlpha = uiComponent.GetFloatData(FIELD_BOX_ALPHA);
						// Cells are row-major: cell (i,j) is list index i + j * columns.
						PlayerItem ware = GetComponentItem(uiComponent, i + j * columns);
						if(ware == null) {
							// Empty cells keep their box but at one eighth of its alpha.
							emptyAlpha *= 0.125f;
						}
						// Columns step by colSpread rather than colWidth, leaving room for the
						// value column drawn at targetPos.X + colWidth.
						Vector2 targetPos = new Vector2(scaledPos.X + colSpread * i, scaledPos.Y + rowHeight * j);
						UIRender.DrawRect(
							new Rectangle(
								(int)targetPos.X,
								(int)(targetPos.Y - scroll * scale), (int)colWidth, (int)rowHeight),
							emptyAlpha * indexAlpha,
							uiComponent.GetIntData(FIELD_BOX_TYPE), 1f,
							scale, interfaceTex
						);
						if(selX == i && selY == j) {
							UIRender.DrawRect(
								new Rectangle(
									(int)targetPos.X,
									(int)(targetPos.Y - scroll * scale), (int)colWidth, (int)rowHeight),
								uiComponent.GetFloatData(FIELD_SEL_BOX_ALPHA) * indexAlpha,
								uiComponent.GetIntData(FIELD_SEL_BOX_TYPE), 1f,
								scale, interfaceTex
							);
						}
						Vector2 iconTargetPos = new Vector2(targetPos.X + colWidth * 0.5f, targetPos.Y + rowHeight * 0.5f - scroll * scale);
						float iconScale = Math.Min(colWidth, rowHeight) * 0.008f;
						float iconAlpha = 1f;
						int currentValue = 0;
						int nextValue = 0;
						if(ware != null) {
							LootDef lootDef = LootCatalog.lootDef[ware.lootIdx];
							UIRender.DrawLootDef(lootDef, -1, -1, iconTargetPos, iconAlpha, indexAlpha, iconScale);
							// Value is lootField[1] + upgrade * lootField[5]. For example, base
							// 10, step 5 and upgrade 2 give 20 now and 25 next; other loot types
							// keep 0 and show no numbers.
							if(lootDef.type == 3) {
								int baseValue = lootDef.lootField[1].iData;
								int upgradeStep = lootDef.lootField[5].iData;
								currentValue = baseValue + ware.upgrade * upgradeStep;
								nextValue = currentValue + upgradeStep;
							}
						}
						//---draw upgrade values---
						UIRender.DrawRect(
							new Rectangle(
								(int)(targetPos.X + colWidth),
								(int)(targetPos.Y - scroll * scale), (int)textColSpread, (int)rowHeight),
							emptyAlpha * indexAlpha,
							uiComponent.GetIntData(FIELD_BOX_TYPE), 1f,
							scale, interfaceTex
						);
						// Both numbers, the pointer and hover detection for the value column
						// appear only when both values are positive.
						if(currentValue > 0 && nextValue > 0) {
							UIRender.DrawPointer(new Vector2(targetPos.X + colWidth + textColSpread / 2, targetPos.Y + rowHeight / 2 - scroll * scale), indexAlpha, 0f, scale * 0.25f, interfaceTex);
							hud.Text.DrawScore(currentValue, new Vector2(targetPos.X + colWidth + textColSpread * 0.21f, targetPos.Y + rowHeight * 0.6f - scroll * scale), new Color(1, 1, 1, indexAlpha), 0.6f * scale, 1);
							hud.Text.DrawScore(nextValue, new Vector2(targetPos.X + colWidth + textColSpread * 0.75f, targetPos.Y + rowHeight * 0.6f - scroll * scale), new Color(1, 1, 1, indexAlpha), 0.6f * scale, 1);
							uiComponent.screen.level.CheckMouseHover(uiComponent, targetPos + new Vector2(colWidth, -scroll * scale), textColSpread, rowHeight, i, j, -1);
						}
					}
				}
			}
			//---draw scroll indicator---
			UIRender.DrawScrollBar(
				scaledPos + new Vector2(columns * colSpread + -1 * scale, -3 * scale),
				rows * uiComponent.GetFloatData(FIELD_ROW_HEIGHT) + 6,
				scale,
				scroll,
				maxScroll,
				visibleRows,
				uiComponent.GetIntData(FIELD_ROWS),
				alpha, interfaceTex
			);
		}

		#region Navigation
		/// <summary>
		/// Maps a cell index through level.invItem to the player's inventory. A null list, an
		/// out-of-range index or a -1 entry yields null.
		/// </summary>
		private PlayerItem GetComponentItem(UIComponent uiComponent, int itemIdx) {
			//handles crash if list is empty
			Player player = uiComponent.screen.level.player;
			List<int> inv = uiComponent.screen.level.invItem;
			if(inv != null) {
				if(itemIdx > -1 && itemIdx < inv.Count && inv[itemIdx] > -1) {
					return player.equipment.invItem[inv[itemIdx]];
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Treats a null list as empty so the selection limits fall back to the base class.
		/// </summary>
		private int GetLootCount(UIComponent uiComponent) {
			//handles crash if list is empty
			List<int> inv = uiComponent.screen.level.invItem;
			if(inv != null) {
				return inv.Count;
			}
			return 0;
		}

		public override bool GetCanSel(UIComponent uiComponent) {
			return true;
		}

		/// <summary>
		/// For example, 7 items in 3 columns give bowBack 0 and bowTop 2: rows 0 and 1 allow 3
		/// columns, and the partial last row allows 1.
		/// </summary>
		public override int GetSelXMax(UIComponent uiComponent) {
			LevelBase menu = uiComponent.screen.level;
			int columns = uiComponent.GetIntData(FIELD_COLUMNS);
			int itemCount = GetLootCount(uiComponent);

			if(itemCount > 0) {
				int bowBack = (itemCount - 1) % columns;
				int bowTop = (itemCount - 1) / columns;
				if(menu.selY < bowTop) {
					return columns;
				}
				return bowBack + 1;
			}
			else {
				return base.GetSelXMax(uiComponent);
			}
		}

		/// <summary>
		/// With the same 7 items, column 0 reaches the last row and returns 3, while columns 1 and
		/// 2 return 2.
		/// </summary>
		public override int GetSelYMax(UIComponent uiComponent) {
			LevelBase menu = uiComponent.screen.level;
			int columns = uiComponent.GetIntData(FIELD_COLUMNS);
			int itemCount = GetLootCount(uiComponent);
			if(itemCount > 0) {
				int bowBack = (itemCount - 1) % columns;
				int bowTop = (itemCount - 1) / columns;
				if(menu.selX > bowBack) {
					return bowTop;
				}
				return bowTop + 1;
			}
			else {
				return base.GetSelYMax(uiComponent);
			}
		}
		#endregion

		public override string GetFieldName(int field) {
			switch(field) {
			case FIELD_LOC_X:				return "Loc X";
			case FIELD_LOC_Y:				return "Loc Y";
			case FIELD_COLUMNS:				return "Columns";
			case FIELD_ROWS:				return "Rows";
			case FIELD_BOX_TYPE:			return "Box Type";
			case FIELD_SEL_BOX_TYPE:		return "Sel Box Type";
			case FIELD_BOX_ALPHA:			return "Box Alpha";
			case FIELD_SEL_BOX_ALPHA:		return "Sel Box Alpha";
			case FIELD_COLUMN_WIDTH:		return "Column Width";
			case FIELD_ROW_HEIGHT:			return "Row Height";
			case FIELD_DATA_IDX:			return "Data Idx";
			case FIELD_COL_SPREAD:			return "Col Spread";
			case FIELD_TEXT_COL_WIDTH:		return "Text Col Width";
			}

			return base.GetFieldName(field);
		}
	}

	public class UIDefUpgradeValue : UIDefBase {
		public const int FIELD_LOC_X = 0;
		public const int FIELD_LOC_Y = 1;
		public const int FIELD_WIDTH = 2;
		public const int FIELD_HEIGHT = 3;
		public const int FIELD_ALPHA = 4;
		public const int FIELD_BOX_TYPE = 5;
		public const int FIELD_ENHANCEMENT = 6;

		public UIDefUpgradeValue() {
			name = "Upgrade Value";
		}

		public override List<UIDefField> GetUIDefFields() {
			return new List<UIDefField> {
				new UIDefField(FIELD_BOX_TYPE, 4),

				new UIDefField(FIELD_LOC_X, 1),
				new UIDefField(FIELD_LOC_Y, 1),
				new UIDefField(FIELD_WIDTH, 1),
				new UIDefField(FIELD_HEIGHT, 1),
				new UIDefField(FIELD_ALPHA, 1),

				new UIDefField(FIELD_ENHANCEMENT, 3)
			};
		}

		/// <summary>
		/// Same 8-unit padding on each side as the tool box.
		/// </summary>
		public override Rectangle GetBounds(UIComponent uiComponent) {
			int iconSize = 8;
			return new Rectangle(
					(int)uiComponent.GetFloatData(FIELD_LOC_X) - iconSize,
					(int)uiComponent.GetFloatData(FIELD_LOC_Y) - iconSize,
					(int)uiComponent.GetFloatData(FIELD_WIDTH) + iconSize * 2,
					(int)uiComponent.GetFloatData(FIELD_HEIGHT) + iconSize * 2
				);
		}

		public override Rectangle GetRect(UIComponent uiComponent) {
			return new Rectangle(
					(int)uiComponent.GetFloatData(FIELD_LOC_X),
					(int)uiComponent.GetFloatData(FIELD_LOC_Y),
					(int)uiComponent.GetFloatData(FIELD_WIDTH),
					(int)uiComponent.GetFloatData(FIELD_HEIGHT)
				);
		}

		public override bool CanResize() {
			return true;
		}

		public override void SetLoc(UIComponent uiComponent, Vector2 loc) {
			uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_X)].fData = loc.X;
			uiComponent.field[uiComponent.GetFieldIdx(FIELD_LOC_Y)].fData = loc.Y;
		}

		public override void SetRect(UIComponent uIComponent, Rectangle rect) {
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
		}

		/// <summary>
		/// Box location and size are unscaled and multiplied by scale.
		/// </summary>
		public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
			float width = uiComponent.GetFloatData(FIELD_WIDTH);
			float height = uiComponent.GetFloatData(FIELD_HEIGHT);

			Vector2 scaledPos = new Vector2(loc.X + uiComponent.GetFloatData(FIELD_LOC_X) * scale, loc.Y + uiComponent.GetFloatData(FIELD_LOC_Y) * scale);
			Vector2 size = new Vector2(width * scale, height * scale);
			float boxAlpha = uiComponent.GetFloatData(FIELD_ALPHA);

			//---draw box---
			UIRender.DrawRect(
				new Rectangle(
					(int)scaledPos.X,
					(int)scaledPos.Y,
					(int)(size.X), (int)(size.Y)),
				boxAlpha * alpha,
				uiComponent.GetIntData(FIELD_BOX_TYPE), 1f,
				scale, interfaceTex
			);

			// Defaults of 0 and 1 show when fewer than two entries exist. In this mode invItem
			// entries are drawn as plain numbers, not as inventory indices.
			int currentValue = 0;
			int nextValue = 1;
			if(uiComponent.screen.level.invItem != null && uiComponent.screen.level.invItem.Count > 1) {
				currentValue = uiComponent.screen.level.invItem[0];
				nextValue = uiComponent.screen.level.invItem[1];
			}

			//---draw two values---
			UIRender.DrawPointer(new Vector2(scaledPos.X + size.X / 2, scaledPos.Y + size.Y / 2), alpha, 0f, scale * 0.25f, interfaceTex);
			// Enhancement mode treats invItem[0] as an inventory index and shows that item's
			// upgrade level and the next one.
			if(uiComponent.GetBooleanData(FIELD_ENHANCEMENT)) {
				if(uiComponent.screen.level.invItem != null && uiComponent.screen.level.invItem.Count > 0) {
					PlayerItem rune = uiComponent.screen.player.equipment.invItem[uiComponent.screen.level.invItem[0]];
					LootDef def = LootCatalog.lootDef[rune.lootIdx];

					currentValue = rune.upgrade;
					nextValue = rune.upgrade + 1;

					// s also scales the fixed (36,-38) offset added to each preview position.
					float s = scale * 0.8f;

					UIRender.DrawUpgrade(new Vector2(scaledPos.X + size.X * 0.21f, scaledPos.Y + size.Y * 0.6f) 
						+ new Vector2(36, -38) * s,
						s,
						alpha, def, rune
					);

					// The item is raised by one only around the second DrawUpgrade call and
					// lowered right after, so its upgrade is unchanged when Draw returns.
					rune.upgrade++;

					UIRender.DrawUpgrade(new Vector2(scaledPos.X + size.X * 0.75f, scaledPos.Y + size.Y * 0.6f) 
						+ new Vector2(36, -38) * s,
						s,
						alpha, def, rune
					);

					rune.upgrade--;

				}
			}
			else {
				hud.Text.DrawScore(currentValue, new Vector2(scaledPos.X + size.X * 0.21f, scaledPos.Y + size.Y * 0.6f), new Color(1, 1, 1, alpha), 0.6f * scale, 1);
				hud.Text.DrawScore(nextValue, new Vector2(scaledPos.X + size.X * 0.75f, scaledPos.Y + size.Y * 0.6f), new Color(1, 1, 1, alpha), 0.6f * scale, 1);
			}
		}

		#region Navigation
		/// <summary>
		/// Reads level.lootItem, which holds loot catalog ids rather than inventory indices, with
		/// the same null and range rules as the list's helper.
		/// </summary>
		private LootDef GetComponentItem(UIComponent uiComponent, int itemIdx) {
			//handles crash if list is empty
			List<int> inv = uiComponent.screen.level.lootItem;
			if(inv != null) {
				if(itemIdx > -1 && itemIdx < inv.Count && inv[itemIdx] > -1) {
					return LootCatalog.lootDef[inv[itemIdx]];
				}
				return null;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Ids not handled here fall back to the base class.
		/// </summary>
		public override string GetFieldName(int field) {
			switch(field) {
			case FIELD_ENHANCEMENT:			return "Enhancement";
			case FIELD_LOC_X:				return "Loc X";
			case FIELD_LOC_Y:				return "Loc Y";
			case FIELD_WIDTH:				return "Width";
			case FIELD_HEIGHT:				return "Height";
			case FIELD_ALPHA:				return "Alpha";
			case FIELD_BOX_TYPE:			return "Box Type";
			}

			return base.GetFieldName(field);
		}
	}
}
