namespace Common
{
	/// <summary>
	/// One vertex of a mesh: position, colour and texture coordinates (uv.Z unused).
	/// </summary>
	public struct VertexData
	{
		public Vector3 pos;
		public Color color;
		public Vector3 uv;
	}

	/// <summary>
	/// A fixed triangle list (indices given at creation) whose vertices are replaced before each
	/// draw, drawn textured through an effect.
	/// </summary>
	public interface IMeshBuffer
	{
		void SetVertexData(VertexData[] vertexData);

		void Draw(Texture2D texture, Effect effect);
	}
}
