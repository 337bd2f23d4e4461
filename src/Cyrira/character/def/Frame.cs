using System;
using System.IO;
using Common;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Cyrira.character.draw;

namespace Cyrira.character.def
{
	/// <summary>
	/// One pose: its parts in draw order. Layout: int partCount; partCount x Part.
	/// </summary>
	public class Frame
	{
		/// <summary>
		/// Facings as the draw code passes them (CharDraw.FACE_LEFT/FACE_RIGHT).
		/// </summary>
		public const int LEFT = 0;
		public const int RIGHT = 1;

		public Part[] part;
		public int parts;

		public Frame(BinaryReader reader)
		{
			parts = reader.ReadInt32();
			part = new Part[parts];
			for (int i = 0; i < parts; i++)
			{
				part[i] = new Part(reader);
			}
		}

		public Part GetPart(int idx)
		{
			return part[idx];
		}

		/// <summary>
		/// A part blends toward the next frame only when that frame has the same sprite on the same
		/// parent at this index.
		/// </summary>
		public static bool CanLerp(Frame frame, Frame nextFrame, int partIdx)
		{
			if (partIdx >= frame.part.Length || partIdx >= nextFrame.part.Length)
			{
				return false;
			}
			return frame.part[partIdx].idx == nextFrame.part[partIdx].idx &&
				frame.part[partIdx].parent == nextFrame.part[partIdx].parent;
		}

		public static Vector2 LerpLoc(Vector2 a, Vector2 b, float lerp)
		{
			return a + (b - a) * lerp;
		}

		/// <summary>
		/// Blends the short way round: the difference is wrapped into −π..π first.
		/// </summary>
		public static float LerpRotation(float a, float b, float lerp)
		{
			float dif = b - a;
			while (dif > Trig.PI)
			{
				dif -= Trig.TWOPI;
			}
			while (dif < -Trig.PI)
			{
				dif += Trig.TWOPI;
			}
			return a + dif * lerp;
		}

		public static Vector2 LerpScale(Vector2 a, Vector2 b, float lerp)
		{
			return a + (b - a) * lerp;
		}

		/// <summary>
		/// The back pants part is the first leg part drawn, the over pants part the last one; -1
		/// when the frame shows no leg. Leg parts are the cells tagged "Character" -Thigh or -Calf.
		/// </summary>
		public int GetBackPants(XTexture xTex)
		{
			for (int i = 0; i < part.Length; i++)
			{
				if (IsLeg(part[i], xTex))
				{
					return i;
				}
			}
			return -1;
		}

		public int GetOverPants(XTexture xTex)
		{
			for (int i = part.Length - 1; i >= 0; i--)
			{
				if (IsLeg(part[i], xTex))
				{
					return i;
				}
			}
			return -1;
		}

		private static bool IsLeg(Part p, XTexture xTex)
		{
			if (p.idx < 0 || p.idx >= xTex.cell.Length)
			{
				return false;
			}
			foreach (XSpriteSubFlag ssf in xTex.cell[p.idx].subFlags)
			{
				SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[ssf.flagDefIdx];
				if (flagDef.name == "Character" && ssf.index0 > -1 && ssf.index0 < flagDef.itemList.Count)
				{
					string name = flagDef.itemList[ssf.index0][0];
					if (name == "-Thigh" || name == "-Calf")
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Places every parented part from its parent's draw values, parents first: drawLoc is the
		/// parent's drawLoc plus drawParentLocOffset turned by the parent's drawRotation, and
		/// drawRotation adds drawParentRotationOffset. Values stay in character space (unscaled,
		/// relative to loc) as the skeleton pass leaves them.
		/// </summary>
		public void UpdateAllDrawChildren(CharDraw charDraw, Vector2 loc, float scale, XTexture xTex)
		{
			bool[] done = new bool[part.Length];
			for (int i = 0; i < part.Length; i++)
			{
				UpdateDrawChild(i, done);
			}
		}

		private void UpdateDrawChild(int i, bool[] done)
		{
			if (done[i])
			{
				return;
			}
			done[i] = true;
			Part p = part[i];
			if (p.idx < 0 || p.parent < 0 || p.parent >= part.Length)
			{
				return;
			}
			UpdateDrawChild(p.parent, done);
			Part parent = part[p.parent];
			float cos = (float)Math.Cos(parent.drawRotation);
			float sin = (float)Math.Sin(parent.drawRotation);
			Vector2 offset = p.drawParentLocOffset;
			p.drawLoc = parent.drawLoc + new Vector2(offset.X * cos - offset.Y * sin, offset.X * sin + offset.Y * cos);
			p.drawRotation = parent.drawRotation + p.drawParentRotationOffset;
		}
	}
}
