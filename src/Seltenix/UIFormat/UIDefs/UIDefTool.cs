/*
 * Draws one HUD tool slot: a box built from the component's location, size, type, brightness and
 * alpha fields, then an icon centred in that box and scaled to its smaller side. The FIELD_TOOL
 * value picks what the icon shows. It can be an equipment slot, whose equippedItem index is
 * slotIdx + 9. It can be one magic slot of the current weapon, handled by the magicIdx branch,
 * which returns after drawing. Tool value 9 draws its own backdrop and weapon icon inside the
 * switch. Animation values on player.equipment (toolChangeFrame, toolChangeDir,
 * loadoutChangeFrame, blockKeyFrame) fade and slide the icons. GetRect, SetRect and GetBounds
 * expose the same four location and size fields to the layout editor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using LootHero.loot;
using ProjectMage.gamestate;
using ProjectMage.player;

namespace Seltenix.UIFormat.UIDefs {
	public class UIDefTool : UIDefBase {
		/// <summary>
		/// Ids used to look up this component's data through GetFloatData and GetIntData; they are
		/// also the ids passed to GetUIDefFields and GetFieldIdx.
		/// </summary>
		public const int FIELD_LOC_X = 0;
		public const int FIELD_LOC_Y = 1;
		public const int FIELD_WIDTH = 2;
		public const int FIELD_HEIGHT = 3;
		public const int FIELD_TYPE = 4;
		public const int FIELD_BRITE = 5;
		public const int FIELD_BOX_ALPHA = 6;
		public const int FIELD_TOOL = 7;
		public const int FIELD_TOOL_ALPHA = 8;

		/// <summary>
		/// Glyphs drawn under a magic icon while character.keys.keyBlock is set, indexed by the
		/// BUTTON_* constants. The final magicIdx chooses the entry: 0 gives X, 1 gives Y and 2
		/// gives B.
		/// </summary>
		private StringBuilder[] buttonStrings;
		private const int BUTTON_X = 0;
		private const int BUTTON_B = 1;
		private const int BUTTON_Y = 2;
		private const int TOTAL_BUTTONS = 3;

		public UIDefTool() {
			name = "Tool";
			buttonStrings = new StringBuilder[TOTAL_BUTTONS];
			buttonStrings[BUTTON_X] = new StringBuilder("Ⱦ");
			buttonStrings[BUTTON_Y] = new StringBuilder("ȿ");
			buttonStrings[BUTTON_B] = new StringBuilder("Ɂ");
		}

		/// <summary>
		/// Builds a new list on each call; its order differs from the numeric field ids, pairing
		/// each id with its second constructor value.
		/// </summary>
		public override List<UIDefField> GetUIDefFields() {
			return new List<UIDefField> {
				new UIDefField(FIELD_TYPE, 4),
				new UIDefField(FIELD_TOOL, 7),
				new UIDefField(FIELD_TOOL_ALPHA, 1),
				new UIDefField(FIELD_BRITE, 1),
				new UIDefField(FIELD_BOX_ALPHA, 1),
				new UIDefField(FIELD_LOC_X, 1),
				new UIDefField(FIELD_LOC_Y, 1),
				new UIDefField(FIELD_WIDTH, 1),
				new UIDefField(FIELD_HEIGHT, 1)
			};
		}

		/// <summary>
		/// Ids not handled here fall back to the base class.
		/// </summary>
		public override string GetFieldName(int field) {
			switch (field) {
			case FIELD_TOOL_ALPHA:	return "Tool Alpha";
			case FIELD_TOOL:		return "Tool";
			case FIELD_BOX_ALPHA:	return "Box Alpha";
			case FIELD_BRITE:		return "Brite";
			case FIELD_TYPE:		return "Type";
			case FIELD_LOC_X:		return "Loc X";
			case FIELD_LOC_Y:		return "Loc Y";
			case FIELD_WIDTH:		return "Width";
			case FIELD_HEIGHT:		return "Height";
			}

			return base.GetFieldName(field);
		}

		/// <summary>
		/// Box location and size are stored unscaled and are multiplied by scale before being
		/// offset from loc.
		/// </summary>
		public override void Draw(Texture2D interfaceTex, Vector2 loc, float scale, UIComponent uiComponent, float alpha) {
			float brite = uiComponent.GetFloatData(FIELD_BRITE);
			float boxAlpha = uiComponent.GetFloatData(FIELD_BOX_ALPHA);
			Vector2 boxLoc = new Vector2(uiComponent.GetFloatData(FIELD_LOC_X), uiComponent.GetFloatData(FIELD_LOC_Y));
			Vector2 boxSize = new Vector2(uiComponent.GetFloatData(FIELD_WIDTH), uiComponent.GetFloatData(FIELD_HEIGHT));
			int boxType = uiComponent.GetIntData(FIELD_TYPE);

			// Only the box is skipped at zero alpha; the icon code below still runs.
			if(alpha > 0) {
				UIRender.DrawRect(
					new Rectangle(
						(int)(loc.X + boxLoc.X * scale),
						(int)(loc.Y + boxLoc.Y * scale),
						(int)(boxSize.X * scale),
						(int)(boxSize.Y * scale)
					),
					alpha * boxAlpha,
					boxType, brite,	scale, interfaceTex
				);
			}

			// Centre of the scaled box. For example, loc (100,50), box loc (10,20), size (40,40)
			// and scale 2 give (160,130).
			Vector2 iconTargetPos = new Vector2(
				loc.X + boxLoc.X * scale,
				loc.Y + boxLoc.Y * scale
			) + new Vector2(boxSize.X * scale * 0.5f, boxSize.Y * scale * 0.5f);

			// With the box above, min(40,40) * 2 * 0.008 = 0.64.
			float iconScale = Math.Min(boxSize.X, boxSize.Y) * scale * 0.008f;

			int toolVal = uiComponent.GetIntData(FIELD_TOOL);
			// Tool values 1, 3, 10 and 11 ignore FIELD_BRITE and draw at brightness 1.
			switch(toolVal) {
			case 1:
			case 3:
			case 10:
			case 11:
				brite = 1;
				break;
			}
			Player player = uiComponent.screen.player;
			int toolIdx = uiComponent.GetIntData(FIELD_TOOL);
			// slotIdx is stored 9 below the equippedItem index; -1 together with magicIdx -1
			// leaves both later branches idle, which is what case 9 relies on.
			int slotIdx = -1;
			int magicIdx = -1;
			switch(toolIdx) {
			case 10:
				slotIdx = player.equipment.GetWeaponSlotIdx() - 9;
				break;
			case 11:
				// Yields -4 or -5, so the slot branch later reads equippedItem[5] or
				// equippedItem[4].
				slotIdx = (player.equipment.currentWeaponSlot == 0 ? 5 : 4) - 9;
				break;
			case 0:
				slotIdx = player.equipment.GetNextToolSlotIdx(player.equipment.selTool, 1);
				break;
			case 2:
				slotIdx = player.equipment.GetPrevToolSlotIdx(player.equipment.selTool, 1);
				break;
			case 13:
				slotIdx = player.equipment.GetNextToolSlotIdx(player.equipment.selTool, 2);
				break;
			case 12:
				slotIdx = player.equipment.GetPrevToolSlotIdx(player.equipment.selTool, 2);
				break;
			case 1:
				slotIdx = player.equipment.selTool;
				break;
			case 3:
				// -3 makes the later equippedIdx 6, which also passes equippedItem[21] as the
				// second item.
				slotIdx = -3;
				break;
			// Values 4 and 7 share slot 0, and 5 and 8 share slot 1. Values 7 and 8 are drawn only
			// when exactly two magic slots are filled.
			case 4:
			case 7:
				magicIdx = 0;
				break;
			case 5:
			case 8:
				magicIdx = 1;
				break;
			case 6:
				magicIdx = 2;
				break;
			case 9:
				// equippedItem[9] holds an index into invItem, or -1 when empty, in which case
				// only the backdrop is drawn.
				LootDef weaponDef = null;
				if(player.equipment.equippedItem[9] > -1) {
					PlayerItem weapon = player.equipment.invItem[player.equipment.equippedItem[9]];
					weaponDef = LootCatalog.lootDef[weapon.lootIdx];
				}
				bool haze = player.stats.hazeburnt;
				float avail = 1;
				float avail2 = 1;
				float avail3 = 1;
				float brite2 = 1;
				// chrono is set only when the weapon has flag 24 or 26 and the active mission's
				// type is 0 to 3.
				bool chrono = false;
				if(weaponDef != null) {
					if(GameSessionMgr.gameSession.activeMission > -1) {
						if(weaponDef.flags != null && (weaponDef.flags.Contains(24) || weaponDef.flags.Contains(26))) {
							int activeMissionType = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType();
							switch(activeMissionType) {
							case 0:
							case 1:
							case 2:
							case 3:
								chrono = true;
								break;
							}
						}
					}
					
				}
				// Without chrono the backdrop colour here is (0.2, 0.3, 1, 0.5); with chrono the
				// cosine offset (0 to 1) adds up to 0.2 to the first two channels.
				if(haze) {
					avail = 0.2f;
					avail2 = 0.3f;
					avail3 = 1;
					brite2 = 0.5f;

					if(weaponDef != null) {
						if(chrono) {
							float offset = (float)Math.Cos(GameSessionMgr.gameSession.mapMgr.map.delta * 2.0f);
							offset *= 0.5f;
							offset += 0.5f;

							avail += 0.2f * offset;
							avail2 += 0.2f * offset;
						}
					}
				}
				else {
					if(chrono) {
						// Oscillates between 0.5 and 1.0.
						brite2 = 0.75f + 0.25f * (float)Math.Cos(GameSessionMgr.gameSession.mapMgr.map.delta * 2.0f);
					}
				}

				if(chrono) {
					// Lowers the weapon icon's brightness by between 0 and 0.3 in step with the
					// same cosine, so a brightness of 1 swings between 0.7 and 1.
					brite -= (float)(Math.Cos(GameSessionMgr.gameSession.mapMgr.map.delta * 2.0f) * 0.5f + 0.5f) * 0.3f;
				}

				// Origin (64,64) is the centre of the 128x128 source rectangle, so the backdrop is
				// centred on iconTargetPos.
				SpriteTools.sprite.Draw(
					UIRender.interfaceTex,
					iconTargetPos,
					new Rectangle(640,704,128,128),
					new Color(avail, avail2, avail3, brite2),
					0,
					new Vector2(64, 64),
					iconScale,
					SpriteEffects.None, 0
				);

				if(weaponDef != null) {
					UIRender.DrawLootDef(weaponDef, GameSessionMgr.gameSession.revives, -1, iconTargetPos, brite, alpha, iconScale);
				}
				break;
			}
			float iconAlpha = uiComponent.GetFloatData(FIELD_TOOL_ALPHA);
			float slotFrame = 1;
			float slotOffsetX = 0;
			float slotOffsetY = 0;
			// While a tool change runs, the current icon fades in (alpha 1 - frame) and is shifted
			// by frame * width * dir. For example, frame 0.25, width 40 and dir 1 give alpha 0.75
			// and offset 10; tools 3, 10 and 11 are not animated.
			if(player.equipment.toolChangeFrame > 0 && uiComponent.GetIntData(FIELD_TOOL) != 3 &&
				uiComponent.GetIntData(FIELD_TOOL) != 10 && uiComponent.GetIntData(FIELD_TOOL) != 11) {
				slotFrame = 1 - player.equipment.toolChangeFrame;
				slotOffsetX = player.equipment.toolChangeFrame * boxSize.X * player.equipment.toolChangeDir;
			}
			// Tool 10 slides down and tool 11 slides up by loadoutChangeFrame times the box
			// height.
			if(player.equipment.loadoutChangeFrame > 0) {
				if(uiComponent.GetIntData(FIELD_TOOL) == 10) {
					slotOffsetY = player.equipment.loadoutChangeFrame * boxSize.Y;
				}
			}
			if(player.equipment.loadoutChangeFrame > 0) {
				if(uiComponent.GetIntData(FIELD_TOOL) == 11) {
					slotOffsetY = player.equipment.loadoutChangeFrame * -boxSize.Y;
				}
			}
			if(magicIdx > -1) {
				PlayerItem weaponItem = player.equipment.GetEquippedPlayerItem(player.equipment.GetWeaponSlotIdx());
				if(weaponItem != null) {
					LootDef weaponDef = LootCatalog.lootDef[weaponItem.lootIdx];
					// The length check keeps magicIdx inside the weapon's magic array; a weapon
					// without one draws nothing.
					if(weaponDef.magicIdx != null && weaponDef.magicIdx.Length > magicIdx) {
						// Counts filled magic entries (those above -1).
						int slotCount = 0;
						for(int magicIdx2 = 0; magicIdx2 < weaponDef.magicIdx.Length; magicIdx2++) {
							if(weaponDef.magicIdx[magicIdx2] > -1) {
								slotCount++;
							}
						}
						// With three or more filled slots, slots 0 and 1 swap, so tools 4 and 7
						// show slot 1 and tools 5 and 8 show slot 0.
						if(slotCount >= 3) {
							if(magicIdx == 0) {
								magicIdx = 1;
							}
							else if(magicIdx == 1) {
								magicIdx = 0;
							}
						}
						if(weaponDef.magicIdx[magicIdx] > -1) {
							// Only one of the two tool sets draws: 7 and 8 when exactly two slots
							// are filled, otherwise all tools except 7 and 8.
							bool allow = false;
							//ignore left/right tool icons if left and right are the same
							if(slotCount == 2) {
								if(toolIdx == 7 || toolIdx == 8) {
									allow = true;
								}
							}
							else {
								if(toolIdx != 7 && toolIdx != 8) {
									allow = true;
								}
							}

							if(allow) {
								LootDef magicDef = LootCatalog.lootDef[weaponDef.magicIdx[magicIdx]];
								bool  costRage = false;
								bool costMana = false;
								float combatCooldown = 0;
								// Fills costRage, costMana and combatCooldown through its ref
								// arguments; they decide which resource is checked below.
								float cost = player.equipment.GetRunicAttackCost(weaponDef, magicDef, magicIdx, ref costRage, ref costMana, ref combatCooldown);
								global::ProjectMage.character.Character character = player.GetCharacter();
								if(character != null) {
									bool requireMet = player.equipment.GetMagicRequirementFulfilled(weaponDef, magicIdx);
									bool costMet = false;
									float weaponCooldown = player.equipment.GetRunicCooldown(weaponDef, weaponDef.magicIdx[magicIdx]);
									// The icon dims to 0.2 brightness when the cost or the
									// requirement is unmet, or when both cooldowns are positive.
									// If neither flag is set, no icon is drawn and costMet stays
									// false, so the effects below are skipped as well.
									if(costRage) {
										costMet = character.rage >= cost;
										if(combatCooldown > 0 && weaponCooldown > 0) {
											costMet = false;
										}
										UIRender.DrawLootDef(magicDef, -1, -1, iconTargetPos, (costMet && requireMet ? 1.0f : 0.2f) * brite, iconAlpha * alpha, iconScale);
									}
									else if(costMana) {
										costMet = character.mp >= cost;
										if(combatCooldown > 0 && weaponCooldown > 0) {
											costMet = false;
										}
										UIRender.DrawLootDef(magicDef, -1, -1, iconTargetPos, (costMet && requireMet ? 1.0f : 0.2f) * brite, iconAlpha * alpha, iconScale);
									}

									// Alpha is (cd + 0.1) * 5: 0.5 at cooldown 0, 0.25 at -0.05,
									// and 0 at -0.1.
									if (costMet && weaponCooldown <= 0 && weaponCooldown > -0.1f) {
										//charge up from 0 in 6 frames
										SpriteTools.sprite.Draw(
											UIRender.interfaceTex, iconTargetPos,
											new Rectangle(160,0,192,192),
											new Color(1.0f, 1.0f, 1.0f, (weaponCooldown + 0.1f)*5),
											0,
											new Vector2(96f, 96f),
											iconScale,
											SpriteEffects.None, 0
										);
									}
									// A wider window: alpha is cd + 0.4, and the rotation in
									// radians equals the cooldown value.
									if (costMet && weaponCooldown <= 0 && weaponCooldown > -0.4f) {
										//burst from cooldown
										SpriteTools.sprite.Draw(
											UIRender.interfaceTex, iconTargetPos,
											new Rectangle(1856,1280,192,192),
											new Color(1.0f, 0.5f, 1.0f, (weaponCooldown + 0.4f)*1),
											weaponCooldown,
											new Vector2(96f, 96f),
											iconScale * 0.5f,
											SpriteEffects.None, 0
										);
									}
									// Fill width is 1 - weapon / combat cooldown; for example, 0.3
									// of 1.2 leaves 75% filled. The 0.1 y scale flattens the
									// 80-pixel square into a bar 20 * scale below the centre.
									if(weaponCooldown > 0 && combatCooldown > 0) {
										float cooldownScale = weaponCooldown / combatCooldown;
										//Draw small meter below icon
										float meterBoxScale = 0.7f;
										Rectangle meterBoxRect = new Rectangle(280,470,80,80);
										SpriteTools.sprite.Draw(
											UIRender.interfaceTex, iconTargetPos + new Vector2(0, scale * 20),
											meterBoxRect,
											new Color(0.3f, 0.3f, 0.5f, 1f),
											0,
											new Vector2(40f, 40f),
											iconScale * meterBoxScale * new Vector2(1, 0.1f),
											SpriteEffects.None, 0
										);
										SpriteTools.sprite.Draw(
											UIRender.interfaceTex, iconTargetPos + new Vector2(0, scale * 20),
											meterBoxRect,
											new Color(0.9f, 0.95f, 1f, 1f),
											0,
											new Vector2(40f, 40f),
											iconScale * meterBoxScale * new Vector2(1-cooldownScale, 0.1f),
											SpriteEffects.None, 0
										);
										
									}
									if(character.keys.keyBlock) {
										// Glyph alpha follows blockKeyFrame, dimmed to 0.2 under
										// the same conditions as the icon.
										float brite3 = (requireMet && costMet) ? 1.0f : 0.2f;
										int buttonIdx = 0;
										if(magicIdx == 1) {
											buttonIdx = BUTTON_Y;
										}
										else if(magicIdx == 2) {
											buttonIdx = BUTTON_B;
										}
										hud.Text.DrawText(
											buttonStrings[buttonIdx],
											iconTargetPos + new Vector2(0, 67 * scale),
											new Color(1, 1, 1, player.equipment.blockKeyFrame * brite3),
											0.6f * scale, 1,
											player, 3);
									}
									return;
								}
							}
						}
						else if(toolIdx == 4) {
							SpriteTools.sprite.Draw(
								UIRender.interfaceTex,
								iconTargetPos,
								UIRender.GetIconRect(76),
								new Color(0.8f, 0.8f, 0.8f, alpha * 0.95f),
								0,
								new Vector2(64, 64),
								scale * 0.35f,
								SpriteEffects.None, 0
							);
							return;
						}
					}
				}
			}
			else if(slotIdx > -1 || slotIdx + 9 == 6 || slotIdx + 9 == 4 || slotIdx + 9 == 5) {
				int equippedIdx = slotIdx + 9;
				int itemIdx = -1;
				if(equippedIdx == 6) {
					itemIdx = player.equipment.equippedItem[21];
				}
				int invItemIdx = player.equipment.equippedItem[equippedIdx];
				// The bound check keeps a stale equipped index from reading past invItem.
				if(invItemIdx > -1 && invItemIdx < player.equipment.invItem.Count) {
					UIRender.DrawPlayerItem(player, invItemIdx, itemIdx, iconTargetPos + new Vector2(slotOffsetX, slotOffsetY), brite, iconAlpha * slotFrame * alpha, iconScale, false);
				}
				// Second pass for the icon sliding out: alpha is frame and offset is -(1 - frame)
				// * width * dir. With frame 0.25, dir 1 and width 40, this gives alpha 0.25 and
				// offset -30, opposite the incoming icon's 0.75 and 10. The neighbour is taken
				// against the change direction.
				if(player.equipment.toolChangeDir != 0 && player.equipment.toolChangeFrame > 0 &&
					uiComponent.GetIntData(FIELD_TOOL) != 3 &&
					uiComponent.GetIntData(FIELD_TOOL) != 10 && uiComponent.GetIntData(FIELD_TOOL) != 11) { //these don't need animation

					slotFrame = player.equipment.toolChangeFrame;
					slotOffsetX = (1 - player.equipment.toolChangeFrame) * boxSize.X * player.equipment.toolChangeDir * -1;
					int slotAnimIdx = slotIdx;
					if(player.equipment.toolChangeDir < 0) {
						slotAnimIdx = player.equipment.GetNextToolSlotIdx(slotIdx, 1);
					}
					else {
						slotAnimIdx = player.equipment.GetPrevToolSlotIdx(slotIdx, 1);
					}
					equippedIdx = slotAnimIdx + 9;
					invItemIdx = player.equipment.equippedItem[equippedIdx];
					if(invItemIdx > -1) {
						UIRender.DrawPlayerItem(player, invItemIdx, iconTargetPos + new Vector2(slotOffsetX, 0), brite, iconAlpha * slotFrame * alpha, iconScale, false);
					}
				}
			}
		}

		/// <summary>
		/// Pads the unscaled rectangle by 8 on each side; for example, (10,20,40,40) becomes
		/// (2,12,56,56).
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

		public override bool CanResize() {
			return true;
		}

		public override Rectangle GetRect(UIComponent uiComponent) {
			return new Rectangle(
					(int)uiComponent.GetFloatData(FIELD_LOC_X),
					(int)uiComponent.GetFloatData(FIELD_LOC_Y),
					(int)uiComponent.GetFloatData(FIELD_WIDTH),
					(int)uiComponent.GetFloatData(FIELD_HEIGHT)
				);
		}

		/// <summary>
		/// Writes the rectangle back into the same float fields that GetRect reads, resolving each
		/// through GetFieldIdx.
		/// </summary>
		public override void SetRect(UIComponent uIComponent, Rectangle rect) {
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_X)].fData = rect.X;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_LOC_Y)].fData = rect.Y;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_WIDTH)].fData = rect.Width;
			uIComponent.field[uIComponent.GetFieldIdx(FIELD_HEIGHT)].fData = rect.Height;
		}
	}
}
