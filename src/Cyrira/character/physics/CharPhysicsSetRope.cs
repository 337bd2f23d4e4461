/*
 * Drives a strand hung from a character part and draws it from sprite cells, in one of three
 * modes: a full rope simulation, a single bob on a spring, or a single cell that dangles from a
 * pivot. Each frame, Set (or SetBob, SetDangle or SetTail) is called with the attachment point. It
 * moves the simulation's connection point, scaled into simulation units by scalar, and for full
 * ropes it follows sprite sub-flags to find the chain of cells and their segment lengths. Update
 * banks the frame time and advances the bob spring. DrawUpdate then steps the RopeSimulation in
 * short sub-steps and limits segment lengths, and Draw renders from ropeDrawVec, which holds world
 * positions. A double rope needs both Set with doubleBegin and SetTail before Draw, which counts
 * the two connections.
 */
using Common;
using System;
using Cartographer;
using Cartographer.TextureSheet;
using Cartographer.TextureSheet.subflags;
using Common.physics;
using Cyrira.character.draw;
using ProjectMage;
using Cyrira.character.def;
using Bestiary.monsters;

namespace Cyrira.character.physics
{
    public class CharPhysicsSetRope
    {
        /// <summary>
        /// Works in world units multiplied by scalar; its masses and connection points must be
        /// divided by scalar to get world positions for drawing.
        /// </summary>
        public RopeSimulation rope;

        /// <summary>
        /// Frame time stored by Update and consumed, then zeroed, by DrawUpdate, so the simulation
        /// advances once for each Update.
        /// </summary>
        private float updateTime;
        /// <summary>
        /// World-to-simulation factor, set to .002 before use, so 500 world units make 1 simulation
        /// unit.
        /// </summary>
        private float scalar;

        private const int SEGS_PER_LINE = 6;
        /// <summary>
        /// World positions of the strand's joints used for drawing; index 0 is the attachment
        /// point, and for double ropes the slot after the last chained cell holds the tail end.
        /// </summary>
        private Vector2[] ropeDrawVec;
        /// <summary>
        /// Sprite cell for each segment, found by following link sub-flags from the first cell; -1
        /// marks slots past the end of the chain.
        /// </summary>
        private int[] cellIdx;
        /// <summary>
        /// Offset from each cell's origin to its link sub-flag; its X is the authored segment
        /// length, halved for the spring rest length and used whole as the hard limit in
        /// DrawUpdate.
        /// </summary>
        private Vector2[] cellDif;
        private Vector2 forceVec;
        private float ropeImpetusFrame;
        /// <summary>
        /// Connection point from before the latest Set, in simulation units; its difference to the
        /// current one is how far draw points move when they aren't resampled from the simulation.
        /// </summary>
        private Vector2 lastDrawLoc;

        /// <summary>
        /// When false, Set and SetTail collapse every mass onto the attachment point, and Draw in
        /// rope mode rebuilds draw points and resets the simulation if active is true.
        /// </summary>
        public bool pActive;
        public bool active;
        /// <summary>
        /// Part index the strand is drawn with; for the over-pants layer Set may raise it to the
        /// frame's over-pants index.
        /// </summary>
        public int partIdx;
        public int drawLayer;

        private bool showNodes;

        /// <summary>
        /// Puts an attachment at the midpoint of draw points 3 and 4, in screen space, turned a
        /// quarter turn from the angle Trig.GetAngle gives between them, so it lies across that
        /// segment; draw points must already have been filled.
        /// </summary>
        public void PopulateRopeConnectVec(ref Vector2 loc, ref float rotation)
        {
            Vector2 ropeConVec = rope.ropeConnectionPos;

            loc = (ropeDrawVec[SEGS_PER_LINE - 2] + ropeDrawVec[SEGS_PER_LINE - 3]) / 2;
            loc = ScrollManager.GetScreenLoc(loc);

            rotation = Trig.GetAngle(ropeDrawVec[SEGS_PER_LINE - 3], ropeDrawVec[SEGS_PER_LINE - 2]) + (float)Math.PI / 2;
        }

        /// <summary>
        /// Shared by all instances; gives the random strength of the bomb push in DrawUpdate.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Values for drawLayer; only DRAW_LAYER_OVER_PANTS changes anything here, in Set.
        /// </summary>
        public const int DRAW_LAYER_PART = 0;
        public const int DRAW_LAYER_BACK = 1;
        public const int DRAW_LAYER_OVER_PANTS = 2;

        /// <summary>
        /// Modes stored in bob: BOB_BOB draws one cell offset toward a spring-driven point,
        /// BOB_DANGLE draws one cell pivoting at the attachment, and any other value runs the full
        /// rope.
        /// </summary>
        public const int BOB_NONE = 0;
        public const int BOB_BOB = 1;
        public const int BOB_DANGLE = 2;

