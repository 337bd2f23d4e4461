/*
 * Floats a large, faint, spinning grey wisp for two seconds. Its movement and spin scale with the
 * session's restock speed plus 0.2, while its lifetime does not.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class RestWisp : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {

            p.frame = 2f;
            p.loc = loc;
            p.traj = traj;
            p.size = hv.GetRandomFloat(4.0f, 5.0f);
            p.rotation = hv.GetRandomFloat(0f, (float)(hv.TWOPI));
            p.rDir = hv.GetRandomFloat(-3f, 3f);
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.face = aux;
            p.owner = owner;
            p.grounded = false;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Even at a restock speed of 0 the wisp still moves, at 0.2 of its trajectory.
            float slow = ((ProjectMage.gamestate.GameSessionMgr.gameSession.GetRestockSpeed())) +0.2f;
            
            p.loc += p.traj * frameTime * slow;
            p.rotation += p.rDir * frameTime * slow;
            p.frame -= frameTime;
            if(p.frame <= 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {

            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float imgScale = ScrollManager.cannedDepth[0];
            // A wisp more than 10% of the screen width past the left edge has its frame set to 0,
            // so the next Update removes it.
            if(screenLoc.X < ScrollManager.screenSize.X * -0.1f){
                p.frame = 0f;
            }

            // Alpha rises from 0 to 1 as frame falls from 2 to 1, then falls back to 0, and is
            // drawn at 0.35 of that.
            float r = 0.7f, g = 0.7f, b = 0.7f, a = p.frame > 1f ? 2 - p.frame : p.frame;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(1,1) * p.size * imgScale, p.rotation, r, g, b, a * 0.35f);
        }
    }
}
