/*
 * Holds one game actor's state and wires up its helper objects, each built with a back-reference
 * to this instance. The constructor only builds the helpers and sets index fields to -1 and
 * multipliers to 1, leaving exists false. Init must run next: it binds the actor to a
 * MonsterCatalog entry, resets per-spawn fields, fills hp, stamina and poise from the monster's
 * maxima, and picks the starting state and animation from the definition type. Draw renders the
 * ground shadow, resets tint through SetTint, then draws the current key frame and, while buff 20
 * lasts, an overlay sprite. Links to other actors, such as grabAnchor and grabSatellite, are read
 * as slots in CharMgr.character, with -1 meaning none.
 */
using System;
using System.Collections.Generic;
using Bestiary.monsters;
using ProjectMage.Monsters;
using ProjectMage.character.def;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.map;
using Common;
using ProjectMage.hud;
using ProjectMage.particles;
using Chronicler.dialog;
using ProjectMage.config;
using Cyrira.character.def;
using Cyrira.character.draw;

namespace ProjectMage.character
{
    public class Character
    {
        /// <summary>
        /// Shared by every instance; in this class it is used only to jitter the green channel of
        /// the buff 18 tint in Draw.
        /// </summary>
        private static Rand Rand = new Rand();
        public CharAnim anim;
        public CharDraw draw;
        public CharUpdate update;
        public CharKeys keys;
        public CharUpdateAnim updateAnim;
        public CharMovement movement;
        public CharScript script;
        public CharStats stats;
        public CharVox vox;
        public CharLeap leap;
        public CharTrigs trigs;
        public ai.CharAI charAI;
        public CharRects rects;
        public buffs.CharBuffs buffs;
        public CharWarp warp;
        public CharLadder ladder;
        public CharDeath death;
        public CharZipline zipline;

        /// <summary>
        /// Slot in PlayerMgr.player, or -1 for a non-player; IsPlayer, IsLocalPlayer,
        /// IsRemotePlayer and GetPlayer all key off it.
        /// </summary>
        public int playerIdx;
        public int playerSaveIdx;
        public int upTier;
        /// <summary>
        /// Set true only by an Init that finds its monster; an Init with an unknown monster name
        /// leaves it as it was.
        /// </summary>
        public bool exists;
        public string flag;
        public List<string> drops;
        public int lockIdx;

        public int ID;
        public bool removeIfNotVis;
        public const int FACE_LEFT = 0;
        public const int FACE_RIGHT = 1;
        /// <summary>
        /// Holds FACE_LEFT or FACE_RIGHT; Draw passes 1 - face to DrawCharacter, and DrawChameleon
        /// flips its sprite when face is 1.
        /// </summary>
        public int face;
        public float hp;
        public float stamina;
        public float poise;
        public float staminaBurst;
        public float rage;
        public float rageRecharge;
        public float mp;
        public int chargeIdx;
        public int chargeLootIdx;
        public bool bestiaryChar;
        public float depth = 0;

        public Vector2 loc;
        public Vector2 traj;
        public int platform;

        public Vector2 hoverTarg;
        public Vector2 hoverTraj;

        public const int STATE_GROUNDED = 0;
        public const int STATE_AIRBORNE = 1;
        public const int STATE_HOVER = 2;
        public const int STATE_LEAPING = 3;
        public const int STATE_LADDER = 4;
        public const int STATE_ZIPLINE = 5;
        /// <summary>
        /// Launched into the air: the airborne state, under the name the prompt code uses.
        /// </summary>
        public const int STATE_FLY = STATE_AIRBORNE;
        /// <summary>
        /// Holds one of the STATE_ constants; DrawShadow draws only while it is STATE_GROUNDED.
        /// </summary>
        public int state = STATE_GROUNDED;

        public bool floating;
        public bool ethereal;
        public float chargeVal;
        public bool noFiendlyCol;
        public float etherealFrame;

        public bool foreGrab;
        public int grabAnchor;
        public int grabSatellite;
        public int lastGrabAnchor;
        public bool grabFlip;
        public float grabDist;
        public bool grabLockImAnchor;

        public int grabbingExe;
        public int grabbedByExe;

        public bool canAccelerate;
        public float accelerateFrame;