        /// <summary>
        /// Radial push from MakeForce: centre in world units, time left in seconds, and strength,
        /// which also sets the radius as bombMag * 100.
        /// </summary>
        private Vector2 bombVec;
        private float bombFrame;
        private float bombMag;

        private int bob;
        private float bobRot;
        private bool bobFlip;
        private bool pBobFlip;
        private Vector2 bobScale;
        /// <summary>
        /// bobLen scales the bob's distance from its goal, and bobMax caps the result, giving the
        /// drawn offset.
        /// </summary>
        private float bobLen;
        private float bobMax;
        /// <summary>
        /// Constants for the spring in Update: pull toward bobGoal per unit of distance, drag per
        /// second, and downward acceleration.
        /// </summary>
        private float bobSpring = 800;
        private float bobFriction = 20;
        private float bobGravity = 1000;
        /// <summary>
        /// bobGoal is the world point the bob springs toward; bobLoc and bobTraj are its simulated
        /// position and velocity, and bobDrawLoc is the position read when drawing.
        /// </summary>
        private Vector2 bobGoal;
        private Vector2 bobLoc;
        private Vector2 bobDrawLoc;
        private Vector2 bobTraj;
        /// <summary>
        /// True until the first Set call, which resets the rope once and clears it.
        /// </summary>
        public bool newChar = true;

        private const int BOB_SIZE_SMALL = 0;
        private const int BOB_SIZE_MEDIUM = 1;
        private const int BOB_SIZE_LARGE = 2;
        private int bobSize;

        /// <summary>
        /// Character face as it was at the end of the last Set; a change means the strand must be
        /// mirrored.
        /// </summary>
        private int pFace;

        private CharDraw charDraw;
        /// <summary>
        /// The eleven RopeSimulation arguments are fixed tuning values; only the mass count,
        /// SEGS_PER_LINE, ties to the arrays below, which have one slot per mass.
        /// </summary>
        public CharPhysicsSetRope(CharDraw charDraw)
        {
            this.charDraw = charDraw;

            rope = new RopeSimulation(
                SEGS_PER_LINE,
                .1f,
                1000f,
                .01f,
                .5f,
                new Vector2(0, 10f),
                .9f,
                100f,
                .2f,
                2f,
                -1.5f
            );

            ropeDrawVec = new Vector2[SEGS_PER_LINE];
            cellIdx = new int[SEGS_PER_LINE];
            cellDif = new Vector2[SEGS_PER_LINE];
        }

        /// <summary>
        /// Stores the bob's rotation, scale and flip, runs Set in BOB_BOB mode, then loads the
        /// spring tuning that Update will use on the next step.
        /// </summary>
        public void SetBob(Vector2 loc, float scale, bool updateDraw,
            int partIdx, Vector2 drawLoc, int cellIdx, XTexture xTex,
            int drawLayer, Frame frame, XTexture baseTex,
            float bobRot, Vector2 bobScale, bool bobFlip)
        {
            this.bobRot = bobRot;
            this.bobScale = bobScale;
            this.bobFlip = bobFlip;

            Set(
                loc, scale, updateDraw,
                partIdx, drawLoc, cellIdx, xTex,
                drawLayer, frame, baseTex, false, BOB_BOB);

            bobSize = BOB_SIZE_SMALL;
            switch (bobSize)
            {
                case BOB_SIZE_SMALL:
                    bobMax = .35f;
                    bobLen = .15f;

                    bobSpring = 800;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
                case BOB_SIZE_MEDIUM:
                    bobMax = 1f;
                    bobLen = .3f;

                    bobSpring = 700;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
                case BOB_SIZE_LARGE:
                    bobMax = 2f;
                    bobLen = .15f;

                    bobSpring = 500;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
            }
        }

        /// <summary>
        /// Same as SetBob but in BOB_DANGLE mode; Set reads bobRot to place the goal, so the
        /// half-turn correction for a flipped sprite has to come before the call.
        /// </summary>
        public void SetDangle(Vector2 loc, float scale, bool updateDraw,
            int partIdx, Vector2 drawLoc, int cellIdx, XTexture xTex,
            int drawLayer, Frame frame, XTexture baseTex,
            float bobRot, Vector2 bobScale, bool bobFlip)
        {
            this.bobRot = bobRot;
            this.bobScale = bobScale;
            this.bobFlip = bobFlip;
            if (bobFlip)
                this.bobRot -= (float)Math.PI;

            Set(
                loc, scale, updateDraw,
                partIdx, drawLoc, cellIdx, xTex,
                drawLayer, frame, baseTex, false, BOB_DANGLE);

            bobSize = BOB_SIZE_SMALL;
            switch (bobSize)
            {
                case BOB_SIZE_SMALL:
                    bobMax = .35f;
                    bobLen = .15f;

                    bobSpring = 800;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
                case BOB_SIZE_MEDIUM:
                    bobMax = 1f;
                    bobLen = .3f;

                    bobSpring = 700;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
                case BOB_SIZE_LARGE:
                    bobMax = 2f;
                    bobLen = .15f;

                    bobSpring = 500;
                    bobFriction = 20;
                    bobGravity = 1000;
                    break;
            }
        }

