/*
 * Drifts a faint grey mote for ten seconds on a random parallax layer, spinning slowly. Draw uses
 * the layer stored in face for both screen position and scale.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class OutroParticle : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            
            p.frame = 10f;
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.rDir = hv.GetRandomFloat(-0.2f, 0.2f);
            p.flags = hv.GetRandomIntIncl(9, 16);
            // face holds a random layer from 0 to 8, which Draw passes to ScrollManager.
            p.face = hv.GetRandomIntIncl(0, 8);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            p.loc += p.traj * frameTime;
            p.frame -= frameTime;
            if(p.frame <= 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {
            int layer = p.face;
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc,layer);
            float imgScale = ScrollManager.cannedDepth[layer];
            // The mote is drawn only while it is within half a screen height above or below the
            // screen.
            if(screenLoc.Y > ScrollManager.screenSize.Y * -0.5f && screenLoc.Y < ScrollManager.screenSize.Y * 1.5f){
                float alpha = 1f;
                // Alpha ramps from 0 to 1 over the first five seconds and back to 0 over the last
                // five, then is halved. For example, frame 7.5 gives 0.5, which is drawn at 0.25.
                if(p.frame > 5f){
                    alpha = (10f - p.frame) / 5f;
                }else{
                    alpha = p.frame / 5f;
                }

                texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, imgScale * p.size * new Vector2(1f,1f), p.rotation, 0.5f, 0.5f, 0.5f, alpha * 0.5f);
            }
        }
    }
}
