/*
 * Runs one boss arena: a map rectangle plus a list of indices into CharMgr.character for the
 * bosses inside it. Activate widens the camera bounds to take in both the current view and the
 * rectangle. Each Update then eases those bounds back to the rectangle, keeps bosses inside it,
 * counts players, and releases the arena when players leave or no boss remains. While the arena is
 * active, GetGZoom frames the local players and bosses, and UpdateBounds shifts the scroll so the
 * camera stays within the eased bounds. Update also runs two special cases: it evens out HP
 * between paired symbiote bosses, and it manages the mask-and-arms boss group.
 */
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;
using System;
using System.Collections.Generic;
using System.Linq;
using ProjectMage.character.ai;

namespace ProjectMage.map.arena
{
    /// <summary>
    /// MapArenas creates and owns these, using each arena's list position as its ID and as the
    /// value compared against GetArenaCharIsInIdx.
    /// </summary>
    public class MapArena
    {
        /// <summary>
        /// Null means the arena has no boss, so HasBoss is false. Update also sets it to null once
        /// no listed character is still an existing boss, and MapArenas treats that as the arena
        /// being finished.
        /// </summary>
        public List<int> boss;
        /// <summary>
        /// Filled in the constructor from the bosses' own flags. When the arena finishes,
        /// MapArenas.Update has the host set each of these flags on the players.
        /// </summary>
        public List<string> bossFlags;
        /// <summary>
        /// Recomputed in every Update: true only while boss is non-null and at least one player
        /// stands inside rect.
        /// </summary>
        public bool playersInActiveArena;
        /// <summary>
        /// transTL and transBR are the camera limits that UpdateBounds enforces. origTL and origBR
        /// record where those limits started at activation, and Update eases from them toward rect.
        /// </summary>
        public Vector2 transTL, transBR, origTL, origBR;
        /// <summary>
        /// Activate resets this. Update sets it once any existing boss has a negative mageIdx, and
        /// MapArenas then shows a message and creates mages.
        /// </summary>
        public bool canVanquish;
        private int ID;
        public Rectangle rect;
        /// <summary>
        /// Grows by 0.35 per unit of frameTime. Values below 1 drive the bounds easing, and values
        /// above 3 allow the mask-arms charge to run.
        /// </summary>
        private float transFrame;
        private static Rand Rand = new Rand();

        /// <summary>
        /// A null boss list is accepted and leaves bossFlags empty.
        /// </summary>
        public MapArena(int ID, Rectangle rect, List<int> boss)
        {
            this.ID = ID;
            this.rect = rect;
            this.boss = boss;
            bossFlags = new List<string>();
            if (boss != null)
            {
                foreach (int b in boss)
                {
                    Character c = CharMgr.character[b];
                    if (c.flag != null)
                    {
                        // The flag moves from the character to the arena, and the character's own
                        // flag is cleared, so bossFlags is the only place the flag remains.
                        bossFlags.Add(c.flag);
                        c.flag = null;
                    }
                }
            }
        }

        /// <summary>
        /// Example: if rect spans X 1000 to 2000 and the view spans X 800 to 1800, transTL.X
        /// becomes 800 and transBR.X becomes 2000, so the camera is not clamped the moment the
        /// fight starts.
        /// </summary>
        public void Activate()
        {
            transTL = new Vector2(rect.Left, rect.Top);
            transBR = new Vector2(rect.Right, rect.Bottom);
            // Converts the screen's corners into world coordinates so they can be compared with
            // rect.
            var tl = ScrollManager.GetRealLoc(Vector2.Zero);
            var br = ScrollManager.GetRealLoc(ScrollManager.screenSize);
            if (tl.X < transTL.X)
            {
                transTL.X = tl.X;
            }
            if (tl.Y < transTL.Y)
            {
                transTL.Y = tl.Y;
            }
            if (br.X > transBR.X)
            {
                transBR.X = br.X;
            }
            if (br.Y > transBR.Y)
            {
                transBR.Y = br.Y;
            }
            // Snapshots the widened bounds so Update can ease away from them starting at
            // transFrame 0.
            origTL = transTL;
            origBR = transBR;
            transFrame = 0;
            canVanquish = false;
            bool maskArmMode = false;
            // This loop expects boss to be non-null. If any boss is a mask-arms monster, the list
            // is rebuilt before the fight starts.
            for (int i = 0; i < boss.Count; i++)
            {
                var c = CharMgr.character[boss[i]];
                var mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                if (mDef.gameMonster.maskArms)
                {
                    maskArmMode = true;
                }
            }
            if (maskArmMode)
            {
                RepairMaskArms();
            }
            PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(4).Activate();
            GameSessionMgr.gameSession.bossSplash.Init(this.ID);
        }

