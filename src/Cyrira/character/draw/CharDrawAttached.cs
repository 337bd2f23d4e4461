/*
 * Animates and draws the face parts of one character, player or monster, from sub-flags attached
 * to a texture sheet cell. Update is called with the elapsed frame time. It counts down timers for
 * eye glances, blinks, wide, closed and clenched eyes and the current mouth animation, and starts
 * a new random talking cycle while the owning CharDraw reports a positive talkFrame. SetMouth and
 * EyeClench force an expression by setting those same timers, and ResetEyes clears the eye timers.
 * DrawFace reads the timers and chosen shapes to pick which "Face" sub-flag sprites to draw for a
 * cell. It tints pupils, eyebrows and beard from the character's cosmetic slots, and draws a beard
 * piece matched to each mouth sprite it draws.
 */
using System;
using System.Linq;
using Common;
using Bestiary.cosmetics;
using LootHero.loot;
using Bestiary.monsters;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using ProjectMage.player;
using ProjectMage.texturesheet;
using ProjectMage.Monsters;
using Cyrira.character.def;
using Cyrira.character.draw;

namespace Cyrira.character.draw
{
    /// <summary>
    /// One instance belongs to the CharDraw passed to the constructor; every timer field below is
    /// counted down by Update in the units of its frameTime argument.
    /// </summary>
    public class CharDrawAttached
    {
        /// <summary>
        /// Static, so every instance draws from one shared Rand.
        /// </summary>
        static Rand Rand = new Rand();
        /// <summary>
        /// Time left before the pupils move; eyePos 0 draws "Pupils Mid", 1 "Pupils Left" and 2
        /// "Pupils Right".
        /// </summary>
        float eyeFrame = 0;
        int eyePos = 0;
        /// <summary>
        /// Countdown to the next blink. The blink plays over its last 0.15: Eyelids Mid from 0.15
        /// to 0.1, Eyelids Closed from 0.1 to 0.05, Mid again below 0.05, with Rest lids hidden
        /// throughout.
        /// </summary>
        float blinkFrame = 0;
        float eyesWideFrame = 0;
        float eyesClosedFrame = 0;
        float eyesClenchFrame = 0;
        /// <summary>
        /// mouth holds a MOUTH_ value that DrawFace matches against the "Mouth" sprite names;
        /// mouthFrame is the time left in the current mouth timeline.
        /// </summary>
        int mouth = 0;
        float mouthFrame = 0;
        const int EYEBROWS_DOWN = 0;
        const int EYEBROWS_MID = 1;
        const int EYEBROWS_RAISED = 2;
        const int MOUTH_FLAT = 0;
        const int MOUTH_OVAL = 1;
        const int MOUTH_WIDE = 2;
        const int MOUTH_SMILE = 3;
        const int MOUTH_YELL = 4;
        const int MOUTH_SMALL = 5;
        const int MOUTH_GRIN = 6;
        /// <summary>
        /// Selects which branch of Update's mouth switch runs; TALK1 to TALK5 are chosen at random
        /// while talking, and the others come through SetMouth.
        /// </summary>
        int mouthMode = 0;
        public const int MOUTHMODE_FLAT = 0;
        public const int MOUTHMODE_SAY = 1;
        public const int MOUTHMODE_SMILE = 2;
        public const int MOUTHMODE_OVAL = 3;
        public const int MOUTHMODE_YELL = 4;
        public const int MOUTHMODE_TALK1 = 5;
        public const int MOUTHMODE_TALK2 = 6;
        public const int MOUTHMODE_TALK3 = 7;
        public const int MOUTHMODE_TALK4 = 8;
        public const int MOUTHMODE_TALK5 = 9;
        public const int MOUTHMODE_ATTACK = 10;
        public const int MOUTHMODE_DIE = 11;
        /// <summary>
        /// Set at the start of each talk cycle to a random tilt plus dialogAngle, and cleared or
        /// held at dialogAngle once talking stops.
        /// </summary>
        public float mouthAngle = 0;
        const int MOUTHSHAPE_NORMAL = 0;
        const int MOUTHSHAPE_SMALL = 1;
        const int MOUTHSHAPE_TALL = 2;
        const int MOUTHSHAPE_WIDE = 3;
        const int MOUTHSHAPE_MEDIUM = 4;
        int mouthShape = 0;
        public float dialogAngle = 0;
        /// <summary>
        /// While positive after talking ends, Update keeps mouthAngle at dialogAngle and counts
        /// this down.
        /// </summary>
        public float dialogActiveFrame = 0;
        CharDraw charDraw = null;
        int eyebrows = 0;
        /// <summary>
        /// Refreshed only when a mouth timeline has run out, so it can trail charDraw.talkFrame by
        /// up to one 0.5 talk cycle.
        /// </summary>
        public bool talking = false;

