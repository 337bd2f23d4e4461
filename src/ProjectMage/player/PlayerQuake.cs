/*
 * Drives a decaying camera shake for one player. SetQuake raises the shake strength only for
 * points inside the camera's bounds, weakened by distance from the scroll position. Update lowers
 * that strength over time, picks new random target offsets from it, and eases quakeVec toward the
 * current target.
 */
using Common;

using ProjectMage.player;

namespace ProjectMage.player
{
	public class PlayerQuake
	{
		static Rand Rand = new Rand();

		Player p;

		public float quake;
		public Vector2 quakeVec;
		public Vector2 quakePointVec;

		public PlayerQuake(Player player)
		{
			p=player;
		}

		public void Update(float frameTime)
		{
			if (quake>0)
			{
				float pq = quake;
				quake -= frameTime;
				if (quake<0)
					quake=0;

				// A new target is picked only when quake crosses a 1/60 boundary, so the offset
				// jumps about 60 times a second. The offset is capped at 0.5 * 200 = 100 units in
				// each axis.
				if ((int)(pq*60f)!=(int)(quake*60f))
				{
					float mag = quake;
					if (mag > 0.5f)
						mag = 0.5f;

					quakePointVec = mag*Rand.GetRandomVec2(-1f,1f,-1f,1f)*200f;
				}
			}

			// quakeVec moves toward the target at rate 2 per second and is pulled back toward zero
			// at rate 1 per second, so it settles once quake reaches 0.
			quakeVec += (quakePointVec-quakeVec)*frameTime*2;
			quakeVec -= quakeVec*frameTime;
		}

		public void SetQuake(float v, Vector2 loc)
		{
			if (loc.X < p.camMgr.tL.X ||
				loc.Y < p.camMgr.tL.Y || 
				loc.X > p.camMgr.bR.X || 
				loc.Y > p.camMgr.bR.Y)
			{
				return;
			}

			// Squared distance over 5,000,000 means full strength at the scroll point and none
			// from about 2236 units out. For example, 1000 units away gives dist 0.2, so v is
			// scaled by 0.8.
			float dist = (loc-p.camMgr.scroll).LengthSquared()/5000000f;

			if (dist < 1)
			{
				v *= (1-dist);
				// Strength only ever rises here, so overlapping shakes keep the strongest one and
				// do not add together.
				if (v>quake)
					quake=v;
			}
		}
	}
}
