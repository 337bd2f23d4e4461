/*
 * Owns the map's pooled rot wood pieces and its grapple set, and passes Update and Draw on to
 * them. Rot wood fills preallocated slots up to rotWoodCount and is drawn per layer, while
 * grapples are drawn separately as HUD elements.
 */
using ProjectMage.hud;
using SalmonMaps.map;

namespace ProjectMage.map.entities
{
    public class MapEntityMgr
    {
        public int rotWoodCount;
        public RotWood[] rotWood;

        public Grapples grapples;

        public const int MAX_ROT_WOOD = 320;

        private Map map;

        public MapEntityMgr(Map map)
        {
            this.map = map;
            rotWood = new RotWood[MAX_ROT_WOOD];
            for (int k = 0; k < rotWood.Length; k++)
                rotWood[k] = new RotWood(k);
            grapples = new Grapples();
        }

        /// <summary>
        /// Resets only rot wood; grapples keep their points until grapples.Reset is called.
        /// </summary>
        public void Clear()
        {
            rotWoodCount = 0;
        }

        internal void Draw(float indoors)
        {
            // Cross-fades two layers by the indoors factor, so 0.25 draws layer 5 at alpha 0.75
            // and layer 15 at 0.25, while 0 or 1 draws only one of them.
            if (indoors < 1.0f)
                this.Draw(5, 1.0f - indoors);
            if (indoors > 0.0f)
                this.Draw(15, indoors);
        }

        internal void DrawHUDElements()
        {
            grapples.Draw();
        }

        internal void Draw(int layerIdx, float alpha)
        {
            // rotwood
            for (int i = 0; i < this.rotWoodCount; i++)
                if (this.rotWood[i].layerIdx == layerIdx)
                    this.rotWood[i].Draw(alpha, this.map, this);
        }

        internal void Update(float frameTime)
        {
            // rotwood
            for (int i = 0; i < this.rotWoodCount; i++)
                this.rotWood[i].Update(frameTime, this.map, this);

            this.grapples.Update(frameTime);
        }

        internal void AddRotWood(Seg seg, int layerIdx)
        {
            // Past 320 pieces the new segment is logged and dropped.
            if (this.rotWoodCount < this.rotWood.Length)
            {
                this.rotWood[this.rotWoodCount].Init(seg, this.map, layerIdx);
                this.rotWoodCount++;
            }
            else
            {
                GameConsole.WriteLine("Rotwood overrun!", true);
            }
        }
    }
}
