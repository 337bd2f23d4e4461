/*
 * A particle whose look and drift are chosen by p.aux. Init stores the spawn values on the
 * Particle and puts a random sprite index into p.flags, which Draw later uses as the image index.
 * Update turns the particle by rDir and, whenever p.frame crosses a tenth during base.Update,
 * nudges its trajectory at random. Draw works out colour, stretch, scale and alpha from p.aux and
 * p.frame, then draws one sprite from the shared particle sheet.
 */
using Common;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic {
    public class FactionHint : BaseParticle {

        /// <summary>
        /// Values of p.aux that pick the warp variants in Draw. Only AUX_CHAOS_WARP is also handled
        /// in Init, where it picks sprites 31–33.
        /// </summary>
        public const int AUX_WARP = 32;
        public const int AUX_BLUEHEART_WARP = 33;
        public const int AUX_SHROUD_WARP = 34;
        public const int AUX_CHAOS_WARP = 35;

        public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner ) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // This random sprite index, 9 to 16 inclusive, stays in place for every aux value the
            // switch below does not override.
            p.flags = hv.GetRandomIntIncl( 9, 16 );
            p.aux = aux;
            p.owner = owner;
            p.frame = 1f;

            p.rDir = 0f;

            // Aux 4 and 2 always use image 0. Aux 7 and chaos warp pick 31 to 33, with
            // AUX_BLUEHEART_WARP used here only as the number 33.
            switch( p.aux ) {
                case 4:
                    p.flags = 0;
                    break;
                case 2:
                    p.flags = 0;
                    break;
                case 7:
                case AUX_CHAOS_WARP:
                    p.flags = hv.GetRandomIntIncl( 31, AUX_BLUEHEART_WARP );
                    break;
            }

            // The base receives the caller's flags argument, not the random p.flags chosen above.
            base.Init( p, loc, traj, size, rotation, flags, aux, owner );
        }

        public override void Update( Particle p, float frameTime ) {
            float oldFrame = p.frame;

            // rDir is zeroed in Init, so rotation only changes if something else sets rDir.
            p.rotation += p.rDir * frameTime;

            base.Update( p, frameTime );

            if( p.exists ) {
                // Truncating frame*10 makes this fire once per tenth crossed. For example, 0.73 to
                // 0.69 gives 7 against 6, so one nudge happens.
                if( (int)( oldFrame * 10f ) != (int)( p.frame * 10f ) ) {
                    switch( p.aux ) {
                        case 4:
                            // Aux 4 gets a random kick of up to 50 per axis, ten times the default
                            // of 5.
                            p.traj += hv.GetRandomVec2( -1f, 1f, -1f, 1f ) * 50f;
                            break;
                        default:
                            p.traj += hv.GetRandomVec2( -1f, 1f, -1f, 1f ) * 5f;
                            break;
                    }
                }
            }
        }

        public override void Draw( Particle p, float brite ) {
            float r = 1;
            float g = 1;
            float b = 1;

            float frame = p.frame;

            // Scale is zero at frame 1 and reaches p.size at frame 0. For example, frame .25 with
            // size 2 gives 1.5.
            float size = ( 1f - p.frame ) * p.size;

            float xSize = 2f;
            float ySize = 1f;

            // Folds frame around .5 and then halves it, so alpha peaks at .25 when frame is .5.
            // For example, frame .8 becomes .2 and then .1.
            if( p.frame > .5f ) {
                frame = 1f - p.frame;
            }

            frame *= .5f;

            switch( p.aux ) {
                case 3:
                    r = 1f;
                    g = 0f;
                    b = 0f;
                    break;
                case 4:
                    r = .35f;
                    g = .35f;
                    b = 1f;
                    xSize = 1f;
                    // Aux 4 is drawn square and fully opaque, with its own triangular size that
                    // peaks at .1 when frame is .5.
                    frame = 1f;
                    size = p.frame;
                    if( p.frame > .5f ) {
                        size = 1f - p.frame;
                    }
                    size *= .2f;
                    break;
                case 2:
                    r = 1f;
                    g = 1f;
                    b = 0f;
                    // Aux 2 is a thin line whose height is a tenth of its unit height.
                    ySize = .1f;
                    break;
                case 7:
                    r = 1f;
                    g = 0f;
                    b = 1f;
                    size *= .6f;
                    frame *= .8f;
                    break;
                case 6:
                    r = 1f;
                    g = 1f;
                    b = 1f;
                    break;
                case 5:
                    r = 0f;
                    g = 1f;
                    b = 1f;
                    break;
                case 0:
                    r = 1f;
                    g = 1f;
                    b = 1f;
                    break;
                case AUX_BLUEHEART_WARP:
                    r = 0f;
                    g = 1f;
                    b = .25f;
                    // Size becomes (2 - frame) * .5, which is .5 at frame 1 and 1 at frame 0.
                    // Alpha times 4 peaks at 1 when frame is .5.
                    size = ( 1f - p.frame + 1f ) * .5f;
                    frame *= 4f;
                    break;
                case AUX_SHROUD_WARP:
                    r = 0f;
                    g = 1f;
                    b = .5f;
                    size = ( 1f - p.frame + 1f ) * .5f;
                    frame *= 4f;
                    break;
                case AUX_CHAOS_WARP:
                    r = .25f;
                    g = 1f;
                    b = .25f;
                    size = ( 1f - p.frame + 1f ) * .5f;
                    frame *= 4f;
                    // Chaos warp uses the same curve as the other warps, then shrinks to 60%.
                    size *= .6f;
                    break;
                case AUX_WARP:
                    r = 0f;
                    g = 1f;
                    b = 0f;
                    // Plain AUX_WARP keeps the shrinking (1 - frame) size and only boosts alpha
                    // fourfold.
                    frame *= 4f;
                    break;

                default:
                    break;
            }

            // The on-screen size is (xSize, ySize) * size * cannedDepth[0]. p.flags chooses the
            // image, and the last argument .65005004f is the same in every Draw call in these
            // particles.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc( p.loc, 0 ), p.flags,
                new Vector2( xSize, ySize ) * size * ScrollManager.cannedDepth[0],
                p.rotation, r, g, b, frame, .65005004f );
        }
    }
}
