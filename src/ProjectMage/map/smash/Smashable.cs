/*
 * A breakable map object that a particle destroys by entering its bounding box. Init copies a map
 * segment's visible rectangle, position, rotation, flip and image cell, and picks a foreground or
 * background particle list from its layer. CheckHit plays the material's sound, deactivates the
 * object and shakes the owning player's camera. It then spawns debris at each "Smashbit" sub-flag
 * of the image cell in the smashables texture.
 */
using System;
using Common;
using ProjectMage.particles;
using SalmonMaps.map;

using ProjectMage.sfx;
using ProjectMage.character;
using Cartographer.TextureSheet.subflags;
using Cartographer.TextureSheet;

namespace ProjectMage.map.smash
{
    public class Smashable
    {
        public int ID;
        public bool active;
        public Vector2 tL, bR;
        public const int TYPE_WOOD = 0;
        public const int TYPE_POTTERY = 1;
        public const int TYPE_STONE = 2;
        /// <summary>
        /// Material code, one of the TYPE_ constants, which CheckHit uses to pick the break sound.
        /// </summary>
        public int type;

        private Vector2 loc;
        private float rotation;
        private bool flip;
        private int idx;

        /// <summary>
        /// True for layers outside 0–5 and 11–15; it selects particle list 4 instead of 1 for
        /// debris.
        /// </summary>
        private bool fore;

        public Smashable(int ID)
        {
            this.ID = ID;
            active = false;
        }

        public void Init(Seg seg, int type, int layer)
        {
            // Refreshes the visible rectangle only if the segment has none yet.
            if (!seg.hasVisRect)
            {
                seg.UpdateVisRect();
            }

            this.type = type;

            switch (layer)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    fore = false;
                    break;

                default:
                    fore = true;
                    break;
            }

           

            // tL and bR are world-space corners of the visible rectangle, used for the hit test.
            tL = seg.loc + seg.visTL;
            bR = seg.loc + seg.visBR;

            loc = seg.loc;
            rotation = seg.rotation;
            flip = seg.flip;
            idx = seg.idx;

            active = true;
        }

        public bool CheckHit(Particle p)
        {
            if (active == false)
            {
                return false;
            }

            Vector2 loc = p.loc;
            Vector2 traj = p.traj;

            // The test is strict, so a particle exactly on an edge misses.
            if (loc.X > tL.X && loc.Y > tL.Y && loc.X < bR.X && loc.Y < bR.Y)
            {
                switch (type)
                {
                    case TYPE_POTTERY:
                        Sound.PlaySnd(Sound.sfxIdx, "pottery", this.loc, false, -1);

                        break;

                    case TYPE_WOOD:
                        Sound.PlaySnd(Sound.sfxIdx, "woodsmash", this.loc, false, -1);

                        break;

                    case TYPE_STONE:
                        Sound.PlaySnd(Sound.sfxIdx, "rock", this.loc, false, -1);

                        break;
                }
                // Deactivated before debris spawns, so later calls return false at once and the
                // object breaks only once.
                active = false;

                int pIdx;
                if (fore)
                {
                    pIdx = 4;
                }
                else
                {
                    pIdx = 1;
                }

                // Camera shake happens only for an owner that exists and is controlled by a
                // player.
                if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].playerIdx > -1)
                {
                    CharMgr.character[p.owner].GetPlayer().camMgr.quake.SetQuake(0.5f, this.loc);
                }

                // The texture index is looked up lazily and cached on the session's SmashMgr.
                // While the texture is missing, the lookup runs again on each break.
                if (gamestate.GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx == -1)
                {
                    gamestate.GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx = texturesheet.Textures.GetTextureIdxOrNegative("smashables");
                }

                if (gamestate.GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx > -1)
                {
                    XTexture t = texturesheet.Textures.tex[gamestate.GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx];

                    // idx is the segment's image cell; an index past the texture's cells spawns no
                    // debris, but the hit still counts.
                    if (idx < t.cell.Length)
                    {
                        XSprite s = texturesheet.Textures.tex[gamestate.GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].cell[idx];

                        if (s.subFlags != null)
                        {
                            float fMul = 1;

                            // Flipped segments mirror the sub-flag X offsets.
                            if (flip)
                            {
                                fMul = -1f;
                            }

                            foreach (XSpriteSubFlag sf in s.subFlags)
                            {
                                if (SubFlagDefCatalog.flagDefs[sf.flagDefIdx].name == "Smashbit")
                                {
                                    // Debris velocity comes from the sub-flag's offset to the
                                    // sprite origin, lifted by 50 and scaled by 5, so offset (20,
                                    // 10) becomes (100, -200).
                                    Vector2 tVec = sf.vector - s.origin;
                                    tVec.Y -= 50f;
                                    tVec *= 5f;

                                    // Melee hits from an existing owner add +300 when the owner's
                                    // face is 1, else -300, plus the owner's X velocity. Owned
                                    // non-melee hits add nothing. Particles without an existing
                                    // owner add 300 in the sign of their own X velocity.
                                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                                    {
                                        if (ParticleCatalog.particle[p.type].IsMeleeHitTest())
                                        {
                                            if (CharMgr.character[p.owner].face == 1)
                                            {
                                                tVec.X += 300f;
                                            }
                                            else
                                            {
                                                tVec.X -= 300f;
                                            }

                                            tVec.X += CharMgr.character[p.owner].traj.X;
                                        }
                                    }
                                    else
                                    {
                                        if (traj.X > 0f)
                                        {
                                            tVec.X += 300f;
                                        }
                                        else
                                        {
                                            tVec.X -= 300f;
                                        }
                                    }

                                    // World position of the sub-flag: its X offset along the
                                    // segment's rotation (mirrored when flipped), plus its Y
                                    // offset along that rotation turned a quarter turn.
                                    Vector2 rVec = this.loc +
                                        new Vector2((float)Math.Cos(this.rotation) * (sf.vector.X - s.origin.X) * fMul,
                                                    (float)Math.Sin(this.rotation) * (sf.vector.X - s.origin.X) * fMul)
                                        + new Vector2((float)Math.Cos(this.rotation + MathHelper.PiOver2) * (sf.vector.Y - s.origin.Y),
                                                    (float)Math.Sin(this.rotation + MathHelper.PiOver2) * (sf.vector.Y - s.origin.Y));

                                    // Two particles are spawned per bit. Type 80 moves at a fifth
                                    // of the velocity and takes its size from the sprite's width
                                    // plus height times 0.005. Type 79 moves at full velocity and
                                    // carries the sub-flag's index0 and the material.
                                    ParticleManager.particleList[pIdx].AddParticle(80,
                                        rVec,
                                        tVec * 0.2f,
                                        ((float)s.srcRect.Width + (float)s.srcRect.Height) * 0.005f,
                                        this.rotation + sf.rotation, 0, 0, p.owner);

                                    int newIdx = ParticleManager.particleList[pIdx].AddParticle(79,
                                        rVec,
                                        tVec,
                                        0f,
                                        this.rotation + sf.rotation * fMul,
                                        sf.index0,
                                        type, p.owner);

                                    // face follows the segment flip, 0 when unflipped and 1 when
                                    // flipped; it is skipped when AddParticle returns -1.
                                    if (newIdx > -1)
                                    {
                                        if (!flip)
                                        {
                                            ParticleManager.particleList[pIdx].particle[newIdx].face = 0;
                                        }
                                        else
                                        {
                                            ParticleManager.particleList[pIdx].particle[newIdx].face = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }
    }
}
