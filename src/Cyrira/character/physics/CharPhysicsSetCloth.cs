using System;
using System.Linq;
using Common.physics;
using Cyrira.character.draw;

namespace Cyrira.character.physics
{
    /// <summary>
    /// A set of cloth for a single character. Usually consists of a cape and 3 flags.
    /// </summary>
    public class CharPhysicsSetCloth
    {

        #region Fields

        /// <summary>true if the cloth is simulating for the first time.</summary>
        public bool newChar = true;

        /// <summary>An array of rope simulations that make up cloth.</summary>
        public RopeSimulation[] rope;

        /// <summary>The last location</summary>
        private Common.Vector2[] lastDrawLoc;

        /// <summary>The location of the cloth (used for collision detection).</summary>
        private int cellIdx;

        /// <summary>Any connection points on the spine (for cloth).</summary>
        public Common.Vector2 spineConnector;

        /// <summary>Scalar value to scale rope lengths down.</summary>
        private float scalar;

        /// <summary>The total number of nodes used on each line of cloth.</summary>
        public const int BODY_COUNT = 18;

        /// <summary>The number of segment lines drawn per rope node.</summary>
        public const int SEGS_PER_LINE = 6;

        /// <summary>The number of nodes per piece of cloth.</summary>
        public const int LINES = 3;

        /// <summary>Where the massess are locked for drawing.</summary>
        public Common.Vector2[] clothDrawVec;

        /// <summary>The time that must be passed to the next update.</summary>
        private float updateTime;

        /// <summary>If active, the amount of more time that "dynamitecloth" is going to last</summary>
        private float capeImpetusFrame;

        /// <summary>Subject's facing (to determine if they have turned around, thereby affecting the cloth for a frame)</summary>
        private int legFace;

        /// <summary>Rate of change of leg angle</summary>
        private float legSlope;

        /// <summary>An extraneous force</summary>
        private Common.Vector2 forceVec;

        /// <summary>True if this cloth is over a standard-issue human anatomy</summary>
        public bool pActive;

        /// <summary>True if this set of cloth is active on the character.</summary>
        public bool active;

        /// <summary>Type of cloth this is (cape, coat, surcoat,</summary>
        int clothType;

        /// <summary>Cape used by CLOTH_CAPE</summary>
        public const int CLOTH_CAPE = 0;

        /// <summary>Coat used by CLOTH_COAT</summary>
        public const int CLOTH_COAT = 1;

        /// <summary>surcoat used by CLOTH_SURCOAT</summary>
        public const int CLOTH_SURCOAT = 2;

        /// <summary>character was given a different cloth</summary>
        public const int CLOTH_OTHER = 3;

        /// <summary>Where this cloth will be drawn</summary>
        public const int DRAW_LAYER_PART = 0;
        /// <summary>Where this cloth will be drawn</summary>
        public const int DRAW_LAYER_BACK = 1;
        /// <summary>Where this cloth will be drawn</summary>
        public const int DRAW_LAYER_OVER_PANTS = 2;
        /// <summary>Where this cloth will be drawn</summary>
        public const int DRAW_LAYER_FRONT = 3;
        /// <summary>Where this cloth will be drawn</summary>
        public const int DRAW_LAYER_ALREADY_DRAWN = 4;

        ///Where the part will be drawn
        public int drawLayer;

        /// <summary>The body part it is drawn over</summary>
        public int partIdx;

        /// <summary>Max length apron must be (when in sling, they tend be too long)</summary>
        float maxLen;

        /// <summary>Cloth is a thigh length apron in front</summary>
        public bool frontApron;

        /// <summary>Cloth is a thigh length apron in back</summary>
        public bool backApron;

        /// <summary>Cloth is a leg length coat</summary>
        public bool longCoat;

        /// <summary>Character uses a cape</summary>
        public bool cape;

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CharPhysicsSetCloth()
        {
            // constructors
            rope = new RopeSimulation[LINES];
            for (int i = 0; i < rope.Length; i++)
            {
                rope[i] = new RopeSimulation(6, 0.1f, 1000f, 0.02f, .5f, new Common.Vector2(0, 10), 0.9f, 100f, .2f, 2, -1.5f);
            }

            // set bodycount
            clothDrawVec = new Common.Vector2[BODY_COUNT];

            // Set last draw loc
            lastDrawLoc = new Common.Vector2[LINES];
            for (int j = 0; j < rope.Length; j++)
            {
                lastDrawLoc[j] = rope[j].ropeConnectionPos;
            }

            // This length cap stays in effect until SetCellIdx derives one from the cell height.
            maxLen = 30;
        }

