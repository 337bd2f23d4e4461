using System;
using System.IO;
using Common;
using Common.gamestate;
using Xunit;

namespace ProjectMage.Tests.CommonLayer
{
	public class MathTypesTests
	{
		[Fact]
		public void ColorFromFloatsClampsAndTruncates()
		{
			// Floats are scaled by 255, clamped and truncated. 0.5 gives 127.5, which becomes 127,
			// and 0.999 gives 254.7, which becomes 254.
			Color c = new Color(1.5f, -0.2f, 0.5f, 0.999f);
			Assert.Equal(new Color(255, 0, 127, 254), c);
			// The int constructor clamps as well: 300 becomes 255 and -5 becomes 0.
			Assert.Equal(new Color(300, -5, 10, 255), new Color(255, 0, 10, 255));
		}

		[Fact]
		public void RectangleContainsExcludesRightAndBottomEdges()
		{
			// This covers x 10 to 110 and y 20 to 70, with the far edges excluded. The centre is
			// (10 + 50, 20 + 25).
			Rectangle r = new Rectangle(10, 20, 100, 50);
			Assert.True(r.Contains(new Vector2(10, 20)));
			Assert.True(r.Contains(new Vector2(109.9f, 69.9f)));
			Assert.False(r.Contains(new Vector2(110, 40)));
			Assert.False(r.Contains(new Vector2(50, 70)));
			Assert.Equal(new Point(60, 45), r.Center);
		}

		[Fact]
		public void GetAngleAimsFromSecondPointAtFirst()
		{
			// MagicSeeker: rotation = GetAngle(target, loc); traj = (cos, sin) * speed.
			Vector2 loc = new Vector2(100, 100);
			Vector2 target = new Vector2(100, 300);
			// The target is 200 below loc in y, so the angle is pi/2: cos 0 and sin 1.
			float a = Trig.GetAngle(target, loc);
			Assert.InRange((float)Math.Cos(a), -1e-5f, 1e-5f);
			Assert.InRange((float)Math.Sin(a), 0.9999f, 1f);
		}

		[Fact]
		public void ProjectMapsTheLookAtTargetToTheViewportCentre()
		{
			Viewport vp = new Viewport(0, 0, 1920, 1080);
			Matrix proj = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, vp.AspectRatio, .3f, 1000f);
			// The camera sits on the X axis looking along it, so the target lands at (960, 540).
			Matrix view = Matrix.CreateLookAt(new Vector3(-12, 0, 0), new Vector3(500, 0, 0), Vector3.Up);
			Vector3 centre = vp.Project(new Vector3(500, 0, 0), proj, view, Matrix.Identity);
			Assert.InRange(centre.X, 959.9f, 960.1f);
			Assert.InRange(centre.Y, 539.9f, 540.1f);
			// Up in the world is up on the screen (smaller Y).
			Assert.True(vp.Project(new Vector3(500, 10, 0), proj, view, Matrix.Identity).Y < 540f);
		}

		[Fact]
		public void GameLogWritesItsFile()
		{
			// A fresh directory, so exactly one log file is expected.
			string dir = Path.Combine(Path.GetTempPath(), "gamelog_" + Guid.NewGuid().ToString("N"));
			GameLog.Init(dir);
			GameLog.WriteLog("Game Version: test");
			GameLog.OnExiting();
			string[] files = Directory.GetFiles(dir);
			Assert.Single(files);
			Assert.Contains("Game Version: test", File.ReadAllText(files[0]));
			Assert.Contains(GameLog.GetAllLogsDump(), l => l.EndsWith("Game Version: test"));
			Directory.Delete(dir, true);
		}
	}
}