        /// <summary>
        /// Attaches the head of the strand for this frame: records layer and part, moves the
        /// connection point, and for full ropes builds the cell chain and segment lengths before
        /// preparing draw points; doubleBegin marks a rope whose far end comes from SetTail.
        /// </summary>
        public void Set(Vector2 loc, float scale, bool updateDraw,
            int partIdx, Vector2 drawLoc, int cellIdx, XTexture xTex,
            int drawLayer, Frame frame, XTexture baseTex, bool doubleBegin, int bob)
        {
            this.drawLayer = drawLayer;
            this.partIdx = partIdx;
            // Taken before pFace is updated at the end, so it is true only on the first Set after
            // the character turns.
            bool flip = pFace != charDraw.character.face;

            // On the over-pants layer the part index is never lowered, only raised to the frame's
            // over-pants index for baseTex.
            if (drawLayer == DRAW_LAYER_OVER_PANTS)
            {
                int opIdx = frame.GetOverPants(baseTex);
                if (opIdx > this.partIdx)
                    this.partIdx = opIdx;
            }

            scalar = .002f;

            // The old connection point is kept before it is replaced, so PrepareForDraw can shift
            // draw points by the movement; the new point is the attachment's world location (loc
            // plus drawLoc times scale) in simulation units.
            lastDrawLoc = rope.ropeConnectionPos;
            rope.ropeConnectionPos = ScrollManager.GetRealLoc(loc + drawLoc * scale, 1) * scalar;

            active = true;

            this.bob = bob;

            // Without this, masses would start from stale positions and snap across the screen;
            // setting lastDrawLoc to the new point also makes PrepareForDraw's shift zero.
            if (!pActive)
            {
                lastDrawLoc = rope.ropeConnectionPos;
                for (int i = 0; i < rope.masses.Length; i++)
                    rope.masses[i].pos = rope.ropeConnectionPos;
            }

            // The chain starts at the given cell with zero lengths and the other slots empty, so a
            // cell without links gives a one-cell strand.
            this.cellIdx[0] = cellIdx;
            for (int i = 0; i < cellDif.Length; i++)
                cellDif[i].X = cellDif[i].Y = 0;

            for (int i = 1; i < this.cellIdx.Length; i++)
                this.cellIdx[i] = -1;

            // connectionCount rises here and in SetTail and is cleared in Draw; a double rope is
            // prepared and drawn only when the count is exactly 2, meaning both ends were set.
            if (doubleBegin)
            {
                rope.connectionCount++;
                rope.doubleConnection = true;
            }
            else
                rope.doubleConnection = false;

            // Count of cells in the chain so far; the next cell found is written at this index.
            int segOn = 1;

            switch(bob)
            {
                // Bob modes use the attachment's world point as the goal and set the simulation to
                // two masses; the bob itself moves under Update's spring.
                case BOB_BOB:
                    bobGoal = ScrollManager.GetRealLoc(loc + drawLoc * scale, 1);
                    rope.numOfMasses = 2;
                    PrepareForDraw(updateDraw);
                    break;
                // The pivot stays at the attachment in ropeDrawVec[0], and the goal moves along
                // bobRot by half the cell's width right of its origin: srcRect.Right 60 and
                // origin.X 20 give 20, so at bobRot 0 the goal lies 20 units to the right.
                case BOB_DANGLE:
                    bobGoal = ScrollManager.GetRealLoc(loc + drawLoc * scale, 1);
                    ropeDrawVec[0] = bobGoal;
                    if (cellIdx > -1 && cellIdx < xTex.cell.Length)
                    {
                        XSprite xsprite = xTex.cell[cellIdx];
                        float adjust = (xsprite.srcRect.Right - xsprite.origin.X) * .5f;
                        bobGoal += new Vector2((float)Math.Cos(bobRot), (float)Math.Sin(bobRot)) * adjust;
                    }

                    rope.numOfMasses = 2;
                    PrepareForDraw(updateDraw);
                    break;
                default:
                    // Full rope: follow link sub-flags (meta 10) from cell to cell, starting with
                    // all SEGS_PER_LINE masses.
                    rope.numOfMasses = SEGS_PER_LINE;

                    while (true)
                    {
                        bool foundSub = false;
                        // Every sub-flag of the current cell is scanned, so when several have meta
                        // 10 the last one sets the offset and the next cell.
                        foreach (XSpriteSubFlag subFlag in xTex.cell[cellIdx].subFlags)
                        {
                            SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
                            if (subFlagDef.meta == 10)
                            {
                                // The offset is copied into the next slot too, so the final cell,
                                // which has no link, inherits the previous length. Example: origin
                                // (0,0), link flag at (40,0) naming a cell without links gives
                                // cellDif[0] and cellDif[1] of (40,0), two cells then four -1, and
                                // segOn 2.
                                cellDif[segOn - 1] = subFlag.vector - xTex.cell[cellIdx].origin;
                                if (segOn < cellDif.Length)
                                    cellDif[segOn] = cellDif[segOn - 1];
                                foundSub = true;
                                // The next cell comes from whichever index slot has type 3; a
                                // meta-10 flag with neither ends the chain.
                                if (subFlagDef.indexType0 == 3)
                                {
                                    cellIdx = subFlag.index0;
                                }
                                else if (subFlagDef.indexType1 == 3)
                                {
                                    cellIdx = subFlag.index1;
                                }
                                else
                                {
                                    foundSub = false;
                                }
                            }
                        }

                        if (!foundSub)
                            break;

                        // Cells beyond SEGS_PER_LINE are not stored.
                        if (segOn < this.cellIdx.Length)
                        {
                            this.cellIdx[segOn] = cellIdx;
                            segOn++;
                        }
                    }

                    // A double rope is prepared only once the tail has also been set this frame; a
                    // single rope moves its draw points with the head.
                    if (doubleBegin)
                    {
                        if (rope.connectionCount == 2)
                        {
                            PrepareDoubleRopeForDraw(updateDraw, segOn);
                        }
                    }
                    else
                    {
                        PrepareForDraw(updateDraw);
                    }

                    // After a turn the points are mirrored, so the strand trails to the new side
                    // at once and doesn't sweep across.
                    if (flip)
                    {
                        AboutFace();
                    }

                    break;
            }

            pFace = charDraw.character.face;
            if(newChar)
            {
                newChar = false;
                this.rope.Reset();
            }
        }

