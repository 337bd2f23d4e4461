/*
 * Simulates a silver coin. It waits briefly, falls under gravity leaving a spark trail, lands on a
 * collision surface and then waits to be collected by a local player's character. frame serves
 * three purposes: values above 10 are a start delay during which the coin neither moves nor draws,
 * the countdown from 10 is its lifetime, and Draw uses frame as alpha. On collection the coin pays
 * silver to every active local player and ends.
 */
using ProjectMage.player;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class Silver : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            
            // The start is set 0 to 0.3 above 10, so coins created together begin falling at
            // slightly different times.
            p.frame = hv.GetRandomFloat(10f, 10.3f);
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // Sprite 53 is used while airborne; landing switches to a random sprite from 54 to 56.
            p.flags = 53;
            p.aux = 0;
            p.owner = owner;
            p.grounded = false;
            p.rDir = hv.GetRandomFloat(-5f,5f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            if(p.frame <= 10f){
                if(!p.grounded){
                    // Gravity is 2000 per second squared, with positive Y downward.
                    p.traj.Y += frameTime * 2000f;
                    p.rotation += p.rDir * frameTime;
                    p.loc += p.traj * frameTime;
                    // Landing is tested after the move, so the coin stops at the first position
                    // that tests as colliding.
                    if(character.CharCols.TestCol(p.loc,true,0)){
                        p.grounded = true;
                        p.flags = hv.GetRandomIntIncl(54, 56);
                        p.rotation = hv.GetRandomFloat(-0.1f,0.1f);

                    }
                }else{
                    // Collection is triggered by the first active local player whose character is
                    // within 40 sideways of the coin and whose Y is between 40 less and 240 more
                    // than the coin's.
                    for(int i = 0; i < PlayerMgr.player.Length; i++){
                        if(PlayerMgr.player[i].active && PlayerMgr.player[i].isLocal){
                            character.Character c = PlayerMgr.player[i].GetCharacter();
                            if(c != null && c.loc.X > p.loc.X - 40 && c.loc.X < p.loc.X + 40 && c.loc.Y > p.loc.Y - 40 && c.loc.Y < p.loc.Y + 240){
                                // Every active local player is credited, not only the collector:
                                // size × (1 + artifact 29 value × 0.01), truncated. For example,
                                // size 10 with a value of 25 gives 12.
                                for(int j = 0; j < PlayerMgr.player.Length; j++){
                                    if(PlayerMgr.player[j].active && PlayerMgr.player[j].isLocal){
                                        Player player = PlayerMgr.player[j];
                                        long silverToAdd = (long)p.size;
                                        double mult = 1 + (player.equipment.GetArtifactVal(29) * 0.01f);
                                        silverToAdd = (long)(silverToAdd*mult);
                                        PlayerMgr.player[j].stats.silver += silverToAdd;
                                    }
                                }
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "silver", p.loc, false, -1);
                                for (int k = 0; k < 3; k++) {
                                    // The sparkles are owned by the collecting character's ID.
                                    ParticleManager.AddBackAdditiveParticle(43, (p.loc + hv.GetRandomVec2(-10f, 10f, -50f, 0f)), default(Vector2), hv.GetRandomFloat(0.2f, 0.4f), 0f, 0, 1, c.ID);
                                    ParticleManager.AddAdditiveParticle(43, (p.loc + hv.GetRandomVec2(-10f, 10f, -50f, 0f)), default(Vector2), hv.GetRandomFloat(0.1f, 0.3f), 0f, 0, 1, c.ID);
                                }

                                p.exists = false;
                                // Returning here skips the countdown and the trail below.
                                return;
                            }
                        }
                    }
                    
                }
            }
            

            float prevFrame = p.frame;
            p.frame -= frameTime;
            // A trail spark is spawned at each 1/30 boundary while the coin is airborne and past
            // its delay.
            if(p.frame < 10 && !p.grounded && (int)(prevFrame * 30) != (int)(p.frame * 30) ){
                ParticleManager.AddBackAdditiveParticle(43, p.loc + hv.GetRandomVec2(-10f,10f,-10f,10f), new Vector2(), 0.1f, 0f, 0, 0, p.owner);
            }
            if (p.frame <= 0f){
                p.exists = false;
            }

        }

        public override void Draw(Particle p, float brite)
        {
            if(p.frame > 10f){ 
                return;
            }
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float imgScale = ScrollManager.cannedDepth[0] * 0.5f;
            // Alpha equals the remaining frame, so the coin fades out over its last second,
            // whether grounded or not.
            float alpha = p.frame;
            float a = 1f;
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(imgScale,imgScale), p.rotation, a, a, a, alpha);
        }
    }
}