        public int pickupIdx;
        /// <summary>
        /// Slot in MonsterCatalog.monsterDef, or -1 before a successful Init; both Draw overloads
        /// index with it unchecked, so drawing requires that Init succeeded.
        /// </summary>
        public int monsterIdx = -1;
        /// <summary>
        /// Read and consumed by SetTint: a positive value becomes the tint strength for one draw
        /// and is then zeroed.
        /// </summary>
        public float hitFrame = 0f;
        /// <summary>
        /// Values above 1 fade the shadow and, for non-players, drive the dark tint in SetTint and
        /// the buff 18 threshold in Draw.
        /// </summary>
        public float dyingFrame;
        /// <summary>
        /// SetTint ramps its tint up as this goes from 0 to 1 and back down from 1 to 2.
        /// </summary>
        public float reviveFrame;
        public float poiseAtkFac;
        public float dmgFac;
        public float staminaFac;
        public int zipPairIdx;
        public int npcIdx;
        public int mageIdx;
        public bool boss;
        public float procFac;
        public bool altProc;
        public float bossSpawn;
        public float invispawnInFrame;
        public int mapIdx;
        public int minionParentIdx;
        public int parentMonsterIdx;
        public int lastHitBy;
        public bool canConsume;

        public bool localPlayerHit;
        public DateTime lastLocalHit;
        public DateTime lastLocalActivate;
        public DateTime lastRemoteHit;
        public Vector2 networkLocDelta;
        public DateTime lastNetworkUpdate;
        public bool ignoreNetworkUpdatesUntilIdle;
        /// <summary>
        /// Incremented on each Init that finds its monster; as a byte it wraps from 255 back to 0.
        /// </summary>
        public byte iteration;
        public int lastNetworkAnim;
        public bool warpDieAnimOverride;

        /// <summary>
        /// Gates the console log line written by Init.
        /// </summary>
        bool verbose = false;

        /// <summary>
        /// Each helper gets a back-reference to this instance; the ID is fixed here, and later
        /// spawns go through Init.
        /// </summary>
        public Character(int ID)
        {
            this.ID = ID;
            draw = new CharDraw(this);
            update = new CharUpdate(this);
            anim = new CharAnim(this);
            keys = new CharKeys(this);
            updateAnim = new CharUpdateAnim(this);
            movement = new CharMovement(this);
            this.script = new CharScript(this);
            stats = new CharStats(this);
            vox = new CharVox(this);
            leap = new CharLeap(this);
            this.trigs = new CharTrigs(this);
            charAI = new ai.CharAI(this);
            rects = new CharRects(this);
            buffs = new buffs.CharBuffs(this);
            warp = new CharWarp(this);
            ladder = new CharLadder(this);
            death = new CharDeath(this);
            zipline = new CharZipline(this);

            draw.showClothes = true;
            poiseAtkFac = 1;
            dmgFac = 1;
            staminaFac = 1;
            depth = 0;
            reviveFrame = 0;
            dyingFrame = 0;
            monsterIdx = -1;
            playerIdx = -1;
            playerSaveIdx = -1;
            npcIdx = -1;
            warpDieAnimOverride = false;

            exists = false;
        }

