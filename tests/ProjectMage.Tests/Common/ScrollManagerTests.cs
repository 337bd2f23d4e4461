using Common;
using Xunit;

namespace ProjectMage.Tests.CommonLayer
{
	public class ScrollManagerTests
	{
		[Fact]
		public void ScreenAndWorldRoundTripAtEveryDepth()
		{
			ScrollManager.Init(null, new Vector2(1280, 720));
			ScrollManager.scroll = new Vector2(5000, 2000);
			ScrollManager.zoom = -16f;
			ScrollManager.UpdateCannedValues();

			// The scroll point is the screen centre at any depth.
			Assert.Equal(new Vector2(640, 360), ScrollManager.GetScreenLoc(ScrollManager.scroll));
			Assert.Equal(new Vector2(640, 360), ScrollManager.GetScreenLoc(ScrollManager.scroll, 6.5f));

			Vector2 world = new Vector2(5300, 1850);
			AssertNear(world, ScrollManager.GetRealLoc(ScrollManager.GetScreenLoc(world)));
			AssertNear(world, ScrollManager.GetRealLoc(ScrollManager.GetScreenLoc(world, 4), 4));
			AssertNear(world, ScrollManager.GetRealLoc(ScrollManager.GetScreenLoc(world, 3.5f), 3.5f));

			// Deeper layers are drawn smaller and so move less on screen (parallax); zooming out
			// shrinks the playfield; the canned sizes follow the zoom.
			Assert.True(ScrollManager.GetSize(4f) < ScrollManager.GetSize(0f));
			Assert.Equal(ScrollManager.GetSize(0f), ScrollManager.cannedDepth[0]);
			float far = ScrollManager.cannedDepth[0];
			ScrollManager.zoom = -12f;
			ScrollManager.UpdateCannedValues();
			Assert.True(ScrollManager.cannedDepth[0] > far);

			// The visible world at the playfield spans the screen.
			AssertNear(ScrollManager.GetRealLoc(Vector2.Zero), ScrollManager.minReal);
			AssertNear(ScrollManager.GetRealLoc(ScrollManager.screenSize), ScrollManager.maxReal);
		}

		[Fact]
		public void OverwrittenCannedSizeIsWhatTheTransformsUse()
		{
			// The bestiary and the character list set a canned size for one draw and convert
			// locations through it.
			ScrollManager.Init(null, new Vector2(1920, 1080));
			ScrollManager.scroll = Vector2.Zero;
			ScrollManager.UpdateCannedValues();
			ScrollManager.cannedDepth[0] = 2f;
			Assert.Equal(new Vector2(1060, 540), ScrollManager.GetScreenLoc(new Vector2(50, 0)));
			Assert.Equal(new Vector2(50, 0), ScrollManager.GetRealLoc(new Vector2(1060, 540)));
			ScrollManager.UpdateCannedValues();
		}

		private static void AssertNear(Vector2 expected, Vector2 actual)
		{
			Assert.InRange(actual.X, expected.X - 0.01f, expected.X + 0.01f);
			Assert.InRange(actual.Y, expected.Y - 0.01f, expected.Y + 0.01f);
		}
	}
}
