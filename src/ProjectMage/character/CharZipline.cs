/*
 * Moves a character along a line from one character to its paired character (zipPairIdx), 60 units
 * above both, at 1800 units per second. After Activate, a windup counted down by startFrame
 * carries the character from where it stood to the line start in a 40-unit hop over its last 0.3
 * s. Update then advances prog until duration, and the ride ends with a launch along the line at
 * 800 units per second in state 1. Interrupt ends a ride early, and SetFromOther copies another
 * character's ride.
 */
using System;
using Common;

namespace ProjectMage.character
{
    public class CharZipline
    {

        Character character;

        public bool active = false;

        public float prog;
        public float duration;

        private Vector2 startLoc;
        private float startFrame;

        public Vector2 source;

        public Vector2 dest;

        public CharZipline(Character c)
        { 
            character = c;
        }

        public void Reset()
        {
            this.active = false;
        }

        public void Activate(Character srcLine, Character coopPlayer)
        {

            if (srcLine.zipPairIdx > -1)
            {

                Character player2 = CharMgr.character[srcLine.zipPairIdx];

                float zipHeight = 60;

                source = srcLine.loc + new Vector2(0, -zipHeight);
                dest = player2.loc + new Vector2(0, -zipHeight);

                // Ride time is length divided by 1800: ends 900 units apart take 0.5 s.
                duration = (dest - source).Length();
                duration /= 1800.0f;

                prog = 0;

                active = true;

                startLoc = character.loc;
                startFrame = 0.3f;

                // A co-op partner who is not dying rides the same line with startFrame 0.5,
                // waiting 0.2 s before its own 0.3 s windup; passing null stops the chain there.
                if (coopPlayer != null)
                {

                    if (coopPlayer.dyingFrame <= 0)
                    {
                        coopPlayer.zipline.Activate(srcLine, null);
                        coopPlayer.zipline.startFrame = 0.5f;
                    }

                }

            }
            

        }

        public void Update(float frameTime)
        {

            

            if (startFrame > 0)
            {
                float originFrame = startFrame;

                startFrame -= frameTime;

                // Crossing 0.3 happens once per ride: switch to state 5 and face the far end.
                if (originFrame >= 0.3f && startFrame < 0.3f)
                {
                    character.anim.SetAnim("zipfly", false, true);
                    character.state = 5;

                    if (dest.X > source.X)
                    {
                        character.face = 1;
                    }
                    else
                    {
                        character.face = 0;
                    }
                }

                if (startFrame < 0.3f)
                {
                    // Linear move from startLoc to source over 0.3 s, plus a hop that peaks 40
                    // units up halfway.
                    character.loc = startLoc + ((source - startLoc) * ((0.3f - startFrame)/ 0.3f));
                    character.loc.Y += (float)Math.Sin((startFrame / 0.3f) * Math.PI) * -40;
                }

            }
            else
            {
                prog += frameTime;

                // Player-controlled riders shake their camera on every frame of the ride.
                if (character.playerIdx > -1)
                {
                    character.GetPlayer().camMgr.quake.SetQuake(0.8f, character.loc);
                }

                if (prog >= duration)
                {
                    // MAIN PLAYER ONLY!!!
                    if (character.playerIdx > -1)
                    {
                        ProjectMage.director.QuakeManager.SetQuake(0.8f, character.loc);
                    }
                    character.loc = dest;
                    character.state = 1;

                    // The rider leaves the line at 800 units per second in the line's direction.
                    character.traj = dest - source;
                    character.traj.Normalize();
                    character.traj *= 800;

                    character.anim.SetAnim("zipflyend", false, true);
                    active = false;
                }
                else
                {
                    character.loc = source + ((dest - source) * (prog / duration));
                }

            }

        }

        /// <summary>
        /// Ends the ride in state 1: a rider already on the line keeps the line's direction at 800
        /// units per second, while one still in the windup stops.
        /// </summary>
        internal void Interrupt()
        {

            active = false;
            character.state = 1;
            character.ignoreNetworkUpdatesUntilIdle = false;

            if(startFrame <= 0)
            {
                character.traj = dest - source;
                character.traj.Normalize();
                character.traj *= 800;
            }
            else
            {
                character.traj = new Vector2();
            }
        }

        /// <summary>
        /// Copies another character's ride timing, line, animation and facing so this character
        /// mirrors it in state 5.
        /// </summary>
        internal void SetFromOther(Character other)
        {
            
            character.state = 5;
            active = true;
            startLoc = other.zipline.startLoc;
            startFrame = other.zipline.startFrame;
            prog = other.zipline.prog;
            duration = other.zipline.duration;
            source = other.zipline.source;
            dest = other.zipline.dest;            

            character.anim.SetAnim(other.anim.animName, false, true);
            character.face = other.face;

        }
    }
}
