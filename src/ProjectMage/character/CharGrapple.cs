/*
 * Moves a character through a grapple using the countdown timer c.update.grappleFrame.
 * UpdateGrapple lowers that timer each frame, places the character on a straight first leg and
 * then a curved second leg, and fires sounds, particles and a strike once each as the timer passes
 * fixed marks. It also keeps the last location that was free of collision on the starting layer.
 * StartGrapple has to run first, because it records that layer and the first safe location.
 * GetGrappleProg and AdjustGrappleHookRealLoc turn the same timer into the hook's flight toward
 * grapplePoint, and UpdateSpline can sample and draw the curve that GetGrappleSplinePoint defines.
 */
using System;
using Common;
using ProjectMage.particles;
using ProjectMage.hit;
using ProjectMage.texturesheet;
using ProjectMage.sfx;
using ProjectMage.director;
using ProjectMage.config;

namespace ProjectMage.character
{ 
	public class CharGrapple
	{
		/// <summary>
		/// Index into ParticleManager.particleList, used to reach the particle whose index
		/// AddAdditiveParticle returns, so the strike can use it and then remove it.
		/// </summary>
		private const int ADDITIVE_PARTICLE_LIST = 5;

		private Character c;

		/// <summary>
		/// Updated at the end of every UpdateGrapple: while the character's four corner probes hit
		/// nothing and it stays on startLayer, safeLoc follows c.loc; otherwise isSafeLoc goes
		/// false and safeLoc keeps the last good spot.
		/// </summary>
		public bool isSafeLoc;
		public Vector2 safeLoc;
		/// <summary>
		/// Layer sampled 4 units above c.loc when the grapple starts; a location on any other layer
		/// is never recorded as safe.
		/// </summary>
		private int startLayer;

		public CharGrapple(Character c)
		{
			this.c = c;
		}

		public void StartGrapple()
		{
			startLayer = CharCols.GetLayer(c.loc + new Vector2(0, -4));
			safeLoc = c.loc;
			isSafeLoc = true;
		}

		/// <summary>
		/// Turns the falling timer into 0..1 hook progress. It stays 0 down to 1.7, rises linearly
		/// until 1.5, then stays 1. For example, a frame of 1.6 gives (1.7 - 1.6) / 0.2 = 0.5.
		/// </summary>
		public float GetGrappleProg()
		{
			float startFrame = 1.7f;
			float endFrame = 1.5f;
			if(c.update.grappleFrame >= startFrame)
				return 0f;
			if(c.update.grappleFrame < startFrame && c.update.grappleFrame >= endFrame)
				return (startFrame - c.update.grappleFrame) / (startFrame - endFrame);
			return 1f;
		}

