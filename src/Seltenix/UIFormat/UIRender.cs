/*
 * Static drawing helpers and lookup tables for the UI. Integer constants name box styles,
 * equipment slots, icon cells, progress bars, alignments, tool slots and HUD buttons, and small
 * switch functions turn those indices back into labels. The draw methods go through
 * SpriteTools.sprite and compute source rectangles on two sheets: interfaceTex for frames, badges,
 * markers and icons, and itemsTex for item art laid out 32 cells of 128 pixels to a row.
 * DrawPlayerItem and DrawLootDef render a slot by drawing the art, then a count badge, an upgrade
 * badge via DrawUpgrade, and markers on top, so each later draw overlays the earlier ones.
 * DrawRect builds a scalable nine-slice frame, and DrawScrollBar composes a track and a thumb from
 * it.
 */
using System;
using System.Linq;
using System.Text;
using LootHero.loot;
using ProjectMage.particles;
using Common;
using ProjectMage.texturesheet;
using ProjectMage.player;

namespace Seltenix.UIFormat
{
	public class UIRender
	{
		#region Constants
		/// <summary>
		/// Frame style for DrawRect, which reads a 128-pixel-tall block at y = idx * 128 on
		/// interfaceTex; GetBoxDesc gives the label, and each TOTAL_ constant in this region equals
		/// the number of indices in its group.
		/// </summary>
		public const int BOX_WOOD = 0;
		public const int BOX_OUTLINE = 1;
		public const int BOX_BARS = 2;
		public const int BOX_DIAMONDS = 3;
		public const int BOX_THIN_WOOD = 4;
		public const int BOX_REINFORCED_WOOD = 5;
		public const int BOX_ELEGANT = 6;
		public const int BOX_SQUARE_FANCY = 7;
		public const int BOX_SQUARE_ELEGANT = 8;
		public const int BOX_METAL = 9;
		public const int TOTAL_BOX_TYPES = 10;

		/// <summary>
		/// Slot indices into player.equipment.equippedItem; DrawPlayerItem reads slot 21, the value
		/// of EQUIPMENT_AMMUNITION, by number, so that literal must move with this constant.
		/// </summary>
		public const int EQUIPMENT_HELM = 0;
		public const int EQUIPMENT_ARMOR = 1;
		public const int EQUIPMENT_BOOTS = 2;
		public const int EQUIPMENT_GLOVES = 3;
		public const int EQUIPMENT_WEAPON_1 = 4;
		public const int EQUIPMENT_WEAPON_2 = 5;
		public const int EQUIPMENT_RANGED = 6;
		public const int EQUIPMENT_RING_1 = 7;
		public const int EQUIPMENT_RING_2 = 8;
		public const int EQUIPMENT_AMULET = 9;
		public const int EQUIPMENT_TOOL_1 = 10;
		public const int EQUIPMENT_TOOL_2 = 11;
		public const int EQUIPMENT_TOOL_3 = 12;
		public const int EQUIPMENT_TOOL_4 = 13;
		public const int EQUIPMENT_TOOL_5 = 14;
		public const int EQUIPMENT_TOOL_6 = 15;
		public const int EQUIPMENT_TOOL_7 = 16;
		public const int EQUIPMENT_TOOL_8 = 17;
		public const int EQUIPMENT_TOOL_9 = 18;
		public const int EQUIPMENT_TOOL_10 = 19;
		public const int EQUIPMENT_DAGGER = 20;
		public const int EQUIPMENT_AMMUNITION = 21;
		public const int EQUIPMENT_ARTIFACT_ATTACK = 22;
		public const int EQUIPMENT_ARTIFACT_DEFENSE = 23;
		public const int EQUIPMENT_ARTIFACT_UTILITY = 24;
		public const int EQUIPMENT_GESTURE_1 = 25;
		public const int EQUIPMENT_GESTURE_2 = 26;
		public const int EQUIPMENT_GESTURE_3 = 27;
		public const int EQUIPMENT_GESTURE_4 = 28;
		public const int EQUIPMENT_GESTURE_5 = 29;
		public const int EQUIPMENT_GESTURE_6 = 30;
		public const int TOTAL_EQUIPMENT = 31;


