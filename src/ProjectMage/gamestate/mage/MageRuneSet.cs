/*
 * Places and draws the ring of glowing runes at a mage character's chest. Update runs each tick
 * with a heartbeat phase and sets eight runes from the character's element, dying state and warp
 * state. Draw adds a chest glow and draws the runes. The element sets tint, size and the rune type
 * of the four outer runes, while inner runes 0–3 pulse with the heartbeat at staggered offsets.
 * Init must run once to look up the rune texture, and Draw draws no runes until an Update with a
 * visible character sets totalRunes.
 */
using Common;
using ProjectMage.particles.particles.magic;
using Common.gamestate;
using ProjectMage.texturesheet;
using ProjectMage.player;
using ProjectMage.character;

namespace ProjectMage.gamestate.mage
{
    public class MageRuneSet
    {
        /// <summary>
        /// Update sets all eight: four inner runes and four outer ones.
        /// </summary>
        public const int MAX_MAGE_RUNES = 8;

        public Mage mage;
        public MageRune[] mageRune;
        /// <summary>
        /// Set once by the static Init; shared by every rune set.
        /// </summary>
        public static int mageRuneTexIdx;
        public Vector2 loc;
        /// <summary>
        /// Chest offset relative to the character; Update and Draw add curChar.loc back, so the
        /// runes follow the character between physics-draw refreshes.
        /// </summary>
        public Vector2 drawLoc;
        /// <summary>
        /// How many runes Draw draws: 0 until the first Update that places runes, then 8.
        /// </summary>
        public int totalRunes;
        /// <summary>
        /// Rotation clock wrapped at 8π.
        /// </summary>
        public float frame;
        /// <summary>
        /// Multiplier on the glow radius in Draw; Update resets it to 1 each tick.
        /// </summary>
        public float glowScale;
        /// <summary>
        /// Fade-in clock that rises to at least 1 and scales the glow alpha in Draw.
        /// </summary>
        public float inFrame;
        
        public static void Init()
        {
            mageRuneTexIdx = Textures.GetTextureIdx("runes");
        }

        public MageRuneSet(Mage mage)
        {
            this.mage = mage;
            this.mageRune = new MageRune[MAX_MAGE_RUNES];
            for (int n = 0; n < this.mageRune.Length; n++)
            {
                this.mageRune[n] = new MageRune(this);
            }
        }