        /// <summary>
        /// On an unknown monster name this returns after setting only loc, traj and monsterIdx
        /// (-1), leaving exists and every other field as they were.
        /// </summary>
        public void Init( Vector2 loc, int face, string monster, int playerIdx = -1 )
        {
            this.loc = loc;
            this.traj = new Vector2();

            monsterIdx = MonsterCatalog.GetMonsterIdx(monster);
            if (monsterIdx < 0)
            {
                return;
            }
            if (verbose == true)
            {
                GameConsole.WriteLine("Adding character [" + ID + "]: " + monster, true);
            }

            this.update.grappleMomentum = 0;
            this.update.grappleFreezeFrame = 0;
            this.update.grappleTargIdx = -1;

            invispawnInFrame = 0;

            removeIfNotVis = false;
            mapIdx = -1;

            rage = 0;

            flag = null;
            drops = null;

            // When the monster name also names an NPC, that NPC's dialog is reset on each spawn.
            npcIdx = DialogMgr.GetNPCIdx(monster);
            if (npcIdx > -1)
            {
                DialogMgr.npcDialog[npcIdx].Reset();
            }
            // Reset to 0 here and raised later from GameMonster flags: 2 for canGrappleAtk, then 5
            // for treeHeart, so treeHeart wins when both are set.
            update.grappleThresh = 0;
            depth = 0;

            warpDieAnimOverride = false;

            exists = true;
            this.face = face;
            this.playerIdx = playerIdx;

            ethereal = false;
            floating = false;

            grabLockImAnchor = false;

            foreGrab = false;
            this.grabAnchor = -1;
            this.grabSatellite = -1;
            pickupIdx = -1;
            grabDist = 0;
            grabFlip = false;
            canConsume = false;

            this.draw.invis = 0;
            this.draw.aiming = false;
            this.death.hasLoot = true;
            this.death.glowingDeath = false;
            this.boss = false;
            parentMonsterIdx = -1;

            this.buffs.Reset();

            lastHitBy = -1;
            zipPairIdx = -1;
            zipline.active = false;
            lockIdx = -1;

            // Seed the last-grounded location and height with the spawn point, so they hold a
            // value before the actor first touches ground.
            update.lastGroundedLoc = loc;
            this.script.hitStunFrame = 0;
            this.script.juggleFrame = 0;
            update.lastGroundedY = loc.Y;
            update.parryFrame = 0;
            update.staggerFrame = 0;
            update.parryCooldown = 0;

            grabbingExe = -1;
            grabbedByExe = -1;

            bossSpawn = 0;

            upTier = 0;

            warp.active = false;

            mageIdx = -1;
            // For a player, seed the XP ground vector from the spawn point as well.
            if (playerIdx > -1)
            {
                GetPlayer().stats.lastXPGroundVec = loc;
            }


            // Reset on every Init as well as in the constructor, so values left over from an
            // earlier Init of this instance do not carry over.
            this.poiseAtkFac = 1;
            this.dmgFac = 1;
            this.staminaFac = 1;

            minionParentIdx = -1;

            MonsterDef mDef = MonsterCatalog.monsterDef[this.monsterIdx];

            GameMonster gMon = mDef.gameMonster;

            keys.Clear();

            // Definition type 0 disables the AI; any other type activates it.
            if (mDef.type != 0)
            {
                this.charAI.Activate();
            }
            else
            {
                this.charAI.active = false;
            }

            rects.Init();

            hitFrame = 0;
            dyingFrame = 0;
            reviveFrame = 0;

            // Pools start full, taken from the GameMonster getters with this instance passed in.
            this.hp = gMon.GetMaxHP( this );
            this.stamina = gMon.GetMaxStamina(this);
            this.poise = gMon.GetMaxPoise(this);
            hoverTraj = new Vector2();
            hoverTarg = this.loc;
            death.hasHaze = gMon.hazeBurnt;
            if (gMon.canGrappleAtk == true)
            {
                update.grappleThresh = 2;
            }
            if (gMon.treeHeart == true)
            {
                update.grappleThresh = 5;
            }
            // Extra setup by definition type; only types 1 and 0 have any.
            switch( mDef.type )
            {
                case 1:
                    // A non-empty string in monster field 44 names a parent monster; GetMonsterIdx
                    // gives -1 when that name is not in the catalog.
                    if (mDef.monsterField[44].strData != "")
                    {
                        parentMonsterIdx = MonsterCatalog.GetMonsterIdx(mDef.monsterField[44].strData);
                    }
                    // Finds every definition named "big" plus this one's name (for a monster
                    // "slime", the entry "bigslime") and resolves and loads its texture if its
                    // index is still negative.
                    if (gMon.dieTierBig == true)
                    {
                        for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
                        {
                            if (MonsterCatalog.monsterDef[i].name == "big" + mDef.name)
                            {
                                MonsterDef mDefBig = MonsterCatalog.monsterDef[i];
                                if (mDefBig.texIdx < 0)
                                {
                                    mDefBig.texIdx = Textures.GetTextureIdx(mDefBig.texture);
                                    if (mDefBig.texIdx > -1)
                                    {
                                        Textures.tex[mDefBig.texIdx].IsLoaded();
                                    }
                                }
                            }
                        }
                    }
                    // Marks as not existing every live character whose monster has a maskIdx, then
                    // spawns "maskface1" to "maskface4" at this location facing 0, flagging each
                    // successful spawn as boss.
                    if (gMon.maskArms == true)
                    {
                        GameSessionMgr.gameSession.mapMgr.arenas.GetArenaCharIsInIdx(this);
                        for (int i = 0; i < CharMgr.character.Length; i++)
                        {
                            if (CharMgr.character[i].exists == true &&
                            MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx].
                            gameMonster.maskIdx > -1)
                            {
                                CharMgr.character[i].exists = false;
                            }
                        }
                        for (int g = 0; g < 4; g++)
                        {
                            int idx = CharMgr.AddCharacter(this.loc,
                            0, "maskface" + (g + 1).ToString());
                            if (idx > -1)
                            {
                                CharMgr.character[idx].boss = true;
                            }
                        }
                    }
                    break;
                case 0:
                    // With flag 1 set and an NPC entry present, marks that NPC's dialog hazeburnt.
                    if (mDef.flags.Contains(1) == true)
                    {
                        if (npcIdx > -1)
                        {
                            DialogMgr.npcDialog[npcIdx].hazeburnt = true;
                        }
                    }
                    break;

            }
            // Grounded is the default; the switch below picks the starting animation and, for
            // hover cases, changes the state.
            state = STATE_GROUNDED;

