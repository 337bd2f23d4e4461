/*
 * Turns the trigger parts of a character's current animation frame into world positions,
 * rotations, scales and trajectories, and hands each one to CharTrigMgr.TryTrigs. UpdateTrigs
 * finds the frame through the monster catalog and the character definition. When aiming, it also
 * refreshes the lerped skeleton. It mirrors each part for facing and, in continuous mode, blends
 * it toward the next frame by prog. GetValidProjTraj is a separate helper that picks one of two
 * trajectories by the angle between them.
 */
using System;
using System.Linq;
using Common;
using ProjectMage.gamestate;
using ProjectMage.character.trigs;
using Cyrira.character.def;
using Cyrira.character;
using ProjectMage.gamestate.mage;
using Bestiary.monsters;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using ProjectMage.player;
using ProjectMage.particles;

namespace ProjectMage.character
{
    public class CharTrigs
    {
        public Character c = null;
        /// <summary>
        /// Passed unchanged to every TryTrigs call.
        /// </summary>
        public int lastFlame = 0;
        public float trigDelta = 0f;

        public const float ANGLE_RANGE_MAX = 1.1f;

        public CharTrigs(Character character)
        {
            this.c = character;
        }

        /// <summary>
        /// Single-frame form: not continuous, no next frame and zero blend progress, so every
        /// trigger part fires at its keyed pose.
        /// </summary>
        public void UpdateTrigs(Vector2 loc, float scale, int face, KeyFrame pKey, int frameIdx, Character c, int ID, float pDelta, float frameTime)
        {
            UpdateTrigs(loc, scale, face, pKey, frameIdx, c, ID, false, -1, 0f, pDelta, frameTime);
        }

        public void UpdateTrigs(Vector2 loc, float scale, int face, KeyFrame pKey, int frameIdx, Character c, int ID, bool continuous, int next, float prog, float pDelta, float frameTime)
        {
            // Every lookup below uses the character passed in, not the c field.
            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];
            ProjectMage.Monsters.GameMonster gMonster = mDef.gameMonster;
            CharDef def = ProjectMage.character.def.CharDefMgr.charDefList[gMonster.defIdx];
            Frame f = def.frame[frameIdx];

            if (c.draw.aiming == true)
            {
                Animation animation = def.animation[c.anim.anim];
                // Keeps the animation key inside the animation's key list before the skeleton is
                // lerped; an out-of-range key restarts at 0.
                if ((c.anim.key < 0) || (c.anim.key >= animation.keyFrame.Count))
                {
                    c.anim.key = 0;
                }

                if (mDef.texIdx > -1)
                {
                    // Lerps toward next when one is given, otherwise toward the current frame;
                    // facing is passed inverted as 1 - face.
                    c.draw.UpdateLerpedSkeleton(loc, scale, f, def, ((next > -1) ? next : frameIdx), 1 - face, c.anim.anim, c.anim.key, c.anim.frame, Textures.tex[mDef.texIdx]);
                }
            }

            for (int i = 0; i < f.parts; i++)
            {
                Part pp = f.GetPart(i);

                bool should = true;
                // In continuous mode only parts whose idx minus 1000 is in this fixed set fire;
                // all other parts are skipped.
                if (continuous == true)
                {
                    should = false;

                    switch (pp.idx - 1000)
                    {
                        case 12:
                        case 13:
                        case 19:
                        case 22:
                        case 25:
                        case 55:
                        case 66:
                        case 99:
                        case 107:
                        case 109:
                        case 113:
                            should = true;
                            break;
                    }
                }

                int key = pp.idx - 1000;

                // Only parts with idx from 1000 to 1999 are triggers; key is their offset from
                // 1000.
                if ((key >= 0) && (key < 1000) && (should == true))
                { 
                    float rotation = pp.rotation;
                    Vector2 partLoc = new Vector2(pp.location.X * scale, pp.location.Y * scale) + loc;
                    Vector2 scaling = pp.scaling * scale;
                    // Facing 1 mirrors the part about loc by subtracting its offset instead of
                    // adding it. Example: loc.X 100, location.X 10 and scale 2 give 120, then 120
                    // - 40 = 80.
                    if (face == 1)
                    {
                        rotation = -rotation;
                        partLoc.X -= (pp.location.X * scale * 2f);
                    }

                    bool flipTex = false;
                    // The texture is flipped when facing and the part's flip flag are both 0 or
                    // both 1.
                    if (((face == 0) && (pp.flip == 0)) || ((face == 1) && (pp.flip == 1)))
                    {
                        flipTex = true;
                    }

                    // Blends location, rotation and scale toward the same part index in the next
                    // frame, mirrored the same way, only when Frame.CanLerp allows it for that
                    // index.
                    if ((continuous == true) && (next > -1))
                    {
                        Frame nextFrame = def.frame[next];
                        if (Frame.CanLerp(f, nextFrame, i) == true)
                        {
                            Part nextPart = nextFrame.GetPart(i);

                            float nextRotation = nextPart.rotation;
                            Vector2 nextPartLoc = new Vector2(nextPart.location.X * scale, nextPart.location.Y * scale) + loc;
                            Vector2 nextScaling = nextPart.scaling * scale;
                            if (face == 1)
                            {
                                nextRotation = -nextRotation;
                                nextPartLoc.X -= (nextPart.location.X * scale * 2f);
                            }

                            partLoc = Frame.LerpLoc(partLoc, nextPartLoc, prog);
                            rotation = Frame.LerpRotation(rotation, nextRotation, prog);
                            scaling = Frame.LerpScale(scaling, nextScaling, prog);
                        }
                    }

                    Vector2 traj = new Vector2();

                    traj = ParticleManager.GetTrajFromFaceRot(face, rotation) * scaling.X;

                    CharTrigMgr.TryTrigs(key, partLoc, rotation, face, traj, c, pp, continuous, mDef, scaling, flipTex, lastFlame);
                }
            }
        }

        public Vector2 GetValidProjTraj(Vector2 gTraj, Vector2 straj)
        {
            // Returns straj unless it points more than 0.7 radians away from gTraj. The difference
            // is first wrapped into -pi..pi, so gtAng 3.0 and stAng -3.0 give -6.0, which wraps to
            // about 0.28, and straj is kept.
            float gtAng = Trig.GetAngle(new Vector2(), gTraj);
            float stAng = Trig.GetAngle(new Vector2(), straj);

            float finalAng = stAng - gtAng;
            if (finalAng < -(float)Math.PI)
            {
                finalAng += (float)Math.PI * 2f;
            }

            if (finalAng > (float)Math.PI)
            {
                finalAng -= (float)Math.PI * 2f;
            }

            if ((finalAng > 0.7f) || (finalAng < -0.7f))
            {
                return gTraj;
            }
            else
            {
                return straj;
            }
        }
   }
}