        public bool IsInRect(Vector2 loc)
        {
            return rect.Contains(loc);
        }

        /// <summary>
        /// Only X is adjusted. When the camera's left reference point is left of transTL (negative
        /// difference) or its right reference point is past transBR (positive difference), the
        /// scroll moves back by that world distance divided by cannedDepth[0]. camMgr.scroll is
        /// then set to the same value.
        /// </summary>
        public void UpdateBounds(Vector2 pScroll, CamMgr camMgr)
        {
            Vector2 tlDif = GetCamTLDif(camMgr);
            Vector2 brDif = GetCamBRDif(camMgr);
            pScroll = ScrollManager.scroll;
            if (tlDif.X < 0)
            {
                ScrollManager.scroll.X -= tlDif.X / ScrollManager.cannedDepth[0];
                camMgr.scroll.X = ScrollManager.scroll.X;
            }
            if (brDif.X > 0)
            {
                ScrollManager.scroll.X -= brDif.X / ScrollManager.cannedDepth[0];
                camMgr.scroll.X = ScrollManager.scroll.X;
            }
        }

        public bool HasBoss()
        {
            return boss != null;
        }

        /// <summary>
        /// X and Y of the result are the centre of a box enclosing the framed players and bosses. Z
        /// is a zoom value that gets more negative as the box grows, down to a floor.
        /// </summary>
        public Vector3 GetGZoom(CamMgr camMgr)
        {
            var focusPoint = new Vector3();
            var topLeft = new Vector2();
            var botRight = new Vector2();
            bool pointInit = true;
            bool player0Alive = true;
            bool player1Alive = true;
            // In local co-op, a player who is dying is left out only when the other player is not
            // dying. If both are dying, or both are alive, both are framed.
            if (PlayerMgr.IsLocalCoopMode())
            {
                var c0 = PlayerMgr.GetMainPlayer().GetCharacter();
                var c1 = PlayerMgr.GetLocalCoopPlayer().GetCharacter();
                if (c0 != null && c1 != null)
                {
                    if (c0.dyingFrame <= 0 && c1.dyingFrame > 0)
                    {
                        player1Alive = false;
                    }
                    else if (c0.dyingFrame > 0 && c1.dyingFrame <= 0)
                    {
                        player0Alive = false;
                    }
                }
            }
            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                Player p = PlayerMgr.player[i];
                if (p.active && p.isLocal)
                {
                    // The main player is gated by player0Alive. Every other local player is gated
                    // by player1Alive.
                    if (i == GameSessionMgr.gameSession.mainPlayerIdx && player0Alive ||
                        !(i == GameSessionMgr.gameSession.mainPlayerIdx) && player1Alive)
                    {
                        Character c = p.GetCharacter();
                        // A player is framed only when the arena they stand in, among arenas that
                        // have a boss list, is this arena.
                        var activeArenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaCharIsInIdx(c);
                        if (activeArenaIdx == ID)
                        {
                            // The first framed point seeds the box. A player's top is taken as 100
                            // units above their location.
                            if (pointInit)
                            {
                                topLeft.X = c.loc.X;
                                topLeft.Y = c.loc.Y - 100;
                                botRight.X = c.loc.X;
                                botRight.Y = c.loc.Y;
                                pointInit = false;
                            }
                            else
                            {
                                if (c.loc.X < topLeft.X)
                                {
                                    topLeft.X = c.loc.X;
                                }
                                if (c.loc.Y - 100 < topLeft.Y)
                                {
                                    topLeft.Y = c.loc.Y - 100;
                                }
                                if (c.loc.X > botRight.X)
                                {
                                    botRight.X = c.loc.X;
                                }
                                if (c.loc.Y > botRight.Y)
                                {
                                    botRight.Y = c.loc.Y;
                                }
                            }
                        }
                    }
                }
            }
            bool maskArmMode = false;
            for (int i = 0; i < boss.Count; i++)
            {
                Character b = CharMgr.character[boss[i]];
                Bestiary.monsters.MonsterDef bDef = Bestiary.monsters.MonsterCatalog.monsterDef[b.monsterIdx];
                if (bDef.gameMonster.maskArms)
                {
                    maskArmMode = true;
                }
                if (b.boss && b.exists)
                {
                    bool includeBoss = true;
                    // Once a Bitty boss has been dying for 3 or more frames, the box takes in the
                    // arena's centre and bottom instead of the boss.
                    if (bDef.flags.Contains(Bestiary.monsters.MonsterFlags.Bitty) && b.dyingFrame >= 3f)
                    {
                        if (rect.Center.X < topLeft.X)
                        {
                            topLeft.X = rect.Center.X;
                        }
                        if (rect.Center.Y < topLeft.Y)
                        {
                            topLeft.Y = rect.Center.Y;
                        }
                        if (rect.Center.X > botRight.X)
                        {
                            botRight.X = rect.Center.X;
                        }
                        if (rect.Bottom > botRight.Y)
                        {
                            botRight.Y = rect.Bottom;
                        }

                        pointInit = false;
                        includeBoss = false;
                    }
                    // A boss whose animation is "empty" is not framed.
                    if (b.anim.animName == "empty")
                    {
                        includeBoss = false;
                    }
                    if (includeBoss)
                    {
                        // The shadow height is the boss's vertical extent. It is halved while
                        // state is 2, and the part above 600 counts only a fifth: 1100 becomes 600
                        // + 500 × 0.2 = 700.
                        float shadHeight = bDef.shadowHeight;
                        if (b.state == 2)
                        {
                            shadHeight *= 0.5f;
                        }
                        if (shadHeight > 600)
                        {
                            shadHeight = 600 + (shadHeight - 600) * 0.2f;
                        }
                        if (pointInit)
                        {
                            topLeft.X = b.loc.X;
                            topLeft.Y = b.loc.Y - shadHeight;
                            botRight.X = b.loc.X;
                            botRight.Y = b.loc.Y;
                            pointInit = false;
                        }
                        else
                        {
                            if (b.loc.X < topLeft.X)
                            {
                                topLeft.X = b.loc.X;
                            }
                            if (b.loc.Y - shadHeight < topLeft.Y)
                            {
                                topLeft.Y = b.loc.Y - shadHeight;
                            }
                            if (b.loc.X > botRight.X)
                            {
                                botRight.X = b.loc.X;
                            }
                            if (b.loc.Y > botRight.Y)
                            {
                                botRight.Y = b.loc.Y;
                            }
                        }
                    }
                }
            }
            focusPoint.X = (topLeft.X + botRight.X) / 2f;
            focusPoint.Y = (topLeft.Y + botRight.Y) / 2f;
            var dist = botRight - topLeft;
            // The vertical spread is scaled so it can be compared with the horizontal spread. On a
            // 1920×1080 screen the factor is 1920 / 756, about 2.54.
            dist.Y *= ScrollManager.screenSize.X / (ScrollManager.screenSize.Y * 0.7f);
            float maxDist = dist.X > dist.Y ? dist.X : dist.Y;
            // Example: a larger spread of 1500 gives Z = -10 - 3 = -13. A spread of 4000 gives
            // -18, which is then raised to the floor of -16.
            focusPoint.Z = -10f - maxDist / 500;
            float minFarZoom = -16;
            // In mask-arms mode, Z is multiplied by 1.75 and the floor drops to -30. So -13
            // becomes -22.75 and is kept.
            if (maskArmMode)
            {
                minFarZoom = -30;
                focusPoint.Z *= 1.75f;
            }
            if (focusPoint.Z < minFarZoom)
            {
                focusPoint.Z = minFarZoom;
            }
            return focusPoint;
        }