        #endregion


        #region Updating

        /// <summary>
        /// Change the connection point
        /// </summary>
        /// <param name="ropeIdx">The place on the cloth being updated.</param>
        /// <param name="loc">The location of the top of the cloth.</param>
        /// <param name="scale">The scale of all the cloth (basically for flipping horizontaly).</param>
        /// <param name="updateDraw">True if the character just moved (rather then just animated).</param>
        /// <param name="drawLoc">The drawloc of the spine connector.</param>
        /// <param name="cellIdx">The index of the cell that cloth draws</param>
        public void Set(
            int ropeIdx,
            Common.Vector2 loc,
            float scale,
            bool updateDraw,
            Common.Vector2 drawLoc,
            int cellIdx)
        {
            active = true;
            if (ropeIdx < rope.Length && ropeIdx > -1)
            {
                lastDrawLoc[ropeIdx] = rope[ropeIdx].ropeConnectionPos;
                scalar = .002f;
                // Connection points are stored in simulation space, which is pixel space times
                // scalar (.002). PrepareForDraw and Draw divide by scalar to get back to pixels,
                // so scalar must match on both sides.
                rope[ropeIdx].ropeConnectionPos = Common.ScrollManager.GetRealLoc(loc + drawLoc * scale) * scalar;

                if (!pActive)
                {
                    // Matching lastDrawLoc to the new connection gives a zero delta, so a
                    // non-moving PrepareForDraw does not shift the nodes this frame.
                    lastDrawLoc[ropeIdx] = rope[ropeIdx].ropeConnectionPos;
                    // With no anatomy under the cloth, the rope is laid straight down from the
                    // connection point. Each mass sits one spring length below the previous one,
                    // and mass 0 sits on the connection itself.
                    for (int i = 0; i < rope[ropeIdx].masses.Length; i++)
                        rope[ropeIdx].masses[i].pos = i > 0 ? rope[ropeIdx].masses[i - 1].pos + new Common.Vector2(0, rope[ropeIdx].springs[i - 1].springLength) : rope[ropeIdx].ropeConnectionPos;
                }
            }

            if (ropeIdx == 1)
            {
                // The spine connector follows the middle rope's location.
                spineConnector = loc;
            }

            PrepareForDraw(ropeIdx, updateDraw);
        }

        /// <summary>
        /// Sets the cell idx which is used for coliisions
        /// </summary>
        public void SetCellIdx(
            int partIdx,
            int cellIdx,
            int drawLayer,
            def.Frame frame,
            Cartographer.TextureSheet.XTexture baseTex,
            Cartographer.TextureSheet.XTexture clothesTex)
        {
            this.partIdx = partIdx;
            this.cellIdx = cellIdx;
            this.drawLayer = drawLayer;
            this.active = true;
            this.frontApron = false;
            this.backApron = false;
            this.longCoat = false;
            this.cape = false;
            
            // Determine max length
            float length = clothesTex.cell[cellIdx].srcRect.Height;
            // This caps each segment, measured in pixels, when DrawUpdate runs. For a 60 pixel
            // tall cell, no node may sit more than 120 pixels from the node above it.
            maxLen = length * 2f;

            // Increase spring length (I could not explain why this was true, but is)
            float f = .525f; 
            for (int i = 0; i < rope.Length; i++)
            {
                for (int j = 0; j < rope[i].springs.Length; j++)
                {
                    // Every spring is one sixth of the cell height, in simulation space, times
                    // .525. For a 120 pixel cell: 120 / 6 * .002 * .525 = .021. This uses whatever
                    // scalar holds at the time of the call.
                    rope[i].springs[j].springLength = (length / SEGS_PER_LINE) * scalar * f;
                }
            }

            switch (drawLayer)
            {
                case DRAW_LAYER_OVER_PANTS:
                    int pt = frame.GetOverPants(baseTex);
                    // The part index is only ever raised, never lowered, so the cloth draws over
                    // at least the pants part.
                    if (pt > this.partIdx)
                    {
                        this.partIdx = pt;
                    }
                    break;

                case DRAW_LAYER_FRONT:
                    // The front layer draws over the last part of the frame.
                    int lastPart = frame.parts - 1;
                    if (lastPart > this.partIdx)
                    {
                        this.partIdx = lastPart;
                    }
                    break;
            }
        }

