/*
 * Handles a character getting onto, moving along and leaving ladders on a grid of 64-unit columns
 * and 48-unit rows, where collision codes 10 and 11 from CharCols mark ladder cells. CheckLadderOn
 * walks a player toward a ladder's top or bottom entry point. Once the player is there, it snaps
 * the player into place, sets state 4 and starts an entry animation. JumpOnLadder grabs a ladder
 * in midair, and Update reacts to input while a ladder animation plays. The other internal methods
 * each apply the position, state and animation change named after one ladder animation, and
 * climbing moves in 96-unit steps, two rows at a time.
 */
using Common;
using ProjectMage.gamestate;
using ProjectMage.map.arena;

namespace ProjectMage.character
{
    public class CharLadder
    {

        /// <summary>
        /// Character whose position, facing, trajectory, state and animation every method here
        /// reads and writes.
        /// </summary>
        Character c;

        public CharLadder(Character c)
        {
            this.c = c;
        }

        public void CheckLadderOn(float frameTime)
        {

            // Only player-controlled characters (non-negative playerIdx) can mount a ladder this
            // way.
            if (c.playerIdx < 0) return;

            bool inArena = false;
            float leftArena = -1, rightArena = -1;

            // When the active arena contains the character, its left and right edges later veto
            // any ladder entry whose snapped X would lie on or outside them; the -1 defaults go
            // unused otherwise.
            if ((int)ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
            {
                MapArena arena = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.arena[(int)ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active];
                if (arena.IsInRect(c.loc))
                {
                    inArena = true;
                    leftArena = arena.rect.X;
                    rightArena = arena.rect.Right;
                }
            }
            
            if (c.keys.keyUp)
            {

                // Probe 4 units above the feet; only codes 10 and 11 start the upward entry, and
                // the code picks the side: 10 gives side 1, 11 gives side 0.
                int gCol = CharCols.GetCol(c.loc + new Vector2(0, -4));
                if (gCol == 11 || gCol == 10)
                {

                    int side = 0;
                    switch (gCol)
                    {
                        case 10:
                            side = 1;
                            break;
                        case 11:
                            side = 0;
                            break;
                    }
                    // Entry X is the centre of the current 64-unit column nudged 5 units by side:
                    // X 200 with side 1 gives 3*64+32-5 = 219, which lies in column 3.
                    float ladderTop = (int)(c.loc.X / 64) * 64 + 32 + (side - 0.5f) * -10;
                    int ladderTopCol = (int)(ladderTop / 64);

                    float newX = ladderTop;
                    // Both branches give the centre of ladderTopCol (col*64+32 equals
                    // (col+1)*64-32), e.g. 224 for column 3.
                    if (c.face == 1)
                    {
                        newX = ladderTopCol * 64 + 32;
                    }
                    else
                    {
                        newX = (ladderTopCol + 1) * 64 - 32;
                    }

                    if (inArena && (newX <= leftArena || newX >= rightArena)) return;

                    c.face = side;
                    c.traj.X = 0;
                    // Slide toward ladderTop at 500 units per second, clamping so the position
                    // lands exactly on it instead of overshooting.
                    if (c.loc.X < ladderTop)
                    {
                        c.loc.X += frameTime * 500.0f;
                        if (c.loc.X > ladderTop)
                        {
                            c.loc.X = ladderTop;
                        }
                    }
                    else if (c.loc.X > ladderTop)
                    {
                        c.loc.X -= frameTime * 500.0f;
                        if (c.loc.X < ladderTop)
                        {
                            c.loc.X = ladderTop;
                        }
                    }

                    // Exact equality holds because the clamp above assigns ladderTop itself; only
                    // then does the character snap to newX and switch to state 4.
                    if (c.loc.X == ladderTop)
                    {
                        c.loc.X = newX;
                        
                        c.anim.SetAnim("ladderupon", false, true);
                        c.state = 4;
                    }
                    
                }
                
            }
            else if (c.keys.keyDown)
            {

                // Probe 32 units left and right, 4 below the feet: code 10 on the left or 11 on
                // the right starts the downward entry, and the left check wins when both match.
                int gColL = CharCols.GetCol(c.loc + new Vector2(-32, 4));
                int gColR = CharCols.GetCol(c.loc + new Vector2(+32, 4));

                if (gColL == 10 || gColR == 11)
                {

                    int side = 0;
                    if (gColL == 10)
                    {
                        side = 0;
                    }
                    else
                    {
                        side = 1;
                    }

                    // Same column centre as the upward case but nudged the other way: for X 200,
                    // side 0 gives 219 and side 1 gives 229.
                    float ladderTop = (int)(c.loc.X / 64) * 64 + 32 + (side - 0.5f) * 10;
                    int ladderTopCol = (int)(ladderTop / 64);

                    float newX = ladderTop;
                    // Snap to the centre of the neighbouring column: with X 200, a left match
                    // gives 2*64+32 = 160 and a right match gives 5*64-32 = 288.
                    if (gColL == 10)
                    {
                        newX = (ladderTopCol - 1) * 64 + 32;
                    }
                    else
                    {
                        newX = (ladderTopCol + 2) * 64 - 32;
                    }

                    if (inArena && (newX <= leftArena || newX >= rightArena)) return;
                    
                    c.face = side;

                    if (c.loc.X < ladderTop)
                    {
                        c.loc.X += frameTime * 500.0f;
                        if (c.loc.X > ladderTop)
                        {
                            c.loc.X = ladderTop;
                        }
                    }
                    else if (c.loc.X > ladderTop)
                    {
                        c.loc.X -= frameTime * 500.0f;
                        if (c.loc.X < ladderTop)
                        {
                            c.loc.X = ladderTop;
                        }
                    }

                    if (c.loc.X == ladderTop)
                    {

                        c.state = 4;
                        c.anim.SetAnim("ladderdownon", false, true);
                        c.loc.X = newX;
                        // Facing is flipped after the snap, so the character ends up facing
                        // opposite to the side it walked in with.
                        c.face = 1 - c.face;
                    }
                }

            }

        }

        internal void Update(float frameTime)
        {

            // Jump and roll work in any of the three climbing animations, while the stepping below
            // only runs in the resting "ladder" animation.
            if (c.anim.animName == "ladder" ||
                c.anim.animName == "ladderup" ||
                c.anim.animName == "ladderdown")
            {

                if (c.keys.keyJump)
                {
                    // (face - 0.5) is a sign of -0.5 or +0.5: facing 1 shifts X by -50 and sets a
                    // velocity of +50 on X and 200 upward.
                    c.loc.X += (c.face - 0.5f) * -100.0f;
                    c.traj = new Vector2((c.face - 0.5f) * 100.0f, -200.0f);
                    c.anim.SetAnim("fly", false, true);
                    c.update.noladderFrame = 0.5f;
                    c.state = 1;
                    // If the Y that ScrollManager.GetRealLoc gives for the draw centre lies within
                    // 64 units above the feet, the character is moved to 52 below it.
                    float scrollTop = ScrollManager.GetRealLoc(c.draw.drawCenter, 0).Y;
                    if (scrollTop > c.loc.Y - 64 && scrollTop < c.loc.Y)
                    {
                        c.loc.Y = scrollTop + 52;
                    }
                    return;
                }
                else if (c.keys.keyRoll && !c.keys.keyUp)
                {
                    // Roll without up probes 8 units to one side of the feet ((face-0.5)*-16 is -8
                    // when facing 1) and 4 below; a ladder code there starts a slide and drops the
                    // character 96 units.
                    int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 4));
                    switch (gCol)
                    {
                        case 10:
                        case 11:
                            c.anim.SetAnim("slidedstart", false, true);
                            c.loc.Y += 48 * 2;
                            return;
                    }
                }
            }

