/*
 * Sets gamepad rumble for one player from in-world events, weakened by distance from the player's
 * character. The strongest request wins, and Update decays it by one unit per second. The pad is
 * only called when the value changes and a gamepad is assigned.
 */
using Common;

using ProjectMage.character;
using ProjectMage.player;

namespace ProjectMage.player
{
	public class PlayerVibration
	{
		public Player p;

		float val;
		float pVal;

		public PlayerVibration(Player p)
		{
			this.p = p;
		}

		public void SetVibration(float amount, Vector2 loc)
		{
			Character c = p.GetCharacter();

			if (c != null)
			{
				Vector2 cLoc = (c.loc+new Vector2(0,-50));
				Vector2 vec = cLoc-loc;
				float dist = vec.LengthSquared();
				// Squared distance in millions. For example, 1000 units gives 1.0, so the amount
				// is scaled by (2.5-1)/2 = 0.75. Beyond about 1581 units the vibration drops to 0.
				dist/=1000000;
				if (dist < 0.5f)
				{
					//keep full				
				}
				else if (dist < 2.5f)
				{
					amount *= ((2.5f-dist)/2f);
				}
				else
				{
					amount=0;
				}
			}

			if (amount > val)
			{
				val = amount;
			}
		}

		public void Update(float frameTime)
		{
			// A profile vibration setting of 0 forces rumble off every frame.
			if (p.inputProfile.vibration == 0)
			{
				val = 0;
			}

			if (val > 0)
			{
				val-=frameTime;
				if (val<0)
					val=0;
			}

			int gIdx = p.inputProfile.gamepadIdx;
			if (gIdx > -1 && val != pVal)
			{
				GamePad.SetVibration(gIdx, val, val);
			}

			pVal = val;
		}
	}
}
