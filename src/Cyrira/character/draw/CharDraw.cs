/*
 * Draws one animated character each frame from a skeleton of parts, each part pointing at a sprite
 * cell in the character sheet or the weapon sheet. DrawCharacter is the entry point: it chooses
 * textures, decides whether to draw through the tint shader, refreshes the lerped skeleton, runs
 * cloth, rope and weapon physics through the helper objects, then draws the parts in order with
 * attached weapons, cloth, ropes and the skirt slotted in between. Update and DrawUpdate advance
 * timers and physics between draws. The helper objects all receive this instance in the
 * constructor and share its state. Part positions written by UpdateLerpedSkeleton are read by the
 * drawing code later in the same call.
 */
using System;
using System.Linq;
using System.Threading;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Cyrira.character.draw;
using Cyrira.character.def;
using Cyrira.character.physics;
using ProjectMage.gamestate;
using ProjectMage.gamestate.outro;
using ProjectMage.character;
using ProjectMage.character.draw;
using ProjectMage.character.buffs;
using ProjectMage.director;
using ProjectMage.player;
using ProjectMage.player.save;
using ProjectMage.particles;
using ProjectMage.particles.particles.magic;
using ProjectMage.texturesheet;
using Common;
using LootHero.loot;
using Bestiary.monsters;
using Bestiary.monsters.types;
using Seltenix.UIFormat;

namespace Cyrira.character.draw
{
    /// <summary>
    /// Holds per-character drawing state. Several public fields are outputs of the last
    /// DrawCharacter call (drawCenter, drawChest, drawWaist, headVec) or inputs set from outside
    /// before it (tint values, consumableIdx, aiming, rangedDraw).
    /// </summary>
    public class CharDraw
    {
        /// <summary>
        /// Layer depth passed to the sprite draws of body parts and attached weapons.
        /// </summary>
        public const float charDepth = 0.65005004f;
        
        public bool pUpdatePhysicsDraw;
        /// <summary>
        /// When true, Update copies delta into drawDelta. drawDelta is the time value
        /// GetDrawSpecial receives.
        /// </summary>
        public bool updatePhysicsDraw;
        /// <summary>
        /// Written by Update: the character's Y while grounded, or -1 when airborne or in a ledge
        /// animation.
        /// </summary>
        public float groundY;
        public bool drawnOnFrame;

        /// <summary>
        /// Cleared at the end of every DrawCharacter call.
        /// </summary>
        public bool newDraw;

        public bool hideHelm;

        /// <summary>
        /// Written by Update from the character's spawn-in timer. A positive value forces tint mode
        /// and becomes tintThresh in DrawCharacter.
        /// </summary>
        public float invis;
        public Character character;
        public CharTexture charTexture;
        public CharEffects charEffects;
        public CharDrawAura charDrawAura;
        CharSpawnParticles charSpawnParticles;
        /// <summary>
        /// Recomputed at the start of each DrawCharacter. While true, parts are drawn through
        /// GameDraw.characterEffect, and every temporary batch switch is undone by
        /// RestartCharacterEffect.
        /// </summary>
        public bool tintDrawMode;
        public float tintR;
        public float tintG;
        public float tintB;
        /// <summary>
        /// A positive tintVal or tintThresh turns on tint mode for monsters that are not prisms.
        /// </summary>
        public float tintVal;
        public float tintThresh;

        public CharDrawPhysics charDrawPhysics;

        /// <summary>
        /// Grows by three per second of frame time in Update and wraps at 62.82. It drives the
        /// chest sway and the placeholder sprite animation.
        /// </summary>
        public float delta;
        public float drawDelta;
        public Vector2 redHip;
        public Vector2 redFoot;
        public Vector2 redKnee;
        public Vector2 blueHip;
        public Vector2 blueFoot;
        public Vector2 blueKnee;
        public Vector2 drawCenter;
        public Vector2 drawChest;
        public Vector2 drawWaist;

        public bool showClothes;

        public CharPhysicsSet charPhysics;

        /// <summary>
        /// -1 means no consumable is held. CONSUMABLE_DEFAULT means the part keeps its own cell on
        /// the consumables sheet. Any other value is the cell index drawn in place of the part's
        /// own.
        /// </summary>
        public int consumableIdx = -1;
        /// <summary>
        /// Two slots, refilled on every DrawCharacter call by GetAttachedWeaponValues. Slot i holds
        /// the i-th weapon anchor found in the current frame.
        /// </summary>
        public AttachedWeapon[] attachedWeapon;
        public CharDrawAttached charDrawAttached;
        /// <summary>
        /// When set, "-Dagger" anchors draw this cell instead of the one chosen in DrawConsumables.
        /// </summary>
        public int daggerIdx = -1;

        public CharClothesMap charClothesMap;
        /// <summary>
        /// World position near the top of the head part, written while drawing a DRAW_HEAD part.
        /// </summary>
        public Vector2 headVec;

        public const int FACE_LEFT = 0;
        public const int FACE_RIGHT = 1;
        /// <summary>
        /// Part indices from 1000 up to 1999 are trigger slots. Subtracting this value gives the
        /// trigger id. The value is also the lock timeout in GetSideMeta.
        /// </summary>
        public const int CONSUMABLE_DEFAULT = 1000;

        public bool smoothLerp;
        public bool rangedDraw;
        public bool aiming;
        public float aimRot;
        public float hitRot;
        public float talkFrame;
        /// <summary>
        /// Set by Update at most once per 1/30 s of accumulated time and cleared at the end of
        /// DrawCharacter, so particles from sprite subflags spawn on at most one draw per tick.
        /// </summary>
        public bool spawnParticles;
        private float particleFrame;
        public bool hideAttachedWeap;

        /// <summary>
        /// Placement of a weapon drawn at an anchor point on a body part rather than as a part of
        /// its own. layer picks which of the three draw passes in DrawCharacter draws it.
        /// </summary>
        public struct AttachedWeapon
        {
            public int weapIdx;
            public bool weapFlip;
            public Vector2 weapLoc;
            public float weapRot;
            public int weapPartIdx;
            public int layer;
            public bool draw;

            /// <summary>
            /// Builds an empty entry: draw is false, so DrawAttachedWeap returns immediately for
            /// it. -1 is the "no weapon" index that GetAttachedWeaponValues returns on every miss.
            /// </summary>
            public AttachedWeapon(int weapIdx)
            {
                this.layer = 0;
                this.weapIdx = weapIdx;
                this.weapFlip = false;
                this.weapLoc = new Vector2();
                this.weapRot = 0;
                this.weapPartIdx = -1;
                this.draw = false;
            }

            public AttachedWeapon(int layer, int weapIdx, bool weapFlip, Vector2 weapLoc, float weapRot, int weapPartIdx, bool draw)
            {
                this.layer = layer;
                this.weapIdx = weapIdx;
                this.weapFlip = weapFlip;
                this.weapLoc = weapLoc;
                this.weapRot = weapRot;
                this.weapPartIdx = weapPartIdx;
                this.draw = draw;
            }
        }

        /// <summary>
        /// Each helper receives this instance and reaches back into its fields, so the construction
        /// order below matters where the existing notes say so.
        /// </summary>
        public CharDraw(Character character)
        {
            this.character = character;
            this.charClothesMap = new CharClothesMap(this);                             // init this before charPhysics!
            this.charPhysics = new CharPhysicsSet(this, 8);                             // init this for clothes
            this.attachedWeapon = new AttachedWeapon[2];                                // init this before charDrawAttached

            this.charDrawAttached = new CharDrawAttached(this);
            this.charDrawPhysics = new CharDrawPhysics(this);
            this.charTexture = new CharTexture(this);
            this.charEffects = new CharEffects(this);
            this.charSpawnParticles = new CharSpawnParticles(this);
            this.charDrawAura = new CharDrawAura(this);
        }

        /// <summary>
        /// Switches the open sprite batch to additive blending with the glow shader for one part.
        /// The idx argument is not used. DrawCharacter restarts the normal batch after the part is
        /// drawn, because the special mode stays above -1.
        /// </summary>
        public void StartGlowWeapEffect(Texture2D tex, int idx)
        {
            SpriteTools.End();
            charEffects.SetGlowEffectParameters(GameDraw.glowWeapEffect, tex);
            SpriteTools.BeginAdditive(GameDraw.glowWeapEffect);
        }

        /// <summary>
        /// Takes a part index in the weapon-sheet range 384 to 639. Any other index, or one past
        /// the sheet's cells, does nothing and leaves the current batch running. Otherwise it ends
        /// the batch, loads the cell origin, texture size, buff colour and a 40-to-100 or empty
        /// gradient into the weapon shader, and begins an alpha batch with it. Callers then draw
        /// one sprite and call RestartCharacterEffect.
        /// </summary>
        public void StartWeapEffect(XTexture xTex, int partIdx, bool useGrad)
        {
            if (partIdx >= 384 && partIdx < 640)
            {
                partIdx = partIdx - 384;
                if (partIdx >= 0 && partIdx < xTex.cell.Length)
                {
                    SpriteTools.End();
                    GameDraw.weaponEffect.Parameters["origin"].SetValue(xTex.cell[partIdx].origin);
                    if (useGrad)
                    {
                        GameDraw.weaponEffect.Parameters["gradstart"].SetValue(40f);
                        GameDraw.weaponEffect.Parameters["gradend"].SetValue(100f);
                    }
                    else
                    {
                        GameDraw.weaponEffect.Parameters["gradstart"].SetValue(0f);
                        GameDraw.weaponEffect.Parameters["gradend"].SetValue(0f);
                    }
                    GameDraw.weaponEffect.Parameters["texSize"].SetValue(new Vector2(xTex.texture.Width, xTex.texture.Height));
                    GameDraw.weaponEffect.Parameters["elemColor"].SetValue(character.buffs.GetWeaponColor());
                    SpriteTools.BeginAlpha(GameDraw.weaponEffect);
                }
            }
        }

