/*
 * Tests whether a particle strikes a character by checking the monster's hit box and, for melee
 * particles, points between the particle's owner and the particle. Giant monsters use their own
 * rect set, with a single midpoint test. Other monsters use an axis-aligned box, and melee
 * particles sweep sample points along X every roughly 80 units.
 */
namespace ProjectMage.hit
{
    public class HitPoint
    {
        public bool CheckPoint(ProjectMage.character.Character target, ProjectMage.particles.Particle p)
        {
            // Cheap rejection when the two are more than 2000 units apart on either axis.
            if(target.loc.X>p.loc.X + 2000 || target.loc.X < p.loc.X - 2000)
            {
                return false;
            }
            if(target.loc.Y>p.loc.Y+2000 || target.loc.Y < p.loc.Y - 2000)
            {
                return false;
            }
            bool hit = false;
            Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
            Monsters.GameMonster gm = md.gameMonster;
            // Monsters with these flags never register a hit here.
            if (gm.treeGhost || gm.maskArms)
            {
                return false;
            }
            if (gm.giant)
            {
                bool inBox = false;
                // For giants, the box only gates the melee fallback. The actual hit comes from the
                // rect set.
                if (p.loc.X > target.loc.X - md.boxWidth * 0.5f &&
                p.loc.X < target.loc.X + md.boxWidth * 0.5f &&
                p.loc.Y < target.loc.Y + md.boxSubHeight &&
                p.loc.Y > target.loc.Y - md.boxHeight)
                {
                    inBox = true;
                }
                if (target.rects.TestRect(p.loc))
                    return true;

                if (inBox && p.owner > -1)
                {
                    if (ProjectMage.character.CharMgr.character[p.owner].exists && ProjectMage.particles.ParticleCatalog.particle[p.type].IsMeleeHitTest())
                    {
                        // Tests the X midpoint between owner and particle, at the particle's Y.
                        Common.Vector2 extraEval = new Common.Vector2(ProjectMage.character.CharMgr.character[p.owner].loc.X + (p.loc.X - ProjectMage.character.CharMgr.character[p.owner].loc.X) * 0.5f, p.loc.Y);
                        if (target.rects.TestRect(extraEval))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            // Box spans half boxWidth on either side, from loc.Y - boxHeight up to loc.Y +
            // boxSubHeight.
            if (p.loc.X>target.loc.X - md.boxWidth * 0.5f &&
                p.loc.X < target.loc.X + md.boxWidth * 0.5f && 
                p.loc.Y < target.loc.Y + md.boxSubHeight &&
                p.loc.Y > target.loc.Y - md.boxHeight)
            {
                return true;
            }
            if (p.owner > -1)
            {
                if (ProjectMage.character.CharMgr.character[p.owner].exists && ProjectMage.particles.ParticleCatalog.particle[p.type].IsMeleeHitTest())
                {
                    float dis = ProjectMage.character.CharMgr.character[p.owner].loc.X - p.loc.X;
                    if (dis < 0)
                        dis = -dis;
                    // Samples exclude both endpoints. At a distance of 250, divs is 3, which tests
                    // 1/3 and 2/3 of the way. Below 160, no samples are taken.
                    int divs = (int)(dis / 80f);
                    for (int i = 1; i < divs; i++)
                    {
                        Common.Vector2 extraEval = new Common.Vector2(ProjectMage.character.CharMgr.character[p.owner].loc.X + (p.loc.X - ProjectMage.character.CharMgr.character[p.owner].loc.X) * ((float)i / (float)divs), p.loc.Y);
                        if (extraEval.X > target.loc.X - md.boxWidth * 0.5f &&
                            extraEval.X < target.loc.X + md.boxWidth * 0.5f &&
                            extraEval.Y < target.loc.Y + md.boxSubHeight &&
                            extraEval.Y > target.loc.Y - md.boxHeight)
                        {
                            return true;
                        }
                    }

                }
            }
            // Still false at this point, since every hit path returns early.
            return hit;
        }
    }
}
