/*
 * Holds one rune sprite's position, rotation, colour and cell index for a MageRuneSet, and draws
 * it from the shared rune texture at screen position with the set's fade-in applied.
 */
using Cartographer.TextureSheet;
using Common;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.gamestate.mage
{
    public class MageRune
    {
        public Vector2 loc;
        public float rotation;
        public float r;
        public float g;
        public float b;
        public float a;
        public int runeIdx = 0;
        public Vector2 scale;
        public MageRuneSet runeSet;

        public const int RUNE_CIRCLE = 0;
        public const int OUTER_CIRCLE = 1;
        public const int DOUBLE_CIRCLE = 2;
        public const int SMALL_CIRCLE = 3; 
        public const int CIRCLE_WREATH = 4;
        public const int CIRCLE_WREATH_2 = 5;
        public const int CIRCLE_WREATH_3 = 6;
        public const int SINGLE_WREATH_1 = 7;
        public const int SINGLE_WREATH_2 = 8;
        public const int SINGLE_WREATH_3 = 9;

        public MageRune(MageRuneSet runeSet)
        {
            this.runeSet = runeSet;
            scale = new Vector2(1f, 1f);
        }

        internal void Update(float frameTime)
        {

        }

        internal void Draw()
        {
            // Nothing is drawn while the owning mage has no character; an unloaded texture calls
            // IsLoaded and skips this frame.
            if (runeSet.mage.charIdx < 0)
            {
                return;
            }
            if (Textures.tex[MageRuneSet.mageRuneTexIdx].texture == null)
            {
                Textures.tex[MageRuneSet.mageRuneTexIdx].IsLoaded();
                return;
            }
            Vector2 realLoc = ScrollManager.GetScreenLoc(loc, 0);
            // The product is written back into a, so it compounds across draws unless Set supplies
            // a fresh alpha.
            if (runeSet.inFrame < 1f)
            {
                a *= runeSet.inFrame;
            }
            Textures.tex[MageRuneSet.mageRuneTexIdx].Draw(realLoc, runeIdx, scale * ScrollManager.cannedDepth[0] ,rotation, r, g, b, a, 0.65005004f);
        }

        /// <summary>
        /// Replaces every drawing property at once, including the alpha that Draw scales.
        /// </summary>
        internal void Set(Vector2 loc, int runeIdx, Vector2 scale, float rotation,  float r, float g, float b, float a)
        {
            this.loc = loc;
            this.runeIdx = runeIdx;
            this.scale = scale;
            this.rotation = rotation;
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