        /// <summary>
        /// Begins the batch that normal body parts use: the character tint shader in tint mode,
        /// plain alpha blending otherwise. Pass endBatch true only when a batch is open.
        /// </summary>
        public void RestartCharacterEffect(bool endBatch)
        {
            if (endBatch)
            {
                SpriteTools.End();
            }
            if (tintDrawMode)
            {
                charEffects.SetCharEffectParameters(GameDraw.characterEffect); 
                SpriteTools.BeginAlpha(GameDraw.characterEffect);
            }
            else
            {
                SpriteTools.BeginAlpha();
            }
        }

        /// <summary>
        /// Reports whether any texture this character needs is still loading. For players and NPCs
        /// it checks the eight clothing slots, mapping the weapon and aux slots to equipment ids
        /// 103 and 105. It always checks the monster's own sheet. For a mage it also runs the same
        /// check on the monster def of every minion, elite minion and special minion. noMinions
        /// stops that recursion after one level. DrawCharacter uses the result as wispDraw.
        /// </summary>
        public bool GetTexturesLoading(Player p, MonsterDef mDef, bool noMinions = false)
        {
            bool loading = false;
            if (p != null || mDef.type == MonsterCategory.TYPE_NPC)
            {
                for (int i = 0; i < 8; i++)
                {
                    int equipIdx = i;
                    if (i == CharClothesMap.TEX_WEAP)
                    {
                        equipIdx = 103;
                    }
                    else if (i == CharClothesMap.TEX_AUX)
                    {
                        equipIdx = 105;
                    }
                    XTexture xTex = charTexture.GetEquipmentXTexture(equipIdx, p, mDef);

                    if (xTex != null && !xTex.IsLoaded())
                    {
                        loading = true;
                    }
                }
            }
            // The texture index is looked up by name once and cached on the def. Later calls,
            // including those for minion defs, skip the lookup.
            if (mDef.texIdx < 0)
            {
                mDef.texIdx = Textures.GetTextureIdx(mDef.texture);
            }
            if (!Textures.tex[mDef.texIdx].IsLoaded())
            {
                loading = true;
            }
            if (!noMinions && character.IsMage())
            {
                ProjectMage.gamestate.mage.Mage mage = character.AsMage();
                for (int i = 0; i < mage.minion.Count; i++)
                {
                    GetTexturesLoading(null, MonsterCatalog.monsterDef[MonsterCatalog.GetMonsterIdx(mage.minion[i])], true);
                }
                for (int i = 0; i < mage.eliteMinion.Count; i++)
                {
                    GetTexturesLoading(null, MonsterCatalog.monsterDef[MonsterCatalog.GetMonsterIdx(mage.eliteMinion[i])], true);
                }
                for (int i = 0; i < mage.specialMinion.Count; i++)
                {
                    GetTexturesLoading(null, MonsterCatalog.monsterDef[MonsterCatalog.GetMonsterIdx(mage.specialMinion[i])], true);
                }
            }
            return loading;
        }


        /// <summary>
        /// Iteration count seen on the previous draw. A change means the character object was
        /// reused for a new character.
        /// </summary>
        int pCharIteration = 0;

        /// <summary>
        /// Runs cloth, weapon and base physics for every part before anything is drawn, so the
        /// skirt draw index and the cloth positions are known when the draw loop reaches those
        /// parts. Nothing runs while textures are loading. After physics, the layer-1 attached
        /// weapons are drawn, so they sit under every part.
        /// </summary>
        private void ProcessBasePhysics(bool wispDraw, Frame frame, CharDef cDef, Vector2 loc, float scale, int pantsIdx, int next, XTexture xTex, int face, float alpha, Player p, MonsterDef mDef, ref int baseSkirtDrawIdx)
        {
            bool newChar = false;
            // The comparison must come before the assignment on the next line. Otherwise the
            // change would never be seen.
            if (pCharIteration != character.iteration)
            {
                newChar = true;
            }
            pCharIteration = character.iteration;

            if (!wispDraw)
            {
                for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
                {
                    charDrawPhysics.ProcessClothesPhysics(charClothesMap, frame, partIdx, cDef, loc, scale, pantsIdx, next, xTex, face, alpha, p, mDef);
                    charDrawPhysics.ProcessWeapons(frame, partIdx, charClothesMap, loc, scale, next, cDef, xTex, consumableIdx, alpha, face, p, mDef);
                    charDrawPhysics.ProcessBasePhysics(frame, partIdx, loc, scale, next, cDef, xTex, face, alpha, ref baseSkirtDrawIdx);
                }
                // The newChar flags are set after this draw's physics pass, so the cloth and rope
                // sets see them on their next step.
                if (newChar)
                {
                    for (int i = 0; i < charPhysics.clothSet.Length; i++)
                    {
                        if (charPhysics.clothSet[i] != null)
                        {
                            charPhysics.clothSet[i].newChar = true;
                        }
                    }
                    for (int i = 0; i < charPhysics.ropeSet.Length; i++)
                    {
                        if (charPhysics.ropeSet[i] != null)
                        {
                            charPhysics.ropeSet[i].newChar = true;
                        }
                    }
                }

                for (int i = 0; i < attachedWeapon.Length; i++)
                {
                    DrawAttachedWeap(cDef, 1, attachedWeapon[i], scale, alpha);
                }
            }
        }

        /// <summary>
        /// Draws one skeleton frame. With next ≥ 0 it interpolates toward frame next using
        /// animation selAnim, key curKey and time curFrame. actor true skips the skeleton refresh
        /// and uses the part draw values already stored. face is FACE_LEFT or FACE_RIGHT. Returns
        /// early when there is no def, no frames or no texture. The caller must have a sprite batch
        /// open. In tint mode, the method leaves a plain alpha batch open when it returns.
        /// </summary>
        public void DrawCharacter(Vector2 loc, float scale, int face, int frameIdx, float alpha,
            CharDef cDef, bool actor, int next, int selAnim, int curKey, float curFrame)
        {
            if (cDef == null)
            {
                return;
            }
            if (cDef.frame.Count <= 0)
            {
                return;
            }

            Vector2 minVec = loc;
            Vector2 maxVec = loc;
            XTexture xTex = null;
            Rectangle rect = new Rectangle();
            Vector2 origin = new Vector2();

            // An out-of-range frameIdx falls back to frame 0 rather than throwing.
            Frame frame = frameIdx < cDef.frame.Count ? cDef.frame[frameIdx] : cDef.frame[0];
            float tintVal2 = 1f;
            // When aiming without a next frame, the current frame becomes its own target. Parts
            // then go through the interpolation path, with both ends equal.
            if (aiming && next == -1)
            {
                next = frameIdx < cDef.frame.Count ? frameIdx : 0;
            }
            bool wispDraw = false;
            float extraTint = 1f;
            bool sideMeta = false;
            bool useWispEffect = true;
            Player p = character.GetPlayer();
            MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
            xTex = charTexture.GetXTexture(cDef, p , mDef);

            // While any texture is loading, parts are drawn as placeholder particle sprites and
            // physics is skipped.
            wispDraw = GetTexturesLoading(p, mDef);

            sideMeta = GetSideMeta(character, p, mDef);

            // Fades the glow-neon parts of a dying character. Example: dyingFrame 1.4 gives
            // extraTint 0.6, and an active warp subtracts its own alpha on top.
            if (character.dyingFrame > 1)
            {
                extraTint -= character.dyingFrame - 1f;
            }
            if (character.warp.active)
            {
                extraTint -= character.warp.GetWarpAlpha();
            }
            if (xTex == null)
            {
                return;
            }

            // Fills part.drawLoc, drawRotation and drawScale for this frame. The drawing loop and
            // the attached-weapon placement below both read these values.
            if (!actor)
            {
                UpdateLerpedSkeleton(loc, scale, frame, cDef, next > -1 ? next : frameIdx, face, selAnim, curKey, curFrame, xTex);
            }
            if (MonsterCatalog.monsterDef[character.monsterIdx].gameMonster.phantomRect)
            {
                character.rects.SetPhantomRect();
            }
            tintDrawMode = false;

            // Prism monsters never enter tint mode from tint values alone. Warp, auras, portal,
            // invisibility and the bestiary shadow case below can still turn it on.
            if (!mDef.gameMonster.prism)
            {
                if (tintThresh > 0 || tintVal > 0 || character.warp.active)
                {
                    tintDrawMode = true;
                }
            }
            // Bestiary previews turn off the wisp effect. Shadow and refract-wraith monsters are
            // drawn as solid black silhouettes: RGB 0 with tintVal 1.
            if (character.bestiaryChar)
            {
                useWispEffect = false;
                if (mDef.gameMonster.shadow || mDef.gameMonster.refractWraith)
                {
                    tintDrawMode = true;
                    tintR = 0;
                    tintG = 0;
                    tintB = 0;
                    tintVal = 1;
                }
            }
            
            bool useClothGradient = true;

            if (p != null)
            {
                PlayerItem weaponItem = p.equipment.GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx()); 
                if (weaponItem != null)
                {
                    // A weapon whose loot subtype is 8 turns off the gradient in the weapon buff
                    // shader.
                    if (LootCatalog.lootDef[weaponItem.lootIdx].subType == 8)
                    {
                        useClothGradient = false;
                    }
                }
                // The faction aura is drawn only when a network faction is set and the chameleon
                // buff is off.
                if (p.faction.useNetworkFaction && p.faction.GetFaction() != PlayerFactions.None && character.buffs.buff[CharBuffs.BUFF_CHAMELEON].duration <= 0)
                {
                    // Example with maxDuration 10: the aura shows while the invisibility duration
                    // is at most 1 or above 9, that is, while the buff fades in or out, and is
                    // hidden in between.
                    if (character.buffs.buff[CharBuffs.BUFF_INVISIBLE].duration <= 1 || character.buffs.buff[CharBuffs.BUFF_INVISIBLE].duration > character.buffs.buff[CharBuffs.BUFF_INVISIBLE].maxDuration - 1)
                    {
                        charDrawAura.Draw(p.faction.GetFaction(), frame);
                        tintDrawMode = true;
                    }
                }
                // During the portal animation the character fades to black. tintVal grows by 0.33
                // per portal frame, so frame 3 gives 0.99.
                if (character.anim.animName == "portal" && GameSessionMgr.gameSession.portalFrame > 0)
                {
                    tintR = 0f;
                    tintG = 0f;
                    tintB = 0f;
                    tintThresh = 0;
                    tintVal = GameSessionMgr.gameSession.portalFrame * 0.33f;
                    tintDrawMode = true;
                }

            }

