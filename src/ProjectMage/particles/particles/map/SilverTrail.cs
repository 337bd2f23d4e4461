/*
 * Shows a brief silver trail sprite that swells and shrinks over 0.2 of frame without moving. Init
 * can add a random start delay, during which Draw shows nothing.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class SilverTrail : BaseParticle
    {
        public const int AUX_TRAIL = 0;
        public const int AUX_PICKUP = 1;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            
            p.frame = 0.2f;
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = 0;
            // aux is always reset to AUX_TRAIL; passing AUX_PICKUP only adds up to 0.15 of delay.
            p.aux = AUX_TRAIL;
            p.owner = owner;
            p.grounded = false;
            if(aux == AUX_PICKUP){
                p.frame += hv.GetRandomFloat(0f, 0.15f);
            }
            p.rDir = hv.GetRandomFloat(-0.5f,0.5f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.frame -= frameTime;
            if (p.frame <= 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {
            // Frame values above 0.2 are the delay.
            if(p.frame > 0.2f){ 
                return;
            }

            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float imgScale = ScrollManager.cannedDepth[0] * p.size;
            float alpha = 1f;
            // Scale rises from 0 at frame 0.2 to full size at 0.1, then falls back to 0. For
            // example, frame 0.15 gives half size.
            if(p.frame > 0.1f){
                imgScale *= (0.2f - p.frame) * 10;
            }else{
                imgScale *= p.frame * 10;
            }
            float a = 1f;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(1,1) * imgScale, p.rotation, a, a, a, alpha);
        }
    }
}
