/*
 * Runs the cinematic boss introduction: Init picks a title and a camera focus point for the
 * arena's bosses, and Update then counts `frame` down from 5 to 0. Update moves the camera and
 * zoom, drives the screen blast and spawns the wisps. DrawFore and DrawRefractWisps read the same
 * `frame` to draw the glow, the title bar and the mirrored wisps. Init must run before Update or
 * the draw calls. Update ends the splash by clearing `active` once `frame` reaches zero.
 */
using System;
using Common;
using Seltenix;
using Seltenix.UIFormat;

using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;
using ProjectMage.particles;
using ProjectMage.map;
using ProjectMage.map.arena;
using ProjectMage.gamestate.arenastate;

namespace ProjectMage.gamestate {
	public class BossSplash {
		
		//*** Public Variables ***
		public bool active;
		/// <summary>
		/// Seconds left in the splash. Each phase is keyed off its value: wisps spawn when it
		/// crosses 4, the camera holds on the boss between 4 and 1, and everything fades below 1.
		/// </summary>
		public float frame;
		/// <summary>
		/// Camera position captured at Init, the averaged boss focus point, and the point the
		/// camera eases to during the last second.
		/// </summary>
		public Vector2 origVec, bossVec, finalVec;
		//
		//*** Private Variables ***
		private float origZoom;
		private float bossZoom;
		/// <summary>
		/// Update checks that this index is in range before reading the arena, so -1 skips the
		/// mask-arms zoom and scroll lock.
		/// </summary>
		private int arenaIdx;
		/// <summary>
		/// Stays null when Init finds no boss title. Init then returns without activating, and
		/// DrawFore skips the title and ornaments.
		/// </summary>
		private System.Text.StringBuilder bossStr;
		//
		//*** Refract ***
		//
		private static Rand Rand = new Rand();
		
		/// <summary>
		/// One particle drawn as four copies mirrored about the screen centre. `loc` is in units
		/// that Draw multiplies by (200,150) times the screen scale.
		/// </summary>
		private struct Wisp {
			
			//*** Variables ***
			private Vector2 loc, traj;
			private float rotation, rDir;
			public float frame;
			private int img;
			private float alpha;
			private float size;
			//
			
			public Wisp(Vector2 loc) {
				this.loc = loc;
				// The velocity starts equal to the start offset, so each wisp drifts outward along
				// its own direction, and farther wisps move faster.
				this.traj = loc;
				
				rotation = BossSplash.Rand.GetRandomFloat(0, MathHelper.TwoPi);
				rDir = BossSplash.Rand.GetRandomFloat(-1, 1);
				frame = BossSplash.Rand.GetRandomFloat(2.5f, 3.5f);
				
				img = BossSplash.Rand.GetRandomInt(9, 16);
				alpha = 0;
				
				this.size = BossSplash.Rand.GetRandomFloat(1, 2);
			}
			
			public void Update(float frameTime) {
				// Unused array slots keep the default frame of 0, so they do nothing here and are
				// skipped when drawing.
				if (frame <= 0) {
					return;
				}
				
				float oldFrame = frame;
				
				frame -= frameTime;
				
				// Velocity decays by 10% when the remaining time crosses a tenth-of-a-second
				// boundary, for example 3.02 to 2.98. This happens at most once per call.
				if ((int)(oldFrame * 10) != (int)(frame * 10)) {
					traj *= 0.9f;
				}
				
				loc += this.traj * frameTime;
				
				rotation += frameTime * rDir;
				
				// Fades in at 2 per second while more than 2 seconds remain, so it is full after
				// half a second. In the last half second alpha is set to frame*2, for example 0.25
				// left gives 0.5.
				if (frame > 2) {
					alpha += frameTime * 2;
					if (alpha > 1) {
						alpha = 1;
					}
				}
				
				if (frame < 0.5f) {
					alpha = frame * 2;
				}
			}
			
