/*
 * Resolves a world position against the tile collision grid of the current session map, where each
 * cell is 64 units wide and 48 tall and carries a collision code and a layer. Point queries
 * (GetCol, QuickTestCol, TestCol, GetLayer) read one cell. Surface queries (GetMinY, GetGround,
 * GetLedgeY, TestLedge) turn a code into a Y position, using a flat top for some codes and a line
 * across the cell for the slope codes 2, 3, 6, 7, 8 and 9. CheckLargeCollision samples points
 * around a monster's outline through QuickTestCol. CheckCharCols applies grab and execution
 * positioning, then pushes overlapping characters apart by changing their horizontal trajectories.
 */
using SalmonMaps;
using Common;
using Bestiary.monsters;
using Bestiary.monsters.types;
using ProjectMage.Monsters;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.gamestate;

namespace ProjectMage.character
{
    public class CharCols
    {
        /// <summary>
        /// Returns the layer of the cell under v, or 0 when v falls outside the grid.
        /// </summary>
        public static int GetLayer(Vector2 v)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            // A point becomes a cell by dividing by the cell size and truncating, so (130, 100) is
            // cell (2, 2).
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;
            float yF = (v.Y - (tY * 48f)) / 48f;
            
            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                return gameMap.col[tX, tY].layer;
            }

