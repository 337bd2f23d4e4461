/*
 * Renders the skill tree view: background decorations, a cursor halo, every node icon with its
 * state colouring and point pips, and the edges to each node's parents. Positions are world
 * coordinates mapped to the screen through scroll, zoom and half the view size. Update advances
 * delta, which drives the rotations here, while most flicker effects use the map's own delta. Draw
 * reads the static arrays in SkillTree, so Read must have run first.
 */
using System;
using System.Collections.Generic;
using Common;
using ProjectMage.particles;
using ProjectMage;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;
using Seltenix;
using Cartographer.TextureSheet;

namespace Chronicler.skilltree
{
	public class SkillTreeDraw
	{
		public float scale;
		public Vector2 scroll;
		public float zoom;
		public Vector2 size;
		public float delta = 0;
		public List<Common.Point> unlockTrail;
		
		/// <summary>
		/// Wrapping at 20π keeps the float small while leaving sin/cos-based motion continuous,
		/// since 20π is a whole number of turns.
		/// </summary>
		public void Update(float frameTime)
		{
			delta += frameTime;
			if (delta > MathHelper.TwoPi * 10)
				delta -= MathHelper.TwoPi * 10;
		}
		
		public SkillTreeDraw(Vector2 size, float scale)
		{
			this.size = size;
			this.zoom = 0.3f;
			this.scroll = new Vector2();
			this.scale = scale;
		}
		
		public Vector2 GetScreenLoc(Vector2 realLoc)
		{
			// The scroll position lands at the view centre. For example, zoom 0.3 with the real
			// point 100 units right of scroll places it 30 pixels right of centre.
			return (realLoc - scroll) * zoom + size/2;
		}
		
		/// <summary>
		/// Inverse of GetScreenLoc, after first undoing the ratio of viewport height to 1080. For
		/// example, at a 540-pixel-high viewport, screen (100,100) becomes (200,200) before the
		/// inverse mapping.
		/// </summary>
		public Vector2 GetRealLoc(Vector2 screenLoc) // In pixels only (nonscaled)
		{
			// Account for screen shifting
			float graphScale = 1;
			graphScale = (float)Game1.Instance.GraphicsDevice.Viewport.Height / 1080f;
			
			screenLoc /= graphScale;
			return (screenLoc - size/2) / zoom + scroll;
		}
		