			public void Draw(Vector2 center, float scale) {
				// idx 0 draws at (+x,+y), 1 at (-x,+y), 2 at (+x,-y) and 3 at (-x,-y). Copies 2
				// and 3 also turn half a turn.
				for (int idx = 0; idx < 4; idx++) {
					float loR = 1, loS = 1;
					if (idx / 2 == 1) {
						loS = -1;
					}
					if (idx % 2 == 1) {
						loR = -1;
					}
					
					float r = this.rotation;
					if (idx > 1) {
						r += MathHelper.Pi;
					}
					
					float rad = size * 10;
					
					float d = size * 17 * 1;
					
					float rF = 0.2f, gF = 0.0f, bF = 1.0f;
					
					float X = 200;
					float Y = 150;
					
					// Copies 1 and 2 mirror exactly one axis, so they are drawn flipped with
					// negated rotation. Copies 0 and 3 mirror neither axis or both.
					if (idx == 1 || idx == 2) {
						Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(center + this.loc * new Vector2(loR, loS) * scale * new Vector2(X, Y), this.img, scale * new Vector2(1, 1) * size, -r, rF, gF, bF, this.alpha);
					}
					else {
						Textures.tex[ParticleManager.spritesTexIdx].Draw(center + this.loc * new Vector2(loR, loS) * scale * new Vector2(X, Y), this.img, scale * new Vector2(1, 1) * size, r, rF, gF, bF, this.alpha, 0.65005004f);
					}
				}
			}
		}
		
		private Wisp[] wisp;
		
		public void DrawRefractWisps() {
			// Layout is authored for a 1080-pixel-high screen. A 720-high screen gives scale
			// 0.667.
			float scale = ScrollManager.screenSize.Y / 1080f;
			Vector2 center = ScrollManager.screenSize / 2f;
			
			for (int idx = 0; idx < this.wisp.Length; idx++) {
				if (this.wisp[idx].frame > 0) {
					this.wisp[idx].Draw(center, scale);
				}
			}
		}
		
		public void DrawFore() {
			float sizeX = Game1.Instance.GraphicsDevice.Viewport.Width, sizeY = Game1.Instance.GraphicsDevice.Viewport.Height;
			
			Vector2 size = new Vector2(sizeX, sizeY);
			
			float gFrame = 0;
			// Screen glow ramps 0 to 1 over the first second (frame 5 to 4), holds at 1, then
			// fades with frame over the last second.
			if (this.frame > 4) {
				gFrame = 5 - this.frame;
			}
			else if (this.frame > 1) {
				gFrame = 1;
			}
			else {
				gFrame = this.frame;
			}
			GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, size/2f, gFrame, gFrame, gFrame, (sizeY / 1080f) * 14, 0);
			
			SpriteTools.BeginAlpha();
			
			Vector2 bar = size * new Vector2(0.5f, 0.8f);
			
			float scale = (sizeY / 1080f);
			
			float alpha = 0;
			
			// Title alpha snaps in over 0.1 s after frame 4 (3.95 gives 0.5), holds until 1, then
			// fades out between 1 and 0.5 (0.75 gives 0.5).
			if (this.frame > 4) {
				alpha = 0;
			}
			else if (this.frame > 3.9f) {
				alpha = (4 - this.frame) * 10;
			}
			else if (this.frame > 1) {
				alpha = 1;
			}
			else if (this.frame > 0.5f) {
				alpha = (this.frame - 0.5f) * 2;
			}
			else {
				alpha = 0;
			}
			
			if (alpha > 0) {
				float rF = 1, gF = 1, bF = 1;
			
				if (this.bossStr != null && this.bossStr.Length > 0) {
					// The dark backing widens slowly as frame drops, for example ×1.1 at frame 2.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(bar, 0, new Vector2(10, 3) * (1 + (3 - this.frame) * 0.1f) * scale * 0.6f, 0, 0, 0, 0, alpha, 0.65005004f);
					
					Seltenix.hud.Text.DrawText(bossStr, bar + new Vector2(0, 0 * scale), new Color(rF, gF, bF, alpha), scale, 1, 1000 * (sizeY / 1080f), false, true);
				}
				
				Rectangle rect = new Rectangle(1536, 768, 512, 64);
				
				alpha *= 0.5f;
				
				rF = 0.7f;
				gF = 0.7f;
				bF = 0.7f;
				
				if (this.bossStr != null && this.bossStr.Length > 0) {
					// The two draws share a position. Origins (512,64) and (0,64) with a
					// horizontal flip make the halves meet at the bar centre. The lower pair
					// repeats this flipped vertically, 96 units below.
					SpriteTools.sprite.Draw(UIRender.interfaceTex, bar + new Vector2(0, -64 * scale), rect, new Color(rF, gF, bF, alpha), 0, new Vector2(512, 64), scale * 0.5f, SpriteEffects.None, 0);
					
					SpriteTools.sprite.Draw(UIRender.interfaceTex, bar + new Vector2(0, -64 * scale), rect, new Color(rF, gF, bF, alpha), 0, new Vector2(0, 64), scale * 0.5f, SpriteEffects.FlipHorizontally, 0);
					
					SpriteTools.sprite.Draw(UIRender.interfaceTex, bar + new Vector2(0, 96 * scale), rect, new Color(rF, gF, bF, alpha), 0, new Vector2(512, 64), scale * 0.5f, SpriteEffects.FlipVertically, 0);
					
					SpriteTools.sprite.Draw(UIRender.interfaceTex, bar + new Vector2(0, 96 * scale), rect, new Color(rF, gF, bF, alpha), 0, new Vector2(0, 64), scale * 0.5f, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0);
				}
			}
			
