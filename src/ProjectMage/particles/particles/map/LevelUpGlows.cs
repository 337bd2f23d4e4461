/*
 * Plays a level-up burst built from one particle type, with aux picking each particle's role. A
 * three-second parent steers the local player's camera and rains beams and snow while it counts
 * down. It spawns a pulse at 0.75, and at 0.5 it sends out a ring of blasts together with a sound,
 * a quake and a zoom bump. The children it creates carry their own aux and run short, independent
 * lifetimes. Init sets each role's lifetime and sprite, Update gives per-role motion, and Draw
 * derives alpha and stretch from the remaining frame.
 */
using ProjectMage.player;
using System;
using Common;
using ProjectMage.particles;
namespace ProjectMage.particles.particles.map
{
    public class LevelUpGlows : BaseParticle
    { 
        /// <summary>
        /// AUX_CIRCLES gets no case of its own in Init, Update or Draw. It keeps frame 1 and flags
        /// 0, so it draws sprite 0 at full alpha.
        /// </summary>
        public const int AUX_PARENT = 0;
        public const int AUX_BEAM = 1;
        public const int AUX_CIRCLES = 2;
        public const int AUX_BLAST = 3;
        public const int AUX_SNOW = 4;
        public const int AUX_PULSE = 5;
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;
            // The flags argument is stored and then cleared. Roles that need a sprite pick a
            // random one below; the parent, circles and pulse keep 0.
            p.flags = 0;
            switch (p.aux){
                case AUX_PARENT:
                    // The parent lives three seconds and stays put; the timeline in Update is
                    // keyed to frame counting down from 3 to 0.
                    p.frame = 3f;
                    p.traj = default(Vector2);
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "levbuild", p.loc, false, -1);
                    break;
                case AUX_BEAM:
                    p.flags = hv.GetRandomIntIncl(9, 16);
	                break;
                case AUX_BLAST:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1f,1f);
	                break;
                case AUX_SNOW:
                    p.flags = hv.GetRandomIntIncl(120, 123);
                    p.rDir = hv.GetRandomFloat(-1f,1f);
                    // Snow gets two seconds, so Draw can fade it in over its first half second and
                    // out over its last.
                    p.frame = 2f;
                    break;
                case AUX_PULSE:
                    p.frame = 0.5f;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float prevFrame = p.frame;
            // prevFrame is taken before base.Update, so each threshold test below compares the
            // values on either side of this step; this method never decrements frame itself.
            base.Update(p, frameTime);

            // A removed particle returns before any role logic, so nothing spawns on its final
            // step.
            if (p.frame <= 0f){
                p.exists = false;
                return;
            }


