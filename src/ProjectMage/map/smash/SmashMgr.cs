/*
 * Owns a fixed pool of 128 smashable objects and a per-frame list of up to 32 of them that
 * particle hits are tested against. BeforeDraw empties the list, AddActive fills it during
 * drawing, and CheckHit then tests a particle only against listed entries. The manager also
 * records which image cells have been placed, so GetImg can return one at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace ProjectMage.map.smash
{
    public class SmashMgr
    {
        public Smashable[] smashable;

        public int[] activeList;
        public const int MAX_ACTIVE = 32;
        public int currentActive;

        public List<int> imgIdx;
        public int texIdx = -1;

        public SmashMgr()
        {
            smashable = new Smashable[128];

            for (int i = 0; i < smashable.Length; i++)
            {
                smashable[i] = new Smashable(i);
            }

            activeList = new int[MAX_ACTIVE];

            imgIdx = new List<int>();
        }

        public void Reset()
        {
            for (int i = 0; i < smashable.Length; i++)
            {
                smashable[i].active = false;
            }

            imgIdx.Clear();
        }
 
        public void BeforeDraw()
        {
            currentActive = 0;
        }

        /// <summary>
        /// Ignores duplicates and drops indices once 32 are listed. idx must be a pool slot from 0
        /// to 127, because CheckHit indexes the pool with it.
        /// </summary>
        public void AddActive(int idx)
        {
            if (currentActive < MAX_ACTIVE)
            {
                // skip if already listed
                for (int i = 0; i < currentActive; i++)
                {
                    if (activeList[i] == idx)
                    {
                        return;
                    }
                }

                activeList[currentActive] = idx;
                currentActive++;
            }
        }

        public bool CheckHit(particles.Particle p)
        {
            bool hit = false;

            for (int i = 0; i < currentActive; i++)
            {
                // || short-circuits, so after the first hit no later smashable is tested; one
                // particle breaks at most one object per call.
                hit = hit || smashable[activeList[i]].CheckHit(p);
            }

            return hit;
        }

        public int AddSmashable(SalmonMaps.map.Seg seg, int type, int layer)
        {
            for (int i = 0; i < smashable.Length; i++)
            {
                if (!smashable[i].active)
                {
                    if (!imgIdx.Contains(seg.idx))
                    {
                        imgIdx.Add(seg.idx);
                    }

                    smashable[i].Init(seg, type, layer);
                    // The handle is the slot plus 128, so slot 5 returns 133; -1 is returned when
                    // every slot is in use.
                    return i + 128;
                }
            }

            return -1;
        }

        internal int GetImg(Rand Rand)
        {
            if (imgIdx != null && imgIdx.Count > 0)
            {
                return imgIdx[Rand.GetRandomInt(0, imgIdx.Count)];
            }

            // Returns 0 when no image has been recorded.
            return 0;
        }
    }
}
