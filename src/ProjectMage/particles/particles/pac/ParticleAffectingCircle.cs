/*
 * Timed zone, a circle or an upward rectangle, that carries an effect code for particles passing
 * through it. Set arms it with a duration in frame, Update counts that down, and the zone counts
 * as live only while frame stays above zero.
 */
using Common;
using ProjectMage.character;

namespace ProjectMage.particles.particles.pac
{
    public class ParticleAffectingCircle
    {
        public const int EFFECT_SLOW = 0;
        public const int EFFECT_STOP = 1;
        public const int EFFECT_REFLECT = 2;
        public const int EFFECT_KILL = 3;

        public Vector2 loc;
        float range;
        /// <summary>
        /// Cached by Set so the circle test can compare squared distances without a square root.
        /// </summary>
        public float rangeSquared;
        public int effect;
        public int owner;

        public float frame;

        public bool rectangle;
        public float rectHeight;

        public void Update(float frameTime)
        {
            if (frame > 0)
            {
                frame -= frameTime;
            }
        }

        /// <summary>
        /// rectangle and rectHeight default to a plain circle.
        /// </summary>
        public void Set(Vector2 loc, int effect, float range, int owner, float frame, bool rectangle=false, float rectHeight = 0)
        {
            this.frame = frame;
            this.loc = loc;
            this.range = range;
            rangeSquared = range * range;
            this.effect = effect;
            this.owner = owner;
            this.rectangle = rectangle;
            this.rectHeight = rectHeight;
        }

        public bool CheckWithin(Vector2 loc)
        {
            if (rectangle)
            {
                // The rectangle spans range on each side of loc in X and reaches rectHeight below
                // loc in Y, with loc.Y as the bottom edge and all bounds exclusive. Example: loc
                // (100,500), range 50, height 200 contains (120,400) but not (120,510).
                if (loc.X > this.loc.X - range && loc.X < this.loc.X + range && loc.Y > this.loc.Y - rectHeight && loc.Y < this.loc.Y)
                    return true;
                return false;
            }
            //first quick checkout, square
            if (loc.X < this.loc.X - range || loc.Y < this.loc.Y - range || loc.X > this.loc.X + range || loc.Y > this.loc.Y + range)
            {
                return false;
            }
            //get circle
            if ((loc - this.loc).LengthSquared() < rangeSquared)
            {
                return true; ;
            }
            return false;
        }
    }
}
