/*
 * Draws map segments (sprites) and applies the per-sprite sub-flags attached to their cells. Draw
 * is the single entry point for one cell: PreCellDraw may move, rotate, recolour or hide the cell
 * and draws extras such as portal, fire and lights; then the cell is drawn; then PostCellDraw adds
 * rune and co-op overlays when a glow manager is given. CheckIsDelayed sorts flagged segments into
 * six index lists. DrawLuna, DrawFog and DrawAdditives later render those lists in their own
 * sprite batches through DrawSeg, and ResetDeferredSegs empties the lists between layers. Map
 * animation time comes from map.delta, and the session state on GameSessionMgr feeds most effects.
 */
using Cartographer.TextureSheet.subflags;
using Common;
using Common.gamestate;
using ProjectMage.gamestate;
using ProjectMage.gamestate.outro;
using ProjectMage.particles;
using ProjectMage.player;
using SalmonMaps.map.glows;
using System;
using System.Collections.Generic;
using ProjectMage.hud;

namespace SalmonMaps.map
{
	public class MapDraw
	{
		/// <summary>
		/// One generator is shared by every instance; it supplies the per-call jitter for flicker,
		/// portal and flame sprites.
		/// </summary>
		private static Rand Rand = new Rand();

		/// <summary>
		/// Indices into the current layer's seg array of segs flagged "-Additive"; CheckIsDelayed
		/// fills this list and DrawAdditives draws it in an additive batch.
		/// </summary>
		public List<int> additiveSegs;

		/// <summary>
		/// Indices of segs carrying an "Add Link" flag of index type 3; DrawAdditives draws their
		/// linked cells additively.
		/// </summary>
		public List<int> addLinkSegs;

		/// <summary>
		/// Indices of "-Luna" segs, drawn only by DrawLuna and only while the session reports luna.
		/// </summary>
		public List<int> lunaSegs;

		/// <summary>
		/// Indices of "-Fog" segs; DrawFog draws them with a static scroll offset.
		/// </summary>
		public List<int> fogSegs;

		/// <summary>
		/// Indices of "-Fastfog" segs; DrawFog adds a time-driven offset to their red channel.
		/// </summary>
		public List<int> fastFogSegs;

		/// <summary>
		/// Indices of "-NoTint" segs, drawn in a plain alpha batch at the start of DrawAdditives.
		/// </summary>
		public List<int> alphaSegs;

		/// <summary>
		/// Supplies delta, the animation clock behind sway, fire, fog and luna, and mapGrid, which
		/// is only used in the error log.
		/// </summary>
		private Map map;

		public MapDraw(Map map)
		{
			this.map = map;
			alphaSegs = new List<int>();
			additiveSegs = new List<int>();
			addLinkSegs = new List<int>();
			lunaSegs = new List<int>();
			fogSegs = new List<int>();
			fastFogSegs = new List<int>();
		}

