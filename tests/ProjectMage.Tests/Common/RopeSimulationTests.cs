using Common;
using Common.physics;
using Xunit;

namespace ProjectMage.Tests.CommonLayer
{
	public class RopeSimulationTests
	{
		[Fact]
		public void RopeFallsUnderGravityAndHangsFromItsAnchor()
		{
			// The constants CharPhysicsSetRope builds its ropes with.
			RopeSimulation rope = new RopeSimulation(6, .1f, 1000f, .01f, .5f, new Vector2(0, 10f), .9f, 100f, .2f, 2f, -1.5f);
			rope.ropeConnectionPos = new Vector2(4f, 2f);
			// Lay the rope out sideways from the anchor, then let it swing down.
			for (int i = 0; i < rope.masses.Length; i++)
			{
				rope.masses[i].pos = rope.ropeConnectionPos + new Vector2(i * .01f, 0f);
			}
			rope.Operate(.008f);
			Assert.True(rope.masses[5].pos.Y > 2f);

			for (int i = 0; i < 2000; i++)
			{
				rope.Operate(.008f);
			}
			Assert.Equal(rope.ropeConnectionPos, rope.masses[0].pos);
			for (int i = 1; i < rope.masses.Length; i++)
			{
				// Each mass hangs straight below the one before, about one spring length away.
				Vector2 seg = rope.masses[i].pos - rope.masses[i - 1].pos;
				Assert.InRange(seg.X, -.001f, .001f);
				Assert.InRange(seg.Length(), .01f, .016f);
			}

			// A copy steps on its own.
			RopeSimulation copy = rope.Copy();
			copy.ropeConnectionPos = new Vector2(10f, 10f);
			copy.Operate(.008f);
			Assert.Equal(new Vector2(4f, 2f), rope.masses[0].pos);
		}
	}
}
