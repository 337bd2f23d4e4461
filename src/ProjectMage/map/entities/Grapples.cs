/*
 * Keeps fixed pools of grapple points, one for map cells and one for points attached to
 * characters, and picks which point a player can grab. AddGrapple and AddCharGrapple write into
 * preallocated slots, and only the first grappleCount or charGrappleCount slots are live for
 * Update, Draw and lookup. Reset and ResetCharGrapples just rewind those counts so the slots get
 * reused. GetGrapple filters both pools by arena, facing, a distance window, layer and a few
 * gating rules, then returns the nearest remaining point through its ref parameters.
 */
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;
using SalmonMaps.map;

namespace ProjectMage.map.entities
{
    // ==============================================================================
    // GRAPPLES ARE WHERE YOU CAN GRAPPLE
    // ==============================================================================
    public class Grapples
    {
        /// <summary>
        /// Pool of map-cell grapple points; slots at or past grappleCount hold stale data and are
        /// ignored.
        /// </summary>
        public Grapple[] grapple;
        public Grapple[] charGrapple;
        public int grappleCount;
        public int charGrappleCount;
        public const int MAX_GRAPPLES = 64;
        public const int MAX_CHAR_GRAPPLES = 8;

        /// <summary>
        /// Every Grapple object is created here once, so adding points later only overwrites slots
        /// and never allocates.
        /// </summary>
        public Grapples()
        {
            grapple = new Grapple[MAX_GRAPPLES];
            for (int k = 0; k < grapple.Length; k++)
                grapple[k] = new Grapple();
            grappleCount = 0;

            charGrapple = new Grapple[MAX_CHAR_GRAPPLES];
            for (int k = 0; k < charGrapple.Length; k++)
                charGrapple[k] = new Grapple();
            charGrappleCount = 0;
        }

        /// <summary>
        /// Clears both pools without touching the objects, which Set and SetChar overwrite when
        /// points are added again.
        /// </summary>
        public void Reset()
        {
            grappleCount = 0;
            charGrappleCount = 0;
        }

        /// <summary>
        /// Drops only character points and leaves map-cell points in place.
        /// </summary>
        public void ResetCharGrapples()
        {
            charGrappleCount = 0;
        }

        public void Update(float frameTime)
        {
            for (int k = 0; k < grappleCount; k++)
                grapple[k].Update(frameTime);
            for (int k = 0; k < charGrappleCount; k++)
                charGrapple[k].Update(frameTime);
        }

        public void Draw()
        {
            for (int k = 0; k < grappleCount; k++)
                grapple[k].Draw();
            for (int k = 0; k < charGrappleCount; k++)
                charGrapple[k].Draw();
        }

        public void AddGrapple(int x, int y, int col)
        {
            // A point on an already used cell is ignored, even if its col differs.
            for (int k = 0; k < grappleCount; k++)
                if (grapple[k].x == x && grapple[k].y == y)
                    return;
            // The 65th distinct point is logged and dropped.
            if (grappleCount < MAX_GRAPPLES)
            {
                // The world point is offset into the cell, so cell (3, 2) gives (3*64+32, 2*48+24)
                // = (224, 120).
                grapple[grappleCount].Set(x, y, new Vector2(x * 64f + 32f, y * 48f + 24f), col);
                grappleCount++;
            }
            else
                GameConsole.WriteLine("Grapple overflow!", true);
        }

        public void AddCharGrapple(int charIdx)
        {
            // There is no duplicate check, so one character index can fill several slots; a ninth
            // add is logged and dropped.
            if (charGrappleCount < MAX_CHAR_GRAPPLES)
            {
                charGrapple[charGrappleCount].SetChar(charIdx);
                charGrappleCount++;
            }
            else
                GameConsole.WriteLine("Grapple overflow!", true);
        }

        // ------------------------------------------------------------------
        // GET GRAPPLE -- must be immediately above and in front of the character
        // ------------------------------------------------------------------

