/*
 * A spinning rune or spark particle that emitters such as RunicStreamSource spawn with their own
 * aux. Init stores a glyph sprite index in p.flags, and aux chooses the list through GetList and
 * the tint, scale and lights in Draw. Auxes without a named case share the default look, while the
 * five named kinds each have their own. Update only spins the particle by rDir and leaves movement
 * to base.Update.
 */
using Common;

/*
p.frame
    lifetime

p.flags
   sprite index

p.aux
    type of particle

*/

namespace ProjectMage.particles.particles.runic
{
    public class RunicMagicTrail : BaseParticle
    {
        /// <summary>
        /// Kinds of their own, above the element and stream-source auxes that RunicMagicProjectile
        /// and RunicStreamSource pass on to their runes.
        /// </summary>
        public const int AUX_RUNICROD = 60, AUX_RUNICROD_BLACK = 61, AUX_SHOCK = 62, AUX_SPARK_KINETIC = 63, AUX_COMBUSTSPLODE = 64;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            // The flags argument is stored here and overwritten two lines later with a glyph index
            // from hv.GetRandomIntIncl(Sprites.SPRITE_GLYPH_1, Sprites.SPRITE_GLYPH_8).
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;

            p.frame = 0.5f;
            p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_GLYPH_1, Sprites.SPRITE_GLYPH_8);
            p.rDir = hv.GetRandomFloat(-2, 2);

            switch (p.aux)
            {
                // RUNICROD_BLACK swaps the glyph for a spark sprite and starts at frame 0.25.
                // COMBUSTSPLODE gets a start between 0.5 and 0.6, a slower spin range, size 1 and
                // a face value from hv.GetRandomInt(0, 2).
                case AUX_RUNICROD_BLACK:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_SPARK_1, Sprites.SPRITE_SPARK_4);
                    p.frame = 0.25f;
                    break;
                case AUX_COMBUSTSPLODE:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_GLYPH_1, Sprites.SPRITE_GLYPH_8);
                    p.frame = hv.GetRandomFloat(0.5f, 0.6f);
                    p.rotation = rotation  ;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size = 1;
                    p.face = hv.GetRandomInt(0, 2);
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// RunicStreamSource passes its aux here to choose the list for the trails it spawns. Aux 0
        /// and any aux not named go to FORE_ADD, so its kinds 1, 9, 11 and 36 all land there;
        /// SHOCK, SPARK_KINETIC and COMBUSTSPLODE use FORE_NORMAL.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 0: return ParticleManager.FORE_ADD;
                case AUX_SHOCK: 
                case AUX_SPARK_KINETIC:
                case AUX_COMBUSTSPLODE:
                    return ParticleManager.FORE_NORMAL;
            }
            return ParticleManager.FORE_ADD;
        }


        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            float alpha = 1;
            float r = 1;
            float g = 1;

            float bigLight = 1; float littleLight = 1;


            float frame = p.frame;

            float size = p.size;

            int frameIdx = p.flags;
            float rotation = p.rotation;

            switch (p.aux)
            {

                case AUX_SHOCK:
                    // SHOCK takes its sprite (107 or 108) and one of four quarter-turn
                    // orientations from hv on each draw. Odd turns swap which scale component is
                    // 1.0 and which is 0.65, and its r and g values fade with frame.
                    frameIdx = hv.GetRandomIntIncl(107, 108);
                    size *= 4;
                    int sub = hv.GetRandomInt(0, 4);
                    switch (sub)
                    {
                        case 0:
                            bigLight = 1.0f;
                            littleLight = 0.65f;
                            break;
                        case 1:
                            littleLight = 1.0f;
                            bigLight = 0.65f;
                            rotation += MathHelper.PiOver2;
                            break;
                        case 2:
                            bigLight = 1.0f;
                            littleLight = 0.65f;
                            rotation += MathHelper.PiOver2*2;
                            break;
                        case 3:
                            littleLight = 1.0f;
                            bigLight = 0.65f;
                            rotation += MathHelper.PiOver2 * 3;
                            break;
                    }
                    alpha = 0.6f;
                    r = p.frame;
                    g = p.frame * 0.9f;

                    frame = p.frame*2;
                    break;

                case AUX_SPARK_KINETIC:
                     
                    // SPARK_KINETIC passes 0 in the alpha and g places and 3 * frame as r. At
                    // frame 0.5 that gives r 1.5, bigLight 1 and littleLight 0.45.
                    alpha = 0;
                    r = p.frame * 3f;
                    g = 0;
                    bigLight = 1 + (0.5f - p.frame);
                    littleLight = (0.4f + p.frame) * .5f;

                    size = 0.6f;

                    frame = p.frame*3;
                    break;
                case AUX_RUNICROD:
                    alpha = 1;
                    r = 0.2f;
                    g = 0.2f;

                    bigLight = 1 + (0.5f - p.frame);
                    littleLight = .2f + p.frame * .2f;

                    size = 1.2f;

                    frame = p.frame *4;

                    break;
                case AUX_RUNICROD_BLACK:
                    alpha = 1;
                    r = 0.8f;
                    g = 0.6f;

                    bigLight = 1 + (0.5f - p.frame);
                    littleLight = .2f + p.frame * .2f;

                    size = 1.2f;

                    frame = p.frame*4;
                    break;
                case AUX_COMBUSTSPLODE:
                    // COMBUSTSPLODE tints by glyph parity. Its frame value is twice p.frame, or (1
                    // - p.frame) * 5 above 0.8, then times 0.6, so frame 0.9 gives 0.5 * 0.6 =
                    // 0.3.
                    if (p.flags % 2 == 0)
                    {
                        alpha = 0.6f;
                        r = 0.4f;
                        g = 0.6f;
                    }
                    else
                    {
                        alpha = 0.4f;
                        r = 0.6f;
                        g = 0.4f;
                    }
                    frame = p.frame*2;
                    if (p.frame > 0.8f)
                    {
                        frame = (1 - p.frame)*5;
                    }
                    frame *= 0.6f;
                    littleLight = .5f;

                    break;
                default:
                    // This is the look for every other aux, the stream-source kinds included. At
                    // frame 0.5 the scale pair is 1 and 0.9, each times 0.6.
                    alpha = 0.9f;
                    r = .95f;
                    bigLight = 1 + (0.5f - p.frame);
                    littleLight = (0.4f + p.frame);

                    size = 0.6f;

                    break;
            }

            Common.Vector2 spot = ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE);

            // alpha, r and g are passed in the places where Breath's draws pass r, g and b, and
            // the scale is multiplied by size and the INTERFACE depth.
            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, frameIdx,
                new Vector2(bigLight, littleLight) * size * ScrollManager.cannedDepth[ScrollManager.INTERFACE], rotation, alpha, r, g,frame,
                0.65005f);

        }

    }
}
