/*
 * Drives a family of spell projectiles and effects from one particle behaviour, with p.aux
 * choosing the variant at every stage. Init seeds the hv random generator from the spawn position,
 * sets per-variant frame, size, flags and rotation, then hands the caller's arguments to the base.
 * Update keeps the location and frame from before base.Update, and the per-variant helpers compare
 * old and new frame so that events fire exactly when the frame passes a threshold or a fixed
 * fraction. Hit checks, spawned debris, sounds and removal happen in those helpers. The other
 * overrides answer the hit system's per-variant questions (hit values, poise, big-hit, proc), and
 * Draw renders each variant from its frame.
 */
using Cartographer;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hit;
using particle = ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using System;

namespace ProjectMage.particles.particles.magic
{
	/// <summary>
	/// Each particle stores its variant in aux. frame works as a timer that the threshold tests
	/// treat as counting down. flags, face, size and rDir are reused per variant, as a sprite
	/// index, a side, a cooldown, a phase or a spin rate.
	/// </summary>
	public class MagicBomb : BaseParticle
	{
		public override void Init(particle.Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			// The seed is the sum of the integer parts of loc, so a spawn at (100.7, 50.2) seeds
			// with 150, and spawns whose coordinates sum alike replay the same random sequence. hv
			// is replaced on every Init, so later draws from hv follow the latest spawn.
			hv = new Rand((int)loc.X + (int)loc.Y);
			p.loc = loc;
			p.traj = traj;
			p.flags = flags;
			p.aux = aux;
			p.size = size;
			p.rotation = rotation;
			p.owner = owner;
			// A frame of 1 stands unless the variant below overrides it; aux values without a case
			// keep the caller's values.
			p.frame = 1f;
			switch (p.aux)
			{
				case 23:
				p.frame = 2f;
				break;
				case 12:
				// Picks a sprite index from 154 to 171 inclusive; DrawBook draws it.
				p.flags = hv.GetRandomIntIncl(154, 171);
				p.frame = 5f;
				break;
				case 15:
				Sound.PlaySnd(Sound.sfxIdx, "forcebuild", p.loc, false, -1);
				p.frame = 1f;
				p.size = 1f;
				break;
				case 10:
				p.frame = 1f;
				p.size = 1f;
				p.rotation = Trig.GetAngle(default(Vector2), p.traj);
				break;
				case 16:
				p.rotation = hv.GetRandomFloat(0f, 6.28318548f);
				p.frame = 0.2f;
				break;
				case 19:
				p.frame = hv.GetRandomFloat(0.5f, 0.7f);
				p.flags = hv.GetRandomInt(9, 16);
				break;
				case 5:
				p.frame = hv.GetRandomFloat(0.5f, 0.7f);
				p.flags = hv.GetRandomInt(73, 76);
				break;
				case 2:
				// Replaces the caller's trajectory with a random one.
				p.traj = hv.GetRandomVec2(-200f, 200f, 600f, 600f);
				p.frame = 5f;
				p.size = 0.6f;
				break;
				case 1:
				// For aux 1, size holds a random phase rather than a scale; Draw feeds it to Sin
				// and Cos to offset the flame sprites.
				p.size = hv.GetRandomFloat(0f, 6.28318548f);
				break;
				case 14:
				p.flags = hv.GetRandomIntIncl(40, 42);
				p.rotation = 1.57079637f;
				p.frame = 1.5f;
				Sound.PlaySnd(Sound.sfxIdx, "ice2", p.loc, false, -1);
				// The shard copies its owner's facing, so UpdateIce has a fallback aim when it
				// finds no target.
				if (p.owner > -1 && CharMgr.character[p.owner].exists)
				{
					p.face = CharMgr.character[p.owner].face;
				}
				break;
				case 4:
				p.flags = hv.GetRandomIntIncl(40, 42);
				break;
				case 8:
				p.frame = 5f;
				// Snaps the fungus to the ground under its spawn point; UpdateFungus later tests
				// for hits 85 units above this point.
				p.loc.Y = CharCols.GetGround(p.loc);
				p.rotation = hv.GetRandomFloat(-0.25f, 0.25f);
				break;
				case 6:
				p.flags = hv.GetRandomIntIncl(150, 153);
				p.frame = 0.5f;
				// rDir is the spin rate that Update multiplies by frameTime.
				p.rDir = hv.GetRandomFloat(-2f, 2f);
				p.rotation = hv.GetRandomFloat(0f, 6.28318548f);
				break;
				case 18:
				Sound.PlaySnd(Sound.sfxIdx, "bloodsword", p.loc, false, -1);
				// Up to 50 units of jitter per axis is added before the angle is taken. The
				// trajectory is then cut to a thousandth so the slash barely drifts; UpdateBlood
				// multiplies it by 200 for the piece it spawns.
				p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f)*50f;
				p.rotation = Trig.GetAngle(p.traj, default(Vector2));
				p.frame = 0.75f;
				p.traj *= 0.001f;
				break;
				case 34:
				case 36:
				// Same aim jitter and shrink as aux 18, without the sound and with a shorter
				// frame.
				p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f)*50f;
				p.rotation = Trig.GetAngle(p.traj, default(Vector2));
				p.frame = 0.2f;
				p.traj *= 0.001f;
				break;
				case 7:
				p.frame = 10f;
				// The orbiting flesh takes its side from flags; in UpdateFlesh, face 0 mirrors the
				// orbit.
				p.face = p.flags;
				break;
				case 9:
				case 11:
				case 25:
				p.frame = 0.5f;
				p.rotation = Trig.GetAngle(traj, default(Vector2));
				break;
				case 17:
				p.frame = 7f;
				// The light has no size and no motion; UpdateLight and Draw work from frame alone.
				p.size = 0f;
				p.traj = default(Vector2);
				break;
				case 20:
				case 26:
				case 44:
				p.frame = 0.5f;
				break;
			}
			// The base gets the caller's original arguments, not the values adjusted above.
			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		public override void Update(particle.Particle p, float frameTime)
		{
			// The location and frame from before base.Update let the helpers detect threshold
			// crossings. They also let the demon bolt step back out of a wall.
			Vector2 pLoc = p.loc;
			float pFrame = p.frame;
			base.Update(p, frameTime);
			// If the base removed the particle this step, no variant logic runs.
			if (!p.exists)
			{
				return;
			}
			switch (p.aux)
			{
				case 23:
				UpdateRedFire(p, frameTime, pFrame);
				break;
				case 12:
				UpdateBooks(p, frameTime, pFrame);
				break;
				case 15:
				UpdateForce(p, frameTime, pFrame);
				break;
				case 10:
				UpdateDemon(p, pLoc, frameTime, pFrame);
				break;
				case 20:
				case 26:
				case 44:
				// Hits count only while frame is at least 0.25, the same window in which Draw
				// shows aux 44. Below that, each time frame crosses a 1/30 step, the trajectory is
				// damped by 0.8.
				if (p.frame >= 0.25f)
				{
					ProjectMage.hit.HitManager.CheckHit(p);
				}
				else if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
				{
					p.traj *= 0.8f;
				}
				break;
				case 17:
				UpdateLight(p, pLoc, frameTime, pFrame);
				break;
				case 9:
				case 11:
				case 25:
				UpdateMechHag(p, pLoc, frameTime, pFrame);
				break;
				case 7:
				UpdateFlesh(p, pLoc, frameTime, pFrame);
				break;
				case 34:
				case 36:
				UpdateSheriff(p, pLoc, frameTime, pFrame);
				break;
				case 18:
				UpdateBlood(p, pLoc, frameTime, pFrame);
				break;
				case 16:
				// Checks for a hit exactly once, on the step where frame falls through 0.1.
				if (pFrame > 0.1f && p.frame <= 0.1f)
				{
					ProjectMage.hit.HitManager.CheckHit(p);
				}
				break;
				case 6:
				p.rotation += p.rDir*frameTime;
				break;
				case 19:
				// Each 1/10 step of frame multiplies speed by 0.6, so after three steps about 0.22
				// of the launch speed remains.
				if ((int)(p.frame*10f) != (int)(pFrame*10f))
				{
					p.traj *= 0.6f;
				}
				// Hits count only once frame is above 0.2, and a hit removes the particle.
				// Otherwise terrain contact stops the particle in place without removing it.
				if (p.frame > 0.2f && ProjectMage.hit.HitManager.CheckHit(p))
				{
					p.exists = false;
				}
				else if (ProjectMage.character.CharCols.TestCol(p.loc, false, 0f))
				{
					p.traj = default(Vector2);
				}
				break;
				case 8:
				UpdateFungus(p, pLoc, frameTime, pFrame);
				break;
				case 5:
				UpdateEarth(p, pLoc, frameTime, pFrame);
				break;
				case 2:
				UpdateWater(p, pLoc, frameTime, pFrame);
				break;
				case 4:
				UpdatePoison(p, pLoc, frameTime, pFrame);
				break;
				case 1:
				UpdateFire(p, pLoc, frameTime, pFrame);
				break;
				case 14:
				UpdateIce(p, pLoc, frameTime, pFrame);
				break;
			}
		}

