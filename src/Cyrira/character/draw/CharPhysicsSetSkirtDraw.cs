/*
 * Draws a skirt as a six-node mesh with the character cloth effect, stretched between the hip,
 * knee and foot nodes that DrawClothes places through SetNode. Call Init once, SetProjection for
 * the screen size, all six SetNode calls, then Draw. SetProjection here only stores the size. The
 * projection matrix comes from CharPhysicsSetClothDraw.SetProjection, since both classes use the
 * same effect.
 */
using Cartographer;
using Cartographer.TextureSheet;
using Common;
using ProjectMage;

namespace Cyrira.character.draw
{
	public class CharPhysicsSetSkirtDraw
	{
		public const int HIP_TIER = 4; // hip
		public const int KNEE_TIER = 2; // knee
		public const int FOOT_TIER = 0; // feet

		/// <summary>
		/// Node indices come in left/right pairs per tier, and each tier constant equals its left
		/// node.
		/// </summary>
		public const int HIP_RIGHT =  5;
		public const int HIP_LEFT  =  4;
		public const int KNEE_RIGHT = 3;
		public const int KNEE_LEFT =  2;
		public const int FOOT_RIGHT = 1;
		public const int FOOT_LEFT =  0;

		static VertexData[] vertexData;
        static ushort[] indices;
		const int TOTAL_VERTICES = 6;
		
		static GraphicsDevice dev;
        static IMeshBuffer meshBuffer;
        static Vector2 screenSize;

        public static void Init(GraphicsDevice gd)
        {
			vertexData = new VertexData[TOTAL_VERTICES];
            indices = new ushort[] { 1, 2, 0, 1, 3, 2, 3, 4, 2, 3, 5, 4 };
			dev = gd;
			meshBuffer = FrameworkImpl.CreateMeshBuffer(TOTAL_VERTICES, indices);
        }

        public static void SetProjection(Vector2 size)
        {
            screenSize = size;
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
            // Uses the same centered, y-up mapping as the cloth mesh, with brightness capped at 1
            // and alpha floored at 0.
            vertexData[idx].pos = new Vector3(loc.X - screenSize.X / 2.0f, -loc.Y + screenSize.Y / 2.0f, 0f);
            vertexData[idx].color = new Color(b, b, b, alpha);
        }

        public static void Draw(CharDraw charDraw, int cFace, XSprite xs, XTexture xTex)
        {
			SpriteTools.End();
            
			Effect effect = global::ProjectMage.director.GameDraw.characterClothEffect;
            charDraw.charEffects.SetCharEffectParameters(effect);
            effect.Parameters["baseTexture"].SetValue(xTex.texture);
            for (int i = 0; i < TOTAL_VERTICES; i++)
            {
				int j = i;
                if (cFace == 1)
                {
					// Facing 1 swaps each left/right pair for texture lookup: i 0 to 5 become
					// 1,0,3,2,5,4, which mirrors the skirt texture.
					j = 1 - i % 2 + i / 2 * 2;
                }
                Vector2 cPos = new Vector2();

                switch (j)
                {
					// Left nodes sample the source rect's right edge and right nodes its left
					// edge; knees use the vertical center.
					case FOOT_LEFT:
						cPos = new Vector2(xs.srcRect.Right, xs.srcRect.Bottom);
						break;
                    case FOOT_RIGHT:
                        cPos = new Vector2(xs.srcRect.Left, xs.srcRect.Bottom);
                        break;

					
					case KNEE_LEFT:
						cPos = new Vector2(xs.srcRect.Right, xs.srcRect.Center.Y);
						break;
                    case KNEE_RIGHT:
                        cPos = new Vector2(xs.srcRect.Left, xs.srcRect.Center.Y);
                        break;

					case HIP_LEFT:
						cPos = new Vector2(xs.srcRect.Right, xs.srcRect.Top);
						break;
					case HIP_RIGHT:
						cPos = new Vector2(xs.srcRect.Left, xs.srcRect.Top);
						break;
                }
                vertexData[i].pos.Z = 0.65005004f;
                vertexData[i].uv = new Vector3(cPos.X / xTex.texture.Width, cPos.Y / xTex.texture.Height, 0.0f);

            }
			meshBuffer.SetVertexData(vertexData);
            meshBuffer.Draw(xTex.texture, effect);
			// Texture slot 0 is cleared after the mesh draw, before the character effect is
			// restarted.
			dev.Textures[0] = null;
			charDraw.RestartCharacterEffect(false);
        }
    }
}