        /// <summary>
        /// The screen X used is half the width minus 0.622 × height, but never less than 15% of the
        /// width. On 1920×1080 that is 960 - 671.76 = 288.24. The result is that point's world
        /// location minus transTL.
        /// </summary>
        public Vector2 GetCamTLDif(CamMgr camMgr)
        {
            float yOff = ScrollManager.screenSize.Y * 0.622f;
            yOff = ScrollManager.screenSize.X / 2f - yOff;
            if (yOff < ScrollManager.screenSize.X * 0.15f)
            {
                yOff = ScrollManager.screenSize.X * 0.15f;
            }
            return ScrollManager.GetRealLoc(new Vector2(yOff, 0)) - transTL;
        }

        /// <summary>
        /// Mirrors GetCamTLDif. Half the width plus 0.622 × height, capped at 85% of the width,
        /// gives 1631.76 on 1920×1080. The result is that point's world location minus transBR.
        /// </summary>
        public Vector2 GetCamBRDif(CamMgr camMgr)
        {
            float yOff = ScrollManager.screenSize.Y * 0.622f;
            yOff = ScrollManager.screenSize.X / 2f + yOff;
            if (yOff > ScrollManager.screenSize.X * 0.85f)
            {
                yOff = ScrollManager.screenSize.X * 0.85f;
            }
            return ScrollManager.GetRealLoc(new Vector2(yOff, 0)) - transBR;
        }