            if (c.anim.animName == "ladder")
            {

                if (c.keys.keyUp)
                {

                    c.anim.SetAnim("ladderup", false, true);

                    // Probe 240 units above the feet at the same 8-unit offset; with no ladder
                    // code there the top is reached, so the climb ends with "ladderupoff" and a
                    // 144-unit lift.
                    float feetTopY = -48.0f - 96 * 2;
                    int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, feetTopY));
                    
                    switch (gCol)
                    {
                        case 10:
                        case 11:
                            break;
                        default:
                            c.anim.SetAnim("ladderupoff", false, true);
                            c.loc.Y += -48.0f - 96;
                            break;
                    }

                }
                if (c.keys.keyDown)
                {

                    // Probe 100 units below the feet; the character steps down 96 either way, and
                    // a non-ladder code there ends the climb in state 0.
                    int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 48.0f * 2 + 4));

                    switch (gCol)
                    {
                        case 10:
                        case 11:
                            c.anim.SetAnim("ladderdown", false, true);
                            c.loc.Y += 96;
                            break;
                        default:
                            c.loc.Y += 96;
                            c.anim.SetAnim("ladderdownoff", false, true);
                            c.state = 0;
                            c.traj.X = 0;
                            break;
                    }
                }

            }

        }

        /// <summary>
        /// Tries to attach a midair player to a ladder and returns true on success; gCol only
        /// chooses the facing, while the ladder test reads the map cell four rows above the
        /// character.
        /// </summary>
        public bool JumpOnLadder(int gCol)
        {

            if (c.playerIdx < 0)
            {
                return false;
            }

            // cant grab ladders while you're dying
            if (c.dyingFrame > 0)
            {
                return false;
            }

            // Grid cell of the character (64-unit columns, 48-unit rows); j must be at least 4 so
            // the row four above exists.
            int i = (int)(c.loc.X / 64);
            int j = (int)(c.loc.Y / 48);

            if (j >= 4)
            {

                if (ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[i, j - 4].col == 11 ||
                    ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[i, j - 4].col == 10)
                {

                    // Scan down from the character's own row, at most 100 rows and never past
                    // yUnits, for the first non-ladder cell; if none is found k stays -1 and
                    // nothing is grabbed.
                    int k = -1;
                    for (int k2 = 0; k2 < 100; k2++)
                    {
                        if (j + k2 < GameSessionMgr.gameSession.mapMgr.map.yUnits)
                        {
                            int newGCol = CharCols.GetCol(i, j + k2);
                            if (newGCol != 11 && newGCol != 10)
                            {
                                k = k2;
                                break;
                            }
                        }
                    }

                    if (k != -1)
                    {

                        c.anim.SetAnim("ladder", false, true);

                        // Both branches put X at the centre of column i (i*64+32); only the facing
                        // differs.
                        if (gCol == 11)
                        {
                            c.loc.X = i * 64 + 32;
                            c.face = 0;
                        }
                        else
                        {
                            c.loc.X = ((i + 1) * 64) - 32;
                            c.face = 1;
                        }

                        c.traj.X = 0;
                        // Raise Y one row when k is odd so the distance to the ladder's bottom is
                        // a whole number of two-row steps: j 10 and k 3 give Y = 9*48 = 432.
                        c.loc.Y = (j - (k % 2)) * 48;
                        c.state = 4;

                        return true;
                    }

                }
            }
            return false;
        }
        
        /// <summary>
        /// Moves the character 144 units down onto the ladder, and continues straight into
        /// "ladderdown" with a further 96 units while down is held.
        /// </summary>
        internal void LadderDownOn()
        {
            c.loc.Y += (48.0f * 3);
            if (c.keys.keyDown)
            {
                c.loc.Y += (48.0f * 2);
                c.anim.SetAnim("ladderdown", false, true);
                c.anim.key = -1;
            }
            else
            {
                c.anim.SetAnim("ladder", false, true);
            }
        }

        /// <summary>
        /// Leaves the top of the ladder by stepping 80 units sideways: (face - 0.5) * 160 is +80
        /// for facing 1 and -80 for facing 0.
        /// </summary>
        internal void LadderUpOff()
        {
            c.state = 0;
            c.anim.SetAnim("idle", false, true);
            c.loc.X += (c.face - 0.5f) * (64.0f * 2.5f);
            c.traj.X = 0;
        }

        /// <summary>
        /// Enters the ladder from below in state 4, 96 units higher, with no horizontal velocity.
        /// </summary>
        internal void LadderUpOn()
        {
            c.state = 4;
            c.anim.SetAnim("ladder", false, true);
            c.traj.X = 0;
            c.loc.Y -= 48 * 2;
        }

        internal void LadderDownOff()
        {
            c.state = 0;
            c.anim.SetAnim("idle", false, true);
            c.traj.X = 0;
        }

        /// <summary>
        /// Advances a downward climb or slide by one 96-unit step, checking 100 units below the
        /// feet (8 units to the side) for more ladder.
        /// </summary>
        internal void LadderDown()
        {
            string animName = c.anim.animName;
            if (animName == "slidedstart" || animName == "slided")
            {
                int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 48.0f * 2 + 4));
                switch (gCol)
                {
                    case 10:
                    case 11:
                        if (c.keys.keyUp)
                        {
                            c.anim.SetAnim("ladder", false, true);
                        }
                        else
                        {
                            // Restarting "slided" would reset its frame, so the current frame is
                            // saved and restored to keep the slide animation continuous.
                            float frame = c.anim.frame;
                            c.anim.SetAnim("slided", true, true);
                            c.anim.frame = frame;
                            c.anim.key = -1;
                            c.loc.Y += 48 * 2;
                        }
                        break;
                    default:
                        c.anim.SetAnim("slidedoff", false, true);
                        c.state = 0;
                        c.traj.X = 0;
                        c.anim.key = -1;
                        // At the bottom of a slide the character is placed on the ground height
                        // CharCols reports for its location.
                        c.loc.Y = CharCols.GetGround(c.loc);
                        break;
                }
            }
            else
            {
                if (c.keys.keyDown)
                {
                    int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, 48.0f * 2 + 4));
                    switch (gCol)
                    {
                        case 10:
                        case 11:
                            c.loc.Y += 96;
                            break;
                        default:
                            c.loc.Y += 96;
                            c.anim.SetAnim("ladderdownoff", false, true);
                            c.state = 0;
                            c.traj.X = 0;
                            c.anim.key = -1;
                            break;
                    }
                }
                else
                {
                    c.anim.SetAnim("ladder", false, true);
                }
            }
        }

        /// <summary>
        /// Applies a 96-unit upward step, then either keeps climbing, exits over the top like
        /// Update does (240-unit probe, 144-unit lift), or returns to the resting animation when up
        /// is released.
        /// </summary>
        internal void LadderUp()
        {
            c.loc.Y -= 48.0f * 2;
            if (c.keys.keyUp)
            {
                
                float feetTopY = -48.0f - 96 * 2;
                int gCol = CharCols.GetCol(c.loc + new Vector2((c.face - 0.5f) * -16, feetTopY));

                switch (gCol)
                {
                    case 10:
                    case 11:
                        break;
                    default:
                        c.anim.SetAnim("ladderupoff", false, true);
                        c.loc.Y += -48.0f - 96;
                        break;
                }

            }
            else
            {
                c.anim.SetAnim("ladder", false, true);
            }
        }


        /// <summary>
        /// Same step as LadderDown, with smoothLerp set on the character's drawing.
        /// </summary>
        internal void LadderSlide()
        {
            LadderDown();
            c.draw.smoothLerp = true;
        }
    }
}
