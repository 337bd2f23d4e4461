/*
 * Elemental projectile particles that fly, collide with terrain, deal hits, shed MagicBit debris
 * and can be drawn as a stretched beam joined to another stream particle. Init sets a sprite, a
 * life in frame and speed tweaks for the element in aux. Update moves the particle one axis at a
 * time against CharCols, counts frame down and removes it at zero. It then runs the element's
 * behaviour, calling HitManager.CheckHit except in the last 0.1 of life. The ELEM_NONE wave lasts
 * one Update, steering the owner's MagicBits and adding more up to eight. Draw renders only while
 * face links to another particle in the list GetList picks, and PopulateHVals fills hit values
 * from the owner's weapon or monster power.
 */
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.hit;
using ProjectMage.director;
using ProjectMage.texturesheet;

using Bestiary.monsters;

using Common;

namespace ProjectMage.particles.particles.magic
{
    public class MagicStream : BaseParticle
    {


        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {

            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1f;
            p.rDir = 0f;
            // face -1 means no linked particle. Update and Draw only steer toward or join another
            // particle while face holds an index, and Draw resets it to -1 when the link breaks.
            p.face = -1;

            switch (p.aux)
            {                
                case Magic.ELEM_ICE:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_SNOW_1, Sprites.SPRITE_SNOW_4);
                    p.frame = 1f;
                    // grounded lets Update spawn the landing flash only on the first floor
                    // contact.
                    p.grounded = false;
                    break;
                case Magic.ELEM_FIRE:
                case Magic.ELEM_RED_FIRE:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_FLAME_1, Sprites.SPRITE_FLAME_4);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_DARK:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_FLAME_1, Sprites.SPRITE_FLAME_4);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_DRAGON:
                    // Dragon adds up to ±100 on each axis, then scales the result by 1.5: (400,0)
                    // plus (50,-20) becomes (675,-30).
                    p.traj += hv.GetRandomVec2(-100f, 100f, -100f, 100f);
                    p.traj *= 1.5f;
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_FLAME_1, Sprites.SPRITE_FLAME_4);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_SKY_LIT:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_FLAME_1, Sprites.SPRITE_FLAME_4);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_AIR:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_AIR_SLASH_1, Sprites.SPRITE_AIR_SLASH_DIAG_1);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_EARTH:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_ROCK_BITS_1, Sprites.SPRITE_SPLINTER_SPIKE_3);
                    p.frame = 0.5f;
                    break;
                case Magic.ELEM_LIGHT:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_SPARK_1, Sprites.SPRITE_SPARK_3);
                    p.frame = 0.5f;
                    p.traj *= 1.5f;
                    // size comes from the boosted speed: a traj of length 2000 becomes 3000,
                    // giving size 30. The jump push below is added afterwards and does not change
                    // size.
                    p.size = p.traj.Length() * 0.01f;

                    // push beam forward if you're jumping
                    if ( owner > -1 && CharMgr.character[owner].state == 2 ) // jumping
                        p.traj += CharMgr.character[owner].hoverTraj;
                    break;
                case Magic.ELEM_NONE: // magia wave
                    // The wave keeps frame 1, but Update removes it at the end of its first pass.
                    p.frame = 1f;
                    break;
                default:
                    break;
            }
            p.owner = owner;
            
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }


        /// <summary>
        /// Only fire, earth and air report true, and GetProcFac gives exactly those three non-zero
        /// factors.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            switch (p.aux)
            {
                    case Magic.ELEM_FIRE:
                    case Magic.ELEM_EARTH:
                    case Magic.ELEM_AIR:
                    return true;

                default:
                    break;
            }

            return false;
        }


        /// <summary>
        /// Earth builds 10; every other element defers to the base value.
        /// </summary>
        public override float GetDebuffBuild(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_EARTH:
                    return 10f;
                default:
                    return base.GetDebuffBuild(p);
               
            }
        }

        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                
                case Magic.ELEM_FIRE:
                    return 0.5f;

                case Magic.ELEM_AIR:
                    return 0.75f;

                case Magic.ELEM_EARTH:
                    return 1f;

                default:
                    return 0f;
            }
        }


        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;

            p.rotation += p.rDir * frameTime;
            // Moving X and Y separately lets a particle blocked on one axis keep moving on the
            // other, so it slides along surfaces instead of stopping dead.
            Vector2 oldLoc = p.loc;
            p.loc.X += p.traj.X * frameTime;
            if (CharCols.TestCol(p.loc, false))
            {
                p.loc.X = oldLoc.X;
                // On an X hit, position reverts and horizontal speed halves for every element.
                p.traj.X *= 0.5f;
            }
            p.loc.Y += p.traj.Y * frameTime;
            if (CharCols.TestCol(p.loc, false))
            {
                p.loc.Y = oldLoc.Y;
                // Light trades vertical speed for horizontal in the direction it is already
                // heading: (500,1000) becomes (700,0) and (-500,1000) becomes (-700,0), while
                // (500,-1000) becomes (300,0). A traj.X of exactly 0 takes the else branch.
                if (p.aux == Magic.ELEM_LIGHT )
                {
                    // light beam penetrates walls, but turns left or right
                    if (p.traj.X > 0)
                        p.traj.X += p.traj.Y * 0.2f;
                    else
                        p.traj.X -= p.traj.Y * 0.2f;
                    p.traj.Y = 0;
                }
                else if (p.aux == Magic.ELEM_ICE)
                {
                    // grounded is set only here and cleared only in Init, so the coin toss for the
                    // landing flash happens at most once per ice particle.
                    if (!p.grounded)
                    {
                        if (hv.CoinToss(0.5f))
                        ParticleManager.AddBackAdditiveParticle(ParticleCatalog.MAGIC_FLASH, p.loc, new Vector2(),
                            0, 0, p.flags, p.aux, p.owner);
                        p.grounded = true;
                    }
                    p.traj.Y = 0;
                }
                else
                    p.traj.Y *= 0.5f;
            }
            
            // frame is the remaining life, counted down by frameTime; removal happens at 0 or
            // below, so ELEM_NONE with frame 1 survives the check while frameTime is under 1.
            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
            else
            {
                switch (p.aux)
                {
                    case Magic.ELEM_NONE: // magia wave

                        int numDoubleCast = 0;
                        int j;
                        Particle particle;
                        // The normal list is scanned because MagicBit.GetList places ELEM_NONE
                        // bits there, which is also where the wave's own spawned bits go.
                        for (j = 0; j < ParticleManager.particleList[ParticleManager.FORE_NORMAL].totalParticles; j++)
                        {
                            particle = ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[j];
                            if (particle.exists && particle.owner == p.owner &&
                                particle.type == ParticleCatalog.MAGIC_BIT)
                            {
                                numDoubleCast++;

                                // Each matching bit gets 65% of its offset from a point 200 units
                                // toward -Y of the wave added to its speed: a bit 100 units to the
                                // right of that point loses 65 from traj.X.
                                particle.traj += (p.loc + new Vector2(0, -200) - particle.loc) * 0.65f;

                            }
                        }

                        // The count is taken before spawning, so with 7 bits one more is added and
                        // with 8 none. Each wave adds at most one, at a random offset of up to 300
                        // on each axis.
                        if (numDoubleCast < 8)
                            ParticleManager.AddNormalParticle(ParticleCatalog.MAGIC_BIT, p.loc + 
                                hv.GetRandomVec2(-300, 300, -300, 300),
                             new Vector2(), 0, 0, p.flags, p.aux, p.owner);
                            
                        // Removing the wave after one pass means repeated waves are needed to keep
                        // steering bits and to build up to eight.
                        p.exists = false;
                        break;
                    case Magic.ELEM_LIGHT:

                        // Hits stop for the last 0.1 of frame.
                        if (p.frame > 0.1f)
                        {
                            HitManager.CheckHit(p);
                        }
                        
                        if ((int)(p.frame * 20f) != (int)(lastFrame * 20f)) // 20 times a second
                        {
                            if (hv.CoinToss(0.1f))
                            {
                                // Shed bits carry this particle's size and rotation and 60% of its
                                // speed.
                                ParticleManager.AddBackAdditiveParticle(ParticleCatalog.MAGIC_BIT, p.loc, p.traj * 0.6f,
                                    p.size, p.rotation, p.flags, p.aux, p.owner);
                            }

                            // stars sometimes appear at the end of the shot
                            if ( p.frame > 0.2f && p.frame < 0.3f )
                            {
                                if  (hv.CoinToss(0.2f) )
                                    ParticleManager.AddBackAdditiveParticle(ParticleCatalog.MAGIC_FLASH, p.loc, p.traj * 0.6f, p.size, p.rotation, p.flags, p.aux, p.owner);
                            }

                            // Averaging moves this particle's speed halfway toward the linked
                            // particle's at each 1/20 step: (1000,0) with (0,1000) gives
                            // (500,500).
                            if (p.face > -1) // follow the original 
                            {
                                int list = GetList(p.aux);
                                Particle original = ParticleManager.particleList[list].particle[p.face];
                                p.traj = (original.traj + p.traj) / 2;
                            }
                        }
                        break;
                    case Magic.ELEM_ICE:

                        if (p.frame > 0.1f)
                        {
                            HitManager.CheckHit(p);
                        }                        

                        p.traj.Y += frameTime * 1500; // gravity

                        if ((int)(p.frame * 20f) != (int)(lastFrame * 20f)) // 20 times a second
                        {
                            
                            // The flash is given a small random size and a rotation along the
                            // current heading.
                            if (hv.CoinToss(0.1f))
                            {
                                ParticleManager.AddBackAdditiveParticle(ParticleCatalog.MAGIC_FLASH, p.loc, p.traj * 0.6f,
                                    hv.GetRandomFloat(0.05f,0.1f), Trig.GetAngle(p.traj, new Vector2()), p.flags, p.aux, p.owner);
                            }                            

                            if (p.face > -1) // follow the original 
                            {
                                int list = GetList(p.aux);
                                Particle original = ParticleManager.particleList[list].particle[p.face];
                                p.traj = (original.traj + p.traj) / 2;
                            }
                        }
                        break;
                    default:
                        if (p.frame > 0.1f)
                        {
                            HitManager.CheckHit(p);
                        }
                        switch (p.aux)
                        {
                            case Magic.ELEM_FIRE:
                            case Magic.ELEM_AIR:
                            case Magic.ELEM_DRAGON:
                            case Magic.ELEM_DARK:
                            case Magic.ELEM_SKY_LIT:
                            case Magic.ELEM_RED_FIRE:
                                // Only these elements shed bits, on 1/10 steps of frame with a 10%
                                // chance each time; earth and other elements shed none.
                                if ((int)(lastFrame * 10f) != (int)(p.frame * 10f))
                                {
                                    if (hv.CoinToss(0.1f))
                                    {
                                        // The target list comes from MagicBit's own GetList so the
                                        // bit lands where that type expects to live. For fire, red
                                        // fire and air, MagicBit.Init replaces the size 1 and
                                        // rotation 0 passed here.
                                        int list = ParticleCatalog.particle[ParticleCatalog.MAGIC_BIT].GetList(p.aux);
                                        ParticleManager.particleList[list].AddParticle(ParticleCatalog.MAGIC_BIT, p.loc, p.traj, 1f,
                                            0f, 0, p.aux, p.owner);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only earth returns true.
        /// </summary>
        public override bool GetAltProc(Particle p)
        {
            switch (p.aux)
            {                    
                case Magic.ELEM_EARTH:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Static helper that draws a swirl at a character's screen position, tinted by the element
        /// its monster definition reports. monsterIdx is indexed directly, so c must have a valid
        /// monster index.
        /// </summary>
        public static void Drawbase(Character c, Vector2 location, Vector2 scaling, float rotation)
        {
            if (c == null)
                return;

            switch (Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.GetElem(c))
            {
                case Magic.ELEM_ICE:
                    
                    Textures.tex[ParticleManager.spritesTexIdx]
                        .Draw(location, Sprites.SPRITE_PORTAL_SWIRL,
                        new Vector2(1f, 1f) * scaling.X*0.5f, rotation,
                        1f, 0.9f, 0.8f, 1f, 0.65005f);
                    break;

                case Magic.ELEM_LIGHT:

                    Textures.tex[ParticleManager.spritesTexIdx]
                        .Draw(location, Sprites.SPRITE_PORTAL_SWIRL,
                        new Vector2(1f, 1f) * scaling.X*0.5f, rotation,
                        0.5f, 0.6f, 1f, 1f, 0.65005f);
                    // Light also places a blast at the world position recovered from the screen
                    // location, sized from scaling.X.
                    BlastMgr.SetBlast(
                        ScrollManager.GetRealLoc(location,0),
                        scaling.X*0.15f,0.5f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Nothing is drawn unless face links to another stream particle, and base.Draw is never
        /// called, so an unlinked stream particle draws nothing here.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            float cannedDepth = ScrollManager.cannedDepth[0];
            if (p.face > -1)
            {
                int list = GetList(p.aux);
                Particle original = ParticleManager.particleList[list].particle[p.face];

                // if the original particle is missing or changed, stop centering
                if (!original.exists || original.type != ParticleCatalog.MAGIC_STREAM ||
                    original.owner != p.owner)
                {
                    p.face = -1;
                    return;
                }

                // Once the linked particle's frame falls below 0.1, the link is dropped and is
                // never set again here.
                if (original.frame < 0.1f)
                {
                    p.face = -1;
                    return;
                }

                // The beam is one sprite centred between the two particles, rotated from the
                // linked particle toward this one and stretched by their distance.
                Vector2 avgLoc = (p.loc + original.loc) / 2;
                float length = (p.loc - original.loc).Length();
                float rotation = Trig.GetAngle(original.loc, p.loc);
                Vector2 screenLoc = ScrollManager.GetScreenLoc(avgLoc, 0);
                // retractFade follows the linked particle's remaining life: frame 0.4 gives 0.9,
                // and 0.1 gives 0.
                float retractFade = (original.frame - 0.1f) * 3;

                float r = 1, g = 1, b = 1;
                // Length scales with distance (200 at depth 1 gives 20). Thickness is 0 at frame
                // 0.5 and reaches 1 at 0.4, so the beam widens as frame runs down.
                float multL = length * cannedDepth * 0.1f;
                float multH = cannedDepth * (0.0f + (0.5f - p.frame) * 10f);

                switch (p.aux)
                {
                    case Magic.ELEM_FIRE:
                    case Magic.ELEM_RED_FIRE:
                        multL *= 0.35f;

                        // (flags % 4) keeps the underlay within the four frames starting at
                        // SPRITE_FLAME_1.
                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 4) + Sprites.SPRITE_FLAME_1),
                            new Vector2(multL * 0.3f, multH * 0.5f),
                             rotation, 1f, 0.5f, 0f, retractFade * 2f, 0.65005f);

                        GameSessionMgr.gameSession.mapMgr.glowMgr.Add(
                            0, screenLoc, 0.35f, 0.35f, 0.35f,
                            ScrollManager.cannedDepth[0] * 2f, 0);

                        // Halving after the underlay makes the final draw at the end half as long
                        // and half as thick as the underlay.
                        multL *= 0.5f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_DARK:
                        multL *= 0.35f;

                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 4) + Sprites.SPRITE_FLAME_1),
                            new Vector2(multL * 0.3f, multH * 0.5f),
                             rotation, 1f, 0.5f, 0f, retractFade * 2f, 0.65005f);

                        GameSessionMgr.gameSession.mapMgr.glowMgr.Add(
                            0, screenLoc, 0.35f, 0.35f, 0.35f,
                            ScrollManager.cannedDepth[0] * 2f, 0);

                        multL *= 0.5f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_DRAGON:
                        multL *= 0.35f;

                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 4) + Sprites.SPRITE_FLAME_1),
                            new Vector2(multL * 0.3f, multH * 0.5f),
                             rotation, 1f, 0.0f, 1f, retractFade * 2f, 0.65005f);

                        // Only g changes, so the final draw for dragon is tinted away from green.
                        g = 0.1f;

                        GameSessionMgr.gameSession.mapMgr.glowMgr.Add(
                            0, screenLoc, 0.35f, 0.35f, 0.35f,
                            ScrollManager.cannedDepth[0] * 2f, 0);

                        multL *= 0.5f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_ICE:
                        multL *= 0.35f;
                        // Ice starts at frame 1 rather than 0.5, so its thickness uses (1 - frame)
                        // * 3 to start at 0 and still grow.
                        multH = cannedDepth * (0.0f + (1.0f - p.frame) * 3f);

                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 3) + Sprites.SPRITE_ICE_1),
                            new Vector2(multL * 0.2f, multH * 0.5f),
                             rotation, 1f, 0.9f, 0.8f, retractFade * 2f, 0.65005f);
                        r = 1;
                        g = 0.9f;
                        b = 0.8f;
                        multL *= 0.3f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_SKY_LIT:
                        multL *= 0.35f;
                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 4) + Sprites.SPRITE_ROCK_BITS_1),
                            new Vector2(multL * 0.5f, multH * 0.45f),
                             rotation, 0.6f, 0.8f, 1f, retractFade * 0.7f, 0.65005f);
                        r = 0.8f;
                        g = 0.9f;
                        b = 1;
                        multL *= 0.6f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_LIGHT:
                        // Light has no underlay. Thickness scales with speed over 4000, and a size
                        // above 2000 thickens it further: size 4000 gives 1, so multH grows by
                        // 10%.
                        float size = p.size;
                        size /= 4000;

                        multL *= 0.08f;
                        multH *= p.traj.Length() / 4000;
                        r = 0.6f;
                        g = 0.7f;
                        retractFade *= 2;

                        if (size > 0.5)
                            multH *= 1 + (size - 0.5f) * 0.2f;

                        break;
                    case Magic.ELEM_AIR:
                        multL *= 0.35f;
                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 3) + Sprites.SPRITE_LIT_EDGE_1),
                            new Vector2(multL * 0.5f, multH * 0.75f),
                             rotation, p.frame, 1f, p.frame, retractFade * 2f, 0.65005f);

                        r = p.frame * 0.1f;
                        g = p.frame * 0.2f;
                        b = p.frame * 0.1f;
                        retractFade *= 2;

                        multL *= 0.5f;
                        multH *= 0.5f;
                        break;
                    case Magic.ELEM_EARTH:
                        multL *= 0.25f;

                        // Earth's length is capped at four times the depth scale, however far
                        // apart the two particles are.
                        if ( multL > cannedDepth*4f)
                            multL = cannedDepth*4;
                        r = 0.6f;
                        g = 0.5f;
                        b = 0.6f;
                        Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(screenLoc, ((p.flags % 3) + Sprites.SPRITE_AIR_SLASH_1),
                            new Vector2(multL * 0.3f, multH * 0.5f),
                             rotation, 0.6f, 0.5f, 0.6f, retractFade*2f, 0.65005f);
                        break;
                    default:
                        break;
                }

                // Every linked element ends with this draw of the particle's own sprite, using the
                // adjusted sizes and tint; for light and elements without a case it is the only
                // draw.
                Textures.tex[ParticleManager.spritesTexIdx]
                   .Draw(screenLoc, p.flags,
                   new Vector2(multL, multH),
                    rotation, r, g, b, retractFade, 0.65005f);
            }
        }

        /// <summary>
        /// Always true, so hit values are always requested through PopulateHVals.
        /// </summary>
        public override bool NeedsHVals(Particle p)
        {

            
                return true;
            
        }

        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case Magic.ELEM_FIRE:
                    return 3f;
                case Magic.ELEM_AIR:
                    return 5f;
                case Magic.ELEM_SKY_LIT:
                    return 3f;
                case Magic.ELEM_EARTH:
                    return 4f;
                case Magic.ELEM_ICE:
                    return 8f;
                default:
                    return base.GetPoiseAtk(p);
            }

        }

        public override void PopulateHVals(float[] hVals, Particle p)
        {

            // Nothing is written when the owner is -1 or no longer exists, leaving hVals as the
            // caller passed them.
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character c = CharMgr.character[p.owner];
                if (c.playerIdx > -1)
                {
                    Player player = c.GetPlayer();
                    // Player streams take their hit values from the equipped weapon slot, then
                    // scale them by element.
                    player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
                    float mult = 1f;
                    switch (p.aux)
                    {
                        case Magic.ELEM_AIR:
                            mult = 0.3f;
                            // Air moves physical into poison before scaling: phys 100 becomes
                            // poison +100 and phys 0, and the 0.3 multiplier below leaves 30 of
                            // it.
                            hVals[HitManager.HVAL_POISON] += hVals[HitManager.HVAL_PHYS];
                            hVals[HitManager.HVAL_PHYS] = 0;
                            break;
                        case Magic.ELEM_RED_FIRE:
                            mult = 0.2f;
                            break;
                        default:
                            break;
                    }

                    // The multiplier scales every slot, including slots the weapon filled that the
                    // element did not touch.
                    for (int j = 0; j < hVals.Length; j++)
                    {
                        hVals[j] *= mult;
                    }
                }
                else
                {
                    // Monster streams derive everything from one attack power.
                    MonsterDef monsterDef = MonsterCatalog.monsterDef[c.monsterIdx];
                    float power = GetMonsterAttackPower(c, monsterDef);

                    // Monster values are assigned, not added, and only in the slots named for the
                    // element; every other slot keeps what hVals already held.
                    switch (p.aux)
                    {
                        case Magic.ELEM_SKY_LIT:
                            hVals[HitManager.HVAL_COLD] = power * 0.2f;
                            hVals[HitManager.HVAL_LIGHT] = power * 0.2f;
                            break;
                        case Magic.ELEM_DRAGON:
                            hVals[HitManager.HVAL_FIRE] = power * 0.25f;
                            hVals[HitManager.HVAL_POISON] = power * 0.25f;
                            break;
                        case Magic.ELEM_FIRE:
                            hVals[HitManager.HVAL_FIRE] = power * 0.25f;
                            break;
                        case Magic.ELEM_DARK:
                            hVals[HitManager.HVAL_DARK] = power * 0.25f;
                            break;
                        case Magic.ELEM_AIR:
                            hVals[HitManager.HVAL_POISON] = power * 0.3f;
                            break;
                        case Magic.ELEM_ICE:
                            hVals[HitManager.HVAL_LIGHT] = power * 0.2f;
                            hVals[HitManager.HVAL_DARK] = power * 0.2f;
                            break;
                        case Magic.ELEM_EARTH:
                            hVals[HitManager.HVAL_POISON] = power * 0.5f;
                            break;
                        default:
                            // Elements without a case here, such as red fire, light and ELEM_NONE,
                            // put the full power into physical.
                            hVals[HitManager.HVAL_PHYS] = power;
                            break;
                    }


                }
            }
        }

        /// <summary>
        /// Stream particles are split across three lists by element. A linked particle is looked up
        /// in the list for this particle's own element, so both ends of a link must land in the
        /// same list.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case Magic.ELEM_NONE:
                case Magic.ELEM_EARTH:
                case Magic.ELEM_AIR:
                    return ParticleManager.FORE_NORMAL;

                case Magic.ELEM_DARK:
                    return ParticleManager.FORE_SUB;

                default:
                    break;
            }

            return ParticleManager.FORE_ADD;
        }

    }
}
