/*
 * Renders the glints around a loot pickup, tinted by a rarity tier. The tier arrives in Init's
 * flags argument, is stored in aux as flags*64 and is recovered by dividing in Draw. p.flags holds
 * either a random sprite or FLAG_STARBURST as a marker. Normal glints spin. The starburst variant,
 * requested with aux == 100, brakes its trajectory and is drawn as a stretched flash.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class Pickup : BaseParticle
    {
        const int RARITY_IDX = 64;
        public const int FLAG_STARBURST = 100;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // The sprite comes from GetRandomInt(9, 17); it is replaced by FLAG_STARBURST below
            // when the starburst variant is requested.
            p.flags = hv.GetRandomInt(9, 17);
            // For example, rarity 3 becomes aux 192, and Draw's aux/64 gives back 3.
            p.aux = flags * RARITY_IDX;
            p.owner = owner;

            // Each glint gets a short random life of 0.4-0.8.
            p.frame = hv.GetRandomFloat(0.4f, 0.8f);
            if(aux == FLAG_STARBURST){
                p.flags = FLAG_STARBURST;
                p.rDir = 0f;
            }else{
                p.rDir = hv.GetRandomFloat(-2f, 2f);
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {

            float prevFrame = p.frame;
            // The starburst braking and spin below run only if the particle still exists after
            // TrimFrame and base.Update.
            TrimFrame(p, frameTime);
            base.Update(p, frameTime);
            

            if(p.exists){
                if(p.flags == FLAG_STARBURST){
                    if((int)(p.frame * 30) != (int)(prevFrame * 30)){
                        // Starburst speed drops by 40% at every 1/30 boundary.
                        p.traj *= 0.6f;
                    }
                }else{
                    p.rotation += p.rDir * frameTime;
                }
            }

        }

        public override void Draw(Particle p, float brite)
        {
            float r = 1f, g = 1f, b = 1f, imgScale = ScrollManager.cannedDepth[0];
            int imgIdx = p.flags;
            // alpha starts between 0.8 and 1.6 and falls with frame, while scale grows by up to
            // 0.1 as frame drops toward 0.
            float xStretch = 1f, yStretch = 1f, alpha = p.frame * 2;
            float scale = p.size + ((1 - p.frame) * 0.1f);
            // Tier tints: 0 grey, 1 blue, 2 magenta, 3 yellow, and 4 orange at 1.5 times the size.
            switch ( (int)(p.aux / RARITY_IDX) ){
                case 0:
                    r = 0.75f;
                    g = 0.75f;
                    b = 0.75f;
	                break;
                case 1:
                    r = 0.25f;
                    g = 0.25f;
	                break;
                case 2:
                    g = 0.25f;
	                break;
                case 3:
                    b = 0.25f;
	                break;
                case 4:
                    g = 0.5f;
                    b = 0.25f;
                    imgScale *= 1.5f;
	                break;

            }
            if (p.flags == FLAG_STARBURST){
                scale = 1f;
                imgIdx = 193;
                // Flash width follows the remaining life, so frame 0.8 gives 0.8. Below frame
                // 0.45, the width is held at 0.1 and both axes flicker randomly.
                xStretch = (p.frame - 0.4f) *2f;
                yStretch = 0.85f;
                if(xStretch < 0.1f){
                    xStretch = 0.1f;
                    yStretch *= hv.GetRandomFloat (0.5f,1f);
                    xStretch *= hv.GetRandomFloat(0.5f,1f);
                }

                switch ( (int)(p.aux / RARITY_IDX) ){
                    case 0:
                        break;
                    // Tier 4 flashes are twice as tall, never thinner than 0.2 and always flicker;
                    // tier 0 keeps its grey, and every other tier is brightened by 0.25.
                    case 4:
                        yStretch = 2f;
                        if(xStretch < 0.2f){
                            xStretch = 0.2f;
                        }
                        yStretch *= hv.GetRandomFloat (0.5f,1f);
                        xStretch *= hv.GetRandomFloat(0.5f,1f);
                        break;
                    default:
                        r += 0.25f;
                        g += 0.25f;
                        b += 0.25f;
                        break;
                }
                alpha = 1f;
            }else{
                // Normal glints draw at half brightness on every channel.
                float alphaDim = 0.5f;
                r *= alphaDim;
                b *= alphaDim;
                g *= alphaDim;
            }
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc,0), imgIdx, new Vector2(xStretch,yStretch) * scale * imgScale, p.rotation, r, g, b, alpha);
            base.Draw(p,brite);
        }
    }
}