		/// <summary>
		/// Cell numbers for GetIconRect, which fills a column of 16 cells before moving one column
		/// right, so ICON_WORLD_MAP (25) sits in the second column, tenth row.
		/// </summary>
		public const int ICON_HELM = 0;
		public const int ICON_ARMOR = 1;
		public const int ICON_GLOVES = 2;
		public const int ICON_BOOTS = 3;
		public const int ICON_WEAPON = 4;
		public const int ICON_DAGGER = 5;
		public const int ICON_BOW = 6;
		public const int ICON_RING = 7;
		public const int ICON_AMULET = 8;
		public const int ICON_FLASK = 9; 
		public const int ICON_PERSON = 10;
		public const int ICON_GEAR = 11;
		public const int ICON_SCROLL = 12;
		public const int ICON_ARMS = 13;
		public const int ICON_LOOT = 14;
		public const int ICON_BESTIARY = 15;
		public const int ICON_JOURNAL = 16;
		public const int ICON_AMMO = 17;
		public const int ICON_MATERIALS = 18;
		public const int ICON_KEYS = 19;

		/// <summary>
		/// Cell size of the item sheet (itemsTex), 32 cells to a row, and the cell centre.
		/// </summary>
		public const int ICON_X = 128, ICON_Y = 128;
		public const int HALF_X = ICON_X / 2, HALF_Y = ICON_Y / 2;
		public const int ICON_AMULET_RING_DAGGER = 20;
		public const int ICON_XP = 21;
		public const int ICON_SILVER = 22;
		public const int ICON_DOOR = 23;
		public const int ICON_SEPARATOR = 24;
		public const int ICON_WORLD_MAP = 25;
		public const int ICON_MAIN_MISSION = 26;
		public const int ICON_SIDE_MISSION = 27;
		public const int ICON_BOUNTY = 28;
		public const int ICON_QUICKPLAY = 29;
		public const int ICON_HOURGLASS = 30;
		public const int ICON_POTION = 31;
		public const int ICON_GESTURE_COOP = 44;
		public const int ICON_CURSED = 60;
		public const int ICON_GRAPHICS = 61;
		public const int ICON_STOCKPILE = 62;
		public const int ICON_SHIELD = 76;
		public const int ICON_JOYSTICK = 77;
		public const int ICON_AUDIO = 78;
		public const int ICON_NETWORK = 94;
		public const int ICON_GAMEPAD = 110;

		public const int ICON_GESTURE_FRIENDLY = 45;
		public const int ICON_GESTURE_NEUTRAL = 46;
		public const int ICON_GESTURE_ANGRY = 47;
		
		/// <summary>
		/// Each of these leaves remainder 15 when divided by 16, so under GetIconRect they all land
		/// in the bottom row (y = 1920) of different columns.
		/// </summary>
		public const int ICON_DEBUFF_POISON = 31;
		public const int ICON_DEBUFF_FROST = 63;
		public const int ICON_DEBUFF_SHOCK = 79;
		public const int ICON_DEBUFF_BLEED = 95;
		public const int ICON_DEBUFF_CONFUSION = 111;
		
		/// <summary>
		/// Progress bar kinds, labelled by GetProgressDesc.
		/// </summary>
		public const int PROGRESS_HEALTH = 0;
		public const int PROGRESS_STAMINA = 1;
		public const int PROGRESS_CHARGE = 2;
		public const int PROGRESS_SHARPNESS = 3;
		public const int PROGRESS_XP = 4;
		public const int PROGRESS_DEBUFF = 5;
		public const int PROGRESS_REPLENISH = 6;
		public const int TOTAL_PROGRESS_TYPES = 7;

		/// <summary>
		/// Text alignments, labelled by GetAlignmentDesc.
		/// </summary>
		public const int ALIGN_LEFT = 0;
		public const int ALIGN_CENTER = 1;
		public const int ALIGN_RIGHT = 2;
		public const int TOTAL_ALIGNMENT_TYPES = 3;

		/// <summary>
		/// Tool slot kinds, labelled by GetToolType.
		/// </summary>
		public const int TOOL_NEXT = 0;
		public const int TOOL_CURRENT = 1;
		public const int TOOL_PREV = 2;
		public const int TOOL_AMMUNITION = 3;
		public const int TOOL_RUNE_X = 4;
		public const int TOOL_RUNE_Y = 5;
		public const int TOOL_RUNE_B = 6;
		public const int TOOL_RUNE_X_2 = 7;
		public const int TOOL_RUNE_Y_2 = 8;
		public const int TOOL_FEATHER = 9;
		public const int TOOL_ACTIVE_WEAPON = 10;
		public const int TOOL_BACKUP_WEAPON = 11;
		public const int TOOL_PREV_2 = 12;
		public const int TOOL_NEXT_2 = 13;
		public const int TOTAL_TOOL_TYPES = 14;

