/*
 * Advances the map's shared clock and drives its per-frame work: rebuilding the chunk grid when
 * flagged, stepping sequences, and about 30 times a second spawning particles and a sound for
 * flagged background segments near the screen center. Update copies delta into pDelta before
 * UpdateDelta advances it, so the two values bracket the frame and the rate test can compare them.
 * The effects scan only the 3x3 block of grid chunks around the scroll position, on one background
 * layer picked from the first player's indoors value.
 */
using System;
using Common;
using Cartographer;
using Cartographer.TextureSheet;
using SalmonMaps.map.glows;

namespace SalmonMaps.map
{
	public class MapUpdate
	{
		Map map;
		/// <summary>
		/// Static, so every MapUpdate instance draws from one generator.
		/// </summary>
		static Rand Rand = new Rand();

		public MapUpdate(Map map)
		{
			this.map = map;
		}

		/// <summary>
		/// Keeps delta bounded by subtracting 62.82 once it passes that value, e.g. 62.80 + 0.05 =
		/// 62.85 becomes 0.03.
		/// </summary>
		internal void UpdateDelta(float frameTime)
		{
			map.delta += frameTime;

			if (map.delta > 62.82f)
				map.delta -= 62.82f;
		}

		/// <summary>
		/// Must run once per frame, because the rate test below depends on pDelta holding the
		/// previous frame's delta.
		/// </summary>
		public void Update(float frameTime)
		{
			map.pDelta = map.delta;
			UpdateDelta(frameTime);

			if (map.mapGrid.needsUpdate)
				map.mapGrid.Create(map);

			map.sequenceMgr.Update(map, frameTime);
 
			//run the effects 30 times per second
			if ((int)(map.pDelta * 30) != (int)(map.delta * 30))
			{
				for (int passes = 1, i = 0; i < passes; i++)
				{
					Vector2 prevScreenSize = ScrollManager.screenSize;
					float prevZoom = ScrollManager.zoom;

					int layerIdx = 5;
					// A value above 0.5 switches the scan from layer 5 to layer 15.
					if (ProjectMage.player.PlayerMgr.player[0].camMgr.indoors > 0.5f)
						layerIdx = 15;

					Layer layer = map.layer[layerIdx]; 

					//determine general grid coords of center of screen
					int gridX = (int)(ScrollManager.scroll.X / 3200f);
					// Chunks are 3200 units wide and 2400 tall, so scroll (6500, 1000) falls in
					// chunk (2, 0).
					int gridY = (int)(ScrollManager.scroll.Y / 2400f);

					//loop through the center chunk in the grid and the 8 that surround it
					for (int x = gridX - 1; x < gridX + 2; x++)
					{
						for (int y = gridY - 1; y < gridY + 2; y++)
						{
							//boundary check
							if (x >= 0 && y >= 0 && x < map.mapGrid.tX && y < map.mapGrid.tY)
							{
								// Each chunk's layer entry lists indices into the layer's seg
								// array, not the segments themselves.
								for (int i2 = 0; i2 < map.mapGrid.chunk[x, y].layer[layerIdx].Length; i2++)
								{
									//get the background segment
									Seg seg = layer.seg[map.mapGrid.chunk[x, y].layer[layerIdx][i2]];

									if (seg != null)
									{
										XTexture tex = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
										Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, 0);

										float yLow = 0;
										float yHigh = ScrollManager.screenSize.Y;
										tex.GetCell(seg.idx);

										if (seg.segFlag == 1)
										{
											// For flagged segments the vertical band is widened by
											// 600 times cannedDepth[0] on each side, letting them
											// emit slightly above or below the screen.
											yLow -= (600f * ScrollManager.cannedDepth[0]);
											yHigh += (600f * ScrollManager.cannedDepth[0]);
										}

										// Only segments with segFlag 1 whose screen position lies
										// inside the band emit anything.
										if (screenLoc.X > 0 && screenLoc.Y > yLow && screenLoc.X < ScrollManager.screenSize.X && screenLoc.Y < yHigh && seg.segFlag == 1)
										{
											int color = 1;

											ProjectMage.particles.ParticleManager.AddRefractParticle(66, seg.loc + new Vector2(0, -100 * color), new Vector2(), Rand.GetRandomFloat(0.2f, 0.4f) * seg.scaling.X, 1.0f, color, 0, -1);									
											ProjectMage.particles.ParticleManager.AddAdditiveParticle(66, seg.loc + new Vector2((float)Math.Cos((double)(map.delta + i2)) * 20f, -100 * color), new Vector2(), Rand.GetRandomFloat(0.2f, 0.4f) * seg.scaling.X, 0.25f, color, 1, -1);
									
											// The sound needs the segment within 1000 units of the
											// scroll position on both axes and timer 7 to allow
											// it; setting the timer to 0.5 afterwards spaces out
											// later plays.
											if (seg.loc.X > ScrollManager.scroll.X - 1000 && seg.loc.X < ScrollManager.scroll.X + 1000 &&
												seg.loc.Y > ScrollManager.scroll.Y - 1000 && seg.loc.Y < ScrollManager.scroll.Y + 1000 &&
												ProjectMage.sfx.Sound.CanPlayTimerSnd(7))
											{
												ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "trickle", seg.loc, false, -1);
												ProjectMage.sfx.Sound.SetTimer(7, 0.5f);
											}
										}
									}
								}
							}
						}
					}
				
					if (passes == 2)
					{
						ScrollManager.scroll = prevScreenSize;
						ScrollManager.zoom = prevZoom;
					}
				}
			}
		}

		public void AddGlowsToDrawList(XTexture texture, Seg seg, GlowMgr glowMgr, Layer lr)
		{
			// Resets the map's glow brightness each call; only type 2 textures then look up the
			// segment's cell.
			map.glowBrite = Constants.ONE_OVER_FIVE;
			int type = texture.type;
			if (type == 2)
				texture.GetCell(seg.idx);
		}
	}
}
