/*
 * Shows feedback over the player's character for consumable resupply, in one of three modes chosen
 * by Activate(int). In MODE_RESUPPLY the bar follows how far the "resupply" animation has run
 * toward its first keyframe carrying script command 119, and the level closes when that animation
 * stops or B is released. MODE_FULL shows a green icon until accumulated frameTime passes 1.
 * MODE_NO_MATS shakes a red icon and the missing source items, then closes after frameTime passes
 * 2. frame holds the progress or elapsed time shared by Update and Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Bestiary.monsters;
using Cyrira.character.def;
using ProjectMage.character;
using ProjectMage.gamestate;
using LootHero.loot;
using Chronicler.missions;
using ProjectMage.player.menu.levels;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.character.def;

namespace ProjectMage.player.menu.levels {
    public class LevelReplenish : LevelBase {
        /// <summary>
        /// One of the MODE_ constants, read by Update and Draw on every frame.
        /// </summary>
        public int mode;

        public const int MODE_RESUPPLY = 0;
        public const int MODE_FULL = 1;
        public const int MODE_NO_MATS = 2;

        /// <summary>
        /// The PlayerMenu screen this level is registered under.
        /// </summary>
        public const int instanceScreenId = PlayerMenu.SCREEN_LEVEL_REPLENISH;
        /// <summary>
        /// CanReplenishConsumables' answer when nothing stands in the way of a resupply.
        /// </summary>
        public const int REPLENISH_NONE = MODE_RESUPPLY;

        private float frame;

        /// <summary>
        /// Missing-material entries, filled only in MODE_NO_MATS and drawn by Draw.
        /// </summary>
        private List<Resupply> resupply;

        public LevelReplenish(string strScreen, Player player) {
            resupply = new List<Resupply>();

            Init(strScreen, player);
        }

        /// <summary>
        /// frame is reset before the base Activate, and the lists are rebuilt after it, so each
        /// activation starts from zero with no entries left from an earlier one.
        /// </summary>
        public void Activate(int mode) {
            this.mode = mode;

            frame = 0;

            Activate();

            // cancelDraw is cleared only for the resupply mode and set for the other two.
            if (mode == MODE_RESUPPLY) {
                cancelDraw = false;
            } else {
                cancelDraw = true;
            }

            resupply.Clear();

            if (mode == MODE_RESUPPLY) {
                if (numbers == null) {
                    numbers = new List<int>();
                }
                numbers.Clear();
                // Resupply mode fills the inherited numbers list from the equipment instead of the
                // resupply list.
                player.equipment.PopulateReplenishConsumableList(numbers);
            } else if (mode == MODE_NO_MATS) {
                player.equipment.PopulateReplenishConsumableFailList(resupply);
            }
        }

        /// <summary>
        /// Returns elapsed time over total time, where both run only up to and including the first
        /// keyframe with script command 119. Example: durations 0.2, 0.3 and 0.5 with 119 on the
        /// second give a total of 0.5. At key 1 with frame 0.1, current is 0.2 + 0.1, so the result
        /// is 0.6. Past that keyframe the ratio exceeds 1, which Update clamps.
        /// </summary>
        private float GetResupplyProg(Character character) {
            // A negative monster index has no animation definition to measure, so progress is 0.
            if (character.monsterIdx < 0) {
                return 0;
            }

            MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
            CharDef charDef = CharDefMgr.charDefList[monsterDef.gameMonster.defIdx];
            Animation animation = charDef.animation[character.anim.anim];

            bool resuppliedSet = false;

            float totalTime = 0;
            float currentTime = 0;
            for (int i = 0; i < animation.keyFrame.Count; i++) {
                Cyrira.character.def.KeyFrame keyFrame = animation.keyFrame[i];
                totalTime += keyFrame.duration;

                if (character.anim.key > i) {
                    currentTime += keyFrame.duration;
                } else if (character.anim.key == i) {
                    currentTime += character.anim.frame;
                }

                for (int j = 0; j < keyFrame.scriptCommand.Count; j++) {
                    if (keyFrame.scriptCommand[j].command == 119) {
                        resuppliedSet = true;
                        break;
                    }
                }

                if (resuppliedSet) {
                    break;
                }
            }

            // Guards the division when the counted keyframes have zero total length.
            if (totalTime == 0) {
                return 0;
            }

            return currentTime / totalTime;
        }

        /// <summary>
        /// One generator shared by all instances, used for the shake offsets.
        /// </summary>
        private static Rand Rand = new Rand();

        public override void Update(Character character, float frameTime) {
            if (bars == null) {
                bars = new List<Bar>();
            }
            if (bars.Count < 1 ) {
                bars.Add(new Bar(0, 0, 1));
            }
            // The bar takes frame before this update changes it, so it lags by one update.
            bars[0] = new Bar(frame, frame, 1);

            if (mode == MODE_RESUPPLY) {
                if (player == null) {
                    Deactivate();
                } else {
                    // Deactivate does not return from this method; for a non-null character, frame
                    // is still recomputed below.
                    if (character != null && (character.anim.animName != "resupply" || !character.keys.keyHoldB)) {
                        Deactivate();
                    }

                    if (character == null) {
                        Deactivate();
                    } else {
                        frame = GetResupplyProg(character);

                        if (frame > 1) {
                            frame = 1;
                        }
                    }
                }
            } else {
                // Outside resupply mode, frame just accumulates frameTime: MODE_FULL ends once it
                // passes 1, and MODE_NO_MATS once it passes 2.
                frame += frameTime;

                if (mode == MODE_FULL && frame > 1) {
                    Deactivate();
                }

                if (frame > 2) {
                    Deactivate();
                }
            }

            base.Update(character, frameTime);
        }

        public override void Draw() {
            Vector2 screenSize = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);
            // UI sizes are authored for a 1080-pixel-high screen and scaled by the viewport
            // height.
            float screenScale = screenSize.Y / 1080;

            Vector2 pos = Common.ScrollManager.GetScreenLoc(player.GetCharacter().loc, 0);
            // Maps the scroll manager's screen coordinates onto the actual viewport size.
            pos.X = pos.X * screenSize.X / Common.ScrollManager.screenSize.X;
            pos.Y = pos.Y * screenSize.Y / Common.ScrollManager.screenSize.Y;

            if (mode != MODE_RESUPPLY) {
                // Gives 2 at frame 0 and falls to 0 at frame 1; the float Color constructor clamps
                // values above 1 to full opacity.
                float fade = (1 - frame) * 2;


                if (mode == MODE_NO_MATS) {
                    // During the first 0.25 of frame, the icon shakes by up to 5 scaled pixels on
                    // each axis.
                    if (frame < 0.25f) {
                        pos += Rand.GetRandomVec2(-1, 1, -1, 1) * 5 * screenScale;
                    }

                    // The two-second mode uses (2 - frame) * 2 instead, so alpha reaches 0 only at
                    // frame 2.
                    fade = (2 - frame) * 2;

                    if (resupply.Count > 0) {
                        int idx = 14;

                        float spacing = 50;
                        // The total width centres the row: a red icon, a divider 28 units right of
                        // it, then the items 40 units apart. Example: three entries give offset
                        // 130, so the icon sits at -65, the divider at -37 and the items at -15,
                        // 25 and 65.
                        float offset = spacing + (resupply.Count - 1) * spacing * 0.8f;

                        SpriteTools.sprite.Draw(UIRender.interfaceTex, pos + new Vector2(offset * -0.5f, 36) * screenScale, UIRender.GetIconRect(idx), new Color(1, 0, 0, fade), 0, new Vector2(64, 64), screenScale * 0.35f * new Vector2(1, 1), SpriteEffects.None, 0);
                        SpriteTools.sprite.Draw(Game1.nullTex, pos + new Vector2(offset * -0.5f + 28, 36) * screenScale, new Rectangle(0, 0, 1, 1), new Color(1, 0, 0, fade), 0, new Vector2(0.5f, 0.5f), screenScale * new Vector2(2, 32), SpriteEffects.None, 0);
                        for (int i = 0; i < resupply.Count; i++) {
                            UIRender.DrawLootDef(LootCatalog.lootDef[resupply[i].sourceDefIdx], -1, -1, pos + new Vector2(offset * -0.5f + spacing + i * spacing * 0.8f, 36) * screenScale, 1, fade, 0.4f * screenScale, true);
                        }
                    }
                } else {
                    // Only MODE_FULL reaches this branch; clearing r and b leaves a green tint.
                    alpha = 0;

                    int idx = 14;

                    float r = 1;
                    float g = 1;
                    float b = 1;

                    switch (mode) {
                        case MODE_FULL:
                            r = 0;
                            b = 0;
                            break;
                        case MODE_NO_MATS:
                            idx = 18;
                            g = 0;
                            b = 0;

                            if (frame < 0.25f) {
                                pos += Rand.GetRandomVec2(-1, 1, -1, 1) * 5 * screenScale;
                            }
                            break;
                    }

                    SpriteTools.sprite.Draw(UIRender.interfaceTex, pos + new Vector2(0, screenScale * 36), UIRender.GetIconRect(idx), new Color(r, g, b, fade), 0, new Vector2(64, 64), screenScale * 0.35f * new Vector2(1, 1), SpriteEffects.None, 0);
                }
            }

            base.Draw();
        }

        /// <summary>
        /// One source-to-destination pairing. Draw puts the source with its count and total on the
        /// left, the destination with its count on the right, and a pointer between them while
        /// resupplying.
        /// </summary>
        public struct Resupply {
            public int sourceDefIdx;
            public int sourceCount;
            public int sourceTotal;
            public int destDefIdx;
            public int destCount;

            public Resupply(int sourceDefIdx, int sourceCount, int sourceTotal, int destDefIdx, int destCount) {
                this.sourceDefIdx = sourceDefIdx;
                this.sourceCount = sourceCount;
                this.sourceTotal = sourceTotal;
                this.destDefIdx = destDefIdx;
                this.destCount = destCount;
            }

            public void Draw(Vector2 loc, float scale, float alpha, bool resupplying) {
                float offset = 42;
                // sourceDefIdx and destDefIdx index LootCatalog.lootDef directly, so each must be
                // a valid index there.
                UIRender.DrawLootDef(LootCatalog.lootDef[sourceDefIdx], sourceCount, sourceTotal, loc + new Vector2(-offset, 0) * scale, 1, alpha, scale * 0.45f, false);
                UIRender.DrawLootDef(LootCatalog.lootDef[destDefIdx], destCount, -1, loc + new Vector2(offset, 0) * scale, 1, alpha, scale * 0.45f, true);

                if (resupplying) {
                    UIRender.DrawPointer(loc, alpha, 0, scale * 0.25f, UIRender.interfaceTex);
                }
            }
        }
    }
}