		/// <summary>
		/// Above frame 1 the red fire only winds up in place. As frame crosses 1 it gets a random
		/// fast trajectory and the dart sound; after that it trails and bursts on impact.
		/// </summary>
		private void UpdateRedFire(particle.Particle p, float frameTime, float pFrame)
		{
			if (pFrame > 1f && p.frame <= 1f)
			{
				p.traj = hv.GetRandomVec2(-100f, 100f, 2900f, 2900f);
				p.rotation = Trig.GetAngle(p.traj, default(Vector2));
				Sound.PlaySnd(Sound.sfxIdx, "magicdart", p.loc, false, -1);
			}
			if (p.frame > 1f)
			{
				return;
			}
			// Each 1/30 step of frame has a quarter chance to drop a trail ember, moving at half
			// the bolt's speed plus jitter.
			if ((int)(p.frame*30f) != (int)(pFrame*30f) && hv.CoinToss(0.25f))
			{
				ParticleManager.AddBackAdditiveParticle(74, p.loc, p.traj*0.5f + hv.GetRandomVec2(-100f, 100f, -100f, 100f), hv.GetRandomFloat(0.25f, 0.5f), 0f, p.flags, p.aux, p.owner);
			}
			// Terrain is tested first, and CheckHit runs only when there is no terrain contact. So
			// a wall bursts the bolt without a hit check here.
			if (!ProjectMage.character.CharCols.TestCol(p.loc, true, 0f) && !ProjectMage.hit.HitManager.CheckHit(p))
			{
				return;
			}
			int num = 5;
			// Burst embers fly back against the trajectory by i/5 steps: for i from 0 to 4 the
			// factor is 0, -0.04, -0.08, -0.12 and -0.16 of traj, plus jitter.
			for (int i = 0; i < num; i++)
			{
				ParticleManager.AddAdditiveParticle(74, p.loc, p.traj*-0.2f*(i/(float)num) + hv.GetRandomVec2(-100f, 100f, -100f, 100f), hv.GetRandomFloat(0.5f, 1f), 0f, p.flags, p.aux, p.owner);
			}
			Sound.PlaySnd(Sound.sfxIdx, "firebase", p.loc, false, -1);
			p.exists = false;
		}

