using Common;
using Xunit;

namespace ProjectMage.Tests.CommonLayer
{
	public class RandTests
	{
		[Fact]
		public void IntRangesExcludeOrIncludeTheUpperEnd()
		{
			Rand rand = new Rand(7);
			bool[] seenExcl = new bool[3];
			bool[] seenIncl = new bool[3];
			for (int i = 0; i < 2000; i++)
			{
				// GetRandomInt(0, list.Count) indexes a list, so Count itself never comes out.
				int e = rand.GetRandomInt(49, 51);
				Assert.InRange(e, 49, 50);
				seenExcl[e - 49] = true;
				int n = rand.GetRandomIntIncl(1, 3);
				Assert.InRange(n, 1, 3);
				seenIncl[n - 1] = true;
				float f = rand.GetRandomFloat(-1f, 1f);
				Assert.True(f >= -1f && f < 1f);
			}
			Assert.Equal(new[] { true, true, false }, seenExcl);
			Assert.Equal(new[] { true, true, true }, seenIncl);
		}

		[Fact]
		public void SameSeedSameSequence()
		{
			// Particles seed from their location so every machine draws the same pattern.
			Rand a = new Rand(1234);
			Rand b = new Rand(1234);
			for (int i = 0; i < 20; i++)
			{
				Assert.Equal(a.GetRandomFloat(0f, 100f), b.GetRandomFloat(0f, 100f));
			}
			Assert.False(new Rand().CoinToss(0f));
			Assert.True(new Rand().CoinToss(1f));
		}
	}
}
