/*
 * Renders the outro backdrop with a faked perspective. GetSize projects a small step at a given
 * depth through a perspective matrix to get a screen scale, and GetScreenLoc applies that scale to
 * a world position's offset from ScrollManager.scroll around the screen centre. Init builds three
 * lists from scratch: painted scenes always, meteors only for the devour outro, and ten animated
 * watchers only for the climb outro. Init reads OutroManager.outroType, so that must be set before
 * Init runs. Update steps meteors and watcher animations, and Draw paints scenes and meteors, or
 * only a starfield made from skill-tree nodes while OutroManager.starryBackground is set;
 * DrawWatchers paints the watchers in their own alpha batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Cartographer.TextureSheet;
using ProjectMage.texturesheet;
using ProjectMage.particles;

namespace ProjectMage.gamestate.outro {
    public class OutroDraw {
        /// <summary>
        /// Perspective projection built by SetProjectionMatrix and read by every GetSize call; it
        /// holds its default value until SetResolution runs, which Init does before anything else
        /// uses it.
        /// </summary>
        private Matrix projectionMatrix;
        /// <summary>
        /// Sized to the full screen in Init; GetSize projects through it, and SetProjectionMatrix
        /// takes its aspect ratio from it.
        /// </summary>
        public Viewport Viewport;

        /// <summary>
        /// Image indices that Init passes to OutroScene; Draw gives every scene the texture at
        /// texIdx to draw with.
        /// </summary>
        public const int IMG_CASTLE_1 = 44;
        public const int IMG_FARM_1 = 45;
        public const int IMG_FARM_2 = 46;
        public const int IMG_FARM_3 = 47;
        public const int IMG_WOODS_1 = 48;
        public const int IMG_WOODS_2 = 49;
        public const int IMG_MOUNTAINS = 50;
        
        /// <summary>
        /// Result of the by-name lookup in Init; Draw indexes Textures.tex with it directly.
        /// </summary>
        public int texIdx;

        /// <summary>
        /// Drawn in list order, so later entries paint over earlier ones.
        /// </summary>
        public List<OutroScene> scenes;
        /// <summary>
        /// Stays empty unless the outro is the devour type.
        /// </summary>
        public List<OutroMeteor> meteors;
        /// <summary>
        /// Filled only for the climb type; OutroManager reaches entries 0 to 9 by index to trigger
        /// their animations, so the count and order built in Init matter.
        /// </summary>
        public List<character.Character> watcher;

        /// <summary>
        /// Must run before Update or any draw call, since it creates the lists and the projection
        /// that those use. Viewport is assigned before SetResolution because the projection reads
        /// its aspect ratio.
        /// </summary>
        public void Init(Rand Rand) {
            Viewport = new Viewport(0, 0, (int)ScrollManager.screenSize.X, (int)ScrollManager.screenSize.Y);
            SetResolution(ScrollManager.screenSize);

            texIdx = Textures.GetTextureIdxOrNegative("divine_tree"); 

            scenes = new List<OutroScene>();
            meteors = new List<OutroMeteor>();
            watcher = new List<character.Character>();

            // Every scene and meteor shares this height; the climb branch later reassigns it to
            // -6000 for the watchers only.
            float alt = 5000;
            // Scenes are added with the third argument non-increasing, from 1300 down to 150, and
            // Draw paints them in this order, so the first entries end up underneath later ones.
            scenes.Add(new OutroScene(new Vector2(15000, alt), false, 1300, IMG_MOUNTAINS, 30, this));  
            scenes.Add(new OutroScene(new Vector2(22000, alt), true, 1250, IMG_MOUNTAINS, 25, this));  
            scenes.Add(new OutroScene(new Vector2(12500, alt), false, 1200, IMG_CASTLE_1, 20, this));
            scenes.Add(new OutroScene(new Vector2(7000, alt), false, 1100, IMG_MOUNTAINS, 20, this));  
            scenes.Add(new OutroScene(new Vector2(6000, alt), false, 1000, IMG_MOUNTAINS, 30, this));  
            scenes.Add(new OutroScene(new Vector2(3000, alt), false, 950, IMG_MOUNTAINS, 20, this));  
            scenes.Add(new OutroScene(new Vector2(1000, alt), true, 900, IMG_MOUNTAINS, 15, this));  
            scenes.Add(new OutroScene(new Vector2(10000, alt), false, 900, IMG_FARM_1, 20, this)); 
            scenes.Add(new OutroScene(new Vector2(29000, alt), false, 850, IMG_MOUNTAINS, 30, this));  
            scenes.Add(new OutroScene(new Vector2(14000, alt), false, 800, IMG_FARM_2, 20, this));  
            scenes.Add(new OutroScene(new Vector2(29000, alt), true, 750, IMG_WOODS_1, 20, this));  
            scenes.Add(new OutroScene(new Vector2(5000, alt), false, 700, IMG_FARM_3, 20, this));
            scenes.Add(new OutroScene(new Vector2(32000, alt), false, 650, IMG_WOODS_1, 20, this));
            scenes.Add(new OutroScene(new Vector2(19000, alt), false, 600, IMG_FARM_1, 20, this));  
            scenes.Add(new OutroScene(new Vector2(-5000, alt), false, 550, IMG_WOODS_2, 20, this));  
            scenes.Add(new OutroScene(new Vector2(-1500, alt), true, 500, IMG_WOODS_1, 20, this));  
            scenes.Add(new OutroScene(new Vector2(11000, alt), true, 450, IMG_FARM_2, 20, this));  
            scenes.Add(new OutroScene(new Vector2(5000, alt), false, 400, IMG_MOUNTAINS, 30, this));  
            scenes.Add(new OutroScene(new Vector2(-5000, alt), false, 350, IMG_WOODS_2, 25, this));
            scenes.Add(new OutroScene(new Vector2(23000, alt), true, 300, IMG_MOUNTAINS, 30, this));  
            scenes.Add(new OutroScene(new Vector2(27000, alt), false, 250, IMG_WOODS_1, 30, this));  
            scenes.Add(new OutroScene(new Vector2(21000, alt), true, 200, IMG_WOODS_1, 30, this));  
            scenes.Add(new OutroScene(new Vector2(8000, alt), false, 190, IMG_WOODS_1, 30, this));  
            scenes.Add(new OutroScene(new Vector2(5000, alt), false, 150, IMG_WOODS_2, 30, this));
            
            // Only the devour outro gets meteors; each receives the manager's shared Rand, so
            // their setup and later updates draw from one generator.
            if (OutroManager.outroType == OutroManager.TYPE_DEVOUR) {
                meteors.Add(new OutroMeteor(new Vector2(10000, alt), 900, 10, this, 25, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-5000, alt), 800, 10, this, 26, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12000, alt), 700, 10, this, 26.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(8000, alt), 600, 10, this, 26.6f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-4000, alt), 500, 10, this, 27.6f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(4000, alt), 300, 10, this, 27.71f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(2000, alt), 750, 10, this, 27.8f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(3000, alt), 550, 10, this, 28.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(5000, alt), 650, 10, this, 28.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-3000, alt), 850, 10, this, 28.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(2000, alt), 1100, 10, this, 28.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-2000, alt), 400, 10, this, 28.56f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(2500, alt), 750, 10, this, 28.65f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-1500, alt), 550, 10, this, 28.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(3500, alt), 900, 10, this, 28.71f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-3000, alt), 200, 10, this, 28.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6000, alt), 300, 10, this, 28.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-3000, alt), 350, 10, this, 28.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(1800, alt), 500, 10, this, 28.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(10000, alt), 520, 10, this, 28.8f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(11000, alt), 650, 10, this, 29f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12000, alt), 750, 10, this, 29.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12500, alt), 1200, 20, this, 29.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12600, alt), 1100, 20, this, 29.6f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12400, alt), 1150, 20, this, 29.62f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(4500, alt), 750, 10, this, 29.65f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(1500, alt), 550, 10, this, 29.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(5500, alt), 900, 10, this, 29.71f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(-1000, alt), 200, 10, this, 29.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(9000, alt), 300, 10, this, 29.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(3000, alt), 350, 10, this, 30.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(4800, alt), 500, 10, this, 30.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6000, alt), 1100, 10, this, 30.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6000, alt), 400, 10, this, 30.52f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6500, alt), 650, 10, this, 30.65f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(4500, alt), 450, 10, this, 30.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(7500, alt), 800, 10, this, 30.71f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(1000, alt), 250, 10, this, 30.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(11000, alt), 200, 10, this, 30.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(5000, alt), 250, 10, this, 31.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6800, alt), 400, 10, this, 31.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(28000, alt), 1000, 10, this, 31.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(8500, alt), 300, 10, this, 31.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(8500, alt), 650, 10, this, 31.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(6500, alt), 450, 10, this, 31.85f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(29500, alt), 900, 10, this, 31.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(1500, alt), 250, 10, this, 31.95f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(10000, alt), 200, 10, this, 32.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(27000, alt), 250, 10, this, 32.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(7800, alt), 400, 10, this, 32.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(20000, alt), 1000, 10, this, 32.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(10500, alt), 300, 10, this, 32.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12500, alt), 650, 10, this, 32.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(8500, alt), 450, 10, this, 32.85f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(21500, alt), 900, 10, this, 32.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(25500, alt), 250, 10, this, 32.95f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(16000, alt), 200, 10, this, 33.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(21000, alt), 250, 10, this, 33.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(33800, alt), 400, 10, this, 33.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(23000, alt), 1000, 10, this, 33.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(15500, alt), 300, 10, this, 33.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(22500, alt), 750, 10, this, 33.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(18500, alt), 550, 10, this, 33.85f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(17500, alt), 300, 10, this, 33.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(16500, alt), 350, 10, this, 33.95f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(26000, alt), 600, 10, this, 34.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(16000, alt), 350, 10, this, 34.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(23800, alt), 500, 10, this, 34.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(33000, alt), 900, 10, this, 34.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(25500, alt), 350, 10, this, 34.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(12500, alt), 650, 10, this, 34.75f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(8500, alt), 450, 10, this, 34.85f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(21500, alt), 900, 10, this, 34.9f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(25500, alt), 250, 10, this, 34.95f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(16000, alt), 200, 10, this, 35.1f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(21000, alt), 250, 10, this, 35.2f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(33800, alt), 400, 10, this, 35.3f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(23000, alt), 1000, 10, this, 35.5f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(15500, alt), 300, 10, this, 35.7f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(23800, alt), 500, 10, this, 35.77f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(33000, alt), 900, 10, this, 35.81f, Rand));
                meteors.Add(new OutroMeteor(new Vector2(25500, alt), 350, 10, this, 35.85f, Rand));            
            } else if (OutroManager.outroType == OutroManager.TYPE_CLIMB) {
                for (int i = 0; i < 10; i++) {
                    // All ten are initialised with the same "watcher" name and differ only in
                    // position, the alternating 0/1 second argument and depth.
                    character.Character c = new character.Character(-1);
                    alt = -6000;
                    switch (i) {
                        // Depths fall from 1800 at index 0 to 300 at index 9; DrawWatchers feeds
                        // depth to GetSize for both screen position and draw size.
                        case 0: c.Init(new Vector2(-56000, alt), 0, "watcher", -1); c.depth = 1800; break;
                        case 1: c.Init(new Vector2(-64000, alt - 200), 1, "watcher", -1); c.depth = 1600; break;
                        case 2: c.Init(new Vector2(-2000, alt - 700), 0, "watcher", -1); c.depth = 1500; break;
                        case 3: c.Init(new Vector2(64000, alt - 300), 1, "watcher", -1); c.depth = 1400; break;
                        case 4: c.Init(new Vector2(-80000, alt - 900), 0, "watcher", -1); c.depth = 1350; break;
                        case 5: c.Init(new Vector2(74000, alt - 200), 1, "watcher", -1); c.depth = 1200; break;
                        case 6: c.Init(new Vector2(-13000, alt - 600), 0, "watcher", -1); c.depth = 1000; break;
                        case 7: c.Init(new Vector2(35000, alt - 350), 1, "watcher", -1); c.depth = 900; break;
                        case 8: c.Init(new Vector2(22000, alt - 200), 0, "watcher", -1); c.depth = 700; break;
                        case 9: c.Init(new Vector2(12000, alt), 1, "watcher", -1); c.depth = 300; break;
                    }
                    watcher.Add(c);
                }
            }
        }

        /// <summary>
        /// Steps each meteor with the shared Rand and advances each watcher's animation clock;
        /// scenes are not stepped here.
        /// </summary>
        public void Update(float frameTime, Rand Rand) {
            foreach(OutroMeteor meteor in meteors) {
                meteor.Update(frameTime, Rand);
            }
            if (watcher != null) {
                foreach(character.Character w in watcher) { 
                    w.anim.Update(frameTime);
                }
            }
        }

        /// <summary>
        /// Ends the caller's open sprite batch and opens an alpha-blended one for the watchers,
        /// then ends that and reopens an additive batch, so the caller carries on in additive mode.
        /// With no watchers (devour outro), the batch switch still happens.
        /// </summary>
        public void DrawWatchers() {
            SpriteTools.End();
            SpriteTools.BeginAlpha();
            for (int i = 0; i < watcher.Count; i++) {
                character.Character monster = watcher[i];
                // One scale per watcher, taken from its depth, both places it and, multiplied by
                // 50, sizes it.
                float size = GetSize(monster.depth);
                Vector2 dloc = GetScreenLoc(monster.loc, monster.depth, size);
                // Vertical-only cull with a 10% margin: on a 1080-pixel-tall screen, a watcher is
                // drawn while its anchor Y lies between -108 and 1188.
                if (dloc.Y > ScrollManager.screenSize.Y * -0.1f && dloc.Y < ScrollManager.screenSize.Y * 1.1f) {
                    // Follows the watcher's monster index to its monster definition, then to the
                    // character definition that holds the animations, then to the current
                    // keyframe's frame reference.
                    Bestiary.monsters.MonsterDef mon = Bestiary.monsters.MonsterCatalog.monsterDef[monster.monsterIdx];
                    Cyrira.character.def.CharDef def = character.def.CharDefMgr.charDefList[mon.gameMonster.defIdx];
                    Cyrira.character.def.Animation anim = def.animation[monster.anim.anim];
                    int mframe = anim.keyFrame[monster.anim.key].frameRef;
                    // A negative frame reference is drawn as frame 0.
                    if (mframe<0) { mframe = 0; }
                    float drawSize = size * 50;
                    float drawTransparency = 1;
                    // A lerping keyframe passes the following keyframe's frame so DrawCharacter
                    // can blend toward it, wrapping to keyframe 0 after the last one. A
                    // non-lerping key passes -1 instead.
                    if (anim.keyFrame[monster.anim.key].lerp) {
                        int nextKey = monster.anim.key + 1;
                        if (nextKey >= anim.keyFrame.Count) { nextKey = 0; }
                        // Facing is flipped by 1 - face, so face 0 is passed as 1 and face 1 as 0.
                        monster.draw.DrawCharacter(dloc, drawSize, 1 - monster.face, mframe, drawTransparency, 
                            def, false, anim.keyFrame[nextKey].frameRef, monster.anim.anim, monster.anim.key, monster.anim.frame);
                    } else {
                        monster.draw.DrawCharacter(dloc, drawSize, 1 - monster.face, mframe, drawTransparency, 
                            def, false, -1, monster.anim.anim, monster.anim.key, monster.anim.frame);
                    }
                }
            }
            SpriteTools.End();
            SpriteTools.BeginAdditive();
        }

        public void Draw() {
            // Starry-background mode replaces the whole scene: only the constellation is drawn,
            // and scenes and meteors are skipped.
            if (OutroManager.starryBackground) { DrawConstellation(); return; }
            XTexture tex = Textures.tex[texIdx];
            foreach(OutroScene scene in scenes) {
                scene.Draw(tex);
            }
            // Meteors are drawn after the scenes, using the particle sprite texture, so they
            // appear over the backdrop.
            XTexture particleTex = Textures.tex[ParticleManager.spritesTexIdx];
            foreach(OutroMeteor meteor in meteors) {
                meteor.Draw(particleTex);
            }
        }

        /// <summary>
        /// Turns each skill-tree node into a star. Node positions are scaled by 90 and shifted
        /// 280000 units up, and each node's index picks its depth and fade delay, so the field has
        /// parallax and fades in unevenly.
        /// </summary>
        private void DrawConstellation() {
            XTexture particleTex = Textures.tex[ParticleManager.spritesTexIdx];
            float opacity = 1;
            // The fade starts at outro frame 25, when OutroManager first sets starryBackground,
            // and brightness rises by 1 per frame unit.
            opacity = OutroManager.frame - 25;
            for (int i = 0; i < Chronicler.skilltree.SkillTree.nodes.Length; i++) {
                Chronicler.skilltree.SkillNode node = Chronicler.skilltree.SkillTree.nodes[i];
                // Depth cycles over twenty steps of 400, from 1500 to 9100. Index 0 gives 1500;
                // index 3 gives 21 % 20 = 1, so 1900; index 5 gives 35 % 20 = 15, so 7500.
                float layer = 1500 + ((i*7) % 20) * 400;
                float size = GetSize(layer);
                Vector2 loc = GetScreenLoc(node.loc * 90 + new Vector2(0, -280000), layer, size );
                // Keeps stars up to 10% beyond the left, right and top edges, but drops those in
                // the bottom 10% of the screen.
                if (loc.Y > ScrollManager.screenSize.Y * -0.1f && loc.Y < ScrollManager.screenSize.Y * 0.9f && loc.X > ScrollManager.screenSize.X * -0.1f && loc.X < ScrollManager.screenSize.X * 1.1f) {
                    // Each star is delayed by 0 to 0.9 frame units. Index 4 gives 12 % 10 = 2, so
                    // it shows from frame 25.2 and reaches full brightness, clamped to 1, at 26.2.
                    float brite = opacity - ((i*3) % 10)/10f;
                    if (brite > 0) {
                        if (brite > 1) { brite = 1; }
                        // Square of side size * 20, white, with the brightness as alpha.
                        particleTex.Draw(loc, 0, new Vector2(1, 1) * size * 20, 0, 1, 1, 1, brite, 0.65005004f);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the projection with a 45-degree field of view. The aspect ratio comes from
        /// Viewport rather than the argument, so Viewport must already match the new size, as Init
        /// ensures.
        /// </summary>
        public void SetResolution(Vector2 _screenSize) {
            float fov = MathHelper.PiOver4;
            float aspect = _screenSize.X / (float)_screenSize.Y;
            SetProjectionMatrix(fov);
        }

        private void SetProjectionMatrix(float fov) {
            // Near and far planes are 0.3 and 1000.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(fov, Viewport.AspectRatio, .3f, 1000f); 
        }

        // Convert a world loc to a screen loc.
        public Vector2 GetScreenLoc(Vector2 loc, float layer, float size) {
            // Takes a precomputed scale, so callers that already have GetSize for a depth can
            // reuse it. For example, scroll (0,0), loc (100,0), size 0.5 and half screen (960,540)
            // give (1010,540).
            return (loc - ScrollManager.scroll) * size + ScrollManager.halfScreenSize;
        }

        // Convert a world loc to a screen loc.
        public Vector2 GetScreenLoc(Vector2 loc, float layer) {
            // Same mapping, but it computes the scale from the layer, costing one GetSize call per
            // use.
            return (loc - ScrollManager.scroll) * GetSize(layer) + ScrollManager.halfScreenSize;
        }

        // Get the size at a given distance from the scroll. 
        public float GetSize(float dist) {
            // Puts the camera at x = ScrollManager.zoom looking along x toward dist, so the first
            // projected point is the look target at the viewport centre. The second point sits
            // 0.01 to the side along z, and their screen-X gap is the on-screen width of that
            // small step at that depth, which perspective shrinks as the depth moves away from the
            // camera.
            Matrix lookAt = Matrix.CreateLookAt(new Vector3(ScrollManager.zoom, 0, 0), new Vector3(dist, 0, 0), new Vector3(0, 1, 0));
            Vector3 p = Viewport.Project(new Vector3(dist, 0, 0), projectionMatrix, lookAt, Matrix.Identity);
            return Viewport.Project(new Vector3(dist, 0, .01f), projectionMatrix, lookAt, Matrix.Identity).X - p.X;
        }

    }
}
