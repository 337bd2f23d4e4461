using System;

namespace Common
{
	/// <summary>
	/// The random helper. Each instance owns its own generator, so a seeded instance (for
	/// example one seeded from a particle's location) repeats the same sequence.
	/// GetRandomInt excludes its upper end, GetRandomIntIncl includes it, GetRandomFloat returns
	/// a value from min up to (not including) max.
	/// </summary>
	public class Rand
	{
		public readonly float PI = (float)Math.PI;
		public readonly float TWOPI = (float)(Math.PI * 2.0);
		public readonly float HALFPI = (float)(Math.PI * 0.5);

		private Random random;

		public Rand()
		{
			random = new Random();
		}

		public Rand(int seed)
		{
			random = new Random(seed);
		}

		public float GetRandomFloat(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		public int GetRandomInt(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return random.Next(min, max);
		}

		public int GetRandomIntIncl(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return random.Next(min, max + 1);
		}

		/// <summary>
		/// True with the given chance (0..1), e.g. CoinToss(0.1f) is true one time in ten.
		/// </summary>
		public bool CoinToss(float chance)
		{
			return random.NextDouble() < chance;
		}

		public Vector2 GetRandomVec2(float minX, float maxX, float minY, float maxY)
		{
			return new Vector2(GetRandomFloat(minX, maxX), GetRandomFloat(minY, maxY));
		}
	}
}