        /// <summary>
        /// Resets a single rope of the cloth
        /// </summary>
        /// <param name="ropeIdx">The cloth piece being reset</param>
        internal void Reset(int ropeIdx)
        {
            // lastDrawLoc is resynced after the reset so the next non-moving PrepareForDraw does
            // not apply a stale delta.
            rope[ropeIdx].Reset();
            lastDrawLoc[ropeIdx] = rope[ropeIdx].ropeConnectionPos;
        }


        /// <summary>
        /// Prepares the simulation for drawing
        /// </summary>
        /// <param name="ropeIdx">The cloth piece currently being updated</param>
        internal void PrepareForDraw(int ropeIdx, bool updateDraw)
        {
            if (updateDraw)
            {
                // Draw slots are laid out as ropeIdx * SEGS_PER_LINE + i. With 3 ropes this fills
                // all 18 slots of BODY_COUNT. Only i == 0 meets the modulo test, so slot 0 of each
                // rope is the connection point.
                for (int i = 0; i < SEGS_PER_LINE; i++)
                    clothDrawVec[ropeIdx * SEGS_PER_LINE + i] =
                        i % SEGS_PER_LINE == 0 ? rope[ropeIdx].ropeConnectionPos / scalar :
                        rope[ropeIdx].masses[i].pos / scalar;
            }
            else
            {
                // When the character only animated, the existing draw nodes are moved by the
                // connection's change since lastDrawLoc. The whole line then shifts rigidly
                // instead of taking the new simulated positions.
                for (int i = 0; i < SEGS_PER_LINE; i++)
                    if (i % SEGS_PER_LINE == 0)
                        clothDrawVec[ropeIdx * SEGS_PER_LINE + i] = rope[ropeIdx].ropeConnectionPos / scalar;
                    else
                        clothDrawVec[ropeIdx * SEGS_PER_LINE + i] += (rope[ropeIdx].ropeConnectionPos - lastDrawLoc[ropeIdx]) / scalar;
            }
        }

        /// <summary>
        /// Sets the update time for then next draw update
        /// </summary>
        /// <param name="frameTime">Current elapsed frame time</param>
        public void Update(float frameTime)
        {
            updateTime = frameTime;
            // This counts down to zero or below, after which the velocity push in DrawUpdate
            // stops.
            if (capeImpetusFrame > 0)
            {
                capeImpetusFrame -= frameTime;
            }
        }

        /// <summary>
        /// Draws the simulation
        /// </summary>
        /// <param name="charDraw">The character being drawn</param>
        /// <param name="cTex">The texture to use</param>
        /// <param name="alpha">The alpha to draw the character with</param>
        public void Draw(
            CharDraw charDraw,
            Cartographer.TextureSheet.XTexture cTex,
            float alpha)
        {
            // Returning here leaves newChar untouched, so the reset still happens on the first
            // draw that has a texture.
            if(cTex.texture == null)
            {
                return;
            }

            // A new character, or cloth with no anatomy under it, is reset and redrawn from
            // scratch instead of carrying over stale positions.
            if (newChar || (active && !pActive))
            {
                newChar = false;
                for (int j = 0; j < rope.Length; j++)
                {
                    Reset(j);
                    PrepareForDraw(j, true);
                }
            }

            // Pass data of the rope simulation on to the actual display where it will be drawn
            for (int j = 0; j < rope.Length; j++)
            {
                // Mass 0 is pinned to the connection point before the nodes are sent on.
                rope[j].masses[0].pos = rope[j].ropeConnectionPos;
                for (int i = 0; i < rope[j].masses.Length; i++)
                {
                    // This is the same slot layout PrepareForDraw fills, so node indices and
                    // clothDrawVec indices line up.
                    int arrayIndex = j * SEGS_PER_LINE + i;
                    Common.Vector2 mass = Common.ScrollManager.GetScreenLoc(clothDrawVec[arrayIndex]);
                    CharPhysicsSetClothDraw.SetNode(j * SEGS_PER_LINE + i, mass, 1, alpha);
                }
            }
            CharPhysicsSetClothDraw.DrawCloth(charDraw, cTex, cTex.cell[cellIdx]);
        }