        /// <summary>
        /// Mirrors draw points 1 to 5 horizontally about point 0: point 0 at X 100 and a point at X
        /// 130 puts that point at X 70.
        /// </summary>
        internal void AboutFace()
        {
            for (int i = 1; i < cellDif.Length; i++)
            {
                ropeDrawVec[i].X = ropeDrawVec[0].X - (ropeDrawVec[i].X - ropeDrawVec[0].X);
            }
        }

        /// <summary>
        /// Sets the far end of a double rope: walks the tail cell's chain the same way Set does,
        /// then prepares the draw points with the slot after the last chained cell pinned to the
        /// tail.
        /// </summary>
        public void SetTail(Vector2 loc, float scale, bool updateDraw,
            int partIdx, Vector2 drawLoc, int cellIdx, XTexture xTex,
            int drawLayer)
        {
            this.drawLayer = drawLayer;
            this.partIdx = partIdx;

            scalar = .002f;

            // lastDrawLoc as it was on entry; if Set already ran this frame, this is the head's
            // previous position.
            Vector2 oldTailLoc = lastDrawLoc;

            lastDrawLoc = rope.ropeConnectionPos;
            // Only tailConnectionPos moves; the head's connection point stays as Set placed it.
            rope.tailConnectionPos = ScrollManager.GetRealLoc(loc + drawLoc * scale, 1) * scalar;
            rope.connectionCount++;

            active = true;

            if (!pActive)
            {
                lastDrawLoc = rope.ropeConnectionPos;
                for (int i = 0; i < rope.masses.Length; i++)
                    rope.masses[i].pos = rope.ropeConnectionPos;
            }

            this.cellIdx[0] = cellIdx;
            for (int i = 0; i < cellDif.Length; i++)
                cellDif[i].X = cellDif[i].Y = 0;

            for (int i = 1; i < this.cellIdx.Length; i++)
                this.cellIdx[i] = -1;

            int segOn = 1;

            while (true)
            {
                bool foundSub = false;
                foreach (XSpriteSubFlag subFlag in xTex.cell[cellIdx].subFlags)
                {
                    SubFlagDef subFlagDef = SubFlagDefCatalog.flagDefs[subFlag.flagDefIdx];
                    if (subFlagDef.meta == 10)
                    {
                        cellDif[segOn - 1] = subFlag.vector - xTex.cell[cellIdx].origin;
                        if (segOn < cellDif.Length)
                            cellDif[segOn] = cellDif[segOn - 1];
                        foundSub = true;
                        if (subFlagDef.indexType0 == 3)
                        {
                            cellIdx = subFlag.index0;
                        }
                        else if (subFlagDef.indexType1 == 3)
                        {
                            cellIdx = subFlag.index1;
                        }
                        else
                        {
                            foundSub = false;
                        }
                    }
                }

                if (!foundSub)
                    break;

                if (segOn < this.cellIdx.Length)
                {
                    this.cellIdx[segOn] = cellIdx;
                    segOn++;
                }
            }

            // Draw points are shifted by the head's movement, which needs the earlier lastDrawLoc;
            // with the value just stored the shift would be zero, so it is swapped in and restored
            // afterwards.
            Vector2 tempHold = lastDrawLoc;
            lastDrawLoc = oldTailLoc;

            PrepareDoubleRopeForDraw(updateDraw, segOn);

            lastDrawLoc = tempHold;
        }

