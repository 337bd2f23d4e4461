using Common.gamestate;
using SalmonMaps.map;
using Xunit;
using S = ProjectMage.Tests.World.WorldData.S;

namespace ProjectMage.Tests.World
{
	public class SequenceTests
	{
		/// <summary>
		/// "door" takes layer 1's segment from x 0 to 100 in 2 s; "lift" tapers layer 0's in 1 s.
		/// </summary>
		private static Map ReadMap()
		{
			string path = WorldData.WriteMap("seq", 2, 2, new[] { new[] { new S() }, new[] { new S() } },
				("door", new[] { "setduration 200" }, new[] { new (int, float)[0], new[] { (0, 100f) } }),
				("lift", new[] { "taper", "setduration 100" }, new[] { new[] { (0, 100f) } }));
			Map map = new Map();
			map.Read(path);
			return map;
		}

		[Fact]
		public void FiredSequenceMovesLinearlyFromItsReadPoseAndStaysOn()
		{
			using (new WorldData())
			{
				Map map = ReadMap();
				Seg seg = map.layer[1].seg[0];
				map.mapGrid.Create(map);

				map.sequenceMgr.Fire("door");
				map.sequenceMgr.Update(map, 0.5f);
				Assert.Equal(25f, seg.loc.X, 3);
				Assert.Equal(0f, map.layer[0].seg[0].loc.X);
				Assert.True(map.mapGrid.needsUpdate);

				map.sequenceMgr.Update(map, 2f);
				Assert.Equal(100f, seg.loc.X, 3);
				// Once at its end pose it does not start again.
				map.sequenceMgr.Fire("door");
				map.sequenceMgr.Update(map, 0.5f);
				Assert.Equal(100f, seg.loc.X, 3);

				// After a reset it runs again from the pose the map was read with.
				map.sequenceMgr.Reset();
				map.sequenceMgr.Fire("door");
				map.sequenceMgr.Update(map, 0.5f);
				Assert.Equal(25f, seg.loc.X, 3);

				map.sequenceMgr.Fire("nope");
				Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("sequence ˯nope˰ not found"));
			}
		}

		[Fact]
		public void TaperEasesTheStartAndSetToOnJumpsToTheEnd()
		{
			using (new WorldData())
			{
				Map map = ReadMap();

				map.sequenceMgr.Fire("lift");
				map.sequenceMgr.Update(map, 0.25f);
				// 0.5 - cos(pi / 4) / 2 of the way, where linear would be a quarter.
				Assert.Equal(14.6447f, map.layer[0].seg[0].loc.X, 3);

				map.sequenceMgr.SetToOn("door");
				Assert.Equal(100f, map.layer[1].seg[0].loc.X, 3);
				map.sequenceMgr.Fire("door");
				map.sequenceMgr.Update(map, 0.5f);
				Assert.Equal(100f, map.layer[1].seg[0].loc.X, 3);
			}
		}
	}
}