        public CharDrawAttached(CharDraw charDraw)
        {
            this.charDraw = charDraw;
        }

        /// <summary>
        /// Only ATTACK, YELL, SMILE and DIE get a duration here. Any other mode keeps the current
        /// mouthFrame, so it shows only while mouthFrame is still positive; otherwise the next
        /// Update either stays flat or replaces the mode with a random talk mode.
        /// </summary>
        public void SetMouth(int mode)
        {
            mouthMode = mode;

            switch (mouthMode)
            {
                case MOUTHMODE_ATTACK:
                    mouthFrame = 0.36f;
                    break;
                case MOUTHMODE_YELL:
                    mouthFrame = 0.5f;
                    break;
                case MOUTHMODE_SMILE:
                    mouthFrame = 0.4f;
                    break;
                case MOUTHMODE_DIE:
                    // DIE runs four times as long as a yell, and Update holds the yell shape for
                    // all but its first and last 0.1.
                    mouthFrame = 2f;
                    break;
            }
        }

        /// <summary>
        /// Drives a scripted blink in Update, where the clench timer overwrites blinkFrame each
        /// frame until it runs out.
        /// </summary>
        public void EyeClench()
        {
            eyesClenchFrame = 0.8f;
        }

        /// <summary>
        /// Only the wide, closed and clench timers are cleared; blinkFrame keeps the value a clench
        /// last wrote and plays out from there as an ordinary blink.
        /// </summary>
        public void ResetEyes()
        {
            eyesWideFrame = 0f;
            eyesClosedFrame = 0f;
            eyesClenchFrame = 0f;
        }

        /// <summary>
        /// Values for DrawFace's earDraw: NONE leaves the part choice alone, ONLY_EARS drops every
        /// part but "Ears", NO_EARS drops "Ears".
        /// </summary>
        public const int EAR_DRAW_NONE = 0;
        public const int EAR_DRAW_ONLY_EARS = 1;
        public const int EAR_DRAW_NO_EARS = 2;

