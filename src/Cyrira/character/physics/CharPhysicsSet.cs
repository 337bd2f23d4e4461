/*
 * Drives the ropes, cloth pieces and skirt that hang off one drawn character, based on sub-flags
 * attached to sprite cells. Each frame, Reset saves every rope and cloth entry's active flag into
 * pActive and clears it. ProcessTexture is then called per drawn cell: it reads the cell's
 * sub-flags, creates rope or cloth entries on first use and passes each one an attach point
 * computed from the part's draw transform. SetSkirtFromFrame builds the skirt from thigh, calf and
 * foot parts. Update, DrawUpdate, UpdateClothBounds, MakeForce, GetBob and DrawBobClothes then
 * visit only entries whose active flag is set.
 */
using System;
using System.Linq;

using ProjectMage.character;
using Common;

using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;

using Cyrira.character.def;
using Cyrira.character.draw;

using ProjectMage.gamestate;

namespace Cyrira.character.physics
{
    /// <summary>
    /// Holds the fixed-size cloth and back-draw arrays, a rope array whose size the caller chooses,
    /// and one skirt; array slots stay null until ProcessTexture fills them.
    /// </summary>
    public class CharPhysicsSet
    {
        /// <summary>
        /// Face values passed through to cloth bound updates.
        /// </summary>
        public const int FACE_LEFT = 0;
        public const int FACE_RIGHT = 1;

        /// <summary>
        /// Sets the length of clothSet, so cloth entry indices from sub-flags must lie in 0..3.
        /// </summary>
        public const int TOTAL_CLOTH_SETS = 4;

        public const int TOTAL_EQUIP_ROPE_SETS = 4;

        public const int TOTAL_BASE_ROPE_SETS = 8;

        /// <summary>
        /// Sets the length of backDraw.
        /// </summary>
        public const int TOTAL_BACK_DRAWS = 4;

        /// <summary>
        /// Index-type codes on a sub-flag definition; they say whether index0 or index1 holds a
        /// rope/cloth entry index, an attach-axis cell index or an item-list entry.
        /// </summary>
        private const int INDEX_TYPE_ROPE_POINT = 1;
        private const int INDEX_TYPE_CLOTH_POINT = 2;
        private const int INDEX_TYPE_AXIS = 3;
        private const int INDEX_TYPE_ITEM_LIST = 4;

        /// <summary>
        /// Meta codes that choose which branch of the ProcessTexture switch handles a sub-flag;
        /// codes not listed here are ignored.
        /// </summary>
        private const int META_CLOTHPOINT_TAIL = 2;
        private const int META_CLOTHPOINT_BOW = 3;
        private const int META_CLOTHPOINT_SASHF = 4;
        private const int META_CLOTHPOINT_SASHB = 5;
        private const int META_ROPEPOINT_STATIC = 8;
        private const int META_ROPEPOINT_MOVING = 9;
        private const int META_ROPEPOINT_TO_AXIS = 10;
        private const int META_ROPEPOINT_BACKPACK = 11;
        private const int META_ROPEPOINT_TAIL = 12;

        /// <summary>
        /// Layer depth used for every zip-rope segment drawn by DrawZipRope.
        /// </summary>
        private const float DRAW_DEPTH_ZIP_ROPE = 0.65005f;

        public CharPhysicsSetCloth[] clothSet;
        public CharPhysicsSetRope[] ropeSet;
        public CharPhysicsSetSkirt skirtSet;
        public CharPhysicsSetBackDraw[] backDraw;
        /// <summary>
        /// Reset sets this back to zero each frame.
        /// </summary>
        public int backDrawCount = 0;

        /// <summary>
        /// Shared by all instances; supplies the small rotation jitter for zip-rope segments.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Source of groundY, the newDraw flag and the owning character, all read during processing
        /// and updates.
        /// </summary>
        public CharDraw charDraw;

