using System.IO;
using Common;
using Cartographer.TextureSheet;
using ProjectMage.player;
using SalmonMaps.director;
using SalmonMaps.map.glows;
using SalmonMaps.map.sequence;

namespace SalmonMaps.map
{
	/// <summary>
	/// A map read from Map/data/&lt;name&gt;.zax: the collision grid (64 x 48 cells with their area
	/// layer), the drawing layers of segments (5 and 15 the outdoor and indoor playfields, 19 the
	/// level layer of characters) and the sequences that move segments. delta is the map clock.
	/// </summary>
	public class Map
	{
		public int xUnits;
		public int yUnits;
		public MapCol[,] col;
		public Layer[] layer;

		public float delta;
		public float pDelta;
		public float glowBrite;
		public int background;

		public MapDraw mapDraw;
		public MapUpdate mapUpdate;
		public MapGrid mapGrid;
		public SequenceMgr sequenceMgr;

		public const int TOTAL_LAYERS = 20;

		public Map()
		{
			col = new MapCol[0, 0];
			glowBrite = Constants.ONE_OVER_FIVE;
			layer = new Layer[TOTAL_LAYERS];
			for (int i = 0; i < layer.Length; i++)
			{
				layer[i] = new Layer();
			}
			mapDraw = new MapDraw(this);
			mapUpdate = new MapUpdate(this);
			mapGrid = new MapGrid();
			sequenceMgr = new SequenceMgr(this);
		}

		/// <summary>
		/// Layout: xUnits, yUnits, then xUnits * yUnits cells column by column (int collision code,
		/// int area layer), a layer count with the layers, then the sequences. Everything the map
		/// held before is replaced and the chunk grid is marked for rebuilding.
		/// </summary>
		public void Read(string path)
		{
			BinaryReader reader = ProjectMage.loader.Loader.GetReader(path);

			xUnits = reader.ReadInt32();
			yUnits = reader.ReadInt32();
			col = new MapCol[xUnits, yUnits];
			for (int x = 0; x < xUnits; x++)
			{
				for (int y = 0; y < yUnits; y++)
				{
					col[x, y].col = reader.ReadInt32();
					col[x, y].layer = reader.ReadInt32();
				}
			}

			layer = new Layer[reader.ReadInt32()];
			for (int i = 0; i < layer.Length; i++)
			{
				layer[i] = new Layer(reader);
			}

			sequenceMgr.Read(reader);
			reader.Close();

			delta = 0;
			pDelta = 0;
			mapGrid.needsUpdate = true;
		}

		/// <summary>
		/// Draws one layer: the segments of the chunks around the visible area through the layer
		/// tint effect at the given alpha, then the segments deferred to the additive, luna and fog
		/// passes. Sheets still loading are skipped until they are ready, and so are
		/// segments an entity (rot wood) draws itself.
		/// </summary>
		public void Draw(int l, bool indoor, GlowMgr glowMgr, Effect effect, float alpha, Player p)
		{
			Layer lr = layer[l];
			if (mapGrid.needsUpdate)
			{
				mapGrid.Create(this);
			}
			if (lr.seg.Length == 0)
			{
				return;
			}
			float scrollSize = ScrollManager.GetSize(lr.depth);
			// The tint effect's batch is premultiplied, so the fade goes into every channel there.
			Color c = (effect != null) ? new Color(alpha, alpha, alpha, alpha) : new Color(1f, 1f, 1f, alpha);

			mapDraw.ResetDeferredSegs();
			mapDraw.ResetLayerTintEffect(effect, l, alpha, p, false);
			DrawChunks(l, lr, scrollSize, c, alpha, glowMgr, true);
			SpriteTools.End();

			mapDraw.DrawAdditives(l, lr, scrollSize, c, alpha, l);
			if (mapDraw.lunaSegs.Count > 0)
			{
				mapDraw.DrawLuna(l, lr, scrollSize, c, alpha, l, RefractDraw.lunaEffect);
			}
			if (mapDraw.fogSegs.Count > 0 || mapDraw.fastFogSegs.Count > 0)
			{
				if (p != null)
				{
					mapDraw.DrawFog(RefractDraw.fogEffect, lr, l, l, alpha, scrollSize, p, p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame);
				}
				else
				{
					mapDraw.DrawFog(RefractDraw.fogEffect, lr, l, l, alpha, scrollSize, null, 0, 0, 1f);
				}
			}
		}

		/// <summary>
		/// The depth prepass: the layer's visible segments drawn through the alpha clip effect,
		/// without deferring or glows.
		/// </summary>
		public void DrawDepth(int l, bool indoor, Effect effect, Player p)
		{
			Layer lr = layer[l];
			if (mapGrid.needsUpdate)
			{
				mapGrid.Create(this);
			}
			if (lr.seg.Length == 0)
			{
				return;
			}
			SpriteTools.BeginAlpha(effect);
			DrawChunks(l, lr, ScrollManager.GetSize(lr.depth), new Color(1f, 1f, 1f, 1f), 1f, null, false);
			SpriteTools.End();
		}

		private void DrawChunks(int l, Layer lr, float scrollSize, Color c, float alpha, GlowMgr glowMgr, bool defer)
		{
			// One chunk of margin on each side catches segments that reach in from outside.
			Vector2 tl = ScrollManager.GetRealLoc(new Vector2(), lr.depth);
			Vector2 br = ScrollManager.GetRealLoc(ScrollManager.screenSize, lr.depth);
			int x0 = MapGrid.GetChunk(tl.X / MapGrid.CHUNK_WIDTH - 1, mapGrid.tX);
			int x1 = MapGrid.GetChunk(br.X / MapGrid.CHUNK_WIDTH + 1, mapGrid.tX);
			int y0 = MapGrid.GetChunk(tl.Y / MapGrid.CHUNK_HEIGHT - 1, mapGrid.tY);
			int y1 = MapGrid.GetChunk(br.Y / MapGrid.CHUNK_HEIGHT + 1, mapGrid.tY);

			for (int x = x0; x <= x1; x++)
			{
				for (int y = y0; y <= y1; y++)
				{
					int[] segs = mapGrid.chunk[x, y].layer[l];
					for (int i = 0; i < segs.Length; i++)
					{
						Seg seg = lr.seg[segs[i]];
						if (seg.entity)
						{
							continue;
						}
						XTexture xTex = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
						if (!xTex.IsLoaded() || seg.idx < 0 || seg.idx >= xTex.cell.Length || xTex.cell[seg.idx] == null)
						{
							continue;
						}
						if (defer && mapDraw.CheckIsDelayed(xTex, seg, segs[i]))
						{
							continue;
						}
						mapDraw.Draw(xTex.cell[seg.idx], seg, xTex, c, ScrollManager.GetScreenLoc(seg.loc, seg.depth), seg.rotation, seg.scaling * scrollSize, seg.scaling, alpha, l, l, i, x, y, glowMgr);
					}
				}
			}
		}
	}
}