		private void UpdateBooks(particle.Particle p, float frameTime, float pFrame)
		{
			// Pages drop with a 10% chance per 1/10 step of frame and move at 20 to 30% of the
			// book's speed.
			if ((int)(p.frame*10f) != (int)(pFrame*10f) && hv.CoinToss(0.1f))
			{
				ParticleManager.AddBackAdditiveParticle(35, p.loc, p.traj*hv.GetRandomFloat(0.2f, 0.3f), 1f, p.rotation, p.flags, p.aux, p.owner);
			}
			// CheckHit runs first, and terrain is tested only when nothing was hit; either one
			// ends the book.
			if (!ProjectMage.hit.HitManager.CheckHit(p) && !ProjectMage.character.CharCols.TestCol(p.loc, false, 0f))
			{
				return;
			}
			Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false, -1);
			int num = 5;
			// Five passes spawn two debris particles each, ten in all, thrown back against the
			// flight with a wide random spread.
			for (int i = 0; i < num; i++)
			{
				ParticleManager.AddNormalParticle(35, p.loc, p.traj*hv.GetRandomFloat(0f, -0.5f) + hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(300f, 300f), 1f, p.rotation, p.flags, p.aux, p.owner);
				ParticleManager.AddNormalParticle(15, p.loc, p.traj*hv.GetRandomFloat(0f, -0.75f) + hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(900f, 900f), 1f, p.rotation, p.flags, p.aux, p.owner);
			}
			p.exists = false;
		}

		internal override bool IgnoreEtherealFrame(particle.Particle p)
		{
			// Only the ice shard opts in here; every other variant takes the base answer.
			return p.aux == 14 || base.IgnoreEtherealFrame(p);
		}

		public override bool IsBigHitTrajFromBlastTraj(particle.Particle p)
		{
			int aux = p.aux;
			int num = aux;
            // Only the force wave (aux 15) takes its big-hit trajectory from the blast.
            return num == 15 || base.IsBigHitTrajFromBlastTraj(p);
		}

		private void UpdateForce(particle.Particle p, float frameTime, float pFrame)
		{
			// The force wave does all of its own work on the one step where frame falls through
			// 0.1.
			if (pFrame > 0.1f && p.frame <= 0.1f)
			{
				Sound.PlaySnd(Sound.sfxIdx, "forceblast", p.loc, false, -1);
				ProjectMage.director.BlastMgr.SetBlast(p.loc, 0.5f, 0.5f);
				ProjectMage.director.QuakeManager.SetQuake(1f, p.loc);
				Vector2 vector = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
				// vector is the facing direction, and vector2 is that direction turned a quarter
				// turn. Debris and wave pieces therefore travel sideways to the rotation.
				Vector2 vector2 = new Vector2(vector.Y, -vector.X);
				// Ten rounds of three particles give thirty debris pieces, moving up to 2000 units
				// along vector2 with 400 units of jitter.
				for (int i = 0; i < 10; i++)
				{
					ParticleManager.AddNormalParticle(32, p.loc + hv.GetRandomVec2(-10f, 10f, -10f, -10f) + vector2*100f, vector2*2000f*hv.GetRandomFloat(0.1f, 1f) + hv.GetRandomVec2(-400f, 400f, -400f, 400f), hv.GetRandomFloat(0.5f, 2f), p.rotation + 1.57079637f, p.flags, p.aux, p.owner);
					ParticleManager.AddNormalParticle(27, p.loc + hv.GetRandomVec2(-10f, 10f, -10f, -10f) + vector2*100f, vector2*2000f*hv.GetRandomFloat(0.1f, 1f) + hv.GetRandomVec2(-400f, 400f, -400f, 400f), hv.GetRandomFloat(0.5f, 2f), p.rotation + 1.57079637f, p.flags, p.aux, p.owner);
					ParticleManager.AddAdditiveParticle(28, p.loc + hv.GetRandomVec2(-50f, 50f, -50f, -50f) + vector2*100f, vector2*2000f*hv.GetRandomFloat(0.1f, 1f) + hv.GetRandomVec2(-400f, 400f, -400f, 400f), hv.GetRandomFloat(0.125f, 0.35f), hv.GetRandomFloat(0f, 6.28318548f), p.flags, p.aux, p.owner);
				}
				// Four wave pieces sit at -60, -20, 20 and 60 units along the facing. The middle
				// two (j 1 and 2) move 1.5 times faster.
				for (int j = 0; j < 4; j++)
				{
					int num = ParticleManager.AddNormalParticle(90, p.loc + vector*((j - 1.5f)*40f) + vector2*50f, vector2*2000f*((j == 2 || j == 1)?1.5f:1f), 0f, p.rotation + 1.57079637f, p.flags, p.aux, p.owner);
					// A negative index means the spawn failed. Otherwise the new piece, found in
					// list 4, gets this particle passed to AdoptHVals.
					if (num > -1)
					{
						ParticleManager.particleList[4].particle[num].AdoptHVals(p, 1f);
					}
				}
			}
		}

		private void UpdateLight(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// A burst fires when the integer part of frame changes while frame is between 1.5 and
			// 5.5. Counting down from Init's 7, that happens as frame drops below 5, 4, 3 and 2:
			// four bursts.
			if (p.frame >= 5.5f || p.frame <= 1.5f || (int)p.frame == (int)pFrame)
			{
				return;
			}
			Sound.PlaySnd(Sound.sfxIdx, "spritehit", p.loc, false, -1);
			// Each burst throws 24 rays in random directions at 2000 to 3000 units; each ray is
			// rotated to its direction.
			for (int i = 0; i < 24; i++)
			{
				float randomFloat = hv.GetRandomFloat(0f, 6.28318548f);
				ParticleManager.AddAdditiveParticle(74, p.loc, new Vector2((float)Math.Cos(randomFloat), (float)Math.Sin(randomFloat))*hv.GetRandomFloat(2000f, 3000f), 1f, randomFloat, p.flags, p.aux, p.owner);
			}
		}

		/// <summary>
		/// Runs three hit-and-terrain tests with two extra base.Update substeps between them. The
		/// projectile is tested at each of three positions per frame.
		/// </summary>
		private void UpdateMechHag(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			for (int i = 0; i < 3; i++)
			{
				if (ProjectMage.hit.HitManager.CheckHit(p) || ProjectMage.character.CharCols.TestCol(p.loc, false, 0f))
				{
					p.exists = false;
				}
				// The last pass only tests and does not move again.
				if (i >= 2)
				{
					continue;
				}
				base.Update(p, frameTime);
				// Leaves the loop once a test or the base has removed the particle.
				if (!p.exists)
				{
					break;
				}
			}
		}

		private void UpdateFlesh(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// A fly sound plays each time the integer part of frame changes.
			if ((int)p.frame != (int)pFrame)
			{
				Sound.PlaySnd(Sound.sfxIdx, "flyloop", p.loc, false, -1);
			}
			// With a side and a live monster owner, the flesh orbits a point half the owner's
			// shadowHeight above the owner, at 0.6 of shadowHeight. For a shadowHeight of 100, the
			// centre is 50 units up and the radius is 60. The angle follows frame and is mirrored
			// when face is 0.
			if (p.face > -1 && p.owner > -1)
			{
				Character val = CharMgr.character[p.owner];
				if (val.exists && val.monsterIdx > -1)
				{
					Bestiary.monsters.MonsterDef val2 = Bestiary.monsters.MonsterCatalog.monsterDef[val.monsterIdx];
					Vector2 val3 = val.loc + new Vector2(0f, (float)val2.shadowHeight / -2f);
					p.loc = val3 + new Vector2((float)Math.Cos(p.frame + 1.57079637f), (float)Math.Sin(p.frame + 1.57079637f))*(float)val2.shadowHeight*((p.face == 0)?-1f:1f)*0.6f;
				}
			}
			if ((int)(p.frame*30f) != (int)(pFrame*30f))
			{
				ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(100f, 100f), p.traj.Length()*0.0005f, p.rotation, 0, 7, p.owner);
			}
			// size works as a hit cooldown here: it counts down by frameTime, and CheckHit is
			// tried only once it reaches zero.
			if (p.size > 0f)
			{
				p.size -= frameTime;
			}
			bool flag = p.size <= 0f && ProjectMage.hit.HitManager.CheckHit(p);
			if (flag)
			{
				for (int i = 0; i < 6; i++)
				{
					ParticleManager.AddNormalParticle(35, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(500f, 500f), p.traj.Length()*0.0005f, p.rotation, 0, 7, p.owner);
				}
			}
			// After a hit the cooldown restarts at 0.5, so the flesh lands at most one hit per 0.5
			// of accumulated frameTime.
			if (flag)
			{
				p.size = 0.5f;
			}
		}

		private void UpdateBlood(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// Once, as frame falls through 0.7, a subtractive piece is spawned with traj times
			// 200, which undoes part of Init's 0.001 shrink.
			if (pFrame > 0.7f && p.frame <= 0.7f)
			{
				ParticleManager.AddSubtractiveParticle(74, p.loc, p.traj*200f, 0f, p.rotation, p.flags, p.aux, p.owner);
			}
			// From frame 0.75 down to 0.65, every 1/60 step of frame tests for a hit at a point
			// ahead along rotation.
			if (p.frame > 0.65f && (int)(p.frame*60f) != (int)(pFrame*60f))
			{
				float num = 1f;
				// Reach grows from 0 at frame 0.75 to 170 units at 0.7 and stays at 170 below
				// that; at 0.72 the factor is 0.6, giving 102 units. Draw stretches the slash by
				// the same factor.
				if (p.frame > 0.7f)
				{
					num = (0.75f - p.frame)*20f;
				}
				Vector2 vector = p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation))*num*170f;
				// The location moves only for the CheckHit call and is put back afterwards, so the
				// probe does not change where the particle sits.
				Vector2 loc = p.loc;
				p.loc = vector;
				ProjectMage.hit.HitManager.CheckHit(p);
				p.loc = loc;
			}
		}

		/// <summary>
		/// Same reach probe as UpdateBlood, but it spawns a normal piece and keeps probing down to
		/// frame 0.05 instead of 0.65.
		/// </summary>
		private void UpdateSheriff(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			if (pFrame > 0.7f && p.frame <= 0.7f)
			{
				ParticleManager.AddNormalParticle(74, p.loc, p.traj*200f, 0f, p.rotation, p.flags, p.aux, p.owner);
			}
			if (p.frame > 0.05f && (int)(p.frame*60f) != (int)(pFrame*60f))
			{
				float num = 1f;
				if (p.frame > 0.7f)
				{
					num = (0.75f - p.frame)*20f;
				}
				Vector2 vector = p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation))*num*170f;
				Vector2 loc = p.loc;
				p.loc = vector;
				ProjectMage.hit.HitManager.CheckHit(p);
				p.loc = loc;
			}
		}

		private void UpdateFungus(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// Between frames 4.5 and 0.5 the fungus is armed. It tests for hits 85 units above its
			// ground point and restores loc afterwards.
			if (p.frame < 4.5f && p.frame > 0.5f)
			{
				Vector2 loc = p.loc;
				p.loc.Y -= 85f;
				if (ProjectMage.hit.HitManager.CheckHit(p))
				{
					Sound.PlaySnd(Sound.sfxIdx, "fungusbomb", p.loc, false, -1);
					// Thirteen spores scatter in random directions at 350 to 1000 units from the
					// raised test point.
					for (int i = 0; i < 13; i++)
					{
						float randomFloat = hv.GetRandomFloat(0f, 6.28318548f);
						ParticleManager.AddNormalParticle(73, p.loc, new Vector2((float)Math.Cos(randomFloat), (float)Math.Sin(randomFloat))*hv.GetRandomFloat(350f, 1000f), 0f, 0f, p.flags, p.aux, p.owner);
					}
					p.exists = false;
				}
				p.loc = loc;
			}
			else
			{
				// Outside the armed window, half a frameTime is added back to frame each step.
				p.frame += frameTime*0.5f;
			}
		}

		private void UpdateEarth(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// Seven hit tests run each frame, but only the first three passes advance the spike
			// with base.Update, giving three extra substeps.
			for (int i = 0; i < 7; i++)
			{
				if (ProjectMage.hit.HitManager.CheckHit(p))
				{
					p.exists = false;
				}
				else if ((int)(pFrame*10f) != (int)(p.frame*10f))
				{
					ParticleManager.AddNormalParticle(32, p.loc, default(Vector2), hv.GetRandomFloat(0f, 1f), 0f, p.flags, p.aux, p.owner);
				}
				if (p.exists && i < 3)
				{
					// pFrame moves up before each substep, so the trail test compares frame across
					// that substep.
					pFrame = p.frame;
					base.Update(p, frameTime);
				}
			}
		}

		public override int GetBludgeon(particle.Particle p)
		{
			// Only earth (aux 5) and ice (aux 14) have their own bludgeon values.
			switch (p.aux)
			{
				case 5:
				return 2;
				case 14:
				return 1;
				default:
				return base.GetBludgeon(p);
			}
		}

		private void UpdateWater(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// Terrain is tested first, and CheckHit runs only without terrain contact.
			bool flag = ProjectMage.character.CharCols.TestCol(p.loc, false, 0f);
			if (!flag && ProjectMage.hit.HitManager.CheckHit(p))
			{
				flag = true;
			}
			// The water ball bursts on contact, on a hit, or when frame falls below 0.1, whichever
			// comes first.
			if (flag || p.frame < 0.1f)
			{
				ProjectMage.director.BlastMgr.SetBlast(p.loc, 0.5f, 0.25f);
				Sound.PlaySnd(Sound.sfxIdx, "splashbit", p.loc, false, -1);
				for (int i = 0; i < 24; i++)
				{
					float randomFloat = hv.GetRandomFloat(0f, 6.28318548f);
					Vector2 val = new Vector2((float)Math.Cos(randomFloat), (float)Math.Sin(randomFloat))*hv.GetRandomFloat(1000f, 1500f);
					// Droplets alternate between list 5 with size 0 and list 7 with size 2. Each
					// starts 7% of its velocity from the centre (70 to 105 units) and faces its
					// direction.
					int num = ParticleManager.AddParticle((i%2 == 0)?5:7, 32, p.loc + val*0.07f, val, (i%2 == 0)?0f:2f, randomFloat, 0, p.aux, p.owner);
					if (num > -1)
					{
						particle.Particle val2 = ParticleManager.particleList[(i%2 == 0)?5:7].particle[num];
						// The frame of each spawned droplet is capped at 0.12.
						if (val2.frame > 0.12f)
						{
							val2.frame = 0.12f;
						}
					}
				}
				p.exists = false;
			}
		}

		private void UpdatePoison(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// At frame 0.5 the poison launches along its rotation at 1800 units; before that it
			// only waits.
			if (pFrame > 0.5f && p.frame <= 0.5f)
			{
				p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation))*1800f;
				Sound.PlaySnd(Sound.sfxIdx, "venom1", p.loc, false, -1);
			}
			if (!(p.frame < 0.5f))
			{
				return;
			}
			// A trail puff with aux 4 drops every 1/15 step of frame.
			if ((int)(p.frame*15f) != (int)(pFrame*15f))
			{
				ParticleManager.AddNormalParticle(35, p.loc, default(Vector2), 0f, p.rotation, 0, 4, p.owner);
			}
			// There is no terrain test for the poison here; only a hit ends it in this method.
			if (!ProjectMage.hit.HitManager.CheckHit(p))
			{
				return;
			}
			Sound.PlaySnd(Sound.sfxIdx, "arrowhit", p.loc, false, -1);
			for (int i = 0; i < 6; i++)
			{
				ParticleManager.AddBackAdditiveParticle(35, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(400f, 400f), hv.GetRandomFloat(1.5f, 1.9f), p.rotation, 0, p.aux, p.owner);
			}
			p.exists = false;
		}

		private void UpdateFire(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// Fire acts only on the step where frame falls through 0.1.
			if (!(pFrame > 0.1f) || !(p.frame <= 0.1f))
			{
				return;
			}
			Sound.PlaySnd(Sound.sfxIdx, "firethrow", p.loc, false, -1);
			for (int i = 0; i < 3; i++)
			{
				// Three flame pieces go into the list that GetList gives for this aux, which is 5
				// for aux 1.
				ParticleManager.particleList[GetList(p.aux)].AddParticle(14, p.loc + hv.GetRandomVec2(-50f, 50f, -200f, -20f), hv.GetRandomVec2(0f, 0f, -800f, 0f), 1f, 0f, 0, p.aux, p.owner);
			}
			Vector2 loc = p.loc;
			// Hits are tested over a grid: two columns at x -45 and +45 and three rows at y -80,
			// -160 and -240 from the fire. loc is restored afterwards.
			for (int j = 0; j < 2; j++)
			{
				for (int k = 1; k < 4; k++)
				{
					p.loc = loc + new Vector2(j - 0.5f, k*-1f)*new Vector2(90f, 80f);
					ProjectMage.hit.HitManager.CheckHit(p);
				}
			}
			p.loc = loc;
		}

		private void UpdateIce(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			float num = 0.5f;
			// While frame is above 0.75 the shard is aiming: it turns toward a target but is not
			// launched yet.
			if (p.owner > -1 && p.frame > num + 0.25f)
			{
				Character val = CharMgr.character[p.owner];
				int num2 = -1;
				// Uses the owner's AI target when the AI is active and has one; otherwise it looks
				// up the nearest target.
				num2 = ((!val.charAI.active || val.charAI.targetIdx <= -1)?FindNearestTarget(p, true):val.charAI.targetIdx);
				if (num2 > -1)
				{
					Character val2 = CharMgr.character[num2];
					if (val2.exists && val2.monsterIdx > -1)
					{
						Bestiary.monsters.MonsterDef val3 = Bestiary.monsters.MonsterCatalog.monsterDef[val2.monsterIdx];
						// The aim point is the target's location raised by a random 25 to 75% of
						// its shadowHeight.
						float num3 = Trig.GetAngle(val2.loc + new Vector2(0f, hv.GetRandomFloat((float)val3.shadowHeight*-0.25f, (float)val3.shadowHeight*-0.75f)), p.loc) - p.rotation;
						// The angle error is wrapped into -π..π so the shard turns the short way.
						// rotation then closes the error at a rate of 10 per unit of frameTime.
						while (num3 > 3.14159274f)
						{
							num3 -= 6.28318548f;
						}
						while (num3 < -3.14159274f)
						{
							num3 += 6.28318548f;
						}
						p.rotation += num3*frameTime*10f;
					}
					else
					{
						// A target that no longer exists or is not a monster removes the shard.
						p.exists = false;
					}
				}
				else
				{
					// Without a target, face picks a fallback angle: face 0 gives about 2.96 rad
					// and face 1 about 6.46 rad, each with ±0.1 of jitter.
					p.rotation = ((float)p.face - 0.5f)*3.5f + 4.71238899f + hv.GetRandomFloat(-0.1f, 0.1f);
				}
			}
			if (pFrame > num && p.frame <= num)
			{
				Sound.PlaySnd(Sound.sfxIdx, "ice2", p.loc, false, -1);
				Sound.PlaySnd(Sound.sfxIdx, "swish", p.loc, false, -1);
				// At frame 0.5 the shard fires along its final rotation at 4000 units.
				p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation))*4000f;
			}
			if (p.frame <= num && (int)(pFrame*30f) != (int)(p.frame*30f))
			{
				ParticleManager.AddBackAdditiveParticle(14, p.loc, p.traj*0.1f, hv.GetRandomFloat(0f, 1f), p.rotation, -1, p.aux, p.owner);
			}
			// Hits are checked every step, including during the aiming phase.
			if (!ProjectMage.hit.HitManager.CheckHit(p))
			{
				return;
			}
			Sound.PlaySnd(Sound.sfxIdx, "ice3", p.loc, false, -1);
			for (int i = 0; i < 6; i++)
			{
				ParticleManager.AddBackAdditiveParticle(28, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f)*new Vector2(400f, 400f), hv.GetRandomFloat(1.5f, 1.9f), 0f, 0, p.aux, p.owner);
			}
			p.exists = false;
		}

		private void UpdateDemon(particle.Particle p, Vector2 pLoc, float frameTime, float pFrame)
		{
			// An ember drops every 1/30 step of frame.
			if ((int)(p.frame*30f) != (int)(pFrame*30f))
			{
				ParticleManager.AddBackAdditiveParticle(15, p.loc + hv.GetRandomVec2(-50f, 50f, -50f, 50f), hv.GetRandomVec2(-50f, 50f, -50f, 50f), hv.GetRandomFloat(0.5f, 1f), p.rotation, p.flags, p.aux, p.owner);
			}
			// The demon bolt makes no hit check itself and ends only on terrain contact.
			if (!ProjectMage.character.CharCols.TestCol(p.loc, true, 0f))
			{
				return;
			}
			// Stepping back to the location from before the update places the explosion outside
			// the wall the bolt entered.
			p.loc = pLoc;
			ProjectMage.director.QuakeManager.SetQuake(1f, p.loc);
			ProjectMage.director.BlastMgr.SetBlast(p.loc, 1f, 0.5f);
			Sound.PlaySnd(Sound.sfxIdx, "glassexplode", p.loc, false, -1);
			for (int i = 0; i < 32; i++)
			{
				// Thirty-two evenly spaced angles, each with ±0.1 rad of jitter, get three
				// particles each. Only the second particle, found in list 2, is passed this
				// particle through AdoptHVals.
				float num = i/32f*6.28318548f;
				num += hv.GetRandomFloat(-0.1f, 0.1f);
				ParticleManager.AddBackAdditiveParticle(15, p.loc, new Vector2((float)Math.Cos(num), (float)Math.Sin(num))*hv.GetRandomFloat(2000f, 3000f), hv.GetRandomFloat(0.5f, 1f), num, p.flags, p.aux, p.owner);
				int num2 = ParticleManager.AddBackAdditiveParticle(74, p.loc, new Vector2((float)Math.Cos(num), (float)Math.Sin(num))*hv.GetRandomFloat(2700f, 2800f), hv.GetRandomFloat(0.5f, 1f), num, p.flags, p.aux, p.owner);
				if (num2 > -1)
				{
					ParticleManager.particleList[2].particle[num2].AdoptHVals(p, 1f);
				}
				num2 = ParticleManager.AddBackAdditiveParticle(102, p.loc, new Vector2((float)Math.Cos(num), (float)Math.Sin(num))*hv.GetRandomFloat(2000f, 3500f), hv.GetRandomFloat(2f, 2.5f), num, p.flags, p.aux, p.owner);
			}
			p.exists = false;
		}

		public override bool IsProc(particle.Particle p)
		{
			// Aux 1, 4, 8 and 14 report a proc; GetProcFac gives them 1, 1, 0.5 and 0.5.
			switch (p.aux)
			{
				case 1:
				case 4:
				case 8:
				case 14:
				return true;
				default:
				return false;
			}
		}

		public override float GetDebuffBuild(particle.Particle p)
		{
			int aux = p.aux;
			int num = aux;
            // Only the fungus reports a debuff build, of 5.
            return num == 8 ? 5f : base.GetDebuffBuild(p);
		}

		public override bool GetAltProc(particle.Particle p)
		{
			int aux = p.aux;
			int num = aux;
            return num == 8 || base.GetAltProc(p);
		}

		public override float GetProcFac(particle.Particle p)
		{
			// Any aux not listed returns 0 instead of the base value.
			switch (p.aux)
			{
				case 1:
				case 4:
				return 1f;
				case 8:
				case 14:
				return 0.5f;
				default:
				return 0f;
			}
		}

		public override bool NeedsHVals(particle.Particle p)
		{
			// Every variant asks for hit values, whatever its aux.
			return true;
		}

		public override void PopulateHVals(float[] hVals, particle.Particle p)
		{
			// With no live owner the array is left as it was passed in.
			if (p.owner <= -1 || !CharMgr.character[p.owner].exists)
			{
				return;
			}
			Character val = CharMgr.character[p.owner];
			Bestiary.monsters.MonsterDef val2 = Bestiary.monsters.MonsterCatalog.monsterDef[val.monsterIdx];
			float num = 1f;
			// A type-1 monster owner scales the values below by its attack power.
			if (val2.type == 1)
			{
				num = GetMonsterAttackPower(val, val2);
			}
			else if (val.playerIdx > -1)
			{
				// Player owners copy their equipped weapon's hit values and scale every entry by a
				// per-aux factor. They then return, skipping the aux table below; aux 19, for
				// example, keeps 10% of each weapon value.
				ProjectMage.player.Player player = val.GetPlayer();
				player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
				float num2 = 1f;
				switch (p.aux)
				{
					case 16:
					num2 = 0.2f;
					break;
					case 19:
					num2 = 0.1f;
					break;
					case 7:
					num2 = 0.2f;
					break;
					case 34:
					case 36:
					num2 = 1.5f;
					break;
					case 5:
					num2 = 1.5f;
					break;
				}
				for (int i = 0; i < hVals.Length; i++)
				{
					hVals[i] *= num2;
				}
				return;
			}
			else
			{
				// Other owners use a power of 1.
				num = 1f;
			}
			// Each aux writes its power into chosen slots of hVals and leaves the rest as they
			// were. With power 2, aux 12 sets slots 4 and 5 to 0.9 each; aux values without a case
			// put the full power in slot 0.
			switch (p.aux)
			{
				case 23:
				hVals[1] = num*0.8f;
				break;
				case 12:
				hVals[4] = num*0.45f;
				hVals[5] = num*0.45f;
				break;
				case 15:
				hVals[4] = num*0.5f;
				hVals[0] = num*0.5f;
				break;
				case 20:
				hVals[4] = num*0.5f;
				hVals[3] = num*0.5f;
				break;
				case 7:
				hVals[2] = num*0.5f;
				hVals[0] = num*0.5f;
				break;
				case 9:
				hVals[3] = num*0.85f;
				hVals[0] = num*0.85f;
				break;
				case 11:
				hVals[3] = num*0.5f;
				hVals[1] = num*0.5f;
				break;
				case 25:
				hVals[5] = num*0.5f;
				hVals[3] = num*0.5f;
				break;
				case 16:
				hVals[4] = num;
				break;
				case 19:
				hVals[0] = num*0.3f;
				hVals[5] = num*0.3f;
				break;
				case 18:
				hVals[5] = num*0.5f;
				hVals[3] = num*0.5f;
				break;
				case 8:
				hVals[3] = num;
				break;
				case 1:
				hVals[1] = num;
				break;
				case 14:
				hVals[2] = num;
				break;
				case 4:
				hVals[3] = num;
				break;
				case 2:
				hVals[2] = num*0.5f;
				hVals[5] = num*0.5f;
				break;
				case 26:
				hVals[0] = num*0.5f;
				hVals[5] = num*0.5f;
				break;
				case 5:
				hVals[0] = num*1.5f;
				break;
				default:
				hVals[0] = num;
				break;
			}
		}

		internal override void MakeGore(particle.Particle p, Character targ, HitGore hitGore, int block)
		{
			// Earth always stabs and spatters, even when blocked. The slash variants draw blood
			// only on an unblocked hit (block 0) and make sparks otherwise. Other variants make no
			// gore here.
			switch (p.aux)
			{
				case 5:
				Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc, false, -1);
				Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
				hitGore.MakeStab(p.loc, p.traj, p.owner, targ);
				hitGore.MakeDeathSpatter(targ, p);
				break;
				case 16:
				if (block == 0)
				{
					hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(-1f, 1f, -2f, 0f), p.owner, targ);
					hitGore.MakeDeathSpatter(targ, p);
					Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
				}
				else
				{
					hitGore.MakeSparks(p, targ, block);
				}
				break;
				case 7:
				case 18:
				case 34:
				case 36:
				if (block == 0)
				{
					hitGore.MakeStab(p.loc, hv.GetRandomVec2(-300f, 300f, -300f, 300f), p.owner, targ);
					hitGore.MakeDeathSpatter(targ, p);
					Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
				}
				else
				{
					hitGore.MakeSparks(p, targ, block);
				}
				break;
			}
		}

		public override int GetBigHit(particle.Particle p)
		{
			// Aux 16 gives 0 when its owner is a player and 1 otherwise; aux 4 always gives 0.
			switch (p.aux)
			{
				case 5:
				case 9:
				case 11:
				case 20:
				case 25:
				case 26:
				case 44:
				return 4;
				case 2:
				return 1;
				case 16:
				if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1)
				{
					return 0;
				}
				return 1;
				case 1:
				return 3;
				case 14:
				case 18:
				case 34:
				case 36:
				return 1;
				case 4:
				return 0;
				default:
				return base.GetBigHit(p);
			}
		}

		public override void Draw(particle.Particle p, float brite)
		{
			// num and num2 are the glow brightness and size. Only the fire case sets them, and a
			// glow is added only when num ends up positive.
			float num = 0f;
			float num2 = 0f;
			int aux = p.aux;
			switch (aux)
			{
				case 44:
				// Aux 44 is hidden below frame 0.25, matching the point where Update stops its hit
				// tests.
				if (p.frame < 0.25f)
				{
					break;
				}
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 94, ScrollManager.cannedDepth[0]*new Vector2(0.5f, 1f), p.rotation, 0.6f, 0.8f, 1f, p.frame*2f, 0.65005f);
				break;
				case 23:
				DrawRedFire(p);
				break;
				case 12:
				DrawBook(p);
				break;
				case 15:
				DrawForce(p);
				break;
				case 10:
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0]*new Vector2(2f, 1f), p.rotation, 1f, 0.9f, 0.9f, p.frame, 0.65005f);
				break;
				case 20:
				// With flags -1 the sprite grows as frame drops from 0.5 to 0.4, then shrinks back
				// to zero over the remaining 0.4. The factor is 5 at 0.45, 10 at 0.4 and 5 again
				// at 0.2.
				if (p.flags == -1)
				{
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0]*new Vector2(1f, 1f)*((p.frame > 0.4f)?((0.5f - p.frame)/0.1f):(p.frame/0.4f))*10f, p.rotation, 1f, 1f, 0f, p.frame, 0.65005f);
				}
				else
				{
					// When flags holds a sprite index, the sprite is drawn as a bar whose length
					// grows with frame.
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(p.frame + 0.1f, 0.1f)*3f, p.rotation, 1f, 1f, 0f, p.frame, 0.65005f);
				}
				break;
				case 26:
				// Same shape as aux 20, but with tint (1, 1, 1) instead of (1, 1, 0), and 0.7 grey
				// in the flags branch.
				if (p.flags == -1)
				{
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0]*new Vector2(1f, 1f)*((p.frame > 0.4f)?((0.5f - p.frame)/0.1f):(p.frame/0.4f))*10f, p.rotation, 1f, 1f, 1f, p.frame, 0.65005f);
				}
				else
				{
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(p.frame + 0.1f, 0.1f)*3f, p.rotation, 0.7f, 0.7f, 0.7f, p.frame, 0.65005f);
				}
				break;
				case 17:
				{
					float num3 = 1f;
					// Between frames 1.5 and 5.5 the light pulses around each integer. A
					// fractional part above 0.85 swells the scale by up to 0.15, and one below
					// 0.15 shrinks it by up to 0.15, so each pulse lines up with a burst in
					// UpdateLight.
					if (p.frame < 5.5f && p.frame > 1.5f)
					{
						float num4 = p.frame - (int)p.frame;
						if (num4 > 0.85f)
						{
							num3 += num4 - 0.85f;
						}
						if (num4 < 0.15f)
						{
							num3 -= 0.15f - num4;
						}
					}
					float num5 = ScrollManager.cannedDepth[0]*num3*0.75f;
					Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
					float num6 = 1f;
					float num7 = 1f;
					float num8 = 1f;
					float num9 = 1f;
					// Scale fades in as frame falls from 7 to 6; below 1, both scale and alpha
					// fade out.
					if (p.frame > 6f)
					{
						num5 *= 7f - p.frame;
					}
					if (p.frame < 1f)
					{
						num5 *= p.frame;
						num9 *= p.frame;
					}
					// Three layers, sprites 9 to 11, each halve one tint channel and turn with
					// frame at rates of -0.5, 0.5 and 1.5.
					for (int i = 0; i < 3; i++)
					{
						float num10 = 1f;
						num8 = (num7 = (num6 = num10));
						switch (i)
						{
							case 0:
							num6 = 0.5f;
							break;
							case 1:
							num7 = 0.5f;
							break;
							case 2:
							num8 = 0.5f;
							break;
						}
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 9 + i, num5*new Vector2(1f, 1f), (i - 0.5f)*p.frame, num6, num7, num8, 0.75f*num9, 0.65005f);
					}
					// The core sprite from flags reuses the tint left by the last layer, (1, 1,
					// 0.5).
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, num5*new Vector2(1f, 1f), p.rotation, num6, num7, num8, 0.125f*num9, 0.65005f);
					// A refraction particle is added on every draw, sized at twice the same fade
					// ramp.
					ParticleManager.AddBackRefractParticle(39, p.loc, default(Vector2), ((p.frame > 6f)?(7f - p.frame):((!(p.frame > 1f))?p.frame:1f))*2f, 0f, 0, p.aux, p.owner);
					break;
				}
				case 9:
				case 25:
				// Scale is drawn at random again on every draw, so the bolt flickers; aux 11
				// differs only in tint.
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, hv.GetRandomVec2(1f, 0.9f, 0.1f, 0.2f)*0.45f, p.rotation, 0f, 1f, 0f, p.frame*50f, 0.65005f);
				break;
				case 11:
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, hv.GetRandomVec2(1f, 0.9f, 0.1f, 0.2f)*0.45f, p.rotation, 1f, 0.4f, 0.4f, p.frame*50f, 0.65005f);
				break;
				case 7:
				{
					float num11 = 1f;
					// Flesh fades in as frame falls from 10 to 9.5 and fades out below 0.5.
					if (p.frame > 9.5f)
					{
						num11 = (10f - p.frame)*2f;
					}
					if (p.frame < 0.5f)
					{
						num11 = p.frame*2f;
					}
					for (int j = 0; j < 2; j++)
					{
						// Two dark blobs and three tinted layers get a random scale and rotation
						// on every draw.
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 107 + j, hv.GetRandomVec2(0.5f, 2f, 1f, 2f)*0.45f, hv.GetRandomFloat(0f, 6.28318548f), 0f, 0f, 0f, num11, 0.65005f);
					}
					for (int k = 0; k < 3; k++)
					{
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 9 + k, new Vector2(1f, 1f)*1.25f, hv.GetRandomFloat(0f, 6.28318548f), 0.2f, 0.18f, 0.16f, num11*0.95f, 0.65005f);
					}
					break;
				}
				case 18:
				{
					float num12 = 1f;
					// Slash length uses the same 0-to-1 ramp as the reach probe in UpdateBlood.
					if (p.frame > 0.7f)
					{
						num12 = (0.75f - p.frame)*20f;
					}
					Cartographer.TextureSheet.XTexture val = ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx];
					Vector2 loc = p.loc;
					Vector2 val2;
					// The sprite shakes by up to 10 units only while frame is between 0.65 and
					// 0.7.
					if (!(p.frame > 0.65f) || !(p.frame < 0.7f))
					{
						Vector2 val3 = default(Vector2);
						val2 = val3;
					}
					else
					{
						val2 = hv.GetRandomVec2(-10f, 10f, -10f, 10f);
					}
					val.Draw(ScrollManager.GetScreenLoc(loc + val2, 0), 142, ScrollManager.cannedDepth[0]*new Vector2(num12, 1f)*0.75f, p.rotation, p.frame*2f, 0f, 0f, p.frame*2f, 0.65005f);
					break;
				}
				case 16:
				case 34:
				case 36:
				{
					float num13 = 1f;
					// Alpha rises to 1 at frame 0.1 and drops to 0 at both 0.2 and 0.
					if (p.frame > 0.1f)
					{
						num13 = (0.2f - p.frame)*10f;
					}
					if (p.frame < 0.1f)
					{
						num13 = p.frame*10f;
					}
					// num14 cycles 0 to 7 in 1/40 steps of frame. Even steps use sprite 96 and odd
					// steps 94, and a coin toss may move to the next sprite. The rotation turns a
					// quarter per two steps, and steps 0, 1, 4 and 5 halve the height while the
					// others halve the width. At frame 0.1, num14 is 4: sprite 96 or 97, rotated
					// by π, at half height.
					int num14 = (int)(p.frame*40f);
					int num15 = 94;
					float num16 = 0f;
					float num17 = 1f;
					float num18 = 1f;
					num14 %= 8;
					if (num14%2 == 0)
					{
						num15 = 96;
					}
					num16 = (float)(num14/2) * 1.57079637f;
					switch (num14)
					{
						case 1:
						case 5:
						case 4:
						case 0:
						num18 = 0.5f;
						break;
						default:
						num17 = 0.5f;
						break;
					}
					if (hv.CoinToss(0.5f))
					{
						num15++;
					}
					float num19 = 1f;
					float num20 = 1f;
					float num21 = 0.8f;
					// Aux 34 and 36 each get their own tint; aux 16 keeps (1, 1, 0.8).
					if (p.aux == 34)
					{
						num19 = 0.8f;
						num20 = 1f;
						num21 = 0.9f;
					}
					else if (p.aux == 36)
					{
						num19 = 1f;
						num20 = 0.9f;
						num21 = 0.8f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), num15, ScrollManager.cannedDepth[0]*new Vector2(num17, num18)*0.65f, p.rotation + num16, num19, num20, num21, num13, 0.65005f);
					break;
				}
				case 6:
				{
					float num22 = p.frame;
					// Alpha follows frame and is cut toward zero as frame rises from 0.4 to 0.5.
					// At 0.45 it is 0.45 × 0.5, which tripled gives about 0.68.
					if (p.frame > 0.4f)
					{
						num22 *= (0.5f - p.frame)*10f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(1f, 1f), p.rotation, 0.1f, 1f, 0.5f, num22*3f, 0.65005f);
					break;
				}
				case 19:
				{
					// Height shrinks as frame grows, from 2 at frame 0 to 0.75 at 0.5. Odd flags
					// swap the tint from (0.4, 0.9, 0.4) to (0.9, 0.4, 0.9).
					float num23 = 2f - p.frame*2.5f;
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(1f, num23), p.rotation, 0.4f + (p.flags%2)*0.5f, 0.9f - (p.flags%2)*0.5f, 0.4f + (p.flags%2)*0.5f, p.frame*2f, 0.65005f);
					break;
				}
				case 8:
				{
					float rotation = p.rotation;
					float num24 = 1f;
					// Past frame 4.5 the stalk flattens toward zero at 5, and just below 4.5 it
					// wobbles.
					if (p.frame > 4.5f)
					{
						num24 = (5f - p.frame)*2f;
					}
					if (p.frame > 4.45f && p.frame < 4.5f)
					{
						rotation += hv.GetRandomFloat(-0.1f, 0.1f);
					}
					float num25 = 0.95f;
					// Brightness fades out below frame 0.5.
					if (p.frame < 0.5f)
					{
						num25 *= p.frame*2f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 99, ScrollManager.cannedDepth[0]*new Vector2(0.5f + num24*0.5f, num24)*0.5f, rotation, num25, num25, num25, num25, 0.65005f);
					// val4 points 100 units along the stalk's up direction, where the cap is
					// drawn.
					Vector2 val4 = new Vector2((float)Math.Cos(rotation - 1.57079637f), (float)Math.Sin(rotation - 1.57079637f))*100f;
					// The cap is hidden from frame 4.75 up. Between 4.5 and 4.75 it sinks and
					// shrinks: at 4.6 it sits at 70% of the offset with 60% scale.
					if (p.frame < 4.75f)
					{
						float num26 = 1f;
						if (p.frame > 4.5f)
						{
							num26 -= (p.frame - 4.5f)*3f;
						}
						float num27 = 1f;
						if (p.frame > 4.5f)
						{
							num27 -= (p.frame - 4.5f)*4f;
						}
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + val4*num26, 0), 98, ScrollManager.cannedDepth[0]*new Vector2(num27, num27)*0.5f, rotation, num25, num25, num25, num25, 0.65005f);
					}
					break;
				}
				case 5:
				{
					float frame = p.frame;
					// Vertical scale equals frame, so the spike collapses as frame falls.
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(1f, frame), p.rotation, 1f, 1f, 1f, 0.5f, 0.65005f);
					break;
				}
				case 2:
				{
					float num28 = p.size;
					// The water ball wobbles ±5% on each axis with frame, plus 1% random jitter.
					// It shrinks to nothing as frame rises from 4.8 to 5.
					if (p.frame > 4.8f)
					{
						num28 *= (5f - p.frame)*5f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 66, ScrollManager.cannedDepth[0]*new Vector2(((float)Math.Cos(p.frame*6f)*0.05f + 0.95f)*hv.GetRandomFloat(0.99f, 1.01f), ((float)Math.Sin(p.frame*6f)*0.05f + 0.95f)*hv.GetRandomFloat(0.99f, 1.01f))*num28, p.rotation, 0.5f, 0.5f, 0.5f, 0.8f, 0.65005f);
					// Each draw also adds a refraction particle at the ball.
					ParticleManager.AddRefractParticle(31, p.loc, default(Vector2), p.frame, 0f, 1, p.aux, p.owner);
					break;
				}
				case 4:
				// The two stages overlap between frames 0.8 and 0.5. Sprite 52 is drawn above 0.5,
				// ramping in from 1.0 to 0.9 and out from 0.6 to 0.5. The flags sprite is drawn
				// below 0.8, ramping in from 0.8 to 0.6 and out below 0.1.
				if (p.frame > 0.5f)
				{
					float num29 = 1f;
					if (p.frame > 0.9f)
					{
						num29 = (1f - p.frame)*10f;
					}
					if (p.frame < 0.6f)
					{
						num29 = (p.frame - 0.5f)*10f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 52, ScrollManager.cannedDepth[0]*new Vector2(1f, 1f)*num29, p.rotation, 0.5f, 1f, 0.5f, 1f, 0.65005f);
				}
				if (p.frame < 0.8f)
				{
					float num30 = 1f;
					if (p.frame > 0.6f)
					{
						num30 = (0.8f - p.frame)*5f;
					}
					if (p.frame < 0.1f)
					{
						num30 = p.frame*10f;
					}
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(1f, 0.5f)*num30*0.5f, p.rotation, 0.5f, 1f, 0.5f, 1f, 0.65005f);
				}
				break;
				case 14:
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(1f, 1f), p.rotation, 1f, 1f, 1f, 1f, 0.65005f);
				break;
				case 1:
				{
					// Flame alpha is 1 minus frame, cut near frame 0: at frame 0.05 it is 0.95 ×
					// 0.5 = 0.475.
					float num31 = 1f - p.frame;
					if (num31 > 0.9f)
					{
						num31 *= (1f - num31)*10f;
					}
					float num32 = 1f;
					for (int l = 0; l < 3; l++)
					{
						float num33 = (l > 0)?0.8f:0.4f;
						float num34 = (l > 1)?0.6f:0.3f;
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 34 + l, ScrollManager.cannedDepth[0]*new Vector2(1f, 0.3f)*num32, 0f, 1f, num33, num34, num31, 0.65005f);
						// The phase stored in size shifts each tongue sideways by up to 30 units
						// and varies its length.
						float num35 = ((1f - p.frame)*(l*0.1f) + 1f)*((float)Math.Sin(p.size + l)*0.1f + 0.9f);
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(p.size + l)*30f, 0f), 0), 38, ScrollManager.cannedDepth[0]*new Vector2(num35*2f, 0.2f)*num32, -1.57079637f, 1f, num33, num34, num31*0.8f, 0.65005f);
					}
					// Between frames 0.15 and 0.05 a flash rises to 1 at 0.1 and falls back; at
					// 0.07 it is 1.6, folded to 0.4. The glow below takes whatever value num31
					// holds last.
					if (p.frame < 0.15f && p.frame > 0.05f)
					{
						num31 = (0.15f - p.frame)*20f;
						if (num31 > 1f)
						{
							num31 = 2f - num31;
						}
						ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 38, ScrollManager.cannedDepth[0]*new Vector2(2f, 0.5f)*num32*2.5f, -1.57079637f, 1f, 0.8f, 0.6f, num31, 0.65005f);
					}
					num = num31;
					num2 = 5f;
					break;
				}
			}
			if (num > 0f)
			{
				GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, ScrollManager.GetScreenLoc(p.loc, 0), num, num, num, ScrollManager.cannedDepth[0]*num2, 0);
			}
		}

		private void DrawRedFire(particle.Particle p)
		{
			float num = 1f;
			float num2 = 1f;
			float num3 = 0f;
			// num3 is the scale. It grows from 0 at frame 2 to 0.4 at 1.5, holds there down to
			// 1.1, shrinks to 0 at 1, and is 0.5 in flight below 1.
			if (p.frame > 1.5f)
			{
				num3 = (2f - p.frame)*2f*0.4f;
			}
			else if (p.frame > 1.1f)
			{
				num3 = 0.4f;
			}
			else if (p.frame > 1f)
			{
				num3 = (p.frame - 1f)*10f*0.4f;
			}
			else
			{
				num3 = 0.5f;
				float num4 = 2f;
				// The streak behind the bolt grows from nothing at launch to its full factor of 2
				// by frame 0.8.
				if (p.frame > 0.8f)
				{
					num4 = (1f - p.frame)*10f;
				}
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 38, new Vector2(num4*10f, num2)*num3*0.4f*ScrollManager.cannedDepth[0], p.rotation + 3.14159274f, 1f, 0.5f, 0.4f, p.frame*50f, 0.65005f);
			}
			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(num, num2)*num3*ScrollManager.cannedDepth[0], p.rotation, 1f, 0.5f, 0.4f, p.frame*50f, 0.65005f);
		}

		private void DrawBook(particle.Particle p)
		{
			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, ScrollManager.cannedDepth[0]*new Vector2(5f, 1f)*0.45f, p.rotation, 1f, 0.9f, 0.8f, p.frame*50f, 0.65005f);
		}

		private void DrawForce(particle.Particle p)
		{
			float num = 1f;
			// Width fades from full at frame 0.87 to nothing at 1, and the sprites also scale in
			// below 0.1.
			if (p.frame > 0.87f)
			{
				num = (1f - p.frame)*10f;
			}
			Vector2 val = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
			for (int i = 0; i < 4; i++)
			{
				Cartographer.TextureSheet.XTexture val2 = ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx];
				// Pieces sit at -30, -10, 10 and 30 units along the facing, with 1 unit of jitter.
				// The outer two are pushed 40 × num to the side and the inner two 80 × num.
				Vector2 val3 = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) + val*(i*20f - 30f) + new Vector2(val.Y, -val.X)*((float)(-60 + ((i != 2 && i != 1)?20:-20))*-num), 0);
				// flags shifts which of sprites 195 to 198 each piece uses.
				int num2 = 195 + (p.flags + i)%4;
				Vector2 val4 = ScrollManager.cannedDepth[0]*new Vector2(1f, 1f);
				float num3 = 0.9f;
				switch (i)
				{
					case 3:
					case 0:
					// The outer pieces are drawn at 0.5 scale and the inner ones at 0.9.
					num3 = 0.5f;
					break;
				}
				val2.Draw(val3, num2, val4*num3*num*((p.frame < 0.1f)?(p.frame*10f):1f), p.rotation + 4.712389f + (i - 1.5f)*0.25f, 1f, 1f, 1f, 1f, 0.65005f);
			}
		}

		public override float GetPoiseAtk(particle.Particle p)
		{
			// Variants without an entry, such as 10, 15, 17, 34 and 36, use the base value.
			switch (p.aux)
			{
				case 20:
				return 8f;
				case 26:
				return 9f;
				case 16:
				return 8f;
				case 19:
				return 6f;
				case 23:
				return 12f;
				case 12:
				return 12f;
				case 9:
				case 11:
				case 25:
				return 16f;
				case 7:
				return 4f;
				case 18:
				return 12f;
				case 8:
				return 14f;
				case 5:
				return 14f;
				case 2:
				return 8f;
				case 4:
				return 9f;
				case 1:
				return 8f;
				case 14:
				return 11f;
				default:
				return base.GetPoiseAtk(p);
			}
		}

		public override int GetList(int elem)
		{
			// Maps an aux to a particle list index: 6 and 20 give 7, 5 and 26 give 4, and
			// everything else gives 5.
			switch (elem)
			{
				case 6:
				case 20:
				return 7;
				case 1:
				case 4:
				case 9:
				case 11:
				case 25:
				return 5;
				case 5:
				case 26:
				return 4;
				default:
				return 5;
			}
		}
	}
}
