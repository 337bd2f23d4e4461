namespace Common
{
	/// <summary>
	/// The camera: converts world locations to screen locations and back.
	/// The camera looks at scroll (world units, the screen centre) from the depth zoom (negative,
	/// more negative is farther out); a layer at depth d is drawn at size GetSize(d), so
	/// screen = (world - scroll) * size + halfScreenSize and world = (screen - halfScreenSize) /
	/// size + scroll. The playfield is depth 0; larger depths lie behind it and move less.
	/// The canned scrolls are fixed depths whose sizes UpdateCannedValues refreshes into
	/// cannedDepth after a zoom or screen change; callers may overwrite an entry for a draw.
	/// </summary>
	public static class ScrollManager
	{
		/// <summary>
		/// Screen height at which a zoom of -BASE_ZOOM draws the playfield at size 1.
		/// </summary>
		public const float REFERENCE_HEIGHT = 1080f;
		public const float BASE_ZOOM = 12f;

		/// <summary>
		/// Canned scrolls 0 to 8 are the playfield (0) and the layers behind it, one depth unit
		/// apart; the named ones follow.
		/// </summary>
		public const int INTERFACE = 9;

		public enum CANNED_SCROLLS
		{
			CHARACTER_CREATE = 10
		}

		public enum Depth
		{
			Midwall = 4
		}

		public enum eLayer
		{
			Level = 0
		}

		/// <summary>
		/// The depth of each canned scroll: 0 to 8 the playfield and the layers behind it, then
		/// the interface (in front of the playfield) and the character creator (the playfield).
		/// </summary>
		private static readonly float[] CANNED_SCROLL_DEPTHS = { 0f, 1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, -2f, 0f };

		public static Vector2 screenSize;
		public static Vector2 halfScreenSize;
		public static Vector2 scroll;
		public static float zoom = -BASE_ZOOM;
		public static float[] cannedDepth = new float[CANNED_SCROLL_DEPTHS.Length];

		/// <summary>
		/// The visible world rectangle at the playfield, set by UpdateCannedValues.
		/// </summary>
		public static Vector2 minReal;
		public static Vector2 maxReal;
		public static Vector2 midReal;

		/// <summary>
		/// Top left and bottom right of the screen in the world, set by the camera.
		/// </summary>
		public static Vector2 tL;
		public static Vector2 bR;

		public static void Init(GraphicsDevice device, Vector2 size)
		{
			screenSize = size;
			halfScreenSize = size / 2f;
		}

		public static void UpdateCannedValues()
		{
			for (int i = 0; i < CANNED_SCROLL_DEPTHS.Length; i++)
			{
				cannedDepth[i] = GetSize(CANNED_SCROLL_DEPTHS[i]);
			}
			minReal = GetRealLoc(Vector2.Zero);
			maxReal = GetRealLoc(screenSize);
			midReal = GetRealLoc(halfScreenSize);
		}

		/// <summary>
		/// The drawing scale of a layer at the given depth for the current zoom and screen
		/// height, e.g. 1 for the playfield at zoom -12 on a 1080-line screen, 0.75 at zoom -16.
		/// </summary>
		public static float GetSize(float depth)
		{
			return screenSize.Y / REFERENCE_HEIGHT * BASE_ZOOM / (depth - zoom);
		}

		public static Vector2 GetScreenLoc(Vector2 loc)
		{
			return (loc - scroll) * cannedDepth[0] + halfScreenSize;
		}

		public static Vector2 GetScreenLoc(Vector2 loc, int canned)
		{
			return (loc - scroll) * cannedDepth[canned] + halfScreenSize;
		}

		public static Vector2 GetScreenLoc(Vector2 loc, float depth)
		{
			return (loc - scroll) * GetSize(depth) + halfScreenSize;
		}

		/// <summary>
		/// A world location (X, Y) on the layer at depth Z.
		/// </summary>
		public static Vector2 GetScreenLoc(Vector3 loc)
		{
			return GetScreenLoc(new Vector2(loc.X, loc.Y), loc.Z);
		}

		public static Vector2 GetRealLoc(Vector2 screenLoc)
		{
			return (screenLoc - halfScreenSize) / cannedDepth[0] + scroll;
		}

		public static Vector2 GetRealLoc(Vector2 screenLoc, int canned)
		{
			return (screenLoc - halfScreenSize) / cannedDepth[canned] + scroll;
		}

		public static Vector2 GetRealLoc(Vector2 screenLoc, float depth)
		{
			return (screenLoc - halfScreenSize) / GetSize(depth) + scroll;
		}
	}
}
