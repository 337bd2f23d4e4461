/*
 * Runs a timed burner prop that stays in place. Init sets a five-second countdown in frame and
 * releases a pair of refraction effects above the prop. Update spends the countdown, emitting
 * refraction puffs at fixed rates and a second pair when frame passes 3.5. Draw renders a shadow,
 * the burner, herbs and a flickering candle. The static currentParticle links Init to Draw: for
 * the newest burner, Draw winds the countdown back to 4 while its owner's buff 14 lasts, so the
 * effect keeps repeating for as long as that buff holds.
 */
using ProjectMage.player;
using System;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class Burner : BaseParticle
    {
        const int IMG_BURNER = 62;
        const int IMG_CANDLE = 63;
        const int IMG_HERBS = 64;
        /// <summary>
        /// Holds the burner most recently passed to Init. Only that burner can have its countdown
        /// extended in Draw, so an older burner still burns out.
        /// </summary>
        static Particle currentParticle;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.frame = 5f;
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = 0;
            // aux chooses the facing; a value of 1 makes Draw use the flipped variants of the
            // burner and herbs sprites.
            p.face = aux;
            p.owner = owner;
            p.grounded = false;
            currentParticle = p;
            // The two refraction effects start from one random angle in 0..π and sit half a turn
            // apart, exactly opposite each other.
            float rotation2 = hv.GetRandomFloat(0f, (float)(Math.PI));
            for (int i = 0; i < 2; i++) {
                ParticleManager.AddRefractParticle(87, p.loc + new Vector2(0f,-30f), default(Vector2), 1f, (float)(Math.PI) * (float)i + rotation2, (94 + i), 7, p.owner);
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;
            p.frame -= frameTime;
            // This fires each time frame crosses a 1/30 boundary, giving about 30 small puffs per
            // second at any frame rate. A long step that skips several boundaries still yields
            // only one puff.
            if( (int)(prevFrame * 30) != (int)(p.frame * 30)){
                ParticleManager.AddRefractParticle(44,p.loc + hv.GetRandomVec2(-1f,1f,-1f,1f) * 4f + new Vector2(0,-40f),hv.GetRandomVec2(-1f,1f,-1f,1f) * 4f,0.3f,0f,0,5,p.owner);
            }
            // The same crossing test at 1/10 steps gives about ten larger, faster puffs per
            // second, spread up to 30 units around.
            if( (int)(prevFrame * 10) != (int)(p.frame * 10)){
                ParticleManager.AddRefractParticle(44,p.loc + hv.GetRandomVec2(-1f,1f,-1f,1f) * 30f + new Vector2(0,-30f),hv.GetRandomVec2(-1f,1f,-1f,1f) * 40f,1f,0f,0,4,p.owner);
            }
            // A crossing test is used rather than equality, so the pair spawns once per pass.
            // After Draw's reset to 4, the countdown crosses 3.5 again and spawns another pair.
            if(prevFrame > 3.5f && p.frame <= 3.5f){
                float rotation = hv.GetRandomFloat(0f, (float)(Math.PI));
                for (int i = 0; i < 2; i++) {
                    ParticleManager.AddRefractParticle(87, p.loc + new Vector2(0f,-30f), default(Vector2), 1f, (float)(Math.PI) * (float)i + rotation, (94 + i), 7, p.owner);
                }
            }
            if (p.frame <= 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {
            


            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float imgScale = ScrollManager.cannedDepth[0] * 0.5f;
            float alpha = p.frame;
            if(alpha > 1f){
                alpha = 1f;
            }
            // Burners more than 100 pixels off screen return here, before the extension check
            // below. The reset to 4 therefore only happens while the burner is being drawn.
            if(screenLoc.X < -100f || screenLoc.Y < -100f || screenLoc.X > ScrollManager.screenSize.X + 100f || screenLoc.Y > ScrollManager.screenSize.Y + 100f){
                return;
            }

            // Example: the newest burner at frame 2.4, whose owner index is in 0..319 and has buff
            // 14 running, jumps back to 4. It never drops below 2.5, so its min(frame,1) alpha
            // never fades.
            if(currentParticle == p && p.frame < 2.5f && p.owner > -1 && p.owner < 320 && character.CharMgr.character[p.owner].buffs.buff[14].duration > 0f){
                p.frame = 4f;
            }


            // The shadow alpha is min(frame,1) like the props, plus a fade-in over the first half
            // second. For example, frame 4.75 gives (5-4.75)*2 = 0.5. A reset to 4 stays below
            // 4.5, so it never re-triggers the fade-in.
            float a = p.frame;
            if(a > 1f){ a = 1f; }
            if(p.frame > 4.5f){
                a = (5f - p.frame) * 2f;
            }
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), 0,new Vector2(1,0.4f) * imgScale, 0f, 0f, 0f, 0f, a);
            if(p.face == 1){
            texturesheet.Textures.tex[LootHero.loot.LootCatalog.consumablesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), IMG_BURNER,new Vector2(1,1) * imgScale, 0f, 1, 1, 1, (float)(alpha));
            texturesheet.Textures.tex[LootHero.loot.LootCatalog.consumablesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc + new Vector2(0,-38f), 0), IMG_HERBS,new Vector2(1,1) * imgScale, 0f, 1, 1, 1, (float)(alpha));

            }else{
                texturesheet.Textures.tex[LootHero.loot.LootCatalog.consumablesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), IMG_BURNER,new Vector2(1,1) * imgScale, 0f, 1, 1, 1, (float)(alpha));
                texturesheet.Textures.tex[LootHero.loot.LootCatalog.consumablesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2(0,-38f), 0), IMG_HERBS,new Vector2(1,1) * imgScale, 0f, 1, 1, 1, (float)(alpha));

            }
            // The candle gets a fresh random scale and a tilt within ±0.05 rad on every draw, so
            // it flickers from frame to frame.
            texturesheet.Textures.tex[LootHero.loot.LootCatalog.consumablesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc + new Vector2(0,-10), 0), IMG_CANDLE,hv.GetRandomVec2(1f,1f,1.3f,1f) * imgScale, hv.GetRandomFloat(-0.05f,0.05f), 1f, 1, 1, (float)(alpha));
        }
    }
}