        /// <summary>
        /// Sets spring rest lengths from the chain and refreshes draw points: with updateDraw they
        /// come from the simulation masses, otherwise the previous points move by the same amount
        /// as the connection point, keeping their shape.
        /// </summary>
        internal void PrepareForDraw(bool updateDraw)
        {
            for (int i = 0; i < rope.springs.Length; i++)
            {
                // Half the authored length in simulation units: cellDif X 40 gives 40 * .002 * .5
                // = .04.
                rope.springs[i].springLength = cellDif[i].X * scalar * .5f;
            }

            if (updateDraw)
            {
                for (int i = 0; i < ropeDrawVec.Length; i++)
                {
                    if (i < rope.masses.Length)
                        ropeDrawVec[i] = (i == 0) ? rope.ropeConnectionPos / scalar : rope.masses[i].pos / scalar;
                }

                switch (bob)
                {
                    case BOB_BOB:
                    case BOB_DANGLE:
                        bobDrawLoc = bobLoc;
                        break;
                }
            }
            else
            {
                for (int i = 0; i < ropeDrawVec.Length; i++)
                {
                    if (i == 0)
                        ropeDrawVec[i] = rope.ropeConnectionPos / scalar;
                    else
                        ropeDrawVec[i] += (rope.ropeConnectionPos - lastDrawLoc) / scalar;
                }

                switch (bob)
                {
                    case BOB_BOB:
                    case BOB_DANGLE:
                        // The bob's drawn position moves with the attachment by the same shift, so
                        // it isn't left behind until the next resample.
                        bobDrawLoc += (rope.ropeConnectionPos - lastDrawLoc) / scalar;
                        break;
                }
            }
        }

        /// <summary>
        /// Like PrepareForDraw, but only the first tailIdx points, one per chained cell, follow the
        /// head or the simulation, and the point after them is pinned to the tail connection when
        /// it fits in the array.
        /// </summary>
        internal void PrepareDoubleRopeForDraw(bool updateDraw, int tailIdx)
        {
            for (int i = 0; i < rope.springs.Length; i++)
            {
                rope.springs[i].springLength = cellDif[i].X * scalar * .5f;
            }

            if (updateDraw)
            {
                for (int i = 0; i < tailIdx; i++)
                    ropeDrawVec[i] = (i == 0) ? rope.ropeConnectionPos / scalar : rope.masses[i].pos / scalar;
                if (tailIdx < ropeDrawVec.Length)
                    ropeDrawVec[tailIdx] = rope.tailConnectionPos / scalar;
            }
            else
            {
                for (int i = 0; i < tailIdx; i++)
                {
                    if (i == 0)
                        ropeDrawVec[i] = rope.ropeConnectionPos / scalar;
                    else
                        ropeDrawVec[i] += (rope.ropeConnectionPos - lastDrawLoc) / scalar;
                }
                if (tailIdx < ropeDrawVec.Length)
                    ropeDrawVec[tailIdx] = rope.tailConnectionPos / scalar;
            }
        }