			// Closes the batch opened by BeginAlpha above. The glow was queued before that batch.
			SpriteTools.End();
		}
		
		public void Init(int arenaIdx) {
			if (IntroManager.active) {
				return;
			}
			
			if (GauntletMgr.IsActive) {
				return;
			}
			
			bool bossFish = false;
			
			// Each boss of the arena given in the call is checked. Element 31 marks a fish boss,
			// and mask-arms bosses are reset to idle with a charge value of 59.
			foreach (int charIdx in GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].boss) {
				Character c = CharMgr.character[charIdx];
				
				Bestiary.monsters.MonsterDef monster = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
				
				if (monster.gameMonster.monsterElem == 31) {
					bossFish = true;
				}
				
				if (monster.gameMonster.maskArms) {
					c.anim.SetAnim("idle", true, true);
					c.chargeVal = 59;
				}
			}
			
			this.arenaIdx = arenaIdx;
			
			this.bossStr = null;
			this.origVec = ScrollManager.scroll;
			this.origZoom = ScrollManager.zoom;
			this.bossZoom = -8;
			
			Vector2 vec = new Vector2();
			int cnt = 0;
			
			// The title and focus point come from the currently active arena's boss list.
			MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
			
			if (arena.boss != null) {
				if (arena.boss.Count > 0) {
					Character boss = CharMgr.character[arena.boss[0]];
					
					Bestiary.monsters.MonsterDef bossDef = Bestiary.monsters.MonsterCatalog.monsterDef[boss.monsterIdx];
					
					// When the description contains '>', the title is the text between the first
					// and second '>', so "A>B>C" gives "B".
					if (bossDef.description[Game1.language].Contains(">")) {
						string[] tmp = bossDef.description[Game1.language].Split('>');
						
						bossStr = new System.Text.StringBuilder(tmp[1]);
					}
					else {
						bossStr = new System.Text.StringBuilder(bossDef.title[Game1.language]);
					}
					
					if (GameSessionMgr.gameSession.activeMission > -1) {
						Chronicler.missions.Mission mission = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
						
						if (mission.GetMissionType() == Chronicler.missions.Mission.MISSION_TYPE_GAUNTLET) {
							// Tier offset from the gauntlet start, wrapped to 0–4, selects one of
							// five localized strings. "[n]" in that string is replaced by the boss
							// title.
							int idx = boss.upTier - GameSessionMgr.gameSession.gauntletMgr.startTier;
							
							idx %= 5;
							
							bossStr = new System.Text.StringBuilder(Chronicler.dialog.LocStrings.GetLocStr(669 + idx).Replace("[n]", bossDef.title[Game1.language]));
						}
						else {
							// A mission target naming this boss's mage overrides the title. If
							// several match, the last one wins.
							foreach (Chronicler.missions.MissionTarget target in mission.target) {
								if (target.targetMageIdx > -1 && target.targetMageIdx == boss.mageIdx) {
									bossStr = new System.Text.StringBuilder(target.name[Game1.language]);
								}
							}
						}
					}
				}
				
				for (int e = 0; e < arena.boss.Count; e++) {
					Character boss = CharMgr.character[arena.boss[e]];

					Bestiary.monsters.MonsterDef bossDef = Bestiary.monsters.MonsterCatalog.monsterDef[boss.monsterIdx];
					
					cnt++;
					// Each boss contributes its position raised by half its shadow height. The
					// fish offset is added per boss, so after averaging it shifts the focus point
					// by (100,150).
					vec += (boss.loc + new Vector2(0, bossDef.shadowHeight * -0.5f));
					
					if (bossFish) {
						vec.Y += 150;
						vec.X += 100;
					}
				}
			}
			
			// A title exists only when at least one boss was found, so cnt is non-zero at the
			// division below.
			if (this.bossStr == null) {
				return;
			}
			
			vec /= (float)cnt;
			
			this.bossVec = vec;
			
			this.finalVec = vec;
			
			float offX = 800;
			
			// The camera ends 800 units inside the arena edge on the side away from the boss. If
			// the current scroll is already at least 800 units from both edges, its X is kept
			// instead.
			if (vec.X > origVec.X) {
				this.finalVec.X = arena.rect.Left + offX;
			}
			else {
				this.finalVec.X = arena.rect.Right - offX;
			}
			
