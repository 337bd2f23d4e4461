/*
 * Adjusts the shared bloom and vignette settings in BloomComponent for the player's view each time
 * AdjustBloom is called. It reads the state of the intro, outro, magic haze, checkpoint restock,
 * world warp and obliteration. Most steps multiply or subtract from the values already present, so
 * the order of the blocks changes the result. The intro and non-intro branches are exclusive, and
 * everything after the intro block runs only when the intro is inactive or the obliterated state
 * is non-zero.
 */
using System;
using Common;
using SalmonMaps.director.bloom;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.gamestate;
using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player;
using Chronicler.missions;

namespace ProjectMage.gamestate
{
	public class GameSessionBloom
	{
		/// <summary>
		/// Session whose warp, restock, haze and obliteration state drives the adjustments.
		/// </summary>
		private GameSession session;
		
		public GameSessionBloom(GameSession session) {
			this.session = session;
		}
		
		public void AdjustBloom(Player p) {
			if (IntroManager.active) {
				p.camMgr.dotsMgr.arcaneAlpha = IntroManager.arcaneAlpha;
				
				// Arcane glow brightens the vignette red channel by a tenth of its alpha, capped
				// at 0.2.
				float ac = IntroManager.arcaneAlpha * 0.1f;
				if (ac > 0.2f) {
					ac = 0.2f;
				}
				
				BloomComponent.finalVignette.X += ac;
			}
			
			if (outro.OutroManager.active) {
				// After outro frame 10 the glows fade by a quarter of the excess each call, and
				// the dots by a quarter of the excess over 15. Both are clamped at 0.
				if (outro.OutroManager.frame > 10) {
					p.camMgr.dotsMgr.glowsAlpha -= (outro.OutroManager.frame - 10) * 0.25f;
					if (p.camMgr.dotsMgr.glowsAlpha < 0) {
						p.camMgr.dotsMgr.glowsAlpha = 0;
					}
					
					p.camMgr.dotsMgr.dotsAlpha -= (outro.OutroManager.frame - 15) * 0.25f;
					if (p.camMgr.dotsMgr.dotsAlpha < 0) {
						p.camMgr.dotsMgr.dotsAlpha = 0;
					}
				}
				
				// v shrinks as the outro frame approaches its maximum. For type 1, frames 23–27
				// cap v at 2 and subtract a triangular dip peaking at 1 at frame 25.
				float v = (outro.OutroManager.maxFrame - outro.OutroManager.frame) * 0.15f;
				
				if (outro.OutroManager.outroType == 1 && outro.OutroManager.frame > 23 && outro.OutroManager.frame < 27) {
					if (v > 2) {
						v = 2;
					}
					
					float w = 0;
					
					if (outro.OutroManager.frame < 25) {
						w = (outro.OutroManager.frame - 23) / 4;
					}
					else {
						w = (27 - outro.OutroManager.frame) / 4;
					}
					
					v -= w * 2;
				}
				
				// Intensity follows v clamped to 0–1, and base bloom lags by 0.75. For example, v
				// of 1.25 gives intensity 1 and base 0.5, and base reaches zero once v is 0.75 or
				// less.
				float f = v;
				float p1 = v - 0.75f;
				
				if (f > 1) {
					f = 1;
				}
				if (f < 0) {
					f = 0;
				}
				
				if (p1 > 1) {
					p1 = 1;
				}
				if (p1 < 0) {
					p1 = 0;
				}
				
				BloomComponent.bloomBase *= p1;
				BloomComponent.bloomIntensity *= f;
			}
			
			if (IntroManager.active && this.session.obliteratedState == 0) {
				float bl = (IntroManager.frame - 1) * 0.5f;
				
				// bl takes the smallest of the intro ramp, the cancel-out ramp and the two warp
				// ramps. Phase 6 then replaces it with the talk ramp.
				if (IntroManager.cancelOutFrame > 1 && (2 - IntroManager.cancelOutFrame) * 2 < bl) {
					bl = (2 - IntroManager.cancelOutFrame) * 2;
				}
				
				if (this.session.worldWarpFrame > 0) {
					float ic = this.session.worldWarpFrame * (1 / 1.5f);

					if (ic < bl) {
						bl = ic;
					}
				}
				
				if (this.session.worldWarpOutFrame > 0 && (2 - this.session.worldWarpOutFrame) / 1.1f < bl) {
					bl = (2 - this.session.worldWarpOutFrame) / 1.1f;
				}
				
				if (IntroManager.phase == 6) {
					bl = (IntroManager.talkFrame - 1) * 0.5f;
				}
				
				float i = bl;
				float p1 = bl - 0.75f;
				
				if (i > 1) {
					i = 1;
				}
				if (i < 0) {
					i = 0;
				}
				
				if (p1 > 1) {
					p1 = 1;
				}
				if (p1 < 0) {
					p1 = 0;
				}
				
				BloomComponent.bloomBase *= p1;
				BloomComponent.bloomIntensity *= i;
			}
			else {
				if (this.session.mageMgr.magicHazeAlpha > 0) {
					float a = this.session.mageMgr.magicHazeAlpha;
					
					int magicHazeType = this.session.mageMgr.activeMagicHaze;
					
					float r = 0.5f, g = 0.35f, b = 0.2f;
					
					float s = 1;
					
					// Each case sets how much to remove from each vignette channel at full haze
					// strength. An s of 0 removes all saturation.
					switch (magicHazeType) {
						case 23: // Red
							r = 0;
							g = 0.2f;
							b = 0.2f;
							break;
						case 27: // Green
							b = -0.2f;
							g = 0.1f;
							r = 0.2f;
							break;
						case 22: // Blue
							b = 0;
							g = 0.2f;
							r = 0.2f;
							break;
						case 25: // Orange
							r = 0.3f;
							b = 0.3f;
							g = 0;
							break;
						case 0: // Off White
							r = 0.2f;
							g = 0.2f;
							b = 0.2f;
							break;
						case 26: // Brown
							r = 0.2f;
							g = 0.2f;
							b = 0.2f;
							break;
						case 15: // Tense Purple
							b = -0.1f;
							g = 0;
							r = 0.1f;
							break;
						case 12: // Burgundy
							r = -0.1f;
							g = -0.08f;
							b = 0.1f;
							break;
						case 20: // Calm Teal
							r = -0.1f;
							g = 0.1f;
							b = -0.1f;
							break;
						case 9: // Bright Yellow
							r = 0.3f;
							g = 0.1f;
							b = 0.3f;
							break;
						case 6: // Pink
							r = -0.1f;
							b = -0.1f;
							g = 0.1f;
							break;
						case 32: // Heatblocks
							r = 0.1f;
							g = 0.2f;
							b = 0.3f;
							break;
						case 10: // Determined Indigo
							r = 0;
							g = 0.4f;
							b = 0.4f;
							break;
						case 11: // Verdant
							r = -0.1f;
							g = 0.1f;
							b = 0.2f;
							break;
						case 21: // Rage
							r = 0.3f;
							g = 0.4f;
							b = 0.3f;
							break;
						case 17: // Toxic
							r = 0.1f;
							g = 0.1f;
							b = 0.1f;
							s = 0;
							break;
						case 19: // Sheriff
							r = 0.35f;
							g = 0.4f;
							b = 0.35f;
							break;
						case 8: // Sephia
							r = 0.3f;
							g = 0.3f;
							b = 0.3f;
							s = 0;
							break;
						case 28: // Heat
							r = 0.5f;
							g = 0.35f;
							b = 0.2f;
							break;
						case 29: // Woods
							r = 0.25f;
							g = 0.6f;
							b = 0.25f;
							break;
						case 1: // Dream 1
							r = 0;
							g = 0.1f;
							b = 0.5f;
							break;
						case 4: // Cliff Wall
							r = 0.6f;
							g = 0.2f;
							b = 0.5f;
							break;
						case 3: // Dream 2
							r = 0.5f;
							g = 0.5f;
							b = 0.6f;
							break;
						case 13: // Ruins
							r = 0.1f;
							g = -0.1f;
							b = -0.1f;
							break;
						case 16: // Beach
							r = 0.1f;
							g = 0.4f;
							b = 0.1f;
							break;
						case 18: // Tundra
							r = 0.2f;
							g = 0.6f;
							b = 0.6f;
							break;
						case 2: // Fear
							r = 0.6f;
							g = 0.5f;
							b = 0.3f;
							break;
						case 14: // Gloomy Purple
							b = -0.2f;
							g = 0.1f;
							r = 0.2f;
							break;
						case 7: // Crimson
							r = 0.2f;
							g = 0.4f;
							b = 0.6f;
							break;
						case 36: // Dawnlight
							// Faction cases remove the complement of the faction colour, so
							// channels where the faction colour is strong are darkened least.
							Vector3 m = PlayerFaction.GetFactionColor(PlayerFactions.Dawnlight);
							
							r = 1 - m.X;
							g = 1 - m.Y;
							b = 1 - m.Z;
							break;
						case 37: // Shroud
							Vector3 n = PlayerFaction.GetFactionColor(PlayerFactions.Shroud);
							
							r = 1 - n.X;
							g = 1 - n.Y;
							b = 1 - n.Z;
							break;
						case 34: // Sheriff faction
							Vector3 o = PlayerFaction.GetFactionColor(PlayerFactions.Sheriff);
							
							r = 1 - o.X;
							g = 1 - o.Y;
							b = 1 - o.Z;
							break;
						case 35: // Doll
							Vector3 q = PlayerFaction.GetFactionColor(PlayerFactions.Oathbound);
							
							r = 1 - q.X;
							g = 1 - q.Y;
							b = 1 - q.Z;
							break;
						case 43: // Corsair
							r = -0.05f;
							g = -0.05f;
							b = 0.2f;
							break;
						default:
							r = 0.4f;
							g = 0.4f;
							b = 0.4f;
							break;
					}
					
					// Subtraction is scaled by haze alpha, so red 0.2 at alpha 0.5 lowers the red
					// vignette by 0.1.
					BloomComponent.finalVignette.X -= a * r;
					BloomComponent.finalVignette.Y -= a * g;
					BloomComponent.finalVignette.Z -= a * b;
					
					BloomComponent.baseSat *= s;
					BloomComponent.bloomSat *= s;
					
					p.camMgr.dotsMgr.arcaneAlpha = a;
				}
				
				if (this.session.checkpointRestockFrame > 0) {
					// As restock progress goes 0 to 1, base bloom is scaled from 1 down to 0.5 and
					// the vignette darkens by up to 0.5.
					float d = this.session.GetRestockProgress();
					
					float e = (1 - d);
					
					BloomComponent.bloomBase *= 0.5f + e * 0.5f;
					
					d *= 0.5f;
					
					BloomComponent.finalVignette -= new Vector3(d, d, d);

					if (this.session.warpPlayerOnRestock) {
						// When warping, bloom dips in a V shape: zero at restock frame 1.5, full
						// at frames 0 and 3.
						d = (float)Math.Abs(this.session.checkpointRestockFrame - 1.5f) / 1.5f;
						
						BloomComponent.bloomBase *= d;
						BloomComponent.bloomIntensity *= d;
					}
				}
				
				// Switching to a mission's parent only darkens the vignette. Warping in, it
				// darkens from 0.2 down to about 0.067 as frame reaches 1.5. Warping out, it
				// darkens by 0.1 per frame unit.
				if (this.session.switchMissionParentIdx > -1) {
					if (this.session.worldWarpFrame > 0) {
						float gf = this.session.worldWarpFrame * (1 / 1.5f);
						
						float ag = (2 - gf) * 0.1f;
						
						BloomComponent.finalVignette -= new Vector3(ag, ag, ag);
					}
					else if (this.session.worldWarpOutFrame > 0) {
						float ag = (this.session.worldWarpOutFrame) * 0.1f;
						
						BloomComponent.finalVignette -= new Vector3(ag, ag, ag);
					}
				}
				else {
					// Warp-in ramps bloom from frame/1.5, with base lagging by 0.75, as in the
					// outro.
					if (this.session.worldWarpFrame > 0) {
						float il = this.session.worldWarpFrame * (1 / 1.5f);
						float jg = il - 0.75f;
						
						if (il > 1) {
							il = 1;
						}
						if (il < 0) {
							il = 0;
						}
						
						if (jg > 1) {
							jg = 1;
						}
						if (jg < 0) {
							jg = 0;
						}
						
						BloomComponent.bloomBase *= jg;
						BloomComponent.bloomIntensity *= il;
					}
					
					if (this.session.worldWarpOutFrame > 0) {
						// At warp-out frame 1 intensity stays at 1 and base drops to 0.25. Both
						// reach zero by frames 2 and 1.25 respectively.
						float jl = (2 - this.session.worldWarpOutFrame);
						float jg = (1.25f - this.session.worldWarpOutFrame);
						
						if (jl > 1) {
							jl = 1;
						}
						if (jl < 0) {
							jl = 0;
						}
						
						if (jg > 1) {
							jg = 1;
						}
						if (jg < 0) {
							jg = 0;
						}
						
						BloomComponent.bloomBase *= jg;
						BloomComponent.bloomIntensity *= jl;
					}
				}
				
				if (this.session.obliteratedState == 2) {
					// Saturation fades linearly to zero over 3 seconds of obliteration. Base bloom
					// keeps at least 10%.
					float j = (3 - this.session.obliteratedFrame) / 3;

					if (j < 0) {
						j = 0;
					}
					
					BloomComponent.baseSat *= j;
					BloomComponent.bloomSat *= j;
					
					BloomComponent.bloomBase *= 0.1f + j * 0.9f;
					
					// The vignette darkens by 0.2 per second, stopping at 0.2.
					float k = this.session.obliteratedFrame * 0.2f;
					
					if (k > 0.2f) {
						k = 0.2f;
					}
					
					BloomComponent.finalVignette -= new Vector3(k, k, k);
				}
			}
		}
	}
}