        public void Update(float frameTime)
        {
            playersInActiveArena = false;
            transFrame += frameTime * 0.35f;
            Vector2 tl = new Vector2(rect.Left, rect.Top);
            Vector2 br = new Vector2(rect.Right, rect.Bottom);
            if (transFrame < 1)
            {
                // Cosine ease: at transFrame 0.5 the value is 0.5. transFrame reaches 1, and the
                // bounds settle on rect, after about 2.86 units of frameTime.
                float ease = (1 - (float)Math.Cos(transFrame * (float)Math.PI)) / 2f;
                transTL = origTL + (tl - origTL) * ease;
                transBR = origBR + (br - origBR) * ease;
            }
            else
            {
                transTL = tl;
                transBR = br;
            }
            bool maskArmMode = false;
            bool foundBoss = false;
            bool wonMission = false;
            if (boss != null)
            {
                // When exactly two symbiote bosses are both alive with different HP, each moves
                // halfway toward the other. For example, 300 and 100 both become 200, and the
                // total stays the same.
                if (boss.Count == 2)
                {
                    var b1 = CharMgr.character[boss[0]];
                    var b2 = CharMgr.character[boss[1]];
                    if (b1.boss && b1.exists && b2.boss && b2.exists && b1.hp > 0 && b2.hp > 0 &&
                        Bestiary.monsters.MonsterCatalog.monsterDef[b1.monsterIdx].gameMonster.symbioteBoss &&
                        Bestiary.monsters.MonsterCatalog.monsterDef[b2.monsterIdx].gameMonster.symbioteBoss && b1.hp != b2.hp)
                    {
                        var dif = b1.hp - b2.hp;
                        b1.hp -= dif / 2f;
                        b2.hp += dif / 2f;
                    }
                }
                for (int i = 0; i < boss.Count; i++)
                {
                    Character b = CharMgr.character[boss[i]];
                    if (b.boss && b.exists)
                    {
                        foundBoss = true;
                        Bestiary.monsters.MonsterDef bDef = Bestiary.monsters.MonsterCatalog.monsterDef[b.monsterIdx];
                        // A Bitty monster boss at or below 0 HP counts as a won mission, which
                        // closes the arena's menu levels below.
                        if (bDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_MONSTER && bDef.flags.Contains(Bestiary.monsters.MonsterFlags.Bitty) && b.hp <= 0f)
                        {
                            wonMission = true;
                        }
                        if (bDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_MONSTER && bDef.gameMonster.maskArms)
                        {
                            maskArmMode = true;
                        }
                        // Bosses are held inside the rect's X range unless their AI is active with
                        // the SpellBlaster job.
                        if (!b.charAI.active || b.charAI.job.job != CharAIJob.Types.SpellBlaster)
                        {
                            if (b.loc.X < rect.X)
                            {
                                b.loc.X = rect.X;
                            }
                            if (b.loc.X > rect.Right)
                            {
                                b.loc.X = rect.Right;
                            }
                        }
                        if (b.mageIdx < 0)
                        {
                            canVanquish = true;
                        }
                    }
                }
            }
            int playersInRect = 0;
            int playersOutRect = 0;
            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                if (PlayerMgr.player[i].active)
                {
                    {
                        Character c = PlayerMgr.player[i].GetCharacter();
                        // A player counts as outside if they are out of the rect, if their
                        // character's playerIdx does not match their slot, or if the character no
                        // longer exists.
                        if (c.loc.X < rect.X || c.loc.X > rect.Right || c.loc.Y < rect.Y || c.loc.Y > rect.Bottom || c.playerIdx < 0 || c.playerIdx != i || !c.exists)
                        {
                            playersOutRect++;
                        }
                        else
                        {
                            playersInRect++;
                        }
                    }
                }
            }
            // When no player is inside but a boss still exists, the arena stops being active and
            // the bosses' alert state is reset. The boss list is kept, so MapArenas can trigger
            // the arena again later.
            if (playersInRect == 0 & foundBoss)
            {
                GameSessionMgr.gameSession.mapMgr.arenas.active = -1;
                for (int i = 0; i < boss.Count; i++)
                {
                    Character b = CharMgr.character[boss[i]];
                    if (b.boss && b.exists)
                    {
                        b.charAI.alertState = 0;
                        b.charAI.alertFrame = 1;
                    }
                }
            }
            if (!foundBoss)
            {
                boss = null;
            }
            // Both menu levels are deactivated whenever the arena is no longer active, has no
            // boss, or the mission is won.
            if ((GameSessionMgr.gameSession.mapMgr.arenas.active == -1 || boss == null) | wonMission)
            {
                PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(4).Deactivate();
                PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(77).Deactivate();
            }
            if (boss != null)
            {
                if (playersInRect > 0)
                {
                    playersInActiveArena = true;
                }
            }
            if (maskArmMode)
            {
                RepairMaskArms();
            }
            // Mask group logic runs only with players inside and more than two boss entries.
            // Damage a mask has taken is moved onto the boss with maskArms, and the mask is healed
            // back to full.
            if (playersInActiveArena && boss != null && boss.Count > 2)
            {
                int mainMallByIdx = -1;
                int livingMasks = 0;
                for (int i = 0; i < boss.Count; i++)
                {
                    var b = CharMgr.character[boss[i]];
                    var bDef = Bestiary.monsters.MonsterCatalog.monsterDef[b.monsterIdx];
                    if (bDef.gameMonster.maskArms)
                    {
                        // The transfer starts only once this is set. So a mask listed before the
                        // maskArms entry is not handled until the next frame.
                        mainMallByIdx = boss[i];
                    }
                    if (bDef.gameMonster.maskIdx > -1)
                    {
                        if (b.anim.animName != "closed")
                        {
                            livingMasks++;
                        }
                        if (b.hp < bDef.gameMonster.GetMaxHP(b))
                        {
                            // MP drain: losing a quarter of the mask's max HP costs all of its max
                            // MP. With a max HP of 400, a 50-point hit costs half the MP, and at 0
                            // MP the mask plays "close".
                            float den = bDef.gameMonster.GetMaxHP(b) - b.hp;
                            if (mainMallByIdx > -1)
                            {
                                CharMgr.character[mainMallByIdx].hp -= den;
                                b.hp += den;
                                float maxMP = bDef.gameMonster.GetMaxMP(b);
                                float maxHP = bDef.gameMonster.GetMaxHP(b) / 4f;
                                float dec = den / maxHP;
                                dec *= maxMP;
                                b.mp -= dec;
                                if (b.mp <= 0)
                                {
                                    b.anim.SetAnim("close", false, true);
                                }
                                // When the main boss dies, every mask stops being a boss, closes,
                                // is killed, and is added as a kill to the main player's bestiary
                                // and to the local co-op player's bestiary if there is one.
                                if (CharMgr.character[mainMallByIdx].hp <= 0 && CharMgr.character[mainMallByIdx].dyingFrame <= 0)
                                {
                                    hit.HitManager.DoDeath(CharMgr.character[mainMallByIdx], null, false, -1, true, false);
                                    for (int j = 0; j < boss.Count; j++)
                                    {
                                        Character bb = CharMgr.character[boss[j]];
                                        var bbDef = Bestiary.monsters.MonsterCatalog.monsterDef[bb.monsterIdx];
                                        if (bbDef.gameMonster.maskIdx > -1)
                                        {
                                            bb.boss = false;
                                            bb.anim.SetAnim("close", true, true);
                                            hit.HitManager.DoDeath(bb, null, false, -1, true, false);
                                            // Add kills for coop players.
                                            if (PlayerMgr.IsLocalCoopMode())
                                            {
                                                var coopPlayer = PlayerMgr.GetLocalCoopPlayer();
                                                if (coopPlayer != null)
                                                {
                                                    coopPlayer.bestiary.AddKill(bb);
                                                }
                                            }
                                            PlayerMgr.GetMainPlayer().bestiary.AddKill(bb);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Once transFrame is past 3, the main boss builds charge each frame. The threshold
                // is 20 + 40 × its HP fraction: 60 at full HP and 40 at half.
                if (mainMallByIdx > -1)
                {
                    if (transFrame > 3)
                    {
                        float maxChargeVal = 60f;
                        var mallBoss = CharMgr.character[mainMallByIdx];
                        var mallDef = Bestiary.monsters.MonsterCatalog.monsterDef[mallBoss.monsterIdx];
                        mallBoss.chargeVal += frameTime;
                        float perc = mallBoss.hp / mallDef.gameMonster.GetMaxHP(mallBoss);
                        maxChargeVal = 20 + perc * 40;
                        if (mallBoss.chargeVal >= maxChargeVal)
                        {
                            // When charged, each closed mask is tried in list order with a 10%
                            // chance. The first success reopens that mask with full MP, spends one
                            // threshold of charge, and ends Update. If none succeeds, the charge
                            // carries over and is tried again next frame.
                            float tossRate = 0.1f;
                            for (int i = 0; i < boss.Count; i++)
                            {
                                Character b = CharMgr.character[boss[i]];
                                var bDef = Bestiary.monsters.MonsterCatalog.monsterDef[b.monsterIdx];
                                if (bDef.gameMonster.maskIdx > -1)
                                {
                                    if (b.anim.animName == "closed")
                                    {
                                        if (Rand.CoinToss(tossRate))
                                        {
                                            mallBoss.chargeVal -= maxChargeVal;
                                            b.anim.SetAnim("open", true, true);
                                            b.mp = bDef.gameMonster.GetMaxMP(b);
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the list holds any count other than 5, it is rebuilt by scanning every existing
        /// character. A character is added once for maskArms and once for a mask index, so one that
        /// has both appears twice.
        /// </summary>
        private void RepairMaskArms()
        {
            if (boss.Count != 5)
            {
                boss.Clear();
                for (int i = 0; i < CharMgr.character.Length; i++)
                {
                    var c = CharMgr.character[i];
                    if (c.exists)
                    {
                        var cDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                        if (cDef.gameMonster.maskArms)
                        {
                            boss.Add(i);
                        }
                        if (cDef.gameMonster.maskIdx > -1)
                        {
                            boss.Add(i);
                        }
                    }
                }
            }
        }
    }
}