            if (invis > 0)
            {
                tintDrawMode = true;
                tintThresh = invis;
            }

            // Ends the caller's batch and begins the tint-shader batch. The block at the end of
            // the method undoes this.
            if (tintDrawMode)
            {
                RestartCharacterEffect(true);
            }
            if (xTex == null)
            {
                return;
            }

            // Computed before physics and before the draw loop, so all three attached-weapon
            // layers use the same placement.
            for (int wi = 0; wi < attachedWeapon.Length; wi++)
            {
                attachedWeapon[wi] = GetAttachedWeaponValues(cDef, frame, face, scale, loc, alpha, wi, sideMeta);
            }

            int baseSkirtIdx = -1;
            int baseSkirtDrawIdx = -1;

            // A def without a texture name uses pants index 0.
            int pantsIdx = cDef.texName != "" ? charClothesMap.GetPantsIdx(xTex, frame) : 0;
            int backPantsIdx = frame.GetBackPants(xTex);
            int overPantsIdx = frame.GetOverPants(xTex);

            // Both physics resets must run before ProcessBasePhysics, which fills the per-draw
            // state they clear.
            charClothesMap.PhysicsReset();                          // reset to prepare for physics processing

            charPhysics.Reset();
            charDrawPhysics.bobAttach = -1;