        internal bool GetGrapple(Character character, ref Vector2 grapple, ref int charIdx)
        {
            // only for players
            if (character.playerIdx < 0)
                return false;
            // require collector's glove
            if (!PlayerEquipment.IsAbilityUnlocked(PlayerEquipment.ABILITY_ITEM_GRAPPLE))
                return false;

            // range for grapples
            Rectangle arenaRect = new Rectangle(0, 0, 0, 0);
            // With no active arena the rect keeps width 0, which turns off the arena check below.
            if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
                arenaRect = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active].rect;
            // gFoundCol records which pool won (0 for map cells, 1 for characters), and -1 means
            // nothing has been found yet.
            int gFoundCol = -1, gFoundIdx = 0;
            float gFoundDist = 0.0f;
            const float MAX_GRAPPLING_DIST_X = 800.0f;
            // Not const because the character pass raises it to 650.
            float MAX_GRAPPLING_DIST_Y = 600.0f;
            const float MIN_GRAPPLING_DIST_Y = 10.0f;
            const float MIN_GRAPPLING_DIST_X = 50.0f;
            // Pass 0 scans map-cell points and pass 1 scans character points, and the nearest
            // point across both passes wins.
            for (int k = 0; k < 2; k++)
            {
                int count = grappleCount;
                if (k == 1)
                {
                    count = charGrappleCount;
                    // slightly higher since characters are higher than tile grapple points
                    float graspCharOffset = 50;
                    MAX_GRAPPLING_DIST_Y += graspCharOffset;
                }
                for (int i = 0; i < count; i++)
                {
                    // The facing test below accepts points right of loc.X minus 50 for face 1 and
                    // points left of loc.X plus 50 for face 0; any other face value rejects every
                    // point.
                    Grapple gLook = (k == 0 ? this.grapple[i] : charGrapple[i]);
                    // not off arena
                    if ((arenaRect.Width > 0) && !arenaRect.Contains(gLook.point))
                        continue;
                    // grapple directly above
                    if (gLook.point.Y >= character.loc.Y)
                        continue;
                    // grapple point is on front of body
                    if ((gLook.point.X <= character.loc.X - MIN_GRAPPLING_DIST_X || character.face != 1) &&
                        (gLook.point.X >= character.loc.X + MIN_GRAPPLING_DIST_X || character.face != 0))
                        continue;
                    // Keeps only points strictly inside a window from 10 to 600 units above the
                    // character (650 for character points) and within 800 horizontally.
                    if ((gLook.point.Y <= character.loc.Y - MAX_GRAPPLING_DIST_Y) ||
                        (gLook.point.X <= character.loc.X - MAX_GRAPPLING_DIST_X) ||
                        (gLook.point.X >= character.loc.X + MAX_GRAPPLING_DIST_X) ||
                        (gLook.point.Y >= character.loc.Y - MIN_GRAPPLING_DIST_Y)
                        )
                        continue;
                    bool canUse = true;
                    // blue grapple points only work when luna is near (for puzzle)
                    if ((gLook.col == 22) && (GameSessionMgr.gameSession.lunaFrame <= 0.0f))
                        canUse = false;
                    // The score gdist is horizontal distance plus height above, so a character at
                    // (100, 500) and a point at (130, 400) give 30 + 100 = 130. A character point
                    // is eligible only if it has no character or that character's grappleStunFrame
                    // is positive.
                    if (canUse)
                    {
                        // same layer?
                        if (CharCols.GetLayer(gLook.point) != CharCols.GetLayer(character.loc))
                            continue;
                        // look for closest horizontally, then vertically
                        float gdist = (gLook.point.X > character.loc.X ? (gLook.point.X - character.loc.X) : (character.loc.X - gLook.point.X)) +
                            (float)character.loc.Y - gLook.point.Y;
                        // this grapple point is closer than the one found before
                        if (((gdist < gFoundDist) || (gFoundCol == -1)) &&
                            ((gLook.charIdx < 0) || CharMgr.character[gLook.charIdx].update.grappleStunFrame>0.0f))
                        {
                            gFoundCol = k;
                            gFoundIdx = i;
                            gFoundDist = gdist;
                        }
                    }
                }
            }
            // On success the chosen point is marked visible and its position goes into the ref
            // grapple. That parameter shadows the field, which is why the pool is reached through
            // this.grapple.
            if (gFoundCol > -1)
            {
                if (gFoundCol == 0)
                {
                    this.grapple[gFoundIdx].visible = true;
                    grapple = this.grapple[gFoundIdx].point;
                }
                else
                {
                    // charIdx is written only for character points; for map-cell points the
                    // caller's value is left unchanged.
                    charIdx = charGrapple[gFoundIdx].charIdx;
                    charGrapple[gFoundIdx].visible = true;
                    grapple = charGrapple[gFoundIdx].point;
                }
                return true;
            }
            return false;
        }

    }
}
