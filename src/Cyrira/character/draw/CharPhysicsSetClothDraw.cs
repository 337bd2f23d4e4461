/*
 * Draws a cloth piece as an 18-vertex mesh with the shared character cloth effect instead of as a
 * sprite. Init must run first to create the vertex array, the camera and world matrices and the
 * mesh buffer. SetProjection sets the screen size and the orthographic projection, SetNode places
 * vertices, and DrawCloth fills texture coordinates and draws.
 */
using Common;
using Cartographer;
using Cartographer.TextureSheet;
using ProjectMage;

namespace Cyrira.character.draw
{
	public class CharPhysicsSetClothDraw
	{
		static VertexData[] vertexData;
        static ushort[] backIndices;
		const int TOTAL_VERTICES = 6 * 3;
        const int TOTAL_INDICES = 6 * 2 * 5;
		
		static GraphicsDevice dev;
        static IMeshBuffer meshBuffer;
        public static Vector2 screenSize;

        public static void Init(GraphicsDevice gd)
        {
			vertexData = new VertexData[TOTAL_VERTICES];
            backIndices = new ushort[] { 17, 16, 11, 11, 16, 10, 16, 15, 10, 10, 15,  9, 15, 14,  9,  9, 14,  8, 14, 13,  8,  8, 13,  7, 13, 12,  7,  7, 12,  6,
                11, 10,  5,  5, 10,  4, 10,  9,  4,  4,  9,  3,  9,  8,  3,  3,  8,  2,  8,  7,  2,  2,  7,  1,  7,  6,  1,  1,  6,  0 };
			dev = gd;
			
			global::ProjectMage.director.GameDraw.characterClothEffect.Parameters["View"].SetValue(Matrix.CreateLookAt(new Vector3(0f, 0f, 10.0f),
                default(Vector3), Vector3.Up));
            global::ProjectMage.director.GameDraw.characterClothEffect.Parameters["World"].SetValue(Matrix.Identity);
			meshBuffer = FrameworkImpl.CreateMeshBuffer(TOTAL_VERTICES, backIndices);
        }

        public static void SetProjection(Vector2 size)
        {
            screenSize = size;
            global::ProjectMage.director.GameDraw.characterClothEffect.Parameters["Projection"].SetValue(Matrix.CreateOrthographic(
               size.X,
               size.Y,
               1, 300f));
        }

        public static void SetNode(int idx, Vector2 loc, float b, float alpha)
        {
            if (b > 1.0f)
            {
                b = 1.0f;
            }

            if (alpha < 0.0f)
            {
                alpha = 0.0f;
            }
            // Screen positions become centered, y-up coordinates: on an 800x600 screen, (400,300)
            // maps to (0,0) and (0,0) maps to (-400,300). Brightness is capped at 1 and alpha
            // floored at 0, each on one side only.
            vertexData[idx].pos = new Vector3(loc.X - screenSize.X / 2.0f, -loc.Y + screenSize.Y / 2.0f, 0f);
            vertexData[idx].color = new Color(b, b, b, alpha);
        }
        
        public static void DrawCloth(CharDraw charDraw, XTexture xTex, XSprite backXs)
        {
            if (xTex.texture == null)
            {
                return;
            }
            
			// The current sprite pass is ended before the mesh is drawn, and the character effect
			// is restarted afterwards.
			SpriteTools.End();
            Effect effect = global::ProjectMage.director.GameDraw.characterClothEffect;
            charDraw.charEffects.SetCharEffectParameters(effect);
            effect.Parameters["baseTexture"].SetValue(xTex.texture);
            for (int i = 0; i < TOTAL_VERTICES; i++)
            {
                vertexData[i].pos.Z = 0.65005004f;
				// Vertices form 3 columns of 6 rows. i/6 picks the column at u 0, 0.5 or 1, and
				// i%6 picks the row in fifths, so vertex 8 samples 0.5 across and 0.4 down the
				// source rect.
				vertexData[i].uv = new Vector3((i / 6 / 2f * backXs.srcRect.Width + backXs.srcRect.X) / xTex.texture.Width, (i % 6 / 5f * backXs.srcRect.Height + backXs.srcRect.Y) / xTex.texture.Height, 0.0f);
            }
			meshBuffer.SetVertexData(vertexData);
			dev.Textures[0] = xTex.texture;
            meshBuffer.Draw(xTex.texture, effect);
			dev.Textures[0] = null;
			charDraw.RestartCharacterEffect(false);
        }
    }
}
