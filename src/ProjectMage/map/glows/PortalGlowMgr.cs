/*
 * Spawns ambient particles and ether-vent sounds around the view, driven by a tick every 0.075
 * time units. Each tick advances two phase counters: idx cycles through three values and yIdx
 * through two. As a result the tile scans touch a different third of columns and half of rows each
 * tick, covering the whole window every six ticks. On every other tick it lines the side edges of
 * the current or nearest arena with inward-drifting refract glows. On every tick it scans a
 * 38-by-38 tile window around the scroll position for vent cells and for seams between empty cells
 * on different layers.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.gamestate;
using ProjectMage.particles;
using SalmonMaps.map;
using ProjectMage.map.arena;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.sfx;

namespace ProjectMage.map.glows
{
    public class PortalGlowMgr
    {
        /// <summary>
        /// Shared random source for particle placement and the sound chance.
        /// </summary>
        private static Common.Rand Rand = new Common.Rand();
        private SalmonMaps.map.Map map;

        /// <summary>
        /// Accumulates frameTime toward the next 0.075 tick.
        /// </summary>
        private float frame;
        /// <summary>
        /// Phase counters: idx cycles 0–2 and offsets columns and arena rows, while yIdx cycles 0–1
        /// and offsets vent rows.
        /// </summary>
        int idx, yIdx;

        public PortalGlowMgr(SalmonMaps.map.Map map)
        {
            this.map = map;
        }

        public void Update(float frameTime)
        {
            // Vent sounds are muted while the main player's dialog is active, or in local co-op
            // either player's; particles still spawn.
            bool pauseSfx = PlayerMgr.GetMainPlayer().dialog.active;

            if (PlayerMgr.IsLocalCoopMode())
            {
                pauseSfx = pauseSfx || PlayerMgr.GetLocalCoopPlayer().dialog.active;
            }

            frame += frameTime;
            float div = 0.075f;
            // At most one tick runs per Update; any surplus stays in frame for later updates.
            if (frame > div)
            {
                frame -= div;
                idx = (idx + 1) % 3;
                yIdx = (yIdx + 1) % 2;

                // Scroll position in tile units, 64 wide and 48 tall, matching the *64 and *48
                // conversions below.
                int scrollX = (int)(ScrollManager.scroll.X / 64f);
                int scrollY = (int)(ScrollManager.scroll.Y / 48f);

                int curLayer = PlayerMgr.GetMainPlayer().camMgr.curLayer;
                int arenasAcross = 19;
                int arenasDown = 19;
                int active = GameSessionMgr.gameSession.mapMgr.arenas.active;
                int arenaBlockIdx = GameSessionMgr.gameSession.mapMgr.arenas.arenaBlockIdx;
                bool activeSearch = false;

                // A client without a local active arena uses the nearest active arena instead.
                // activeSearch records this so the seam glows below still run.
                if (active < 0 && !NetworkMgr.Instance.IsHost())
                {
                    active = GameSessionMgr.gameSession.mageMgr.GetNearestActiveArenaIdx();

                    if (active > -1)
                    {
                        activeSearch = true;
                    }
                }

                if (active > -1 || arenaBlockIdx > -1)
                {
                    // Arena edge glows run only on ticks where yIdx is 0, which is every other
                    // tick.
                    if (yIdx == 0)
                    {
                        if (arenaBlockIdx > -1)
                        {
                            active = arenaBlockIdx;
                        }

                        if (active > -1 && active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                        {
                            MapArena ar = GameSessionMgr.gameSession.mapMgr.arenas.arena[active];
                            bool canDraw = true;

                            // Any boss whose monster definition has maskArms suppresses the edge
                            // glows for the whole arena.
                            if (ar.boss != null)
                            {
                                for (int i = 0; i < ar.boss.Count; i++)
                                {
                                    Character c = CharMgr.character[ar.boss[i]];

                                    if (Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.maskArms)
                                    {
                                        canDraw = false;
                                    }
                                }
                            }

                            if (canDraw)
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    // j 0 is the left edge and j 1 the right.
                                    float portalX = (j == 0) ? ar.rect.X : ar.rect.Right;

                                    if (arenaBlockIdx > -1)
                                    {
                                        portalX += 400f * ((j == 0) ? 1f : -1f);
                                    }

                                    int i = (int)(portalX / 64f);

                                    // Rows step by 3 from an idx offset. Because idx and yIdx
                                    // cycle together, the yIdx-0 ticks go through all three
                                    // offsets, so each edge row is covered every six ticks.
                                    for (int h = scrollY - arenasDown + idx; h < scrollY + arenasDown; h += 3)
                                    {
                                        float y = (float)h * 48f;

                                        if (y > ar.rect.Top && y < ar.rect.Bottom)
                                        {
                                            // Skips the outer ring of map cells; only empty cells
                                            // on the camera's current layer glow.
                                            if (i > 0 && h > 0 && i < map.xUnits - 1 && h < map.yUnits - 1)
                                            {
                                                if (map.col[i, h].col == 0)
                                                {
                                                    if (map.col[i, h].layer == curLayer)
                                                    {
                                                        // Placed 200–400 units outside the edge and 95% down
                                                        // the row, then sent inward at 10–100 with a slight
                                                        // inward tilt. The last-but-one argument is 2 for
                                                        // indoor-arena layer tints and 1 otherwise.
                                                        Vector2 loc = new Vector2(portalX + ((j == 0) ? (-1f) : (1f)) * Rand.GetRandomFloat(200f, 400f), (float)h * 48f + (48f * 0.95f));

                                                        ParticleManager.AddRefractParticle(
                                                            ParticleCatalog.PORTAL_GLOW,
                                                            loc, new Vector2(((j == 0) ? (1f) : (-1f)) * Rand.GetRandomFloat(10f, 100f), 0f),
                                                            1f, ((j == 0) ? (1f) : (-1f)) * 0.1f, 0,
                                                            LayerTintCatalog.layerTintData[curLayer].indoorArena ? 2 : 1,
                                                            -1);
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

                // Snaps the scan origin down to a multiple of 3 (rows to a multiple of 2), steps
                // back one and adds the phase. A scroll X of 1000 gives column 15, which stays 15,
                // then becomes 14 + idx, so over three ticks the step-3 loop reaches every column.
                scrollX /= 3;
                scrollX *= 3;
                scrollX--;
                scrollX += idx;

                scrollY /= 2;
                scrollY *= 2;
                scrollY--;
                scrollY += yIdx;

                // The window spans 19 tiles each way from that origin, 38 in all along each axis.
                int xx = scrollX - arenasAcross;
                int yy = scrollY - arenasDown;
                int ww = xx + arenasAcross * 2;
                int hh = yy + arenasDown * 2;
                int lightIdx = 0;

                for (int i = xx; i < ww; i += 3)
                {
                    for (int h = yy; h < hh; h += 2)
                    {
                        // The upper bounds keep i+1 and h+4 inside the grid, since both are read
                        // below.
                        if (i > 0 && h > 1 && i < map.xUnits - 1 && h < map.yUnits - 4)
                        {
                            lightIdx++;

                            // A vent is a cell whose cells three and four rows below both have
                            // collision code 2 or 3.
                            if (map.col[i, h + 4].col == 2 ||
                                    map.col[i, h + 4].col == 3)
                            {
                                if (map.col[i, h + 3].col == 2 ||
                                    map.col[i, h + 3].col == 3)
                                {
                                    // Sound and particles are placed between rows h+2 and h+8 of
                                    // column i, with particles given a negative Y velocity of
                                    // 1500–2000.
                                    int soundOffset = 8;

                                    // At most one vent sound per 0.25 units, gated by timer 3, and
                                    // only on a 10% roll.
                                    if (Sound.CanPlayTimerSnd(3) && !pauseSfx && Rand.CoinToss(0.1f))
                                    {
                                        Sound.PlaySnd(Sound.sfxIdx, "ethervent",
                                            new Vector2((float)i * 64f, (float)(h + soundOffset) * 48f), false, -1);

                                        Sound.SetTimer(3, 0.25f);
                                    }

                                    // Each of the four particle lists gets an independent 50%
                                    // chance of one vent particle.
                                    if (Rand.CoinToss(0.5f))
                                    { ParticleManager.AddBackAdditiveParticle(
                                        ParticleCatalog.ETHER_VENT,
                                        Rand.GetRandomVec2((float)i * 64f, (float)(i + 1) * 64f,
                                                            (float)(h + soundOffset) * 48f, (float)(h + 2) * 48f),
                                        Rand.GetRandomVec2(0f, 0f, -2000f, -1500f), 0f, 0f, 0, 0, -1); }

                                    if (Rand.CoinToss(0.5f))
                                    { ParticleManager.AddRefractParticle(
                                        ParticleCatalog.ETHER_VENT,
                                        Rand.GetRandomVec2((float)i * 64f, (float)(i + 1) * 64f,
                                                            (float)(h + soundOffset) * 48f, (float)(h + 2) * 48f),
                                        Rand.GetRandomVec2(0f, 0f, -2000f, -1500f), 0f, 0f, 0, 1, -1); }

                                    if (Rand.CoinToss(0.5f))
                                    { ParticleManager.AddAdditiveParticle(
                                        ParticleCatalog.ETHER_VENT,
                                        Rand.GetRandomVec2((float)i * 64f, (float)(i + 1) * 64f,
                                                            (float)(h + soundOffset) * 48f, (float)(h + 2) * 48f),
                                        Rand.GetRandomVec2(0f, 0f, -2000f, -1500f), 0f, 0f, 0, 2, -1); }

                                    if (Rand.CoinToss(0.5f))
                                    { ParticleManager.AddNormalParticle(
                                        ParticleCatalog.ETHER_VENT,
                                        Rand.GetRandomVec2((float)i * 64f, (float)(i + 1) * 64f,
                                                            (float)(h + soundOffset) * 48f, (float)(h + 2) * 48f),
                                        Rand.GetRandomVec2(0f, 0f, -2000f, -1500f), 0f, 0f, 0, 3, -1); }
                                }
                            }

                            // Seam glow where two adjacent empty cells belong to different layers,
                            // drawn on the boundary line between them.
                            if (map.col[i, h].layer != map.col[i + 1, h].layer && map.col[i, h].col == 0 && map.col[i + 1, h].col == 0 &&
                                (active < 0 || activeSearch))
                            {
                                float lRot = 0f;
                                Vector2 loc = new Vector2((i + 1) * 64f, h * 48f +
                                    48f * 0.95f);

                                Vector2 traj = Vector2.Zero;

                                // The glow leans and drifts toward whichever side is on the
                                // camera's layer. If neither side is, it stays upright apart from
                                // the jitter and has no drift.
                                if (curLayer == map.col[i, h].layer)
                                {
                                    lRot = -0.1f;
                                    loc.X -= 64f * 0.1f;
                                    traj.X = Rand.GetRandomFloat(0f, -10f);
                                }

                                if (curLayer == map.col[i + 1, h].layer)
                                {
                                    lRot = 0.1f;
                                    loc.X += 64f * 0.1f;
                                    traj.X = Rand.GetRandomFloat(0f, 10f);
                                }

                                lRot += Rand.GetRandomFloat(-0.1f, 0.1f);

                                ParticleManager.AddNormalParticle(
                                    ParticleCatalog.PORTAL_GLOW,
                                    loc, traj,
                                    1f, lRot, 0, 0, -1);
                            }
                        }
                    }
                }
            }
        }
    }
}