		public void Draw(Texture2D interfaceTex, XTexture logoSegsTex, int selItem, ProjectMage.player.PlayerStats pStats, int pearlCount, bool[] nodeCanUnlock, Vector2 cursor)
		{
			Vector2 screenPos;
			// DRAW THE BACK DECORATIONS //////////////////////////////////
			for (int n = 0; n < SkillTree.imgs.Length; n++)
			{
				var img = SkillTree.imgs[n];
				float rotation = img.rotation;
				float r;
				float g;
				float b;
				float a;
				a = 1f;
				r = 0.8f;
				g = 0.75f;
				b = 0.35f;
				// Images 10, 11 and 18 spin at a rate taken from the fractional part of
				// |loc.Y|/10, giving between ±0.05 and ±0.175 per unit of delta. For example,
				// loc.Y 37 gives 0.7, then 0.2, then 0.05, then 0.1.
				if (img.img == 10|| img.img == 11 || img.img == 18)
				{
					// Slight gleam on planets
					float flick = img.loc.Y/10f;
					if (flick<0)
						flick = -flick;
					flick -= (int)flick;
					flick -= 0.5f;
					flick *= 0.25f;
					flick += (flick>0 ? 1 : -1)*0.05f;
					rotation += delta*flick;
					
					// These images are forced square by averaging the two scale axes.
					img.scale.X = (img.scale.Y+img.scale.X)/2;
					img.scale.Y = img.scale.X;
				}
				
				// Each image is drawn at 0.90–0.98 of the zoom, cycling by index mod 5. Zoom is
				// restored right after because GetScreenLoc and later drawing read the field.
				float prevZoom = zoom;
				zoom *= 0.9f + (n % 5) * 0.02f;
				logoSegsTex.Draw(GetScreenLoc(img.loc), img.img, img.scale * zoom, rotation, a, r, g, b, 0.65005004f);
				
				zoom = prevZoom;
			}
			
			bool selected = ProjectMage.config.MouseMgr.isActive;
			
			// MOUSE //////////////////////////////////////////////////////
			screenPos = GetScreenLoc(cursor);
			// Four copies are drawn a quarter turn apart and rotated together by delta.
			for (int i=0; i<4; ++i)
			{
				SpriteTools.sprite.Draw(interfaceTex, screenPos, new Rectangle(128*1, 128*5, 128, 128), new Color(1f,0.9f,1f,0.45f), delta + i/4f*MathHelper.TwoPi, new Vector2(-128*0.75f,128*0.5f), 1.5f*zoom, SpriteEffects.None, 0);
			}
			SpriteTools.sprite.Draw(interfaceTex, screenPos, new Rectangle(1856, 1280, 192, 192), new Color(1f,0.7f,1f,0.25f), delta/2f, new Vector2(128*0.75f,128*0.75f), 2.58f*zoom, SpriteEffects.None, 0);
			// MOUSE //////////////////////////////////////////////////////
			
			// Draw skills
			float scaleFactor = 1f;
			for (int i=0; i<SkillTree.nodes.Length; ++i)
			{
				bool classUnlock = false;
				var a = SkillTree.nodes[i];
				// Negative types are not drawn at all. Their edges are skipped too.
				if (a.type <= -1)
					continue;
				
				// Item nodes are drawn larger
				bool important = true;
				if (a.type <= 8)
					important = false;

				float r = 1;
				float g = 1;
				float b = 1;
				
				switch (a.type)
				{
					case 0:
					case 2:
					case 4:
						r = 1;
						g = 0.9f;
						b = 0.8f;
						break;
					case 1:
					case 3:
					case 8:
						r = 0.8f;
						g = 1;
						b = 0.9f;
						break;
					case 5:
					case 6:
					case 7:
						r = 0.9f;
						g = 0.8f;
						b = 1;
						break;
				}
				
				screenPos = GetScreenLoc(a.loc);
				bool dim = false;
				
				// Only nodes with no bought points get the state colours below. A class unlock
				// shows yellow. Otherwise the node is grey when pearls are held but it is
				// unreachable, and highlighted when it is affordable and reachable.
				if (pStats.treeUnlocks[i] <= 0)
				{
					if (pStats.classUnlocks[0] == i || 
						pStats.classUnlocks[1] == i || 
						pStats.classUnlocks[2] == i)
					{
						classUnlock = true;
						r = 1;
						g = 1;
						b = 0.5f;
					}
					else
					{
						r = 1;
						g = 1;
						b = 1;
						
						// Grey out things that aren't able to be unlocked
						if (pearlCount > 0 &&
							!nodeCanUnlock[i]
							)
						{
							r = (0.5f);
							g = (0.5f);
							b = (0.5f);
						}
						
						if (pearlCount >= a.cost && nodeCanUnlock[i])
						{
							r = 1;
							g = 1;
							b = (0.5f);
							if (pearlCount > 0)
							{
								// Global pulse, local flickers
								for (int o=0; o<2; ++o)
									Textures.tex[ParticleManager.spritesTexIdx].Draw(
										screenPos, (i+o)%8 +9, new Vector2(0.75f+(float)Math.Cos(o + GameSessionMgr.gameSession.mapMgr.map.delta + i)*0.3f,1)*zoom*1.7f, GameSessionMgr.gameSession.mapMgr.map.delta*(o-0.5f), 1f, o*0.5f, 1f, 1f, 0.65005004f);
								Textures.tex[ParticleManager.spritesTexIdx].Draw(
									screenPos, 0, new Vector2(1,1)*zoom*1.35f, 0f, 1f, 0, 1f, 1f, 0.65005004f);
								
								// This is a triangle wave from the fractional part, ranging 0–0.5.
								// For example, fraction 0.7 gives 0.3, so r and b are 0.8 and g is
								// 0.65, and dim then halves these.
								float flick = GameSessionMgr.gameSession.mapMgr.map.delta + (a.loc.X>0? a.loc.X : -a.loc.X) + (a.loc.Y>0?a.loc.Y : -a.loc.Y);
								flick -= (int)flick;
								flick = (flick<0.5f)? flick : 1 - flick;
								r = 0.5f + flick;
								g = 0.5f + flick*0.5f;
								b = 0.5f + flick;
								dim = true;
							}
						}
						else
						{
							dim = true;
						}
					}
				}
				
				float cornersize = zoom*128;
				// Skips icons whose centre is more than one zoomed icon width (128·zoom) outside
				// the view.
				if (screenPos.X > -cornersize && screenPos.Y > -cornersize && screenPos.X < size.X+cornersize && screenPos.Y < size.Y+cornersize)
				{
					if (selItem == i)
					{
						float flick = GameSessionMgr.gameSession.mapMgr.map.delta;
						flick -= (int)flick;
						if (flick > 0.5f)
							flick = 1 - flick;
						SpriteTools.sprite.Draw(interfaceTex, screenPos, new Rectangle(640, 704, 128, 128), new Color(flick+0.5f,flick+0.5f,flick+0.5f,0.5f), GameSessionMgr.gameSession.mapMgr.map.delta/2f, new Vector2(64,64), (2.6f + (0.5f-flick)*0.1f)*zoom*0.5f*(important? 1.25f:1f), SpriteEffects.None, 1);
						SpriteTools.sprite.Draw(interfaceTex, screenPos, new Rectangle(640, 704, 128, 128), new Color(flick+0.5f,flick+0.5f,flick+0.5f,1f), GameSessionMgr.gameSession.mapMgr.map.delta, new Vector2(64,64), (2.3f + flick*0.1f)*zoom*0.5f*(important? 1.25f:1f), SpriteEffects.None, 1);
					}
					
					// Node unlock sparkler
					if (important && pearlCount > 0)
					{
						// The alpha falls and the size grows as the fractional part runs from 0 to
						// 1, so each item node pulses outward. loc.X shifts the phase per node.
						float flick = GameSessionMgr.gameSession.mapMgr.map.delta / (MathHelper.TwoPi);
						flick *= 10;
						flick += a.loc.X + 3000;
						flick -= (int)flick;
						
						SpriteTools.sprite.Draw(interfaceTex, screenPos, GetSkillRect(a), new Color(1f,1f,1f,1f-flick), 0, new Vector2(64,64), (1.25f + flick*0.3f)*zoom, SpriteEffects.None, 1);
					}
					
					var rvv = screenPos;
					
					// If it's unlocked
					if (pStats.treeUnlocks[i] > 0 ||
						pStats.classUnlocks[0] == i || 
						pStats.classUnlocks[1] == i || 
						pStats.classUnlocks[2] == i)
					{
						// Unlocked nodes get a cross made of one horizontally and one vertically
						// stretched sprite behind the icon.
						for (int o=0; o<2; ++o)
						{
							SpriteTools.sprite.Draw(interfaceTex, rvv, new Rectangle(1856, 1600, 192, 192), new Color(1,1,1,1), 0, new Vector2(96,96), zoom*scaleFactor*(important? 1.25f:1f)*(o==0 ? new Vector2(1,0.25f) : new Vector2(0.25f,1))*1.5f, SpriteEffects.None, 1);
						}
					}
				
					if (dim)
					{
						r *= 0.5f;
						g *= 0.5f;
						b *= 0.5f;
					}
					
					SpriteTools.sprite.Draw(interfaceTex, rvv, GetSkillRect(a), new Color(r,g,b,1), 0, new Vector2(64,64), zoom*scaleFactor*(important? 1.25f:1f), SpriteEffects.None, 1);
					
					// Outline by number of points unlocked
					if (!classUnlock)
					if (pStats.treeUnlocks[i] > 0 ||
						pStats.classUnlocks[0] == i || 
						pStats.classUnlocks[1] == i || 
						pStats.classUnlocks[2] == i)
					{
						if (a.max > 1)
						{
							// Above 5 points the count is shown as a number instead of pips.
							if (pStats.treeUnlocks[i] > 5)
							{
								SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc(a.loc+new Vector2(64*0.5f,96*0.5f +5)), new Rectangle(5*64, 9*64, 64, 64), new Color(0,0,0,1), 0, new Vector2(64,64)*0.5f, zoom*0.85f, SpriteEffects.None, 1);
								Seltenix.hud.Text.DrawScore(pStats.treeUnlocks[i], GetScreenLoc(a.loc+new Vector2(26,53))
								, new Color(1f,1f,1f,1), zoom*1.1f, 1);
							}
							else
								for (int o=0; o<5; ++o)
								{
									// The five offsets are roughly unit vectors fanned across the
									// lower half of a circle. They are scaled to 53 world units
									// from the centre. With 3 points, pips 0–2 are filled and 3–4
									// are dark.
									Vector2 off = new Vector2();
									switch (o)
									{
										case 0: off = new Vector2(0,1); break;
										case 1: off = new Vector2(-0.64f,0.76f); break;
										case 2: off = new Vector2(0.64f,0.76f); break;
										case 3: off = new Vector2(-0.98f,0.16f); break;
										case 4: off = new Vector2(0.98f,0.16f); break;
									}
									SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc(a.loc+off*(96*0.5f+5)), pStats.treeUnlocks[i] > o ? new Rectangle(128*2, 9*64, 64, 64) : new Rectangle(5*64, 9*64, 64, 64), pStats.treeUnlocks[i] > o ? new Color(1,1,1,1) : new Color(0,0,0,0.8f), 0, new Vector2(64,64)*0.5f, zoom*0.4f, SpriteEffects.None, 1);
								}
						}
					}
				}
				
