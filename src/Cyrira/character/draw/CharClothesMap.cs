/*
 * Links each cell of a base character texture to the matching cells of up to six overlay textures,
 * and keeps a group of physics sets that are updated, drawn and reset together. SetTex always
 * calls Init first, which rebuilds the per-cell table when the base texture's cell count changes
 * and clears the cached overlay names. SetTex then rescans an overlay only when its name differs
 * from the cached one. Each table entry stores, per slot, the overlay cell whose flags value
 * points at that base cell, or -1.
 */
using Cyrira.character.def;
using Cyrira.character.physics;

namespace Cyrira.character.draw
{
    public class CharClothesMap
    {
        public const int TEX_BOOTS = 0;
        public const int TEX_ARMOR = 1;
        public const int TEX_GLOVES = 2;

        public const int TEX_BEARD = 3;
        public const int TEX_HAIR = 4;
        public const int TEX_HELM = 5;

        /// <summary>
        /// Number of overlay slots held by texName and by each CharClothesCell.texIdx, covering
        /// indices 0 to 5.
        /// </summary>
        public const int TOTAL_TEX = 6;

        /// <summary>
        /// TEX_WEAP and TEX_AUX start at TOTAL_TEX, so they fall only within charPhysics, which is
        /// sized EXTENDED_TEX.
        /// </summary>
        public const int TEX_WEAP = 6;
        public const int TEX_AUX = 7;
        public const int EXTENDED_TEX = 8;

        /// <summary>
        /// After Init, this holds one entry per cell of the base texture, in the same order.
        /// </summary>
        public CharClothesCell[] baseTexClothesIdx;
        public bool needsUpdate;

        /// <summary>
        /// Name of the overlay last scanned into each slot; null marks the slot as empty and forces
        /// a full rescan on the next non-null SetTex.
        /// </summary>
        private string[] texName;

        public CharPhysicsSet[] charPhysics;

        public CharClothesMap(CharDraw charDraw)
        {
            texName = new string[TOTAL_TEX];
            charPhysics = new CharPhysicsSet[EXTENDED_TEX];

            for (int i = 0; i < charPhysics.Length; i++)
            {
                charPhysics[i] = new CharPhysicsSet(charDraw, 4);
            }
        }



        public void Init(Cartographer.TextureSheet.XTexture baseTex)
        {
            if (baseTex == null)
            {
                return;
            }

            bool recreate = false;

            // The table is rebuilt when it is missing or its size differs from the base texture;
            // for example, a 40-cell base texture and a 32-entry table give 40 fresh cells, all
            // set to -1.
            if (baseTexClothesIdx == null)
            {
                recreate = true;
            }
            else
            {
                if (baseTexClothesIdx.Length != baseTex.cell.Length)
                {
                    recreate = true;
                }
            }

            if (recreate == true)
            {
                baseTexClothesIdx = new CharClothesCell[baseTex.cell.Length];
                for (int i = 0; i < baseTexClothesIdx.Length; i++)
                {
                    baseTexClothesIdx[i] = new CharClothesCell();
                }

                // Cached names are cleared so that every slot is rescanned into the new table.
                for (int i = 0; i < texName.Length; i++)
                {
                    texName[i] = null;
                }
            }
        }

        public int GetPantsIdx(Cartographer.TextureSheet.XTexture xTex, Cyrira.character.def.Frame frame)
        {
            int result = -1;

            for (int i = 0; i < frame.part.Length; i++)
            {
                Part part = frame.part[i];

                if (part.idx > -1 && part.idx < xTex.cell.Length)
                {
                    foreach (Cartographer.TextureSheet.subflags.XSpriteSubFlag xSpriteSubFlags in xTex.cell[part.idx].subFlags)
                    {
                    }
                }
            }

            return result;
        }


        public void SetTex(int idx, Cartographer.TextureSheet.XTexture baseTex, Cartographer.TextureSheet.XTexture xTex)
        {
            // If baseTex is null, Init returns early and the existing table stays unchanged.
            Init(baseTex);
            if (xTex == null && texName[idx] != null)//if we pass a null texture, remove it
            {
                for (int i = 0; i < baseTexClothesIdx.Length; i++)
                {
                    baseTexClothesIdx[i].texIdx[idx] = -1;//must reset them to -1
                }

                texName[idx] = null;//allow it to accept a null value next time

                return;
            }
            else if (xTex == null)//if we pass a null texture, and our cache is already null
            {
                return;
            }

            // Only the name is compared, so a different texture object with the same name keeps
            // its old mapping.
            if (texName[idx] != xTex.name)//texture has changed
            {
                for (int i = 0; i < baseTexClothesIdx.Length; i++)
                {
                    baseTexClothesIdx[i].texIdx[idx] = -1;//must reset them to -1
                }

                texName[idx] = xTex.name;


                for (int i = 0; i < xTex.cell.Length; i++)
                {
                    //if this texture is compatible with this sprite
                    if (xTex.cell[i].char_ref > 0 && xTex.cell[i].flags > -1 && xTex.cell[i].flags < baseTexClothesIdx.Length)
                    {
                        baseTexClothesIdx[xTex.cell[i].flags].texIdx[idx] = i;
                    }
                }
            }
        }

        internal void PhysicsUpdate(float frameTime)
        {
            // Each of the EXTENDED_TEX physics sets is advanced by the same frame time.
            foreach (CharPhysicsSet charPhysicsSet in charPhysics)
            {
                charPhysicsSet.Update(frameTime);
            }
        }

        internal void PhysicsDrawUpdate(Common.Vector2 traj, float frameTime)
        {
            foreach (CharPhysicsSet charPhysicsSet in charPhysics)
            {
                charPhysicsSet.DrawUpdate(traj, frameTime);
            }
        }

        internal void PhysicsReset()
        {
            foreach (CharPhysicsSet charPhysicsSet in charPhysics)
            {
                charPhysicsSet.Reset();
            }
        }

        internal void UpdateClothBounds(CharDraw charDraw, int face, float frameTime)
        {
            for (int i = 0; i < charPhysics.Length; i++)
            {
                // Passes the same face and frame time to every physics set.
                charPhysics[i].UpdateClothBounds(charDraw, face, frameTime);
            }
        }

        public class CharClothesCell
        {
            public int[] texIdx;

            /// <summary>
            /// Every slot starts at -1, the value SetTex also uses to mean that no overlay cell is
            /// mapped.
            /// </summary>
            public CharClothesCell()
            {
                texIdx = new int[TOTAL_TEX];
                for (int i = 0; i < texIdx.Length; i++)
                {
                    texIdx[i] = -1;
                }
            }
        }
    }
}