            return 0;
        }

        /// <summary>
        /// Walks down from v one cell height at a time until it meets a cell that counts as ground,
        /// then returns that cell's surface Y from GetMinY. If nothing is found before passing the
        /// map's bottom edge, it returns the bottom edge (yUnits * 48).
        /// </summary>
        public static float GetGround(Vector2 v)
        {
            do
            {
                // A NaN coordinate would make the cell index meaningless, so the search stops at
                // once and reports 0.
                if (float.IsNaN(v.X))
                    return 0;

                if (float.IsNaN(v.Y))
                    return 0;

                // With falling true and dropFrame 0, every code that TestCol treats as
                // conditionally solid counts as solid here.
                if (CharCols.TestCol(v, true, 0))
                {
                    return GetMinY(v);
                }

                int col = CharCols.GetCol(v);

                // TestCol counts codes 6 and 7 only below their slope line, so a probe above the
                // line would miss them; this makes any point in those cells count as ground, and
                // GetMinY then gives the line's height.
                if ((col == 6) || (col == 7))
                {
                    return CharCols.GetMinY(v);
                }

                // Moves the probe down exactly one cell; the X stays fixed, so the search runs
                // down a single column.
                v.Y += 48;

            } while (v.Y <= GameSessionMgr.gameSession.mapMgr.map.yUnits * 48);

            return GameSessionMgr.gameSession.mapMgr.map.yUnits * 48;
        }

        /// <summary>
        /// Random source shared by CheckCharCols for AI pacing turns.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Returns true and sets c's Y to the top edge of the destination cell when moving from
        /// pLoc to v enters a code-5 cell from a cell that is not code 5. Both positions must lie
        /// inside the grid, or nothing changes and the result is false.
        /// </summary>
        internal static bool TestLedge(Vector2 pLoc, Vector2 v, Character c)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            
            int pTileX = (int)(pLoc.X / 64f);
            int pTileY = (int)(pLoc.Y / 48f);
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits)
                && (pTileX >= 0) && (pTileY >= 0) && (pTileX < gameMap.xUnits)
                && (pTileY < gameMap.yUnits))
            {
                if ((gameMap.col[pTileX, pTileY].col != 5) &&
                    (gameMap.col[tX, tY].col == 5))
                {
                    // tY * 48 is the top edge of the code-5 cell, so the character is placed on
                    // its upper surface.
                    c.loc.Y = tY * 48;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the surface Y for the cell under v: the cell top for flat codes, a point on the
        /// slope line for slope codes, and v.Y itself for codes the switch does not list. X is
        /// clamped into the grid, so positions past either side edge read the nearest edge column.
        /// </summary>
        public static float GetMinY(Vector2 v)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;
            float yF = (v.Y - (tY * 48f)) / 48f;
            
            // Clamping X lets the edge columns extend past the map sides, while Y is left alone.
            if (tX < 0)
                tX = 0;
            if (tX >= gameMap.xUnits)
                tX = gameMap.xUnits - 1;

            // tY > 0 is required here because the next step reads the cell above (tY - 1).
            if ((tX >= 0) && (tY > 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits * 2))
            {
                // When a solid code-1 cell sits under a code-2 or code-3 slope, the surface comes
                // from the slope above, so the lookup moves up one row.
                if (gameMap.col[tX, tY].col == 1)
                {
                    if ((gameMap.col[tX, tY - 1].col == 2) ||
                        (gameMap.col[tX, tY - 1].col == 3))
                    {
                        if (yF < 10)
                        {
                            // Lowering tY by one and raising yF by one keeps tY * 48 + yF * 48
                            // equal to v.Y, so the default result below still returns the original
                            // Y.
                            tY--;
                            yF++;
                        }
                    }
                }
            }

            // Starting from yF means that a code the switch does not handle returns v.Y unchanged,
            // so the point is treated as being on its own surface.
            float floor = yF;

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits * 2))
            {
                // Codes from 100 up to but not including 1100 are entries in the session's rotWood
                // list (see TestCol) and are treated as a flat top here.
                if ((gameMap.col[tX, tY].col >= 100) &&
                    (gameMap.col[tX, tY].col < 1100))
                {
                    floor = 0;
                }
                else
                {
                    switch (gameMap.col[tX, tY].col)
                    {
                        case 0:
                            floor = 0;
                            break;

                        case 1: case 4: case 5: case 15:
                            floor = 0;
                            break;

                        // For codes 2, 6 and 8 the surface is at the cell bottom when xF is 0 and
                        // at the top when xF is 1; at xF = 0.25 it is 0.75 of a cell down.
                        case 2:
                            floor = (1f - xF);
                            break;

                        // For codes 3, 7 and 9 the slope runs the other way: at the top when xF is
                        // 0 and at the bottom when xF is 1.
                        case 3:
                            floor = xF;
                            break;

                        case 6:
                            floor = (1f - xF);
                            break;

                        case 7:
                            floor = xF;
                            break;

                        case 8:
                            floor = (1f - xF);
                            break;

                        case 9:
                            floor = xF;
                            break;

                        case 21:
                            floor = 0;
                            break;
                        case 90:
                            floor = 0;
                            break;
                        case 91:
                            floor = 0;
                            break;
                        case 92:
                            floor = 0;
                            break;
                        case 93:
                            floor = 0;
                            break;
                        case 94:
                            floor = 0;
                            break;
                        case 95:
                            floor = 0;
                            break;
                        case 96:
                            floor = 0;
                            break;
                        case 97:
                            floor = 0;
                            break;
                        case 98:
                            floor = 0;
                            break;
                        case 99:
                            floor = 0;
                            break;                            
                    }
                }
            }

            // Converts back to world Y; for example, cell row 2 with floor 0.5 gives 96 + 24 =
            // 120.
            return (tY * 48f) + (floor * 48f);
        }

        /// <summary>
        /// Returns the slope code under the character's position, or 0 when it is not on a slope.
        /// It also returns the code of the cell below when the character is low inside an empty
        /// cell.
        /// </summary>
        public static int GetGroundCol(Character c)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int tX = (int)(c.loc.X / 64f);
            int tY = (int)(c.loc.Y / 48f);

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                switch (gameMap.col[tX, tY].col)
                {
                    // Only the slope codes are reported directly; any other code in the
                    // character's own cell falls through to 0.
                    case 2: return gameMap.col[tX, tY].col;
                    case 3: return gameMap.col[tX, tY].col;
                    case 6: return gameMap.col[tX, tY].col;
                    case 7: return gameMap.col[tX, tY].col;
                    case 8: return gameMap.col[tX, tY].col;
                    case 9: return gameMap.col[tX, tY].col;

                    // In an empty cell, a character more than 12 units below the cell top reports
                    // the code of the cell beneath, whatever it is. This is skipped on the bottom
                    // row so the lookup stays inside the grid.
                    case 0:
                        if (tY < gameMap.yUnits - 1)
                        {
                            if ((c.loc.Y % 48) > 12)
                                return gameMap.col[tX, tY + 1].col;
                        }
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Fast solidity test that treats codes 1, 2 and 3 as fully solid everywhere in the cell,
        /// ignoring slope lines, falling state and drop timing. Points outside the grid are not
        /// solid.
        /// </summary>
        public static bool QuickTestCol(Vector2 v)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;
            float yF = (v.Y - (tY * 48f)) / 48f;
            
            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                int c = gameMap.col[tX, tY].col;
                
                switch (c)
                {
                    case 1: case 2: case 3: 
                        return true;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the raw collision code of the cell under v, or 0 outside the grid.
        /// </summary>
        public static int GetCol(Vector2 v)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;
            float yF = (v.Y - (tY * 48f)) / 48f;
            
            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                return gameMap.col[tX, tY].col;
            }

            return 0;
        }

        /// <summary>
        /// Same as the Vector2 overload, but takes cell indices directly.
        /// </summary>
        public static int GetCol(int tX, int tY)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                return gameMap.col[tX, tY].col;
            }

            return 0;
        }

        /// <summary>
        /// Computes the Y at which a character moving horizontally from p to v should land when it
        /// crosses into another column along a slope. The row is chosen from the slope code of the
        /// starting cell, then the surface Y is read from the cell at that row. Returns v.Y
        /// unchanged when no handled surface is found.
        /// </summary>
        internal static float GetLedgeY(Vector2 p, Vector2 v)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int pX = (int)(p.X / 64f);
            int pY = (int)(p.Y / 48f);
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;

            int col = 0;

            // Only X is clamped. pX is not clamped, so a start point past the side edges fails the
            // bounds test and returns v.Y.
            if (tX < 0)
                tX = 0;

            if (tX >= gameMap.xUnits)
                tX = gameMap.xUnits - 1;

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits * 2)
                && (pX >= 0) && (pY >= 0) && (pX < gameMap.xUnits) && (pY < gameMap.yUnits * 2))
            {
                // The code of the unadjusted target cell, used below to detect a code-8 or code-9
                // target.
                col = gameMap.col[tX, tY].col;

                // Moving right, a 2/6/8 slope reaches the cell top at its right edge, so the next
                // surface is one row up; a 3/7 slope reaches the bottom, so it continues one row
                // down.
                if (tX > pX)
                {
                    switch (gameMap.col[pX, pY].col)
                    {
                        case 2: case 6: case 8:
                            tY = pY - 1;
                            break;
                        case 3: case 7:
                            tY = pY + 1;
                            break;
                        // For code 9, the probe reads the cell that holds the point just above v.
                        // The row drops by one unless that cell is empty (0) or a code-6 slope, in
                        // which case the target row is kept.
                        case 9:
                            int testCol = (int)((v.Y - 1)/ 48f);
                            if (testCol < 0)
                                tY = pY + 1;
                            else
                            {
                                if ((gameMap.col[tX, testCol].col != 0) &&
                                    (gameMap.col[tX, testCol].col != 6))
                                {
                                    tY = pY + 1;
                                }
                            }
                            break;
                    }
                }

                // Moving left mirrors the rightward case: 2/6 slopes end at the cell bottom on
                // their left edge (row below), and 3/7/9 end at the top (row above).
                if (tX < pX)
                {
                    switch (gameMap.col[pX, pY].col)
                    {
                        case 2:  case 6:
                            tY = pY + 1;
                            break;
                        // For code 8, the target row is kept only when the cell holding the point
                        // just above v is empty or code 7; otherwise, including when that point is
                        // above the map, the row drops by one.
                        case 8:
                            int testCol = (int)((v.Y - 1) / 48f);

                            if (testCol >= 0)
                            {
                                if ((gameMap.col[tX, testCol].col == 0) ||
                                    (gameMap.col[tX, testCol].col == 7))
                                {
                                    break;
                                }
                            }

                            tY = pY + 1;
                            break;
                        case 3: case 7: case 9:
                            tY = pY - 1;
                            break;
                    }
                }

                // When the target is a code-8 or code-9 cell with empty space just above v, the
                // character is placed on the top edge of the chosen row instead of on the slope
                // line.
                if ((col == 8) || (col == 9))
                {
                    int testCol = (int)((v.Y - 1) / 48f);
                    if (testCol >= 0)
                    {
                        if (gameMap.col[tX, testCol].col == 0)
                            return tY * 48f;
                    }
                }

                // Moving up from row 0 can make tY negative; the position is then left as it was.
                if (tY < 0)
                    return v.Y;
                // The code is read again because tY may have been moved to a neighbouring row.
                col = gameMap.col[tX, tY].col;
                switch (col)
                {
                    // The same slope line as GetMinY; for example, row 4 with xF = 0.25 gives 192
                    // + 48 - 12 = 228.
                    case 2:  case 6:   case 8:
                        return (tY * 48f) + 48 - (xF * 48f);
                    case 3:  case 7:   case 9:
                        return (tY * 48f) + (xF * 48f);
                    // Flat codes return the top edge of the chosen row.
                    case 1: case 4: case 5:
                        return tY * 48f;
                }
            }

            return v.Y;
        }

        /// <summary>
        /// Returns whether point v is inside solid collision. Some codes are solid only while
        /// falling is true and dropFrame is not positive, and the slope codes 2, 3, 6 and 7 are
        /// solid only below their slope line.
        /// </summary>
        public static bool TestCol(Vector2 v, bool falling = false, float dropFrame = 0)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;
            int tX = (int)(v.X / 64f);
            int tY = (int)(v.Y / 48f);
            float xF = (v.X - (tX * 64f)) / 64f;
            float yF = (v.Y - (tY * 48f)) / 48f;
            
            // X is clamped like GetMinY, so points beyond the side edges test against the nearest
            // edge column.
            if (tX < 0)
                tX = 0;
            if (tX >= gameMap.xUnits)
                tX = gameMap.xUnits - 1;

            if ((tX >= 0) && (tY >= 0) && (tX < gameMap.xUnits) && (tY < gameMap.yUnits))
            {
                // Codes 100 to 1099 index the session's rotWood entries (code minus 100). Such a
                // cell is solid only while that entry's phase is below 2 and the point is falling
                // with no drop time left.
                if ((gameMap.col[tX, tY].col >= 100) &&
                    (gameMap.col[tX, tY].col < 1100))
                {
                    if ((GameSessionMgr.gameSession.mapMgr.entityMgr.rotWood[gameMap.col[tX, tY].col - 100].phase < 2) && (falling) && (dropFrame <= 0))
                        return true;

                    return false;
                }

                switch (gameMap.col[tX, tY].col)
                {
                    // Codes 1 and 4 are solid regardless of falling or dropFrame.
                    case 1:
                    case 4:
                        return true;

                    // Codes 5, 8 and 9 block only a falling point whose dropFrame has run out;
                    // otherwise the point passes through.
                    case 5:
                        if ((falling) && (dropFrame <= 0))
                            return true;

                        break;

                    case 8: case 9:
                        if ((falling) && (dropFrame <= 0)) 
                            return true;

                        break;
                    case 0:
                        return false;
                    // Code 2 is solid below the line yF = 1 - xF; for example, at xF = 0.25 a
                    // point with yF = 0.8 is inside and 0.7 is not. The same test appears in
                    // GetMinY's floor formula for this code.
                    case 2:
                        if (falling)
                        {
                            if (dropFrame <= 0)
                            {
                                if (yF > (1.0f - xF))
                                    return true;
                            }
                        }
                        break;

                    // Code 3 uses the mirrored line yF = xF.
                    case 3:
                        if (falling)
                        {
                            if (dropFrame <= 0)
                            {
                                if (yF > xF)
                                    return true;
                            }
                        }
                        break;

                    case 6:
                        if (falling)
                        {
                            if (dropFrame <= 0)
                            {
                                if (yF > (1.0f - xF))
                                    return true;
                            }
                        }
                        break;

                    case 7:
                        if (falling)
                        {
                            if (dropFrame <= 0)
                            {
                                if (yF > (xF))
                                    return true;
                            }
                        }
                        break;

                    // Code 21 is solid only while the session's lunaFrame is positive, and then
                    // only for a falling point with no drop time left.
                    case 21:

                        return ((GameSessionMgr.gameSession.lunaFrame > 0) && (falling) && (dropFrame <= 0));

                }
            }

            // Points outside the grid, and codes with no case, are not solid.
            return false;
        }

        /// <summary>
        /// Tests whether a large monster's outline at loc overlaps codes 1 to 3 by sampling points
        /// along its edges with QuickTestCol. The right and left flags keep only the samples on
        /// that side of loc.X; when both are false, every sample is checked. Returns true at the
        /// first hit.
        /// </summary>
        public static bool CheckLargeCollision(Vector2 loc, Character c, MonsterDef mDef, bool right, bool left)
        {
            SalmonMaps.map.Map gameMap = GameSessionMgr.gameSession.mapMgr.map;

            // When set, each sampled point spawns a spark particle so the sampled outline can be
            // seen.
            bool showCols = false;

            // The outline height is the smaller of the box height and the shadow height, capped at
            // 200 for monsters marked minimalHeight.
            float height = (mDef.boxHeight);
            if (mDef.shadowHeight < mDef.boxHeight)
                height = (mDef.shadowHeight);

            if ((mDef.gameMonster.minimalHeight) && (height > 200))
                height = 200;

            // The outline's top-left corner sits half the shadow width left of loc and 0.9 of the
            // height above it; the bottom-right corner starts at loc's Y, half the width to the
            // right.
            Vector2 a = loc + new Vector2(mDef.shadowWidth / -2f, height * -0.9f);
            Vector2 b = loc + new Vector2(mDef.shadowWidth / 2f, 0);
            // The bottom edge is lifted by 0.75 of the width. For example, width 256 and height
            // 300 give a top at loc.Y - 270 and a bottom at loc.Y - 192, so height2 is 78.
            b.Y -= (b.X - a.X) * 0.75f;

            float width = (b.X - a.X);
            float height2 = (b.Y - a.Y);

            // About one sample per cell: width 256 gives checks 4 (five points 64 apart along each
            // horizontal edge), and height2 78 gives checks2 1.
            int checks = (int)(width / 64f);
            int checks2 = (int)(height2 / 48f);

            // With neither direction requested, the side filter is dropped and the whole outline
            // is tested.
            bool noDirCheck = !right && !left;

            // Each pass samples one point on the top edge and the matching point on the bottom
            // edge, from the left end (i = 0) to the right end (i = checks).
            for (int i = 0; i <= checks; i++)
            {
                Vector2 b1 = (a + (new Vector2(b.X, a.Y) - a) * ((float)i / (float)checks));
                if (((right) && (b1.X > loc.X) || (left) && (b1.X < loc.X)) || noDirCheck)
                {
                    if (showCols)
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.BLOCK_SPARK, b1, new Vector2(), 1f, 0, 0, 16, c.ID);

                    if (QuickTestCol(b1))
                        return true;
                }
                b1 = (new Vector2(a.X, b.Y) + (b - new Vector2(a.X, b.Y)) * ((float)i / (float)checks));
                if (((right) && (b1.X > loc.X) || (left) && (b1.X < loc.X)) || noDirCheck)
                {
                    if (showCols)
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.BLOCK_SPARK, b1, new Vector2(), 1f, 0, 0, 16, c.ID);

                    if (QuickTestCol(b1))
                        return true;
                }
            }

            // The vertical edges start at i = 1 because the top corners were already sampled by
            // the horizontal pass.
            for (int i = 1; i <= checks2; i++)
            {
                Vector2 b1 = (a + (new Vector2(a.X, b.Y) - a) * ((float)i / (float)checks2));
                if (((right) && (b1.X > loc.X) || (left) && (b1.X < loc.X)) || noDirCheck)
                {
                    if (showCols)
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.BLOCK_SPARK, b1, new Vector2(), 1f, 0, 0, 16, c.ID);

                    if (QuickTestCol(b1))
                        return true;
                }
                b1 = (new Vector2(b.X, a.Y) + (b - new Vector2(b.X, a.Y)) * ((float)i / (float)checks2));
                if (((right) && (b1.X > loc.X) || (left) && (b1.X < loc.X)) || noDirCheck)
                {
                    if (showCols)
                        ParticleManager.AddAdditiveParticle(ParticleCatalog.BLOCK_SPARK, b1, new Vector2(), 1f, 0, 0, 16, c.ID);

                    if (QuickTestCol(b1))
                        return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Per-frame character-to-character collision for c. It first applies grab and execution
        /// positioning, returns for characters that take no body collision, then scans the other
        /// active characters. Each pair that passes the faction, link, type and size filters has
        /// its horizontal trajectories pushed apart in proportion to how deeply they overlap.
        /// </summary>
        public static void CheckCharCols(Character c, Vector2 pLoc, float frameTime)
        {
            MonsterDef mDef;
            GameMonster gMon;
            
            
            // A character held by an anchor whose grabSatellite points back at it is pulled toward
            // a point grabDist in front of the anchor and made ethereal, which ends this method's
            // collision work below.
            if (c.grabAnchor > -1)
            {
                Character c2 = CharMgr.character[c.grabAnchor];

                if (c2.grabSatellite == c.ID)
                {
                    float grabDist = c2.grabDist;
                    // For example, an anchor at X 500 facing right with grabDist 80 gives a target
                    // of 580; a character at 560 then gets traj.X = 200.
                    float grabLoc = c2.face == Character.FACE_RIGHT ? c2.loc.X + grabDist : c2.loc.X - grabDist;
                    c.traj.X = (grabLoc - c.loc.X) * 10;
                    c.ethereal = true;
                }
            }

            // A character performing an execution is moved to stand 70 plus the victim's
            // riposteDist away on the side it already occupies. Its facing is set to 1 minus the
            // victim's facing.
            if (c.grabbingExe > -1)
            {
                Character c2 = CharMgr.character[c.grabbingExe];
                MonsterDef c2Def = MonsterCatalog.monsterDef[c2.monsterIdx];

                float dist = c2.loc.X + (70 + c2Def.gameMonster.riposteDist) * (c.loc.X < c2.loc.X ? -1 : 1);

                c.face = 1 - c2.face;
                c.traj.X = (dist - c.loc.X) * 10;
            }

            // Ethereal or dying characters take no body collision; this includes a character made
            // ethereal by the grab step above.
            if (c.ethereal)
                return;

            if (c.dyingFrame > 0)
                return;

            mDef = MonsterCatalog.monsterDef[c.monsterIdx];
            gMon = mDef.gameMonster;

            // Non-combat categories (critter, trap, harvest, switch, travel, NPC), hovering, dummy
            // or maskArms monsters, and characters playing the "downed" animation neither push nor
            // get pushed.
            if ((mDef.type == MonsterCategory.TYPE_CRITTER) ||
                (mDef.type == MonsterCategory.TYPE_TRAP) ||
                (mDef.type == MonsterCategory.TYPE_HARVEST) ||
                (mDef.type == MonsterCategory.TYPE_SWITCH) ||
                (mDef.type == MonsterCategory.TYPE_TRAVEL) ||
                (mDef.type == MonsterCategory.TYPE_NPC) ||
                (gMon.hover) ||
                (gMon.dummy) ||
                (gMon.maskArms) ||
                (c.anim.animName == "downed"))
                return;

            if ((gMon.mimic) && (c.anim.animName == "chest"))
                return;

            // Rolling animations only turn off the giant-body push branch further down; rolling
            // characters still take part in the plain box push.
            bool rolling = false;

            switch (c.anim.animName)
            {
                case "lroll":
                case "mroll":
                case "froll":
                case "roll":
                    rolling = true;
                    break;
            }


            // Scans the active character list for others that c may collide with; only c and the
            // other character's trajectories are changed.
            for (int i = 0; i < CharMgr.activeChars.total; i++)
            {
                int charIdx = CharMgr.activeChars.list[i];
                Character oc = CharMgr.character[charIdx];

                // Skips c itself, removed characters, ethereal characters and dying characters.
                if (oc.exists && (charIdx != c.ID) && (!oc.ethereal) && (oc.dyingFrame <= 0))
                {
                    // A pair collides when either side has no player (playerIdx -1 or lower), when
                    // c's faction is hostile one-way toward the other's, or whenever PvP mode is
                    // on.
                    if (((c.playerIdx <= -1) || (oc.playerIdx <= -1)) ||
                        PlayerFaction.GetHostileOneWay(PlayerMgr.player[c.playerIdx].faction.GetFaction(),
                        PlayerMgr.player[oc.playerIdx].faction.GetFaction()) || (GameSessionMgr.gameSession.pvpMode))
                    {
                        if ((oc.npcIdx <= -1) || (c.playerIdx <= -1))
                        {
                            // A character in any grab or execution link is excluded, on either
                            // side of the pair, so the positioning above is not disturbed by
                            // pushing.
                            if ((c.grabAnchor <= -1) && (oc.grabAnchor <= -1) &&
                                (c.grabSatellite <= -1) && (oc.grabSatellite <= -1) &&
                                (c.grabbingExe <= -1) && (oc.grabbingExe <= -1) &&
                                (c.grabbedByExe <= -1) && (oc.grabbedByExe <= -1))
                            {
                                if ((c.npcIdx <= -1) || (oc.playerIdx <= -1))
                                {
                                    // Other characters that are NPCs (npcIdx above -1) are never
                                    // pushed against.
                                    if (oc.npcIdx <= -1) 
                                    {
                                        // Default push box of 200 wide and 100 tall, measured from
                                        // c's position to the other's, with a push rate of 2000
                                        // per second at full overlap.
                                        float lrspeed = 2000f;
                                        Vector2 dist = oc.loc - c.loc;
                                        float width = 200;
                                        float height = 100;

                                        MonsterDef ocDef = MonsterCatalog.monsterDef[oc.monsterIdx];
                                        GameMonster ocMon = ocDef.gameMonster;

                                        // Two giants use the sum of their shadow widths as the box
                                        // width, so wide monsters keep apart by their size.
                                        if ((ocMon.giant) && (gMon.giant))
                                            width = ocDef.shadowWidth + mDef.shadowWidth;

                                        bool arenaImmune = false;

                                        // When a mage character meets a character with no player,
                                        // the pair is skipped while that mage's phase is 2 or 5.
                                        // If both sides have a mage, the other character's mage is
                                        // the one tested.
                                        if (((oc.mageIdx > -1) && (c.playerIdx < 0)) || ((c.mageIdx > -1) && (oc.playerIdx < 0)))
                                        {
                                            gamestate.mage.Mage m = oc.mageIdx > -1 ? GameSessionMgr.gameSession.mageMgr.mage[oc.mageIdx] :
                                                GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx];

                                            if ((m.phase == 2) || (m.phase == 5))
                                                arenaImmune = true;
                                        }
                                        
                                        if (!arenaImmune)
                                        {
                                            // When both characters have active AI, they collide
                                            // only if neither is airborne.
                                            if ((!oc.charAI.active) || (!c.charAI.active) || ((oc.state != Character.STATE_AIRBORNE) && (c.state != Character.STATE_AIRBORNE)))
                                            {
                                                // The pair is skipped only when both monsters are
                                                // flagged noBossCol.
                                                if ((!gMon.noBossCol) || (!ocMon.noBossCol))
                                                {
                                                    // Monster-type characters take part only when
                                                    // controlled by a player (playerIdx 0 or above); the
                                                    // same rule is applied to the other character next.
                                                    if ((mDef.type != MonsterCategory.TYPE_MONSTER) || (c.playerIdx >= 0))
                                                    {
                                                        if ((ocDef.type != MonsterCategory.TYPE_MONSTER) || (oc.playerIdx >= 0))
                                                        {
                                                            if ((ocDef.type != MonsterCategory.TYPE_CRITTER) &&
                                                                (ocDef.type != MonsterCategory.TYPE_TRAP) &&
                                                                (ocDef.type != MonsterCategory.TYPE_HARVEST) &&
                                                                (ocDef.type != MonsterCategory.TYPE_SWITCH) &&
                                                                (ocDef.type != MonsterCategory.TYPE_TRAVEL) &&
                                                                (ocDef.type != MonsterCategory.TYPE_NPC) &&
                                                                (!ocDef.gameMonster.dummy) &&
                                                                (!ocMon.hover) &&
                                                                (!ocMon.maskArms) &&
                                                                (oc.anim.animName != "downed"))
                                                            {
                                                                // A mimic showing its "chest" animation is skipped
                                                                // when its category is chest, matching the early
                                                                // return for c.
                                                                if ((ocDef.type != MonsterCategory.TYPE_CHEST) ||
                                                                    (!ocDef.gameMonster.mimic) ||
                                                                    (oc.anim.animName != "chest"))
                                                                {

                                                                    // Two giants collide only while both are on the
                                                                    // ground.
                                                                    if ((!gMon.giant) ||
                                                                        (!ocMon.giant) ||
                                                                        ((c.state != Character.STATE_AIRBORNE) &&
                                                                        (oc.state != Character.STATE_AIRBORNE)))
                                                                    {
                                                                        // A giant c is never pushed by a non-giant, so
                                                                        // giants only yield to other giants.
                                                                        if ((!gMon.giant) || (ocMon.giant))
                                                                        {
                                                                            // Two giants skip each other when either is flagged
                                                                            // noFiendlyCol.
                                                                            if ((!gMon.giant) ||
                                                                                (!ocMon.giant) ||
                                                                                ((!c.noFiendlyCol) &&
                                                                                (!oc.noFiendlyCol)))
                                                                            {
                                                                                // A minion is not pushed by its own parent.
                                                                                if (c.minionParentIdx != charIdx)
                                                                                {
                                                                                    // A normal character against a giant (when not
                                                                                    // rolling) is pushed by the giant's collision
                                                                                    // rectangles instead of the box test. A rolling
                                                                                    // character falls through to the box test below.
                                                                                    if ((!gMon.giant) && (ocMon.giant) && (!rolling))
                                                                                    {
                                                                                        // A nonzero result from the giant's rects means
                                                                                        // overlap, and its sign gives the side to push c
                                                                                        // toward.
                                                                                        float cVal = oc.rects.CheckCol(c);

                                                                                        if (cVal != 0)
                                                                                        {


                                                                                            // A positive result clears any leftward motion and
                                                                                            // adds 800 per second of rightward drift until
                                                                                            // traj.X reaches 100. cVal becomes 1 minus the
                                                                                            // result, so a shallow hit pushes harder than a deep
                                                                                            // one.
                                                                                            if (cVal > 0)
                                                                                            {
                                                                                                cVal = (1 - cVal);
                                                                                                if (c.traj.X < 0)
                                                                                                {
                                                                                                    c.traj.X = 0;
                                                                                                }
                                                                                                if (c.traj.X < 100)
                                                                                                {
                                                                                                    c.traj.X += (frameTime * 800);
                                                                                                }
                                                                                            }
                                                                                            // A negative result mirrors the positive case:
                                                                                            // rightward motion is cleared and cVal becomes -1
                                                                                            // minus the result.
                                                                                            if (cVal < 0)
                                                                                            {
                                                                                                cVal = (-1 - cVal);
                                                                                                if (c.traj.X > 0)
                                                                                                {
                                                                                                    c.traj.X = 0;
                                                                                                }
                                                                                                if (c.traj.X > -100)
                                                                                                {
                                                                                                    c.traj.X -= (frameTime * 800);
                                                                                                }
                                                                                            }

                                                                                            // For example, a result of 0.25 gives cVal 0.75, and
                                                                                            // at frameTime 1/60 this adds 0.75 * 2000 / 60 * 8 =
                                                                                            // 200. The total is then clamped to ±500.
                                                                                            c.traj.X += (float)cVal * lrspeed * frameTime * 8;
                                                                                            if (c.traj.X > 500)
                                                                                                c.traj.X = 500;
                                                                                            if (c.traj.X < -500)
                                                                                                c.traj.X = -500;
                                                                                        }
                                                                                    }
                                                                                    else if (((dist.X < width / 2) && (dist.X > (width / 2) * -1)) &&
                                                                                        ((dist.Y > height * -1) && (dist.Y < height)))
                                                                                    {

                                                                                        // If c's AI is not hostile to the other, c faces it
                                                                                        // inside the box, and Rand.CoinToss(0.1f) succeeds,
                                                                                        // a pacing job turns to walk away from it for a
                                                                                        // random 1 to 2.5 seconds.
                                                                                        if (!c.charAI.GetHostile(oc) && Rand.CoinToss(0.1f))
                                                                                        {
                                                                                            if (((c.face == Character.FACE_LEFT) && (dist.X < 0) && (dist.X > (width / 2) * -1)) ||
                                                                                                ((c.face == Character.FACE_RIGHT && (dist.X > 0) && (dist.X < width / 2))))
                                                                                            {
                                                                                                switch (c.charAI.job.job)
                                                                                                {
                                                                                                    case ai.CharAIJob.JOB_PACE_LEFT:
                                                                                                    case ai.CharAIJob.JOB_PACE_RIGHT:
                                                                                                        if (oc.loc.X > c.loc.X)
                                                                                                        {
                                                                                                            c.charAI.job.job = ai.CharAIJob.JOB_PACE_LEFT;
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            c.charAI.job.job = ai.CharAIJob.JOB_PACE_RIGHT;
                                                                                                        }
                                                                                                        c.charAI.job.jobFrame = Rand.GetRandomFloat(1f, 2.5f);
                                                                                                        break;
                                                                                                }
                                                                                            }
                                                                                        }

                                                                                        // Overlap depth runs from 1 when the X positions
                                                                                        // match to 0 at the box edge; for example, dist.X =
                                                                                        // 25 with width 200 gives 1 - 25/100 = 0.75.
                                                                                        float cVal = dist.X;
                                                                                        if (cVal < 0)
                                                                                            cVal *= -1;
                                                                                        cVal /= (width / 2);
                                                                                        cVal = 1 - cVal;
                                                                                        if (dist.X > 0)
                                                                                        {
                                                                                            // With the other character to the right and overlap
                                                                                            // past 0.5, motion toward each other is cancelled
                                                                                            // before pushing. At depth 0.75 and frameTime 1/60,
                                                                                            // c loses 25 of traj.X and the other gains 25.
                                                                                            if (cVal > 0.5f)
                                                                                            {
                                                                                                if (c.traj.X > 0)
                                                                                                    c.traj.X = 0;
                                                                                                if (oc.traj.X < 0)
                                                                                                    oc.traj.X = 0;
                                                                                            }
                                                                                            c.traj.X -= cVal * lrspeed * frameTime;
                                                                                            oc.traj.X += cVal * lrspeed * frameTime;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // With the other character to the left, or at
                                                                                            // exactly the same X, the push is mirrored: c moves
                                                                                            // right and the other moves left.
                                                                                            if (cVal > 0.5f)
                                                                                            {
                                                                                                if (c.traj.X < 0)
                                                                                                    c.traj.X = 0;
                                                                                                if (oc.traj.X > 0)
                                                                                                    oc.traj.X = 0;
                                                                                            }
                                                                                            c.traj.X += cVal * lrspeed * frameTime;
                                                                                            oc.traj.X -= cVal * lrspeed * frameTime;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