		/// <summary>
		/// The depth argument is turned into a sprite layer depth of ((20 - depth) - 1) / 20, so
		/// depth 0 gives 0.95 and depth 19 gives 0. tX and tY are grid coordinates used only for
		/// logging; DrawSeg passes -1 for both. Any exception is written to GameConsole rather than
		/// rethrown, so one bad cell does not stop the frame.
		/// </summary>
		public void Draw(Cartographer.TextureSheet.XSprite cell, Seg seg, Cartographer.TextureSheet.XTexture xTex, Common.Color c, Vector2 loc, float r, Vector2 size, Vector2 scale, float alpha, int layer, float depth, int i, int tX, int tY, GlowMgr glowMgr)
		{
			try
			{
				// PreCellDraw can change loc, r and c through ref. Flags that set alpha to zero
				// hide the cell, and the check below then skips it.
				PreCellDraw(cell, seg, size, ref scale, ref loc, ref r, ref c, ((20 - depth) - 1f) / 20f, glowMgr);
				if (c.A > 0.01)
				{
					// When flipped, the origin's X is measured from the right edge of srcRect.
					// Example: srcRect X=100, width 50 and origin X=110 give an origin of 10
					// unflipped and 40 flipped, so the sprite mirrors about the same point.
					SpriteTools.sprite.Draw(xTex.texture, loc, cell.srcRect, c, r, seg.flip ? new Vector2(cell.srcRect.Right - cell.origin.X, cell.origin.Y - cell.srcRect.Y) : (cell.origin - new Vector2(cell.srcRect.X, cell.srcRect.Y)), size, seg.flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, ((20 - depth) - 1f) / 20f);
					// The deferred passes call through DrawSeg with a null glowMgr, so overlays
					// and glows are drawn only in the main pass.
					if (glowMgr != null)
					{
						PostCellDraw(cell, seg, size, scale, loc, r, c, glowMgr);
					}
				}
			}
			catch (Exception e)
			{
				GameConsole.WriteLine("*** Map draw error! ***");
				// Negative coordinates come from DrawSeg, and the chunk lookup would fail with
				// them, so only the layer is logged.
				if (tX > -1 && tY > -1)
				{
					GameConsole.WriteLine("Layer: " + layer + " seg: " + map.mapGrid.chunk[tX, tY].layer[layer][i]);
				}
				else
				{
					GameConsole.WriteLine("Layer: " + layer + " seg grid negative.");
				}
				GameConsole.WriteLine(e.StackTrace);
				GameConsole.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Must run before CheckIsDelayed refills the lists for the next layer. Otherwise indices
		/// from an earlier layer would stay in the lists and be drawn against the wrong seg array.
		/// </summary>
		internal void ResetDeferredSegs()
		{
			fogSegs.Clear();
			fastFogSegs.Clear();
			lunaSegs.Clear();
			additiveSegs.Clear();
			addLinkSegs.Clear();
			alphaSegs.Clear();
		}

		/// <summary>
		/// Copies the six float colour-grading parameters by name; both effects must expose every
		/// one of these names.
		/// </summary>
		public void CopyLayerEffect(Effect dest, Effect src)
		{
			dest.Parameters["r"].SetValue(src.Parameters["r"].GetValueSingle());
			dest.Parameters["g"].SetValue(src.Parameters["g"].GetValueSingle());
			dest.Parameters["b"].SetValue(src.Parameters["b"].GetValueSingle());
			dest.Parameters["tint"].SetValue(src.Parameters["tint"].GetValueSingle());
			dest.Parameters["sat"].SetValue(src.Parameters["sat"].GetValueSingle());
			dest.Parameters["gamma"].SetValue(src.Parameters["gamma"].GetValueSingle());
		}

		/// <summary>
		/// With a player, the tint follows the camera's current and previous layer and its
		/// transition frame at detail factor 0.5. Without one, layer l is tinted as if fully
		/// reached, with progress and detail both 1. Either branch opens a sprite batch that the
		/// caller has to end.
		/// </summary>
		public void ResetLayerTintEffect(Effect effect, int l, float alpha, Player p, bool needsEnd)
		{
			if (effect != null)
			{
				if (p != null)
				{
					SetBloomTint(effect, p, l, p.camMgr.curLayer, p.camMgr.prevLayer, p.camMgr.layerTransitionFrame, 0.5f);
				}
				else
				{
					SetBloomTint(effect, null, l, 0, 0, 1f, 1f);
				}
				effect.Parameters["a"].SetValue(alpha);
				SpriteTools.BeginPMAlpha(effect);
			}
			else
			{
				SpriteTools.BeginAlpha();
			}
		}

		/// <summary>
		/// Only "Map Flag" sub-flags of index type 4 are read here. The first entry of the flag's
		/// item list selects the overlay, and any other name is ignored.
		/// </summary>
		private void PostCellDraw(Cartographer.TextureSheet.XSprite cell, Seg seg, Vector2 size, Vector2 scale, Vector2 loc, float r, Common.Color c, GlowMgr glowMgr)
		{
			if (cell.subFlags == null)
			{
				return;
			}
			foreach (XSpriteSubFlag subFlag in cell.subFlags)
			{
				SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
				if (!(subFlagDef.name == "Map Flag") || subFlagDef.indexType0 != 4)
				{
					continue;
				}
				switch (subFlagDef.itemList[subFlag.index0][0])
				{
				default:
					continue;
				case "Cooprune":
				{
					if (glowMgr == null || GameSessionMgr.gameSession.coopPostAlpha <= 0f)
					{
						continue;
					}
					// Rotates the flag point's offset from the cell origin by seg.rotation: X runs
					// along (cos, sin) and Y along the perpendicular. At rotation π/2, the offset
					// (10, 0) becomes (0, 10).
					Vector2 vector8 = subFlag.vector - cell.origin;
					vector8 = new Vector2((float)Math.Cos(seg.rotation), (float)Math.Sin(seg.rotation)) * vector8.X + new Vector2((float)Math.Cos(seg.rotation + (float)Math.PI / 2f), (float)Math.Sin(seg.rotation + (float)Math.PI / 2f)) * vector8.Y;
					float coopPostAlpha = GameSessionMgr.gameSession.coopPostAlpha;
					// Glow intensity equals the session's coopPostAlpha in every channel; its
					// radius is size.X + size.Y.
					glowMgr.Add(0, loc + size * vector8, coopPostAlpha, coopPostAlpha, coopPostAlpha, size.X + size.Y, 0);
					// Draws frames 9, 10 and 11 spinning at -0.5, 0.5 and 1.5 times map.delta, so
					// the three layers turn against each other.
					for (int i = 0; i < 3; i++)
					{
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc + size * vector8, 9 + i, new Vector2(1f, 1f) * (size.X + size.Y) * 0.4f, map.delta * (i - 0.5f), 1f, 1f, 1f, 0.2f * coopPostAlpha, 0.65005004f);
					}
					break;
				}
				case "Rune1":
				case "Rune2":
				case "Rune3":
				case "Rune4":
				case "Rune5":
				{
					// Maps Rune1..Rune5 to slots 0..4; Rune1 keeps the default 0.
					int num = 0;
					switch (subFlagDef.itemList[subFlag.index0][0])
					{
					case "Rune2":
						num = 1;
						break;
					case "Rune3":
						num = 2;
						break;
					case "Rune4":
						num = 3;
						break;
					case "Rune5":
						num = 4;
						break;
					}
					float num2 = GameSessionMgr.gameSession.runeSlotAlpha[num];
					// Slots with zero or negative alpha draw nothing, not even a glow.
					if (!(num2 > 0f))
					{
						break;
					}
					Vector2 vector4 = subFlag.vector - cell.origin;
					vector4 = new Vector2((float)Math.Cos(seg.rotation), (float)Math.Sin(seg.rotation)) * vector4.X + new Vector2((float)Math.Cos(seg.rotation + (float)Math.PI / 2f), (float)Math.Sin(seg.rotation + (float)Math.PI / 2f)) * vector4.Y;
					// The slot's runeSlotDraw value picks a 128-pixel column starting at x=1024; a
					// value of 2 reads x=1280. The 64,64 origin centres the icon, drawn at 0.3 of
					// the seg size.
					SpriteTools.sprite.Draw(Seltenix.UIFormat.UIRender.itemsTex, loc + size * vector4, new Rectangle(1024 + GameSessionMgr.gameSession.runeSlotDraw[num] * 128, 0, 128, 128), new Common.Color(1f, 1f, 1f, num2), 0f, new Vector2(64f, 64f), size * 0.3f, SpriteEffects.None);
					glowMgr.Add(0, loc + size * vector4, num2, num2, num2, (size.X + size.Y) / 2f);
					break;
				}
				}
			}
		}

		/// <summary>
		/// Flags are applied in list order and their effects add up, since r and loc are adjusted
		/// with +=. A locked "Map Trophy" hides the cell and ends the loop. The depth passed in is
		/// already the 0..0.95 sprite depth computed by Draw.
		/// </summary>
		private void PreCellDraw(Cartographer.TextureSheet.XSprite cell, Seg seg, Vector2 size, ref Vector2 scale, ref Vector2 loc, ref float r, ref Common.Color c, float depth, GlowMgr glowMgr)
		{
			if (cell.subFlags == null)
			{
				return;
			}
			foreach (XSpriteSubFlag subFlag in cell.subFlags)
			{
				SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
				if (!(subFlagDef.name == "Map Trophy"))
				{
					if (!(subFlagDef.name == "Map Flag") || subFlagDef.indexType0 != 4)
					{
						continue;
					}
					switch (subFlagDef.itemList[subFlag.index0][0])
					{
					case "Archstone":
					{
						if (glowMgr == null)
						{
							break;
						}
						// Records the archstone's world location for the session whenever a glow
						// manager is present, even while the portal alpha is zero.
						GameSessionMgr.gameSession.portalVec = seg.loc;
						float portalAlpha = GameSessionMgr.gameSession.portalAlpha;
						if (!(portalAlpha > 0f))
						{
							break;
						}
						Cartographer.TextureSheet.XTexture xTexture5 = ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx];
						Vector2 vector11 = subFlag.vector - cell.origin;
						vector11 = new Vector2((float)Math.Cos(seg.rotation), (float)Math.Sin(seg.rotation)) * vector11.X + new Vector2((float)Math.Cos(seg.rotation + (float)Math.PI / 2f), (float)Math.Sin(seg.rotation + (float)Math.PI / 2f)) * vector11.Y;
						// Frame 21 is drawn at 3.6 times size and turns with the seg. Three copies
						// of frame 22, tinted red, blue and white, are drawn with jittered scale
						// and turn at 1, -1 and 2 times map.delta.
						xTexture5.Draw(loc + size * vector11, 21, new Vector2(1f, 1f) * size * 1.8f * 2f, seg.rotation, 1f, 1f, 1f, portalAlpha, depth);
						xTexture5.Draw(loc + size * vector11, 22, new Vector2(1f, 1f) * size * Rand.GetRandomFloat(1.92f, 1.95f) * 2f, map.delta + Rand.GetRandomFloat(0f, 0.05f), 1f, 0f, 0f, 0.25f * portalAlpha, depth);
						xTexture5.Draw(loc + size * vector11, 22, new Vector2(1f, 1f) * size * Rand.GetRandomFloat(1.93f, 1.96f) * 2f, map.delta * -1f + Rand.GetRandomFloat(0f, 0.05f), 0f, 0f, 1f, 0.25f * portalAlpha, depth);
						xTexture5.Draw(loc + size * vector11, 22, new Vector2(1f, 1f) * size * Rand.GetRandomFloat(1.94f, 1.97f) * 2f, map.delta * 2f + Rand.GetRandomFloat(0f, 0.05f), 1f, 1f, 1f, 0.2f * portalAlpha, depth);
						glowMgr.Add(0, loc + size * vector11, portalAlpha, portalAlpha, portalAlpha, (size.X + size.Y) * 7f);
						glowMgr.Add(1, loc + size * vector11, 0.035f, 0.025f, 0.015f, (size.X + size.Y) * 10f * portalAlpha);
						// Adds a flash while portalAlpha is between 0.8 and 1. The value rises
						// from 0 to 0.1 at 0.9 and falls back to 0, then is scaled by 4;
						// portalAlpha 0.85 gives 0.2 and the peak is 0.4.
						if (portalAlpha > 0.8f && portalAlpha < 1f)
						{
							float num4 = portalAlpha - 0.8f;
							if (portalAlpha > 0.9f)
							{
								num4 = 1f - portalAlpha;
							}
							num4 *= 4f;
							glowMgr.Add(1, loc + size * vector11, num4, num4, num4, (size.X + size.Y) * 10f * portalAlpha);
						}
						break;
					}
					case "-NoRender":
						// A fully transparent colour makes Draw skip the cell.
						c = new Common.Color(0f, 0f, 0f, 0f);
						break;
					case "Coop Post":
						// Replaces any incoming tint with white; the opacity follows the session's
						// co-op alpha.
						c = new Common.Color(1f, 1f, 1f, GameSessionMgr.gameSession.coopPostAlpha);
						break;
					case "-Flicker":
						// Shifts the cell by up to half its size on each axis on every call, with
						// a random alpha between 0.5 and 1.
						loc = loc + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * size * 0.5f;
						c = new Common.Color(1f, 1f, 1f, Rand.GetRandomFloat(0.5f, 1f));
						break;
					case "-Stasis":
					{
						// seg.loc.X is used as a fixed direction angle, and the cell bobs along
						// that direction with an amplitude of cos(delta*0.1 + loc.Y) × size × 100.
						float x3 = seg.loc.X;
						float num = map.delta * 0.1f + seg.loc.Y;
						loc = loc + new Vector2((float)Math.Cos(x3), (float)Math.Sin(x3)) * (float)Math.Cos(num) * size * 100f;
						// The fractional part of loc.Y minus 0.5 gives a per-seg tilt in -0.5..0.5
						// for positive Y. For negative Y the cast truncates toward zero, so the
						// range becomes -1.5..-0.5.
						float num2 = seg.loc.Y - (int)seg.loc.Y;
						num2 -= 0.5f;
						r += (float)Math.Cos(map.delta * 0.1f) * num2;
						break;
					}
					case "-WindSway":
					{
						// The phase mixes time with position so that neighbouring segs sway out of
						// step; the base sway is ±0.01 rad.
						float num3 = map.delta * 1.5f + seg.loc.X / 10f + seg.loc.Y / 10f;
						r += (float)Math.Cos(num3) * 0.01f;
						// Gusts happen when the bucket (int)(phase*3.7) % 7 is 0, 3, 5 or 6; phase
						// 1 gives bucket 3. A negative phase gives a remainder of zero or below,
						// so only bucket 0 matches there.
						switch ((int)(num3 * 3.7f) % 7)
						{
						case 0:
						case 3:
						case 5:
						case 6:
						{
							// A triangle wave from the fractional part of phase*10. The fractions
							// 0.3 and 0.7 both add 0.0225 rad, and the peak at 0.5 adds 0.0375.
							float num4 = num3 * 10f;
							num4 -= (int)num4;
							if (!(num4 < 0.5f))
							{
								r += (1f - num4) * 0.075f;
							}
							else
							{
								r += num4 * 0.075f;
							}
							break;
						}
						}
						break;
					}
					case "-Sway":
						// Sway amplitudes are 0.1, 0.025 and 0.0125 rad. Sway2 and SlowSway use
						// the full loc.X instead of a tenth of it, so adjacent segs differ more in
						// phase.
						r += (float)Math.Cos(map.delta * 1.5f + seg.loc.X / 10f + seg.loc.Y / 10f) * 0.1f;
						break;
					case "-Sway2":
						r += (float)Math.Cos(map.delta * 1.5f + seg.loc.X / 1f + seg.loc.Y / 10f) * 0.025f;
						break;
					case "-SlowSway":
						r += (float)Math.Cos(map.delta * 1.5f + seg.loc.X / 1f + seg.loc.Y / 10f) * 0.0125f;
						break;
					case "-WaterLevel":
						// Sets the global water level to 160 below the seg's Y as a side effect of
						// drawing it, so it only updates while this seg is drawn.
						SalmonMaps.director.Water.waterLev = seg.loc.Y + 160f;
						break;
					case "-Lamplight":
					case "-Candlelight":
					{
						if (glowMgr == null)
						{
							break;
						}
						// The light point is the flag offset from the origin, with X mirrored for
						// flipped segs. It is rotated by the seg's rotation and scaled per axis by
						// size.
						Vector2 loc2 = loc + new Vector2((float)Math.Cos(seg.rotation), (float)Math.Sin(seg.rotation)) * (subFlag.vector.X - cell.origin.X) * size.X * (seg.flip ? (-1f) : 1f) + new Vector2((float)Math.Cos(seg.rotation + (float)Math.PI / 2f), (float)Math.Sin(seg.rotation + (float)Math.PI / 2f)) * (subFlag.vector.Y - cell.origin.Y) * size.Y;
						// Base intensity 0.6 fades linearly within a tenth of the screen from each
						// edge. With a width of 1920 the margin is 192, so a light at x=96 gets
						// 0.3.
						float num6 = 0.6f;
						float num7 = ScrollManager.screenSize.X / 10f;
						float num8 = ScrollManager.screenSize.Y / 10f;
						if (loc2.X < num7)
						{
							num6 *= loc2.X / num7;
						}
						if (loc2.X > ScrollManager.screenSize.X - num7)
						{
							num6 *= (ScrollManager.screenSize.X - loc2.X) / num7;
						}
						if (loc2.Y < num8)
						{
							num6 *= loc2.Y / num8;
						}
						if (loc2.Y > ScrollManager.screenSize.Y - num8)
						{
							num6 *= (ScrollManager.screenSize.Y - loc2.Y) / num8;
						}
						// Candlelight uses a radius factor of 3 instead of 5 and a fifth of the
						// intensity.
						float scale2 = 5f;
						if (subFlagDef.itemList[subFlag.index0][0] == "-Candlelight")
						{
							scale2 = 3f;
							num6 *= 0.2f;
						}
						glowMgr.Add(0, loc2, num6, num6, num6, (size.X + size.Y) * scale2);
						break;
					}
					case "-Fire":
					{
						// vector is the centre of the source rect. vector2 is that centre relative
						// to the origin in its flipped form, rotated by the current r, so flames
						// rise from the cell's middle.
						Vector2 vector = new Vector2((float)cell.srcRect.Width / 2f, (float)cell.srcRect.Height / 2f);
						Vector2 vector2 = vector - new Vector2(cell.srcRect.Right - cell.origin.X, cell.origin.Y - cell.srcRect.Y);
						vector2 = new Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * vector2.X + new Vector2((float)Math.Cos(r + (float)Math.PI / 2f), (float)Math.Sin(r + (float)Math.PI / 2f)) * vector2.Y;
						// Ten flame copies. Each copy i takes fixed pseudo-random constants from
						// the fractional parts of i×1.6, 2.3, 1.7 and 1.9. For i=3, 4.8 gives 0.8,
						// so its cutoff is 0.8×0.25+0.7 = 0.9.
						for (int i = 0; i < 10; i++)
						{
							float num9 = (float)i * 1.6f;
							num9 -= (int)num9;
							num9 = num9 * 0.25f + 0.7f;
							// Life runs from 0 to 2 over time and is staggered by i×0.1 and
							// loc.X/100. A copy is visible only while its life is below its
							// 0.7–0.95 cutoff.
							float num10 = (float)i * 0.1f + map.delta * 1f + seg.loc.X / 100f;
							num10 -= (int)num10;
							num10 *= 2f;
							if (num10 < num9)
							{
								float num11 = (float)i * 2.3f;
								float num12 = (float)i * 1.7f;
								num11 -= (int)num11;
								num12 -= (int)num12;
								num11 += 1f;
								num12 += 1f;
								Vector2 vector3 = vector2;
								// Over its life a copy rises 30–50 units per unit of life and
								// drifts right 5–20.
								vector3.Y -= num10 * (30f + num11 * 20f);
								vector3.X += num10 * (5f + num12 * 15f);
								// Alpha falls as 1 - life and ramps in linearly over the first 0.2
								// of life.
								float num13 = 1f - num10;
								if (num10 < 0.2f)
								{
									num13 *= num10 / 0.2f;
								}
								float num14 = 1f;
								float num15 = 1f;
								float x = (float)i * 1.9f;
								x -= (int)x;
								// Stretches to 1 + 2×life tall while narrowing slightly.
								num15 += num10 * 2f;
								num14 -= num10 * 0.2f;
								Cartographer.TextureSheet.XTexture xTexture3 = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
								if (xTexture3.IsLoaded())
								{
									// Even copies are turned by an extra π, and random jitter is
									// added to the spin.
									SpriteTools.sprite.Draw(xTexture3.texture, ScrollManager.GetScreenLoc(seg.loc + vector3, seg.depth), cell.srcRect, new Common.Color(1f, 1f, 1f, num13 * 0.1f), num10 * (x * Rand.GetRandomFloat(0.9f, 1.1f)) + ((i % 2 == 0) ? (float)Math.PI : 0f), vector, ScrollManager.GetSize(seg.depth) * new Vector2(num14, num15), seg.flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
								}
							}
						}
						// Hides the base cell so that only the flame copies show.
						c = new Common.Color(0f, 0f, 0f, 0f);
						break;
					}
					// Uses the same flame scheme as "-Fire" with four times the alpha factor.
					// Width shrinks by 1.1×life, so copies past a life of about 0.91 are skipped
					// by the width check.
					case "-Torch":
					{
						Vector2 vector6 = new Vector2((float)cell.srcRect.Width / 2f, (float)cell.srcRect.Height / 2f);
						Vector2 vector7 = vector6 - new Vector2(cell.srcRect.Right - cell.origin.X, cell.origin.Y - cell.srcRect.Y);
						Vector2 vector5 = new Vector2((float)Math.Cos(r), (float)Math.Sin(r)) * vector7.X + new Vector2((float)Math.Cos(r + (float)Math.PI / 2f), (float)Math.Sin(r + (float)Math.PI / 2f)) * vector7.Y;
						for (int j = 0; j < 10; j++)
						{
							float num16 = (float)j * 1.6f;
							num16 -= (int)num16;
							num16 = num16 * 0.25f + 0.7f;
							float num17 = (float)j * 0.1f + map.delta * 1f + seg.loc.X / 100f;
							num17 -= (int)num17;
							num17 *= 2f;
							if (num17 < num16)
							{
								float num18 = (float)j * 2.3f;
								float num19 = (float)j * 1.7f;
								num18 -= (int)num18;
								num19 -= (int)num19;
								num18 += 1f;
								num19 += 1f;
								Vector2 vector10 = vector5;
								vector10.Y -= num17 * (30f + num18 * 20f);
								vector10.X += num17 * (5f + num19 * 15f);
								float num20 = 1f - num17;
								if (num17 < 0.2f)
								{
									num20 *= num17 / 0.2f;
								}
								float num21 = 1f;
								float num22 = 1f;
								float x2 = (float)j * 1.9f;
								x2 -= (int)x2;
								num22 += num17 * 1.5f;
								num21 -= num17 * 1.1f;
								Cartographer.TextureSheet.XTexture xTexture4 = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
								if (num21 > 0f && xTexture4.IsLoaded())
								{
									SpriteTools.sprite.Draw(xTexture4.texture, ScrollManager.GetScreenLoc(seg.loc + vector10, seg.depth), cell.srcRect, new Common.Color(1f, 1f, 1f, num20 * 0.25f), num17 * (x2 * Rand.GetRandomFloat(0.9f, 1.1f)) + ((j % 2 == 0) ? (float)Math.PI : 0f), vector6, ScrollManager.GetSize(seg.depth) * new Vector2(num21, num22), seg.flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None);
								}
							}
						}
						c = new Common.Color(0f, 0f, 0f, 0f);
						break;
					}
					}
				}
				else
				{
					// Trophies with index type 4 stay visible once unlocked. A locked one is made
					// transparent, and the break stops any later flags on this cell.
					if (subFlagDef.indexType0 != 4 || GameSessionMgr.gameSession.mapTrophies.IsUnlocked(subFlag.index0))
					{
						continue;
					}
					c.A = 0;
					break;
				}
			}
		}

		/// <summary>
		/// Returns true when the normal pass should skip the seg. This happens when the seg joins
		/// one of the five deferred lists, when it is a "RuneBox" while closedRunes is set, or when
		/// it is a "RuneCover" while closedRunes is clear. The first such flag returns at once.
		/// "Add Link" adds the index but continues, so linked segs are still drawn normally and
		/// their extra cells are added later. idx must be the seg's index in the layer's seg array.
		/// </summary>
		internal bool CheckIsDelayed(Cartographer.TextureSheet.XTexture xTex, Seg seg, int idx)
		{
			Cartographer.TextureSheet.XSprite xSprite = xTex.cell[seg.idx];
			if (xSprite.subFlags.Count > 0)
			{
				foreach (XSpriteSubFlag subFlag in xSprite.subFlags)
				{
					SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
					switch (subFlagDef.name)
					{
					case "Map Flag":
						if (subFlagDef.indexType0 != 4)
						{
							continue;
						}
						switch (subFlagDef.itemList[subFlag.index0][0])
						{
						case "RuneBox":
							if (!GameSessionMgr.gameSession.closedRunes)
							{
								continue;
							}
							break;
						case "RuneCover":
							if (GameSessionMgr.gameSession.closedRunes)
							{
								continue;
							}
							break;
						case "-Additive":
							additiveSegs.Add(idx);
							break;
						case "-NoTint":
							alphaSegs.Add(idx);
							break;
						case "-Luna":
							lunaSegs.Add(idx);
							break;
						case "-Fog":
							fogSegs.Add(idx);
							break;
						case "-Fastfog":
							fastFogSegs.Add(idx);
							break;
						default:
							continue;
						}
						break;
					case "Add Link":
						if (subFlagDef.indexType0 == 3)
						{
							addLinkSegs.Add(idx);
						}
						continue;
					default:
						continue;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing unless the session is in luna. The red channel of each seg's colour carries
		/// the fractional part of loc.X as a per-seg value for the shader.
		/// </summary>
		internal void DrawLuna(int layer, Layer lr, float scrollSize, Common.Color c, float alpha, float depth, Effect lunaEffect)
		{
			float num2;
			if (GameSessionMgr.gameSession.IsLuna())
			{
				num2 = GameSessionMgr.gameSession.GetLunaAlpha();
			}
			else
			{
				return;
			}
			lunaEffect.Parameters["delta"].SetValue(map.delta * 0.25f);
			lunaEffect.Parameters["texSize"].SetValue(new Vector2(1024f, 1024f));
			lunaEffect.Parameters["freq"].SetValue(40f);
			lunaEffect.Parameters["brite"].SetValue(num2);
			lunaEffect.Parameters["rad"].SetValue(2f);
			SpriteTools.BeginAdditive(lunaEffect);
			for (int i = 0; i < lunaSegs.Count; i++)
			{
				float num3 = lr.seg[lunaSegs[i]].loc.X;
				num3 -= (int)num3;
				DrawSeg(lunaSegs[i], layer, lr, scrollSize, new Common.Color(num3, 1f, 1f, 1f), alpha, depth);
			}
			SpriteTools.End();
		}

		/// <summary>
		/// Region parameters come from the first fog seg (or the first fast-fog seg), normalised to
		/// 0..1 against the texture size, and every fog seg is drawn with them.
		/// </summary>
		internal void DrawFog(Effect fogEffect, Layer lr, float depth, int l, float alpha, float scrollSize, ProjectMage.player.Player p, int curLayer, int prevLayer, float transitionFrame)
		{
			SetBloomTint(fogEffect, p, l, curLayer, prevLayer, transitionFrame, 1f);
			if (fogSegs.Count > 0 || fastFogSegs.Count > 0)
			{
				Seg seg = lr.seg[(fogSegs.Count > 0) ? fogSegs[0] : fastFogSegs[0]];
				Cartographer.TextureSheet.XTexture xTexture = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
				Cartographer.TextureSheet.XSprite cell = xTexture.GetCell(seg.idx);
				fogEffect.Parameters["topLeft"].SetValue(new Vector2(cell.srcRect.Left, cell.srcRect.Top) / new Vector2(xTexture.texture.Width, xTexture.texture.Height));
				fogEffect.Parameters["widthHeight"].SetValue(new Vector2(cell.srcRect.Width, cell.srcRect.Height) / new Vector2(xTexture.texture.Width, xTexture.texture.Height));
				// One cycle of prog takes 20π of delta. At delta = 10π, num is 0.5, prog is (0.25,
				// 0.25) and prog2 wraps to 0.
				float num = map.delta / ((float)Math.PI * 2f) * 0.1f;
				fogEffect.Parameters["prog"].SetValue(new Vector2((float)(num - (int)num) * 0.5f, (float)(num - (int)num) * 0.5f));
				num *= 2f;
				fogEffect.Parameters["prog2"].SetValue(new Vector2((float)(num - (int)num) * 0.5f, 0f));
				fogEffect.Parameters["fac"].SetValue(0.7f);
				fogEffect.Parameters["a"].SetValue(0.5f);
				// Layers 6–10 and 16–18 get no tint.
				if ((l > 5 && l <= 10) || (l > 15 && l <= 18))
				{
					fogEffect.Parameters["tint"].SetValue(0f);
				}
			}
			SpriteTools.BeginAlpha(fogEffect);
			for (int i = 0; i < fogSegs.Count; i++)
			{
				// Colour channels pass the fractional parts of loc×0.01 as per-seg offsets. For
				// negative coordinates the truncation leaves negative fractions.
				float num2 = lr.seg[fogSegs[i]].loc.X * 0.01f;
				num2 -= (int)num2;
				float num3 = lr.seg[fogSegs[i]].loc.Y * 0.01f;
				num3 -= (int)num3;
				DrawSeg(fogSegs[i], l, lr, scrollSize, new Common.Color(num2, num3, 1f, 1f), alpha, depth);
			}
			for (int j = 0; j < fastFogSegs.Count; j++)
			{
				float num4 = lr.seg[fastFogSegs[j]].loc.X * 0.01f;
				// Fast fog adds one full cycle to its red channel for every 2π of delta.
				num4 += map.delta / ((float)Math.PI * 2f) * 1f;
				num4 -= (int)num4;
				float num5 = lr.seg[fastFogSegs[j]].loc.Y * 0.01f;
				num5 -= (int)num5;
				DrawSeg(fastFogSegs[j], l, lr, scrollSize, new Common.Color(num4, num5, 1f, 1f), alpha, depth);
			}
			SpriteTools.End();
		}

		/// <summary>
		/// "-NoTint" segs are drawn first in a plain alpha batch, and the method returns early if
		/// there is nothing additive after them. With no alpha segs, an additive batch is still
		/// opened and closed even when it is empty.
		/// </summary>
		internal void DrawAdditives(int layer, Layer lr, float scrollSize, Common.Color c, float alpha, float depth)
		{
			if (alphaSegs.Count > 0)
			{
				SpriteTools.BeginAlpha();
				for (int i = 0; i < alphaSegs.Count; i++)
				{
					DrawSeg(alphaSegs[i], layer, lr, scrollSize, c, alpha, depth);
				}
				SpriteTools.End();
				if (additiveSegs.Count <= 0 && addLinkSegs.Count <= 0)
				{
					return;
				}
			}
			SpriteTools.BeginAdditive();
			for (int j = 0; j < additiveSegs.Count; j++)
			{
				DrawSeg(additiveSegs[j], layer, lr, scrollSize, c, alpha, depth);
			}
			for (int k = 0; k < addLinkSegs.Count; k++)
			{
				// Each "Add Link" flag's index0 names another cell of the same texture. That cell
				// is drawn with this seg's position, rotation and scale.
				Seg seg = lr.seg[addLinkSegs[k]];
				Cartographer.TextureSheet.XTexture xTexture = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
				Cartographer.TextureSheet.XSprite xSprite = xTexture.cell[seg.idx];
				if (xSprite.subFlags != null && xSprite.subFlags.Count > 0)
				{
					foreach (XSpriteSubFlag subFlag in xSprite.subFlags)
					{
						if (SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx].name == "Add Link")
						{
							DrawSeg(seg, xTexture, xTexture.cell[subFlag.index0], addLinkSegs[k], layer, lr, scrollSize, c, alpha, depth);
						}
					}
				}
			}
			SpriteTools.End();
		}

		/// <summary>
		/// Resolves the seg's texture and cell by index, then draws through the overload below.
		/// </summary>
		internal void DrawSeg(int i, int layer, Layer lr, float scrollSize, Common.Color c, float alpha, float depth)
		{
			Seg seg = lr.seg[i];
			Cartographer.TextureSheet.XTexture xTexture = ProjectMage.texturesheet.Textures.tex[seg.textureIdx];
			Cartographer.TextureSheet.XSprite cell = xTexture.GetCell(seg.idx);
			DrawSeg(seg, xTexture, cell, i, layer, lr, scrollSize, c, alpha, depth);
		}

		internal void DrawSeg(Seg seg, Cartographer.TextureSheet.XTexture xTex, Cartographer.TextureSheet.XSprite cell, int i, int layer, Layer lr, float scrollSize, Common.Color c, float alpha, float depth)
		{
			// The size is the seg's scaling times scrollSize. Passing a null glow manager and -1
			// grid coordinates skips overlays and the flags that need glows.
			Vector2 screenLoc = ScrollManager.GetScreenLoc(seg.loc, seg.depth);
			float rotation = seg.rotation;
			Vector2 scaling = seg.scaling;
			Vector2 vector = scaling * scrollSize;
			Draw(cell, seg, xTex, c, screenLoc, rotation, vector, scaling, alpha, layer, depth, i, -1, -1, null);
		}

		/// <summary>
		/// The moon alpha comes from the layer transition. The moon is drawn as sprite 119 at
		/// 30%/27% of the screen, scaled by screen height over 1080 times 0.6.
		/// </summary>
		internal void DrawMoon(int curLayer, int prevLayer, float layerTransition)
		{
			float moonAlpha = LayerTintCatalog.GetMoonAlpha(curLayer, prevLayer, layerTransition);
			if (moonAlpha > 0f)
			{
				SpriteTools.BeginAlpha();
				float num = 78f / 100f;
				float num2 = 78f / 100f;
				float num3 = 0.8f;
				// During the intro, green and blue drop by a tenth of arcaneAlpha, capped at 0.2.
				// An arcaneAlpha of 1 gives a tint of (0.78, 0.68, 0.7).
				if (IntroManager.active)
				{
					float num4 = IntroManager.arcaneAlpha * 0.1f;
					if (num4 > 0.2f)
					{
						num4 = 0.2f;
					}
					num2 -= num4;
					num3 -= num4;
				}
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.screenSize * new Vector2(0.3f, 0.27f), 119, new Vector2(1f, 1f) * (ScrollManager.screenSize.Y / 1080f) * 0.6f, 0f, num, num2, num3, moonAlpha, 0.999f);
				SpriteTools.End();
			}
			// The outro scene is drawn in its own alpha batch whatever the moon alpha is.
			if (OutroManager.active)
			{
				SpriteTools.BeginAlpha();
				OutroManager.DrawScene();
				SpriteTools.End();
			}
		}

		/// <summary>
		/// Passes straight through to LayerTintCatalog; detailFac is 0.5 for layer tint and 1 for
		/// fog.
		/// </summary>
		public void SetBloomTint(Effect bloomTintEffect, ProjectMage.player.Player p, int l, int layer, int pLayer, float layerProg, float detailFac)
		{
			LayerTintCatalog.SetBloomTint(bloomTintEffect, p, l, layer, pLayer, layerProg, detailFac);
		}
	}
}