        /// <summary>
        /// Expected once per frame before DrawFace. Eye glance, blink, expression timers, mouth
        /// timeline and head tilt are updated in that order, and the clench step must follow the
        /// blink reschedule so it can override it.
        /// </summary>
        public void Update(float frameTime)
        {
            // Update Eye Movement
            eyeFrame -= frameTime;
            // A glance lasts 0.5 to 1, then the pupils return to mid for 1 to 5 before the next
            // glance.
            if (eyeFrame <= 0f)
            {
                if (eyePos == 0)
                {
                    eyePos = Rand.GetRandomInt(1, 3);
                    eyeFrame = Rand.GetRandomFloat(0.5f, 1f);
                }
                else
                {
                    eyePos = 0;
                    eyeFrame = Rand.GetRandomFloat(1f, 5f);
                }
            }

            // Update Blink
            blinkFrame -= frameTime;
            if (blinkFrame <= 0f)
            {
                // Adding rather than assigning keeps the overshoot; for example blinkFrame -0.01
                // plus a draw of 3.0 gives 2.99.
                blinkFrame += Rand.GetRandomFloat(1f, 20f);
            }
            // DrawFace only tests these timers for being above zero, so they may end slightly
            // negative without effect.
            if (eyesWideFrame > 0f)
            {
                eyesWideFrame -= frameTime;
            }
            if (eyesClosedFrame > 0f)
            {
                eyesClosedFrame -= frameTime;
            }
            // Trace from EyeClench's 0.8 with frames of 0.02. At 0.78 blinkFrame becomes 0.13 (mid
            // lids). From 0.75 down to 0.1 it is pinned at 0.1 (closed). After that it follows the
            // clench timer, giving closed down to 0.05, then mid, then open.
            if (eyesClenchFrame > 0f)
            {
                eyesClenchFrame -= frameTime;
                if (eyesClenchFrame > 0.75f)
                    blinkFrame = eyesClenchFrame - 0.65f;
                else if (eyesClenchFrame > 0.1f)
                    blinkFrame = 0.1f;
                else
                    blinkFrame = eyesClenchFrame;
            }

            // Thresholds are remaining time, so each chain reads top to bottom as the animation
            // plays.
            if (mouthFrame > 0)
            {
                mouthFrame -= frameTime;
                // Although flat is set here, the switch below still runs on this call with the
                // negative frame, so the last branch of the mode wins. For example TALK4 ends on
                // MOUTH_SMALL until the next Update takes the else branch.
                if (mouthFrame < 0)
                    mouth = MOUTH_FLAT;

                switch (mouthMode)
                {
                    case MOUTHMODE_FLAT:
                        if (mouthFrame > 0.1f)
                            mouth = MOUTHMODE_FLAT;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    case MOUTHMODE_SAY:
                        if (mouthFrame > 0.1f)
                            mouth = MOUTHMODE_SAY;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    case MOUTHMODE_OVAL:
                        if (mouthFrame > 0.1f)
                            mouth = MOUTHMODE_OVAL;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    // From SetMouth's 0.5: wide for the first 0.1, yell from 0.4 down to 0.1, wide
                    // for the last 0.1.
                    case MOUTHMODE_YELL:
                        mouth = MOUTH_YELL;
                        mouthShape = MOUTHSHAPE_NORMAL;
                        if (mouthFrame > 0.4f || mouthFrame < 0.1f)
                            mouth = MOUTH_WIDE;
                        break;
                    // From SetMouth's 2: wide for the first 0.1, yell until 0.1 remains, then
                    // wide.
                    case MOUTHMODE_DIE:
                        mouth = MOUTH_YELL;
                        mouthShape = MOUTHSHAPE_NORMAL;
                        if (mouthFrame > 1.9f || mouthFrame < 0.1f)
                            mouth = MOUTH_WIDE;
                        break;
                    // From a talk cycle's 0.5: small until 0.45, yell until 0.25, small until 0.2,
                    // oval until 0.05, then flat.
                    case MOUTHMODE_TALK1:
                        if (mouthFrame > 0.45f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.25f)
                            mouth = MOUTH_YELL;
                        else if (mouthFrame > 0.2f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_OVAL;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    // Same 0.5 cycle as TALK1 but with flat gaps from 0.35 to 0.3 and 0.2 to 0.15,
                    // giving two openings.
                    case MOUTHMODE_TALK2:
                        if (mouthFrame > 0.45f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.35f)
                            mouth = MOUTH_WIDE;
                        else if (mouthFrame > 0.3)
                            mouth = MOUTH_FLAT;
                        else if (mouthFrame > 0.2f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.15f)
                            mouth = MOUTH_FLAT;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_OVAL;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    case MOUTHMODE_TALK3:
                        if (mouthFrame > 0.45f)
                            mouth = MOUTH_FLAT;
                        else if (mouthFrame > 0.25f)
                            mouth = MOUTH_OVAL;
                        else if (mouthFrame > 0.2f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_WIDE;
                        else
                            mouth = MOUTH_FLAT;
                        break;
                    // Unlike TALK1 to TALK3, TALK4 and TALK5 finish on MOUTH_SMALL rather than
                    // flat.
                    case MOUTHMODE_TALK4:
                        if (mouthFrame > 0.45f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.25f)
                            mouth = MOUTH_WIDE;
                        else if (mouthFrame > 0.2f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_OVAL;
                        else
                            mouth = MOUTH_SMALL;
                        break;
                    case MOUTHMODE_TALK5:
                        if (mouthFrame > 0.45f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.25f)
                            mouth = MOUTH_OVAL;
                        else if (mouthFrame > 0.2f)
                            mouth = MOUTH_SMALL;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_WIDE;
                        else
                            mouth = MOUTH_SMALL;
                        break;
                    // From SetMouth's 0.4: grin until 0.35, smile until 0.05, grin at the end.
                    case MOUTHMODE_SMILE:
                        if (mouthFrame > 0.35f)
                            mouth = MOUTH_GRIN;
                        else if (mouthFrame > 0.05f)
                            mouth = MOUTH_SMILE;
                        else
                            mouth = MOUTH_GRIN;
                        break;
                    // From SetMouth's 0.36: wide for the first 0.06, yell from 0.3 down to 0.06,
                    // then wide.
                    case MOUTHMODE_ATTACK:
                        mouth = MOUTH_YELL;
                        mouthShape = MOUTHSHAPE_NORMAL;
                        if (mouthFrame > 0.3f || mouthFrame < 0.06f)
                            mouth = MOUTH_WIDE;
                        break;
                }

                // Try and help with mouth size
                if (mouth == MOUTH_YELL && mouthShape != MOUTHSHAPE_NORMAL)
                    mouth = MOUTH_WIDE;
            }
            else
            {
                // Open Mouth =================================================================
                mouth = MOUTH_FLAT;
                mouthShape = MOUTHSHAPE_NORMAL;
                // The only place talking is updated.
                talking = charDraw.talkFrame > 0f;
                if (talking)
                {
                    // 0.5 matches the top thresholds of the TALK branches; when it runs out this
                    // branch runs again and picks a fresh mode while talkFrame stays positive.
                    mouthFrame = 0.5f;
                    // The mode is drawn by Rand.GetRandomInt between MOUTHMODE_TALK1 and
                    // MOUTHMODE_ATTACK.
                    mouthMode = Rand.GetRandomInt(MOUTHMODE_TALK1, MOUTHMODE_ATTACK);

                    // Facing 1 negates the random tilt. For example a draw of 0.1 with dialogAngle
                    // 0.2 gives 0.3, or 0.1 when face is 1.
                    mouthAngle = Rand.GetRandomFloat(0.05f, 0.25f) * (charDraw.character.face == 1 ? -1f : 1f) + dialogAngle;
                    // Raised on every new tilt so CharDraw knows the drawing changed.
                    charDraw.updatePhysicsDraw = true;

                    // Occasionally widens the eyes for 0.3 to 0.5, which hides the Rest and Mid
                    // eyelids in DrawFace.
                    if (Rand.CoinToss(0.2f))
                        eyesWideFrame = Rand.GetRandomFloat(0.3f, 0.5f);
                }
            }

            // Update head rotation.
            if (charDraw.talkFrame <= 0f && mouthAngle != 0f)
            {
                // The block runs only while mouthAngle is nonzero. With a zero dialogAngle,
                // mouthAngle becomes 0 here and dialogActiveFrame stops counting down after this
                // single step.
                mouthAngle = 0f;
                if (dialogActiveFrame > 0f)
                {
                    mouthAngle = dialogAngle;
                    dialogActiveFrame -= frameTime;
                }
            }
        }

        internal float AdjustFaceRotation(CharDef cDef, XTexture xTex, int pIdx, float rotation)
        {
            if (pIdx >= xTex.cell.Length || pIdx < 0) return rotation;

            var xCell = xTex.cell[pIdx];

            return rotation;
        }

        /// <summary>
        /// A null player means a monster, whose cosmetic value is looked up with no stats. A player
        /// uses the cosmetic and stats of the save entry at playerSaveIdx when that is above -1,
        /// else its own.
        /// </summary>
        public Color GetColor(int cosmeticIdx, Player p, GameMonster gameMonster)
        {
            if (p == null)
                return ColorCatalog.GetColor(gameMonster.cosmetic[cosmeticIdx], null);

            if (charDraw.character.playerSaveIdx > -1)
                return ColorCatalog.GetColor(p.playerSaveList.playerSave[charDraw.character.playerSaveIdx].cosmetic[cosmeticIdx], p.playerSaveList.playerSave[charDraw.character.playerSaveIdx].stats);
            else
                return ColorCatalog.GetColor(p.cosmetic[cosmeticIdx], p.stats);
        }

        /// <summary>
        /// Same source choice as GetColor but returns the raw cosmetic value. DrawFace uses slot 2
        /// as an EyeCatalog index.
        /// </summary>
        public int GetColorIdx(int cosmeticIdx, Player p, GameMonster gameMonster)
        {
            if (p == null)
                return gameMonster.cosmetic[cosmeticIdx];

            if (charDraw.character.playerSaveIdx > -1)
                return p.playerSaveList.playerSave[charDraw.character.playerSaveIdx].cosmetic[cosmeticIdx];
            else
                return p.cosmetic[cosmeticIdx];
        }

        /// <summary>
        /// pIdx is the cell of xTex whose sub-flags are scanned. flip false draws mirrored, alpha
        /// sets the white tint, helmDef may be null, and earDraw takes the EAR_DRAW_ values.
        /// </summary>
        internal void DrawFace(CharDef cDef, XTexture xTex, int pIdx, Vector2 location, float rotation, bool flip, Vector2 scaling, CharClothesMap charClothesMap, float alpha, LootDef helmDef, int earDraw)
        {
            Player player = charDraw.character.playerIdx > -1 ? PlayerMgr.player[charDraw.character.playerIdx] : null;
            // monsterIdx is indexed for players too, so it must be a valid index into
            // MonsterCatalog.monsterDef.
            GameMonster gameMonster = MonsterCatalog.monsterDef[charDraw.character.monsterIdx].gameMonster;

            // An out-of-range cell index draws nothing.
            if (pIdx >= xTex.cell.Length || pIdx < 0) return;
            var xCell = xTex.cell[pIdx];

            foreach (var xtxFlag in xCell.subFlags)
            {
                var flagDesFlag = SubFlagDefCatalog.flagDefs[xtxFlag.flagDefIdx];

                // Only sub-flags defined under the "Face" flag definition are drawn; each one's
                // part name comes from itemList[index0][0].
                if (flagDesFlag.name != "Face")
                    continue;

                bool canDraw = false;
                bool isPupil = false;
                bool isEyebrowsColor = false;
                // Parts other than pupils and eyebrows keep this white tint with the caller's
                // alpha.
                var color = new Color(1f, 1f, 1f, alpha);
                // recScale stays (1,1) for face parts, so the divisions below and the beard easing
                // leave values unchanged.
                var recScale = new Vector2(1f, 1f);

                switch (flagDesFlag.itemList[xtxFlag.index0][0])
                {
                    case "Ears":
                        // Don't draw ears if a cloth that covers hair is equipped
                        if (helmDef != null && (helmDef.HasFlag(0) || helmDef.HasFlag(3)))
                            break;
                        canDraw = true;
                        break;
                    case "Eye Whites":
                        canDraw = true;
                        break;
                    case "Nose":
                        canDraw = true;
                        break;
                    // Each eyebrow sprite is drawn only when it matches the eyebrows state; all
                    // three are tinted from cosmetic slot 7.
                    case "Eyebrows Down":
                        if (eyebrows != EYEBROWS_DOWN) break;
                        canDraw = true;
                        isEyebrowsColor = true;
                        break;
                    case "Eyebrows Mid":
                        if (eyebrows != EYEBROWS_MID) break;
                        canDraw = true;
                        isEyebrowsColor = true;
                        break;
                    case "Eyebrows Raised":
                        if (eyebrows != EYEBROWS_RAISED) break;
                        canDraw = true;
                        isEyebrowsColor = true;
                        break;
                    // eyePos lets exactly one pupil sprite through when its value is 0, 1 or 2.
                    case "Pupils Left":
                        if (eyePos != 1) break;
                        canDraw = true;
                        isPupil = true;
                        break;
                    case "Pupils Mid":
                        if (eyePos != 0) break;
                        canDraw = true;
                        isPupil = true;
                        break;
                    case "Pupils Right":
                        if (eyePos != 2) break;
                        canDraw = true;
                        isPupil = true;
                        break;
                    // Rest lids disappear for the blink window (blinkFrame between 0 and 0.15) and
                    // while wide or closed timers run.
                    case "Eyelids Rest":
                        if ((blinkFrame > 0f && blinkFrame < 0.15f) || eyesWideFrame > 0f || eyesClosedFrame > 0f)
                            break;
                        canDraw = true;
                        break;
                    // Mid lids are drawn when blinkFrame is below 0.15 but outside 0.05 to 0.1,
                    // and neither wide nor closed timers run; for example at 0.12 or 0.03.
                    case "Eyelids Mid":
                        if (blinkFrame >= 0.15f || eyesClosedFrame > 0f || eyesWideFrame > 0f ||
                            (!(blinkFrame < 0.05f) && !(blinkFrame > 0.1f)))
                            break;
                        canDraw = true;
                        break;
                    // Closed lids are drawn for blinkFrame from 0.05 to 0.1, or whenever
                    // eyesClosedFrame is positive; the wide timer does not hide them.
                    case "Eyelids Closed":

                        if (blinkFrame < 0.15f)
                        {
                            canDraw = true;
                            if (blinkFrame < 0.05f || blinkFrame > 0.1f)
                                canDraw = false;
                        }

                        if (eyesClosedFrame > 0f)
                            canDraw = true;
                        break;
                    // All mouth sprites share this case, and only the one whose name matches the
                    // current mouth value is drawn.
                    case "Mouth Closed":
                    case "Mouth Small":
                    case "Mouth Oval":
                    case "Mouth Wide":
                    case "Mouth Yell":
                    case "Mouth Grin":
                    case "Mouth Smile":
                        switch (mouth)
                        {
                            case MOUTH_FLAT:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Closed")
                                    canDraw = true;
                                break;
                            case MOUTH_OVAL:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Oval")
                                    canDraw = true;
                                break;
                            case MOUTH_SMALL:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Small")
                                    canDraw = true;
                                break;
                            case MOUTH_WIDE:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Wide")
                                    canDraw = true;
                                break;
                            case MOUTH_SMILE:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Smile")
                                    canDraw = true;
                                break;
                            case MOUTH_GRIN:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Grin")
                                    canDraw = true;
                                break;
                            case MOUTH_YELL:
                                if (flagDesFlag.itemList[xtxFlag.index0][0] == "Mouth Yell")
                                    canDraw = true;
                                break;
                        }
                        break;
                }

                // Applied after the part choice so earDraw can veto any part, splitting ears from
                // the rest of the face.
                switch (flagDesFlag.itemList[xtxFlag.index0][0])
                {
                    case "Ears":
                        if (earDraw == CharDrawAttached.EAR_DRAW_NO_EARS)
                            canDraw = false;
                        break;
                    default:
                        if (earDraw == CharDrawAttached.EAR_DRAW_ONLY_EARS)
                            canDraw = false;
                        break;
                }

                // Yup, draw it.
                if (canDraw)
                {
                    // center is the base cell's origin. Each part's origin is made relative to its
                    // own sprite rectangle, then shifted by the flag's anchor offset from that
                    // center.
                    Vector2 center = xTex.GetSpriteOrigin(pIdx);
                    Vector2 drawOrigin = xTex.GetSpriteOrigin(xtxFlag.index1);
                    Rectangle wRectangle = xTex.GetSpriteRect(xtxFlag.index1);
                    drawOrigin.X -= wRectangle.X;
                    drawOrigin.Y -= wRectangle.Y;
                    // Mirroring the origin matches the FlipHorizontally draw. For example, origin
                    // X 108 in a rect at X 100 of width 20 is 8, which becomes 12.
                    if (!flip)
                        drawOrigin.X = wRectangle.Width - drawOrigin.X;

                    // Anchor offset (5,-3) is multiplied by (-1,1) when mirrored, giving (-5,-3).
                    // An origin of (12,6) becomes (17,9), so the part lands on its anchor after
                    // rotation.
                    drawOrigin -= ((xtxFlag.vector - center) * ((flip ? new Vector2(1f, 1f) : new Vector2(-1f, 1f)) * new Vector2(1f / recScale.X, 1f / recScale.Y)));

                    // An eye color index outside EyeCatalog leaves the pupil white.
                    if (isPupil)
                    {
                        int eIdx = GetColorIdx(2, player, gameMonster);
                        if (eIdx > -1 && eIdx < EyeCatalog.color.Count)
                            color = EyeCatalog.color[eIdx].color;
                    }
                    else if (isEyebrowsColor)
                        color = GetColor(7, player, gameMonster);
                    // Face parts and beard share layer depth 0.65005f.
                    SpriteTools.sprite.Draw(xTex.texture, location, wRectangle, color, rotation, drawOrigin, scaling * recScale, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.65005f);

                    // Jaw?
                    switch (flagDesFlag.itemList[xtxFlag.index0][0])
                    {
                        case "Mouth Smile":
                        case "Mouth Grin":
                        case "Mouth Yell":
                        case "Mouth Oval":
                        case "Mouth Wide":
                        case "Mouth Closed":
                        case "Mouth Small":
                            // coveringHair picks the second beard image when the helm has flag 0
                            // or 3, as with ears.
                            int coveringHair = 0;
                            if (helmDef != null && (helmDef.HasFlag(0) || helmDef.HasFlag(3)))
                                coveringHair = 1;

                            XTexture xBeardTex = null;
                            if (player != null)
                            {
                                // The cosmetic slot 5 value, taken from the save entry when
                                // playerSaveIdx is above -1, indexes BeardCatalog.beard; an imgIdx
                                // of -1 means no beard.
                                int beardColorIdx = player.cosmetic[5];
                                if (charDraw.character.playerSaveIdx > -1)
                                    beardColorIdx = player.playerSaveList.playerSave[charDraw.character.playerSaveIdx].cosmetic[5];
                                if (BeardCatalog.beard[beardColorIdx].imgIdx[coveringHair] > -1)
                                {
                                    xBeardTex = Textures.tex[BeardCatalog.beard[beardColorIdx].imgIdx[coveringHair]];
                                    charClothesMap.SetTex(3, xTex, xBeardTex);
                                }
                            }
                            else
                            {
                                // Monsters take their beard texture from equipment slot 105 of
                                // their CharTexture.
                                xBeardTex = charDraw.charTexture.GetEquipmentXTexture(105, null, MonsterCatalog.monsterDef[charDraw.character.monsterIdx]);
                                if (xBeardTex != null)
                                    charClothesMap.SetTex(3, xTex, xBeardTex);
                            }

                            if (xBeardTex != null)
                            {
                                // The beard cell comes from the clothes map entry of the drawn
                                // mouth sprite, so the beard follows the mouth shape.
                                int baseIdx = xtxFlag.index1;
                                int beadIdx = -1;
                                if (baseIdx < charClothesMap.baseTexClothesIdx.Length)
                                    beadIdx = charClothesMap.baseTexClothesIdx[baseIdx].texIdx[3];

                                if (beadIdx > -1 && xBeardTex.cell[beadIdx] != null)
                                {
                                    recScale.X = 1f - ((1f - recScale.X) * 0.25f);
                                    recScale.Y = 1f - ((1f - recScale.Y) * 0.25f);

                                    Rectangle recBeadItem = xBeardTex.GetSpriteRect(beadIdx);
                                    Vector2 drawBeardOrigin = xBeardTex.GetSpriteOrigin(beadIdx);
                                    drawBeardOrigin.X -= recBeadItem.X;
                                    drawBeardOrigin.Y -= recBeadItem.Y;
                                    if (!flip)
                                        drawBeardOrigin.X = recBeadItem.Width - drawBeardOrigin.X;

                                    Vector2 offBeardOrigin = ((xtxFlag.vector - center) * ((flip ? new Vector2(1f, 1f) : new Vector2(-1f, 1f)) * new Vector2(1f / recScale.X, 1f / recScale.Y)));

                                    drawBeardOrigin -= offBeardOrigin;

                                    // The return ends all of DrawFace, so sub-flags after this
                                    // mouth are skipped for the frame while the beard texture
                                    // loads.
                                    if (xBeardTex.texture == null)
                                    {
                                        xBeardTex.IsLoaded();
                                        return;
                                    }

                                    Color beardColor = color;
                                    // Beard tint comes from cosmetic slot 6.
                                    beardColor = GetColor(6, player, gameMonster);

                                    SpriteTools.sprite.Draw(xBeardTex.GetTexture(), location, recBeadItem, beardColor, rotation, drawBeardOrigin, scaling * recScale, flip ? SpriteEffects.None : SpriteEffects.FlipHorizontally, 0.65005f);
                                }
                            }
                            break;
                    }
                }
            }
        }
    }
}