        public void Update(float frameTime, float heartbeat)
        {
            // Without a character nothing changes; the runes keep their last state.
            if (mage.charIdx < 0)
                return;

            if (inFrame < 1)
                inFrame += frameTime;

            frame += frameTime;
            // 16 · π/2 = 8π is a whole number of turns for the rotation rates frame, frame/2 and
            // frame/4, so the wrap causes no visible jump.
            if (frame > 16.0f * MathHelper.PiOver2)
                frame -= 16.0f * MathHelper.PiOver2;

            character.Character curChar = CharMgr.character[mage.charIdx];
            Bestiary.monsters.MonsterDef curMDef = Bestiary.monsters.MonsterCatalog.monsterDef[curChar.monsterIdx];

            Vector2 mt = curChar.draw.drawChest - curChar.loc;
            
            Vector2 newLoc = curChar.draw.drawChest;
            if ((loc - newLoc).LengthSquared() > 500.0f * 500.0f)
                loc = newLoc;
            else
                loc += (newLoc - loc) * frameTime * 5.0f;

            // loc ends as the chest offset from the character's location; drawLoc copies it only
            // on physics-draw frames.
            loc = mt;

            // Shadow monsters also accept the previous frame's physics-draw flag.
            if (curChar.draw.updatePhysicsDraw || (curMDef.gameMonster.shadow && curChar.draw.pUpdatePhysicsDraw))
            {
                drawLoc = loc;
            }

            Vector2 scale = new Vector2(1, 1);
            // The character's element picks the case below.
            int runeType = curMDef.gameMonster.GetElem(curChar);
            float r = 1, g = 1, b = 1, a = 1;
            // Defaults for an element with no case: white tint, scale 1, outer rune type 7 and
            // flicker (1.2, 0.85).
            int mainRuneType = 7;
            // Per-axis stretch applied only to the four outer runes.
            Vector2 flickerOffsets = new Vector2(1.2f, 0.85f);
            glowScale = 1;

            switch (runeType)
            {
                case Magic.ELEM_UNDEAD:
                    r = 0.55f; g = 0.38f; b = 0.2f;
                    break;
                case Magic.ELEM_SKY:
                    r = 0.7f; g = 0.55f; b = 0.55f;
                    mainRuneType = 8;
                    flickerOffsets = new Vector2(1.2f, 1.3f);
                    scale *= 0.95f;
                    break;
                case Magic.ELEM_BLOOD:
                    r = 1f; g = 0.8f; b = 0.6f;
                    break;
                case Magic.ELEM_NONE:
                    r = 0.65f; g = 0.65f; b = 0.7f;
                    mainRuneType = 8;
                    flickerOffsets = new Vector2(1.2f, 1.3f);
                    break;
                case Magic.ELEM_FORCE:
                    r = 0.4f; g = 0.5f; b = 0.4f;
                    scale *= 1.4f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case (int)PlayerFactions.BlueHeart:
                    r = 1f; g = 1f; b = 0.7f;
                    scale *= 0.9f;
                    mainRuneType = 8;
                    flickerOffsets = new Vector2(1.2f, 1.5f);
                    break;
                case Magic.ELEM_FUNGUS:
                    r = 0.5f; g = 1f; b = 0.5f;
                    mainRuneType = 8;
                    flickerOffsets = new Vector2(1.2f, 1.3f);
                    break;
                case Magic.ELEM_MECH:
                    r = 0.5f; g = 0.45f; b = 0.4f;
                    mainRuneType = 7;
                    flickerOffsets = new Vector2(1.2f, 0.9f);
                    break;
                case Magic.ELEM_FIRE:
                    r = 1f; g = 0f; b = 0.25f;
                    scale *= 1.05f;
                    flickerOffsets = new Vector2(1.1f, 1f);
                    break;
                case Magic.ELEM_DIVINE:
                    r = 0.4f; g = 0.4f; b = 0.4f;
                    scale *= 0.95f;
                    flickerOffsets = new Vector2(0.9f, 0.9f);
                    break;
                case Magic.ELEM_EARTH:
                    r = 0.2f; g = 0.35f; b = 0.5f;
                    scale *= 1.4f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_LIT:
                    r = 0.3f; g = 0.2f; b = 0.3f;
                    scale *= 0.9f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_MUMMY:
                    r = 0.3f; g = 0.2f; b = 0.1f;
                    scale *= 0.9f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_FLESH:
                    r = 0.18f; g = 0.2f; b = 0.19f;
                    scale *= 1.0f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_AIR:
                    r = 0.35f; g = 0.325f; b = 0.315f;
                    scale *= 1.2f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_BOOKS:
                    r = 0.35f; g = 0f; b = 0.15f;
                    scale *= 0.8f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_WATER:
                    r = 0.65f; g = 0.625f; b = 0.6f;
                    scale *= 0.8f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_DRAGON:
                    r = 0.1f; g = 1f; b = 0.1f;
                    scale *= 0.8f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.5f, 1.7f);
                    break;
                case Magic.ELEM_GHOST:
                    r = 0.3f; g = 0.3f; b = 0.3f;
                    scale *= 1.0f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.0f, 1.25f);
                    break;
                case Magic.ELEM_HAG:
                    r = 0.2f; g = 0.2f; b = 0.3f;
                    scale *= 1.0f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.0f, 1.25f);
                    break;
                case Magic.ELEM_ICE:
                    r = 0.6f; g = 0.55f; b = 0.45f;
                    scale *= 1.0f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.0f, 1.25f);
                    break;
                case Magic.ELEM_DARK:
                    r = 0.6f; g = 0.55f; b = 0.6f;
                    scale *= 0.8f;
                    mainRuneType = 9;
                    flickerOffsets = new Vector2(1.0f, 1.25f);
                    break;
                default:
                    break;
            }

            float lAlpha = 1;
            float dyingFrame = curChar.dyingFrame;
            
            // Fades by half per unit of dyingFrame past 1: 2 gives 0.5 and 3 gives 0, hiding the
            // runes.
            if (dyingFrame > 1)
                lAlpha -= (dyingFrame - 1) * (0.5f);

            // The warp fade multiplies here, while Draw subtracts it from the glow.
            if (curChar.warp.active)
                lAlpha *= 1 - curChar.warp.GetWarpAlpha();

            // At zero or below, no rune is set or updated this tick.
            if (lAlpha > 0)
            {
                a *= lAlpha;
                Vector2 outLoc = drawLoc + curChar.loc;

                // Inner runes use types 0, 1, 2 and 4 with heartbeat offsets 0.1, 0.05, 0.15 and
                // 0.2 so they pulse in turn; rune 1 holds still, rune 2 turns backward at full
                // rate, rune 3 is 2.5 times larger and turns backward at quarter rate.
                this.mageRune[0].Set(outLoc, 0, scale * (1 + 0.2f * GetHeartbeatAlpha(heartbeat + 0.1f)), this.frame / 2, r, g, b, a);
                this.mageRune[1].Set(outLoc, 1, scale * (1 + 0.2f * GetHeartbeatAlpha(heartbeat + 0.05f)), 0, r, g, b, a);
                this.mageRune[2].Set(outLoc, 2, scale * (1 + 0.2f * GetHeartbeatAlpha(heartbeat + 0.15f)), -1 * this.frame , r, g, b, a);
                this.mageRune[3].Set(outLoc, 4, scale * (1 + 0.2f * GetHeartbeatAlpha(heartbeat + 0.2f)) * 2.5f, this.frame /-4, r, g, b, a);
                // Outer runes share the element's rune type, sit π/2 apart, turn at quarter rate,
                // stretch by flickerOffsets and draw at 30% alpha.
                for (int n = 4; n < 8; n++)
                {
                    this.mageRune[n].Set(outLoc, mainRuneType, scale * flickerOffsets * (1 + 0.2f * GetHeartbeatAlpha(heartbeat)), this.frame /4 + n * MathHelper.PiOver2, r, g, b, a * 0.3f);
                }

                this.totalRunes = 8;

                for (int n = 0; n < this.mageRune.Length; n++)
                {
                    this.mageRune[n].Update(frameTime);
                }
            }
        }

        /// <summary>
        /// Turns the fractional heartbeat phase into a double pulse from 0 to 0.16: up to 0.16 by
        /// 0.16, down to 0 by 0.32, up again by 0.48, then down at a third of the slope to 0 by
        /// 0.96. Example: 2.25 gives 0.25, so 0.07, and a rune scale of 1.014.
        /// </summary>
        public float GetHeartbeatAlpha(float heartbeat)
        {
            // Keeps only the fractional part of the phase.
            heartbeat -= (int)heartbeat;
            float alpha = 0;

            if (heartbeat < 8 * 0.02f)
            {
                alpha = heartbeat;
            }
            else if (heartbeat < 8 * 0.04f)
            {
                alpha = 8 * 0.04f - heartbeat;
            }
            else if (heartbeat < 8 * 0.06f)
            {
                alpha = heartbeat - 8 * 0.04f;
            }
            else if (heartbeat < 8 * 0.12f)
            {
                alpha = (8 * 0.12f - heartbeat) / 3f;
            }
            return alpha;
        }

        public void Draw()
        {
            if (mage.charIdx >= 0)
            {
                character.Character curChar = CharMgr.character[mage.charIdx];
                Vector2 outLoc = drawLoc + curChar.loc;

                // Warp and dying fades are subtracted, then inFrame scales and 0.35 caps the glow.
                // Example: no warp, not dying, inFrame 0.5 gives 0.175.
                float wAlpha = 1;

                if (curChar.warp.active)
                    wAlpha -= curChar.warp.GetWarpAlpha();

                float dyingFrame = curChar.dyingFrame;

                if (dyingFrame > 1)
                    wAlpha -= (dyingFrame - 1) * (0.5f);

                if (inFrame < 1)
                    wAlpha *= inFrame;

                wAlpha *= 0.35f;

                // The glow goes on layer 0 at the chest's screen position, with radius 10 times
                // glowScale times the first canned depth.
                if(wAlpha > 0)
                    GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, ScrollManager.GetScreenLoc(outLoc), wAlpha, wAlpha, wAlpha, 10.0f * glowScale * ScrollManager.cannedDepth[0]);
            }

            // This loop runs even without a character and draws the runes as the last Update left
            // them.
            for (int n = 0; n < this.totalRunes; n++)
            {
                this.mageRune[n].Draw();
            }
        }
    }
}
