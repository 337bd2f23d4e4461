/*
 * Draws short-lived motes around a door, tinted red when the flags argument (kept in face) is
 * FACE_LOCKED and green when it is FACE_OPEN. aux picks ambient, sparkle or blast behaviour. Every
 * mote moves along its trajectory, spins and lives for one unit of frame. Draw builds a triangular
 * alpha that peaks at 0.5.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class MageDoor : BaseParticle
    {
        public const int AUX_AMBIENT = 0;
        public const int AUX_SPARKLE = 1;
        public const int AUX_BLAST = 2;
        public const int FACE_LOCKED = 0;
        public const int FACE_OPEN = 1;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.frame = 1f;
            p.traj = traj;
            p.loc = loc;
            p.aux = aux;
            // The sprite is a random index in 9..16, except for sparkles, which switch to 0 below.
            // size is fixed at 1 whatever is passed in.
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.owner = owner;
            p.size = 1f;
            // The starting rotation follows the direction of traj.
            p.rotation = Trig.GetAngle(p.traj, default(Vector2));
            p.rDir = hv.GetRandomFloat(-2f,2f);
            p.face = flags;
            switch (p.aux){
                case AUX_AMBIENT:
                    // Ambient motes scale only their horizontal speed, by a random factor of
                    // 0..100.
                    p.traj.X *= hv.GetRandomFloat(0f, 100f);
	                break;
                case AUX_SPARKLE:
                    p.flags = 0;
	                break;
            }


            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;
            p.frame -= frameTime;
            p.loc += p.traj * frameTime;
            p.rotation += p.rDir * frameTime;
            // Sparkles get a random nudge of up to 10 per axis at each tenth-second boundary, so
            // they wander.
            if( (int)(p.frame * 10) != (int)(prevFrame * 10) && p.aux == AUX_SPARKLE){
                p.traj += hv.GetRandomVec2(-10f,10f,-10f,10f);
            }
            if (p.frame < 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {
            float r = 1f, g = 1f, b = 1f, a = 1f, xScale = 1f, yScale = 1f, rotation = p.rotation;
            a = p.frame;
            // Alpha is 0 at frame 1 and at frame 0, and reaches 0.5 at frame 0.5.
            if(p.frame > 0.5f){
                a = 1f - p.frame;
            }
            switch(p.face){
                case FACE_LOCKED:
                    g = 0f;
                    b = 0f;
	                break;
                case FACE_OPEN:
                    r = 0f;
                    b = 0f;
	                break;
            }
            switch(p.aux){
                case AUX_AMBIENT:
                    xScale = yScale = 0.75f;
                    // Ambient motes stay faint; their alpha tops out at 0.2.
                    if(a > 0.2f){
                        a = 0.2f;
                    }
                    break;
                case AUX_SPARKLE:
                    // Sparkles are tiny: scale (0.5-a)*0.1 runs from 0.05 when dimmest down to 0
                    // at the 0.5 peak. Alpha triples and each channel gains 0.6, so a locked
                    // sparkle draws as (1.6, 0.6, 0.6).
                    xScale = yScale = (0.5f - a) * 0.1f;
                    a *= 3f;
                    r += 0.6f;
                    g += 0.6f;
                    b += 0.6f;
	                break;
            }
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0] * new Vector2(xScale, yScale) * p.size, rotation, r, g, b, a);
        }
    }
}