            ProcessBasePhysics(wispDraw, frame, cDef, loc, scale, pantsIdx, next, xTex, face, alpha, p, mDef, ref baseSkirtDrawIdx);
                                                                    // separate physics processing from actual drawing, since weapons need to be drawn after the skirt and before over-pants
            for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
            {
                // Layer-2 attached weapons are drawn just before the back-pants part, between
                // layer 1 (drawn before every part) and layer 0 (drawn after the over-pants part).
                if (backPantsIdx == partIdx)
                {
                    for (int wi = 0; wi < attachedWeapon.Length; wi++)
                    {
                        DrawAttachedWeap(cDef, 2, attachedWeapon[wi], scale, alpha);
                    }
                }
                Part part = frame.GetPart(partIdx);
                if (part.idx > -1)
                {
                    float rotation = part.rotation;
                    // A NaN coordinate is replaced with zero so that one bad value cannot spread
                    // into the screen position.
                    if (float.IsNaN(part.location.X))
                    {
                        part.location.X = 0f;
                    }
                    if (float.IsNaN(part.location.Y))
                    {
                        part.location.Y = 0f;
                    }
                    Vector2 location = part.location * scale + loc;

                    Vector2 drawScale = part.drawScale * scale;
                    bool flip = false;
                    // flip is true when the part's own flip setting matches the facing (right with
                    // 0, left with 1). The sprite call draws flip true unmirrored and flip false
                    // mirrored.
                    if (face == 1 && part.flip == 0 || face == 0 && part.flip == 1)
                    {
                        flip = true;
                    }
                    // Mirrors the part around loc for left facing. Example: loc.X 100, part X 10,
                    // scale 2 gives 120 from the line above, then 120 − 40 = 80.
                    if (face == 0)
                    {
                        rotation = -rotation;
                        location.X -= (part.location.X) * scale * 2f;
                    }
                    Color color;
                    if (next > -1)
                    {
                        Frame nextFrame = cDef.frame[next];
                        if (Frame.CanLerp(frame, nextFrame, partIdx))
                        {
                            // Child parts take the values that UpdateLerpedSkeleton and
                            // UpdateAllDrawChildren computed. Root parts are interpolated here
                            // from the two frames.
                            if (part.parent > -1)
                            {
                                location = part.drawLoc * scale + loc;
                                rotation = part.drawRotation;
                                drawScale = part.drawScale * scale;
                            }
                            else
                            {
                                Part nextPart = nextFrame.GetPart(partIdx);
                                KeyFrame keyFrame = cDef.animation[selAnim].keyFrame[curKey];
                                // Snaps the blend to whole frames, and to every second frame when
                                // the key is longer than 8. Example: curFrame 5 of duration 10
                                // gives 0.5, then int(0.5 × 5) / 5 = 0.4. Curframe 3.7 of duration
                                // 6 gives int(3.7) / 6 = 0.5.
                                float lerp = (curFrame / keyFrame.duration);
                                lerp = (int)(lerp * (keyFrame.duration)) / (float)(keyFrame.duration);
                                if (keyFrame.duration > 8)
                                {
                                    lerp = (int)(lerp * (keyFrame.duration / 2f)) / (float)(keyFrame.duration / 2f);
                                }
                                Vector2 locA = part.location;
                                Vector2 locB = nextPart.location;
                                float rotA = part.rotation;
                                float rotB = nextPart.rotation;
                                if (face == 0)
                                {
                                    rotA = -rotA;
                                    rotB = -rotB;
                                    locA.X -= (part.location.X) * 2f;
                                    locB.X -= (nextPart.location.X) * 2f;
                                }
                                location = Frame.LerpLoc(locA, locB, lerp) * scale + loc;
                                rotation = Frame.LerpRotation(rotA, rotB, lerp);
                                drawScale = Frame.LerpScale(part.scaling, nextPart.scaling, lerp) * scale;
                            }


                        }
                    }
                    else if (part.parent > -1)
                    {
                        location = part.drawLoc * scale + loc;
                        rotation = part.drawRotation;
                        drawScale = part.drawScale * scale;
                    }

                    color = new Color((float)tintVal2, (float)tintVal2, (float)tintVal2, alpha);
                    // Indices from 2000 up draw nothing. Indices from 1000 up to 1999 are trigger
                    // slots, handled only at full alpha. With alpha below 1 they fall through to
                    // the sprite branch, and there an index of 640 or more leaves tex null, so
                    // nothing is drawn.
                    if (part.idx < 2000)
                    {
                        if (part.idx >= CONSUMABLE_DEFAULT && alpha >= 1)
                        {
                            switch (part.idx - CONSUMABLE_DEFAULT)
                            {
                                case Triggers.TRIGGER_PICKUP:
                                    
                                    // The held pickup is drawn additively in the hand's place,
                                    // then the character batch is restored.
                                    if (character.pickupIdx > -1)
                                    {
                                        SpriteTools.End();
                                        SpriteTools.BeginAdditive();
                                        GameSessionMgr.gameSession.mapMgr.pickups.pickup[character.pickupIdx].Draw(); 
                                        RestartCharacterEffect(true);
                                    }
                                    break;
                                // Both stream triggers draw the stream's base at this part's
                                // transform in an additive batch, then restore the character
                                // batch.
                                case Triggers.TRIGGER_MAGIC_ATK_STREAM:
                                case Triggers.TRIGGER_MAGIC_STREAM_NONCONTINUOUS:

                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    MagicStream.Drawbase(character, location, drawScale, rotation);
                                    RestartCharacterEffect(true);
                                    break;
                            }
                        }
                        else
                        {
                            Texture2D tex = null;
                            // Indices below 384 are cells of the character sheet. Indices 384 to
                            // 639 are cells of the equipment weapon sheet, or of the consumables
                            // sheet while a consumable is held.
                            if (part.idx < 384)
                            {
                                xTex = charTexture.GetXTexture(cDef, p, mDef);
                                if (xTex != null)
                                {
                                    tex = xTex.texture;
                                    rect = xTex.GetSpriteRect(part.idx);
                                    origin = xTex.GetSpriteOrigin(part.idx);
                                    // The sheet stores the origin in texture coordinates.
                                    // Subtracting the rect corner makes it relative to the cell.
                                    // When the part is drawn mirrored, the origin is mirrored too.
                                    // Example: rect X 100, width 40, stored origin X 110 gives 10,
                                    // and 30 when not flipped.
                                    origin.X -= rect.X;
                                    origin.Y -= rect.Y;

                                    if (!flip)
                                    {
                                        origin.X = rect.Width - origin.X;
                                    }
                                }
                                else
                                {
                                    tex = null;
                                }
                            }
                            else if (part.idx < 640)
                            {
                                xTex = charTexture.GetEquipmentXTexture(PlayerEquipment.EQUIPMENT_WEAPON_OR_RANGED, p, mDef);
                                if (consumableIdx > -1)
                                {
                                    xTex = Textures.tex[LootCatalog.consumablesTexIdx];
                                }
                                if (xTex != null)
                                {
                                    tex = xTex.texture;
                                    // A weapon sheet that is not loaded yet gets an IsLoaded call.
                                    // tex stays null, so the part is skipped this frame.
                                    if (tex == null)
                                    {
                                        xTex.IsLoaded();
                                    }
                                    int pIdx = part.idx - 384;
                                    if (consumableIdx > -1)
                                    {
                                        // May change the cell index, position, rotation, flip and
                                        // scale of the held item, and may draw extra sprites
                                        // itself.
                                        DrawConsumables(ref pIdx, part, xTex, ref flip, ref location, ref rotation, p, ref drawScale);
                                    }
                                    rect = xTex.GetSpriteRect(pIdx);
                                    origin = xTex.GetSpriteOrigin(pIdx);
                                    origin.X -= rect.X;
                                    origin.Y -= rect.Y;
                                    if (!flip)
                                    {
                                        origin.X = rect.Width - origin.X;
                                    }
                                }
                                else
                                {
                                    tex = null;
                                }
                            }
                            else
                            {
                                tex = null;
                            }

                            if (tex != null)
                            {
                                drawScale *= 0.5f; // half all draw sizes constantly because totally don't have enough free level art slots and need to upscale the resolution.
                                bool isClothes = true;
                                // Weapon-sheet parts are rebased to their cell index and marked as
                                // non-clothes. Only clothes count toward the bounding box used for
                                // drawCenter.
                                int drawSpecial = part.idx;
                                if (drawSpecial >= 384 && drawSpecial < 640)
                                {
                                    drawSpecial -= 384;
                                    isClothes = false;
                                }
                                // GetDrawSpecial may adjust location, scale and rotation, and
                                // returns a special mode for this cell. Cases that finish their
                                // work set the mode back to -1. A mode still above -1 after
                                // drawing makes the loop restart the character batch.
                                int specialDrawMode = xTex.GetDrawSpecial(drawSpecial, ref location, ref drawScale, ref rotation, partIdx, drawDelta, scale, flip, extraTint, useWispEffect);
                                switch (specialDrawMode)
                                {
                                    case XTexture.DRAW_WAIST:
                                        // Stores the waist in world space. The player glow at the
                                        // end of the method reads it.
                                        this.drawWaist = ScrollManager.GetRealLoc(location);
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_CLOCK_H:
                                        // Clock hands follow the local wall clock, with 0 rad
                                        // pointing right and the subtraction of halfPI making 12
                                        // point up. Example: hour 3 gives 0.25 × TWOPI − halfPI =
                                        // 0. Left facing adds half a turn to match the mirrored
                                        // body.
                                        rotation = ((DateTime.Now.Hour) / 12f) * Trig.TWOPI - Trig.halfPI;
                                        if (face == FACE_LEFT)
                                        {
                                            rotation += Trig.PI;
                                        }
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_CLOCK_M:
                                        rotation = ((DateTime.Now.Minute) / 60f) * Trig.TWOPI - Trig.halfPI;
                                        if (face == FACE_LEFT)
                                        {
                                            rotation += Trig.PI;
                                        }
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_CLOCK_S:
                                        rotation = ((DateTime.Now.Second) / 60f) * Trig.TWOPI - Trig.halfPI;
                                        if (face == FACE_LEFT)
                                        {
                                            rotation += Trig.PI;
                                        }
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_HEAD:
                                        // Moves the head point from the part's position toward its
                                        // top by one eighth of the sprite height along the part's
                                        // rotation. It then shifts sideways by how far the pivot
                                        // sits from the cell centre. Example: a 64-pixel-tall cell
                                        // moves it 8 units.
                                        headVec = ScrollManager.GetRealLoc(location);
                                        Vector2 nudgeVec = origin - (new Vector2(rect.Center.X, rect.Center.Y) - new Vector2(rect.Left, rect.Top));
                                        headVec += new Vector2((float)Math.Cos(rotation - Trig.halfPI), (float)Math.Sin(rotation - Trig.halfPI)) * xTex.GetSpriteRect(drawSpecial).Height * 0.125f
                                            + new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation)) * nudgeVec.X * -1.0f;
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_EYE:
                                        // Eyes of an active AI look at its target. A right-facing
                                        // character adds half a turn because the body is mirrored.
                                        if (character.charAI.active && character.charAI.targetIdx > -1)
                                        {
                                            rotation = Trig.GetAngle(CharMgr.character[character.charAI.targetIdx].loc, character.loc);
                                            if (character.face == Character.FACE_RIGHT)
                                            {
                                                rotation = Trig.PI + rotation;
                                            }
                                        }
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_CHEST:
                                     
                                        // Chest parts sway within ±0.1 rad as delta advances. A
                                        // mage's chest also becomes the rune anchor and enables
                                        // rune drawing for that mage.
                                        rotation += (float)Math.Cos(delta) * 0.1f;
                                        if (mDef.gameMonster.mage && character.mageIdx > -1)
                                        {
                                            drawChest = ScrollManager.GetRealLoc(location);
                                            GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx].canDrawRunes = true;
                                        }

                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_WATCHER_BODY:
                                        // Outro fade-in of the watcher's body. Example: frame 33
                                        // gives 0.2, capped at 0.075 until frame 36. Frame 40
                                        // gives 0.55, capped at 0.075 + 0.4 = 0.475.
                                        tintVal2 = 0;
                                        if (OutroManager.frame > 29)
                                        {
                                            tintVal2 = (OutroManager.frame - 29) * 0.05f;
                                        }
                                        float tintMax = 0.075f;
                                        if (OutroManager.frame > 36)
                                        {
                                            tintMax += (OutroManager.frame - 36) * 0.1f;
                                        }
                                        if (tintVal2 > tintMax)
                                        {
                                            tintVal2 = tintMax;
                                        }
                                        color = new Color((float)tintVal2, (float)tintVal2, (float)tintVal2, alpha);
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_WATCHER_EYE:
                                        // The watcher's eye brightens by 0.15 per frame after
                                        // frame 25 and caps at 1. Example: frame 30 gives 0.75.
                                        tintVal2 = 0;
                                        if (OutroManager.frame > 25)
                                        {
                                            tintVal2 = (OutroManager.frame - 25) * 0.15f;
                                        }
                                        if (tintVal2 > 1)
                                        {
                                            tintVal2 = 1;
                                        }
                                        color = new Color((float)tintVal2, (float)tintVal2, (float)tintVal2, alpha);
                                        specialDrawMode = -1;
                                        break;
                                    case XTexture.DRAW_MASK_1:
                                    case XTexture.DRAW_MASK_2:
                                    case XTexture.DRAW_MASK_3:
                                    case XTexture.DRAW_MASK_4:
                                        // Maps the four mask modes to mask indices 0 to 3. The
                                        // first existing character after this one with that mask
                                        // index is moved onto this part's world position. The mode
                                        // is not reset, so the batch is restarted after the draw.
                                        int maskIdx = 0;
                                        switch (specialDrawMode)
                                        {
                                            case XTexture.DRAW_MASK_2:
                                                maskIdx = 1;
                                                break;
                                            case XTexture.DRAW_MASK_3:
                                                maskIdx = 2;
                                                break;
                                            case XTexture.DRAW_MASK_4:
                                                maskIdx = 3;
                                                break;
                                        }
                                        for (int i = character.ID + 1; i < CharMgr.character.Length; i++)
                                        {
                                            if (CharMgr.character[i].exists)
                                            {
                                                Character c = CharMgr.character[i];
                                                if (MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.maskIdx == maskIdx)
                                                {
                                                    c.loc = ScrollManager.GetRealLoc(location);
                                                    break;
                                                }
                                            }
                                        }
                                        break;
                                    case XTexture.DRAW_CANDLE_PAGE:
                                        // Candle-page cells hide as mp falls. Example: cell 50 of
                                        // 100 gives 0.5. mp 0.45 lies in the 0.1 band below it, so
                                        // the scale becomes (0.45 − 0.4) / 0.1 = 0.5. mp 0.35
                                        // gives scale 0.
                                        float thisFrag = (float)part.idx / (float)xTex.cell.Length;
                                        float hp = character.mp;
                                        if (hp > thisFrag)
                                        {
                                            drawScale *= 1f;
                                        }
                                        else if (hp > thisFrag - 0.1f)
                                        {
                                            drawScale *= (hp - (thisFrag - 0.1f)) / 0.1f;
                                        }
                                        else
                                        {
                                            drawScale *= 0;
                                        }
                                        specialDrawMode = -1;
                                        break;
                                }
                                if (specialDrawMode == XTexture.DRAW_GLOW_SPECIAL)
                                {
                                    StartGlowWeapEffect(tex, partIdx); 
                                }
                                else if (specialDrawMode == XTexture.DRAW_GLOW_NEON)
                                {
                                    SpriteTools.End();
                                    SpriteTools.BeginAdditive();
                                    // Neon parts draw additively. A dying non-player fades as
                                    // alpha 2 − dyingFrame, so 1.5 gives 0.5. A warping character
                                    // fades by its warp alpha.
                                    if (character.dyingFrame > 1 && character.playerIdx < 0)
                                    {
                                        color = new Color(1f, 1f, 1f, 2 - character.dyingFrame);
                                    }
                                    else if (character.warp.active)
                                    {
                                        color = new Color(1f, 1f, 1f, 1f - character.warp.GetWarpAlpha());
                                    }
                                }
                                else if (specialDrawMode == XTexture.DRAW_PENDULUM)
                                {
                                    // Puts the chest point 10% of the cell height along the part's
                                    // up axis, on the side the pivot lies: toward the bottom when
                                    // the pivot is above the centre, toward the top otherwise.
                                    // Mages use it as their rune anchor.
                                    drawChest = ScrollManager.GetRealLoc(location + new Vector2((float)Math.Cos(rotation - Trig.halfPI),
                                        (float)Math.Sin(rotation - Trig.halfPI)) * rect.Height *
                                        (origin.Y + rect.Top < rect.Center.Y ? -0.1f : 0.1f));
                                    if (mDef.gameMonster.mage && character.mageIdx > -1)
                                    {
                                        GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx].canDrawRunes = true;
                                    }
                                    specialDrawMode = -1;
                                }
                                else if (specialDrawMode == XTexture.DRAW_BUFF) 
                                {
                                    // Weapons that can glow use the weapon shader only while one
                                    // of these buffs is active or a parry is in progress.
                                    // Otherwise they draw normally.
                                    if ((character.buffs.buff[CharBuffs.BUFF_AMPED_WEAPON].duration) > 0 ||
                                        (character.buffs.buff[CharBuffs.BUFF_ELEM_WEAPON].duration > 0) ||
                                        (character.buffs.buff[CharBuffs.BUFF_TAR_FIRE].duration > 0) ||
                                        (character.buffs.buff[CharBuffs.BUFF_TAR_COLD].duration > 0) ||
                                        (character.buffs.buff[CharBuffs.BUFF_TAR_POISON].duration > 0) ||
                                        (character.buffs.buff[CharBuffs.BUFF_TAR_LIGHT].duration > 0) ||
                                        (character.buffs.buff[CharBuffs.BUFF_TAR_DARK].duration > 0) ||
                                        (character.update.parryFrame > 0)
                                        )
                                    {
                                        StartWeapEffect(xTex, part.idx, useClothGradient);
                                    }
                                    else
                                    {
                                        specialDrawMode = -1;
                                    }
                                }

                                if (isClothes)
                                {
                                    if (location.X < minVec.X)
                                    {
                                        minVec.X = location.X;
                                    }
                                    if (location.Y < minVec.Y)
                                    {
                                        minVec.Y = location.Y;
                                    }
                                    if (location.X > maxVec.X)
                                    {
                                        maxVec.X = location.X;
                                    }
                                    if (location.Y > maxVec.Y)
                                    {
                                        maxVec.Y = location.Y;
                                    }
                                }

                                // Loading placeholder: each part draws a half-alpha particle
                                // sprite, cycling through eight cells by part index, in place of
                                // its real cell.
                                if (wispDraw)
                                {
                                    Textures.tex[ParticleManager.spritesTexIdx].Draw(location, 9 + (partIdx % 8), drawScale, delta, 1, 1, 1, 0.5f, charDepth);
                                }
                                else
                                {
                                    SpriteTools.sprite.Draw(tex, location, rect, color, rotation, origin, drawScale, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, charDepth);

                                    // A special mode left above -1 means the batch was switched
                                    // for this part and is restored now. Face and head modes keep
                                    // the current batch.
                                    if (specialDrawMode > -1 && specialDrawMode != XTexture.DRAW_FACE && specialDrawMode != XTexture.DRAW_HEAD)
                                    {
                                        RestartCharacterEffect(true);
                                    }
                                    else if (part.idx < 384 && spawnParticles && part.idx < xTex.cell.Length)
                                    {
                                        XSprite cell = xTex.cell[part.idx];
                                        if (cell.subFlags != null && cell.subFlags.Count > 0)
                                        {
                                            charSpawnParticles.SpawnParticles(location, flip, rotation, drawScale, cell);
                                        }
                                    }



                                    // Cloth sets anchored to this part are drawn right after it,
                                    // so they layer with the body. Draw layers 1 and 4 are
                                    // excluded here. Ropes skip layers 1 and -1.
                                    for (int ci = 0; ci < CharPhysicsSet.TOTAL_CLOTH_SETS; ci++)
                                    {
                                        if (charPhysics.clothSet[ci] != null)
                                        {
                                            if (charPhysics.clothSet[ci].active)
                                            {
                                                if (charPhysics.clothSet[ci].drawLayer != 1 && charPhysics.clothSet[ci].drawLayer != 4)
                                                {
                                                    if (charPhysics.clothSet[ci].partIdx == partIdx)
                                                    {
                                                        charPhysics.clothSet[ci].Draw(this, xTex, alpha);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    for (int i = 0; i < charPhysics.ropeSet.Length; i++)
                                    {
                                        if (charPhysics.ropeSet[i] != null)
                                        {
                                            if (charPhysics.ropeSet[i].active)
                                            {
                                                if (charPhysics.ropeSet[i].partIdx == partIdx)
                                                {
                                                    if (charPhysics.ropeSet[i].drawLayer != 1 && charPhysics.ropeSet[i].drawLayer != -1)
                                                    {
                                                        charPhysics.ropeSet[i].Draw(loc, scale, xTex, new Color(1f, 1f, 1f, alpha), false);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Character-sheet parts hand off to DrawClothes. It may draw
                                    // equipment layered over this part and update baseSkirtIdx.
                                    if (part.idx < 384)
                                    {
                                        charDrawPhysics.DrawClothes(cDef, charClothesMap, xTex, ref baseSkirtIdx, part, frame, flip, color, alpha, loc, drawScale, rotation, location, partIdx, scale, face, p, mDef);
                                    }
                                    else if (part.idx >= 384 && part.idx < 640)
                                    {
                                        // Weapon-sheet parts draw the physics of the weapon slot,
                                        // or of the aux slot while ranged or holding a consumable.
                                        // Only the sets anchored to this part index are drawn.
                                        int checkIdx = CharClothesMap.TEX_WEAP; // weapon hand item or weapon
                                        if (rangedDraw || consumableIdx > -1)
                                        {
                                            checkIdx = CharClothesMap.TEX_AUX; // used for handheld items such a scroll and bottle.
                                        }
                                        for (int i = 0; i < CharPhysicsSet.TOTAL_CLOTH_SETS; i++)
                                        {
                                            if (charClothesMap.charPhysics[checkIdx].clothSet[i] != null)
                                            {
                                                if (charClothesMap.charPhysics[checkIdx].clothSet[i] != null)
                                                {
                                                    if (charClothesMap.charPhysics[checkIdx].clothSet[i].active)
                                                    {
                                                        XTexture hxTex = charTexture.GetEquipmentXTexture(PlayerEquipment.EQUIPMENT_WEAPON_OR_RANGED, p, mDef);
                                                        if (hxTex != null)
                                                        {
                                                            if (charClothesMap.charPhysics[checkIdx].clothSet[i].partIdx == partIdx)
                                                            {
                                                                charClothesMap.charPhysics[checkIdx].clothSet[i].Draw(this, hxTex, alpha);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        for (int i = 0; i < charClothesMap.charPhysics[checkIdx].ropeSet.Length; i++)
                                        {
                                            if (charClothesMap.charPhysics[checkIdx].ropeSet[i] != null)
                                            {
                                                if (charClothesMap.charPhysics[checkIdx].ropeSet[i].active)
                                                {
                                                    if (charClothesMap.charPhysics[checkIdx].ropeSet[i].drawLayer != 1)
                                                    {
                                                        // Ropes on a held consumable use the consumables
                                                        // sheet. Cloth sets above always use the weapon
                                                        // sheet.
                                                        XTexture hxTex = consumableIdx > -1 ? Textures.tex[LootCatalog.consumablesTexIdx] : charTexture.GetEquipmentXTexture(PlayerEquipment.EQUIPMENT_WEAPON_OR_RANGED, p, mDef);
                                                        if (hxTex != null)
                                                        {
                                                            if (charClothesMap.charPhysics[checkIdx].ropeSet[i].partIdx == partIdx)
                                                            {
                                                                charClothesMap.charPhysics[checkIdx].ropeSet[i].Draw(loc, scale, hxTex, new Color(1f, 1f, 1f, alpha), false);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (overPantsIdx == partIdx)
                {
                    for (int wi = 0; wi < attachedWeapon.Length; wi++)
                    {
                        DrawAttachedWeap(cDef, 0, attachedWeapon[wi], scale, alpha);
                    }
                }
                // The skirt is drawn once, right after the part chosen during physics processing.
                if (baseSkirtDrawIdx > -1)
                {
                    if (baseSkirtDrawIdx == partIdx)
                    {
                        DrawSkirt(xTex, scale, loc, face, alpha);
                    }
                }
            }

            // Players get a soft glow at the waist, sized by the monster box height. The glow
            // fades with warp and invisibility and is halved. Example with maxDuration 10:
            // duration 0.25 gives 0.75, 5 gives 0, 9.5 gives 0.5, each then halved.
            if (p != null)
            {
                Vector2 screenLoc = ScrollManager.GetScreenLoc(drawWaist);
                tintVal2 = 1.0f;
                if (character.warp.active)
                {
                    tintVal2 *= (1.0f - character.warp.GetWarpAlpha());
                }
                if (character.buffs.buff[CharBuffs.BUFF_INVISIBLE].duration > 0)
                {
                    float duration = character.buffs.buff[CharBuffs.BUFF_INVISIBLE].duration;
                    float maxDuration = character.buffs.buff[CharBuffs.BUFF_INVISIBLE].maxDuration;
                    if (duration < 1)
                    {
                        tintVal2 *= (1f - duration);
                    }
                    else if (duration < maxDuration - 1)
                    {
                        tintVal2 *= 0.0f;
                    }
                    else
                    {
                        tintVal2 *= duration - (maxDuration - 1);
                    }
                }
                tintVal2 *= 0.5f;
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, screenLoc, tintVal2, tintVal2, tintVal2, scale * mDef.boxHeight * 0.02f, 0);
            }
            // Restores the plain alpha batch that the caller had before tint mode was entered.
            if (tintDrawMode)
            {
                SpriteTools.End();
                SpriteTools.BeginAlpha();
            }
            newDraw = false;

            // The centre of the box around the clothing parts, converted to world space. A frame
            // without clothes gives loc itself.
            drawCenter = ScrollManager.GetRealLoc((minVec + maxVec) / 2f);
            spawnParticles = false;
        }

        /// <summary>
        /// Adjusts how a held consumable part is drawn. The cell is the part's own for
        /// CONSUMABLE_DEFAULT and consumableIdx otherwise. Anchor subflags on the part's cell then
        /// add behaviour: grapple placement, dagger cell and camera focus, a heart icon, or candle
        /// flicker. xTex here is the consumables sheet.
        /// </summary>
        private void DrawConsumables(ref int pIdx, Part part, XTexture xTex, ref bool flip, ref Vector2 location, ref float rotation, Player p, ref Vector2 scaling)
        {
            if (consumableIdx == CONSUMABLE_DEFAULT)
            {
                pIdx = part.idx - 384;
            }
            else
            {
                pIdx = consumableIdx;
            }
            // Only subflags whose first index is a list entry are read. The entry's first string
            // names the anchor.
            if (part.idx - 384 < xTex.cell.Length)
            {
                XSprite xSprite = xTex.cell[part.idx - 384];
                if (xSprite.subFlags != null)
                {
                    foreach (XSpriteSubFlag xSubFlag in xSprite.subFlags)
                    {
                        SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[xSubFlag.flagDefIdx];
                        if (flagDef.indexType0 == SubFlagDef.INT_DATA_TYPE_LIST)
                        {
                            string anchorName = flagDef.itemList[xSubFlag.index0][0];
                            switch (anchorName)
                            {
                                case "-Grapple":
                                    // The grapple position and rotation are corrected in world
                                    // space, then converted back to the screen. part.drawLoc is
                                    // updated so later physics sees the corrected point. An
                                    // unflipped part turns half a turn.
                                    Vector2 realLoc = ScrollManager.GetRealLoc(location);
                                    character.update.AdjustGrappleHookRealLoc(ref realLoc, ref rotation);
                                    if (!flip)
                                    {
                                        rotation += Trig.PI;
                                    }
                                    location = ScrollManager.GetScreenLoc(realLoc);
                                    part.drawLoc = ScrollManager.GetRealLoc(location);
                                    break;
                                case "-Dagger":
                                    // With daggerIdx set, the dagger cell is swapped. Otherwise
                                    // the camera focuses on the dagger, except during riposte
                                    // animations and except for remote players outside the
                                    // gauntlet.
                                    if (daggerIdx > -1)
                                    {
                                        pIdx = daggerIdx;
                                    }
                                    else if (p != null && character.anim.animName != "riposte" && character.anim.animName != "hiriposte" && (GameSessionMgr.gameSession.gauntletMgr.phase != 0 || p.isLocal))
                                    {
                                        PlayerMgr.GetMainPlayer().camMgr.SetFocus(ScrollManager.GetRealLoc(location), -10, 1);
                                    }
                                    break;
                                case "-DaggerIn":
                                    // Draws the cell after the chosen one.
                                    pIdx += 1;

                                    if (p != null && character.anim.animName != "riposte" && character.anim.animName != "hiriposte" && (GameSessionMgr.gameSession.gauntletMgr.phase != 0 || p.isLocal))
                                    {
                                        PlayerMgr.GetMainPlayer().camMgr.SetFocus(ScrollManager.GetRealLoc(location), -8, 1);
                                    }
                                    break;
                                case "-Heart":
                                    // The heart draws the icon of the character last grabbed.
                                    // Icons sit in a 32-wide grid: img 70 is column 6, row 2. The
                                    // size pulses from 0.28 with the grabbed mage's heartbeat.
                                    // Zeroing scaling afterwards hides the heart part itself.
                                    pIdx = part.idx - 384;
                                    if (p != null)
                                    {
                                        if (GameSessionMgr.gameSession.gauntletMgr.phase != 0 || p.isLocal)
                                        {
                                            PlayerMgr.GetMainPlayer().camMgr.SetFocus(ScrollManager.GetRealLoc(location), -8, 3);
                                        }
                                        Character c = p.GetCharacter();
                                        if (c != null)
                                        {
                                            if (c.lastGrabAnchor > -1)
                                            {
                                                Character lastGrabCharacter = CharMgr.character[c.lastGrabAnchor];
                                                MonsterDef mLastDef = MonsterCatalog.monsterDef[lastGrabCharacter.monsterIdx];
                                                if (mLastDef.img > 0)
                                                {
                                                    float iconScale = 0f;
                                                    if (lastGrabCharacter.mageIdx > -1)
                                                    {
                                                        iconScale = GameSessionMgr.gameSession.mageMgr.mage[lastGrabCharacter.mageIdx].GetHeartbeat();
                                                    }
                                                    iconScale = 0.28f + iconScale * 0.28f;

                                                    SpriteTools.sprite.Draw(
                                                        UIRender.itemsTex,
                                                        location,
                                                        new Rectangle((int)(mLastDef.img % 32) * UIRender.ICON_X, (int)(mLastDef.img / 32) * UIRender.ICON_Y, UIRender.ICON_X, UIRender.ICON_Y),
                                                        new Color(1f, 1f, 1f, 1f),
                                                        rotation, new Vector2(UIRender.HALF_X, UIRender.HALF_Y),
                                                        scaling * iconScale,
                                                        SpriteEffects.None, 0f
                                                        );
                                                    scaling.X = scaling.Y = 0;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "-Candle":
                                    pIdx = part.idx - 384;
                                    // Uses the class-wide random source for a small random tilt
                                    // and vertical stretch on every draw.
                                    rotation += Rand.GetRandomFloat(-0.1f, 0.1f);
                                    scaling.Y *= Rand.GetRandomFloat(.9f, 1.1f);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the equipped weapon's loot def has flag 54. The anchor meta in
        /// GetAttachedWeaponValues depends on it. Saved characters read the save list under its
        /// lock, so p must be non-null whenever playerSaveIdx &gt; -1.
        /// </summary>
        private bool GetSideMeta(Character c, Player p, MonsterDef mDef)
        {
            if (c.playerSaveIdx > -1)
            {
                // Waits at most CONSUMABLE_DEFAULT milliseconds. If the lock is not acquired, the
                // answer is false.
                if (Monitor.TryEnter(p.playerSaveList.playerSaveSemaphore, CharDraw.CONSUMABLE_DEFAULT))
                {
                    try
                    {
                        PlayerSave pSave = p.playerSaveList.playerSave[character.playerSaveIdx];
                        LootDef equippedLootDef = pSave.equipment.GetLoot(pSave.equipment.GetWeaponSlotIdx());
                        if (equippedLootDef != null)
                        {
                            if (equippedLootDef.flags.Contains(54))
                            {
                                return true;
                            }
                        }
                    }
                    finally
                    {
                        Monitor.Exit(p.playerSaveList.playerSaveSemaphore);
                    }
                }
                return false;
            }
            else if (p != null && p.equipment.equippedItem[p.equipment.GetWeaponSlotIdx()] > -1)
            {
                LootDef equippedLootDef = p.equipment.GetLoot(p.equipment.GetWeaponSlotIdx());
                if (equippedLootDef != null)
                {
                    if (equippedLootDef.flags.Contains(54))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Draws the physics skirt from six nodes taken from the skirt set. Each node is converted
        /// from local units to the screen by scale and loc. The skirt cell must be a valid cell of
        /// the sheet, or nothing is drawn.
        /// </summary>
        private void DrawSkirt(XTexture xTex, float scale, Vector2 loc, int face, float alpha)
        {
            if (charPhysics.skirtSet.skirtCellIdx > -1 && charPhysics.skirtSet.skirtCellIdx < xTex.cell.Length)
            {
                CharPhysicsSetSkirtDraw.SetNode(4, (charPhysics.skirtSet.skirtVec[4] * scale + loc), 1f, alpha);
                CharPhysicsSetSkirtDraw.SetNode(5, (charPhysics.skirtSet.skirtVec[5] * scale + loc), 1f, alpha);
                
                CharPhysicsSetSkirtDraw.SetNode(2, (charPhysics.skirtSet.skirtVec[2] * scale + loc), 1f, alpha);
                CharPhysicsSetSkirtDraw.SetNode(3, (charPhysics.skirtSet.skirtVec[3] * scale + loc), 1f, alpha);
                
                CharPhysicsSetSkirtDraw.SetNode(0, (charPhysics.skirtSet.skirtVec[0] * scale + loc), 1f, alpha);
                CharPhysicsSetSkirtDraw.SetNode(1, (charPhysics.skirtSet.skirtVec[1] * scale + loc), 1f, alpha);
                
                CharPhysicsSetSkirtDraw.Draw(this, face, xTex.cell[charPhysics.skirtSet.skirtCellIdx], xTex);             
                
            }
        }

        /// <summary>
        /// Maps a clothing texture slot to an equipment slot. The weapon slot follows the player's
        /// active weapon slot, or weapon 1 without a player. Unlisted slots map to the helm.
        /// </summary>
        public int ClothesIndexToEquipmentIndex(int ci, Player p)
        {
            switch(ci)
            {
                case CharClothesMap.TEX_BEARD:
                    return PlayerEquipment.COSMETIC_IDX + 5;
                case CharClothesMap.TEX_HAIR:
                    return PlayerEquipment.COSMETIC_IDX + 3;
                
                case CharClothesMap.TEX_BOOTS:
                    return PlayerEquipment.EQUIPMENT_BOOTS;
                case CharClothesMap.TEX_ARMOR:
                    return PlayerEquipment.EQUIPMENT_ARMOR;
                case CharClothesMap.TEX_GLOVES:
                    return PlayerEquipment.EQUIPMENT_GLOVES;
                case CharClothesMap.TEX_HELM:
                    return PlayerEquipment.EQUIPMENT_HELM;

                case CharClothesMap.TEX_WEAP:
                    if (p != null)
                    {
                        return p.equipment.GetWeaponSlotIdx();
                    }
                    return PlayerEquipment.EQUIPMENT_WEAPON_1;
                case CharClothesMap.TEX_AUX:
                    return PlayerEquipment.EQUIPMENT_WEAPON_OR_RANGED;
            }
            return PlayerEquipment.EQUIPMENT_HELM;
        }

        /// <summary>
        /// Advances timers and physics once per frame with frameTime in seconds. It runs apart from
        /// DrawCharacter. spawnParticles and drawDelta are the values the next draw consumes.
        /// </summary>
        public void Update(float frameTime)
        {
            if (character.invispawnInFrame > 0)
            {
                // Above 1, the spawn-in timer keeps full invisibility and is not decremented here.
                // At 1 or below it counts down. Example: 0.5 with frameTime 0.1 leaves invis at
                // 0.4.
                if (character.invispawnInFrame > 1f)
                {
                    invis = 1f;
                }
                else
                {
                    character.invispawnInFrame -= frameTime;
                    if (character.invispawnInFrame < 0)
                    {
                        character.invispawnInFrame = 0;
                    }
                    invis = character.invispawnInFrame;
                }
            }
            if (character.state == Character.STATE_GROUNDED)
            {
                string animName = character.anim.animName;
                // Ledge animations report no ground even while grounded.
                if (animName == "mledge"
                    || animName == "mledgeup"
                    || animName == "lledge"
                    || animName == "lledgeup"
                    || animName == "ledge"
                    || animName == "ledgeup"
                    )
                {
                    groundY = -1; 
                }
                else
                {
                    groundY = character.loc.Y;
                }
            }
            else
            {
                groundY = -1;
            }

            if (showClothes)
            {
                charClothesMap.PhysicsUpdate(frameTime);
            }

            particleFrame += frameTime;
            // Subtracting, rather than zeroing, keeps the leftover time. Example: 0.05 s gives one
            // spawn tick with about 0.017 s carried over.
            if (particleFrame > 1f / 30f)
            {
                particleFrame -= 1f / 30f;
                spawnParticles = true;
            }
            // The hit tilt relaxes toward zero by frameTime from either side and never crosses it.
            if (hitRot > 0)
            {
                hitRot -= frameTime;
                if (hitRot < 0)
                {
                    hitRot = 0;
                }
            }
            else if (hitRot < 0)
            {
                hitRot += frameTime;
                if (hitRot > 0)
                {
                    hitRot = 0;
                }
            }
            if (talkFrame > 0)
            {
                talkFrame -= frameTime;
            }

            charPhysics.Update(frameTime);
            charDrawAttached.Update(frameTime);
            delta += frameTime * 3;
            if (delta > 62.82f)
            {
                delta -= 62.82f;
            }
            if (updatePhysicsDraw)
            {
                drawDelta = delta;
            }
        }

        /// <summary>
        /// Steps the draw-time physics with the character's movement vector. Clothing physics runs
        /// only while clothes are shown.
        /// </summary>
        public void DrawUpdate(Vector2 traj, float frameTime)
        {
            if (showClothes)
            {
                charClothesMap.PhysicsDrawUpdate(traj, frameTime);
            }

            charPhysics.DrawUpdate(traj, frameTime);
        }

        /// <summary>
        /// Draws one attached weapon, but only during the matching layer pass. Weapons are skipped
        /// when the entry is not drawable or all attached weapons are hidden. The weapon sheet must
        /// be loaded, or it only calls IsLoaded. Ropes of the weapon slot are then drawn in two
        /// passes: layer 1 first, then all other layers.
        /// </summary>
        private void DrawAttachedWeap(CharDef cDef, int layer, AttachedWeapon attached, float scale, float alpha)
        {
            if (!attached.draw || hideAttachedWeap)
            {
                return;
            }
            if (attached.weapIdx > -1 && attached.layer == layer)
            {
                Player p = character.GetPlayer();
                XTexture xTex = charTexture.GetEquipmentXTexture(32, p, MonsterCatalog.monsterDef[character.monsterIdx]);
                if (xTex.texture == null)
                {
                    xTex.IsLoaded();
                    return;
                }
                if (xTex != null)
                {
                    float tintVal2 = 1f;
                    float tintVal3 = 1f;
                    float tintVal4 = 1f;
                    Vector2 drawScale = new Vector2(1f, 1f);
                    Vector2 srcScale = new Vector2(1f, 1f);
                    
                    // Called only for its draw mode and a possible rotation change. Both vectors
                    // passed in are thrown away.
                    int drawMeta = xTex.GetDrawSpecial(attached.weapIdx, ref srcScale, ref drawScale, ref attached.weapRot, 0, drawDelta, scale, false, 0f, false);

                    bool shaderDraw = false;
                    if (drawMeta == XTexture.DRAW_BUFF)
                    {
                        if ((character.buffs.buff[CharBuffs.BUFF_AMPED_WEAPON].duration) > 0 ||
                            (character.buffs.buff[CharBuffs.BUFF_ELEM_WEAPON].duration > 0) ||
                            (character.buffs.buff[CharBuffs.BUFF_TAR_FIRE].duration > 0) ||
                            (character.buffs.buff[CharBuffs.BUFF_TAR_COLD].duration > 0) ||
                            (character.buffs.buff[CharBuffs.BUFF_TAR_POISON].duration > 0) ||
                            (character.buffs.buff[CharBuffs.BUFF_TAR_LIGHT].duration > 0) ||
                            (character.buffs.buff[CharBuffs.BUFF_TAR_DARK].duration > 0) ||
                            (character.update.parryFrame > 0)
                            )
                        {
                            shaderDraw = true;
                            StartWeapEffect(xTex, attached.weapIdx + 384, false);
                        }
                    }
                    // Drawn at half scale, like the body parts. weapFlip false uses DrawFlipped.
                    if (!attached.weapFlip)
                    {
                        xTex.DrawFlipped(attached.weapLoc, attached.weapIdx, new Vector2(1f, 1f) * scale * 0.5f, attached.weapRot, tintVal2, tintVal3, tintVal4, alpha);
                    }
                    else
                    {
                        xTex.Draw(attached.weapLoc, attached.weapIdx, new Vector2(1f, 1f) * scale * 0.5f, attached.weapRot, tintVal2, tintVal3, tintVal4, alpha, charDepth);
                    }
                    if (shaderDraw)
                    {
                        RestartCharacterEffect(true); 
                    }

                    for (int j = 0; j < 2; j++)
                    {
                        for (int k = 0; k < charClothesMap.charPhysics[CharClothesMap.TEX_WEAP].ropeSet.Length; k++)
                        {
                            if (charClothesMap.charPhysics[CharClothesMap.TEX_WEAP].ropeSet[k] != null)
                            {
                                CharPhysicsSetRope ropeSetCur = charClothesMap.charPhysics[CharClothesMap.TEX_WEAP].ropeSet[k];
                                if (ropeSetCur.active)
                                {
                                    if ((j == 0 && ropeSetCur.drawLayer == 1) || (j == 1 && ropeSetCur.drawLayer != 1))
                                    {
                                        ropeSetCur.Draw(new Vector2(0f, 0f), scale, xTex,
                                            new Color(tintVal2, tintVal3, tintVal4, alpha), false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the goalIdx-th weapon anchor subflag among the frame's character-sheet cells and
        /// returns its placement. sideMeta picks the plain or the side anchor meta. Returns an
        /// empty entry when there is no weapon sheet or no such anchor. It also returns an empty
        /// entry when the frame itself contains weapon-sheet parts, unless a consumable is held or
        /// ranged drawing is on.
        /// </summary>
        private AttachedWeapon GetAttachedWeaponValues(CharDef cDef, Frame frame, int face, float scale, Vector2 loc, float alpha, int goalIdx, bool sideMeta)
        {
            int weapIdx = -1;
            bool weapFlip = false;
            Vector2 weapLoc = new Vector2();
            float weapRot = 0f;
            int weapPartIdx = -1;
            XTexture xTex = charTexture.GetXTexture(cDef, character.GetPlayer(), MonsterCatalog.monsterDef[character.monsterIdx]);
            if (charTexture.GetEquipmentXTexture(32, character.GetPlayer(), MonsterCatalog.monsterDef[character.monsterIdx]) == null)
            {
                return new AttachedWeapon(-1);
            }
                                                                // 32 = weapon texture idx
            bool attachedOnly = false;
            for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
            {
                Part part = frame.part[partIdx];
                if (part.idx >= 384 && part.idx < 640)
                {
                    attachedOnly = true;
                }
            }
            if (consumableIdx > -1 || rangedDraw)
            {
                attachedOnly = false;
            }
            
            int pIdx = 0;
            for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
            {
                Part part = frame.part[partIdx];
                if (part.idx > -1 && part.idx < xTex.cell.Length)
                {
                    XSprite cell = xTex.cell[part.idx];
                    foreach (XSpriteSubFlag xSubFlag in cell.subFlags)
                    {
                        SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[xSubFlag.flagDefIdx];
                        if ((flagDef.meta == SubFlagDefCatalog.WEAPON && !sideMeta) 
                            || (flagDef.meta == SubFlagDefCatalog.WEAPON_SIDE && sideMeta))
                        {
                            weapPartIdx = partIdx;
                            // A flipped anchor and a flipped part cancel out. Either one alone
                            // flips the weapon.
                            if (xSubFlag.flip)
                            {
                                weapFlip = true;
                            }
                            weapIdx = xSubFlag.index0;
                            bool useFlip = false;
                            if (face == 1 && part.flip == 0 || face == 0 && part.flip == 1)
                            {
                                useFlip = true;
                            }
                            if (useFlip)
                            {
                                weapFlip = !weapFlip;
                            }
                            // The anchor's offset from the cell pivot is rotated by the part's
                            // draw rotation, with X mirrored when flipped and Y pointing up, then
                            // scaled by the part scale and halved. The result is subtracted from
                            // the part's screen position to give the weapon's screen position.
                            Vector2 dimVec = xSubFlag.vector - cell.origin;
                            weapLoc = (new Vector2((float)Math.Cos(part.drawRotation), (float)Math.Sin(part.drawRotation))
                                * dimVec.X * part.drawScale.X * (useFlip ? -1 : 1)
                                + new Vector2((float)Math.Cos(part.drawRotation + Trig.halfPI), (float)Math.Sin(part.drawRotation + Trig.halfPI))
                                * -dimVec.Y * part.drawScale.Y) * scale * 0.5f;
                            weapLoc = part.drawLoc * scale + loc - weapLoc;
                            // The anchor rotation is added for flipped parts and subtracted
                            // otherwise, so it turns the same way on screen in both facings.
                            if (useFlip)
                            {
                                weapRot = part.drawRotation + (xSubFlag.rotation);
                            }
                            else
                            {
                                weapRot = part.drawRotation - (xSubFlag.rotation);
                            }
                            // The counter advances for every matching anchor, so slot 0 gets the
                            // first and slot 1 the second. The subflag's options value becomes the
                            // draw layer.
                            if (weapIdx > -1 && pIdx == goalIdx)
                            {
                                if (attachedOnly)
                                {
                                    return new AttachedWeapon(-1);
                                }
                                return new AttachedWeapon(xSubFlag.options, weapIdx, weapFlip, weapLoc, weapRot, weapPartIdx, !attachedOnly);
                            }
                            pIdx += 1;
                        }
                    }
                }
            }
            return new AttachedWeapon(-1);
        }

        /// <summary>
        /// One random source shared by every instance. It is used only for the candle flicker.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Fills part.drawLoc, drawRotation and drawScale for every visible part, blended between
        /// this frame and frame next. For child parts it also blends the offsets to the parent. It
        /// finishes by letting the frame resolve children from their parents. An invalid next falls
        /// back to frame 0. An invalid animation or key leaves the blend at 0, which gives the
        /// current frame.
        /// </summary>
        public void UpdateLerpedSkeleton(Vector2 loc, float scale, Frame frame, CharDef cDef, int next, int face, int selAnim, int curKey, float curFrame, XTexture xTex)
        {
            float lerpVal = 0f;
            if (selAnim >= 0 && selAnim < cDef.animation.Count)
            {
                Animation anim = cDef.animation[selAnim];
                if (curKey >= 0 && curKey < anim.keyFrame.Count)
                {
                    KeyFrame keyFrame = anim.keyFrame[curKey];
                    // Clamped to 1 so late frames never overshoot. Without smoothLerp the same
                    // whole-frame snapping as in DrawCharacter applies. Example: duration 10 and
                    // curFrame 7 gives 0.7, then int(3.5) / 5 = 0.6.
                    lerpVal = (curFrame / keyFrame.duration);
                    if (lerpVal > 1)
                    {
                        lerpVal = 1;
                    }
                    if (!smoothLerp)
                    {
                        lerpVal = (int)(lerpVal * (keyFrame.duration)) / (float)(keyFrame.duration);
                        if (keyFrame.duration > 8)
                        {
                            lerpVal = (int)(lerpVal * (keyFrame.duration / 2f)) / (float)(keyFrame.duration / 2f);
                        }
                    }
                }
            }
            for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
            {
                Part part = frame.part[partIdx];
                if (part.idx > -1)
                {

                    Frame nextFrame = next < cDef.frame.Count && next > -1 ? cDef.frame[next] : cDef.frame[0];
                    if (Frame.CanLerp(frame, nextFrame, partIdx))
                    {

                        Part nextPart = nextFrame.part[partIdx];
                        Vector2 locA = part.location;
                        Vector2 locB = nextPart.location;

                        // Both rotations are brought into the range 0 to TWOPI before blending.
                        // The stored part rotations are rewritten too.
                        while (part.rotation > Trig.TWOPI)
                        {
                            part.rotation -= Trig.TWOPI;
                        }
                        while (part.rotation < 0)
                        {
                            part.rotation += Trig.TWOPI;
                        }
                        while (nextPart.rotation > Trig.TWOPI)
                        {
                            nextPart.rotation -= Trig.TWOPI;
                        }
                        while (nextPart.rotation < 0)
                        {
                            nextPart.rotation += Trig.TWOPI;
                        }

                        float rotA = part.rotation;
                        float rotB = nextPart.rotation;
                        // Left facing mirrors the angles and X positions around the origin, the
                        // same way DrawCharacter mirrors parts.
                        if (face == CharDraw.FACE_LEFT)
                        {
                            rotA = -rotA;
                            rotB = -rotB;
                            locA.X -= (part.location.X) * 2f;
                            locB.X -= (nextPart.location.X) * 2f;
                        }

                        part.drawLoc = Frame.LerpLoc(locA, locB, lerpVal);
                        part.drawRotation = Frame.LerpRotation(rotA, rotB, lerpVal);
                        part.drawScale = Frame.LerpScale(part.scaling, nextPart.scaling, lerpVal);

                        if (part.parent > -1)
                        {
                            Vector2 pLocA = part.parentLocOffset;
                            Vector2 pLocB = nextPart.parentLocOffset;
                            float parentRotationOffsetA = part.parentRotationOffset;
                            float parentRotationOffsetB = nextPart.parentRotationOffset;
                            if (face == CharDraw.FACE_LEFT)
                            {
                                parentRotationOffsetA = -parentRotationOffsetA;
                                parentRotationOffsetB = -parentRotationOffsetB;
                                pLocA.X -= (part.parentLocOffset.X) * 2f;
                                pLocB.X -= (nextPart.parentLocOffset.X) * 2f;
                            }

                            part.drawParentLocOffset = pLocA + ((pLocB - pLocA) * lerpVal);
                            // Blends the parent rotation offset the short way round. Example: 0.1
                            // to 6.2 gives a difference of 6.1, wrapped to about −0.18, so the
                            // part turns back through 0 instead of nearly a full turn.
                            float fixNum = parentRotationOffsetB - parentRotationOffsetA;
                            while (fixNum > Trig.PI)
                            {
                                fixNum -= Trig.TWOPI;
                            }
                            while (fixNum < -Trig.PI)
                            {
                                fixNum += Trig.TWOPI;
                            }
                            part.drawParentRotationOffset = parentRotationOffsetA + ((fixNum) * lerpVal);
                        }
                        else
                        {
                            // Root parts update the character's hit rects from their blended pose.
                            character.rects.SetRect(partIdx, part);
                        }
                    }
                    else
                    {
                        // Parts that cannot be blended take their stored pose, mirrored for left
                        // facing.
                        part.drawLoc = part.location;
                        part.drawRotation = part.rotation;
                        part.drawScale = part.scaling;
                        if (face == CharDraw.FACE_LEFT)
                        {
                            part.drawRotation = -part.drawRotation;
                            part.drawLoc.X -= (part.location.X) * 2f;
                        }
                    }
                    if (part.idx > -1 && part.idx < xTex.cell.Length)
                    {
                        foreach (XSpriteSubFlag xSubFlag in xTex.cell[part.idx].subFlags)
                        {
                            SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[xSubFlag.flagDefIdx];
                            // Cells tagged as ears are drawn at 92% scale. Only the first matching
                            // flag applies.
                            if (flagDef.name == "Face" && flagDef.itemList[xSubFlag.index0][0] == "Ears")
                            {
                                part.drawScale *= 0.92f;
                                break;
                            }
                        }
                    }
                }
            }
            frame.UpdateAllDrawChildren(this, loc, scale, xTex); 
        }
    }
}
