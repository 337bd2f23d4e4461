/*
 * Runs the game's scripted intro as static state that Update advances and Draw renders each tick.
 * Init loads the intro map and equips every active player with "helm_bag" and "bound". It then
 * seats each player on a spawned mount with a guard riding alongside, and starts the gallop phase.
 * Update moves `phase` forward in the order of the PHASE_ constants: fireballs knock each rider
 * off through PitchRider, reaching an arena spawns the boss, and the fight ends when the arena
 * closes or the boss plays its death animation. Holding B during the gallop skips straight to
 * InitTalk, which loads the camp map and keeps players lying down until the medic dialog closes.
 * UpdateScroll clamps the camera in the tutorial phase using the X recorded by PitchRider, and
 * Init must run first because it allocates the two-slot arrays that the other methods index.
 */
using Common;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using System;
using System.Collections.Generic;
using System.Text;

namespace ProjectMage.gamestate
{
    /// <summary>
    /// Every member is static, so one intro sequence is shared by all players and Init resets it in
    /// place.
    /// </summary>
    public class IntroManager
    {
        /// <summary>
        /// Source of random jitter for camera focus points, fireball spawn offsets and burst
        /// spread.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Set by Init; Update clears it when the talk finishes or when a world warp to area 100
        /// has completed.
        /// </summary>
        public static bool active;
        /// <summary>
        /// Time accumulated by Update since Init or InitTalk; the gallop captions, camera path and
        /// fireball script are all timed against it.
        /// </summary>
        public static float frame;
        /// <summary>
        /// Time since the talk phase started; the medic dialog opens when it crosses 3 and players
        /// may stand up once it passes 4.
        /// </summary>
        public static float talkFrame;
        /// <summary>
        /// Created once and kept across calls to Init; its Update and Draw run in every phase.
        /// </summary>
        public static Tutorial tutorial;
        /// <summary>
        /// One wrapped caption per entry, each an array of lines, drawn in order during the gallop.
        /// </summary>
        public static List<StringBuilder[]> text;
        /// <summary>
        /// Per local player slot (0 or 1), the character index of the guard riding that player's
        /// mount, or -1 when none was spawned.
        /// </summary>
        static int[] mountGuardIdx;
        /// <summary>
        /// Per local player slot, the character index of that player's mount, or -1; the tutorial
        /// phase removes these mounts once they are off screen.
        /// </summary>
        static int[] mountCharIdx;
        /// <summary>
        /// Per local player slot; GetBound reads it and Init clears both entries.
        /// </summary>
        static bool[] unbound;
        /// <summary>
        /// Per local player slot, the index of the fireball aimed at that rider in
        /// ParticleManager.particleList[5], or -1 while none is in flight.
        /// </summary>
        static int[] killParticleIdx;
        /// <summary>
        /// Character index of the boss spawned on arena entry, or -1 if AddCharacter failed.
        /// </summary>
        static int bossCharIdx;

        /// <summary>
        /// Update tests `phase &gt;= PHASE_TALK`, so the numeric order of these constants matters.
        /// </summary>
        public const int PHASE_GALLOP = 0;
        public const int PHASE_FIREBALLED = 1;
        public const int PHASE_TUTORIAL = 2;
        public const int PHASE_BOSS = 3;
        public const int PHASE_BOSS_FIGHT = 4;
        public const int PHASE_BOSS_OUT = 5;
        public const int PHASE_TALK = 6;
        /// <summary>
        /// Camera X recorded when the first rider is pitched; Init sets -1 to mean not yet
        /// recorded, and UpdateScroll does nothing until it is set.
        /// </summary>
        static float camXmax = 0f;
        /// <summary>
        /// Time since camXmax was recorded; UpdateScroll uses it to ease the right-hand camera
        /// limit toward 11900 over 3 time units.
        /// </summary>
        static float camMaxFrame = 0f;
        /// <summary>
        /// Set on the first update after the boss starts "introdie"; the fight ends once
        /// introDyingBossFrame passes 8.
        /// </summary>
        public static bool introDyingBossMode = false;
        public static float introDyingBossFrame = 0f;

        public static int phase;
        /// <summary>
        /// Zero in the talk phase; after frame 34 it grows by half of frameTime per update, with no
        /// upper clamp here.
        /// </summary>
        public static float arcaneAlpha;

        /// <summary>
        /// First existing character whose monster definition has type 0 and name "medic"; it stays
        /// -1 if none exists, and then the talk dialog never opens.
        /// </summary>
        static int npcCharIdx;

        /// <summary>
        /// How long each local player has held B during the gallop; a hold longer than 3 starts the
        /// skip, and releasing resets it to 0.
        /// </summary>
        static float[] holdCancelFrame;
        /// <summary>
        /// 0 while idle; set to 1 when a skip starts, then counts up until it reaches 2, which runs
        /// InitTalk and puts it back to 0. Draw hides the hold prompts while it is above 0.
        /// </summary>
        public static float cancelOutFrame;
        /// <summary>
        /// Localized prompt drawn beside each player's hold-to-skip bar.
        /// </summary>
        static StringBuilder holdCancelStr;

        /// <summary>
        /// True only for an id in 0..unbound.Length-1 whose flag is false, so negative ids and ids
        /// of 2 or more give false; it relies on Init having allocated the array.
        /// </summary>
        public static bool GetBound(int playerID)
        {
            return (playerID > -1 && playerID < unbound.Length && !unbound[playerID]);
        }

