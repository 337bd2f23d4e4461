/*
 * Stores one back-layer sprite's cell, position, scale, rotation and flip with Set, then replays
 * it on a given texture with a given tint through Draw.
 */
using Cartographer;
using Cartographer.TextureSheet;
using Common;

namespace Cyrira.character.draw
{
	public class CharPhysicsSetBackDraw
	{
		int idx;
		Vector2 drawLoc;
		Vector2 drawScale;
		float drawRotation;
		bool flip;

		public void Draw(XTexture xTex, Vector2 loc, float scale, float r, float g, float b, float a)
		{
			// A true flip draws unflipped at a fixed depth; false goes through DrawFlipped, which
			// takes no depth argument.
			if (this.flip)
			{
				xTex.Draw(this.drawLoc, this.idx, this.drawScale, this.drawRotation, r, g, b, a, 0.65005004f);
				return;
			}
			xTex.DrawFlipped(this.drawLoc, this.idx, this.drawScale, this.drawRotation, r, g, b, a);
		}
		internal void Set(int idx, Vector2 drawLoc, Vector2 drawScale, float drawRotation, bool flip)
		{
			this.idx = idx;
			this.drawLoc = drawLoc;
			this.drawScale = drawScale;
			this.drawRotation = drawRotation;
			this.flip = flip;
		}
	}
}