		/// <summary>
		/// HUD button ids, labelled by GetHUDButtonType.
		/// </summary>
		public const int HUD_BUTTON_R1_ITEM = 0;
		public const int HUD_BUTTON_X_ATTACK = 1;
		public const int HUD_BUTTON_UP_SWITCH_WEAPON = 2;
		public const int HUD_BUTTON_L1_RANGED = 3;
		public const int HUD_BUTTON_DPAD_LEFT_ITEM_SWITCH = 4;
		public const int HUD_BUTTON_DPAD_RIGHT_ITEM_SWITCH = 5;
		public const int HUD_BUTTON_L2_RUNIC_ART = 6;
		public const int TOTAL_HUD_BUTTON_TYPES = 7;

		/// <summary>
		/// Scale DrawUpgrade applies to its 64-pixel badge, so at size 1 the badge is about 38
		/// pixels wide.
		/// </summary>
		public const float TEXT_SIZE = 0.6f;
		#endregion


		/// <summary>
		/// Sheets that DrawPlayerItem, DrawUpgrade and DrawLootDef read directly, so they must be
		/// assigned before those run. DrawScrollBar, DrawDivider, DrawPointer and DrawRect take
		/// their own interfaceTex parameter, which hides this field inside them.
		/// </summary>
		public static Texture2D interfaceTex;
		public static Texture2D itemsTex;

		/// <summary>
		/// Unknown values give an empty string.
		/// </summary>
		public static string GetAlignmentDesc(int idx)
		{
			switch (idx)
			{
				case ALIGN_LEFT: return "Left";
				case ALIGN_CENTER: return "Center";
				case ALIGN_RIGHT: return "Right";
			}
			return "";
		}

		public static Rectangle GetIconRect(int icon)
		{
			// Icon cells start at x = 384 and fill columns of 16; for icon 44, 44 / 16 = 2 and 44
			// % 16 = 12, giving (640, 1536, 128, 128).
			return new Rectangle(384 + (icon / 16) * 128, (icon % 16) * 128, 128, 128);
		}

		public static Rectangle GetGlyphRect(int idx)
		{
			// Glyphs fill rows of three cells starting at x = 1664; idx 4 is column 1, row 1, so
			// (1792, 128, 128, 128).
			return new Rectangle(1664 + (idx % 3) * 128, (idx / 3) * 128, 128, 128);
		}