        /// <summary>
        /// Called when drawing a character
        /// Only called once a cycle so that simuation can iterate before being drawn.
        /// </summary>
        /// <param name="traj">Subject's trajectory</param>
        /// <param name="frameTime">The current frame elapsed time</param>
        /// <param name="groundY">The groung of the character</param>
        public void DrawUpdate(
            Common.Vector2 traj,
            float frameTime,
            float groundY)
        {
            // This returns early unless Update has set a positive time since the last run.
            if (updateTime <= 0)
            {
                return;
            }

            // While the impetus lasts, the top half of each rope's masses move at least traj.X *
            // .003 in the direction of travel. Faster masses are left alone.
            if (capeImpetusFrame > 0)
            {
                for (int j = 0; j < rope.Length; j++)
                    for (int i = 0; i < rope[j].masses.Length / 2; i++)
                    {
                        float f = traj.X * .003f;
                        if (traj.X > 0)
                        {
                            if (rope[j].masses[i].vel.X < f)
                                rope[j].masses[i].vel.X = f;
                        }
                        else
                        {
                            if (rope[j].masses[i].vel.X > f)
                                rope[j].masses[i].vel.X = f;
                        }
                    }
            }

            // The time step is snapped to fixed buckets. For example, 20 ms becomes 1/45 s and 40
            // ms becomes 1/30 s.
            scalar = .002f;

            // limits iterations (method of doing this)
            if (updateTime >= 28f / 1000f) { updateTime = 1f / 30f; }
            else if (updateTime >= 1f / 50f && updateTime < 28f / 1000f) { updateTime = 1f / 45f; }
            else if (updateTime < 1f / 50f && updateTime > 13f / 1000f) { updateTime = 1f / 60f; }
            else if (updateTime <= 13f / 1000f && updateTime > 9f / 1000f) { updateTime = 1f / 90f; }
            else if (updateTime <= 9f / 1000f) { updateTime = 1f / 120f; } // Limits

            float up = updateTime;
            // Clearing the time here makes the next call return early until Update runs again.
            updateTime = 0;

            // Set "up" to the forced time increment with which to iterate
            float upMax = 8 / 1000f;
            // The iteration count is always at least 1, so the division below always happens. With
            // 1/45 s: (int)(.0222 / .008) + 1 = 3 steps of about .0074 s. With 1/30 s: 5 steps of
            // about .0067 s.
            int itr = (int)(up / upMax) + 1; // Determine # of iterations
            if (itr != 0) { up /= itr; } // Determine "up"

            // Iterate
            for (int itrCount = 0; itrCount < itr; itrCount++)
            {
                for (int j = 0; j < rope.Length; j++)
                {
                    rope[j].Operate(up);
                }
            }

            for (int j = 0; j < rope.Length; j++)
            {
                for (int i = 1; i < rope[j].masses.Length; i++)
                {
                    // Check/correct to make sure the cloth is not going below the ground
                    if (groundY > 0)
                    {
                        // Nodes are clamped to the ground only when groundY is positive. Mass 0 is
                        // skipped because it is pinned to the connection.
                        if (rope[j].masses[i].pos.Y > groundY * scalar)
                        {
                            rope[j].masses[i].pos.Y = groundY * scalar;
                        }
                    }

                    // Correct the max length of every spring 
                    Common.Vector2 springLength =
                        ((rope[j].masses[i].pos - rope[j].masses[i - 1].pos) / scalar);
                    // Squared lengths are compared in pixel space so no square root is needed. An
                    // overlong segment is pulled back along its own direction to exactly maxLen.
                    if (springLength.LengthSquared() > maxLen * maxLen)
                    {
                        springLength.Normalize();
                        rope[j].masses[i].pos = rope[j].masses[i - 1].pos + 
                            springLength * maxLen * scalar;
                    }
                }
            }

            if (forceVec.X != 0 || forceVec.Y != 0)
            {
                for (int j = 0; j < rope.Length; j++)
                {
                    // LINES is used as the upper bound here, so only masses 1 and 2 are pushed.
                    // Each is pushed away from forceVec by 6 / i: 6 for mass 1 and 3 for mass 2.
                    for (int i = 1; i < LINES; i++)
                    {
                        Common.Vector2 n = rope[j].masses[i].pos - (forceVec * scalar);
                        if (n.LengthSquared() > 0)
                        {
                            n.Normalize();
                            rope[j].masses[i].vel += n * (6f / i);
                        }
                    }
                }

                // The force is cleared so it acts for one update only.
                forceVec.X = forceVec.Y = 0;
            }

        }


        #endregion


        
        #region Copy


