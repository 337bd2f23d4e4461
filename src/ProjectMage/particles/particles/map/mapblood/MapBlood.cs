/*
 * Blood marks that stick to the floor. MapBloodMgr owns a fixed pool of 128 MapBlood slots that
 * share one Rand, and TryAddBlood places a mark only where ground lies close below the given point
 * and solid collision sits under it and 48 units to each side. A mark fills the first free slot,
 * grows in over its first 0.1 of frame, then counts down from 10 until Update frees the slot. When
 * every slot is in use, new marks are dropped.
 */
using Common;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.sfx;
using ProjectMage.character;
using ProjectMage.player;


namespace ProjectMage.particles.particles.map.mapblood
{
    /// <summary>
    /// One pooled mark. Its exists field tells the manager whether the slot is taken.
    /// </summary>
    public class MapBlood
    {

        public int ID;
        public int img;
        public Vector2 loc;
        public float rotation;
        public float frame;
        public Vector2 scale;
        public bool exists;
        Rand Rand;

        /// <summary>
        /// Life length in frame units; frame counts down from here to 0.
        /// </summary>
        const float FRAME_MAX = 10f;

        public MapBlood(int ID, Rand Rand)
        {
            this.ID = ID;
            this.Rand = Rand;
        }

        public void Init(Vector2 loc)
        {
            this.loc = loc;
            rotation = Rand.GetRandomFloat(-.35f, .35f);
            // Each axis is scaled 0.9 to 1, then both axes are multiplied together by 0.85 to
            // 1.25.
            scale = Rand.GetRandomVec2(.9f, 1f, .9f, 1f);
            scale *= Rand.GetRandomFloat(.85f, 1.25f);
            img = Rand.GetRandomIntIncl(4, 9);

            // Each of the four cases pairs a quarter-turn rotation with squashing one axis to
            // 0.35.
            int side = Rand.GetRandomInt(0, 4);
            switch (side)
            {
                case 0:
                    scale.Y *= .35f;
                    break;
                case 1:
                    rotation += MathHelper.PiOver2;
                    scale.X *= .35f;
                    break;
                case 2:
                    rotation += MathHelper.Pi;
                    scale.Y *= .35f;
                    break;
                case 3:
                    rotation += 3f * MathHelper.PiOver2;
                    scale.X *= .35f;
                    break;
            }

            frame = FRAME_MAX;
            exists = true;
        }

        public void Draw()
        {
            float alpha = 1f;
            // Over the first 0.1 of life the mark scales up from 0, so frame 9.95 gives half size.
            // The last Draw argument is frame itself, so the mark's alpha runs down with its
            // remaining life.
            if (frame > FRAME_MAX - .1f)
            {
                alpha = (FRAME_MAX - frame) / .1f;
            }

            Textures.tex[ParticleManager.threshTexIdx].Draw(Common.ScrollManager.GetScreenLoc(loc, 0), img,
                scale * Common.ScrollManager.cannedDepth[0] * alpha, rotation, .05f, .3f, .3f,frame);
        }

        public void Update(float frameTime)
        {
            frame -= frameTime;

            if (frame <= 0f)
            {
                exists = false;
            }
        }
    }

    public class MapBloodMgr
    {
        public const int TOTAL_MAP_BLOOD = 128;
        public MapBlood[] mapBlood;
        /// <summary>
        /// One Rand shared by every slot and by the manager's own jitter.
        /// </summary>
        Rand Rand = new Rand();

        public MapBloodMgr()
        {
            mapBlood = new MapBlood[TOTAL_MAP_BLOOD];
            for (int i = 0; i < mapBlood.Length; i++)
            {
                mapBlood[i] = new MapBlood(i, Rand);
            }
        }

        public void TryAddBlood(Vector2 loc)
        {

            Vector2 start = loc;
            start.Y = CharCols.GetGround(start);
            // Requires the ground point found by GetGround to lie less than 800 below loc, since
            // positive Y is down.
            if (start.Y < loc.Y + 800f)
            {
                //not a floating floor
                int altar = CharCols.GetCol(start + new Vector2(0, 16f));
                // The cell 16 below the ground point, and those 48 to the left and right of it,
                // must all have collision value 1, 2 or 3. Marks therefore only land on floor that
                // reaches all three probes.
                if (altar == 1 || altar == 2 || altar == 3)
                {
                    int col = CharCols.GetCol(start + new Vector2(-48f, 16f));
                    int col2 = CharCols.GetCol(start + new Vector2(48f, 16f));
                    if (col == 1 || col == 2 || col == 3)
                    {
                        if (col2 == 1 || col2 == 2 || col2 == 3)
                        {
                            // Jitter of ±50 sideways and 0 to 50 downward.
                            start += Rand.GetRandomVec2(-50f, 50f, 0f, 50f);
                            AddBlood(start);
                        }
                    }
                }
            }
        }

        void AddBlood(Vector2 loc)
        {
            // Takes the first free slot. When all 128 are in use, the mark is not added and
            // nothing reports it.
            for (int i = 0; i < mapBlood.Length; i++)
            {
                if (!mapBlood[i].exists)
                {
                    mapBlood[i].Init(loc);
                    break;
                }
            }
        }


        /// <summary>
        /// Draw and Update both skip free slots.
        /// </summary>
        internal void Draw()
        {
            for (int i = 0; i < mapBlood.Length; i++)
            {
                if (mapBlood[i].exists)
                {
                    mapBlood[i].Draw();
                }
            }
        }

        internal void Update(float frameTime)
        {
            for (int i = 0; i < mapBlood.Length; i++)
            {
                if (mapBlood[i].exists)
                {
                    mapBlood[i].Update(frameTime);
                }
            }
        }
    }
}
