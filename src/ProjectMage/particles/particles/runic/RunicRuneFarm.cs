/*
 * Spawns a spreading field of catalog-118 particles and draws nothing itself. Each time frame
 * crosses a 1/30 step, up to four times, it spawns rows that reach wider with each step. Each
 * spawn uses list GetList(aux) and passes this particle's aux and owner.
 */
using Common;
namespace ProjectMage.particles.particles.runic
{
    public class RunicRuneFarm : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 0.5f;
            p.rDir = 0f;
            p.face = 0;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            // Face counts the steps taken. It starts at 0 and stops the spawning once it reaches
            // 4.
            if (p.face < 4 && (int)(p.frame * 30f) != (int)(frame * 30f))
            {
                p.face++;
                float num = p.face * 0.1f;
                int num2 = 0;
                int num3 = 6;
                if (p.face > 3)
                {
                    num2 = 2;
                    num3 = 4;
                }

                // Steps 1 to 3 try three rows of two (i 0 to 5). Step 4 tries only the middle row.
                for (int i = num2; i < num3; i++)
                {
                    if (hv.CoinToss(0.75f))
                    {
                        Vector2 vector = p.loc;
                        // Each pair sits at plus or minus (face*0.1+0.01)*475 from the centre, so
                        // step 1 places it at 52.25 either side. The rows sit at -40, 0 and 40,
                        // and each spot has a 75% chance.
                        vector.X += (num + 0.01f) * (i % 2 - 0.5f) * 950f;
                        vector.Y += i / 2 * 40f - 40f;
                        ParticleManager.AddParticle(ParticleCatalog.particle[118].GetList(p.aux), 118, vector, default(Vector2), 0f, 0f, 0, p.aux, p.owner);
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
        }
    }
}