        /// <summary>
        /// Returns a copy of this class
        /// </summary>
        internal CharPhysicsSetCloth Copy()
        {
            // The constructor builds fresh ropes, and these are replaced by copies of this set's
            // ropes. newChar, pActive, partIdx, drawLayer and the apron, coat and cape flags are
            // not copied, so the copy keeps the constructor defaults for them.
            CharPhysicsSetCloth o = new CharPhysicsSetCloth();
            for (int i = 0; i < o.rope.Length; i++)
            {
                o.rope[i] = rope[i].Copy();
            }
            o.spineConnector = spineConnector;
            o.cellIdx = cellIdx;
            o.scalar = scalar;
            o.clothDrawVec = new Common.Vector2[clothDrawVec.Length];
            for (int i = 0; i < o.clothDrawVec.Length; i++)
            {
                o.clothDrawVec[i] = clothDrawVec[i];
            }
            o.lastDrawLoc = (Common.Vector2[])lastDrawLoc.Clone();
            o.updateTime = updateTime;
            o.capeImpetusFrame = capeImpetusFrame;
            o.legFace = legFace;
            o.legSlope = legSlope;
            o.forceVec = forceVec;
            o.active = active;
            o.clothType = clothType;
            o.maxLen = maxLen;

            return o;
        }

        #endregion



        #region Utility Functions