            switch( mDef.type )
            {
                case 3:
                case 7:
                    anim.SetAnim("switch", true, true);
                    break;
                case 5:
                    anim.SetAnim("material", true, true);
                    break;
                case 2:
                    anim.SetAnim("chest", true, true);
                    break;
                case 4:
                    anim.SetAnim("trap", true, true);
                    break;
                case 6:
                    state = STATE_GROUNDED;
                    anim.SetAnim("idle", true, true);

                    if (mDef.flags.Contains(5) == true)
                    {
                        // Spawns a "messiah" facing the opposite way, drops it to the ground under
                        // this location in the "treed" animation, and links the pair: the gift's
                        // grabAnchor gets this ID and this grabSatellite gets the gift's slot.
                        int giftIdx = CharMgr.AddCharacter(this.loc, 1 - this.face,
                            "messiah");
                        if (giftIdx > -1)
                        {
                            CharMgr.character[ giftIdx].loc.Y = CharCols.GetGround(this.loc);
                            CharMgr.character[giftIdx].anim.SetAnim("treed", true, true);
                            CharMgr.character[giftIdx].grabAnchor = this.ID;
                            this.grabSatellite = giftIdx;
                        }
                    }
                    break;
                default:
                    // Checked in order: a maskIdx means hover with "closed"; otherwise maskArms
                    // means "inactive" on the ground; otherwise the hover flag means hover with
                    // "ghostspawn" or "hover"; otherwise grounded with "chest" for mimics, "heart"
                    // for tree hearts, or "idle".
                    if (gMon.maskIdx > -1)
                    {
                        state = STATE_HOVER;
                        anim.SetAnim("closed", true, true);
                    }
                    else if (gMon.maskArms == true)
                    {
                        anim.SetAnim("inactive", true, true);
                    }
                    else if (gMon.hover == true)
                    {
                        state = STATE_HOVER;
                        if (gMon.treeGhost == true)
                        {
                            anim.SetAnim("ghostspawn", true, true);
                        }
                        else
                        {
                            anim.SetAnim("hover", true, true);
                        }
                    }
                    else
                    {
                        state = STATE_GROUNDED;
                        if (gMon.mimic == true)
                        {
                            anim.SetAnim("chest", true, true);
                        }
                        else if (gMon.treeHeart == true)
                        {
                            anim.SetAnim("heart", true, true);
                        }
                        else
                        {
                            anim.SetAnim("idle", true, true);
                        }
                    }
                    break;
            }

            localPlayerHit = false;
            // A default DateTime is DateTime.MinValue, so no local hit counts as recent right
            // after a spawn, while the network update clock starts now.
            lastLocalHit = new DateTime();
            networkLocDelta = new Vector2();
            lastNetworkUpdate = DateTime.Now;
            ignoreNetworkUpdatesUntilIdle = false;
            ++iteration;

        }

        /// <summary>
        /// Shadow comes first, and with direct false, so prism monsters get no shadow here. SetTint
        /// must run before the inner Draw, because that method may override the tint for buffs 17,
        /// 18 and 20.
        /// </summary>
        public void Draw( int dpth = 0 )
        {
            MonsterDef mDef = MonsterCatalog.monsterDef[this.monsterIdx];
            DrawShadow(mDef, false);
            SetTint();

            // Latch the physics-draw flag: the previous value moves to pUpdatePhysicsDraw, the
            // animation's flag is copied in, and then it is cleared so it holds for only one draw.
            this.draw.pUpdatePhysicsDraw = this.draw.updatePhysicsDraw;
            this.draw.updatePhysicsDraw = this.anim.updateAnimPhysicsDraw;
            if (this.anim.updateAnimPhysicsDraw == true)
            {
                this.anim.updateAnimPhysicsDraw = false;
            }

            // Screen location and scale both come from the same depth layer dpth.
            Vector2 drawLoc = ScrollManager.GetScreenLoc(loc, dpth);
            float scale = ScrollManager.cannedDepth[dpth];
            Draw(drawLoc, scale);
        }

