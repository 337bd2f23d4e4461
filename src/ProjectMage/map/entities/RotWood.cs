using System;
using Common;
using SalmonMaps.map;

namespace ProjectMage.map.entities
{
	/// <summary>
	/// A rotten wood platform from a segment flagged RotWood. Its collision cells carry the code
	/// 100 + index, which CharCols treats as a flat top while phase is below 2. Standing on it
	/// (standingFrame above 0) starts it creaking and shaking; after BREAK_TIME it breaks, stops
	/// holding anyone and is no longer drawn, until the map is read again.
	/// </summary>
	public class RotWood
	{
		public const int PHASE_WHOLE = 0;
		public const int PHASE_CREAKING = 1;
		public const int PHASE_BROKEN = 2;

		public const float BREAK_TIME = 1f;

		public int layerIdx;
		public int phase;
		public float standingFrame;

		private int idx;
		private float frame;
		private Seg seg;

		public RotWood(int idx)
		{
			this.idx = idx;
		}

		/// <summary>
		/// Marks the collision row at the segment's location, across the segment's width, with
		/// this wood's code, and takes the segment over from the layer draw.
		/// </summary>
		public void Init(Seg seg, Map map, int layerIdx)
		{
			this.seg = seg;
			this.layerIdx = layerIdx;
			phase = PHASE_WHOLE;
			standingFrame = 0;
			frame = 0;
			seg.entity = true;

			seg.UpdateVisRect();
			int y = (int)(seg.loc.Y / 48f);
			int x0 = (int)((seg.loc.X + seg.visTL.X) / 64f);
			int x1 = (int)((seg.loc.X + seg.visBR.X) / 64f);
			for (int x = x0; x <= x1; x++)
			{
				if (x >= 0 && y >= 0 && x < map.xUnits && y < map.yUnits)
				{
					map.col[x, y].col = 100 + idx;
				}
			}
		}

		public void Update(float frameTime, Map map, MapEntityMgr mgr)
		{
			if (standingFrame > 0)
			{
				standingFrame -= frameTime;
				if (phase == PHASE_WHOLE)
				{
					phase = PHASE_CREAKING;
				}
			}
			if (phase == PHASE_CREAKING)
			{
				frame += frameTime;
				if (frame > BREAK_TIME)
				{
					phase = PHASE_BROKEN;
					ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "woodsmash", seg.loc, false, -1);
				}
			}
		}

		public void Draw(float alpha, Map map, MapEntityMgr mgr)
		{
			if (phase >= PHASE_BROKEN)
			{
				return;
			}
			Cartographer.TextureSheet.XTexture xTex = texturesheet.Textures.tex[seg.textureIdx];
			float size = ScrollManager.GetSize(seg.depth);
			float r = seg.rotation;
			Vector2 loc = seg.loc;
			if (phase == PHASE_CREAKING)
			{
				// Shakes harder as it nears breaking.
				float shake = frame / BREAK_TIME;
				r += (float)Math.Sin(map.delta * 60f) * 0.02f * shake;
				loc.X += (float)Math.Cos(map.delta * 50f) * 3f * shake;
			}
			if (seg.flip)
			{
				xTex.DrawFlipped(ScrollManager.GetScreenLoc(loc, seg.depth), seg.idx, seg.scaling * size, r, 1f, 1f, 1f, alpha);
			}
			else
			{
				xTex.Draw(ScrollManager.GetScreenLoc(loc, seg.depth), seg.idx, seg.scaling * size, r, 1f, 1f, 1f, alpha);
			}
		}
	}
}
