/*
 * Draws elemental aura specks around characters. The aux value holds two fields: aux / AUX_IDX
 * picks the mode (ground, wisp, hover or farm), and aux % AUX_IDX picks the element, which Draw
 * turns into a tint using the Magic constants. Init resets the trajectory by mode. Update advances
 * the particle; a farm-mode particle whose owner has a monster definition also emits new specks
 * each time its frame crosses a tenth. Draw shapes and shades each mode, and farm-mode particles
 * are never drawn themselves.
 */
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;
using Steamworks;

namespace ProjectMage.particles.particles.magic
{
    public class AuraBit : BaseParticle
    {
        /// <summary>
        /// Divisor that splits aux into mode and element. For example, aux 131 gives mode 131 / 128
        /// = 1 (wisp) and element 131 % 128 = 3.
        /// </summary>
        public const int AUX_IDX = 128;

        /// <summary>
        /// Mode codes, compared against aux / AUX_IDX in Init, Update and Draw.
        /// </summary>
        public const int AUX_GROUND = 0;
        public const int AUX_WISP = 1;
        public const int AUX_HOVER = 2;
        public const int AUX_FARM = 3;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 0.5f;
            // rDir only feeds the default tint in Draw, where it shades green and blue for
            // elements without their own colour.
            p.rDir = hv.GetRandomFloat(0, 1);
            // flags is passed by Draw to the texture draw as the cell to show.
            p.flags = hv.GetRandomInt(9, 17);
            p.owner = owner;
            // The caller's trajectory is replaced here. Only wisps move, using the vector from
            // hv.GetRandomVec2(-1, 1, -100, 0), and every other mode stands still. Farm also
            // starts at frame 1 instead of 0.5.
            switch(p.aux / AUX_IDX)
            {
                case AUX_WISP:
                    p.traj = hv.GetRandomVec2(-1, 1, -100, 0);
                    break;

                case AUX_FARM:
                    p.traj = new Vector2();
                    p.frame = 1;
                    break;

                default:
                    p.traj = new Vector2();
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            // While the boss splash is active, the particle's clock runs ten times as fast, and so
            // does its emission.
            if(GameSessionMgr.gameSession.bossSplash.active)
            {
                frameTime *= 10;
            }

            base.Update(p, frameTime);

            // Only farm-mode particles whose owner index lies inside the character array emit;
            // other modes just age.
            if(p.exists && (p.aux / AUX_IDX) == AUX_FARM && p.owner > -1 && p.owner < CharMgr.character.Length)
            {
                Character owner = CharMgr.character[p.owner];

                // Owners with a negative monsterIdx have no monsterDef entry to size the aura
                // from, so they emit nothing.
                if(owner.monsterIdx > -1)
                {
                    Bestiary.monsters.MonsterDef monDef = Bestiary.monsters.MonsterCatalog.monsterDef[owner.monsterIdx];

                    // Emits once each time frame crosses a multiple of 0.1, for example going from
                    // 0.31 to 0.29, so the emission rate follows the particle's own clock.
                    if((int)(p.frame * 10) != (int)(oldFrame * 10))
                    {
                        // The element is carried into every spawned particle, and each new aux
                        // adds a mode on top of it: +0 is ground, +AUX_IDX is wisp, and +256 is
                        // hover (256 / 128 = 2).
                        int auraElem = p.aux % AUX_IDX;
                        int list = GetList(auraElem);
                        int backList = ParticleManager.GetBackList(list);

                        // Owner state 0 gets a ground ring at the owner's location. Any other
                        // state gets a hover aura raised by half the monster's box height.
                        if(owner.state == 0)
                        {
                            ParticleManager.particleList[backList].AddParticle(20, owner.loc, new Vector2(), monDef.shadowWidth *0.1f, 0, 0, auraElem, p.owner);
                        }
                        else
                        {
                            ParticleManager.particleList[backList].AddParticle(20, owner.loc + new Vector2(0, monDef.boxHeight * -0.5f), new Vector2(), monDef.shadowWidth * 0.1f, 0, -1, auraElem + 256, p.owner);
                        }

                        // Two wisps at random points over the shadow area: one on the back list,
                        // behind, and one on the front list.
                        ParticleManager.particleList[backList].AddParticle(20, owner.loc + hv.GetRandomVec2(monDef.shadowWidth * -0.5f, monDef.shadowWidth * 0.5f, monDef.shadowHeight * -1f, monDef.shadowHeight * -0.1f), new Vector2(), monDef.boxHeight * 0.2f, 0, -1, auraElem + AUX_IDX, p.owner);
                        ParticleManager.particleList[list].AddParticle(20, owner.loc + hv.GetRandomVec2(monDef.shadowWidth * -0.5f, monDef.shadowWidth * 0.5f, monDef.shadowHeight * -1f, monDef.shadowHeight * -0.1f), new Vector2(), monDef.boxHeight * 0.2f, 0, -1, auraElem + AUX_IDX, p.owner);
                    }
                }
            }
        }