            switch (p.aux){
                case AUX_PARENT:
                    if(p.owner > -1){
                        character.Character c = character.CharMgr.character[p.owner];
                        if(c.playerIdx > -1){
                            Player player = c.GetPlayer();
                            if(player != null){
                                // Only a local player that is not a local coop player gets the
                                // camera moves; the menu fade below applies to any player found.
                                if(player.isLocal && !player.IsLocalCoopPlayer()){
                                    player.camMgr.focusPoint = 0.5f;
                                    // floatFrame moves the focus in three joined pieces: 0 to 2
                                    // while frame falls from 3 to 1, then 2 down to -4 as it falls
                                    // from 1 to 0.5, then -4 back to 0. Multiplied by -60, this
                                    // takes the focus from 120 above its base to 240 below it and
                                    // back.
                                    float floatFrame = 0f;
                                    if(p.frame > 1f){
                                        floatFrame = 3 - p.frame;
                                    }else if(p.frame > 0.5f){
                                        floatFrame = 2 - (1 - p.frame) * 12f;
                                    }else{
                                        floatFrame = p.frame * -8f;
                                    }
                                    player.camMgr.focusVec = p.loc + new Vector2(0f,-100f) + new Vector2(0f,floatFrame * -60f);
                                    // Zoom eases from -8 at frame 3 to -9 at frame 0.5, then back
                                    // to -8 at 0. Both branches give -9 at 0.5, so there is no
                                    // jump.
                                    player.camMgr.focusZoom = (((p.frame > 0.5f ? ((3 - p.frame)/2.5f) : (p.frame/0.5f))) * -1f) + -8;
                                }
                                if(player.menu.GetLevelByScreen(61).alpha > 0f){
                                    player.menu.GetLevelByScreen(61).alpha -= frameTime * 50f;
                                }
                            }
                        }
                    }

                    // This one-shot climax fires only on the step where frame crosses 0.5.
                    if(prevFrame > 0.5f && p.frame <= 0.5f){
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "levup", p.loc, false, -1);
                        director.QuakeManager.SetQuake(1f, p.loc);
                        director.BlastMgr.SetBlast(p.loc, 2f, 1f);
                        // Indexes the character array only with the owner > -1 check used above, so
                        // a parent without an owner skips the zoom bump.
                        if(p.owner > -1 && character.CharMgr.character[p.owner].playerIdx > -1){
                            Player player = character.CharMgr.character[p.owner].GetPlayer();
                            if(player != null){
                                player.camMgr.ZoomBump(0.5f);
                            }
                        }
                        // The ring uses ten evenly spaced directions with ±0.1 rad of jitter and
                        // two blasts per direction. Their speed of 1000-3500 is halved vertically,
                        // so the ring spreads as a flat ellipse.
                        for(int i = 0; i < 10; i++){
                            for(int j = 0; j < 2; j++){
                                float direction = (float)(i)/10f * (float)(hv.TWOPI) + hv.GetRandomFloat(-0.1f,0.1f);
                                ParticleManager.AddParticle((j == 0 ? 2 : 7),107,p.loc,new Vector2((float)Math.Cos(direction),(float)Math.Sin(direction)) * hv.GetRandomFloat(1000f,3500f) * new Vector2(1f,0.5f),hv.GetRandomFloat(2f, 2.5f),direction,p.flags,AUX_BLAST,p.owner);
                            }
                        }

                    }

                    // Beams fall during the first two seconds, two per tenth-second boundary. Each
                    // starts 1200 above the parent, is pushed 400-1000 along a near-downward
                    // direction (HALFPI ±0.35), and drifts along that direction at up to 200.
                    if(p.frame > 1f){
                        if((int)(p.frame * 10) != (int)(prevFrame * 10)){
                            for(int j = 0; j < 2; j++){
                                float direction = (float)(hv.HALFPI) + hv.GetRandomFloat(-0.35f,0.35f);
                                ParticleManager.AddParticle((j == 0 ? 2 : 5),107,p.loc + new Vector2(0f,-1200f) + new Vector2((float)Math.Cos(direction),(float)Math.Sin(direction)) * hv.GetRandomFloat(400f,1000f),new Vector2((float)Math.Cos(direction),(float)Math.Sin(direction)) * hv.GetRandomFloat(0f,200f),hv.GetRandomFloat(1.5f, 2.5f),direction,p.flags,AUX_BEAM,p.owner);
                            }
                        }
                    }

                    // Snow falls only while frame is above 2: two flakes per 1/20 boundary, placed
                    // in a box 400 to each side and 300-800 above.
                    if(p.frame > 2f){
                        if((int)(p.frame * 20) != (int)(prevFrame * 20)){
                            for(int j = 0; j < 2; j++){
                                ParticleManager.AddParticle((j == 0 ? 6 : 7), 107, p.loc + hv.GetRandomVec2(-400f,400f,-800f,-300f),hv.GetRandomVec2(-10f,10f, 0f, 10f), hv.GetRandomFloat(0.2f,0.5f),hv.GetRandomFloat(0f,6.2831855f),p.flags,AUX_SNOW,p.owner);
                            }
                        }
                    }

                    // The pulse starts at 0.75 with its own half-second life, so it ends as the
                    // parent reaches 0.25.
                    if(prevFrame > 0.75f && p.frame <= 0.75f){
                        ParticleManager.AddAdditiveParticle(107,p.loc,default(Vector2),1f,0f,p.flags,AUX_PULSE,p.owner);
                    }