        /// <summary>
        /// Rope entries are created lazily, so ropeSetCount only bounds which sub-flag entry
        /// indices are accepted.
        /// </summary>
        public CharPhysicsSet(CharDraw charDraw, int ropeSetCount)
        {
            this.charDraw = charDraw;
            this.clothSet = new CharPhysicsSetCloth[TOTAL_CLOTH_SETS];
            this.ropeSet = new CharPhysicsSetRope[ropeSetCount];
            this.backDraw = new CharPhysicsSetBackDraw[TOTAL_BACK_DRAWS];
            this.skirtSet = new CharPhysicsSetSkirt();
        }

        /// <summary>
        /// Static setup for the shared cloth and skirt renderers; both need the graphics device
        /// before any drawing.
        /// </summary>
        public static void InitializeRenderers(GraphicsDevice dev)
        {
            CharPhysicsSetClothDraw.Init(dev);
            CharPhysicsSetSkirtDraw.Init(dev);
        }

        /// <summary>
        /// Forwards the viewport size to both shared renderers so their projections stay in step.
        /// </summary>
        public static void SetProjection(Vector2 size)
        {
            CharPhysicsSetClothDraw.SetProjection(size);
            CharPhysicsSetSkirtDraw.SetProjection(size);
        }

        /// <summary>
        /// Re-creates the skirt if it has become null, then stores the point for slot skirtSetIdx
        /// together with the frame part that supplied it.
        /// </summary>
        public void SetSkirtVec(int skirtSetIdx, Vector2 loc, int drawIdx)
        {
            if (this.skirtSet == null)
            {
                this.skirtSet = new CharPhysicsSetSkirt();
            }
            this.skirtSet.Set(skirtSetIdx, loc, drawIdx);
        }

        /// <summary>
        /// Only active cloth entries get their bounds updated; null and inactive slots are skipped.
        /// </summary>
        public void UpdateClothBounds(CharDraw charDraw, int face, float frameTime)
        {
            for (int a = 0; a < this.clothSet.Length; a++)
            {
                if (this.clothSet[a] != null && this.clothSet[a].active == true)
                {
                    this.clothSet[a].UpdateClothBounds(charDraw, face, frameTime);
                }
            }
        }

        /// <summary>
        /// Steps ropes before cloth; both loops skip null and inactive entries.
        /// </summary>
        public void Update(float frameTime)
        {
            for (int a = 0; a < this.ropeSet.Length; a++)
            {
                if (this.ropeSet[a] != null && this.ropeSet[a].active == true)
                {
                    this.ropeSet[a].Update(frameTime);
                }
            }

            for (int a = 0; a < this.clothSet.Length; a++)
            {
                if (this.clothSet[a] != null && this.clothSet[a].active == true)
                {
                    this.clothSet[a].Update(frameTime);
                }
            }
        }

        /// <summary>
        /// Passes the character's groundY so ropes and cloth can be placed relative to the ground
        /// while their drawing state is updated.
        /// </summary>
        public void DrawUpdate(Vector2 traj, float frameTime)
        {
            for (int a = 0; a < this.ropeSet.Length; a++)
            {
                if (this.ropeSet[a] != null && this.ropeSet[a].active == true)
                {
                    this.ropeSet[a].DrawUpdate(traj, frameTime, this.charDraw.groundY);
                }
            }

            for (int a = 0; a < this.clothSet.Length; a++)
            {
                if (this.clothSet[a] != null && this.clothSet[a].active == true)
                {
                    this.clothSet[a].DrawUpdate(traj, frameTime, this.charDraw.groundY);
                }
            }
        }

