/*
 * Plans and plays a ballistic leap from one point to another. CreateArc searches for a launch lift
 * and horizontal speed whose simulated path passes close above the target without leaving the
 * starting collision layer. The simulation uses a downward acceleration of 2500 units per second
 * squared, and the chosen arc is stored with leapReady set. StartLeap makes the leap active in
 * state 3 and turns the character toward the target. Update then moves the character along the
 * stored arc each frame until leapDuration elapses and drops it at leapDest. With draw set,
 * CreateArc also draws the tested paths and the chosen one as sprite dots.
 */
using System;
using Common;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.character
{
    public class CharLeap
    {

        /// <summary>
        /// Start and end of the planned arc; leapOrig is 16 units above the point passed to
        /// CreateArc.
        /// </summary>
        public Vector2 leapOrig;
        public Vector2 leapDest;

        /// <summary>
        /// Arc length in seconds, seconds elapsed since StartLeap, and initial vertical velocity
        /// (negative is upward).
        /// </summary>
        public float leapDuration;
        public float leapFrame;
        public float leapLift;

        /// <summary>
        /// Speed as passed to CreateArc, and the signed, scaled horizontal speed actually used.
        /// </summary>
        public float origSpeed;
        public float leapSpeed;

        /// <summary>
        /// active: a leap is playing; leapReady: CreateArc found an arc that has not yet been
        /// started.
        /// </summary>
        public bool active;
        public bool leapReady;

        private Character c;

        public CharLeap(Character c)
        {
            this.c = c;
        }

        public bool CreateArc(Vector2 orig, Vector2 dest, float speed)
        {
            return CreateArc(orig, dest, speed, false);
        }

        public bool CreateArc(Vector2 orig, Vector2 dest, float speed, bool draw)
        {

            // No new arc while a leap plays, nor for targets more than 1600 units away on either
            // axis.
            if (active) return false;

            // limits distance
            if (Math.Abs(dest.X - orig.X) > 1600 || Math.Abs(dest.Y - orig.Y) > 1600)
            {
                return false;
            }

            leapReady = false;
            float bestDistance = 0;
            float liftEnd = 0;
            float bestDuration = 0; 

            origSpeed = speed;

            float animDuration = 0.035f;

            // Speed is signed by direction, negative when the target lies to the left.
            if (dest.X < orig.X)
            {
                speed = -speed;
            }

            orig.Y -= 16;

            // Short hops slow down: under idleSpeed units of horizontal distance, speed shrinks in
            // proportion, and idleSpeed grows from 300 to 500 as the target lies up to 100 lower.
            // Target 50 lower gives idleSpeed 400, so speed 800 over 200 units becomes 400.
            float idleSpeed = 300;
            
            if (dest.Y > orig.Y && dest.Y < orig.Y + 100)
            {
                idleSpeed = 300 + (dest.Y - orig.Y) / 100 * 200;
            }
            else if (dest.Y >= orig.Y + 100)
            {
                idleSpeed = 500;
            }

            if (Math.Abs(dest.X - orig.X) < idleSpeed)
            {
                speed *= Math.Abs(dest.X - orig.X) / idleSpeed;
            }

            // Beyond 600 units speed grows by 0.1% per extra unit: 1000 units gives 1.4 times.
            if (Math.Abs(dest.X - orig.X) > 600)
            {
                speed *= 1.0f + (Math.Abs(dest.X - orig.X) - 600) * 0.001f;
            }

            leapSpeed = speed;
            // Starting lift is -400 shifted by the height difference (both branches add dest.Y -
            // orig.Y); each later candidate is 80 further upward.
            float liftInterval = 80;
            float initLift = -400;
            if (dest.Y > orig.Y)
            {
                initLift += (dest.Y - orig.Y);
            }
            if (dest.Y < orig.Y)
            {
                initLift -= (orig.Y - dest.Y);
            }

            bool returnToOrigLeapY = false;
            float baseSpeed = speed;
            
            float gLayer = CharCols.GetLayer(orig);
            

            // Try up to 32 lifts, each simulated for at most 50 steps of 0.035 s; a path is
            // dropped as soon as a sample leaves the starting layer.
            for (int i = 0; i < 32; i++)
            {
                Vector2 testOrig = orig;

                float lift = initLift - (i * liftInterval);

                float thisLift = lift;

                for (int j = 0; j < 50; j++)
                {
                    Vector2 prevTestOrig = testOrig;
                    testOrig.X += (speed ) * animDuration;
                    testOrig.Y += thisLift * animDuration;
                    thisLift += 2500 * animDuration;
                    if (CharCols.GetLayer(testOrig) == gLayer)
                    {
                        if (draw)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(testOrig, 0), 0, new Vector2(0.1f, 0.1f) * ScrollManager.cannedDepth[0], 0f, 1f, 1f, 1f, 1f, 0.65005004f);
                        }

                        // Only the falling part of a path (vertical speed above 10) can count as
                        // reaching the target.
                        if (thisLift > 10)
                        {

                            float diff = Math.Abs(testOrig.X - dest.X) + Math.Abs(testOrig.Y - dest.Y);

                            // Accept the first path that crosses dest.X while still above dest.Y
                            // and within 160 units of it (horizontal plus vertical distance); the
                            // checks on bestDistance then end both loops.
                            if (testOrig.Y < dest.Y &&
                                ((prevTestOrig.X <= dest.X && testOrig.X >= dest.X) ||
                                 (prevTestOrig.X >= dest.X && testOrig.X <= dest.X)))
                            {
                                if (diff < 160)
                                {
                                    if (bestDistance <= 0 || lift < liftEnd)
                                    {
                                        bestDistance = diff;
                                        liftEnd = lift;
                                        bestDuration = j * animDuration;
                                    }
                                    break;
                                }
                            }
                            else if (testOrig.Y >= dest.Y - 10 &&
                                prevTestOrig.Y < dest.Y - 10 && !returnToOrigLeapY)
                            {

                                if ((orig.X < dest.X && testOrig.X > dest.X) ||
                                    (orig.X > dest.X && testOrig.X < dest.X))
                                {

                                    float origDiff = dest.X - orig.X;
                                    float testOrigDiff = testOrig.X - orig.X;

                                    speed = baseSpeed * (origDiff / testOrigDiff);
                                    returnToOrigLeapY = true;

                                    leapSpeed = speed;

                                    i--;
                                }

                            }

                        }
                    }
                    else
                    {
                        break;
                    }

                    if (bestDistance > 0)
                    {
                        break;
                    }
                }

                if (bestDistance > 0)
                {
                    break;
                }
            }

            if (draw)
            {
                Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(dest, 0), 0, new Vector2(0.3f, 0.3f) * ScrollManager.cannedDepth[0], 0f, 1f, 1f, 0f, 1f, 0.65005004f);
            }

            // On success the arc is stored; with draw set it is replayed from the stored values
            // and drawn.
            if (bestDistance > 0)
            {
                leapDuration = bestDuration;
                leapLift = liftEnd;
                leapOrig = orig;
                leapDest = dest;
                leapReady = true;

                if (draw)
                {

                    speed = leapSpeed;

                    Vector2 testOrig = leapOrig;
                    float lift = leapLift;
                    
                    int loops = (int)(leapDuration / animDuration);
                    for (int j = 0; j < loops; j++)
                    {

                        testOrig.X += speed * animDuration;
                        testOrig.Y += lift * animDuration;
                        lift += 2500 * animDuration;

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(testOrig, 0), 0, new Vector2(0.2f, 0.2f) * ScrollManager.cannedDepth[0], 0f, 0f, 1f, 0f, 1f, 0.65005004f);

                    }

                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Begins playing the arc stored by CreateArc: state 3, the jump animation, and facing
        /// toward leapDest relative to the current X.
        /// </summary>
        public void StartLeap()
        {
            leapReady = false;

            c.anim.SetAnim("jump", false, true);

            active = true;
            leapFrame = 0;

            c.state = 3;

            if (leapDest.X > c.loc.X)
            {
                c.face = 1;
            }
            else
            {
                c.face = 0;
            }
        }

        /// <summary>
        /// Returns at once while grabAnchor is above -1, so leapFrame stops advancing. Otherwise
        /// the arc is rebuilt from leapOrig in 0.025 s steps and the step containing leapFrame is
        /// interpolated, so position depends only on elapsed time.
        /// </summary>
        public void Update(float frameTime)
        {

            if (c.grabAnchor > -1) return;

            // Velocity is zeroed so only this replay moves the character.
            c.traj.X = c.traj.Y = 0;

            float lift = leapLift;

            leapFrame += frameTime;

            float animDuration = 0.025f;

            int loops = (int)(leapDuration / animDuration);

            Vector2 testOrig = leapOrig;

            for (int j = 0; j < loops + 1; j++)
            {

                Vector2 prevTestOrig = testOrig;

                testOrig.X += leapSpeed * animDuration;
                testOrig.Y += lift * animDuration;
                lift += 2500 * animDuration;

                float begin = j * animDuration;
                float end = (j + 1) * animDuration;

                if (leapFrame >= begin && leapFrame < end)
                {

                    // The final step aims at leapDest so the path ends exactly on the target.
                    if (j == loops)
                    {
                        testOrig = leapDest;
                    }

                    c.loc = prevTestOrig + ((testOrig - prevTestOrig) / animDuration * (leapFrame - begin));
                }

            }

            // When time runs out the character is placed on leapDest in state 0. "land" plays
            // unless "fgrab" is showing, with "idle" as fallback when SetAnim leaves another name.
            if (leapFrame >= leapDuration)
            {
                c.loc = leapDest;
                c.state = 0;
                if (c.anim.animName != "fgrab")
                {
                    c.anim.SetAnim("land", false, true);
                    if (c.anim.animName != "land")
                    {
                        c.anim.SetAnim("idle", false, true);
                    }
                }
                active = false;
                leapReady = false;
            }

        }


    }
}