        /// <summary>
        /// Every element is sent to list 5.
        /// </summary>
        public override int GetList(int elem)
        {
            return 5;
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            float depth = ScrollManager.cannedDepth[0];
            float red = 1;
            float green = 1;
            float blue = 1;
            // Alpha rises and falls with frame and is clamped to 1. Frame 0.5 gives 0, 0.4 gives
            // (0.1 * 2) * 4 = 0.8, 0.25 gives 2, clamped to 1, and 0.1 gives 0.8.
            float alpha = (p.frame > 0.25f ? (0.5f - p.frame) * 2 : p.frame * 2) * 4;
            if(alpha > 1)
            {
                alpha = 1;
            }

            float wide = 1;
            float high = 1;

            // Tint by element. Elements not listed get a pink-to-white shade from rDir; for
            // example, rDir 0 gives (1, 0.5, 0.8) and rDir 1 gives (1, 1, 1).
            switch(p.aux % AUX_IDX)
            {
                case Magic.ELEM_FIRE:
                    red = 1;
                    green = 0.9f;
                    blue = 0.5f;
                    break;

                case Magic.ELEM_ICE:
                    red = 0.9f;
                    green = 0.9f;
                    blue = 1;
                    break;

                case Magic.ELEM_POISON:
                    red = 0.5f;
                    green = 1;
                    blue = 0.5f;
                    break;

                case Magic.ELEM_LIT:
                    red = 1;
                    green = 1;
                    blue = 0.8f;
                    break;

                case Magic.ELEM_AIR:
                    red = 0.8f;
                    green = 1;
                    blue = 1;
                    break;

                case Magic.ELEM_WATER:
                    red = 0.1f;
                    green = 0.5f;
                    blue = 1;
                    break;

                case Magic.ELEM_BOOKS:
                    red = 1;
                    green = 0.9f;
                    blue = 0.8f;
                    break;

                case Magic.ELEM_MIND:
                    red = 0.6f;
                    green = 0.5f;
                    blue = 0.6f;
                    break;

                case Magic.ELEM_MECH:
                    red = 0.6f;
                    green = 1;
                    blue = 0.6f;
                    break;

                default:
                    red = 1;
                    green = 0.5f + (p.rDir * 0.5f);
                    blue = 0.8f + (p.rDir * 0.2f);
                    break;
            }

            // Shape by mode. Ground is flattened to 30% height, and ground and hover scale by 1 +
            // (0.5 - frame) * 2, which is 1 at frame 0.5 and 2 at frame 0, at half brightness.
            // Wisps are narrow, with height 1 + (0.5 - frame). Farm returns before both the
            // texture draw and base.Draw.
            switch(p.aux / AUX_IDX)
            {
                case AUX_GROUND:
                    wide = 1;
                    high = 0.3f;
                    depth *= 1 + ((0.5f - p.frame) * 2);
                    red *= 0.5f;
                    green *= 0.5f;
                    blue *= 0.5f;
                    break;

                case AUX_HOVER:
                    wide = 1;
                    high = 1;
                    depth *= 1 + ((0.5f - p.frame) * 2);
                    red *= 0.5f;
                    green *= 0.5f;
                    blue *= 0.5f;
                    break;

                case AUX_WISP:
                    wide = 0.3f;
                    high = 1 + (0.5f - p.frame);
                    break;

                case AUX_FARM:
                    return;
            }

            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, p.flags, new Vector2(wide, high) * depth, p.rotation, red, green, blue, alpha, 0.65005f);

            base.Draw(p, brite);
        }
    }
}