        /// <summary>
        /// True only when this actor is anchored to a character that is a player.
        /// </summary>
        public bool IsGrabSatelliteOfPlayer()
        {
            if (grabAnchor > -1 && CharMgr.character[grabAnchor].playerIdx > -1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks the anchor first and looks at the satellite only when there is no anchor; true if
        /// that partner has foreGrab set.
        /// </summary>
        public bool IsGrabSatelliteOfForeMonster()
        {
            if (grabAnchor > -1)
            {
                if (CharMgr.character[grabAnchor].foreGrab == true)
                {
                    return true;
                }
            }
            else if (grabSatellite > -1)
            {
                if (CharMgr.character[grabSatellite].foreGrab == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the CharDef through the monster's defIdx and takes the animation at anim.anim.
        /// A negative key is clamped to 0 and written back; a negative frameRef is clamped only
        /// locally.
        /// </summary>
        public void Draw(Vector2 loc, float scale)
        {
            MonsterDef mDef = MonsterCatalog.monsterDef[monsterIdx];
            CharDef cDef = CharDefMgr.charDefList[mDef.gameMonster.defIdx];
            Animation anim = cDef.animation[ this.anim.anim ];
            if (this.anim.key < 0)
            {
                this.anim.key = 0;
            }
            int frameRef = anim.keyFrame[ this.anim.key].frameRef;
            if (frameRef < 0)
            {
                frameRef = 0;
            }
            float opacity = 1f;

            // Fade factor: equal to the duration while it is under 1, to max minus the duration
            // within 1 of max, and 1 otherwise. For example, with max 10, a duration of 0.4 gives
            // 0.4, 9.5 gives 0.5 and 5 gives 1. Buff 20 takes precedence over 17 when both run.
            if (buffs.buff[17].duration > 0 ||
                buffs.buff[20].duration > 0)
            {
                float f = 1;
                float frame = buffs.buff[17].duration;
                float max = buffs.buff[17].maxDuration;
                if (buffs.buff[20].duration > 0)
                {
                    frame = buffs.buff[20].duration;
                    max = buffs.buff[20].maxDuration;
                }
                if (frame < 1)
                {
                    f = frame;
                }
                else if (frame > max - 1)
                {
                    f = max - frame;
                }
                this.draw.tintDrawMode = true;
                this.draw.tintVal = 0;
                this.draw.tintThresh = f;
            }
            // Runs after the block above, so buff 18 overrides its tint. When dying, the threshold
            // is min((dyingFrame - 1) * 0.35, 1.1); for example, a dyingFrame of 3 gives 0.7.
            if (buffs.buff[18].duration > 0)
            {
                this.draw.tintDrawMode = true;
                this.draw.tintVal = 0.5f;
                this.draw.tintR = 0;
                this.draw.tintG = Rand.GetRandomFloat(0.5f, 0.6f);
                this.draw.tintB = 1;
                this.draw.tintThresh = 0;
                if (this.dyingFrame > 0)
                {
                    float frame = this.dyingFrame - 1;
                    this.draw.tintThresh = Math.Min(frame * 0.35f, 1.1f);
                }
            }

            // A lerp key frame also passes the next key's frameRef, wrapping to key 0 after the
            // last key; other frames pass -1.
            if (anim.keyFrame[this.anim.key].lerp == true)
            {
                int lerpKey = this.anim.key + 1;
                if (lerpKey >= anim.keyFrame.Count)
                {
                    lerpKey = 0;
                }
                this.draw.DrawCharacter(loc, scale, 1 - this.face, frameRef, opacity, cDef,
                    false, anim.keyFrame[lerpKey].frameRef, this.anim.anim, this.anim.key,
                    this.anim.frame);
            }
            else
            {
                this.draw.DrawCharacter(loc, scale, 1 - this.face, frameRef, opacity, cDef,
                    false, -1, this.anim.anim, this.anim.key, this.anim.frame);
            }
            // The overlay is drawn after the character, so it appears on top.
            if (buffs.buff[20].duration > 0)
            {
                this.DrawChameleon();
            }
        }
        /// <summary>
        /// Uses the same fade factor as Draw and returns when it is not positive. The "smashables"
        /// texture index is cached in smashMgr.texIdx on first use; nothing is drawn while it stays
        /// negative.
        /// </summary>
        private void DrawChameleon()
        {
            float frame = buffs.buff[20].duration;
            float max = buffs.buff[20].maxDuration;
            float f = 1;
            if ( frame < 1)
            {
                f = frame;
            }
            else if (frame > max - 1)
            {
                f = max - frame;
            }
            if (f <= 0)
            {
                return;
            }
            Vector2 targ = this.draw.drawCenter;
            int cellIdx = buffs.chameleonImg;
            float scale = 0.8f;
            float rot = 0;
            
            if (GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx == -1)
            {
                GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx = Textures.GetTextureIdxOrNegative("smashables");
            }

            if (GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx > -1)
            {
                Rectangle packedCell = Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].cell[cellIdx].srcRect;
                Vector2 rotOrig = Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].cell[cellIdx].origin;
                float yDif = packedCell.Bottom - rotOrig.Y;
                // Placed at the midpoint of loc and drawCenter, shifted down by 40 minus the
                // cell's origin-to-bottom distance; for a cell bottom of 100 and an origin Y of
                // 70, that distance is 30 and the shift is 10.
                Vector2 drawLoc = ScrollManager.GetScreenLoc((this.loc + targ) / 2 + new Vector2(0, 40 - yDif), 0);
                // Facing 1 uses the flipped draw; the other branch also passes a 0.65005 layer
                // value.
                if (this.face == 1)
                {
                    Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].DrawFlipped(drawLoc,
                        cellIdx, new Vector2(1, 1) * ScrollManager.cannedDepth[0], rot, scale, scale, scale, f);
                }
                else
                {
                    Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].Draw(drawLoc,
                        cellIdx, new Vector2(1, 1) * ScrollManager.cannedDepth[0], rot, scale, scale, scale, f, 0.65005f);
                }
            }
        }
        /// <summary>
        /// Returns early for non-grounded actors, for types 5, 4 and 3, for type 6 with flag 5 or
        /// fliesAway, and for element 31 while in the "treed" animation.
        /// </summary>
        public void DrawShadow(MonsterDef mDef, bool direct)
        {
            if (state != STATE_GROUNDED)
            {
                return;
            }
            if (mDef.type == 5 ||
                mDef.type == 4 ||
                mDef.type == 3
                )
            {
                return;
            }
            if (mDef.type == 6)
            {
                if (mDef.flags.Contains(5) == true)
                {
                    return;
                }
                else if (mDef.gameMonster.fliesAway == true)
                {
                    return;
                }
            }
            if (mDef.gameMonster.monsterElem == 31)
            {
                if (this.anim.animName == "treed")
                {
                    return;
                }
            }

            float shadowWidth = 0.3f;
            // Width grows with rotation: 0.3 plus 0.3 times the absolute rotation.
            shadowWidth += Math.Abs( this.update.shadowRotation ) * 0.3f;
            
            float shadowOpac = 0.5f;
            float dyingFrame = this.dyingFrame;
            if (playerIdx > -1)
            {
                dyingFrame = 0;
            }
            // Non-players lose 0.5 opacity per dying frame past 1: 1.5 gives 0.25, and 2 or more
            // gives 0, so nothing is drawn.
            if (dyingFrame > 1)
            {
                shadowOpac -= (dyingFrame - 1) * 0.5f;
            }
            if (warp.active == true)
            {
                shadowOpac *= 1 - warp.GetWarpAlpha();
            }

            if (this.buffs.buff[20].duration > 0)
            {
                float frame = this.buffs.buff[20].duration;
                float max = this.buffs.buff[20].maxDuration;
                float f = 1;
                if (frame < 1)
                {
                    f = frame;
                }
                else if (frame > max - 1)
                {
                    f = max - frame;
                }
                // A fully faded-in buff 20 (f equal to 1) hides the shadow entirely.
                shadowOpac *= 1 - f;
            }

            float r = 0, g = 0, b = 0;

            if (this.buffs.buff[18].duration > 0)
            {
                b = 1;
                g = 1;
            }

            float scale = 1;

            int texIdx = ParticleManager.spritesTexIdx;
            int cellIdx = 0;
            // Prism monsters get a white shadow at 0.7 scale, and only through a direct call.
            if (mDef.gameMonster.prism == true)
            {
                if (direct == false)
                {
                    return;
                }
                r = 1;
                g = 1;
                b = 1;
                scale *= 0.7f;
            }

            // Drawn from cell 0 of the particle sprite sheet, sized by depth times the
            // definition's shadowWidth times (1, width) times 0.008.
            if (shadowOpac > 0)
            {
                Textures.tex[texIdx].Draw(ScrollManager.GetScreenLoc(loc, 0),
                    cellIdx, ScrollManager.cannedDepth[0] * mDef.shadowWidth *
                    new Vector2(1, shadowWidth) * 0.008f * scale, this.update.shadowRotation, r, g, b,
                    shadowOpac, 0.65005f);
            }
        }

        /// <summary>
        /// Clears the tint every draw, then applies at most one effect, in priority order: hit,
        /// revive, dying.
        /// </summary>
        private void SetTint()
        {
            draw.tintR = 0;
            draw.tintG = 0;
            draw.tintB = 0;
            draw.tintVal = 0;
            draw.tintThresh = 0;
            // The hit flash lasts one draw because hitFrame is zeroed here: red for players, grey
            // 0.7 for others.
            if (this.hitFrame > 0)
            {
                if (this.playerIdx > -1)
                {
                    draw.tintR = 1.0f;
                    draw.tintVal = this.hitFrame;
                    this.hitFrame = 0;
                }
                else
                {
                    draw.tintR = 0.7f;
                    draw.tintG = 0.7f;
                    draw.tintB = 0.7f;
                    draw.tintVal = this.hitFrame;
                    this.hitFrame = 0;
                }
            }
            else if (this.reviveFrame > 0)
            {
                draw.tintR = 1;
                draw.tintG = 1;
                draw.tintB = 0.9f;
                // The tint peaks at 1 when reviveFrame is 1; for example, 0.5 and 1.5 both give
                // 0.5.
                draw.tintVal = (this.reviveFrame > 1) ?
                    2 - this.reviveFrame : this.reviveFrame;
                draw.tintThresh = 0;
            }
            else if (this.dyingFrame >= 1)
            {
                // Players keep the neutral tint while dying.
                if (this.playerIdx > -1)
                {
                    return;
                }
                draw.tintR = 0;
                draw.tintG = 0;
                draw.tintB = 0;
                // For example, a dyingFrame of 1.5 gives a tint value of 0.75 and a threshold of
                // 0.175; both are capped at 1.1.
                draw.tintVal = Math.Min((this.dyingFrame - 1) * 1.5f, 1.1f);
                draw.tintThresh = Math.Min((this.dyingFrame - 1) * 0.35f, 1.1f);
            }
        }

        /// <summary>
        /// Returns null for non-players.
        /// </summary>
        public ProjectMage.player.Player GetPlayer()
        {
            if (this.playerIdx > -1)
            {
                return player.PlayerMgr.player[this.playerIdx];
            }
            return null;
        }

        public bool IsPlayer()
        {
            if (playerIdx >= 0)
            {
                return true;
            }
            return false;
        }
        public bool IsLocalPlayer()
        {
            if (IsPlayer() == true)
            {
                return player.PlayerMgr.player[playerIdx].isLocal;
            }
            return false;
        }
        public bool IsRemotePlayer()
        {
            if (IsPlayer() == true)
            {
                return !player.PlayerMgr.player[playerIdx].isLocal;
            }
            return false;
        }
        /// <summary>
        /// Uses mageIdx &gt;= 0; AsMage below uses the equivalent &gt; -1 test and returns null
        /// otherwise.
        /// </summary>
        public bool IsMage()
        {
            if (mageIdx >= 0)
            {
                return true;
            }
            return false;
        }
        public bool IsMageOrBoss()
        {
            if (mageIdx >= 0)
            {
                return true;
            }
            else if (boss == true)
            {
                return true;
            }
            return false;
        }
        public gamestate.mage.Mage AsMage()
        {
            if (mageIdx > -1)
            {
                return GameSessionMgr.gameSession.mageMgr.mage[mageIdx];
            }
            return null;
        }
    }
}