				// Draw node edges
				for (int o=0; o<2; ++o)
				{
					if (a.parent[o] > -1)
					{
						SkillNode parent = SkillTree.nodes[a.parent[o]];
						cornersize = 128f;
						Vector2 parentPos = GetScreenLoc(parent.loc);
						// Outside the +/- cornersize range of the screen area
						if (parentPos.X > -cornersize && parentPos.Y > -cornersize && parentPos.X < size.X+cornersize && parentPos.Y < size.Y+cornersize ||
							screenPos.X > -cornersize && screenPos.Y > -cornersize && screenPos.X < size.X+cornersize && screenPos.Y < size.Y+cornersize)
						{
							// 132 world units are cut from the length so the line stops short of
							// the icons. The 64-pixel-wide source is stretched by len/64 around
							// its centre at the midpoint.
							float len = (parent.loc - a.loc).Length() - 132;
							float rot = Trig.GetAngle(parent.loc, a.loc);
							len *= zoom;
							
							int mode = 0; // 0 grey/ 1 unlockable/ 2 unlocked
							// Grey is the default. The edge turns white when both ends are
							// unlocked, and magenta when exactly one end is unlocked and the other
							// is reachable and affordable.
							if (pStats.HasUnlock(a.ID) && pStats.HasUnlock(parent.ID))
							{
								mode = 2;
							}
							else if (!pStats.HasUnlock(a.ID) && pStats.HasUnlock(parent.ID))
							{
								if (nodeCanUnlock[a.ID] && pearlCount >= a.cost)
								{
									mode = 1;
								}
							}
							else if (pStats.HasUnlock(a.ID) && !pStats.HasUnlock(parent.ID))
							{
								if (nodeCanUnlock[parent.ID] && pearlCount >= parent.cost)
									mode = 1;
							}
							
							float lineR = 0.5f;
							float lineG = 0.5f;
							float lineB = 0.5f;
							if (mode == 1)
							{
								lineR = 1;
								lineG = 0;
								lineB = 1;
							}
							else if (mode == 2)
							{
								lineR = 1;
								lineG = 1;
								lineB = 1;
							}
							
							SpriteTools.sprite.Draw(interfaceTex, GetScreenLoc((parent.loc + a.loc)/2), new Rectangle(288, 448, 64, 128), new Color(lineR,lineG,lineB,1), rot, new Vector2(32,64), new Vector2(len/64, zoom*0.1f), SpriteEffects.None, 1);
						}
					}
				}
			}
		}
		
		public Rectangle GetSkillRect(SkillNode node)
		{
			int index;
			if (node == null)
				index = 38;
			else
			{
				// Types inside the skillImg table are remapped through it, with negatives using
				// entry 0. Larger types are used as raw indices, and a null node uses 38.
				index = node.type;
				if (node.type < SkillNode.skillImg.Length)
					index = SkillNode.skillImg[node.type > -1 ? node.type : 0];
			}
			// The sheet is indexed down columns of 16 cells of 128 pixels. For example, index 38
			// is column 2, row 6, which is (256, 768).
			return new Rectangle(index/16 * 128, index%16 * 128, 128, 128);
		}
	}
}
