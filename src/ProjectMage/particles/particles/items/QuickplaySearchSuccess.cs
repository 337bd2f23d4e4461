/*
 * Animates the pieces of the burst from a finished or cancelled search. Flags is both the sprite
 * id and the piece kind, and aux carries the item kind from QuickplaySearchParticle for colour.
 * Flags 0 is a flash, 94 and 95 are spinning rings, and any other value is a spark that slows down
 * on fixed frame steps. Init sets life and spin per kind, Update spins and damps, and Draw colours
 * by aux, sizes by kind and draws the flash twice.
 */
using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.items
{
    public class QuickplaySearchSuccess : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 0.5f;
            p.flags = flags;
            switch (p.flags)
            {
                // The flash never spins and always starts unrotated.
                case 0: p.rDir = 0; p.rotation = 0; break;
                case 94:
                case 95:
                    // Rings spin at 1 rad/s.
                    p.rDir = 1.0f;
                    break;
                default:
                    p.rDir = 0;
                    switch (p.aux)
                    {
                        case QuickplaySearchParticle.AUX_CANCEL_SEARCH:
                        case QuickplaySearchParticle.AUX_RESET_TIMER:
                        case QuickplaySearchParticle.AUX_BURNER:
                        case QuickplaySearchParticle.AUX_CENSER_BURST:
                            // Sparks from the cancel, reset, burner and censer kinds live longer:
                            // 1.0–1.5 instead of 0.5.
                            p.frame = hv.GetRandomFloat(1.0f, 1.5f);
                            break;
                    }
                    break;
            }
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            // There is no exists check here; this block changes only the trajectory.
            switch (p.flags)
            {
                case 0:
                case 94:
                case 95:
                    break;
                default:
                    switch (p.aux)
                    {
                        case QuickplaySearchParticle.AUX_CANCEL_SEARCH:
                        case QuickplaySearchParticle.AUX_RESET_TIMER:
                        case QuickplaySearchParticle.AUX_CENSER_BURST:
                            // At each 1/30 step, sparks of the cancel, reset and censer kinds keep
                            // 90% of their speed; all other sparks keep 70%.
                            if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            {
                                p.traj *= 0.9f;
                            }
                            break;
                        default:
                            if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            {
                                p.traj *= 0.7f;
                            }
                            break;
                    }
                    break;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float scalex = 1.0f;
            float scaley = 1.0f;
            float scale = p.size;
            float r = 1.0f;
            float g = 1.0f;
            float b = 1.0f;
            float a = 1.0f;
            int id = p.flags;

            // Alpha starts at frame*2: 1 at the usual start of 0.5, and 2–3 for the longer-lived
            // sparks.
            a = p.frame * 2;
            switch (p.aux)
            {
                // Colour comes from the item kind; kinds not listed stay white.
                case QuickplaySearchParticle.AUX_BLUE_CANDLE: b = 1; r = 0.1f; g = 0.1f; break;
                case QuickplaySearchParticle.AUX_JOIN_CANDLE: b = 0.6f; r = 0.6f; g = 0.6f; break;
                case QuickplaySearchParticle.AUX_HOST_CANDLE: r = 1; g = 0.7f; b = 0.1f; break;
                case QuickplaySearchParticle.AUX_INVASION_CANDLE: r = 1; g = 0.2f; b = 0.2f; break;
                case QuickplaySearchParticle.AUX_CHAOS_TEETH: r = 1; g = 0.3f; b = 1; break;
                case QuickplaySearchParticle.AUX_SHROUD_PAGE: r = 1; g = 0.2f; b = 0.2f; break;
                case QuickplaySearchParticle.AUX_CANCEL_SEARCH:
                case QuickplaySearchParticle.AUX_RESET_TIMER:
                case QuickplaySearchParticle.AUX_CENSER_BURST:
                    r = 0; g = 1; b = 0.3f; break;
                case QuickplaySearchParticle.AUX_BURNER:
                    r = 0; g = 1; b = 0.3f; break;
            }
            switch (p.flags)
            {
                case 94:
                case 95:
                    // Rings grow as frame falls, ignoring size: 0 at 0.5, 0.5 at 0.25, and 1 at 0.
                    scale = (0.5f - p.frame) * 2;
                    switch (p.aux)
                    {
                        case QuickplaySearchParticle.AUX_BURNER: a *= 1; break;
                        case QuickplaySearchParticle.AUX_CANCEL_SEARCH:
                        case QuickplaySearchParticle.AUX_RESET_TIMER:
                        case QuickplaySearchParticle.AUX_CENSER_BURST: a *= 2; break;
                        default: a *= 0.5f; break;
                    }
                    break;
                case 120:
                case 121:
                case 122:
                case 123:
                    // Sparks stretch with speed but never below 0.5: speed 300 still gives 0.5,
                    // and speed 1500 gives 1.5.
                    scalex = p.traj.Length() * 0.001f;
                    scaley = 0.5f;
                    if (scalex < 0.5f)
                    {
                        scalex = 0.5f;
                    }
                    switch (p.aux)
                    {
                        case QuickplaySearchParticle.AUX_CANCEL_SEARCH:
                        case QuickplaySearchParticle.AUX_RESET_TIMER:
                        case QuickplaySearchParticle.AUX_CENSER_BURST: scale *= 0.5f; break;
                    }
                    break;
                case 0:
                    scalex = 0.5f - p.frame;
                    scaley = 0.5f - p.frame;

                    // The flash first draws as a growing square. It then sets up a thin bar 0.125
                    // high whose width goes from 2.125 at frame 0.5 to 4.125 at 0; the common call
                    // below draws the bar.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, r, g, b, a);
                    scaley = 0.125f;
                    scalex = 0.125f + (1 - p.frame) * 4;
                    break;
            }

            // Every kind draws here; for the flash this is its second draw.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), id, new Vector2(scalex, scaley) * scale * ScrollManager.cannedDepth[0], p.rotation, r, g, b, a);
        }
    }
}