        public static void Init(string debugMPath = null)
        {
            // Created lazily, so later calls to Init reuse the same tutorial and only re-run its
            // Init.
            if (IntroManager.tutorial == null)
            {
                IntroManager.tutorial = new Tutorial(0);
            }

            IntroManager.arcaneAlpha = 0f;

            // Each per-player array has exactly two slots, one per local player; players at index
            // 2 or higher are never stored in them.
            mountCharIdx = new int[2];
            killParticleIdx = new int[2];
            mountGuardIdx = new int[2];
            unbound = new bool[2];
            holdCancelFrame = new float[2];
            cancelOutFrame = 0f;
            holdCancelStr = Chronicler.dialog.LocStrings.GetLocString(739);

            introDyingBossFrame = 0f;
            introDyingBossMode = false;
            // A negative camXmax tells PitchRider to record the camera X on the next pitch and
            // tells UpdateScroll to stay idle.
            camXmax = -1f;
            camMaxFrame = 0f;

            GameSessionMgr.gameSession.worldWarpOutFrame = 2f;

            // Captions are wrapped for the main player, even in local co-op.
            SetText(PlayerMgr.GetMainPlayer());

            // -1 marks an empty slot; every later lookup checks for `> -1` before indexing CharMgr
            // or the particle list.
            for (int i = 0; i < mountGuardIdx.Length; i++)
            {
                mountGuardIdx[i] = -1;
            }

            for (int i = 0; i < mountCharIdx.Length; i++)
            {
                mountCharIdx[i] = -1;
            }

            for (int i = 0; i < killParticleIdx.Length; i++)
            {
                killParticleIdx[i] = -1;
            }

            for (int i = 0; i < unbound.Length; i++)
            {
                unbound[i] = false;
            }

            phase = PHASE_GALLOP;

            // A debug root reads the map and the layer tint catalog from that folder; the normal
            // path signals network map loading and reads the packaged intro map.
            if (debugMPath != null)
            {
                GameSessionMgr.gameSession.mapMgr.ReadMap(debugMPath + "map/" + @"intro.zax", true);
                SalmonMaps.map.LayerTintCatalog.Read(debugMPath + "map/" + @"layertint.zlt");
            }
            else
            {
                NetworkEvents.OnMapLoading();
                GameSessionMgr.gameSession.mapMgr.ReadMap("Map/data/intro.zax", true);
            }

            IntroManager.tutorial.Init();

            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                if (PlayerMgr.player[i].active)
                {
                    Player p = PlayerMgr.player[i];

                    p.equipment.currentWeaponSlot = 0;

                    // Both items are added only when the player has neither of them, so a second
                    // Init does not add them twice; having either one skips both.
                    if (p.equipment.GetItemIdx("helm_bag") <= -1 && p.equipment.GetItemIdx("bound") <= -1)
                    {
                        p.AddAndEquip(0, "helm_bag", 1);
                        p.AddAndEquip(4, "bound", 1);
                    }

                    Character character = p.GetCharacter();
                    character.face = 0;
                    character.warp.active = false;

                    // Every player starts at the first player spawn, with each later player 400
                    // units to the right; with no spawn points the location is left unchanged.
                    if (GameSessionMgr.gameSession.mapMgr.playerSpawn.Count > 0)
                    {
                        character.loc = GameSessionMgr.gameSession.mapMgr.playerSpawn[0];

                        if (i > 0)
                        {
                            character.loc.X += 400f;
                        }
                    }

                    int mountIdx;
                    // The mount faces `1 - face`; since face was just set to 0, the mount gets
                    // facing 1 while the guard below gets 0.
                    mountIdx = CharMgr.AddCharacter(character.loc, 1 - character.face, "graymount");

                    if (mountIdx > -1)
                    {
                        // The two-way grab link makes the player ride the mount; Update treats
                        // `grabAnchor > -1` as still mounted, and PitchRider breaks the link.
                        character.anim.SetAnim("boundmountride", true, true);
                        CharMgr.character[mountIdx].anim.SetAnim("gallop", true, true);
                        character.grabAnchor = mountIdx;
                        CharMgr.character[mountIdx].grabSatellite = character.ID;
                        CharMgr.character[mountIdx].grabLockImAnchor = true;

                        // Only the first two players' mounts are tracked for later removal in the
                        // tutorial phase.
                        if (i < 2)
                        {
                            mountCharIdx[i] = mountIdx;
                        }

                        // Later players start their rider and mount animations at key 4, so their
                        // gallop is out of step with player 0's.
                        if (i > 0)
                        {
                            character.anim.key = 4;
                            CharMgr.character[mountIdx].anim.key = 4;
                        }

                        int guardIdx;
                        // The guard spawns at the player's location and anchors to the same mount,
                        // while the mount's satellite remains the player.
                        guardIdx = CharMgr.AddCharacter(character.loc, character.face, "guard");

                        if (guardIdx > -1)
                        {
                            if (i < 2)
                            {
                                mountGuardIdx[i] = guardIdx;
                            }

                            CharMgr.character[guardIdx].anim.SetAnim("graymountride", true, true);
                            CharMgr.character[guardIdx].grabAnchor = mountIdx;

                            if (i > 0)
                            {
                                character.anim.key = 4;
                                CharMgr.character[mountIdx].anim.key = 4;
                            }
                        }
                    }

                    // The camera snaps to the rider, and menu screens 0 and 1 stay off until
                    // UpdateScroll or the end of the talk turns them back on.
                    PlayerMgr.player[i].camMgr.scroll = character.loc;
                    PlayerMgr.player[i].menu.GetLevelByScreen(1).Deactivate();
                    PlayerMgr.player[i].menu.GetLevelByScreen(0).Deactivate();
                }
            }

