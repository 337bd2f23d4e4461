/*
 * Draws haze puffs in several styles, chosen by aux through the AUX_ constants. Init randomises
 * the sprite (9 to 16), life and spin. Update makes ordinary puffs rise, spin and slow down in
 * three halving steps. The player-burn style instead records its offset from the owner and rises
 * only while the owner holds still sideways. Draw picks tint, stretch and fade for each style.
 */
using Common;
using ProjectMage.character;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.hit
{
    public class HazeBurn : BaseParticle
    {
        public const int AUX_NORMAL = 0;

        public const int AUX_WARP = 1;

        public const int AUX_INVERT = 2;

        public const int AUX_SUBTRACT = 3;

        public const int AUX_REFRACT = 4;

        public const int AUX_PLAYERBURN = 5;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.owner = owner;
            // The flags argument is ignored. Flags becomes a random sprite index from 9 to 16
            // inclusive.
            p.frame = hv.GetRandomFloat(0.35f, 0.5f);
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.rDir = hv.GetRandomFloat(-1f, 1f);
            switch (p.aux)
            {
                // The warp and refract styles start unrotated with frame 0.5. This makes the
                // fade-in ramps in Draw start from 0.
                case 1:
                case 4:
                    p.rotation = 0f;
                    p.frame = 0.5f;
                    break;
                // For player burn, traj is reused to hold the puff's offset from the owner at
                // spawn. For players the offset is measured from the drawn waist. Update and Draw
                // compare the current offset against it.
                case 5:
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        p.traj = p.loc - CharMgr.character[p.owner].loc;
                        if (CharMgr.character[p.owner].playerIdx > -1)
                        {
                            p.traj = p.loc - CharMgr.character[p.owner].draw.drawWaist;
                        }

                        p.rDir = 0f;
                    }

                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            // Player-burn puffs skip base.Update, so this branch counts frame down and removes the
            // puff itself. A player-burn puff with no owner (-1) takes the ordinary branch.
            if (p.aux == 5 && p.owner > -1)
            {
                p.frame -= frameTime;
                Vector2 vector = p.loc - CharMgr.character[p.owner].loc;
                if (CharMgr.character[p.owner].playerIdx > -1)
                {
                    vector = p.loc - CharMgr.character[p.owner].draw.drawWaist;
                }

                // The puff's X never changes here, so the offset moves only when the owner moves.
                // The puff rises at 100 per second while the owner stays within 1 unit sideways of
                // where it started.
                if (vector.X > p.traj.X - 1f && vector.X < p.traj.X + 1f)
                {
                    p.loc.Y -= frameTime * 100f;
                }

                if (p.frame <= 0f)
                {
                    p.exists = false;
                    return;
                }
            }
            else
            {
                // Ordinary puffs spin at their random rDir and gain upward speed of 100 per second
                // each second.
                p.rotation += p.rDir * frameTime;
                p.traj.Y -= frameTime * 100f;
                base.Update(p, frameTime);
                // These checks compare the frame saved before the update with the frame after it,
                // so each threshold fires once. After frame has passed 0.3, 0.2 and 0.1, the
                // velocity is 1/8 of its value.
                if (frame > 0.3f && p.frame <= 0.3f)
                {
                    p.traj *= 0.5f;
                }

                if (frame > 0.2f && p.frame <= 0.2f)
                {
                    p.traj *= 0.5f;
                }

                if (frame > 0.1f && p.frame <= 0.1f)
                {
                    p.traj *= 0.5f;
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 vector = p.loc;
            float num = 0f;
            float num2 = 0f;
            float num3 = 0f;
            float num4 = 1f;
            float num5 = 1f;
            float num6 = p.size;
            // The fourth tint value starts at frame*5. For example, frame 0.4 gives 2.0, and
            // player burn lowers it further as the owner moves away.
            float num7 = p.frame * 5f;
            switch (p.aux)
            {
                case 0:
                    num3 = 0.6f;
                    num2 = 0.3f;
                    num = 0.15f;
                    break;
                case 1:
                    num3 = 1f;
                    // Warp fades in from 0 at frame 0.5 to 1 at frame 0.4 and stretches taller as
                    // frame falls. At frame 0.1 the height scale is 1.8.
                    if (p.frame > 0.4f)
                    {
                        num3 = (0.5f - p.frame) * 10f;
                    }

                    num5 += (0.5f - p.frame) * 2f;
                    break;
                // Refract ramps the second tint channel the same way as warp and draws the puff at
                // half width.
                case 4:
                    num2 = 1f;
                    if (p.frame > 0.4f)
                    {
                        num2 = (0.5f - p.frame) * 10f;
                    }

                    num5 += (0.5f - p.frame) * 2f;
                    num4 = 0.5f;
                    break;
                case 2:
                    num = 1f;
                    break;
                case 3:
                    num = 0.2f;
                    num2 = 0.2f;
                    num3 = 0.2f;
                    num5 += 0.5f - p.frame;
                    break;
                case 5:
                    if (p.owner > -1 && CharMgr.character[p.owner].exists)
                    {
                        Vector2 vector2 = p.loc - CharMgr.character[p.owner].loc;
                        if (CharMgr.character[p.owner].playerIdx > -1)
                        {
                            vector2 = p.loc - CharMgr.character[p.owner].draw.drawWaist;
                        }

                        num5 = 0.5f;
                        num4 = 0.5f;
                        // When the offset exactly matches the stored one, the puff stays at half
                        // scale with zero tint. When it differs, the puff is drawn at the
                        // midpoint, turned along the gap and widened by 0.06 per unit of distance.
                        // A gap of 20 gives width 1.7 and lowers the fourth value by 0.1.
                        if (vector2.X != p.traj.X || vector2.Y != p.traj.Y)
                        {
                            p.rotation = Trig.GetAngle(vector2, p.traj);
                            vector = p.loc - (vector2 - p.traj) * 0.5f;
                            float num8 = (vector2 - p.traj).Length();
                            num5 = 0.5f;
                            num4 = 0.5f + num8 * 0.06f;
                            if (num8 > 10f)
                            {
                                num7 -= (num8 - 10f) * 0.01f;
                            }

                            num = 0.25f;
                            num2 = 0.2f;
                            num3 = 0f;
                        }
                    }

                    break;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(vector, 0), p.flags, ScrollManager.cannedDepth[0] * new Vector2(num4, num5) * num6, p.rotation, num, num2, num3, num7, 0.65005f);
        }
    }
}
