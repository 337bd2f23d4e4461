/*
 * Draws one flat sprite, four times wider than tall, from a random image between 9 and 16, then
 * calls the base Draw. Its scale grows as p.frame falls from 1, and its alpha rises and falls
 * around frame .5. Update adds nothing to the base behaviour.
 */
using Common;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic {
    public class MageBase : BaseParticle {
        public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner ) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1f;
            p.rDir = 0f;

            p.flags = hv.GetRandomIntIncl( 9, 16 );
            p.owner = owner;

            base.Init( p, loc, traj, size, rotation, flags, aux, owner );
        }

        public override void Update( Particle p, float frameTime ) {
            base.Update( p, frameTime );
        }

        public override void Draw( Particle p, float brite ) {
            Vector2 loc = ScrollManager.GetScreenLoc( p.loc, 0 );
            // The scale factor is 1 at frame 1 and 1.65 at frame 0.
            float depth = ScrollManager.cannedDepth[0] * p.size * ( 1f + ( 1f - p.frame ) * .65f );
            // This is a triangle that peaks at .5 when frame is .5. After the .25 factor below,
            // the most alpha is .125.
            float alpha = ( p.frame > .5f ) ? 1f - p.frame : p.frame;

            Textures.tex[ParticleManager.spritesTexIdx].Draw( loc, p.flags,
                new Vector2( 1f, .25f ) * depth * new Vector2( 1f, 1f ), p.rotation, 1f, 1f, 1f, alpha * .25f,
                .65005004f );

            base.Draw( p, brite );
        }

    }
}
