/*
 * Shows a rune glyph with a random sprite from 154 to 171. It stays hidden until frame falls to
 * 0.5 and is then tinted by aux. GetList maps an element value to a particle list index, which
 * spawners can use to place runes.
 */
using Common;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.runic
{
    public class RunicRune : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.owner = owner;
            // Life is 0.5 to 0.7, but Draw hides the rune above 0.5. Each rune therefore appears
            // after a random delay of up to 0.2.
            p.frame = hv.GetRandomFloat(0.5f, 0.7f);
            p.rDir = 0f;
            int aux2 = p.aux;
            // For aux 15, face picks between two tints. Draw treats face 0 as one tint and any
            // other value as the other.
            if (aux2 == 15)
            {
                p.face = hv.GetRandomInt(0, 2);
            }

            // The flags argument is ignored. Flags always becomes a random rune sprite.
            p.flags = hv.GetRandomIntIncl(154, 171);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // rDir is set to 0 in Init, so runes do not spin unless it is changed elsewhere.
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override int GetList(int elem)
        {
            // Elements 3, 4, 6, 8, 18 and 28 map to list 1, 20 maps to 0, 19 maps to 7, and all
            // other values map to 2.
            switch (elem)
            {
                case 3:
                    return 1;
                case 20:
                    return 0;
                case 4:
                case 6:
                case 8:
                case 18:
                case 28:
                    return 1;
                case 19:
                    return 7;
                default:
                    return 2;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame > 0.5f)
            {
                return;
            }

            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float num = 1f;
            float num2 = 1f;
            float num3 = 1f;
            float num4 = 1f;
            // The fade rises from 0 at frame 0.5 to 1 at frame 0.4, then falls linearly to 0.
            // Frame 0.45 and frame 0.2 both give 0.5.
            if (p.frame > 0.4f)
            {
                num4 = (0.5f - p.frame) * 10f;
            }
            else
            {
                num4 = p.frame / 0.4f;
            }

            int num5 = p.aux;
            switch (num5)
            {
                // Aux picks the tint. Any aux not listed keeps the white default.
                case 145:
                    num = 1f;
                    num2 = 1f;
                    num3 = 0.4f;
                    break;
                case 19:
                    num = 1f;
                    num2 = 0f;
                    num3 = 0f;
                    break;
                case 14:
                    num = 0.9f;
                    num2 = 0.8f;
                    num3 = 1f;
                    break;
                case 38:
                    num = 0.4f;
                    num2 = 0.4f;
                    num3 = 1f;
                    break;
                case 41:
                    num = 1f;
                    num2 = 0.1f;
                    num3 = 0.1f;
                    break;
                case 37:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0.6f;
                    break;
                case 9:
                    num = 1f;
                    num2 = 0.5f;
                    num3 = 0.7f;
                    break;
                case 6:
                    num = 0.6f;
                    num2 = 0.5f;
                    num3 = 0.4f;
                    break;
                case 8:
                    num = 0.1f;
                    num2 = 0.4f;
                    num3 = 0.1f;
                    break;
                case 28:
                    num = 0.6f;
                    num2 = 0.6f;
                    num3 = 0.6f;
                    break;
                case 5:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0.5f;
                    break;
                case 15:
                    num5 = p.face;
                    if (num5 == 0)
                    {
                        num = 1f;
                        num2 = 1f;
                        num3 = 0.6f;
                    }
                    else
                    {
                        num = 1f;
                        num2 = 0.6f;
                        num3 = 1f;
                    }

                    break;
                case 10:
                    num = 1f;
                    num2 = 0.1f;
                    num3 = 0.1f;
                    break;
                case 17:
                    num = 1f;
                    num2 = 0f;
                    num3 = 0f;
                    break;
                case 4:
                    num = 0.6f;
                    num2 = 0.55f;
                    num3 = 0.5f;
                    break;
                case 1:
                    num = 0.2f;
                    num2 = 0.3f;
                    num3 = 0.5f;
                    break;
                case 0:
                    num = 1f;
                    num2 = 0.5f;
                    num3 = 0f;
                    break;
                case 13:
                    // The first two tint channels fall with frame. At frame 0.25 they are 0.8 and
                    // 0.9, and above frame 0.25 they can exceed 1.
                    num = 0.8f * p.frame * 4f;
                    num2 = 0.9f * p.frame * 4f;
                    num3 = 1f;
                    break;
                case 3:
                    num = 0f;
                    num2 = 0.7f;
                    num3 = 0f;
                    break;
                case 16:
                    num = 1f;
                    num2 = 0.9f;
                    num3 = 0.8f;
                    break;
                case 20:
                    num = 0.5f;
                    num2 = 1f;
                    num3 = 0.5f;
                    break;
                case 54:
                    num = 0.5f;
                    num2 = 0.8f;
                    num3 = 1f;
                    break;
                case 55:
                    num = 1f;
                    num2 = 0.8f;
                    num3 = 0f;
                    break;
                case 2:
                    num = 1f;
                    num2 = 1f;
                    num3 = 0f;
                    break;
                case 18:
                    num = 0.6f;
                    num2 = 0.4f;
                    num3 = 0.6f;
                    break;
            }

            // Runes are always drawn at half scale, and the size field is not used.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(1f, 1f) * 0.5f * ScrollManager.cannedDepth[0], p.rotation, num, num2, num3, num4, 0.65005f);
        }
    }
}