			if (ScrollManager.scroll.X > arena.rect.Left + offX && ScrollManager.scroll.X < arena.rect.Right - offX) {
				this.finalVec.X = ScrollManager.scroll.X;
			}
			
			this.frame = 5.0f;
			this.active = true;
			
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "bosssplash", ScrollManager.scroll, false);
		}
		
		public BossSplash() {
			// Only the first 48 slots are filled by CreateWisps. The rest keep frame 0 and stay
			// idle.
			this.wisp = new Wisp[64];
		}
		
		private void CreateWisps() {
			for (int i = 0; i < 48; i++) {
				float dist = Rand.GetRandomFloat(0.35f, 1);
				
				float rad = Rand.GetRandomFloat(0, MathHelper.PiOver2);

				this.wisp[i] = new Wisp(Rand.GetRandomVec2(0, (float)Math.Cos(rad) * dist * 5, 0, (float)Math.Sin(rad) * dist * 3.5f));
			}
		}
		
		public void Update(float realTime) {
			float f = this.frame;
			
			// Time runs at 60% speed during the opening and closing seconds and at 80% while the
			// camera holds, which stretches the whole splash.
			if (this.frame > 4 || this.frame < 1) {
				realTime *= 0.6f;
			}
			else {
				realTime *= 0.8f;
			}
			
			this.frame -= realTime;
			
			// Spawns the wisps exactly once, on the update where frame first drops to 4 or below.
			if (f > 4 && this.frame <= 4) {
				CreateWisps();
			}
			
			for (int i = 0; i < this.wisp.Length; i++) {
				this.wisp[i].Update(realTime);
			}
			
			
			if (this.frame <= 0) {
				this.active = false;
				return;
			}
			
			float d = 0;
			Vector2 o = this.origVec;
			
			Vector2 b = this.bossVec;
			
			// Zoom target deepens slightly as frame drops, with a little random jitter each
			// update. Each mask-arms boss pushes it 8 further and stops camera control in the last
			// second.
			this.bossZoom = -9 - this.frame * 0.2f - Rand.GetRandomFloat(0, 0.05f);
			
			bool scrollOn = true;
			
			if (this.arenaIdx > -1 && this.arenaIdx < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count) {
				MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[this.arenaIdx];
				
				if (arena.boss != null) {
					for (int i = 0; i < arena.boss.Count; i++) {
						Character boss = CharMgr.character[arena.boss[i]];
						
						Bestiary.monsters.MonsterDef bossDef = Bestiary.monsters.MonsterCatalog.monsterDef[boss.monsterIdx];

						if (bossDef.gameMonster.maskArms) {
							this.bossZoom -= 8;
							
							if (this.frame < 1) {
								scrollOn = false;
							}
						}
					}
				}
			}
			
			float blastFrame = 0;
			
			// Blast strength rises 0 to 0.3 from frame 5 to 4.1, jumps to 1.0 by frame 4 (0.1×7
			// adds 0.7), then falls back to 0 by 3.5.
			if (this.frame > 4.1f) {
				blastFrame = ((5f - this.frame) / 0.9f) * 0.3f;
			}
			else if (this.frame > 4) {
				blastFrame = 0.3f + ((4.1f - this.frame) * 7);
			}
			else if (this.frame > 3.5f) {
				blastFrame = (this.frame - 3.5f) * 2;
			}
			
			director.BlastMgr.SetBlast(ScrollManager.scroll, 2, 1);
			
			director.BlastMgr.frame = blastFrame;
			
			// d goes 0 to 1 while moving from the start position to the boss and holds at 1. In
			// the last second it runs from 1 to 0 with the start point replaced by finalVec, so
			// the camera leaves the boss for finalVec.
			if (this.frame > 4) {
				d = (5 - this.frame);
			}
			else if (this.frame > 1) {
				d = 1;
			}
			else {
				d = this.frame;
				o = this.finalVec;
			}
			
			// Cosine ease-in-out: d of 0.5 gives n of 0.5, and d of 0.25 gives about 0.146.
			float n = 0.5f - (float)Math.Cos(d * MathHelper.Pi) * 0.5f;

			if (scrollOn) {
				ScrollManager.scroll = o + (b - o) * n;
				ScrollManager.zoom = this.origZoom + (this.bossZoom - this.origZoom) * n;

				Player player = PlayerMgr.GetMainPlayer();
				
				// The main player's camera is given the same scroll and zoom so it does not
				// override them.
				player.camMgr.scroll = ScrollManager.scroll;
				player.camMgr.zoom = ScrollManager.zoom;
			}
		}
	}
}
