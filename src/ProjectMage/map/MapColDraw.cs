/*
 * Draws a translucent overlay of the map's collision grid over the part of the map that is on
 * screen. Draw turns the screen corners into world coordinates and walks the cells in that range
 * plus a margin. For each non-zero collision value it stretches the 1x1 texel of Game1.nullTex
 * through SpriteTools.sprite into one to three bars or lines. Cells are 64 world units wide and 48
 * tall, so cell (i, j) starts at (i*64, j*48). Values 10 and 11 also scan their column to choose a
 * colour.
 */
using Common;

namespace ProjectMage.map
{
    public class MapColDraw
    {
        /// <summary>
        /// Map whose col grid and xUnits/yUnits bounds are read on every Draw call.
        /// </summary>
        private SalmonMaps.map.Map map;
        public MapColDraw( SalmonMaps.map.Map map )
        {
            this.map = map;
        }

        /// <summary>
        /// Every shape stretches the texel Rectangle(0,0,1,1). With origin (0,0) the position is
        /// the shape's top-left corner and the scale is its width and height. The scale is
        /// multiplied by cannedDepth[0] to match layer 0, which is the layer passed to
        /// GetScreenLoc.
        /// </summary>
        public void Draw()
        {
            // Converts the screen's top-left corner and its bottom-right corner (screenSize) to
            // world coordinates on layer 0, so the loops cover only cells that can be visible.
            Vector2 screenEdge = ScrollManager.GetRealLoc( new Vector2(), 0 );
            Vector2 screenEdge2 = ScrollManager.GetRealLoc( ScrollManager.screenSize, 0 );
            // Starts one cell early and stops two late, with xStop/yStop exclusive, so partly
            // visible cells at every edge are drawn. For example, a left edge at world x 130 gives
            // 130/64 = 2, so xStart is 1. The margin also covers the int cast rounding toward zero
            // when an edge is negative.
            int xStart = (int)( screenEdge.X / 64 ) - 1;
            int xStop = (int)( screenEdge2.X / 64 ) + 2;
            int yStart = (int)( screenEdge.Y / 48 ) - 1;
            int yStop = (int)( screenEdge2.Y / 48 ) + 2;

            // A 64x48 cell's diagonal is 80 long at about 0.64 radians. A 0.65-radian line of
            // length 64*1.2 = 76.8 therefore runs roughly from one corner to the opposite one.
            float val05pi = 0.65f;
            float lineFactor = 1.2f;

            for ( int i = xStart; i < xStop; i++ )
            {
                for ( int j = yStart; j < yStop; j++ )
                {
                    // The margin can yield indices outside the grid, and these must be skipped
                    // before map.col is indexed.
                    if ( i < 0 || j < 0 || i >= map.xUnits || j >= map.yUnits )
                    {
                        continue;
                    }

                    int type = map.col[i, j].col;
                    if ( type == 0 ) { continue; }
                    // jUp becomes the nearest row at or above j whose value is not 10, and jDown
                    // the nearest such row below. If none is found, the bound stays at j, and the
                    // upward scan never examines row 0.
                    if ( type == 10 )
                    {
                        int jUp = j;
                        int jDown = j;
                        for ( int j2 = j; j2 > 0; j2-- )
                        {
                            if ( map.col[i, j2].col != 10 )
                            {
                                jUp = j2;
                                break;
                            }
                        }
                        for ( int j2 = j; j2 < map.yUnits; j2++ )
                        {
                            if ( map.col[i, j2].col != 10 )
                            {
                                jDown = j2;
                                break;
                            }
                        }

                        float r = 0;
                        float g = 1;
                        // Colour comes from the parity of the run's bounds, so every cell of a run
                        // bounded on both sides gets the same colour. For example, 10s in rows 3
                        // to 5 between rows 2 and 6 give 6-2 = 4, which is even, so green. Rows 3
                        // to 4 give 5-2 = 3, which is odd, so red.
                        if ((jDown - jUp) % 2 == 1) { r = 1; g = 0; }

                        // Draws a 4-wide full-height bar at the cell's right edge (x = i*64+64,
                        // reaching into the next column). It also draws a 32x5 bar along the right
                        // half of the top edge.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64 + 32 + 32, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( r, g, 0, 0.5f ), 0, new Vector2(), new Vector2( 4, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+0.5f) * 64 , j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( r, g, 0, 0.5f ), 0, new Vector2(), new Vector2( 32, 5 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        // Skips the if/else chain below, whose final else would also fill this
                        // cell in red.
                        continue;
                    }
                    // Value 11 uses the same run scan and parity colouring, but over runs of 11s.
                    if ( type == 11 )
                    {
                        int jUp = j;
                        int jDown = j;
                        for ( int j2 = j; j2 > 0; j2-- )
                        {
                            if ( map.col[i, j2].col != 11 )
                            {
                                jUp = j2;
                                break;
                            }
                        }
                        for ( int j2 = j; j2 < map.yUnits; j2++ )
                        {
                            if ( map.col[i, j2].col != 11 )
                            {
                                jDown = j2;
                                break;
                            }
                        }

                        float r = 0;
                        float g = 1;
                        if ((jDown - jUp) % 2 == 1) { r = 1; g = 0; }

                        // Value 10 mirrored to the left: a 4-wide bar on the left edge and a 32x5
                        // bar along the left half of the top edge.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( r, g, 0, 0.5f ), 0, new Vector2(), new Vector2( 4, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( r, g, 0, 0.5f ), 0, new Vector2(), new Vector2( 32, 5 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        continue;
                    }

                    // In the chain below, a top-edge line is 64 by 4.8 at (i*64, j*48). A diagonal
                    // starts at the lower-left corner rotated by -0.65 toward the upper-right, or
                    // at the upper-left corner rotated by +0.65 toward the lower-right.
                    if ( type == 8 )
                    {
                        // Value 8 draws the top edge and the lower-left to upper-right diagonal.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, ( j + 1 ) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), -val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 20 )
                    {
                        // Origin (0.5, 0.5) is the centre of the 1x1 texel, so both bars are
                        // centred on the cell centre (i*64+32, j*48+24) instead of starting there.
                        // Together they form a magenta cross 6.4 wide and 4.8 tall.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64 + 32, j * 48 + 24 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2( 0.5f, 0.5f ), new Vector2( 64 * 0.1f, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64 + 32, j * 48 + 24 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2( 0.5f, 0.5f ), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 9 )
                    {
                        // Value 9 draws the top edge and the upper-left to lower-right diagonal.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 5 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 6 )
                    {
                        // Values 6 and 7 draw a single green diagonal each; values 2 and 3 draw
                        // the same diagonals in red.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, ( j + 1 ) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), -val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 7 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 2 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, ( j + 1 ) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 0, 0.5f ), -val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 3 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 0, 0.5f ), val05pi, new Vector2(), new Vector2( 64 * lineFactor, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 12 )
                    {
                        // Draws a blue top-edge line and a 1-wide full-height line down the
                        // centre. Value 13 below moves the horizontal line to the bottom edge.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0.1f, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+0.5f) * 64 , j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0.1f, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 1, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 13 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, ( j + 1 ) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0.1f, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+0.5f) * 64 , j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0.1f, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 1, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 15 )
                    {
                        // Fills the whole cell in dark green.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0.1f, 0.6f, 0, 0.5f ), 0, new Vector2(), new Vector2( 64, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 14 )
                    {
                        // Draws a magenta line across half height, with a 5-wide bar running from
                        // the top centre down to it (24 is half of 48).
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, (j+0.5f) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 64, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+0.5f) * 64 , j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 5, 24 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 16 )
                    {
                        // Draws two 51.2-long lines from the top centre at 0.8 and pi-0.8
                        // (2.3415928) radians. They mirror each other about the vertical and form
                        // a V that opens downward.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2((i+0.5f) * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 0.8f , new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2((i+0.5f) * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 2.3415928f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 17 )
                    {
                        // The same pair flipped: from the bottom centre at -0.8 and pi+0.8
                        // (3.9415927) radians, opening upward.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2((i+0.5f) * 64, (j + 1) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), -0.8f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2((i+0.5f) * 64, (j + 1) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 3.9415927f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 19 )
                    {
                        // Draws two lines from the middle of the left edge at +0.35 and -0.35
                        // radians. Value 18 mirrors them from the right edge at pi-0.35 and
                        // pi+0.35.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, (j+0.5f) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 0.35f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, (j+0.5f) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), -0.35f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 18 )
                    {
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+1) * 64, (j+0.5f) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 2.7915928f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( (i+1) * 64, (j+0.5f) * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 0, 1, 0, 0.5f ), 3.4915926f, new Vector2(), new Vector2( 64 * 0.8f, 4.8f ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else if ( type == 4 )
                    {
                        // Draws three 5-wide full-height bars whose left sides sit at a quarter, a
                        // half and three quarters of the cell width.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( ( i + 0.25f ) * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 5, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( ( i + 0.75f ) * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 5, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( ( i + 0.5f ) * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 1, 0.5f ), 0, new Vector2(), new Vector2( 5, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                    else
                    {
                        // Any non-zero value without its own branch fills the whole cell in red.
                        SpriteTools.sprite.Draw( Game1.nullTex, ScrollManager.GetScreenLoc( new Vector2( i * 64, j * 48 ), 0 ), new Rectangle( 0, 0, 1, 1 ), new Color( 1, 0, 0, 0.5f ), 0, new Vector2(), new Vector2( 64, 48 ) * ScrollManager.cannedDepth[0], SpriteEffects.None, 1 );
                    }
                }
            }
        }
    }
}