        /// <summary>
        /// Clears the skirt, then scans every part of the frame for a "Character" item-list
        /// sub-flag whose first item names a leg segment, and returns the skirt's Finalize result.
        /// </summary>
        internal int SetSkirtFromFrame(XTexture xTex, Frame frame)
        {
            this.skirtSet.Reset();
            for (int partIdx = 0; partIdx < frame.part.Length; partIdx++)
            {
                Part p = frame.part[partIdx];
                {
                    // Parts whose idx is negative or beyond the cell table are skipped.
                    if (p.idx > -1 && p.idx < xTex.cell.Length)
                    {
                        foreach (XSpriteSubFlag ssf in xTex.cell[p.idx].subFlags)
                        {
                            SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[ssf.flagDefIdx];
                            if (flagDef.name == "Character" && flagDef.indexType0 == INDEX_TYPE_ITEM_LIST)
                            {
                                // Only the first string of the chosen item is matched; "-Thigh"
                                // goes to slot 2, "-Calf" to slot 1 and "-Foot" to slot 0, and any
                                // other name is ignored.
                                if (ssf.index0 > -1 && ssf.index0 < flagDef.itemList.Count)
                                {
                                    switch (flagDef.itemList[ssf.index0][0])
                                    {
                                        case "-Thigh":
                                            this.SetSkirtVec(2, p.drawLoc, partIdx);
                                            break;
                                        case "-Calf":
                                            this.SetSkirtVec(1, p.drawLoc, partIdx);
                                            break;
                                        case "-Foot":
                                            this.SetSkirtVec(0, p.drawLoc, partIdx);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return this.skirtSet.Finalize();
        }

        /// <summary>
        /// Begins a new frame: each entry remembers last frame's active state in pActive and
        /// becomes inactive until processing sets it again.
        /// </summary>
        internal void Reset()
        {
            foreach (CharPhysicsSetCloth cpsc in this.clothSet)
            {
                if (cpsc != null)
                {
                    cpsc.pActive = cpsc.active;
                    cpsc.active = false;
                }
            }
            foreach (CharPhysicsSetRope cpsr in this.ropeSet)
            {
                if (cpsr != null)
                {
                    cpsr.pActive = cpsr.active;
                    cpsr.active = false;
                }
            }
            // Marks the skirt as having no cell for this frame.
            this.skirtSet.skirtCellIdx = -1;
            this.backDrawCount = 0;
        }

        /// <summary>
        /// Handles one sprite cell: each sub-flag on it may set up a rope or cloth entry at the
        /// point where the flag sits on the part as drawn.
        /// </summary>
        internal void ProcessTexture(Vector2 loc, float scale, bool updateDraw, int partIdx, int groupIdx, Frame frame, int next, CharDef cDef, XTexture xTex, XTexture cTex, int xc, Vector2 drawLoc, float drawRotation, Vector2 drawScale, bool flip, int face, int cID)
        {
            // Cell indices past the end of cTex's table are ignored.
            if (xc >= cTex.cell.Length)
            {
                return;
            }
            XSprite s = cTex.cell[xc];
            foreach (XSpriteSubFlag ssf in s.subFlags)
            {
                SubFlagDef flagDef = SubFlagDefCatalog.flagDefs[ssf.flagDefIdx];
                // The entry index is taken from index0 if its type is rope or cloth point,
                // otherwise from index1; -1 means neither, and every branch below then does
                // nothing.
                int entryIdx = -1;
                int attachAxisEntryIdx = -1;
                if (flagDef.indexType0 == INDEX_TYPE_ROPE_POINT || flagDef.indexType0 == INDEX_TYPE_CLOTH_POINT)
                {
                    entryIdx = ssf.index0;
                }
                else if (flagDef.indexType1 == INDEX_TYPE_ROPE_POINT || flagDef.indexType1 == INDEX_TYPE_CLOTH_POINT)
                {
                    entryIdx = ssf.index1;
                }
                // The attach axis works the same way; -1 means no attach cell.
                if (flagDef.indexType0 == INDEX_TYPE_AXIS)
                {
                    attachAxisEntryIdx = ssf.index0;
                }
                else if (flagDef.indexType1 == INDEX_TYPE_AXIS)
                {
                    attachAxisEntryIdx = ssf.index1;
                }

                // Each attach point below is drawLoc plus the flag's offset from the cell origin,
                // rotated by drawRotation and halved. Example: drawRotation 0, X offset 10, Y
                // offset 4, drawScale (1,1), flip false gives drawLoc + (-5, 2); the X part
                // changes sign when flip is true.
                switch (flagDef.meta)
                {
                    case META_ROPEPOINT_STATIC:
                        // Always zero here, so the static Y offset matches the other branches.
                        float offset = 0;
                        if (entryIdx > -1 && entryIdx < this.ropeSet.Length)
                        {
                            if (this.ropeSet[entryIdx] == null)
                            {
                                this.ropeSet[entryIdx] = new CharPhysicsSetRope(this.charDraw);
                            }
                            // The rope's angle is drawRotation plus the flag's own rotation, with
                            // the sign of the flag rotation following flip; !flip is passed as the
                            // facing.
                            this.ropeSet[entryIdx].SetBob(loc, scale, updateDraw, partIdx, drawLoc 
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y - offset) * drawScale.Y * 0.5f, attachAxisEntryIdx, cTex, ssf.options, frame, xTex, drawRotation + ssf.rotation * (flip ? 1f : -1f), drawScale, !flip);
                        }
                        break;
                    case META_ROPEPOINT_MOVING:
                        if (entryIdx > -1 && entryIdx < this.ropeSet.Length)
                        {
                            if (this.ropeSet[entryIdx] == null)
                            {
                                this.ropeSet[entryIdx] = new CharPhysicsSetRope(this.charDraw);
                            }
                            float angle = drawRotation;
                            Vector2 mScale = drawScale;
                            bool doDraw = true;
                            // Dangle, sway, beat and zip effects are only looked for on parts that
                            // have a parent part.
                            if (frame.part[partIdx].parent > -1)
                            {
                                bool makesDangle = false;
                                bool makesSway = false;
                                bool makesBeat = false;
                                bool isZipRope = false;
                                // The attach-axis index is used as a cell index in cTex, and that
                                // cell's "Character" item-list flags pick the effects.
                                XSprite sAttach = (attachAxisEntryIdx > -1 && attachAxisEntryIdx < cTex.cell.Length) ? cTex.cell[attachAxisEntryIdx] : null;
                                if (sAttach != null && sAttach.subFlags != null)
                                {
                                    foreach (XSpriteSubFlag attachSsf in sAttach.subFlags)
                                    {
                                        SubFlagDef attachFlagDef = SubFlagDefCatalog.flagDefs[attachSsf.flagDefIdx];
                                        if (attachFlagDef.name == "Character" && attachFlagDef.indexType0 == INDEX_TYPE_ITEM_LIST)
                                        {
                                            if (attachSsf.index0 > -1 && attachSsf.index0 < attachFlagDef.itemList.Count)
                                            {
                                                switch (attachFlagDef.itemList[attachSsf.index0][0])
                                                {
                                                    case "-Danglerp":
                                                        makesDangle = true;
                                                        break;
                                                    case "-Dangbeat":
                                                        makesBeat = true;
                                                        break;
                                                    case "-Dangsway":
                                                        makesSway = true;
                                                        break;
                                                    case "-ZipRope":
                                                        isZipRope = true;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Turns the rope halfway toward its parent part. The difference is
                                // wrapped to -π..π first; example: parent 3.0, own -3.0 gives diff
                                // 6.0, wrapped to about -0.283, so angle moves by about -0.142.
                                if (makesDangle)
                                {
                                    float otherRotation = frame.part[frame.part[partIdx].parent].drawRotation;
                                    float diff = otherRotation - drawRotation;
                                    if (diff > (float)(Math.PI)) diff -= (float)(Math.PI * 2);
                                    if (diff < (float)(-Math.PI)) diff += (float)(Math.PI * 2);
                                    angle += diff / 2f;
                                }
                                // Sways with the map clock: t is three times map.delta, and
                                // entryIdx shifts the phase so different ropes do not move
                                // together; angle varies by up to 0.1 rad and X scale by up to
                                // 10%.
                                if (makesSway)
                                {
                                    float t = 0;
                                    t = GameSessionMgr.gameSession.mapMgr.map.delta * 3;
                                    float pi = t + entryIdx;
                                    angle += (float)(Math.Cos(pi) * 0.1f);
                                    mScale.X *= (1f + (float)(Math.Sin(pi) * 0.1f));
                                }
                                if (makesBeat)
                                {
                                    // The fractional part of the clock, offset by 0.05 per entry,
                                    // drives a double pulse: beat rises to 0.16 at t 0.16, falls
                                    // to 0 at 0.32, rises to 0.16 at 0.48, then eases back to 0 at
                                    // 0.96. Example: t 0.40 gives beat 0.08, so both scale axes
                                    // grow by 2.4%.
                                    float t = (float)(GameSessionMgr.gameSession.mapMgr.map.delta + (float)entryIdx * 0.05f);
                                    t -= (int)t;
                                    float beat = 0;
                                    if (t < 0.16f) beat = t;
                                    else if (t < 0.32f) beat = 0.32f - t;
                                    else if (t < 0.48f) beat = t - 0.32f;
                                    else if (t < 0.96f) beat = (0.96f - t) / 3f;
                                    mScale.X *= (1f + (beat * 0.3f));
                                    mScale.Y *= (1f + (beat * 0.3f));
                                }
                                // A zip rope is only drawn when the character has a zip partner;
                                // it is then drawn directly, and SetDangle is skipped for this
                                // frame.
                                if (isZipRope)
                                {
                                    Character c = this.charDraw.character;
                                    if (c.zipPairIdx > -1)
                                    {
                                        DrawZipRope(c, loc, drawLoc, ssf, s, sAttach, drawScale, entryIdx, cTex, attachAxisEntryIdx);
                                        doDraw = false;
                                    }
                                }
                            }
                            if (doDraw)
                            {
                                // The attach point still uses drawRotation, while the rope's angle
                                // and scale carry the dangle, sway and beat changes.
                                this.ropeSet[entryIdx].SetDangle(loc, scale, updateDraw, partIdx, drawLoc
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y) * drawScale.Y * 0.5f, attachAxisEntryIdx, cTex, ssf.options, frame, xTex, angle + ssf.rotation * (flip ? 1f : -1f), mScale, !flip);
                            }
                        }
                        break;
                    case META_ROPEPOINT_TO_AXIS:
                        if (entryIdx > -1 && entryIdx < this.ropeSet.Length)
                        {
                            if (this.ropeSet[entryIdx] == null)
                            {
                                this.ropeSet[entryIdx] = new CharPhysicsSetRope(this.charDraw);
                            }
                            // On a new draw, clearing pActive tells the rope to treat last frame's
                            // state as absent.
                            if (this.charDraw.newDraw == true)
                            {
                                this.ropeSet[entryIdx].pActive = false;
                            }
                            // Axis ropes are keyed by groupIdx rather than partIdx; the flag false
                            // is where backpack ropes pass true.
                            this.ropeSet[entryIdx].Set(loc, scale, updateDraw, groupIdx, drawLoc
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y) * drawScale.Y * 0.5f, attachAxisEntryIdx, cTex, ssf.options, frame, xTex, false, 0);
                        }
                        break;
                    case META_ROPEPOINT_BACKPACK:
                        if (entryIdx > -1 && entryIdx < this.ropeSet.Length)
                        {
                            if (this.ropeSet[entryIdx] == null)
                            {
                                this.ropeSet[entryIdx] = new CharPhysicsSetRope(this.charDraw);
                            }
                            if (this.charDraw.newDraw == true)
                            {
                                this.ropeSet[entryIdx].pActive = false;
                            }
                            this.ropeSet[entryIdx].Set(loc, scale, updateDraw, groupIdx, drawLoc
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y) * drawScale.Y * 0.5f, attachAxisEntryIdx, cTex, ssf.options, frame, xTex, true, 0);
                        }
                        break;
                    // Tails get only the attach point and axis; no rotation, scale or facing is
                    // passed.
                    case META_ROPEPOINT_TAIL:
                        if (entryIdx > -1 && entryIdx < this.ropeSet.Length)
                        {
                            if (this.ropeSet[entryIdx] == null)
                            {
                                this.ropeSet[entryIdx] = new CharPhysicsSetRope(this.charDraw);
                            }
                            this.ropeSet[entryIdx].SetTail(loc, scale, updateDraw, groupIdx, drawLoc
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y) * drawScale.Y * 0.5f, attachAxisEntryIdx, cTex, ssf.options);
                        }
                        break;
                    // Cloth tails record only which part and cell they hang from; no position is
                    // passed here.
                    case META_CLOTHPOINT_TAIL:
                        if (entryIdx > -1 && entryIdx < this.clothSet.Length)
                        {
                            if (this.clothSet[entryIdx] == null)
                            {
                                this.clothSet[entryIdx] = new CharPhysicsSetCloth();
                            }
                            this.clothSet[entryIdx].SetCellIdx(partIdx, attachAxisEntryIdx, ssf.options, frame, xTex, cTex);
                        }
                        break;
                    case META_CLOTHPOINT_BOW:
                    case META_CLOTHPOINT_SASHF:
                    case META_CLOTHPOINT_SASHB:
                        if (entryIdx > -1 && entryIdx < this.clothSet.Length)
                        {
                            if (this.clothSet[entryIdx] == null)
                            {
                                this.clothSet[entryIdx] = new CharPhysicsSetCloth();
                            }

                            // Maps bow, front sash and back sash to cloth types 0, 1 and 2.
                            int clothType = -1;
                            switch (flagDef.meta)
                            {
                                case META_CLOTHPOINT_BOW:
                                    clothType = 0;
                                    break;
                                case META_CLOTHPOINT_SASHF:
                                    clothType = 1;
                                    break;
                                case META_CLOTHPOINT_SASHB:
                                    clothType = 2;
                                    break;
                            }
                            if (this.charDraw.newDraw == true)
                            {
                                this.clothSet[entryIdx].pActive = false;
                            }
                            this.clothSet[entryIdx].Set(clothType, loc, scale, updateDraw, drawLoc 
                                + new Vector2((float)Math.Cos(drawRotation), (float)Math.Sin(drawRotation)) * (ssf.vector.X - s.origin.X) * drawScale.X * 0.5f * (!flip ? -1f : 1f)
                                + new Vector2((float)Math.Cos(drawRotation + Math.PI / 2), (float)Math.Sin(drawRotation + Math.PI / 2)) * (ssf.vector.Y - s.origin.Y) * drawScale.Y * 0.5f, attachAxisEntryIdx);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Draws a chain of rope cells from this character toward its zip partner. The segment
        /// count is (int)(dLength / 2 / (width * 0.48)) + 2; example: distance 192 and cell width
        /// 100 give spacing 48, 192 / 2 / 48 = 2, so four segments.
        /// </summary>
        private void DrawZipRope(Character me, Vector2 loc, Vector2 drawLoc, XSpriteSubFlag xssf, XSprite xs, XSprite dxs, Vector2 drawScale, int idx, XTexture cTex, int cellRef)
        {
            Character zip = CharMgr.character[me.zipPairIdx];
            float dAngle = Trig.GetAngle(zip.loc, me.loc);
            float dLength = (float)(zip.loc - me.loc).Length();
            // Screen base of the chain: the character location plus the part's draw location
            // scaled by the first canned depth.
            Vector2 dv = loc + ScrollManager.cannedDepth[0] * drawLoc;
            Vector2 sv = xssf.vector - xs.origin;
            for (int seg = 0; seg < (int)((float)(dLength / 2 / (dxs.srcRect.Width * 0.48f))) + 2; seg++)
            {
                // Each segment starts from the sub-flag's offset, rotated to the chain angle
                // instead of the part's rotation and without any flip.
                Vector2 pos = dv
                    + (new Vector2((float)Math.Cos(dAngle), (float)Math.Sin(dAngle)) * (float)sv.X + new Vector2((float)Math.Cos(dAngle + Math.PI / 2), (float)Math.Sin(dAngle + Math.PI / 2)) * (float)sv.Y)
                    * ScrollManager.cannedDepth[0] * drawScale * 0.5f;
                // Scroll phase from the map clock; it stays zero unless the animation is
                // "activated", in which case each segment also gets up to ±0.01 rad of jitter.
                float delta = GameSessionMgr.gameSession.mapMgr.map.delta / ((float)Math.PI * 2) * 30;
                float rotation = dAngle;
                if (me.anim.animName != "activated")
                {
                    delta = 0;
                }
                else
                {
                    rotation += Rand.GetRandomFloat(-0.01f, 0.01f);
                }
                delta -= (int)delta;
                // Entry 0 scrolls the other way by mirroring the phase.
                if(idx == 0)
                {
                    delta = 1 - delta;
                }
                float alpha = 1;
                float sizeX = 1;
                // The first segment is squeezed in X by the phase and the last fades out by it,
                // while the others shift back by one minus the phase. Example: phase 0.25 gives
                // the first segment X size 0.25, middle segments at seg - 0.75, and the last at
                // alpha 0.75.
                if (seg == 0)
                {
                    sizeX = delta;
                    delta = 0;
                }
                else if (seg == (int)((float)(dLength / 2 / (dxs.srcRect.Width * 0.48f))) + 1)
                {
                    alpha = 1 - delta;
                    delta--;
                }
                else
                {
                    delta--;
                }
                // Segments are spaced 0.48 of the attach cell's width along the chain angle,
                // scaled like the base.
                pos += new Vector2((float)Math.Cos(dAngle), (float)Math.Sin(dAngle)) * (float)(seg + delta)
                    * (float)(dxs.srcRect.Width * 0.48f) * ScrollManager.cannedDepth[0] * drawScale;
                cTex.Draw(pos, cellRef, ScrollManager.cannedDepth[0] * new Vector2(sizeX, 1) * 0.5f, rotation, 1, 1, 1, alpha, DRAW_DEPTH_ZIP_ROPE);
            }
        }

        /// <summary>
        /// Applies the force to every active rope; cloth and skirt are not affected.
        /// </summary>
        internal void MakeForce(Vector2 v, float p)
        {
            foreach(CharPhysicsSetRope c in this.ropeSet)
            {
                if(c != null && c.active)
                {
                    c.MakeForce(v, p);
                }
            }
        }

        /// <summary>
        /// Returns the bob of the first active rope in array order, or -1 when no rope is active.
        /// </summary>
        internal int GetBob()
        {
            for (int a = 0; a < this.ropeSet.Length; a++)
            {
                if (this.ropeSet[a] != null && this.ropeSet[a].active == true)
                {
                    return this.ropeSet[a].GetBob();
                }
            }
            return -1;
        }

        /// <summary>
        /// A negative cell index draws nothing; otherwise every active rope draws the clothes cell
        /// at its bob.
        /// </summary>
        internal void DrawBobClothes(int xc, Vector2 loc, float scale, XTexture cTex, Color color)
        {
            if(xc < 0)
            {
                return;
            }
            for (int a = 0; a < this.ropeSet.Length; a++)
            {
                if (this.ropeSet[a] != null && this.ropeSet[a].active == true)
                {
                    this.ropeSet[a].DrawBobClothes(xc, loc, scale, cTex, color);
                }
            }
        }
    }
}
