/*
 * Runs the physics and draw steps for one character part at a time, on behalf of the owning
 * CharDraw. For each part, ProcessBasePhysics steps the body's own physics, records the bob part
 * and the base skirt part, and draws layer-1 pieces. ProcessClothesPhysics and ProcessWeapons do
 * the same for the six clothing slots and the weapon slots. DrawClothes draws the clothing
 * sprites, face, skirt mesh and remaining physics pieces on that part. Ropes and cloths at
 * drawLayer 1 are drawn in the process steps and then re-marked to -1 or 4, so DrawClothes skips
 * them. The skirt part indices are passed by ref so the caller's value persists across parts.
 */
using Common;
using SpriteTools = Common.SpriteTools;
using Color = Common.Color;

using Cartographer;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;

using Bestiary.monsters;
using Cyrira.character.def;
using ProjectMage.config;
using ProjectMage.player;
using LootHero.loot;

namespace Cyrira.character.draw
{
	public class CharDrawPhysics
	{
		private CharDraw charDraw;

		public float MapMgr
		{
			get;
			private set;
		}
		/// <summary>
		/// Part index on which DrawClothes draws bob clothing; -1 means none. ProcessBasePhysics
		/// assigns it only while it is still -1, so the first part with a qualifying rope wins.
		/// </summary>
		public int bobAttach = -1;
		public CharDrawPhysics(CharDraw charDraw)
		{
			this.charDraw = charDraw;
		}
		/// <summary>
		/// For each of the six clothing slots, maps the base part's cell to that slot's clothing
		/// cell through baseTexClothesIdx, then steps the slot's physics with the part's transform.
		/// Nothing happens when clothes are hidden or when the part or clothing cell index is out
		/// of range.
		/// </summary>
		internal void ProcessClothesPhysics(CharClothesMap charClothesMap, Frame frame, int i, CharDef cDef, Vector2 loc, float scale, int pantsIdx, int next, XTexture xTex, int face, float alpha, Player p, MonsterDef mDef)
		{
			if (charDraw.showClothes)
			{
				for (int j = 0; j < 6; j++)
				{
					if (charClothesMap.baseTexClothesIdx != null && frame.part[i].idx > -1 && frame.part[i].idx < charClothesMap.baseTexClothesIdx.Length)
					{
						int clothesCellIdx = charClothesMap.baseTexClothesIdx[frame.part[i].idx].texIdx[j];
						XTexture equipmentXTexture = charDraw.charTexture.GetEquipmentXTexture(charDraw.ClothesIndexToEquipmentIndex(j, p), p, mDef);
						if (equipmentXTexture != null && clothesCellIdx > -1 && clothesCellIdx < equipmentXTexture.cell.Length)
						{
							// Slot 0 uses pantsIdx as the source part when it is set. The flip
							// argument is true when the facing differs from the part's own flip.
							charClothesMap.charPhysics[j].ProcessTexture(loc, scale, charDraw.updatePhysicsDraw, i, (j == 0 && pantsIdx > -1) ? pantsIdx : i, frame, next, cDef, xTex, equipmentXTexture, clothesCellIdx, frame.part[i].drawLoc, frame.part[i].drawRotation, frame.part[i].drawScale, face != frame.part[i].flip, face, -1);
							for (int k = 0; k < charClothesMap.charPhysics[j].ropeSet.Length; k++)
							{
								if (charClothesMap.charPhysics[j].ropeSet[k] != null && charClothesMap.charPhysics[j].ropeSet[k].active && charClothesMap.charPhysics[j].ropeSet[k].drawLayer == 1)
								{
									Color newColor = new Color(1f, 1f, 1f, alpha);
									// Slots 3 and 4 take their rope tint from
									// charDrawAttached.GetColor instead of white with the given
									// alpha.
									if (j == 3)
									{
										newColor = charDraw.charDrawAttached.GetColor(6, p, mDef.gameMonster);
									}
									if (j == 4)
									{
										newColor = charDraw.charDrawAttached.GetColor(4, p, mDef.gameMonster);
									}
									charClothesMap.charPhysics[j].ropeSet[k].Draw(loc, scale, equipmentXTexture, newColor, false);
									// Marking -1 keeps DrawClothes, which skips layers 1 and -1,
									// from drawing this rope a second time.
									charClothesMap.charPhysics[j].ropeSet[k].drawLayer = -1;
								}
							}
							for (int l = 0; l < 4; l++)
							{
								if (charClothesMap.charPhysics[j].clothSet[l] != null && charClothesMap.charPhysics[j].clothSet[l].active && charClothesMap.charPhysics[j].clothSet[l].drawLayer == 1)
								{
									charClothesMap.charPhysics[j].clothSet[l].Draw(charDraw, equipmentXTexture, alpha);
									// Layer 4 is excluded by the cloth loop in DrawClothes, so
									// this cloth is drawn only once.
									charClothesMap.charPhysics[j].clothSet[l].drawLayer = 4;
								}
							}
							// Back pieces are drawn with a white tint and the given alpha.
							for (int m = 0; m < charClothesMap.charPhysics[j].backDrawCount; m++)
							{
								charClothesMap.charPhysics[j].backDraw[m].Draw(equipmentXTexture, loc, scale, 1f, 1f, 1f, alpha);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Steps weapon physics for a part whose cell lies in the weapon range, then, only when i
		/// is 0, steps the physics of each attached weapon.
		/// </summary>
		internal void ProcessWeapons(Frame frame, int i, CharClothesMap charClothesMap, Vector2 loc, float scale, int next, CharDef cDef, XTexture xTex, int consumableIdx, float alpha, int face, Player p, MonsterDef mDef)
		{
			int physicsIdx = 6;
			if (consumableIdx < 0 || consumableIdx > -1)
			{
				// Cells 384 to 639 are weapon cells offset from 384: idx 400 gives weapon cell 16
				// in the texture for equipment index 31.
				if (frame.part[i].idx >= 384 && frame.part[i].idx < 640)
				{
					int weaponCellIdx = frame.part[i].idx - 384;
					// A non-negative consumableIdx switches to the consumables sheet. When it is
					// in range it replaces the cell; when it is out of range the offset cell is
					// kept.
					XTexture xTexture = (consumableIdx > -1) ? ProjectMage.texturesheet.Textures.tex[LootCatalog.consumablesTexIdx] : charDraw.charTexture.GetEquipmentXTexture(31, p, mDef);
					if (consumableIdx > -1 && consumableIdx < xTexture.cell.Length)
					{
						weaponCellIdx = consumableIdx;
					}
					// Ranged or consumable draws use physics slot 7; all others use slot 6.
					physicsIdx = ((charDraw.rangedDraw || consumableIdx > -1) ? 7 : 6);
					if (xTexture != null && weaponCellIdx > -1 && weaponCellIdx < xTexture.cell.Length)
					{
						charClothesMap.charPhysics[physicsIdx].ProcessTexture(loc, scale, charDraw.updatePhysicsDraw, i, i, frame, next, cDef, xTex, xTexture, weaponCellIdx, frame.part[i].drawLoc, frame.part[i].drawRotation, frame.part[i].drawScale, face != frame.part[i].flip, face, -1);
						for (int j = 0; j < charClothesMap.charPhysics[physicsIdx].ropeSet.Length; j++)
						{
							if (charClothesMap.charPhysics[physicsIdx].ropeSet[j] != null && charClothesMap.charPhysics[physicsIdx].ropeSet[j].active && charClothesMap.charPhysics[physicsIdx].ropeSet[j].drawLayer == 1)
							{
								charClothesMap.charPhysics[physicsIdx].ropeSet[j].Draw(loc, scale, xTexture, new Color(1f, 1f, 1f, alpha), false);
							}
						}
					}
				}
			}
			// Attached weapons always go through slot 6, with the texture for equipment index 32
			// and the weapon's own cell.
			if (i == 0)
			{
				for (int k = 0; k < charDraw.attachedWeapon.Length; k++)
				{
					if (charDraw.attachedWeapon[k].weapIdx > -1)
					{
						XTexture equipmentXTexture = charDraw.charTexture.GetEquipmentXTexture(32, p, mDef);
						int weapIdx = charDraw.attachedWeapon[k].weapIdx;
						if (equipmentXTexture != null)
						{
							// The weapon's world position is turned into part-local space: weapLoc
							// (120,80), loc (100,60) and scale 2 give (10,10). Draw scale is fixed
							// at 1.
							charClothesMap.charPhysics[6].ProcessTexture(loc, scale, charDraw.updatePhysicsDraw, i, i, frame, next, cDef, xTex, equipmentXTexture, weapIdx, (charDraw.attachedWeapon[k].weapLoc - loc) / scale, charDraw.attachedWeapon[k].weapRot, new Vector2(1f, 1f), charDraw.attachedWeapon[k].weapFlip, face, -1);
						}
					}
				}
			}
		}
		/// <summary>
		/// Steps the body's own physics for part i, using the base texture as both source and
		/// target. It then records the bob part, draws layer-1 cloths and ropes, and reads skirt
		/// flags from the part's cell. It is skipped for part indices outside the base texture.
		/// </summary>
		internal void ProcessBasePhysics(Frame frame, int i, Vector2 loc, float scale, int next, CharDef cDef, XTexture xTex, int face, float alpha, ref int baseSkirtDrawIdx)
		{
			if (frame.part[i].idx > -1 && frame.part[i].idx < xTex.cell.Length)
			{
				charDraw.charPhysics.ProcessTexture(loc, scale, charDraw.updatePhysicsDraw, i, i, frame, next, cDef, xTex, xTex, frame.part[i].idx, frame.part[i].drawLoc, frame.part[i].drawRotation, frame.part[i].drawScale, face != frame.part[i].flip, face, -1);
				for (int j = 0; j < charDraw.charPhysics.ropeSet.Length; j++)
				{
					// Only active layer-0 ropes that report a bob can set bobAttach.
					if (charDraw.charPhysics.ropeSet[j] != null && charDraw.charPhysics.ropeSet[j].active && charDraw.charPhysics.ropeSet[j].drawLayer == 0 && charDraw.charPhysics.ropeSet[j].GetBob() > -1 && bobAttach == -1)
					{
						bobAttach = i;
					}
				}
				for (int k = 0; k < 4; k++)
				{
					if (charDraw.charPhysics.clothSet[k] != null && charDraw.charPhysics.clothSet[k].active && charDraw.charPhysics.clothSet[k].drawLayer == 1)
					{
						charDraw.charPhysics.clothSet[k].Draw(charDraw, xTex, alpha);
						charDraw.charPhysics.clothSet[k].drawLayer = 4;
					}
				}
				for (int l = 0; l < charDraw.charPhysics.ropeSet.Length; l++)
				{
					if (charDraw.charPhysics.ropeSet[l] != null && charDraw.charPhysics.ropeSet[l].active && charDraw.charPhysics.ropeSet[l].drawLayer == 1)
					{
						charDraw.charPhysics.ropeSet[l].Draw(loc, scale, xTex, new Color(1f, 1f, 1f, alpha), false);
						charDraw.charPhysics.ropeSet[l].drawLayer = -1;
						// After a layer-1 rope is drawn, the bob's slot-1 clothing cell is drawn
						// over it. This happens only when clothes are shown and the bob index maps
						// into baseTexClothesIdx.
						if (charDraw.showClothes)
						{
							int bob = charDraw.charPhysics.GetBob();
							if (bob > -1 && charDraw.charClothesMap.baseTexClothesIdx != null && bob < charDraw.charClothesMap.baseTexClothesIdx.Length)
							{
								XTexture xTexture = null;
								xTexture = charDraw.charTexture.GetEquipmentXTexture(1, charDraw.character.GetPlayer(), MonsterCatalog.monsterDef[charDraw.character.monsterIdx]);
								charDraw.charClothesMap.SetTex(1, xTex, xTexture);
								if (charDraw.charClothesMap.baseTexClothesIdx[bob].texIdx[1] > -1)
								{
									charDraw.charPhysics.DrawBobClothes(charDraw.charClothesMap.baseTexClothesIdx[bob].texIdx[1], loc, scale, xTexture, new Color(1f, 1f, 1f, 1f));
								}
							}
						}
					}
				}
				// A subflag whose definition has meta 13 names the skirt cell. The skirt layout is
				// taken from the frame only while the caller's ref value is still -1, that is, on
				// the first such part.
				foreach (XSpriteSubFlag current in xTex.cell[frame.part[i].idx].subFlags)
				{
					if (SubFlagDefCatalog.flagDefs[current.flagDefIdx].meta == 13)
					{
						charDraw.charPhysics.skirtSet.skirtCellIdx = current.index0;
						if (baseSkirtDrawIdx == -1)
						{
							baseSkirtDrawIdx = charDraw.charPhysics.SetSkirtFromFrame(xTex, frame);
						}
					}
				}
			}
		}
		/// <summary>
		/// Classifies a part for IK from its cell's subflags: -1 for a -FootIK tag, 1 for -ArmIK or
		/// -HoofIK, 0 otherwise. Parts with no cell, parts lacking a parent or grandparent, and
		/// cells past the texture's end give 0. The first matching subflag decides.
		/// </summary>
		internal int GetPartIKable(Frame f, Part p, XTexture xTex)
		{
			int result;
			if (p.idx < 0)
			{
				result = 0;
			}
			else
			{
				if (p.parent > -1 && f.part[p.parent].parent > -1)
				{
					int cellIdx = p.idx;
					if (xTex.cell.Length > cellIdx)
					{
						XSpriteSubFlag[] subFlags = xTex.cell[(cellIdx > -1) ? cellIdx : 0].subFlags.ToArray();
						for (int i = 0; i < subFlags.Length; i++)
						{
							XSpriteSubFlag xSpriteSubFlag = subFlags[i];
							SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[xSpriteSubFlag.flagDefIdx];
							// Only subflags from the Character definition with index type 4 are
							// checked. index0 picks the itemList entry whose first string is
							// compared.
							if (subFlagDef.name == "Character" && subFlagDef.indexType0 == 4)
							{
								if (subFlagDef.itemList[xSpriteSubFlag.index0][0] == "-FootIK")
								{
									result = -1;
									return result;
								}
								if (subFlagDef.itemList[xSpriteSubFlag.index0][0] == "-ArmIK" || subFlagDef.itemList[xSpriteSubFlag.index0][0] == "-HoofIK")
								{
									result = 1;
									return result;
								}
							}
						}
					}
				}
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Draws each clothing slot's sprite on one base part, placing the face between slots and
		/// the boots skirt and unmarked cloths and ropes on top of their slot.
		/// </summary>
		internal void DrawClothes(CharDef cDef, CharClothesMap charClothesMap, XTexture xTex, ref int bootsSkirtDrawIdx, Part part, Frame frame, bool flip, Color color, float alpha, Vector2 loc, Vector2 scaling, float rotation, Vector2 location, int i, float scale, int face, Player p, MonsterDef mDef)
		{
			// The slot-0 loot controls extra passes and the face overlay. It comes from the saved
			// player when playerSaveIdx is set and p is given. Otherwise it comes from the live
			// player when the hideHelm checks allow it, or else from a type-0 monster's first
			// equipment item. In any other case it stays null.
			LootDef lootDef = null;
			if (charDraw.character.playerSaveIdx > -1 && p != null)
			{
				lootDef = p.playerSaveList.playerSave[charDraw.character.playerSaveIdx].equipment.GetLoot(0);
			}
			else if (p != null)
			{
				if ((p.isLocal && !ConfigMgr.hideHelm) || !p.networkHideHelm)
				{
					lootDef = p.equipment.GetLoot(0);
				}
			}
			else if (mDef.type == 0)
			{
				lootDef = mDef.gameMonster.equipment[0];
			}
			if (charDraw.showClothes)
			{
				int extraPass = 0;
				bool faceOverlay = false;
				if (lootDef != null)
				{
					// Loot flag 2 adds a seventh pass that reuses slot 4; flag 4 splits the face
					// into two DrawFace calls.
					if (lootDef.HasFlag(2))
					{
						extraPass = 1;
					}
					if (lootDef.HasFlag(4))
					{
						faceOverlay = true;
					}
				}
				for (int j = 0; j < 6 + extraPass; j++)
				{
					int clothesIdx = j;
					// Pass 6 maps to slot 4: its texture is fetched and its cloths and ropes are
					// handled again after the face overlay, but its sprite is not redrawn.
					if (clothesIdx == 6)
					{
						clothesIdx = 4;
					}
					XTexture xTexture = null;
					xTexture = charDraw.charTexture.GetEquipmentXTexture(charDraw.ClothesIndexToEquipmentIndex(clothesIdx, p), p, mDef);
					charClothesMap.SetTex(clothesIdx, xTex, xTexture);
					if (xTexture != null && j != 6)
					{
						int cellIdx = -1;
						int idx = part.idx;
						// Parts past the end of baseTexClothesIdx get cell -1 and draw no sprite
						// for this slot.
						if (idx < charClothesMap.baseTexClothesIdx.Length)
						{
							cellIdx = charClothesMap.baseTexClothesIdx[idx].texIdx[clothesIdx];
						}
						if (cellIdx > -1)
						{
							// Slot 0's cell can carry a meta-13 subflag naming a skirt cell. As
							// with the base skirt, the boots skirt part is fixed only while the
							// caller's ref value is -1.
							if (clothesIdx == 0)
							{
								XSpriteSubFlag[] subFlags = xTexture.cell[cellIdx].subFlags.ToArray();
								for (int k = 0; k < subFlags.Length; k++)
								{
									XSpriteSubFlag xSpriteSubFlag = subFlags[k];
									if (SubFlagDefCatalog.flagDefs[xSpriteSubFlag.flagDefIdx].meta == 13)
									{
										charClothesMap.charPhysics[0].skirtSet.skirtCellIdx = xSpriteSubFlag.index0;
										if (bootsSkirtDrawIdx == -1)
										{
											bootsSkirtDrawIdx = charClothesMap.charPhysics[0].SetSkirtFromFrame(xTex, frame);
										}
									}
								}
							}
							// The clothing cell is drawn only if its flags value equals the base
							// part index it was mapped from.
							if (xTexture.cell[cellIdx].flags == idx)
							{
								Rectangle spriteRect = xTexture.GetSpriteRect(cellIdx);
								Vector2 spriteOrigin = xTexture.GetSpriteOrigin(cellIdx);
								// The origin becomes relative to the sprite rectangle and, when
								// not flipped, is mirrored across it to match the horizontal flip
								// applied to the draw: width 40 with origin 10 gives 30.
								spriteOrigin.X -= spriteRect.X;
								spriteOrigin.Y -= spriteRect.Y;
								if (!flip)
								{
									spriteOrigin.X = spriteRect.Width - spriteOrigin.X;
								}
                                // If the texture object is not present yet, IsLoaded is called and
                                // the whole method returns, so the remaining slots and the face
                                // are not drawn on this call.
                                if (xTexture.texture == null)
                                {
                                    xTexture.IsLoaded();
                                    return;
                                }
								Color newColor = color;
								if (clothesIdx == 3)
								{
									newColor = charDraw.charDrawAttached.GetColor(6, p, mDef.gameMonster);
								}
								if (clothesIdx == 4)
								{
									newColor = charDraw.charDrawAttached.GetColor(4, p, mDef.gameMonster);
								}
								SpriteTools.sprite.Draw(xTexture.GetTexture(), location, spriteRect, newColor, rotation, spriteOrigin, scaling, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.65005004f);
								// Bob clothing for slot 1 is drawn right after the slot-1 sprite,
								// and only on the part that ProcessBasePhysics recorded in
								// bobAttach.
								if (clothesIdx == 1 && bobAttach == i)
								{
									int bob = charDraw.charPhysics.GetBob();
									if (bob > -1 && bob < charClothesMap.baseTexClothesIdx.Length)
									{
										charDraw.charPhysics.DrawBobClothes(charClothesMap.baseTexClothesIdx[bob].texIdx[clothesIdx], loc, scale, xTexture, color);
									}
								}
							}
						}
					}
					// The face follows slot 4's sprite. With a face overlay it uses mode 2 here
					// and mode 1 after slot 5, so slot 5 sits between the two face layers.
					if (j == 4)
					{
						charDraw.charDrawAttached.DrawFace(cDef, xTex, part.idx, location, rotation, flip, scaling, charClothesMap, alpha, lootDef, faceOverlay ? 2 : 0);
					}
					if (j == 5 & faceOverlay)
					{
						charDraw.charDrawAttached.DrawFace(cDef, xTex, part.idx, location, rotation, flip, scaling, charClothesMap, alpha, lootDef, 1);
					}
					if (xTexture != null)
					{
						// The skirt mesh is drawn only on the part recorded in bootsSkirtDrawIdx.
						// Its six nodes move from local to screen space by skirtVec * scale + loc,
						// filling the hip, knee and foot node indices of CharPhysicsSetSkirtDraw
						// before its Draw.
						if (bootsSkirtDrawIdx > -1 && bootsSkirtDrawIdx == i && clothesIdx == 0 && charClothesMap.charPhysics[0].skirtSet.skirtCellIdx > -1 && charClothesMap.charPhysics[0].skirtSet.skirtCellIdx < xTexture.cell.Length)
						{
							CharPhysicsSetSkirtDraw.SetNode(4, charClothesMap.charPhysics[0].skirtSet.skirtVec[4] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.SetNode(5, charClothesMap.charPhysics[0].skirtSet.skirtVec[5] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.SetNode(2, charClothesMap.charPhysics[0].skirtSet.skirtVec[2] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.SetNode(3, charClothesMap.charPhysics[0].skirtSet.skirtVec[3] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.SetNode(0, charClothesMap.charPhysics[0].skirtSet.skirtVec[0] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.SetNode(1, charClothesMap.charPhysics[0].skirtSet.skirtVec[1] * scale + loc, 1f, alpha);
							CharPhysicsSetSkirtDraw.Draw(charDraw, face, xTexture.cell[charClothesMap.charPhysics[0].skirtSet.skirtCellIdx], xTexture);
						}
						for (int l = 0; l < 4; l++)
						{
							// Cloths and ropes are drawn here only on their own partIdx. Layer 1
							// is left to the process steps, which mark what they drew with layer 4
							// for cloths and -1 for ropes.
							if (charClothesMap.charPhysics[clothesIdx].clothSet[l] != null && charClothesMap.charPhysics[clothesIdx].clothSet[l].active && charClothesMap.charPhysics[clothesIdx].clothSet[l].drawLayer != 1 && charClothesMap.charPhysics[clothesIdx].clothSet[l].drawLayer != 4 && charClothesMap.charPhysics[clothesIdx].clothSet[l].partIdx == i)
							{
								charClothesMap.charPhysics[clothesIdx].clothSet[l].Draw(charDraw, xTexture, alpha);
							}
						}
						for (int m = 0; m < charClothesMap.charPhysics[clothesIdx].ropeSet.Length; m++)
						{
							if (charClothesMap.charPhysics[clothesIdx].ropeSet[m] != null && charClothesMap.charPhysics[clothesIdx].ropeSet[m].active && charClothesMap.charPhysics[clothesIdx].ropeSet[m].drawLayer != 1 && charClothesMap.charPhysics[clothesIdx].ropeSet[m].drawLayer != -1 && charClothesMap.charPhysics[clothesIdx].ropeSet[m].partIdx == i)
							{
								Color newColor2 = new Color(1f, 1f, 1f, alpha);
								if (clothesIdx == 3)
								{
									newColor2 = charDraw.charDrawAttached.GetColor(6, p, mDef.gameMonster);
								}
								if (clothesIdx == 4)
								{
									newColor2 = charDraw.charDrawAttached.GetColor(4, p, mDef.gameMonster);
								}
								charClothesMap.charPhysics[clothesIdx].ropeSet[m].Draw(loc, scale, xTexture, newColor2, false);
							}
						}
					}
				}
				return;
			}
			// With clothes hidden, the face is still drawn once in mode 0, with no slot sprites.
			charDraw.charDrawAttached.DrawFace(cDef, xTex, part.idx, location, rotation, flip, scaling, charClothesMap, alpha, lootDef, 0);
		}
	}
}
