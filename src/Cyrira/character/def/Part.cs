using System.IO;
using Common;

namespace Cyrira.character.def
{
	/// <summary>
	/// One posed sprite of a frame. idx is the sprite cell (-1 for none; 384 and up the equipment
	/// sheet, 1000 and up trigger markers). A part with a parent is placed by parentLocOffset and
	/// parentRotationOffset from that part of the same frame. The draw fields hold the values of the
	/// last skeleton pass. Layout: int idx; float x, y; float rotation; float scaleX, scaleY; int
	/// flip; int parent; float offsetX, offsetY; float parentRotationOffset.
	/// </summary>
	public class Part
	{
		public int idx;
		public Vector2 location;
		public float rotation;
		public Vector2 scaling;
		public int flip;
		public int parent;
		public Vector2 parentLocOffset;
		public float parentRotationOffset;

		public Vector2 drawLoc;
		public float drawRotation;
		public Vector2 drawScale;
		public Vector2 drawParentLocOffset;
		public float drawParentRotationOffset;

		public Part(BinaryReader reader)
		{
			idx = reader.ReadInt32();
			location = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			rotation = reader.ReadSingle();
			scaling = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			flip = reader.ReadInt32();
			parent = reader.ReadInt32();
			parentLocOffset = new Vector2(reader.ReadSingle(), reader.ReadSingle());
			parentRotationOffset = reader.ReadSingle();

			drawLoc = location;
			drawRotation = rotation;
			drawScale = scaling;
			drawParentLocOffset = parentLocOffset;
			drawParentRotationOffset = parentRotationOffset;
		}
	}
}