        /// <summary>
        /// Draws a given cell at the bob's position with the same capped offset as Draw's BOB_BOB
        /// case, so a layer drawn this way lines up with the bob.
        /// </summary>
        public void DrawBobClothes(int xc, Vector2 loc, float scale, XTexture cTex, Color color)
        {
            float max = bobMax;
            // The offset points from the goal toward bobDrawLoc; its length is scaled by bobLen
            // and capped at bobMax: a distance of 2 with bobLen .15 gives .3, under a .35 cap.
            Vector2 multVec = bobDrawLoc - bobGoal;
            float multLen = multVec.Length();
            multLen *= bobLen;
            if (multLen > max) multLen = max;
            multVec.Normalize();
            multVec *= multLen;

            if (bobFlip)
            {
                cTex.DrawFlipped(ScrollManager.GetScreenLoc(bobGoal + multVec),
                    xc, bobScale * scale * .5f, bobRot,
                    (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255);
            }
            else
            {
                cTex.Draw(ScrollManager.GetScreenLoc(bobGoal + multVec),
                    xc, bobScale * scale * .5f, bobRot,
                    (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255, 0.65005004f);
            }
        }

        /// <summary>
        /// Cell index of the bob sprite in BOB_BOB mode, otherwise -1.
        /// </summary>
        public int GetBob()
        {
            if (bob == BOB_BOB)
                return cellIdx[0];
            return -1;
        }

        /// <summary>
        /// Renders the strand by mode; nothing is drawn while the texture isn't loaded.
        /// </summary>
        public void Draw(Vector2 loc, float scale, XTexture cTex, Color color, bool needsCorpse)
        {
            if (cTex.texture == null)
                return;

            switch (bob)
            {
                case BOB_BOB:
                    {
                        float max = bobMax;
                        Vector2 multVec = bobDrawLoc - bobGoal;
                        float multLen = multVec.Length();
                        multLen *= bobLen;
                        if (multLen > max) multLen = max;
                        multVec.Normalize();
                        multVec *= multLen;

                        // Out-of-range cell indexes are skipped instead of drawn.
                        if (cellIdx[0] > -1 && cellIdx[0] < cTex.cell.Length)
                        {
                            if (bobFlip)
                            {
                                cTex.DrawFlipped(ScrollManager.GetScreenLoc(bobGoal + multVec),
                                    cellIdx[0],
                                    bobScale * scale * .5f, bobRot,
                                    (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255);
                            }
                            else
                            {
                                cTex.Draw(ScrollManager.GetScreenLoc(bobGoal + multVec),
                                    cellIdx[0],
                                    bobScale * scale * .5f, bobRot,
                                    (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255, 0.65005004f);
                            }
                        }
                    }
                    break;
                case BOB_DANGLE:
                    {
                        float max = bobMax;
                        Vector2 multVec = bobDrawLoc - bobGoal;
                        float multLen = multVec.Length();
                        multLen *= bobLen;
                        if (multLen > max) multLen = max;
                        multVec.Normalize();
                        multVec *= multLen;

                        if (cellIdx[0] < 0 || cellIdx[0] >= cTex.cell.Length)
                            break;
                        // dist is half the cell's width right of its origin; angMult compares the
                        // drawn length to it, averages with 1 and caps at 1.5: dist 20 and length
                        // 30 give (1.5 + 1) / 2 = 1.25.
                        float dist = (cTex.cell[cellIdx[0]].srcRect.Right - cTex.cell[cellIdx[0]].origin.X) * .5f;
                        float angMult = (bobDrawLoc - ropeDrawVec[0]).Length() / dist;
                        angMult = (angMult + 1) / 2;
                        if (angMult > 1.5f) angMult = 1.5f;

                        // On the first active frame or a change of flip, the bob snaps to its goal
                        // unstretched, so it doesn't swing in from the old side.
                        if (!pActive || pBobFlip != bobFlip)
                        {
                            bobDrawLoc = bobLoc = bobGoal;
                            angMult = 1f;
                        }

                        Vector2 projScale = new Vector2(1f, 1f);
                        Vector2 sizeScale = new Vector2(1, 1);
                        // GetDrawSpecial may change bobRot through its ref argument; a result of 4
                        // while any listed buff is running or a parry frame is counting starts a
                        // weapon effect around the draw, which RestartCharacterEffect undoes
                        // afterwards.
                        int angleConv = cTex.GetDrawSpecial(cellIdx[0], ref sizeScale, ref projScale, ref bobRot, 0, charDraw.drawDelta, scale, false, 0f, false);
                        bool pushFrame = false;
                        if (angleConv == 4)
                        {
                            if (charDraw.character.buffs.buff[24].duration > 0
                                || charDraw.character.buffs.buff[25].duration > 0
                                || charDraw.character.buffs.buff[26].duration > 0
                                || charDraw.character.buffs.buff[27].duration > 0
                                || charDraw.character.buffs.buff[28].duration > 0
                                || charDraw.character.buffs.buff[5].duration > 0
                                || charDraw.character.buffs.buff[7].duration > 0
                                || charDraw.character.update.parryFrame > 0)
                            {
                                pushFrame = true;
                                charDraw.StartWeapEffect(cTex, cellIdx[0] + 6 * 64, false);
                            }
                        }
                        // Stored after the check above, so a flip change is seen on exactly one
                        // draw.
                        pBobFlip = bobFlip;

                        // The sprite is drawn at the pivot, rotated toward the bob's drawn
                        // position (half a turn more when flipped) and stretched along X by
                        // angMult.
                        float rot = Trig.GetAngle(bobDrawLoc, ropeDrawVec[0]) + (bobFlip ? (float)Math.PI : 0);
                        Vector2 cLoc = ScrollManager.GetScreenLoc(ropeDrawVec[0]);
                        Vector2 cScale = bobScale * scale * .5f * new Vector2(angMult, 1);

                        if (bobFlip)
                        {
                            cTex.DrawFlipped(cLoc,
                                cellIdx[0],
                                cScale, rot,
                                (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255);
                        }
                        else
                        {
                            cTex.Draw(cLoc,
                                cellIdx[0],
                                cScale,
                                rot, (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255, 0.65005004f);
                        }

                        if (pushFrame)
                            charDraw.RestartCharacterEffect(true);
                    }
                    break;
                default:
                    {
                        // A double rope draws only when both ends were set since the last draw;
                        // any other count skips the draw, and counts of 2 or more are cleared.
                        if (rope.doubleConnection)
                        {
                            if (rope.connectionCount == 2)
                            {
                                rope.connectionCount = 0;
                            }
                            else if (rope.connectionCount > 2)
                            {
                                rope.connectionCount = 0;
                                return;
                            }
                            else return;
                        }

                        // Mass 0 is pinned to the connection point before drawing.
                        rope.masses[0].pos = rope.ropeConnectionPos;

                        if (rope.doubleConnection)
                        {
                            // Slots with no cell sit still on the tail point, so unused masses
                            // don't drag on the visible part.
                            for (int i = 0; i < cellIdx.Length; i++)
                            {
                                if (cellIdx[i] <= -1)
                                {
                                    rope.masses[i].pos = rope.tailConnectionPos;
                                    rope.masses[i].vel.X = rope.masses[i].vel.Y =
                                                    rope.masses[i].force.X = rope.masses[i].force.Y = 0;
                                }
                            }
                        }

                        // First active frame: draw points are rebuilt from the masses and the
                        // simulation reset before anything is drawn.
                        if (active && !pActive)
                        {
                            PrepareForDraw(true);
                            rope.Reset();
                        }

                        // For a character in state 2 whose monster definition asks for it, points
                        // 1 to 4 are taken straight from the simulation.
                        if (charDraw.character.state == 2)
                        {
                            if (MonsterCatalog.monsterDef[charDraw.character.monsterIdx].gameMonster.smoothHoverRope)
                            {
                                for (int i = 1; i < cellIdx.Length - 1; i++)
                                    ropeDrawVec[i] = rope.masses[i].pos / scalar;
                            }
                        }

                        // Each chained cell except the last slot is drawn from its point toward
                        // the next, stretched along X by the distance over its rest length:
                        // cellDif X 40 means rest 20, so points 30 apart give X scale 1.5 before
                        // scale * .5.
                        for (int i = 0; i < cellIdx.Length; i++)
                        {
                            if (cellIdx[i] > -1)
                            {
                                if (i < cellIdx.Length - 1)
                                {
                                    Vector2 dif = ropeDrawVec[i + 1] - ropeDrawVec[i];
                                    float dist = dif.Length();
                                    float angle = Trig.GetAngle(ropeDrawVec[i + 1], ropeDrawVec[i]);
                                    Vector2 cLoc = ScrollManager.GetScreenLoc(ropeDrawVec[i]);
                                    Vector2 cScale = new Vector2(dist / (cellDif[i].X *.5f), 1) * scale * .5f;
                                    cTex.Draw(cLoc,
                                        cellIdx[i],
                                        cScale,
                                        angle, (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255, 0.65005004f);
                                }

                                showNodes = false;
                                if (showNodes)
                                {
                                    Vector2 cLoc = ScrollManager.GetScreenLoc(ropeDrawVec[i]);
                                    cLoc = ScrollManager.GetScreenLoc(rope.masses[i].pos/scalar);
                                    SpriteTools.sprite.Draw(
                                        Game1.nullTex,
                                        cLoc,
                                        new Rectangle(0, 0, 1, 1),
                                        new Color(1f, 0f, 0f, 1f), 0, new Vector2(.5f, .5f), 3f, SpriteEffects.None, 1f);
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Banks the frame time for DrawUpdate, counts down the push timers, and in bob modes
        /// advances the bob with an explicit Euler spring step.
        /// </summary>
        public void Update(float frameTime)
        {
            updateTime = frameTime;

            if (ropeImpetusFrame > 0)
                ropeImpetusFrame -= frameTime;
            if (bombFrame > 0)
                bombFrame -= frameTime;

            switch(bob)
            {
                case BOB_BOB:
                case BOB_DANGLE:
                    // NaN values from an earlier step are replaced by the goal and zero velocity.
                    if (float.IsNaN(bobLoc.X)) bobLoc.X = bobGoal.X;
                    if (float.IsNaN(bobLoc.Y)) bobLoc.Y = bobGoal.Y;
                    if (float.IsNaN(bobTraj.X)) bobTraj.X = 0;
                    if (float.IsNaN(bobTraj.Y)) bobTraj.Y = 0;
                    // Beyond about 141 world units (squared 20000) the bob snaps to its goal at
                    // rest, so a jumping attachment doesn't fling it.
                    if ((bobLoc - bobGoal).LengthSquared() > 20000)
                    {
                        bobLoc = bobGoal;
                        bobTraj = new Vector2();
                    }

                    // Spring pull, then gravity toward positive Y, then drag that scales velocity
                    // by 1 - bobFriction * frameTime (20 * .016 gives .68), then the velocity
                    // moves the position.
                    bobTraj += (bobGoal - bobLoc) * frameTime * bobSpring;
                    bobTraj.Y += bobGravity * frameTime;
                    bobTraj += bobTraj * -bobFriction * frameTime;

                    bobLoc += bobTraj * frameTime;
                    break;
            }
        }

        /// <summary>
        /// Steps the rope simulation for the time banked by Update, applying any bomb push first,
        /// then enforces ground and segment length on the result.
        /// </summary>
        public void DrawUpdate(Vector2 traj, float frameTime, float groundY)
        {
            // Without a new Update there is nothing to step, so repeated draws don't advance the
            // rope.
            if (updateTime <= 0)
                return;

            if(bombFrame > 0)
            {
                // Masses within bombMag * 100 world units of the bomb point are pushed straight
                // away from it, falling linearly to zero at that radius and scaled by a random
                // factor: bombMag 2 gives radius 200, and a mass 50 away gets mult .75.
                for (int i = 0; i < rope.masses.Length; i++)
                {
                    Vector2 v = rope.masses[i].pos / scalar - bombVec;
                    float len = v.Length();
                    float maxLen = bombMag * 100;
                    if(len < maxLen)
                    {
                        float mult = 1 - (len / maxLen);
                        v.Normalize();
                        rope.masses[i].vel += v * mult * frameTime * bombMag * Rand.GetRandomFloat(1,100);

                    }
                }
            }

            if(ropeImpetusFrame > 0)
            {
                for (int i = 0; i < rope.masses.Length/2; i++)
                {
                    float impX = traj.X * .003f;
                    if(traj.X > 0)
                    {
                        if(rope.masses[i].vel.X < impX)
                            rope.masses[i].vel.X = impX;
                    }
                    else
                    {
                        if (rope.masses[i].vel.X > impX)
                            rope.masses[i].vel.X = impX;
                    }
                }
            }

            scalar = .002f;

            float uTime = updateTime;
            updateTime = 0;

            // Steps last at most .008 s: .02 s gives 3 steps of about .0067 s, and zero time still
            // runs one step of length zero.
            float rTimeMax = .008f;
            int sets = (int)(uTime / rTimeMax) + 1;

            if (sets != 0)
            {
                uTime /= sets;
            }

            for(int i = 0; i < sets; i++)
            {
                rope.Operate(uTime);
            }

            // Mass 0 is left to the connection. Each later mass is kept above groundY when it is
            // positive, then pulled back along its link to no more than cellDif[i-1].X world
            // units, twice its rest length, from the mass before it; going outward lets each
            // correction build on the last.
            for (int i = 1; i < rope.masses.Length; i++)
            {
                if(groundY > 0 && rope.masses[i].pos.Y > groundY*scalar)
                {
                    rope.masses[i].pos.Y = groundY * scalar;
                }

                Vector2 dif = (rope.masses[i].pos - rope.masses[i-1].pos)/scalar;
                float springLength = cellDif[i-1].X;
                if (dif.LengthSquared() > springLength * springLength)
                {
                    dif.Normalize();

                    rope.masses[i].pos = rope.masses[i - 1].pos + dif * springLength * scalar;
                }
            }

            if (forceVec.X != 0 || forceVec.Y != 0)
            {
                for(int i = 1; i < 3; i++)
                {
                    Vector2 force = rope.masses[i].pos - forceVec*scalar;
                    if (force.LengthSquared() > 0)
                    {
                        force.Normalize();
                        rope.masses[i].vel += force * (6f / (i));
                    }
                }

                forceVec.X = forceVec.Y = 0;
            }
        }

        /// <summary>
        /// Starts a bomb push at world point v with strength p, applied by DrawUpdate for a quarter
        /// second.
        /// </summary>
        internal void MakeForce(Vector2 v, float p)
        {
            bombVec = v;
            bombFrame = .25f;
            bombMag = p;
        }
    }
}
