/*
 * Spawns effects around a character, with aux picking the behaviour. Aux 7 starts at frame .5 and
 * places type 27 aux 8 particles at random spots near itself on each tenth of frame crossed. Aux
 * 12 plays the windblast sound when it spawns, starts at .25, and emits type 31 aux 13 gusts on
 * each twentieth, driven sideways by the owner's face value. Both spawn only while the owner index
 * is non-negative and that character exists. Draw and GetList defer to the base.
 */
using Common;

using ProjectMage.character;

namespace ProjectMage.particles.particles.runic
{
    public class RunicMagicOrbFarm : BaseParticle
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
            p.frame = 1;
            switch (p.aux)
            {
                case 7: //sp wisps
                    p.frame = .5f;
                    break;
                case 12: //wind
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "windblast", p.loc);
                    p.frame = .25f;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            base.Update(p, frameTime);

            switch (p.aux)
            {
                case 7: //sp wisps
                    if (p.owner > -1 && CharMgr.character[p.owner].exists && 
                        (int)(lastFrame * 10) != (int)(p.frame * 10))
                    {
                        // The owner's face value is passed as flags to the spawned particle.
                        ParticleManager.AddParticle(ParticleCatalog.particle[27].GetList(8), 27,
                            p.loc + hv.GetRandomVec2(-50, 50, -200, 0), new Vector2(), 0, 0,
                            CharMgr.character[p.owner].face, 8, p.owner);
                    }
                    break;
                case 12: //wind dance
                    if (p.owner > -1 && CharMgr.character[p.owner].exists && 
                        (int)(lastFrame * 20) != (int)(p.frame * 20))
                    {
                        // Horizontal speed is (face - .5) * 3000, so face 1 gives +1500 and face 0
                        // gives -1500.
                        ParticleManager.AddParticle(ParticleCatalog.particle[31].GetList(13), 31,
                            p.loc + hv.GetRandomVec2(-150, 150, -100, 0),
                             new Vector2(((CharMgr.character[p.owner].face)-.5f) * 3000, 0), 
                             0, 0, CharMgr.character[p.owner].face, 13, p.owner);
                    }
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            base.Draw(p, brite);
        }

        public override int GetList(int elem)
        {
            return base.GetList(elem);
        }
    }
}