		/// <summary>
		/// Draws a track 20 * scale wide at topLeft. Only when viewFull &lt;= viewSize does it also
		/// draw a metal thumb, whose length is the track length times viewFull / viewSize and whose
		/// position follows scroll / maxScroll. When viewFull exceeds viewSize, no thumb appears
		/// and the track is drawn at half alpha.
		/// </summary>
		public static void DrawScrollBar(Vector2 topLeft, float height, float scale, float scroll, float maxScroll, float viewSize, float viewFull, float alpha, Texture2D interfaceTex)
		{
			// With height 200, scale 1, viewFull 50 and viewSize 200, the thumb is 50 long and can
			// travel 150; scroll at half of maxScroll puts its top 75 below the track top.
			float barHeight = height * scale * (viewFull / viewSize);
			float slideHeight = ((height * scale) - barHeight);

			DrawRect(new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)(20 * scale), (int)(height * scale)), alpha * (viewFull > viewSize ? 0.5f : 1.0f), BOX_OUTLINE, scale, interfaceTex);
			if (viewFull <= viewSize)
			{
				// The thumb is widened by 2 * scale on each side and lengthened by 2 * scale at
				// each end, so its frame overlaps the track edges.
				DrawRect(new Rectangle((int)(topLeft.X - 2.0f * scale), (int)(topLeft.Y - 2.0f * scale + (scroll / maxScroll) * slideHeight), (int)(24 * scale), (int)(barHeight + 4.0f * scale)), alpha, BOX_METAL, scale, interfaceTex);
			}
		}

		public static void DrawDivider(Vector2 loc, float scale, float r, float g, float b, float a, int idx, Texture2D interfaceTex)
		{
			// Takes a 128 by 32 strip at x = 128, y = 448 + 32 * idx, centres it on loc with
			// origin (64, 16), and tints it with r, g, b, a.
			SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(128, 448 + 32 * idx, 128, 32), new Color(r, g, b, a), 0.0f, new Vector2(128 / 2, 128 / 8), scale, SpriteEffects.None, 0.0f);
		}

		public static void DrawPlayerItem(Player player, int itemIdx, Vector2 itemVec, float brite, float alpha, float size, bool showEquipped)
		{
			// A countItemIdx of -1 makes the count come from the drawn item itself.
			DrawPlayerItem(player, itemIdx, -1, itemVec, brite, alpha, size, showEquipped);
		}

		/// <summary>
		/// Draws an inventory slot centred on itemVec, in this order: an equipped glow, the dimmed
		/// art, a count badge, a pulsing overlay, the upgrade badge and a red requirement marker.
		/// itemIdx and countItemIdx index player.equipment.invItem, and the 128-pixel art is scaled
		/// by size.
		/// </summary>
		public static void DrawPlayerItem(Player player, int itemIdx, int countItemIdx, Vector2 itemVec, float brite, float alpha, float size, bool showEquipped)
		{
			PlayerItem playerItem = player.equipment.invItem[itemIdx];
			LootDef lDef = LootCatalog.lootDef[playerItem.lootIdx];

			// Types 3 and 4 show a count by default, and any countItemIdx above -1 forces one; for
			// type 3 the checks below can still turn it off, even when countItemIdx was given.
			bool hasCount = lDef.type == 3 || lDef.type == 4 || countItemIdx > -1;

			if (lDef.type == 3)
			{
				if (lDef.lootField[38].iData == 1 || lDef.lootField[40].bData)
				{
					hasCount = false;
				}
				else if (lDef.flags.Contains(63) || lDef.flags.Contains(26) || lDef.flags.Contains(89) || lDef.flags.Contains(88) || lDef.flags.Contains(37) || lDef.flags.Contains(57) || lDef.flags.Contains(38))
				{
					hasCount = false;
				}
				else if (lDef.subType == 2)
				{
					hasCount = false;
				}
			}

			bool requirementsFulfilled = player.equipment.GetRequirementsFulfilled(lDef, false);

			float tempBrite = brite;
			// Since && binds tighter than ||, this dims the slot either when it shows a count that
			// is zero or less, or whenever requirements are unmet; brightness 1.0 becomes 0.5.
			if (hasCount && playerItem.count <= 0 || !requirementsFulfilled)
			{
				tempBrite *= 0.5f;
			}
			// A second halving for type 3 stacks with the first, taking 1.0 down to 0.25. Power is
			// short when lootField[40] is set and the item in equipped slot 21 has a count below
			// lootField[41], say 2 against 3; a slot value of -1 skips that test. Flag 64 also
			// fails when CanApplyTarBuff returns false.
			if (lDef.type == 3)
			{
				bool powerFilled = true;
				if (lDef.lootField[40].bData)
				{
					int powLvl = lDef.lootField[41].iData;

					if (player.equipment.equippedItem[21] > -1 && player.equipment.invItem[player.equipment.equippedItem[21]].count < powLvl)
					{
						powerFilled = false;
					}
				}
				if (powerFilled && lDef.flags.Contains(64) && !player.equipment.CanApplyTarBuff())
				{
					powerFilled = false;
				}
				if (!powerFilled)
				{
					tempBrite *= 0.5f;
				}
			}

			if (showEquipped)
			{
				// The glow is drawn once for each equipped slot that holds itemIdx, so an item in
				// two slots gets two overlapping glows; it goes before the art so the art sits on
				// top.
				for (int idx = 0; idx < player.equipment.equippedItem.Length; idx++)
				{
					if (player.equipment.equippedItem[idx] == itemIdx)
					{
						SpriteTools.sprite.Draw(interfaceTex, itemVec, new Rectangle(5 * 128, 5 * 128 + 64, 128, 128), new Color(0.6f, 0.8f, 1.0f, 0.7f), 0.0f, new Vector2(128 / 2, 128 / 2), 1.0f * size, SpriteEffects.None, 0.0f);
					}
				}
			}
			// Art cell: img 70 lies at column 70 % 32 = 6 and row 70 / 32 = 2, so the source is
			// (768, 256).
			SpriteTools.sprite.Draw(itemsTex, itemVec, new Rectangle((lDef.img % 32) * 128, (lDef.img / 32) * 128, 128, 128), new Color(tempBrite, tempBrite, tempBrite, alpha), 0.0f, new Vector2(128 / 2, 128 / 2), size, SpriteEffects.None, 1.0f);

			if (hasCount)
			{
				// Badge backing: a black 192-pixel patch squashed to 0.8 by 0.5 and shifted (28,
				// 24) * size toward the lower right.
				SpriteTools.sprite.Draw(interfaceTex, itemVec + new Vector2(28, 24) * size, new Rectangle(160, 0, 192, 192), new Color(0.0f, 0.0f, 0.0f, alpha), 0.0f, new Vector2(192 / 2, 192 / 2), new Vector2(0.8f, 0.5f) * size, SpriteEffects.None, 0.0f);
				if (countItemIdx > -1)
				{
					// With a separate count source, playerItem is swapped here, so both the number
					// drawn and the upgrade later passed to DrawUpgrade come from that other item,
					// while lDef stays the drawn one.
					playerItem = player.equipment.invItem[countItemIdx];
				}
				Seltenix.hud.Text.DrawScore(playerItem.count, itemVec + new Vector2(1, 1) * size * 32.0f, new Color(brite, brite, brite, alpha), size * 1.0f, 2);
			}
			// Pulse for type 3 items with flag 9 while a mission is active and missionState is 3.
			// The batch is ended and restarted additive so the second copy brightens the art, then
			// switched back to alpha blending for the draws that follow.
			if (lDef.type == 3 && lDef.flags.Contains(9) && ProjectMage.gamestate.GameSessionMgr.gameSession.activeMission > -1 && ProjectMage.gamestate.GameSessionMgr.gameSession.missionState == 3)
			{
				SpriteTools.End();
				SpriteTools.BeginAdditive();

				// Alpha is cos(delta * 4) * 0.35 + 0.35, swinging between 0 and 0.7.
				float magnitude = (float)Math.Cos(ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.delta * 4.0f) * 0.35f + 0.35f;
				SpriteTools.sprite.Draw(itemsTex, itemVec, new Rectangle((lDef.img % 32) * 128, (lDef.img / 32) * 128, 128, 128), new Color(1.0f, 1.0f, 1.0f, magnitude), 0.0f, new Vector2(128 / 2, 128 / 2), size, SpriteEffects.None, 1.0f);

				SpriteTools.End();
				SpriteTools.BeginAlpha();
			}
			DrawUpgrade(itemVec, size, alpha, lDef, playerItem);

			// Only types 0, 1 and 2 get the red marker. Origin (0, 128) at half scale puts its
			// bottom-left corner on the slot centre, so it fills the upper-right quarter.
			if (!requirementsFulfilled)
			{
				switch (lDef.type)
				{
					case 0:
					case 1:
					case 2:
						{
							SpriteTools.sprite.Draw(interfaceTex, itemVec, new Rectangle(15 * 128, 11 * 128 + 64, 128, 128), new Color(1.0f, 0.0f, 0.0f, alpha), 0.0f, new Vector2(0, 128), size * 0.5f, SpriteEffects.None, 1.0f);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Draws a tinted badge for the higher of the definition's base upgrade and
		/// playerItem.upgrade, and nothing when that is 0 or less. The base comes from
		/// lootField[15] for type 0 and lootField[13] for types 1 and 2; type 6 returns at once,
		/// and other types start at 0. playerItem may be null.
		/// </summary>
		public static void DrawUpgrade(Vector2 itemVec, float size, float alpha, LootDef lDef, PlayerItem playerItem)
		{
			int upgrade = 0;
			switch (lDef.type)
			{
				case 0:
					upgrade = lDef.lootField[15].iData;
					break;
				case 1:
					upgrade = lDef.lootField[13].iData;
					break;
				case 2:
					upgrade = lDef.lootField[13].iData;
					break;
				case 6:
					return;
			}

			if (playerItem != null && playerItem.upgrade > upgrade)
			{
				upgrade = playerItem.upgrade;
			}

			if (upgrade > 0)
			{
				Color color = new Color(1.0f, 1.0f, 1.0f, alpha);
				// Levels 1 to 10 get their own tint; anything above 10 keeps the white set above.
				switch (upgrade)
				{
					case 0: color = new Color(0.7f, 0.8f, 0.7f, alpha); break;
					case 1: color = new Color(0.7f, 1.0f, 0.7f, alpha); break;
					case 2: color = new Color(0.7f, 0.75f, 1.0f, alpha); break;
					case 3: color = new Color(1.0f, 0.7f, 1.0f, alpha); break;
					case 4: color = new Color(1.0f, 0.9f, 0.7f, alpha); break;
					case 5: color = new Color(0.7f, 1.0f, 0.9f, alpha); break;
					case 6: color = new Color(0.9f, 0.7f, 1.0f, alpha); break;
					case 7: color = new Color(1.0f, 1.0f, 0.7f, alpha); break;
					case 8: color = new Color(0.7f, 1.0f, 1.0f, alpha); break;
					case 9: color = new Color(1.0f, 0.7f, 0.9f, alpha); break;
					case 10: color = new Color(1.0f, 0.9f, 0.9f, alpha); break;
				}
				// Badge cells are 64 pixels wide starting at x = 576, so level 3 reads (768, 640).
				// The badge sits at the lower left of the slot, (-32, 32) * size from its centre.
				SpriteTools.sprite.Draw(interfaceTex, itemVec + new Vector2(-1, 1) * size * 32.0f, new Rectangle(9 * 64 + upgrade * 64, 5 * 128, 64, 64), color, 0.0f, new Vector2(64 / 2, 64 / 2), size * UIRender.TEXT_SIZE, SpriteEffects.None, 1.0f);
			}
		}

		/// <summary>
		/// Draws a loot definition's art with a count or count/total badge and its base upgrade.
		/// When player is given, it also draws an owned or unmet-requirement marker. lDef may be
		/// null, in which case only the count badge can appear.
		/// </summary>
		public static void DrawLootDef(LootDef lDef, int count, int total, Vector2 itemVec, float brite, float alpha, float size, bool showRed = true, Player player = null)
		{
			// Without a definition, the badge shows only for a count above 1; with one, type 3
			// with lootField[38] equal to 1 hides it.
			bool hasCount = lDef != null ? lDef.type == 3 || lDef.type == 4 : count > 1;

			if (lDef != null && lDef.type == 3 && lDef.lootField[38].iData == 1)
			{
				hasCount = false;
			}

			float tempBrite = brite;

			if (lDef != null)
			{
				SpriteTools.sprite.Draw(itemsTex, itemVec, new Rectangle((lDef.img % 32) * 128, (lDef.img / 32) * 128, 128, 128), new Color(tempBrite, tempBrite, tempBrite, alpha), 0.0f, new Vector2(128 / 2, 128 / 2), size, SpriteEffects.None, 1.0f);
			}
			if (hasCount)
			{
				// A total above -1 switches to a fraction. Count 2 of total 5 with showRed zeroes
				// green and blue, so the fraction is drawn red at brite. Without a total, a count
				// of -1 or less draws nothing.
				if (total > -1)
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(itemVec + new Vector2(0.8f, 1.0f) * size * 32.0f, 0, new Vector2(1.0f, 0.5f) * size, 0.0f, 0, 0.0f, 0.0f, alpha, 0.65005004f);

					float tempBrite2 = brite;
					if (total > count && showRed)
					{
						tempBrite2 = 0.0f;
					}
					Seltenix.hud.Text.DrawFraction(count, total, itemVec + new Vector2(1, 1) * size * 32.0f, new Color(brite, tempBrite2, tempBrite2, alpha), size * 1.0f);
				}
				else if (count > -1)
				{
					Seltenix.hud.Text.DrawScore(count, itemVec + new Vector2(1, 1) * size * 32.0f, new Color(brite, brite, brite, alpha), size * 1.0f, 2);
				}
			}
			if (lDef != null)
			{
				// Null means only the definition's base upgrade can show.
				DrawUpgrade(itemVec, size, alpha, lDef, null);

				if (player != null)
				{
					// Ownership is checked first: an owned item of type 0, 1, 2 or 6 gets the loot
					// icon in the upper-right quarter, and owned items of other types get no
					// marker. The requirement check, called with true, runs only for items not
					// owned, and applies to any type.
					if (player.equipment.HasItem(lDef))
					{
						switch (lDef.type)
						{
							case 0:
							case 1:
							case 2:
							case 6:
								{
									SpriteTools.sprite.Draw(interfaceTex, itemVec, GetIconRect(ICON_LOOT), new Color(1.0f, 1.0f, 1.0f, alpha), 0.0f, new Vector2(0, 128), size * 0.5f, SpriteEffects.None, 1.0f);
								}
								break;
						}
					}
					else if (!player.equipment.GetRequirementsFulfilled(lDef, true))
					{
						SpriteTools.sprite.Draw(interfaceTex, itemVec, new Rectangle(15 * 128, 11 * 128 + 64, 128, 128), new Color(1.0f, 0.0f, 0.0f, alpha), 0.0f, new Vector2(0, 128), size * 0.5f, SpriteEffects.None, 1.0f);
					}
				}
			}
		}

		/// <summary>
		/// Unknown ids give "Unknown" here; GetToolType, GetBoxDesc and GetProgressDesc return an
		/// empty string, and GetLoadoutDesc returns "Undefined".
		/// </summary>
		public static string GetHUDButtonType(int idx)
		{
			switch (idx)
			{
				case HUD_BUTTON_R1_ITEM: return "R1 Item";
				case HUD_BUTTON_DPAD_LEFT_ITEM_SWITCH: return "DPad Left Item Switch";
				case HUD_BUTTON_DPAD_RIGHT_ITEM_SWITCH: return "DPad Right Item Switch";
				case HUD_BUTTON_L2_RUNIC_ART: return "L2 Runic Art";
				case HUD_BUTTON_L1_RANGED: return "L1 Ranged";
				case HUD_BUTTON_UP_SWITCH_WEAPON: return "DPad Up Weapon Switch";
				case HUD_BUTTON_X_ATTACK: return "X Attack";
			}
			return "Unknown";
		}
		public static string GetToolType(int idx)
		{
			switch (idx)
			{
				case TOOL_PREV_2: return "Previous 2";
				case TOOL_NEXT_2: return "Next 2";
				case TOOL_NEXT: return "Next";
				case TOOL_CURRENT: return "Current";
				case TOOL_PREV: return "Previous";
				case TOOL_AMMUNITION: return "Ammunition";
				case TOOL_RUNE_X: return "Rune X";
				case TOOL_RUNE_Y: return "Rune Y";
				case TOOL_RUNE_B: return "Rune B";
				case TOOL_RUNE_X_2: return "Rune X (2)";
				case TOOL_RUNE_Y_2: return "Rune Y (2)";
				case TOOL_FEATHER: return "Feather";
				case TOOL_ACTIVE_WEAPON: return "Active Weapon";
				case TOOL_BACKUP_WEAPON: return "Backup Weapon";
			}
			return "";
		}

		public static string GetBoxDesc(int idx)
		{
			switch (idx)
			{
				case BOX_WOOD: return "Wood";
				case BOX_OUTLINE: return "Outline";
				case BOX_BARS: return "Bars";
				case BOX_DIAMONDS: return "Diamonds";
				case BOX_THIN_WOOD: return "Thin Wood";
				case BOX_REINFORCED_WOOD: return "Reinforced Wood";
				case BOX_ELEGANT: return "Elegant";
				case BOX_SQUARE_FANCY: return "Square Fancy";
				case BOX_SQUARE_ELEGANT: return "Square Elegant";
				case BOX_METAL: return "Metal";
			}
			return "";
		}

		public static string GetProgressDesc(int idx)
		{
			switch (idx)
			{
				case PROGRESS_REPLENISH: return "Replenish";
				case PROGRESS_DEBUFF: return "Debuff";
				case PROGRESS_HEALTH: return "Health";
				case PROGRESS_STAMINA: return "Stamina";
				case PROGRESS_CHARGE: return "Charge";
				case PROGRESS_SHARPNESS: return "Sharpness";
				case PROGRESS_XP: return "XP";
			}
			return "";
		}

		public static void DrawPointer(Vector2 loc, float alpha, float rotation, float scale, Texture2D interfaceTex)
		{
			// Draws the 128-pixel pointer cell at (128, 320), rotated about its centre.
			SpriteTools.sprite.Draw(interfaceTex, loc, new Rectangle(1 * 128, 2 * 128 + 64, 128, 128), new Color(1.0f, 1.0f, 1.0f, alpha), rotation, new Vector2(128.0f / 2.0f, 128.0f / 2.0f), scale, SpriteEffects.None, 0.0f);
		}

		public static void DrawRect(Rectangle rect, float alpha, int idx, float scale, Texture2D interfaceTex)
		{
			// Shorthand for full brightness.
			DrawRect(rect, alpha, idx, 1.0f, scale, interfaceTex);
		}

		/// <summary>
		/// Nine-slice frame: style idx selects the 128-pixel block at y = idx * 128, cut into
		/// columns and rows of 32, 64 and 32 pixels. Corners are drawn cornerSize = 16 * scale
		/// square, while edges and centre stretch to fill.
		/// </summary>
		public static void DrawRect(Rectangle rect, float alpha, int idx, float brite, float scale, Texture2D interfaceTex)
		{
			Color color = new Color(1.0f * brite, 1.0f * brite, 1.0f * brite, alpha);
			int vertOffset = ((idx) * 128);

			int cornerSize = (int)(16.0f * scale);
			int outerSize = 32;

			// The rect shrinks by 40% of the corner size on each side, and corners are drawn
			// outside the shrunk area, so the frame reaches cornerSize - offset past the given
			// rect. At scale 1, cornerSize is 16 and offset is 6: a rect at (0, 0, 100, 50)
			// becomes (6, 6, 88, 38), and corners start at -10.
			int offset = (int)((float)cornerSize * 0.4f);

			// The offset never exceeds the rect's height or width.
			if (offset > rect.Height)
			{
				offset = rect.Height;
			}
			if (offset > rect.Width)
			{
				offset = rect.Width;
			}

			rect.X += offset;
			rect.Y += offset;
			rect.Width -= offset * 2;
			rect.Height -= offset * 2;

			// Top row: corner, stretched edge, corner.
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - cornerSize, rect.Y - cornerSize, cornerSize, cornerSize), new Rectangle(0 * outerSize, vertOffset, outerSize, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X, rect.Y - cornerSize, rect.Width, cornerSize), new Rectangle(1 * outerSize, vertOffset, outerSize * 2, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Y - cornerSize, cornerSize, cornerSize), new Rectangle(3 * outerSize, vertOffset, outerSize, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);


			// Middle row: left edge, stretched centre, right edge.
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - cornerSize, rect.Y, cornerSize, rect.Height), new Rectangle(0 * outerSize, 1 * outerSize + vertOffset, outerSize, outerSize * 2), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X, rect.Y, rect.Width, rect.Height), new Rectangle(1 * outerSize, 1 * outerSize + vertOffset, outerSize * 2, outerSize * 2), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Y, cornerSize, rect.Height), new Rectangle(3 * outerSize, 1 * outerSize + vertOffset, outerSize, outerSize * 2), color, 0, new Vector2(), SpriteEffects.None, 1.0f);

			// Bottom row: corner, stretched edge, corner.
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X - cornerSize, rect.Bottom, cornerSize, cornerSize), new Rectangle(0 * outerSize, 3 * outerSize + vertOffset, outerSize, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.X, rect.Bottom, rect.Width, cornerSize), new Rectangle(1 * outerSize, 3 * outerSize + vertOffset, outerSize * 2, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
			SpriteTools.sprite.Draw(interfaceTex, new Rectangle(rect.Right, rect.Bottom, cornerSize, cornerSize), new Rectangle(3 * outerSize, 3 * outerSize + vertOffset, outerSize, outerSize), color, 0, new Vector2(), SpriteEffects.None, 1.0f);
		}

		internal static object GetLoadoutDesc(int idx)
		{
			// Returns the label typed as object; the attack, defense and utility artifact slots
			// are labelled by number.
			switch (idx)
			{
				case EQUIPMENT_AMULET: return "Amulet";
				case EQUIPMENT_ARMOR: return "Armor";
				case EQUIPMENT_BOOTS: return "Boots";
				case EQUIPMENT_DAGGER: return "Dagger";
				case EQUIPMENT_GLOVES: return "Gloves";
				case EQUIPMENT_HELM: return "Helm";
				case EQUIPMENT_RANGED: return "Ranged";
				case EQUIPMENT_RING_1: return "Ring 1";
				case EQUIPMENT_RING_2: return "Ring 2";
				case EQUIPMENT_TOOL_1: return "Tool 1";
				case EQUIPMENT_TOOL_10: return "Tool 10";
				case EQUIPMENT_TOOL_2: return "Tool 2";
				case EQUIPMENT_TOOL_3: return "Tool 3";
				case EQUIPMENT_TOOL_4: return "Tool 4";
				case EQUIPMENT_TOOL_5: return "Tool 5";
				case EQUIPMENT_TOOL_6: return "Tool 6";
				case EQUIPMENT_TOOL_7: return "Tool 7";
				case EQUIPMENT_TOOL_8: return "Tool 8";
				case EQUIPMENT_TOOL_9: return "Tool 9";
				case EQUIPMENT_WEAPON_1: return "Weapon 1";
				case EQUIPMENT_WEAPON_2: return "Weapon 2";
				case EQUIPMENT_AMMUNITION: return "Ammunition";
				case EQUIPMENT_GESTURE_1: return "Gesture 1";
				case EQUIPMENT_GESTURE_2: return "Gesture 2";
				case EQUIPMENT_GESTURE_3: return "Gesture 3";
				case EQUIPMENT_GESTURE_4: return "Gesture 4";
				case EQUIPMENT_GESTURE_5: return "Gesture 5";
				case EQUIPMENT_GESTURE_6: return "Gesture 6";
				case EQUIPMENT_ARTIFACT_ATTACK: return "Artifact 1";
				case EQUIPMENT_ARTIFACT_DEFENSE: return "Artifact 2";
				case EQUIPMENT_ARTIFACT_UTILITY: return "Artifact 3";
			}
			return "Undefined";
		}
	}
}