            // The clock is reset and the intro activated only after every player and map is set
            // up.
            frame = 0f;
            active = true;
        }

        /// <summary>
        /// Jumps to the final talk scene on the camp map, either directly or from Update's
        /// hold-to-skip path. It marks both local players as hazeburnt first.
        /// </summary>
        public static void InitTalk(string debugMPath = null)
        {
            PlayerMgr.GetMainPlayer().stats.hazeburnt = true;

            if (PlayerMgr.IsLocalCoopMode())
            {
                PlayerMgr.GetLocalCoopPlayer().stats.hazeburnt = true;
            }

            // Resetting frame here also restarts the timeline that Draw and the gallop script
            // read, although those only act in earlier phases.
            phase = PHASE_TALK;
            frame = 0f;
            talkFrame = 0f;

            // archMessage is initialised only on the packaged-map path, not when reading from a
            // debug root.
            if (debugMPath != null)
            {
                GameSessionMgr.gameSession.mapMgr.ReadMap(debugMPath + "map/camp.zax", true);
                SalmonMaps.map.LayerTintCatalog.Read(debugMPath + "map/layertint.zlt");
            }
            else
            {
                GameSessionMgr.gameSession.mapMgr.ReadMap("Map/data/camp.zax", true);
                GameSessionMgr.gameSession.archMessage.Init();
            }

            for (int i = 0; i < PlayerMgr.player.Length; i++)
            {
                if (PlayerMgr.player[i].active)
                {
                    PlayerMgr.player[i].equipment.stepSndIdx = -1;

                    Character character = PlayerMgr.player[i].GetCharacter();
                    character.face = 0;

                    // Players are placed at the first ally spawn, with later players 240 units
                    // right; with no ally spawn they keep their previous location.
                    if (GameSessionMgr.gameSession.mapMgr.allySpawn.Count > 0)
                    {
                        character.loc = GameSessionMgr.gameSession.mapMgr.allySpawn[0].loc;

                        if (i > 0)
                        {
                            character.loc.X += 240f;
                        }
                    }

                    // Everyone starts lying down; the talk phase later switches each player to
                    // "hurtliegetup". Later players start at key 1.
                    character.anim.SetAnim("hurtlie", true, true);

                    if (i > 0)
                    {
                        character.anim.key = 1;
                    }

                    PlayerMgr.player[i].camMgr.scroll = character.loc;
                    PlayerMgr.player[i].menu.GetLevelByScreen(1).Deactivate();
                    PlayerMgr.player[i].menu.GetLevelByScreen(0).Deactivate();
                    // Screen 4 is turned off here as well, but only screens 0 and 1 are turned
                    // back on when the talk ends.
                    PlayerMgr.player[i].menu.GetLevelByScreen(4).Deactivate();
                }
            }

            npcCharIdx = -1;

            // Scans every existing character through its monsterIdx definition and stops at the
            // first "medic", so with duplicates the lowest index wins.
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (CharMgr.character[i].exists)
                {
                    Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[CharMgr.character[i].monsterIdx];
                    if (monsterDef.type == 0 && monsterDef.name == "medic")
                    {
                        npcCharIdx = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies only in the tutorial phase, outside game state 2, and only after PitchRider has
        /// recorded camXmax. The right limit camX eases linearly from camXmax to 11900 over 3 time
        /// units of camMaxFrame. For example, with camXmax 10000 and camMaxFrame 1.5, interp is 0.5
        /// and camX is 10950. Characters are then held at or below camX + 1000, and scroll at or
        /// below camX.
        /// </summary>
        internal static void UpdateScroll(float frameTime)
        {
            if (GameState.state == 2)
            {
                return;
            }

            if (phase == PHASE_TUTORIAL)
            {
                // Only player slots 0 and 1 are checked and clamped, depending on local co-op.
                int numPlayers = 1;
                if (PlayerMgr.IsLocalCoopMode())
                {
                    numPlayers = 2;
                }

                if (camXmax > -1f)
                {
                    float xMax = 11900f;

                    float camX = camXmax;
                    float xMin = -1f;

                    bool haloflare = false;

                    for (int i = 0; i < numPlayers; i++)
                    {
                        Player p = PlayerMgr.player[i];
                        LootHero.loot.LootDef lootDef = p.equipment.GetLoot(p.equipment.GetWeaponSlotIdx());
                        // Any tracked player whose current weapon's loot subType is 12 turns on
                        // the lower bound below.
                        if (lootDef != null && lootDef.subType == 12)
                        {
                            haloflare = true;
                        }
                    }

                    if (haloflare)
                    {
                        // With the lower bound on, characters are held at or above 10800 and the
                        // scroll at or above 11800; without it, menu screens 0 and 1 are
                        // re-enabled for active players.
                        xMin = 11800f;
                    }
                    else
                    {
                        for (int i = 0; i < PlayerMgr.player.Length; i++)
                        {
                            if (PlayerMgr.player[i].active && !PlayerMgr.player[i].menu.GetLevelByScreen(1).IsActive() && GameState.state != 2)
                            {
                                PlayerMgr.player[i].menu.GetLevelByScreen(1).Activate();
                                PlayerMgr.player[i].menu.GetLevelByScreen(0).Activate();
                            }
                        }
                    }

                    camMaxFrame += frameTime;

                    // Clamped so the limit stops at 11900 once 3 time units have passed.
                    float interp = camMaxFrame / 3f;
                    if (interp > 1f)
                    {
                        interp = 1f;
                    }
                    camX = camXmax + (xMax - camXmax) * interp;

                    for (int i = 0; i < numPlayers; i++)
                    {
                        Player p = PlayerMgr.player[i];
                        Character c = p.GetCharacter();

                        if (c.loc.X > camX + 1000f)
                        {
                            c.loc.X = camX + 1000f;
                        }
                        if (p.camMgr.scroll.X > camX)
                        {
                            p.camMgr.scroll.X = camX;
                        }

                        // xMin stays -1 unless the weapon check above set it, so the lower clamp
                        // is skipped otherwise.
                        if (xMin > 0f)
                        {
                            if (c.loc.X < xMin - 1000f)
                            {
                                c.loc.X = xMin - 1000f;
                            }
                            if (p.camMgr.scroll.X < xMin)
                            {
                                p.camMgr.scroll.X = xMin;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills `text` with the six localized captions, keeping their order, each wrapped by
        /// WordWrap.Wrap for the given player with the arguments 60 and 8. Calling it again
        /// replaces the list.
        /// </summary>
        static void SetText(Player p)
        {
            StringBuilder s = new StringBuilder(Chronicler.dialog.DialogMgr.GetLocStr(758) + "\r\n");
            if (PlayerMgr.IsLocalCoopMode())
            {
                s = new StringBuilder(Chronicler.dialog.DialogMgr.GetLocStr(759) + "\r\n");
            }

            string[] test = new string[] {  Chronicler.dialog.DialogMgr.GetLocStr(752),
                                            Chronicler.dialog.DialogMgr.GetLocStr(753),
                                            Chronicler.dialog.DialogMgr.GetLocStr(754),
                                            Chronicler.dialog.DialogMgr.GetLocStr(755),
                                            Chronicler.dialog.DialogMgr.GetLocStr(756),
                                            Chronicler.dialog.DialogMgr.GetLocStr(757)};

            text = new List<StringBuilder[]>();
            for (int i = 0; i < test.Length; i++)
            {
                text.Add(WordWrap.Wrap(p, test[i], 60, 8));
            }
        }

        /// <summary>
        /// Draws the gallop captions and the hold-to-skip prompts, and draws the tutorial in every
        /// phase. All sizes scale by viewport height over 1080.
        /// </summary>
        public static void Draw()
        {
            if (phase == PHASE_GALLOP)
            {
                float w = Game1.Instance.GraphicsDevice.Viewport.Width;
                float h = Game1.Instance.GraphicsDevice.Viewport.Height;
                Vector2 textStart = new Vector2((int)w, (int)h) * new Vector2(0.5f, 0.2f);
                float scale = (float)h / 1080f;
                float alpha = 1f;

                float fr = frame;

                // Overall alpha ramps up over the first 2 time units and down between 30 and 32;
                // at frame 31 it is (32 - 31) / 2 = 0.5, and nothing is drawn after 32.
                if (fr < 2f)
                {
                    alpha = fr / 2f;
                }
                if (fr > 30f)
                {
                    alpha = (32f - fr) / 2f;
                }

                if (fr > 32f)
                {
                    return;
                }

                if (GameState.hideHUD == false)
                {
                    if (alpha > 0f)
                    {
                        textStart.Y = h / 2f;

                        Vector2 textTranslate = textStart;
                        // The backdrop sprite sits at mid-height until frame 10, slides linearly
                        // up to a quarter of the height by frame 20, and stays there.
                        if (fr > 20f)
                        {
                            textTranslate.Y = (int)h * 0.25f;
                        }
                        else if (fr > 10f)
                        {
                            textTranslate.Y = (int)h * 0.5f - ((fr - 10f) / 10f) * (float)h * 0.25f;
                        }

                        Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            textTranslate,
                            0,
                            new Vector2(5f, 2f) * scale * 2f,
                            (0f),
                            0f, 0f, 0f,
                            alpha,
                            0.65005004f);

                        float X = 0f;
                        float Y = 40f;
                        float lineDisplayTime = 4.7f;

                        for (int j = 0; j < text.Count; j++)
                        {
                            float opacity = alpha;
                            if (opacity > 1f)
                            {
                                opacity = 1f;
                            }

                            float opacityLine = 0f;
                            // Caption j is timed by overFrame = j*4.7 + 6 - fr, which falls as
                            // time runs. It fades in while overFrame goes from 4.7 to 3.7, is
                            // fully shown down to 1, and fades out from 1 to 0. Negative values
                            // hide it. For caption 0 this means visible from about 1.3 to 6, fully
                            // shown from 2.3 to 5; caption 1 runs from 6.0 to 10.7, and caption 5
                            // ends at 29.5.
                            float overFrame = (float)j * lineDisplayTime + 6f - fr;
                            if (overFrame < 1f)
                            {
                                opacityLine = overFrame;
                            }
                            else if (overFrame < lineDisplayTime - 1f)
                            {
                                opacityLine = 1f;
                            }
                            else
                            {
                                opacityLine = lineDisplayTime - (overFrame);
                            }

                            // This offset moves the whole caption vertically and is kept across
                            // iterations: captions 0 and 1 use 0, caption 2 uses -100, caption 3
                            // uses -200, and later ones -250, all scaled.
                            if (j == 2)
                            {
                                X = -100f;
                            }
                            else if (j == 3)
                            {
                                X = -200f;
                            }
                            else if (j > 3)
                            {
                                X = -250f;
                            }

                            if (opacityLine * opacity > 0f)
                            {
                                // Each wrapped line is drawn centered, 40 scaled units below the
                                // previous line.
                                for (int l = 0; l < text[j].Length; l++)
                                {
                                    Seltenix.hud.Text.DrawText(
                                    text[j][l],
                                    textStart + new Vector2(0f, X * scale + (float)l * Y * scale),
                                    new Color(1f, 1f, 1f, opacityLine * opacity),
                                    0.65f * scale,
                                    Seltenix.hud.Text.ALIGN_CENTER);

                                    Seltenix.hud.Text.lineColorSave = true;
                                }
                                Seltenix.hud.Text.lineColorSave = false;
                            }
                        }
                    }
                }
            }

            tutorial.Draw();

            // One prompt per slot is shown while that player is holding B; slot 0 is anchored at
            // the left (10% of width) and slot 1 at the right (90%), both at 90% of height.
            if (phase == PHASE_GALLOP && cancelOutFrame <= 0f)
            {
                for (int k = 0; k < holdCancelFrame.Length; k++)
                {
                    Vector2 res = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);
                    float s = res.Y / 1080f;
                    if (holdCancelFrame[k] > 0f)
                    {
                        Vector2 textPos = res * new Vector2(k == 0 ? 0.1f : 0.9f, 0.9f);
                        Seltenix.hud.Text.DrawText(
                            holdCancelStr, textPos, new Color(1f, 1f, 1f, 1f), 0.55f * s, k == 0 ? Seltenix.hud.Text.ALIGN_LEFT : Seltenix.hud.Text.ALIGN_RIGHT,
                            k == 0 ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer(), 2);

                        // After 0.2 of holding, a bar 100 * held * scale wide appears under the
                        // text, so a 2-unit hold at 1080p is 200 pixels. Slot 1's bar is shifted
                        // left so that it grows leftward from the right-aligned text.
                        if (holdCancelFrame[k] > 0.2f)
                        {
                            float tx = (float)textPos.X;
                            if (k == 1)
                            {
                                tx -= holdCancelFrame[k] * 100f * s;
                            }
                            UIRender.DrawRect(new Rectangle((int)tx, (int)(textPos.Y + 10f * s), (int)(holdCancelFrame[k] * 100f * s), (int)(10f * s)), 1f, 9, s, UIRender.interfaceTex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances the intro by one tick. Skip handling and the gallop camera run first, then
        /// exactly one phase branch. prevX keeps the previous frame so each scripted event fires
        /// once, on the tick where the clock crosses its time (prevX &lt; t &lt;= frame).
        /// </summary>
        public static void Update(float frameTime)
        {
            // Once a warp to area 100 has finished, the intro ends immediately, whatever the
            // phase.
            if (GameSessionMgr.gameSession.worldWarpFrame <= 0f && GameSessionMgr.gameSession.worldWarpArea == 100)
            {
                active = false;
                return;
            }

            GameSessionMgr.gameSession.mageMgr.magicHazeAlpha = -1f;

            float prevX = frame;
            frame += frameTime;

            // The phase test comes first, so arcaneAlpha is held at 0 during the talk even when
            // frame is past 34.
            if (phase >= PHASE_TALK)
            {
                arcaneAlpha = 0f;
            }
            else if (frame > 34f)
            {
                arcaneAlpha += frameTime * .5f;
            }

            tutorial.Update(frameTime, -1);

            // Counting stops once a skip has started, because cancelOutFrame is then above 0.
            if (phase == PHASE_GALLOP && cancelOutFrame <= 0f)
            {
                int numPlayers = 1;
                if (PlayerMgr.IsLocalCoopMode())
                {
                    numPlayers = 2;
                }
                for (int i = 0; i < numPlayers; i++)
                {
                    Character c = (i == 0 ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer()).GetCharacter();

                    if (c != null)
                    {
                        if (c.keys.keyHoldB)
                        {
                            holdCancelFrame[i] += frameTime;
                            if (holdCancelFrame[i] > 3f)
                            {
                                cancelOutFrame = 1f;
                            }
                        }
                        else
                        {
                            holdCancelFrame[i] = 0f;
                        }
                    }
                }
            }

            // After one more time unit (cancelOutFrame from 1 to 2), each local player gets the
            // intro loadout, and InitTalk moves to the talk phase, which stops the gallop script.
            if (cancelOutFrame >= 1f)
            {
                cancelOutFrame += frameTime;
                if (cancelOutFrame >= 2f)
                {
                    int numPlayers = 1;
                    if (PlayerMgr.IsLocalCoopMode())
                    {
                        numPlayers = 2;
                    }
                    for (int i = 0; i < numPlayers; i++)
                    {
                        (i == 0 ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer()).equipment.SetIntroLoadout();
                    }

                    InitTalk(null);
                    cancelOutFrame = 0f;
                }
            }

            if (phase == PHASE_GALLOP)
            {
                for (int i = 0; i < PlayerMgr.player.Length; i++)
                {
                    if (PlayerMgr.player[i].active)
                    {
                        Character c = PlayerMgr.player[i].GetCharacter();

                        // The camera first follows a point drifting left and down over time;
                        // backUpPoint sits 600 left of and 300 above the rider, with up to 50
                        // units of fresh jitter each tick.
                        Vector2 tpoint = new Vector2(42200f - frame * 20f, 5f + frame * 10f);
                        Vector2 backUpPoint = c.loc + new Vector2(-600f, -300f) + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f;

                        Vector2 useVec = tpoint;

                        float x1 = 8f;
                        float x2 = 23f;

                        if (frame < x1)
                        {
                            useVec = tpoint;
                        }
                        else if (frame < x2)
                        {
                            // Between frames 8 and 23 the focus blends with a cosine ease. At
                            // frame 15.5, sol is 0.5, then (1 - cos(π/2)) / 2 = 0.5, so the focus
                            // is halfway between the two points.
                            float sol = (frame - x1) / (x2 - x1);
                            sol = (1f - (float)Math.Cos(sol * (float)Math.PI)) / 2f;
                            useVec = tpoint + (backUpPoint - tpoint) * sol;
                        }
                        else
                        {
                            useVec = backUpPoint;
                        }

                        PlayerMgr.player[i].camMgr.SetFocus(useVec, -15f, 1f);

                        // While the player is still anchored, the mount's horizontal speed is
                        // forced to -900 every tick.
                        if (phase == PHASE_GALLOP && c.grabAnchor > -1)
                        {
                            CharMgr.character[c.grabAnchor].traj.X = -900f;
                        }
                    }
                }
            }

            // Base time for the fireball script: captions end at sn + 2, and the fireballs are
            // timed after that.
            float sn = 30f;

            if (phase == PHASE_GALLOP)
            {
                if (frame > sn)
                {
                    Character playerChar = PlayerMgr.GetMainPlayer().GetCharacter();
                    if (playerChar != null)
                    {
                        float ssn = sn + 2f;
                        // Eleven crossing times, from frame 35 to 38.9, each play "firethunder"
                        // and launch one decorative type-55 particle at a random offset from the
                        // main player.
                        if ((prevX < ssn + 3.0f && frame >= ssn + 3.0f) ||
                            (prevX < ssn + 4.0f && frame >= ssn + 4.0f) ||
                            (prevX < ssn + 4.35f && frame >= ssn + 4.35f) ||
                            (prevX < ssn + 5.1f && frame >= ssn + 5.1f) ||
                            (prevX < ssn + 5.3f && frame >= ssn + 5.3f) ||
                            (prevX < ssn + 5.51f && frame >= ssn + 5.51f) ||
                            (prevX < ssn + 6.1f && frame >= ssn + 6.1f) ||
                            (prevX < ssn + 6.3f && frame >= ssn + 6.3f) ||
                            (prevX < ssn + 6.5f && frame >= ssn + 6.5f) ||
                            (prevX < ssn + 6.7f && frame >= ssn + 6.7f) ||
                            (prevX < ssn + 6.9f && frame >= ssn + 6.9f))
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "firethunder", playerChar.loc + Rand.GetRandomVec2(-1100f, -100f, -1000f, -1000f), false, -1);
                            ParticleManager.AddAdditiveParticle(55, playerChar.loc + Rand.GetRandomVec2(-1700f, -1100f, -1000f, -1000f), Rand.GetRandomVec2(1400f, 1600f, 1000f, 1200f), 0f, 0f, 0, 23, -1);
                        }

                        int numPlayers = 1;
                        if (PlayerMgr.IsLocalCoopMode())
                        {
                            numPlayers = 2;
                        }
                        for (int i = 0; i < numPlayers; i++)
                        {
                            Player p = PlayerMgr.player[i];
                            Character c = p.GetCharacter();

                            // The fireball aimed at player 0 launches at frame 37.5, and the one
                            // aimed at player 1 at 38.05, so the two riders are hit one after the
                            // other.
                            float ssn2 = 7.5f;

                            if (i == 1)
                            {
                                ssn2 = 8.05f;
                            }

                            if (prevX < ssn + ssn2 && frame >= ssn + ssn2)
                            {
                                killParticleIdx[i] = ParticleManager.AddAdditiveParticle(55,
                                    c.loc + new Vector2(-1400f, -1000), new Vector2(1800f, 1200f),
                                    0f, 0f, 0, 23, -1);
                            }

                            if (killParticleIdx[i] > -1)
                            {
                                // The tracked fireball is read back from particleList[5]; it hits
                                // once its X passes the rider's X.
                                Particle particle = ParticleManager.particleList[5].particle[killParticleIdx[i]];
                                if (particle.loc.X > c.loc.X)
                                {
                                    Sound.PlaySnd(Sound.sfxIdx, "boom", particle.loc, false, -1);
                                    Sound.PlaySnd(Sound.sfxIdx, "firebase", particle.loc, false, -1);
                                    Sound.PlaySnd(Sound.sfxIdx, "burn", particle.loc, false, -1);

                                    for (int k = 0; k < 10; k++)
                                    {
                                        // Because cos(θ+π) = -cos θ, multiplying by a negative
                                        // speed flips the direction back. The ten burst particles
                                        // therefore travel along the fireball's own rotation, give
                                        // or take up to one radian, at speeds up to 2000.
                                        float rot = particle.rotation + (float)Math.PI + Rand.GetRandomFloat(-1f, 1f);

                                        ParticleManager.AddAdditiveParticle(
                                            56,
                                            particle.loc,
                                            new Vector2(
                                                (float)Math.Cos(rot),
                                                (float)Math.Sin(rot)) * -Rand.GetRandomFloat(0f, 2000f),
                                            0f,
                                            rot,
                                            particle.flags, particle.aux, particle.owner);
                                    }

                                    // The fireball is removed and its slot cleared before the
                                    // rider is pitched, so each fireball hits only once.
                                    particle.exists = false;
                                    killParticleIdx[i] = -1;

                                    PitchRider(i);
                                }
                            }
                        }

                        // The phase advances only when no local player is still anchored to a
                        // mount, that is, after every rider has been pitched.
                        bool out2 = false;
                        for (int i = 0; i < numPlayers; i++)
                        {
                            if (PlayerMgr.player[i].GetCharacter().grabAnchor > -1)
                            {
                                out2 = true;
                            }
                        }

                        if (!out2)
                        {
                            phase = IntroManager.PHASE_FIREBALLED;
                        }
                    }
                }
            }
            else if (phase == PHASE_FIREBALLED)
            {
                // The fireballed phase lasts a single update before the tutorial starts.
                phase = IntroManager.PHASE_TUTORIAL;
            }
            else if (phase == PHASE_TUTORIAL)
            {
                // From frame 43 onward, mount slot i is deleted after frame 45 + i, and only on an
                // update where it is not visible.
                if (frame > sn + 13f)
                {
                    for (int i = 0; i < mountCharIdx.Length; i++)
                    {
                        if (mountCharIdx[i] > -1)
                        {
                            if (frame > sn + (15f + i))
                            {
                                Character mount = CharMgr.character[mountCharIdx[i]];
                                if (mount.exists && !CharMgr.GetVis(mount))
                                {
                                    mount.exists = false;
                                }
                            }
                        }
                    }
                }

                int numPlayers = 1;
                if (PlayerMgr.IsLocalCoopMode())
                {
                    numPlayers = 2;
                }
                bool inArena = false;
                // The boss spawns on the first update in which any local player is inside an
                // arena's bounds; the phase changes right away, so this happens once.
                for (int i = 0; i < numPlayers; i++)
                {
                    Character character = PlayerMgr.player[i].GetCharacter();

                    if (character != null && GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(character.loc) > -1)
                    {
                        inArena = true;
                    }
                }

                if (inArena)
                {
                    // The boss is placed at a fixed map point, flies at 600 units horizontally
                    // with the "fly" animation, and starts at its definition's max HP.
                    bossCharIdx = CharMgr.AddCharacter(new Vector2(200f, 100f), 1, "hellfiend");

                    if (bossCharIdx > -1)
                    {
                        const float bossSpeed = 600f;

                        Character c = CharMgr.character[bossCharIdx];
                        c.state = 1;
                        c.traj = new Vector2(bossSpeed, 0f);
                        c.anim.SetAnim("fly", false, true);
                        c.draw.newDraw = true;
                        c.upTier = 12;
                        c.hp = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.GetMaxHP(c);
                    }

                    // The phase becomes PHASE_BOSS even if AddCharacter failed; with bossCharIdx
                    // -1, the boss branch then never advances.
                    phase = IntroManager.PHASE_BOSS;
                    PlayerMgr.GetMainPlayer().flags.SetFlag("$1ntr0", true);
                    if (PlayerMgr.IsLocalCoopMode())
                    {
                        PlayerMgr.GetLocalCoopPlayer().flags.SetFlag("$1ntr0", true);
                    }
                }
            }
            else if (phase == PHASE_BOSS)
            {
                if (bossCharIdx > -1)
                {
                    Character c = CharMgr.character[bossCharIdx];
                    // The boss flag is set once the arena accepts the character; the fight starts
                    // once an arena becomes active.
                    if (c.boss == false)
                    {
                        int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(c);
                        if (arenaIdx > -1)
                        {
                            c.boss = true;
                        }
                    }
                    if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
                    {
                        phase = PHASE_BOSS_FIGHT;
                    }
                }
            }
            else if (phase == PHASE_BOSS_FIGHT)
            {
                // A closed arena ends the fight at once. Otherwise the boss's "introdie" animation
                // starts an 8-unit timer, after which local players also play "introdie".
                if (GameSessionMgr.gameSession.mapMgr.arenas.active == -1)
                {
                    GameSessionMgr.gameSession.Obliterate(0);
                    phase = PHASE_BOSS_OUT;
                }
                else if (bossCharIdx > -1 && CharMgr.character[bossCharIdx].anim.animName == "introdie")
                {
                    if (introDyingBossMode == false)
                    {
                        introDyingBossMode = true;
                        introDyingBossFrame = 0f;
                    }
                    else
                    {
                        introDyingBossFrame += frameTime;
                        if (introDyingBossFrame > 8f)
                        {
                            int nump = 1;
                            if (PlayerMgr.IsLocalCoopMode())
                            {
                                nump = 2;
                            }
                            for (int i = 0; i < nump; i++)
                            {
                                Character c = PlayerMgr.player[i].GetCharacter();
                                if (c != null)
                                {
                                    c.anim.SetAnim("introdie", false, true);
                                }
                            }
                            GameSessionMgr.gameSession.Obliterate(0);
                            phase = PHASE_BOSS_OUT;
                        }
                    }
                }
            }
            else if (phase == PHASE_BOSS_OUT)
            {
            }
            else if (phase == PHASE_TALK)
            {
                Player player = PlayerMgr.GetMainPlayer();
                Character c = player.GetCharacter();
                if (c != null)
                {
                    // The main player's camera follows its character, offset 60 right and 120 up,
                    // on every talk tick.
                    player.camMgr.SetFocus(c.loc + new Vector2(
                        60f, -120f), -8f, 0.1f);
                }

                float prevFr = talkFrame;

                talkFrame += frameTime;

                // The dialog opens once, on the tick where talkFrame crosses 3; with no medic
                // found it never opens, and getting up starts right after 4.
                if (prevFr < 3f && talkFrame >= 3f && npcCharIdx > -1)
                {
                    player.dialog.Activate(CharMgr.character[npcCharIdx]);
                }

                if (talkFrame > 4f && !PlayerMgr.GetMainPlayer().dialog.active)
                {
                    bool doneRolling = true;
                    
                    for (int i = 0; i < PlayerMgr.player.Length; i++)
                    {
                        if (PlayerMgr.player[i].active)
                        {
                            Character character = PlayerMgr.player[i].GetCharacter();

                            // Player 0 starts getting up at once. A later player waits until
                            // player 0's "hurtliegetup" has passed key 5, or until player 0 is in
                            // neither lying animation.
                            if (character.anim.animName == "hurtlie")
                            {
                                bool doGetUp = true;
                                if (i > 0)
                                {
                                    doGetUp = false;
                                    Character player1Char = PlayerMgr.player[0].GetCharacter();
                                    if (player1Char.anim.animName == "hurtliegetup" && player1Char.anim.key > 5)
                                    {
                                        doGetUp = true;
                                    }
                                    else if (player1Char.anim.animName != "hurtliegetup" && player1Char.anim.animName != "hurtlie")
                                    {
                                        doGetUp = true;
                                    }
                                }

                                if (doGetUp)
                                {
                                    character.anim.SetAnim("hurtliegetup", false, true);
                                }
                                doneRolling = false;
                            }
                            else if (character.anim.animName == "hurtliegetup")
                            {
                                doneRolling = false;
                            }
                        }
                    }

                    // The intro ends only when no active player is still in "hurtlie" or
                    // "hurtliegetup"; menu screens 0 and 1 are re-enabled first.
                    if (doneRolling)
                    {
                        for (int i = 0; i < PlayerMgr.player.Length; i++)
                        {
                            if (PlayerMgr.player[i].active)
                            {
                                PlayerMgr.player[i].menu.GetLevelByScreen(1).Activate();
                                PlayerMgr.player[i].menu.GetLevelByScreen(0).Activate();
                            }
                        }
                        active = false;
                    }
                }
            }

            if (phase == PHASE_BOSS_FIGHT && GameSessionMgr.gameSession.mapMgr.arenas.active == -1)
            {
                for (int i = 0; i < PlayerMgr.player.Length; i++)
                {
                    if (PlayerMgr.player[i].active)
                    {
                        Character c = PlayerMgr.player[i].GetCharacter();
                        if (c.grabAnchor > -1)
                        {
                            CharMgr.character[c.grabAnchor].exists = false;
                            c.grabAnchor = -1;
                            c.anim.SetAnim("idle", false, true);
                            c.face = 0;
                        }
                        PlayerMgr.player[i].menu.GetLevelByScreen(1).Activate();
                        PlayerMgr.player[i].menu.GetLevelByScreen(0).Activate();
                    }
                }
                active = false;
            }
        }

        /// <summary>
        /// Adds one "salt6" and one "salt7" to each local player slot in use, skipping slots whose
        /// player is null.
        /// </summary>
        internal static void GiveBossGifts()
        {
            int nPlayer = 1;
            if (PlayerMgr.IsLocalCoopMode())
            {
                nPlayer = 2;
            }

            for (int i = 0; i < nPlayer; i++)
            {
                Player p = i == 0 ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalCoopPlayer();
                if (p != null)
                {
                    p.AddItem("salt6", 1, false);
                    p.AddItem("salt7", 1, false);
                }
            }
        }

        /// <summary>
        /// Throws player i off its mount after a fireball hit. The camera focus moves behind the
        /// rider, and camXmax takes this player's camera scroll X while it is still negative, so
        /// normally only the first pitch sets it.
        /// </summary>
        static void PitchRider(int i)
        {
            Character c = PlayerMgr.player[i].GetCharacter();
            if (c != null)
            {
                PlayerMgr.player[i].camMgr.SetFocus(c.loc + new Vector2(
                    -600f, -100f) + Rand.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f, -15f, 1f);
                if (camXmax < 0f)
                {
                    camXmax = PlayerMgr.player[i].camMgr.scroll.X;
                }
                // The mount lets go and plays "spilled"; the player is raised 200 units and
                // launched up and back with speed (-1050, -900). Clearing grabAnchor here is what
                // lets Update move on to PHASE_FIREBALLED.
                if (c.grabAnchor > -1)
                {
                    CharMgr.character[c.grabAnchor].grabSatellite = -1;
                    CharMgr.character[c.grabAnchor].anim.SetAnim("spilled", false, true);
                    CharMgr.character[c.grabAnchor].face = 0;
                    CharMgr.character[c.grabAnchor].ethereal = true;
                    c.grabAnchor = -1;
                    c.anim.SetAnim("boundpitch", false, true);
                    c.loc.Y -= 200f;
                    c.loc.X += 15f;
                    c.state = 1;
                    c.traj = new Vector2(-1050f, -900f);
                    c.ethereal = true;
                    // The guard in this slot is detached as well and thrown a little farther, at
                    // (-1250, -1100), 40 units behind the player.
                    if (mountGuardIdx[i] > -1)
                    {
                        Character m = CharMgr.character[mountGuardIdx[i]];
                        m.grabAnchor = -1;
                        m.anim.SetAnim("riderpitch", false, true);
                        m.loc.Y -= 200f;
                        m.loc.X -= 40f;
                        m.state = 1;
                        m.traj = new Vector2(-1250f, -1100f);
                        m.ethereal = true;
                    }
                }
            }
        }
    }
}