        /// <summary>
        /// Pushes the cloth nodes (if the operation is valid) towards representive points
        /// on the character body so that there is no clipping.
        /// </summary>
        /// <param name="charDraw">The character being drawn</param>
        /// <param name="face">The facing of the character</param>
        /// <param name="frameTime">The current frame elapsed time</param>
        internal void UpdateClothBounds(CharDraw charDraw, int face, float frameTime)
        {
            // A joint X at or below -1000 means that joint is unavailable. If any of the six is
            // unavailable, no push is done at all.
            if (charDraw.blueHip.X <= -1000 || charDraw.blueKnee.X <= -1000 || charDraw.blueFoot.X <= -1000 ||
                charDraw.redHip.X <= -1000 || charDraw.redKnee.X <= -1000 || charDraw.redFoot.X <= -1000)
            {
                return;
            }
            Common.Vector2 blueHip = Common.ScrollManager.GetRealLoc(charDraw.blueHip) * scalar;
            Common.Vector2 blueKnee = Common.ScrollManager.GetRealLoc(charDraw.blueKnee) * scalar;
            Common.Vector2 blueFoot = Common.ScrollManager.GetRealLoc(charDraw.blueFoot) * scalar;
            Common.Vector2 redHip = Common.ScrollManager.GetRealLoc(charDraw.redHip) * scalar;
            Common.Vector2 redKnee = Common.ScrollManager.GetRealLoc(charDraw.redKnee) * scalar;
            Common.Vector2 redFoot = Common.ScrollManager.GetRealLoc(charDraw.redFoot) * scalar;

            // Pass 0 pairs rope 0 with the blue leg and pass 1 pairs rope 2 with the red leg. The
            // middle rope is never pushed directly and only receives velocity in PushClothNodes.
            for (int i = 0; i < 2; i++)
            {
                // Determine where to push cloth nodes (based on backApron and frontApron characteristics)
                int num = 0;
                Common.Vector2 hip, knee, foot;
                bool pushLeft = false, pushRight = false;
                if (i == 0)
                {
                    num = 0;
                    hip = blueHip;
                    knee = blueKnee;
                    foot = blueFoot;
                }
                else
                {
                    num = 2;
                    hip = redHip;
                    knee = redKnee;
                    foot = redFoot;
                }
                // An apron is pushed toward the side it hangs on, which depends on facing.
                // frontApron wins if both apron flags are set.
                if (face == def.Frame.LEFT)
                {
                    if (frontApron)
                    {
                        pushLeft = true;
                    }
                    else if (backApron)
                    {
                        pushRight = true;
                    }
                }
                else
                {
                    if (frontApron)
                    {
                        pushRight = true;
                    }
                    else if (backApron)
                    {
                        pushLeft = true;
                    }
                }
                // Create frontMids and backMids for a longCoat
                if (longCoat || cape)
                {
                    Common.Vector2 midVec = new Common.Vector2(16, 0) * scalar;
                    if (cape)
                    {
                        midVec = new Common.Vector2(24, 0) * scalar;
                    }
                    // For a long coat or cape, rope 2 follows whichever leg is further back. It is
                    // offset 16 pixels back, or 24 for a cape, so the cloth stays behind both
                    // legs.
                    if (face == def.Frame.RIGHT && num == 2)
                    {
                        pushLeft = true;
                        knee = (redKnee.X < blueKnee.X ? redKnee : blueKnee) - midVec;
                        foot = (redFoot.X < blueFoot.X ? redFoot : blueFoot) - midVec;
                        hip = (redHip.X < blueHip.X ? redHip : blueHip) - midVec;
                    }
                    if (face == def.Frame.LEFT && num == 2)
                    {
                        pushRight = true;
                        knee = (redKnee.X > blueKnee.X ? redKnee : blueKnee) + midVec;
                        foot = (redFoot.X > blueFoot.X ? redFoot : blueFoot) + midVec;
                        hip = (redHip.X > blueHip.X ? redHip : blueHip) + midVec;
                    }
                }
                // The angle is brought into the range -π to π before the range test.
                float angle = Common.Trig.GetAngle(knee, hip);
                if (angle > (float)Math.PI)
                {
                    angle -= (float)(2 * Math.PI);
                }
                if (angle < -(float)Math.PI)
                {
                    angle += (float)(2 * Math.PI);
                }
                // Pushing happens only when the thigh angle is between .5 and π - .5. Outside that
                // range, both push flags are cleared for this rope.
                if (!(angle > .5f && angle < 2.6415927f)) // Too big couldnt reach, too small was blocked by arm
                {
                    pushLeft = false; pushRight = false; // Cloth Crossing Self (cape)
                }

                RopeSimulation curRope = rope[num];
                RopeSimulation midRope = rope[1];
                if (pushLeft || pushRight)
                {
                    // Each node is tested against three stacked segments: connection to hip, hip
                    // to knee, and knee to foot. The half-open Y ranges mean a node is handled by
                    // at most one of them.
                    for (int i2 = 1; i2 < curRope.masses.Length; i2++)
                    {
                        // Push cloth hip to knee along line
                        PushClothNodes(curRope, midRope, i2, curRope.ropeConnectionPos, hip, pushLeft, pushRight, frameTime);

                        // Push cloth knee to foot along line
                        PushClothNodes(curRope, midRope, i2, hip, knee, pushLeft, pushRight, frameTime);

                        // Push cloth foot to ground below along line
                        PushClothNodes(curRope, midRope, i2, knee, foot, pushLeft, pushRight, frameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes aprons/coats away from the character
        /// </summary>
        /// <param name="rp">The rope simulation.</param>
        /// <param name="midRope">Middle cluj.</param>
        /// <param name="i">Which node along the rope is being pushed back.</param>
        /// <param name="topVec">The top of the line's location.</param>
        /// <param name="bottomVec">The bottom of the line's location.</param>
        /// <param name="pushLeft">True if the node should be pushed to the left (negative X).</param>
        /// <param name="pushRight">True if the node should be pushed to the right (positive X).</param>
        /// <param name="frameTime">The current elapsed frame time.</param>
        private void PushClothNodes(
            RopeSimulation rp,
            RopeSimulation midRope,
            int i,
            Common.Vector2 topVec,
            Common.Vector2 bottomVec,
            bool pushLeft,
            bool pushRight,
            float frameTime)
        {
            // A node is handled only when its Y lies in [top, bottom). That range is empty when
            // top and bottom have the same Y, so the division below never divides by zero.
            if (rp.masses[i].pos.Y >= topVec.Y && rp.masses[i].pos.Y < bottomVec.Y)
            {
                float lineX = topVec.X + (bottomVec.X - topVec.X) *
                    ((rp.masses[i].pos.Y - topVec.Y) / (bottomVec.Y - topVec.Y));
                // The offset is taken before the clamp, so the velocity change reflects how far
                // the node crossed the line.
                float dif = rp.masses[i].pos.X - lineX;
                bool pushed = false;
                if (pushLeft)
                {
                    if (rp.masses[i].pos.X > lineX)
                    {
                        rp.masses[i].pos.X = lineX;
                        pushed = true;
                    }
                }
                else if (pushRight)
                {
                    if (rp.masses[i].pos.X < lineX)
                    {
                        rp.masses[i].pos.X = lineX;
                        pushed = true;
                    }
                }
                if (pushed)
                {
                    // Pushed nodes get a velocity against their overshoot. The matching node on
                    // the middle rope gets half of it, so the middle follows the side being
                    // pushed.
                    rp.masses[i].vel.X -= dif * frameTime * 1000f;
                    midRope.masses[i].vel.X -= dif * frameTime * 500f;
                }
            }
        }


        #endregion

    }
}
