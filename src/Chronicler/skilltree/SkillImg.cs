/*
 * Stores one placed sprite of a skill tree image (sheet cell, position, rotation, scale) and
 * builds a box around its rotated corners for screen culling. IsVisible reads only the cached
 * visTL and visBR, so MakeBounds must run first for a real answer. Read and Write use the same
 * field order, so a written record reads back unchanged, but the box is not stored and has to be
 * rebuilt after loading.
 */
#region Using Statements
using System;
using System.IO;
using Common;
#endregion

namespace Chronicler.skilltree
{
    public class SkillImg
    {
        public int img;
        public Vector2 loc;
        public float rotation;
        public Vector2 scale;
        public Vector2 visTL, visBR;
        public bool hasVisRect;
        /// <summary>
        /// Each edge vector runs from the sprite origin to one side of its source rectangle, scaled
        /// and turned by rotation; adding 1.57 to the angle, close to a quarter turn, gives the
        /// perpendicular axis. Example: rotation 0, srcRect from (0,0) to (64,32), origin (32,16)
        /// and scale 1 give corners TL (-32,-16) and BR (32,16).
        /// </summary>
        public void MakeBounds(Cartographer.TextureSheet.XTexture xTex)
        {
            Cartographer.TextureSheet.XSprite spr = xTex.GetCell(img);
            Vector2 rightEdge = new Vector2((float)Math.Cos(rotation) * (spr.srcRect.Right - spr.origin.X) * scale.X, (float)Math.Sin(rotation) * (spr.srcRect.Right - spr.origin.X) * scale.X);
            Vector2 btmEdge = new Vector2((float)Math.Cos(rotation + 1.57f) * (spr.srcRect.Bottom - spr.origin.Y) * scale.Y, (float)Math.Sin(rotation + 1.57f) * (spr.srcRect.Bottom - spr.origin.Y) * scale.Y);
            Vector2 leftEdge = new Vector2((float)Math.Cos(rotation) * (spr.origin.X - spr.srcRect.X) * scale.X, (float)Math.Sin(rotation) * (spr.origin.X - spr.srcRect.X) * scale.X);
            Vector2 topEdge = new Vector2((float)Math.Cos(rotation + 1.57f) * (spr.origin.Y - spr.srcRect.Y) * scale.Y, (float)Math.Sin(rotation + 1.57f) * (spr.origin.Y - spr.srcRect.Y) * scale.Y);
            Vector2 TL = (-leftEdge - topEdge);
            Vector2 TR = rightEdge - topEdge;
            Vector2 BL = (-leftEdge + btmEdge);
            Vector2 BR = rightEdge + btmEdge;
            // Min and max start at (0,0) rather than at a corner, so the box always contains the
            // origin itself.
            Vector2 visTL = new Vector2();
            Vector2 visBR = new Vector2();
            if (TR.X < visTL.X) { visTL.X = TR.X; }
            if (TR.Y < visTL.Y) { visTL.Y = TR.Y; }
            if (BL.X < visTL.X) { visTL.X = BL.X; }
            if (BL.Y < visTL.Y) { visTL.Y = BL.Y; }
            if (BR.X < visTL.X) { visTL.X = BR.X; }
            if (BR.Y < visTL.Y) { visTL.Y = BR.Y; }
            if (TL.X < visTL.X) { visTL.X = TL.X; }
            if (TL.Y < visTL.Y) { visTL.Y = TL.Y; }

            if (TR.X > visBR.X) { visBR.X = TR.X; }
            if (TR.Y > visBR.Y) { visBR.Y = TR.Y; }
            if (BL.X > visBR.X) { visBR.X = BL.X; }
            if (BL.Y > visBR.Y) { visBR.Y = BL.Y; }
            if (BR.X > visBR.X) { visBR.X = BR.X; }
            if (BR.Y > visBR.Y) { visBR.Y = BR.Y; }
            if (TL.X > visBR.X) { visBR.X = TL.X; }
            if (TL.Y > visBR.Y) { visBR.Y = TL.Y; }

            this.visTL = visTL;
            this.visBR = visBR;
            hasVisRect = true;
        }
        /// <summary>
        /// loc is the on-screen position of the origin and the box is scaled by zoom; the image
        /// counts as hidden only when the box lies wholly past one screen edge. With visBR.X 32,
        /// zoom 1 and loc.X -40, the right side sits at -8, so it returns false.
        /// </summary>
        public bool IsVisible(Vector2 loc, float zoom, Vector2 screenSize)
        {
            if (loc.X + visBR.X * zoom < 0 ||
                loc.Y + visBR.Y * zoom < 0 ||
                loc.X + visTL.X * zoom > screenSize.X ||
                loc.Y + visTL.Y * zoom > screenSize.Y)
            {
                return false;
            }
            return true;
        }
        #region LOAD SAVE
        public SkillImg(BinaryReader reader) { Read(reader); }
        public SkillImg(int img) { this.img = img; scale = new Vector2(1, 1); }
        #region READ
        public void Read(BinaryReader reader)
        {
            // Layout is an int then five floats: img, loc X and Y, rotation, scale X and Y.
            img = reader.ReadInt32();
            loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            rotation = reader.ReadSingle();
            scale = new Vector2(reader.ReadSingle(), reader.ReadSingle());
        }
        #endregion
        #region WRITE
        public void Write(BinaryWriter write)
        {
            write.Write(img);
            write.Write(loc.X);
            write.Write(loc.Y);
            write.Write(rotation);
            write.Write(scale.X);
            write.Write(scale.Y);
        }
        #endregion
        #endregion

        /// <summary>
        /// Copies only the four stored fields; visTL, visBR and hasVisRect keep their current
        /// values.
        /// </summary>
        internal void CopyFrom(SkillImg skillImg)
        {
            img = skillImg.img;
            loc = skillImg.loc;
            rotation = skillImg.rotation;
            scale = skillImg.scale;
        }
    }

    

}
