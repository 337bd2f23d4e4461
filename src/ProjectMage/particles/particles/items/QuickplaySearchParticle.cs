/*
 * Animates the item shown while an online search runs: a candle, page or teeth sprite that orbits
 * above its owning character, leaves trails and can end in a burst. Update steers it along a flat
 * ellipse around the owner while frame runs from 2 to 1, then hands off to a type 85 particle and
 * removes itself. The search state is polled on each step. Cancelling sets frame to 11, so the
 * item bursts as frame passes 10.5; a warp or death sets it to 10.4, so it fades out with no
 * burst. Draw picks the sprite from aux, fades it over the sweep and adds a flickering flame for
 * candle kinds.
 */
using System;

using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.items
{
    public class QuickplaySearchParticle : BaseParticle
    {
        /// <summary>
        /// These aux values name the item; QuickplaySearchSuccess and QuickplaySearchTrail read the
        /// same constants.
        /// </summary>
        public const int AUX_HOST_CANDLE = 0, AUX_JOIN_CANDLE = 1, AUX_SHROUD_PAGE = 2, AUX_CHAOS_TEETH = 3, AUX_BLUE_CANDLE = 4, AUX_CANCEL_SEARCH = 5,
            AUX_RESET_TIMER = 6, AUX_BURNER = 7, AUX_INVASION_CANDLE = 8, AUX_CENSER_BURST = 9, AUX_GREEN_CANDLE = 10, AUX_GRAY_CANDLE = 11;

        /// <summary>
        /// FLAG_BACK and FLAG_FORE choose the sweep direction together with face, and which layer
        /// lists receive the trails and the follow-up particle.
        /// </summary>
        public const int FLAG_BACK = 0, FLAG_FORE = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // Frame starts at 2.0. Values from 2 to 1 are the orbit; values of 10 and above are
            // the exit states set by cancel or reset.
            p.frame = 2.0f;
            p.flags = flags;
            p.owner = owner;
            switch (p.aux)
            {
                //rand auxs
                case 2: p.rDir = hv.GetRandomFloat(-2, 2); break;
                default: break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            float frameSpeed = 0.5f;
            if (p.aux == AUX_CHAOS_TEETH)
            {
                frameSpeed = 0.5f;
            }
            // In the exit states, base.Update gets the full frame time instead of half.
            if (p.frame >= 10)
            {
                frameSpeed = 1;
            }
            base.Update(p, frameTime * frameSpeed);
            if (p.exists)
            {
                // All movement, search checks and removal sit under this owner test, so a particle
                // whose owner is missing neither moves nor removes itself here.
                if (p.owner > -1 && CharMgr.character[p.owner].exists)
                {

                    Vector2 targetLoc = CharMgr.character[p.owner].loc + new Vector2(0, -80);
                    float circleWidth = 100;
                    float circleFlatness = 20;
                    // usedFrame runs from 0 to 1 as frame falls from 2 to 1, giving half a cosine
                    // sweep. On the minus branch, x goes from −100 through 0 at 0.5 to +100, while
                    // y makes a full sine loop of ±20.
                    float usedFrame = 2 - p.frame;

                    // Face 0 with FLAG_BACK sweeps the same way as face 1 with FLAG_FORE; the
                    // other two pairings sweep the opposite way.
                    if ((p.face == 0 && p.flags == FLAG_BACK) || (p.face == 1 && p.flags == FLAG_FORE))
                    {
                        targetLoc.X -= (float)Math.Cos(usedFrame * (float)Math.PI) * circleWidth;
                    }
                    else
                    {
                        targetLoc.X += (float)Math.Cos(usedFrame * (float)Math.PI) * circleWidth;
                    }
                    targetLoc.Y += (float)Math.Sin(usedFrame * (float)Math.PI * 2) * circleFlatness;

                    if (oldFrame >= 10)
                    {
                        p.traj = new Vector2();

                        #region blastSpawn
                        // The burst fires once, on the step where frame passes 10.5 going down. A
                        // reset to 10.4 never passes it, so a reset skips the burst.
                        if (oldFrame > 10.5f && p.frame <= 10.5f)
                        {

                            Vector2 splashLoc = p.loc;
                            director.BlastMgr.SetBlast(splashLoc, 0.5f, 0.5f);
                            switch (p.aux)
                            {
                                case AUX_HOST_CANDLE:
                                case AUX_JOIN_CANDLE:
                                case AUX_BLUE_CANDLE:
                                case AUX_GRAY_CANDLE:
                                case AUX_GREEN_CANDLE:
                                case AUX_INVASION_CANDLE:
                                    // Candle kinds burst 23 units higher, so the splash sits at
                                    // the flame.
                                    splashLoc.Y -= 23;
                                    break;
                            }
                            for (int i = 0; i < 2; i++)
                            {
                                // The burst is made of additive type 87 particles. There are two
                                // rings with flags 94 and 95, half a turn apart, and 25 sparks
                                // with flags 120–123 at random angles, with speed up to 5000 from
                                // up to 10 units off centre. A last flash has flags 0. These flag
                                // values are the cases QuickplaySearchSuccess handles.
                                ParticleManager.AddAdditiveParticle(87, splashLoc, new Vector2(), 1, (float)Math.PI * i, 94 + i, p.aux, p.owner);
                            }
                            for (int i = 0; i < 25; i++)
                            {
                                float angle = hv.GetRandomFloat(0, (float)Math.PI * 2);
                                float mag = hv.GetRandomFloat(0, 100);
                                ParticleManager.AddAdditiveParticle(87, splashLoc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * mag * 0.1f, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * mag * 50, 1, angle, hv.GetRandomIntIncl(120, 123), p.aux, p.owner);
                            }
                            ParticleManager.AddAdditiveParticle(87, splashLoc, new Vector2(), 1, 0, 0, p.aux, p.owner);
                        }
                        #endregion

                        // The exit state ends once frame reaches 10.
                        if (p.frame <= 10)
                        {
                            p.exists = false;
                        }
                    }
                    else
                    {
                        // Velocity is five times the gap to the orbit point: a 20-unit gap gives
                        // 100 units/s.
                        p.traj = (targetLoc - p.loc) * 5;
                        bool cancelSearch = false;
                        bool resetTimer = false;
                        #region checkCancel
                        // The search counts as cancelled when the network manager is looking for
                        // neither a lobby, an ally nor an invasion.
                        if (NetworkMgr.Instance.FindingLobbyAsFaction == PlayerFactions.Invalid
                            && !NetworkMgr.Instance.FindingAlly
                            && !NetworkMgr.Instance.FindingInvasion)
                        {
                            cancelSearch = true;
                        }
                        if (p.owner > -1 && CharMgr.character[p.owner].exists)
                        {
                            Character c = CharMgr.character[p.owner];

                            if (c.warp.active)
                            {
                                resetTimer = true;
                            }
                            if (c.dyingFrame > 0)
                            {
                                resetTimer = true;
                            }
                        }
                        if (cancelSearch)
                        {
                            p.frame = 11;
                        }
                        // Reset is tested after cancel, so a warp or death wins over a cancelled
                        // search.
                        if (resetTimer)
                        {
                            p.frame = 10.4f;
                        }
                        #endregion
                    }
                    if (p.aux == AUX_SHROUD_PAGE || p.aux == AUX_CHAOS_TEETH)
                    {
                        p.rotation += p.rDir * frameTime;
                        // Every 1/10 step the spin gets a random kick of up to ±2. Past ±5 it is
                        // pulled back to ±4.
                        if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                        {
                            p.rDir += hv.GetRandomFloat(-2, 2);
                            if (p.rDir > 5)
                            {
                                p.rDir = 4;
                            }
                            if (p.rDir < -5)
                            {
                                p.rDir = -4;
                            }
                        }
                    }

                    #region spawnTrails
                    // Every 1/30 step drops a type 86 trail particle into a layer list. Page and
                    // teeth use list 3 or 0, candles 5 or 2, and other kinds 4 or 1; the first of
                    // each pair is used for FLAG_FORE.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                    {
                        int trailAux = (p.flags == FLAG_FORE ? 4 : 1);
                        switch (p.aux)
                        {
                            case AUX_CHAOS_TEETH:
                            case AUX_SHROUD_PAGE:
                                trailAux = (p.flags == FLAG_FORE ? 3 : 0);
                                break;
                            case AUX_HOST_CANDLE:
                            case AUX_JOIN_CANDLE:
                            case AUX_BLUE_CANDLE:
                            case AUX_INVASION_CANDLE:
                            case AUX_GREEN_CANDLE:
                            case AUX_GRAY_CANDLE:
                                trailAux = (p.flags == FLAG_FORE ? 5 : 2);
                                break;
                        }
                        ParticleManager.AddParticle(trailAux, 86, p.loc, new Vector2(), 0, 0, 0, p.aux, p.owner);
                    }
                    #endregion
                    // At the end of the sweep a type 85 particle takes over, in list 1 with flags
                    // 0 for fore or list 4 with flags 1 for back. It inherits the motion, size,
                    // rotation, face and spin before this particle is removed.
                    if (p.frame < 1)
                    {
                        int partIndex = (p.flags == FLAG_FORE ? 1 : 4);
                        int success = ParticleManager.AddParticle(partIndex, 85, p.loc, p.traj, p.size, p.rotation, partIndex == 4 ? 1 : 0, p.aux, p.owner);
                        if (success > -1)
                        {
                            ParticleManager.particleList[partIndex].particle[success].face = p.face;
                            ParticleManager.particleList[partIndex].particle[success].rDir = p.rDir;
                        }
                        p.exists = false;
                    }
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float scalex = 1.0f;
            float scaley = 1.0f;
            float scale = 0.5f;
            float r = 1.0f;
            float g = 1.0f;
            float b = 1.0f;
            float a = 1.0f;
            int id = 0;
            switch (p.aux)
            {
                // Each candle kind maps to its own sprite id.
                case AUX_HOST_CANDLE: id = 129; break;
                case AUX_JOIN_CANDLE: id = 128; break;
                case AUX_BLUE_CANDLE: id = 132; break;
                case AUX_INVASION_CANDLE: id = 194; break;
                case AUX_GREEN_CANDLE: id = 223; break;
                case AUX_GRAY_CANDLE: id = 224; break;
                case AUX_SHROUD_PAGE:
                    id = 131;
                    // The page turns edge-on mid-sweep. Its y scale (fore) or x scale (back) drops
                    // from 1 at frame 2 to 0.5 at 1.5 and returns to 1 at frame 1.
                    if (p.frame < 2)
                    {
                        if (p.flags == FLAG_FORE)
                        {

                            if (p.frame > 1.5f)
                            {
                                scaley -= (2.0f - p.frame);
                            }
                            else
                            {
                                scaley -= p.frame - 1;
                            }
                        }
                        else
                        {
                            if (p.frame > 1.5f)
                            {
                                scalex -= (2.0f - p.frame);
                            }
                            else
                            {
                                scalex -= p.frame - 1;
                            }

                        }
                    }
                    break;
                case AUX_CHAOS_TEETH:
                    r = 1;
                    g = 0;
                    b = 1;
                    id = 0;
                    // Teeth first draw a faint, full-size, flipped sprite at a tenth of the alpha,
                    // then the main sprite at a quarter of the scale.
                    Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, 0.5f, 0, 0.5f, a * 0.1f);
                    scale *= 0.25f;
                    break;
            }
            if (p.flags == FLAG_BACK || p.flags == FLAG_FORE)
            {
                // Alpha follows the same dip over the sweep: 1 at frame 2, 0.5 at 1.5, and 1 again
                // at 1.
                if (p.frame > 1.5f)
                {
                    a *= 1 - (2f - p.frame);
                }
                else
                {
                    a *= 1 - (p.frame - 1);
                }
                if (p.frame > 10)
                {
                    // In the exit states alpha is frame − 10, so 1 at 11 and 0.5 at 10.5.
                    a = p.frame - 10;
                }
                if (p.aux == AUX_SHROUD_PAGE)
                {
                    // The page's colour is also scaled by alpha.
                    r *= a;
                    g *= a;
                    b *= a;
                }
            }
            // Face 0 draws normally; any other face draws mirrored.
            if (p.face == 0)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, r, g, b, a);
            }
            else
            {
                Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, r, g, b, a);
            }

            if (p.aux == AUX_HOST_CANDLE || p.aux == AUX_JOIN_CANDLE || p.aux == AUX_BLUE_CANDLE 
                || p.aux == AUX_GREEN_CANDLE || p.aux == AUX_GRAY_CANDLE || p.aux == AUX_INVASION_CANDLE)
            {
                #region candleFire
                // The flame is hidden from frame 10 to 10.5, which covers the time after the burst
                // and the whole reset exit.
                if (p.frame >= 10 && p.frame < 10.5f)
                {

                }
                else
                {
                    // The flame sits 16 units up, flickers in height by 0.9–1.2 and leans against
                    // horizontal motion: an x velocity of 200 tilts it by −0.2 rad.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0, -16)), 130, new Vector2(scalex, scaley * hv.GetRandomFloat(0.9f, 1.2f)) * scale * ScrollManager.cannedDepth[0], p.rotation + hv.GetRandomFloat(-0.1f, 0.1f) + p.traj.X * -0.001f, r, g, b, a);
                }
                #endregion
            }
        }
    }
}
