/*
 * Collects two points each for feet, knees and hips, then puts each pair in a consistent angular
 * order so a skirt can be drawn across them. Reset must run before each round of Set calls,
 * because Set stops storing once a set holds two points. Finalize returns -1 until all six are
 * filled, otherwise the highest draw index seen.
 */
using Common;
using System;

namespace Cyrira.character.physics
{
    public class CharPhysicsSetSkirt
    {
        private const int TOTAL_VECS = 6;

        public const int VEC_FOOT_0 = 0;
        public const int VEC_FOOT_1 = 1;
        public const int VEC_KNEE_0 = 2;
        public const int VEC_KNEE_1 = 3;
        public const int VEC_HIP_0 = 4;
        public const int VEC_HIP_1 = 5;

        /// <summary>
        /// Index is set * LIMB_COUNT plus arrival order, matching the VEC_ constants.
        /// </summary>
        public Vector2[] skirtVec;
        private int[] setVecCount;

        public const int SET_FOOT = 0;
        public const int SET_KNEE = 1;
        public const int SET_HIP = 2;

        public const int TOTAL_SETS = 3;

        public const int LIMB_COUNT = 2;

        private int skirtDrawIdx;

        public int skirtCellIdx;

        public void Reset()
        {
            for (int i = 0; i < setVecCount.Length; i++)
                setVecCount[i] = 0;

            skirtDrawIdx = 0;
        }

        public CharPhysicsSetSkirt()
        {
            skirtVec = new Vector2[TOTAL_VECS];

            setVecCount = new int[TOTAL_SETS];
        }

        /// <summary>
        /// Out-of-range sets and a third point for the same set are ignored; the draw index only
        /// grows.
        /// </summary>
        internal void Set(int skirtSetIdx, Vector2 loc, int drawIdx)
        {
            if (skirtSetIdx < 0 || skirtSetIdx >= setVecCount.Length)
                return;

            if(setVecCount[skirtSetIdx] < LIMB_COUNT)
            {
                skirtVec[skirtSetIdx * LIMB_COUNT + setVecCount[skirtSetIdx]] = loc;
                setVecCount[skirtSetIdx]++;

                if (drawIdx > skirtDrawIdx)
                    skirtDrawIdx = drawIdx;
            }
        }

        internal int Finalize()
        {
            if (setVecCount[SET_FOOT] != LIMB_COUNT ||
                setVecCount[SET_KNEE] != LIMB_COUNT ||
                setVecCount[SET_HIP] != LIMB_COUNT)
            {
                return -1;
            }

            Vector2 hipOrigin = (skirtVec[VEC_HIP_0] + skirtVec[VEC_HIP_1]) / 2;
            Vector2 kneeOrigin = (skirtVec[VEC_KNEE_0] + skirtVec[VEC_KNEE_1]) / 2; 
            Vector2 footOrigin = (skirtVec[VEC_FOOT_0] + skirtVec[VEC_FOOT_1]) / 2;

            // Knees are ordered by angle around the hip midpoint, feet around the knee midpoint.
            if ( GetFlipDif(hipOrigin, skirtVec[SET_KNEE * 2], skirtVec[SET_KNEE * 2 + 1]) )
            {
                SwapVecs(SET_KNEE * 2, SET_KNEE * 2 + 1);
            }

            if ( GetFlipDif(kneeOrigin, skirtVec[SET_FOOT * 2], skirtVec[SET_FOOT * 2 + 1]) )
            {
                SwapVecs(SET_FOOT * 2, SET_FOOT * 2 + 1);
            }

            // Hips are measured around the knee midpoint with the arguments reversed, so they end
            // in the opposite angular order.
            if ( GetFlipDif(kneeOrigin, skirtVec[SET_HIP * 2 + 1], skirtVec[SET_HIP * 2]) )
            {
                SwapVecs(SET_HIP * 2 + 1, SET_HIP * 2);
            }

            return skirtDrawIdx;
        }


        /// <summary>
        /// True when rightVec lies at a negative angle from leftVec, after wrapping the difference
        /// into -π to π: angles 3.0 and -3.0 give -6.0, wrapped to about .28, so false.
        /// </summary>
        private bool GetFlipDif(Vector2 origin, Vector2 leftVec, Vector2 rightVec)
        {
            float left = Trig.GetAngle(origin, leftVec);
            float dif = Trig.GetAngle(origin, rightVec) - left;
            for (; dif > Math.PI; dif -= (float)Math.PI * 2) ;
            for (; dif < -Math.PI; dif += (float)Math.PI * 2) ;
            return (dif < 0);
        }

        private void SwapVecs(int idx0, int idx1)
        {
            Vector2 temp = skirtVec[idx0];
            skirtVec[idx0] = skirtVec[idx1];
            skirtVec[idx1] = temp;
        }
    }
}