                    break;
                case AUX_BLAST:
                    // Blasts spin and lose 20% of their speed at each 1/30 boundary, leaving about
                    // 0.8^30, near zero, of their speed after one second.
                    p.rotation += p.rDir * frameTime;
                    if((int)(prevFrame * 30) != (int)(p.frame * 30)){
                        p.traj *= 0.8f;
                    }
                    break;
                case AUX_SNOW:
                    // Snow gets random sideways gusts 15 times a second plus gravity of 300 per
                    // second. Velocity is clamped to ±150 sideways and 150 downward; upward speed
                    // has no clamp.
                    if((int)(prevFrame * 15) != (int)(p.frame * 15)){
                        p.traj += hv.GetRandomVec2(-40f,40f,0f,10f);
                    }
                    p.traj.Y += frameTime * 300f;
                    if(p.traj.Y > 150){
                        p.traj.Y = 150f;
                    }
                    if(p.traj.X > 150){
                        p.traj.X = 150f;
                    }
                    if(p.traj.X < -150){
                        p.traj.X = -150f;
                    }
                    p.rotation += p.rDir * frameTime;
                    break;
                case AUX_BEAM:
                case AUX_CIRCLES:
                case AUX_PULSE:
	                break;
            }


        }

        public override void Draw(Particle p, float brite)
        {

            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float imgScale = ScrollManager.cannedDepth[0];
            float r = 1f, g = 1f, b = 1f, a = 1f, xScale = 1f, yScale = 1f, rotation = p.rotation;
            int imgFlags = p.flags;
            switch(p.aux){
                // Pulse: from frame 0.5 to 0.25, a tall column falls into place, with its offset
                // going from 450 up to 0, yScale from 8 to 0.5 and alpha from 0 to 1. Below 0.25,
                // it widens to xScale 3.5 while alpha returns to 0.
                case AUX_PULSE:
                    if(p.frame > 0.25f){
                        screenLoc = ScrollManager.GetScreenLoc(p.loc + new Vector2(0,(p.frame - 0.25f) * -1800f),0);
                        yScale = 0.5f + (p.frame - 0.25f) * 30f;
                        a = (0.5f - p.frame) * 4f;
                    }else{
                        a = p.frame * 4f;
                        xScale += ((0.25f - p.frame) * 10f);
                    }
                    break;
                case AUX_PARENT:
                    // The parent glow rises linearly from 0 at frame 3 to 1 at frame 0.5, then
                    // falls to 0. It is scaled down to at most 0.35 and drawn at five times size.
                    if(p.frame > 0.5f){
                        a = (3f - p.frame) / 2.5f;
                    }else{
                        a = p.frame / 0.5f;
                    }
                    xScale = yScale = 5f;
                    a *= 0.35f;
                    break;
                case AUX_BEAM:
                    // Beam alpha peaks at 0.5 halfway through its one-second life, which becomes
                    // 0.3 after the 0.6 factor; yScale 0.3 flattens the sprite.
                    if(p.frame > 0.5f){
                        a = 1f - p.frame;
                    }else{
                        a = p.frame;
                    }
                    a *= 0.6f;
                    yScale = 0.3f;
                    imgScale *= p.size;
                    break;
                case AUX_BLAST:
                    a = p.frame;
                    // Blasts spawned with 7 as the first argument draw at double alpha, starting
                    // at 2; the other copy is capped at 0.5. Both widen from yScale 0.5 to 1 as
                    // frame runs out.
                    if(p.particleType == 7){
                        a *= 2f;
                    }else if(a > 0.5f){
                        a = 0.5f;
                    }
                    imgScale *= p.size;
                    yScale = 0.5f + ((1 - p.frame) * 0.5f);
                    break;
                case AUX_SNOW:
                    // Snow fades in over its first half second (frame 2 to 1.5) and out over its
                    // last (0.5 to 0).
                    if(p.frame > 1.5f){
                        a = (2f - p.frame) * 2f;
                    }
                    if(p.frame < 0.5f){
                        a = p.frame * 2f;
                    }
                    imgScale *= p.size;

                    // Before the flake itself, this draws an extra halo of sprite 0 at three times
                    // the size, with red set to 0 and alpha at 0.15 of the flake's.
                    texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(xScale,yScale) * imgScale * 3f, rotation, 0f, b, b, a * 0.15f);
                    break;

            }
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, imgFlags, new Vector2(xScale,yScale) * imgScale, rotation, r, g, b, a);
        }
    }
}
