/*
 * Fixed pool of eight particle-affecting zones that particles query for an effect. AddCircle arms
 * the first expired slot. Update ages every live slot and rebuilds totalCircles as one past the
 * highest live slot, so queries scan no further. A query returns data from the first live zone, in
 * slot order, that contains the point and applies to the given owner.
 */
using Common;
using ProjectMage.character;
using Bestiary.monsters;

namespace ProjectMage.particles.particles.pac
{
    public class ParticleAffectingCircles
    {
        public ParticleAffectingCircle[] particleAffectingCircle;
        public const int TOTAL_CIRCLES = 8;
        
        /// <summary>
        /// One past the highest slot index that may be live, recomputed on each Update.
        /// </summary>
        public int totalCircles;

        public ParticleAffectingCircles()
        {
           particleAffectingCircle = new ParticleAffectingCircle[TOTAL_CIRCLES];
            for (int i = 0; i < particleAffectingCircle.Length; i++)
            {
                particleAffectingCircle[i] = new ParticleAffectingCircle();
            }
        }
        public void Update(float frameTime)
        {
            // Reset and rebuilt so expired slots at the top of the pool drop out of later scans.
            totalCircles = 0;
            for (int i = 0; i < particleAffectingCircle.Length; i++)
            {
                if (particleAffectingCircle[i].frame > 0)
                {
                    particleAffectingCircle[i].Update(frameTime);
                    if (i + 1 > totalCircles)
                    {
                        totalCircles = i+1;
                    }
                }
            }
        }
        public void AddCircle(Vector2 loc, int effect, float range, int owner, float frame, bool rectangle = false, float rectHeight = 0)
        {
            // A slot whose frame is zero or below is free. If all eight are busy the new zone is
            // dropped without notice.
            for (int i = 0; i < particleAffectingCircle.Length; i++)
            {
                if (particleAffectingCircle[i].frame <= 0)
                {
                    particleAffectingCircle[i].Set(loc, effect, range, owner, frame, rectangle, rectHeight);
                    // Raises totalCircles right away so a zone added between updates is seen by
                    // the next query.
                    if (i + 1 > totalCircles)
                    {
                        totalCircles = i + 1;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// -1 if clear
        /// </summary>
        /// <param name="loc"></param>
        /// <returns></returns>
        public int CheckWithin(Vector2 loc, int owner)
        {
            for (int i = 0; i < totalCircles; i++)
            {
                if (particleAffectingCircle[i].frame > 0)
                {
                    if (particleAffectingCircle[i].CheckWithin(loc))
                    {
                        // Because && binds tighter than ||, a zone applies when the queried owner
                        // is -1, when the zone is ownerless, or when the owners differ and the
                        // zone's owner is hostile to the queried one. A zone never affects its own
                        // owner's particles.
                        if (owner <= -1 || particleAffectingCircle[i].owner <= -1 || owner != particleAffectingCircle[i].owner 
                            && CharMgr.character[particleAffectingCircle[i].owner].charAI.GetHostile(CharMgr.character[owner]))
                        {
                            return particleAffectingCircle[i].effect;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same matching rules as CheckWithin, but returns the centre of the first matching zone,
        /// or a zero vector if none matches.
        /// </summary>
        public Vector2 GetWithinVec(Vector2 loc, int owner)
        {
            for (int i = 0; i < totalCircles; i++)
            {
                if (particleAffectingCircle[i].frame > 0)
                {
                    if (particleAffectingCircle[i].CheckWithin(loc))
                    {
                        if (owner <= -1 || particleAffectingCircle[i].owner <= -1 || owner != particleAffectingCircle[i].owner
                            && CharMgr.character[particleAffectingCircle[i].owner].charAI.GetHostile(CharMgr.character[owner]))
                        {
                            return particleAffectingCircle[i].loc;
                        }
                    }
                }
            }
            return new Vector2();
        }

        /// <summary>
        /// Expects a monster, since it indexes the monster catalog by c.monsterIdx. It tests the
        /// four corners of the shadow box and its centre, returning the first effect found or -1.
        /// </summary>
        internal int CheckWithin(Character c)
        {
            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];
            //Get shadow box for this character
            int effect = -1;
            for (int i = 0; i < 5; i++)
            {
                Vector2 loc = c.loc;
                switch (i)
                {
                    case 0:
                        loc = c.loc + new Vector2(mDef.shadowWidth * -.5f, 0);
                        break;
                    case 1:
                        loc = c.loc + new Vector2(mDef.shadowWidth * .5f, 0);
                        break;
                    case 2:
                        loc = c.loc + new Vector2(mDef.shadowWidth * -.5f, -(float)mDef.shadowHeight);
                        break;
                    case 3:
                        loc = c.loc + new Vector2(mDef.shadowWidth * .5f, -(float)mDef.shadowHeight);
                        break;
                    case 4:
                        loc = c.loc + new Vector2(0, -mDef.shadowHeight * .5f);
                        break;
                }
                effect = CheckWithin(loc, c.ID);
                if (effect > -1)
                {
                    return effect;
                }
            }
            return effect;
        }
    }
}