		public void UpdateSpline(int grappleFace, Vector2 orig, Vector2 goal, bool draw)
		{
			// Takes 48 evenly spaced samples. Each is stretched by 1.2, shifted by -0.1 and
			// clamped, so the first and last few samples sit on the endpoints. A cosine ease then
			// bunches the remaining samples near both ends. Nothing is drawn unless draw is true.
			int total = 48;
			for(int i = 0; i < total; i++)
			{
				float prog = (float)i / (float)(total - 1);
				prog = prog * 1.2f - 0.1f;
				if(prog > 1f)
					prog = 1f;
				if(prog < 0f)
					prog = 0f;
				prog = (float)Math.Cos(prog * Math.PI) * -0.5f + 0.5f;
				Vector2 splineLoc = GetGrappleSplinePoint(grappleFace, orig, goal, prog);
				if(draw)
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(splineLoc, 0), 0, new Vector2(1.0f, 1.0f) * 0.1f, 0f, 1f, 1f, 0f, 1f, 0.65005004f);
				}
			}
		}

		/// <summary>
		/// Blends two moving points. toMid eases from orig to the midpoint and sinks up to 200
		/// units in Y. toGoal slides onto goal from an offset 800 units to the side and 30 in Y. At
		/// prog 0 the result is orig, and at prog 1 it is goal.
		/// </summary>
		private Vector2 GetGrappleSplinePoint(int grappleFace, Vector2 orig, Vector2 goal, float prog)
		{
			Vector2 mid = (goal + orig) / 2;

			Vector2 toMid = orig + (mid - orig) * ((float)Math.Cos(prog * Math.PI) * -0.5f + 0.5f);
			toMid.Y += prog * 200;

			Vector2 popVec = new Vector2(800, -30);
			// When grappleFace is 1 the start offset lies at lower X than goal, and otherwise at
			// higher X. The offset shrinks to nothing as prog reaches 1.
			Vector2 toGoal = goal - new Vector2(popVec.X * (grappleFace == 1 ? 1f : -1f), popVec.Y) * (1f - prog);

			// Uses the same stretch, clamp and cosine ease as UpdateSpline, so the blend stays on
			// toMid for prog up to about 0.083 and on toGoal from about 0.917.
			prog = prog * 1.2f - 0.1f;
			if(prog > 1f)
				prog = 1f;
			if(prog < 0f)
				prog = 0f;
			prog = (float)Math.Cos(prog * Math.PI) * -0.5f + 0.5f;
			return toMid + (toGoal - toMid) * prog;
		}


		/// <summary>
		/// Shared by every instance for particle spread and blood directions.
		/// </summary>
		static Rand Rand = new Rand();

		/// <summary>
		/// Moves the hook's drawn location toward grapplePoint by GetGrappleProg's fraction, and
		/// points it along the line from the character to that point.
		/// </summary>
		public void AdjustGrappleHookRealLoc(ref Vector2 location, ref float rotation)
		{
			float grappleProg = GetGrappleProg();
			Vector2 targ = c.update.grapplePoint;
			rotation = Trig.GetAngle(c.loc, targ);
			location = location + (targ - location) * grappleProg;
		}

		public void UpdateGrapple(float frameTime)
		{
			float startFrame = c.update.grappleFrame;

			// midFrame is this frame's step off the timer: frameTime scaled by the grapple frame
			// factor, and raised by 1.3 for a player whose charm 24 value is above zero.
			float midFrame = frameTime;
			float midPointFrame = 1.5f;
			float endFrame = 1.1f;

			midFrame *= c.update.GetGrappleFrameFac();

			if(c.playerIdx > -1)
			{
				if(c.GetPlayer().equipment.GetCharmVal(24) > 0)
				{
					midFrame *= 1.3f;
				}
			}

			// On the first leg, a throw of 600 units or less speeds the timer by dividing the step
			// by dist/600, with the divisor floored at 0.1. For example, a 300-unit throw gives a
			// factor of 0.5, so the timer runs twice as fast.
			if(c.update.grappleFrame > midPointFrame)
			{
				Vector2 diff = c.update.grappleOrig - c.update.grapplePoint;
				float dist = diff.Length();
				if(dist <= 600)
				{
					float fac = dist / 600.0f;
					if(fac < 0.1f) fac = 0.1f;
					midFrame /= fac;
				}
			}

			c.update.grappleFrame -= midFrame;

			if(c.face == Character.FACE_LEFT)
				c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_LEFT;
			else
				c.update.grappleMomentum = CharUpdate.GRAPPLEMOMENTUM_RIGHT;

			// Each mark test compares the timer before and after this frame's step, so its block
			// runs only on the frame the timer crosses the mark.
			if(startFrame > midPointFrame && c.update.grappleFrame <= midPointFrame)
			{
				Sound.PlaySnd(Sound.sfxIdx, "grapple_hit", c.update.grapplePoint);

				for(int i = 0; i < 5; i++)
				{
					// Aims the five glints around straight up (-PI/2). (c.face - 0.5) * 2 tilts
					// them one radian to either side when face is 0 or 1, and a random spread of
					// up to one radian is added.
					float rot = (float)-Math.PI * 0.5f + ((float)c.face - 0.5f) * 2 + Rand.GetRandomFloat(-1f, 1f);
					ParticleManager.AddAdditiveParticle(ParticleCatalog.GRAPPLE_GLINT, c.update.grapplePoint, new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot)) * Rand.GetRandomFloat(500, 2000), 1.0f, rot, -1, 0, c.ID);
				}

				if(c.anim.animName == "grappleatk")
				{
					Sound.PlaySnd(Sound.sfxIdx, "crunch", c.update.grapplePoint);
					Sound.PlaySnd(Sound.sfxIdx, "crush", c.update.grapplePoint);
					Sound.PlaySnd(Sound.sfxIdx, "blast", c.update.grapplePoint);

					BlastMgr.SetBlast(c.update.grapplePoint, 0.5f, 0.5f);

					if(c.update.grappleTargIdx > -1)
					{
						Character t = CharMgr.character[c.update.grappleTargIdx];
						HitManager.hitGore.MakeStab(c.update.grapplePoint, new Vector2((float)(c.face == Character.FACE_RIGHT ? 1 : -1) * 100, -160), c.ID, t);

						if(ConfigMgr.blood)
						{
							for(int i = 0; i < 2; i++)
								ParticleManager.AddThreshParticle(ParticleCatalog.THRESH_BLOOD, c.update.grapplePoint, new Vector2((float)(c.face == Character.FACE_RIGHT ? 1f : -1f) * 2000.0f, 0f) + Rand.GetRandomVec2(-800f, 800f, -1000f, 0f), 0f, 0f, -1, 0, c.ID);
						}
						
						Vector2 pLoc = c.update.grapplePoint + new Vector2(0, -32);
						// Damage is dealt through a temporary HIT particle: its index is needed to
						// pass the particle to CalculateAndDealDamage, and it is removed at once.
						// A target with a mageIdx of 0 or more is left with at least 3 hp.
						int idx = ParticleManager.AddAdditiveParticle(ParticleCatalog.HIT, pLoc, new Vector2(), 0.0f, 0.0f, 0, 0, c.ID);
						if(idx > -1)
						{
							HitManager.CalculateAndDealDamage(ParticleManager.particleList[ADDITIVE_PARTICLE_LIST].particle[idx], c, t, HitManager.BLOCK_NONE);
							ParticleManager.particleList[ADDITIVE_PARTICLE_LIST].particle[idx].exists = false;
							if(t.mageIdx > -1 && t.hp < 3f)
								t.hp = 3f;
						}
					}
				}
			}

			if(startFrame > 1.45f && c.update.grappleFrame <= 1.45f)
			{
				if(c.anim.animName == "grappleatk")
				{
					if(c.update.grappleTargIdx > -1)
					{
						c.update.slowTime = 0.75f;
						CharMgr.character[c.update.grappleTargIdx].update.slowTime = 0.75f;
					}
				}
			}

			// midPointFrame - 0.05 is the same 1.45 mark as the slow-time check above, so the pull
			// sound plays on that same frame.
			if(startFrame > midPointFrame - 0.05f && c.update.grappleFrame <= midPointFrame - 0.05f)
			{
				Sound.PlaySnd(Sound.sfxIdx, "grapple_pull", c.update.grapplePoint);
			}

			if(startFrame > endFrame && c.update.grappleFrame <= endFrame)
			{
				Sound.PlaySnd(Sound.sfxIdx, "grapple_end", c.update.grapplePoint);
			}

			// First leg, with the timer from 2 down to 1.5: linear from grappleOrig to grappleMid,
			// with trajectory zeroed. For example, a frame of 1.75 gives fac = 0.25 / 0.5 = 0.5,
			// halfway.
			if(c.update.grappleFrame > midPointFrame)
			{
				float fac = ((2f - c.update.grappleFrame) / (2f - midPointFrame));
				c.loc = c.update.grappleOrig + (c.update.grappleMid - c.update.grappleOrig) * fac;
				c.traj = new Vector2(0, 0);
			}
			else if(c.update.grappleFrame > endFrame)
			{
				// Second leg, 1.5 down to 1.1: follows the curve from grappleMid to 100 units past
				// grapplePoint in Y, and keeps lastGroundedY on the character.
				float fac = ((midPointFrame - c.update.grappleFrame) / (midPointFrame - endFrame));
				Vector2 goal = c.update.grapplePoint;
				goal.Y += 100;
				c.loc = GetGrappleSplinePoint(c.face, c.update.grappleMid, goal, fac);
				c.update.lastGroundedY = c.loc.Y;
			}
			else
			{
				// After 1.1 the character is no longer held in place. While the timer is still
				// above 1 it is thrown 1000 units sideways in its facing direction and 30 units
				// toward negative Y.
				c.floating = false;
				if(c.update.grappleFrame > 1f)
				{
					c.traj = new Vector2(1000 * (float)(c.face == Character.FACE_RIGHT ? 1 : -1), -30);
				}
			}

			float characterWidth = 20;
			float characterHeight = 80;

			// Probes the four corners of a box 40 wide and 80 tall above c.loc. All four must be
			// clear and the layer must match startLayer for this location to become safeLoc.
			if( !(CharCols.TestCol(c.loc + new Vector2(-characterWidth, 0), false, 0f) ||
			    CharCols.TestCol(c.loc + new Vector2(characterWidth, 0), false, 0f) ||
			    CharCols.TestCol(c.loc + new Vector2(-characterWidth, -characterHeight), false, 0f) ||
			    CharCols.TestCol(c.loc + new Vector2(characterWidth, -characterHeight), false, 0f))
				&& CharCols.GetLayer(c.loc + new Vector2(0, -4)) == startLayer )
			{
				safeLoc = c.loc;
				isSafeLoc = true;
			}
			else
			{
				isSafeLoc = false;
			}

		}

	}
}
