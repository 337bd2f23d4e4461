/*
 * Shows a banner with a region's localized name when the main player's character enters a region
 * whose name string differs from the current one. Update tests the character against each
 * MapRegion and calls Activate, which checks and sets a per-region visit flag, plays a sound and
 * starts the frame countdown. Draw then renders the banner while frame stays above zero, adding
 * mirrored wisp sprites on a first visit only.
 */
using System;
using System.Collections.Generic;

namespace ProjectMage.map.arena {
    public class MapRegions {
        private static Common.Rand Rand = new Common.Rand();

        /// <summary>
        /// A short-lived sprite that is active only while frame is above zero, so a default-valued
        /// slot is skipped.
        /// </summary>
        struct Wisp {
            private Common.Vector2 loc;
            private Common.Vector2 traj;
            private float rotation;
            private float rDir;
            public float frame;
            private int img;
            private float alpha;
            private float size;

            public Wisp(Common.Vector2 loc) {
                this.loc = loc;
                this.traj = loc;
                this.rotation = Rand.GetRandomFloat(0, (float)Math.PI * 2f);
                this.rDir = Rand.GetRandomFloat(-1, 1);
                this.frame = Rand.GetRandomFloat(2.5f, 3f);
                this.img = Rand.GetRandomInt(9, 16);
                this.alpha = 0;
                this.size = Rand.GetRandomFloat(1f, 2f);
            }
            public void Update(float frameTime) {
                if(frame > 0) {
                    float prevFrame = frame;
                    frame -= frameTime;
                    // Slows the wisp by 10% each time frame crosses a tenth: going from 2.53 to
                    // 2.49 changes 25 to 24, so traj is scaled by 0.9.
                    if((int)(prevFrame * 10) != (int)(frame * 10)) {
                        traj *= 0.9f;
                    }
                    loc += traj * frameTime;
                    rotation += frameTime * rDir;
                    // Fades in at twice the frame rate while frame is above 2, holds between 2 and
                    // 0.5, then falls to 0; for example, frame 0.25 gives alpha 0.5.
                    if(frame > 2) {
                        alpha += frameTime * 2;
                        if(alpha > 1) {
                            alpha = 1;
                        }
                    }
                    if(frame < 0.5f) {
                        alpha = frame * 2f;
                    }
                }
            }
            public void Draw(Common.Vector2 center, float scale) {
                // Draws four mirrored copies: i = 1 is flipped in X, i = 2 in Y and i = 3 in both.
                // Copies 2 and 3 also turn by pi, and copies 1 and 2 use DrawFlipped with negated
                // rotation.
                for(int i = 0; i < 4; i++) {
                    float x = 1;
                    float y = 1;
                    if((float)(i/2) == 1) {
                        y = -1;
                    }
                    if(i%2 == 1) {
                        x = -1;
                    }
                    float rot = rotation;
                    if(i > 1) {
                        rot += (float)Math.PI;
                    }
                    float xOff = size * 10;
                    float yOff = size * 10 + size * 7;
                    float wobbleRot = 0;
                    float wobble = (float)(3 - frame) * 0.1f;

                    float wobleAlpha = (float)(3 - frame) * 0.15f;

                    if(i == 1 || i == 2) {
                        ProjectMage.texturesheet.Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx].DrawFlipped(center + loc * new Common.Vector2(x, y) * scale * new Common.Vector2(100f, 100f), img, scale * new Common.Vector2(1, 1) * size, -rot, wobbleRot, wobble, wobleAlpha, alpha);
                    }
                    else {
                        ProjectMage.texturesheet.Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx].Draw(center + loc * new Common.Vector2(x, y) * scale * new Common.Vector2(100f, 100f), img, scale * new Common.Vector2(1, 1) * size, rot, wobbleRot, wobble, wobleAlpha, alpha, 0.65005f);
                    }
                }
            }
            
        }

        /// <summary>
        /// CreateWisps only ever fills the first 12 slots; the rest keep frame 0 and are never
        /// drawn.
        /// </summary>
        private Wisp[] wisp;
        
        /// <summary>
        /// Banner countdown set by Activate: 5 on a first visit and 3 on a revisit; nothing is
        /// drawn once it reaches 0.
        /// </summary>
        public float frame;
        public bool newView;
        const string VISIT_PRE = "v$t_";
        public int curRegionIdx;
        public int curRegionStrIdx;

        private List<MapRegion> regions;

        /// <summary>
        /// Eases from 0 to 1 as frame goes from 5 to 4 on a first-visit banner, holds 1 until frame
        /// 1, then eases back to 0. The curve is 0.5 - 0.5cos(pi t), so frame 4.5 gives 0.5; a
        /// revisit returns 0.
        /// </summary>
        public float GetScrollAdjust() {
            if(frame > 0 && newView) {
                float tmpFrame = 0;
                if(frame > 4) {
                    tmpFrame = 5 - frame;
                }
                else if (frame > 1) {
                    tmpFrame = 1;
                }
                else {
                    tmpFrame = frame;
                }
                float lerp = (float)((Math.Cos(tmpFrame * (float)Math.PI) * -0.5f) + 0.5f);
                return lerp;
            }
            return 0;
        }
        public MapRegions() {
            this.regions = new List<MapRegion>();
            wisp = new Wisp[64];
        }
        /// <summary>
        /// Out-of-range indices fall through to the default 390.
        /// </summary>
        public int GetRegionLocStringIdx(int idx) {
            if(idx >= 0 && idx < regions.Count) {
                return regions[idx].locStrIdx;
            }
            return 390;
        }

        private void CreateWisps() {
            for(int i = 0; i < 12; i++) {
                float rad = Rand.GetRandomFloat(0, 1);
                float dir = Rand.GetRandomFloat(0, (float)Math.PI/2f);
                wisp[i] = new Wisp(Rand.GetRandomVec2(0, (float)Math.Cos(dir) * rad * 3f, 0, (float)Math.Sin(dir) * rad * 1.5f));
            }
        }
        private void UpdateWisps(float frameTime) {
            for(int i = 0; i < wisp.Length; i++) {
                wisp[i].Update(frameTime);
            }
        }
        
        public void Update(float frameTime) {
            if(frame > 0) {
                this.frame -= frameTime;
                if(newView) {
                    // On a first visit wisps age at 0.66 speed, so their life of 2.5 to 3 units
                    // stretches to about 3.8 to 4.5 units.
                    UpdateWisps(frameTime * 0.66f);
                }
                else {
                    UpdateWisps(frameTime);
                }
            }
            for(int j = 0; j < 1; j++) {
                ProjectMage.character.Character c = (j == 0 ? ProjectMage.player.PlayerMgr.GetMainPlayer() : ProjectMage.player.PlayerMgr.GetLocalCoopPlayer()).GetCharacter();
                for(int i = 0; i < regions.Count; i++) {
                    // Comparing name string indices means that moving into another region with the
                    // same name does not restart the banner.
                    if(curRegionStrIdx != regions[i].locStrIdx && regions[i].IsWithin(c)) {
                        Activate(regions[i].key);
                        curRegionStrIdx = regions[i].locStrIdx;
                        curRegionIdx = i;
                    }
                }
            }
        }
        public int GetRegion(Common.Vector2 v) {
            for(int i = 0; i < regions.Count; i++) {
                if(regions[i].IsWithin(v)) {
                    return i;
                }
            }
            return -1;
        }
        public void Clear() {
            this.regions.Clear();
            // Resetting to -1 lets a region with any other string index count as a change the next
            // time the character enters it.
            this.curRegionStrIdx = -1;
            this.curRegionIdx = -1;
            this.frame = 0;
            this.newView = false;
        }
        public void AddRegion(SalmonMaps.map.Seg seg, string key) {
            this.regions.Add(new MapRegion(seg, key));            
        }
        /// <summary>
        /// The visit flag is set on the first call for a key, so only that call gets newView, the
        /// zone sound and a 5 unit banner; later calls play rezone with a 3 unit banner. Wisps are
        /// recreated either way but drawn only on a first visit.
        /// </summary>
        public void Activate(string key) {
            CreateWisps();
            if(ProjectMage.player.PlayerMgr.HasLocalFlag(VISIT_PRE + key)) {
                newView = false;
            }
            else {
                newView = true;
                ProjectMage.player.PlayerMgr.SetLocalPlayersFlags(VISIT_PRE + key, 0);
            }
            if(newView) {
                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "zone", Common.ScrollManager.scroll, false, -1);
                this.frame = 5;
            }
            else {
                ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "rezone", Common.ScrollManager.scroll, false, -1);
                this.frame = 3;
            }
        }
        public void Draw() {
            if(this.frame > 0 && curRegionIdx > -1 && curRegionIdx < regions.Count) {
                float screenWidth = Game1.Instance.GraphicsDevice.Viewport.Width;
                float screenHeight = Game1.Instance.GraphicsDevice.Viewport.Height;
                Common.Vector2 screenCenter = new Common.Vector2(screenWidth, screenHeight);
                MapRegion mapRegion = regions[curRegionIdx];
                Common.Vector2 textLoc = screenCenter * new Common.Vector2(0.5f, 0.8f);
                float r = 1;
                float g = 1;
                float b = 1;
                float a = 1;

                // Scales relative to a screen 1080 pixels high: a viewport 720 high gives 0.667.
                float scale = (screenHeight / 1080);
                if(newView) {
                    // On a first visit the banner fades in as frame goes from 5 to 4 and out over
                    // the last unit, sits at 20% of the height, and grows from 1.2 at frame 5 to
                    // 1.325 at frame 0.
                    if(frame > 4) {
                        a = 5 - frame;
                    }
                    else if (frame < 1) {
                        a = frame;
                    }
                    textLoc = screenCenter * new Common.Vector2(0.5f, 0.2f);
                    scale *= 1.2f + (5f - frame) * 0.025f;
                }
                else {
                    // On a revisit the banner fades in at double speed from frame 3 to 2.5 and out
                    // over the last 0.5.
                    if (frame > 2.5f) {
                        a = (3 - frame) * 2;
                    }
                    else if(frame < 0.5f) {
                        a = frame * 2;
                    }
                }
                if(newView) {
                    for(int i = 0; i < wisp.Length; i++) {
                        if(wisp[i].frame > 0) {
                            wisp[i].Draw(textLoc, scale);
                        }
                    }
                }
                // The backing sprite scales by 1 + (3 - frame) * 0.1, giving 0.8 at frame 5 and
                // 1.3 at frame 0.
                ProjectMage.texturesheet.Textures.tex[ProjectMage.particles.ParticleManager.spritesTexIdx].Draw(textLoc, 0, new Common.Vector2(10 * (1 + (3 - frame) * 0.1f), 3 * (1 + (3 - frame) * 0.1f)) * scale * 0.6f, 0, 0, 0, 0, a, 0.65005f);
                Seltenix.hud.Text.DrawText(Chronicler.dialog.DialogMgr.GetLocString(mapRegion.locStrIdx), textLoc + new Common.Vector2(0, 0 * scale), new Common.Color(r, g, b, a), scale, 1, 1000 * scale, false, true); 
                //pixel wide bars
                Common.Rectangle src = new Common.Rectangle(32 * 16 * 3, 16 * 16 * 3, 32 * 16, 4 * 16);
                // The bars take half the text alpha in a blue tint, and 0.375 of it on a revisit.
                a *= 0.5f;
                r = 0.5f;
                g = 0.7f;
                b = 1;
                if(!newView) {
                    a *= 0.75f;
                }
                // Origins (512, 64) and (0, 64), with a horizontal flip, put the two halves of the
                // bar on either side of textLoc: 64 scaled units above it, and, flipped
                // vertically, 96 below it.
                Common.SpriteTools.sprite.Draw(Seltenix.UIFormat.UIRender.interfaceTex, textLoc + new Common.Vector2(0, -64 * scale), src, new Common.Color(r, g, b, a), 0, new Common.Vector2(512, 64), scale * 0.5f, Common.SpriteEffects.None, 0);
                Common.SpriteTools.sprite.Draw(Seltenix.UIFormat.UIRender.interfaceTex, textLoc + new Common.Vector2(0, -64 * scale), src, new Common.Color(r, g, b, a), 0, new Common.Vector2(0, 64), scale * 0.5f, Common.SpriteEffects.FlipHorizontally, 0);
                Common.SpriteTools.sprite.Draw(Seltenix.UIFormat.UIRender.interfaceTex, textLoc + new Common.Vector2(0, 96 * scale), src, new Common.Color(r, g, b, a), 0, new Common.Vector2(512, 64), scale * 0.5f, Common.SpriteEffects.FlipVertically, 0);
                Common.SpriteTools.sprite.Draw(Seltenix.UIFormat.UIRender.interfaceTex, textLoc + new Common.Vector2(0, 96 * scale), src, new Common.Color(r, g, b, a), 0, new Common.Vector2(0, 64), scale * 0.5f, Common.SpriteEffects.FlipHorizontally | Common.SpriteEffects.FlipVertically, 0);
            }
        }
    }
}
