using System;
using System.Runtime.CompilerServices;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.map;
using ProjectMage.map.entities;
using SalmonMaps.map;
using Xunit;

namespace ProjectMage.Tests.Characters
{
	/// <summary>
	/// CharCols.TestCol on a one-row collision grid of 64 x 48 cells built in memory.
	/// </summary>
	public class CharColsTests : IDisposable
	{
		/// <summary>
		/// The session is a static, so it is saved here and put back in Dispose for the tests that
		/// run after.
		/// </summary>
		private readonly GameSession savedSession = GameSessionMgr.gameSession;
		private readonly MapMgr mapMgr;

		public CharColsTests()
		{
			// MapMgr's constructor loads a cloud texture: only its map and rot wood are needed here.
			mapMgr = (MapMgr)RuntimeHelpers.GetUninitializedObject(typeof(MapMgr));
			mapMgr.map = new Map();
			mapMgr.entityMgr = new MapEntityMgr(mapMgr.map);
			// One code per column, cells 0 to 7. The tests treat 1 and 4 as blocks, 5 as a
			// platform, 2 and 3 as opposite slopes, 0 as open, 100 as rot wood and 21 as a luna
			// tile.
			int[] codes = { 1, 4, 5, 2, 3, 0, 100, 21 };
			mapMgr.map.xUnits = codes.Length;
			mapMgr.map.yUnits = 1;
			mapMgr.map.col = new MapCol[codes.Length, 1];
			for (int x = 0; x < codes.Length; x++)
			{
				mapMgr.map.col[x, 0].col = codes[x];
			}
			GameSessionMgr.gameSession = new GameSession();
			GameSessionMgr.gameSession.mapMgr = mapMgr;
		}

		public void Dispose()
		{
			GameSessionMgr.gameSession = savedSession;
		}

		private static Vector2 At(int cell, float xF, float yF)
		{
			// Cells are 64 wide and 48 tall, so At(3, 0.25f, 0.9f) is (208, 43.2).
			return new Vector2((cell + xF) * 64f, yF * 48f);
		}

		[Fact]
		public void BlocksAreAlwaysSolidAndPlatformsOnlyWhenFallingWithoutDrop()
		{
			Assert.True(CharCols.TestCol(At(0, 0.5f, 0.5f)));
			Assert.True(CharCols.TestCol(At(1, 0.5f, 0.5f)));
			Assert.False(CharCols.TestCol(At(2, 0.5f, 0.5f)));
			// The platform holds only with the second argument true, and stops holding once the
			// third argument is 1.
			Assert.True(CharCols.TestCol(At(2, 0.5f, 0.5f), true));
			Assert.False(CharCols.TestCol(At(2, 0.5f, 0.5f), true, 1f));
			Assert.False(CharCols.TestCol(At(5, 0.5f, 0.5f), true));

			// Past the left edge reads the edge column; below the grid is open.
			Assert.True(CharCols.TestCol(new Vector2(-500f, 10f)));
			// yF 1.5 is y 72, past the single 48-high row.
			Assert.False(CharCols.TestCol(At(0, 0.5f, 1.5f)));
		}

		[Fact]
		public void SlopesAreSolidOnlyBelowTheirDiagonal()
		{
			// Code 2 is solid low in the cell and open at mid-height. Code 3 in the next cell is
			// the reverse at the same x.
			Assert.True(CharCols.TestCol(At(3, 0.25f, 0.9f), true));
			Assert.False(CharCols.TestCol(At(3, 0.25f, 0.5f), true));
			Assert.True(CharCols.TestCol(At(4, 0.25f, 0.5f), true));
			Assert.False(CharCols.TestCol(At(4, 0.25f, 0.9f)));
		}

		[Fact]
		public void LedgeFromASlopeInTheTopRowRunningUpOffTheGridIsTheTargetY()
		{
			// The ledge runs from near the right of slope cell 3 into cell 4 at the same height.
			Vector2 p = At(3, 0.9f, 0.5f), v = At(4, 0.1f, 0.5f);
			Assert.Equal(v.Y, CharCols.GetLedgeY(p, v));
		}

		[Fact]
		public void RotWoodAndLunaTilesHoldOnlyWhileActive()
		{
			Assert.True(CharCols.TestCol(At(6, 0.5f, 0.5f), true));
			// Phase 2 is enough to drop the rot wood's hold.
			mapMgr.entityMgr.rotWood[0].phase = 2;
			Assert.False(CharCols.TestCol(At(6, 0.5f, 0.5f), true));

			Assert.False(CharCols.TestCol(At(7, 0.5f, 0.5f), true));
			// The luna tile holds only once lunaFrame is nonzero.
			GameSessionMgr.gameSession.lunaFrame = 1f;
			Assert.True(CharCols.TestCol(At(7, 0.5f, 0.5f), true));
		}
	}
}
