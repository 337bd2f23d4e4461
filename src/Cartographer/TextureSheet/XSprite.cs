/*
 * Describes one sprite on a sheet: its source rectangle, its origin in sheet coordinates, its
 * name, flags and subflags. The two getters scan the subflags for the first one whose definition
 * index matches.
 */
using System;
using System.Collections.Generic;
using Common;
using Cartographer.TextureSheet.subflags;

namespace Cartographer.TextureSheet
{
	public class XSprite
	{
		public Rectangle srcRect;
		public Vector2 origin;
        public String name;
        public int flags;
        public int char_ref;
        public List<XSpriteSubFlag> subFlags;


        public int GetSubFlagInt(int flag)
        {
            // A missing list is replaced by an empty one, so the lookup falls through to -1, or to
            // a zero vector in GetSubFlagVec.
            if (subFlags == null)
            {
                subFlags = new List<XSpriteSubFlag>();
            }
            foreach (XSpriteSubFlag xssf in subFlags)
            {
                if (xssf.flagDefIdx == flag)
                {
                    return xssf.index1;
                }
            }
            return -1;
        }
        public Vector2 GetSubFlagVec(int flag)
        {
            if (subFlags == null)
            {
                subFlags = new List<XSpriteSubFlag>();
            }
            foreach (XSpriteSubFlag xssf in subFlags)
            {
                if (xssf.flagDefIdx == flag)
                {
                    return xssf.vector;
                }
            }
            return new Vector2();
        }
	}
}
