using System.Collections.Generic;

namespace SalmonMaps.map
{
	/// <summary>
	/// Splits the map into 3200 x 2400 chunks and lists, per chunk and layer, the indexes of the
	/// segments whose location falls in it, so drawing and effects only visit the chunks near the
	/// screen. Segments outside the map are kept in the nearest edge chunk.
	/// </summary>
	public class MapGrid
	{
		public const float CHUNK_WIDTH = 3200f;
		public const float CHUNK_HEIGHT = 2400f;

		public class Chunk
		{
			public int[][] layer;
		}

		public Chunk[,] chunk = new Chunk[0, 0];
		public int tX, tY;
		public bool needsUpdate;

		public void Create(Map map)
		{
			tX = (int)(map.xUnits * 64f / CHUNK_WIDTH) + 1;
			tY = (int)(map.yUnits * 48f / CHUNK_HEIGHT) + 1;

			List<int>[,,] lists = new List<int>[tX, tY, map.layer.Length];
			for (int l = 0; l < map.layer.Length; l++)
			{
				for (int x = 0; x < tX; x++)
				{
					for (int y = 0; y < tY; y++)
					{
						lists[x, y, l] = new List<int>();
					}
				}
				for (int i = 0; i < map.layer[l].seg.Length; i++)
				{
					Seg seg = map.layer[l].seg[i];
					lists[GetChunk(seg.loc.X / CHUNK_WIDTH, tX), GetChunk(seg.loc.Y / CHUNK_HEIGHT, tY), l].Add(i);
				}
			}

			chunk = new Chunk[tX, tY];
			for (int x = 0; x < tX; x++)
			{
				for (int y = 0; y < tY; y++)
				{
					chunk[x, y] = new Chunk();
					chunk[x, y].layer = new int[map.layer.Length][];
					for (int l = 0; l < map.layer.Length; l++)
					{
						chunk[x, y].layer[l] = lists[x, y, l].ToArray();
					}
				}
			}
			needsUpdate = false;
		}

		public static int GetChunk(float f, int total)
		{
			int c = (int)f;
			if (c < 0)
			{
				c = 0;
			}
			if (c >= total)
			{
				c = total - 1;
			}
			return c;
		}
	}
}
