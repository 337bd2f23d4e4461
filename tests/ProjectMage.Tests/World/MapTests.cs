using Cartographer.TextureSheet;
using Common.gamestate;
using ProjectMage.texturesheet;
using SalmonMaps.map;
using Xunit;
using S = ProjectMage.Tests.World.WorldData.S;

namespace ProjectMage.Tests.World
{
	public class MapTests
	{
		private static S[][] Layers(int l, params S[] segs)
		{
			S[][] layers = new S[Map.TOTAL_LAYERS][];
			for (int i = 0; i < layers.Length; i++)
			{
				layers[i] = (i == l) ? segs : new S[0];
			}
			return layers;
		}

		[Fact]
		public void ReadMapResolvesSheetsAndGridsSegments()
		{
			XTexture[] prevTex = Textures.tex;
			using (new WorldData())
			{
				try
				{
					WorldData.WriteSheets("rock", "moss");
					Textures.Init(null);
					string path = WorldData.WriteMap("test", 51, 51, Layers(19,
						new S { tex = "moss", x = 3300, y = 100, script = "exists 3" },
						new S { tex = "ghost", x = -50, y = 99999 }),
						("door", new string[0], new (int, float)[0][]));

					Map map = new Map();
					map.Read(path);

					// Cells come column by column: collision code, then area layer.
					Assert.Equal(102, map.col[1, 2].col);
					Assert.Equal(2, map.col[1, 2].layer);
					Assert.Equal(19f, map.layer[19].depth);
					Seg moss = map.layer[19].seg[0];
					Seg ghost = map.layer[19].seg[1];
					Assert.Equal(1, moss.textureIdx);
					Assert.Equal("exists 3", moss.strFlag);
					Assert.Null(ghost.strFlag);
					// An unknown sheet is logged and drawn through sheet 0; the strict lookup says -1.
					Assert.Equal(0, ghost.textureIdx);
					Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("Texture sheet not found: ghost"));
					Assert.Equal(-1, Textures.GetTextureIdxOrNegative("ghost"));
					Assert.Single(map.sequenceMgr.sequences);

					// 51 x 64 and 51 x 48 reach just into a second chunk each way; a segment outside
					// the map goes to the nearest edge chunk.
					Assert.True(map.mapGrid.needsUpdate);
					map.mapGrid.Create(map);
					Assert.Equal(new[] { 0 }, map.mapGrid.chunk[1, 0].layer[19]);
					Assert.Equal(new[] { 1 }, map.mapGrid.chunk[0, 1].layer[19]);
					Assert.Empty(map.mapGrid.chunk[0, 0].layer[19]);

					// MapMgr reads every level into the same Map: the next read replaces it all.
					map.Read(WorldData.WriteMap("small", 2, 3, Layers(5)));
					Assert.Equal(2, map.col.GetLength(0));
					Assert.Empty(map.layer[19].seg);
					Assert.Empty(map.sequenceMgr.sequences);
					Assert.True(map.mapGrid.needsUpdate);
				}
				finally
				{
					Textures.tex = prevTex;
				}
			}
		}
	}
}
