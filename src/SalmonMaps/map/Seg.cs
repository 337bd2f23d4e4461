using System;
using System.IO;
using Common;

namespace SalmonMaps.map
{
	/// <summary>
	/// One placed segment of a map layer: a cell of a texture sheet at a location, rotation and
	/// scaling, with the flags the map scripts read. visTL and visBR hold its world-axis box,
	/// measured relative to loc.
	/// </summary>
	public class Seg
	{
		public string texture;
		public int textureIdx;
		public int idx;
		public Vector2 loc;
		public float rotation;
		public Vector2 scaling;
		public bool flip;
		public float depth;
		public int segFlag;
		public int intFlag;
		public string strFlag;

		public Vector2 visTL, visBR;
		public bool hasVisRect;

		/// <summary>
		/// Set when a map entity (rot wood) takes the segment over and draws it; the layer draw
		/// skips it.
		/// </summary>
		public bool entity;

		/// <summary>
		/// Layout: texture name, cell index, location, rotation, scaling, flip, segment flag, int
		/// flag, then a bool telling whether a string flag (the map script) follows. Without one
		/// strFlag stays null.
		/// </summary>
		public Seg(BinaryReader reader, float depth)
		{
			texture = reader.ReadString();
			idx = reader.ReadInt32();
			loc = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			rotation = reader.ReadSingle();
			scaling = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			flip = reader.ReadBoolean();
			segFlag = reader.ReadInt32();
			intFlag = reader.ReadInt32();
			if (reader.ReadBoolean())
			{
				strFlag = reader.ReadString();
			}
			this.depth = depth;
			textureIdx = ProjectMage.texturesheet.Textures.GetTextureIdx(texture);
		}

		/// <summary>
		/// Both bounds start at zero, so the box always contains loc, as SkillImg.MakeBounds does
		/// for its cells. A flipped segment mirrors the cell around its origin.
		/// </summary>
		public void UpdateVisRect()
		{
			Cartographer.TextureSheet.XSprite spr = ProjectMage.texturesheet.Textures.tex[textureIdx].GetCell(idx);
			float right = (spr.srcRect.Right - spr.origin.X) * scaling.X;
			float left = (spr.origin.X - spr.srcRect.X) * scaling.X;
			if (flip)
			{
				float swap = right;
				right = left;
				left = swap;
			}
			float bottom = (spr.srcRect.Bottom - spr.origin.Y) * scaling.Y;
			float top = (spr.origin.Y - spr.srcRect.Y) * scaling.Y;
			Vector2 xAxis = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
			Vector2 yAxis = new Vector2((float)Math.Cos(rotation + Math.PI / 2), (float)Math.Sin(rotation + Math.PI / 2));
			Vector2[] corner = { -xAxis * left - yAxis * top, xAxis * right - yAxis * top, -xAxis * left + yAxis * bottom, xAxis * right + yAxis * bottom };

			visTL = new Vector2();
			visBR = new Vector2();
			for (int i = 0; i < corner.Length; i++)
			{
				if (corner[i].X < visTL.X) { visTL.X = corner[i].X; }
				if (corner[i].Y < visTL.Y) { visTL.Y = corner[i].Y; }
				if (corner[i].X > visBR.X) { visBR.X = corner[i].X; }
				if (corner[i].Y > visBR.Y) { visBR.Y = corner[i].Y; }
			}
			hasVisRect = true;
		}
	}
}
