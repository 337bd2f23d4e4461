using System;
using System.Collections.Generic;
using Common;

using ProjectMage.hit;
using ProjectMage.character;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
	/// <summary>
	/// Shard thrown upward by a smash that deals damage through the hit system and leaves trails
	/// that depend on aux.
	/// </summary>
	public class MegaSmashBit : BaseParticle
	{
	#region Overridden Metohds

		/// <summary>Initializes the particle for use in the particle manager.</summary>
		/// <param name="p">Reference to the particle itself.</param>
		/// <param name="loc">Location of the particle.</param>
		/// <param name="traj">Trajectory of the particle.</param>
		/// <param name="size">Size of the particle.</param>
		/// <param name="rotation">Rotation of the particle.</param>
		/// <param name="flags">Flags to direct particle behavior.</param>
		/// <param name="aux">Auxiliary value.</param>
		/// <param name="owner">Owner of the particle.</param>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			p.loc = loc;
			p.size = size;
			// The aim is straight up, plus or minus 0.2 radians; the rotation and trajectory
			// arguments are ignored.
			p.rotation = hv.GetRandomFloat(-1, 1) * 0.2f + (float)(-Math.PI / 2);
			p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * 1000;
			p.flags = hv.GetRandomIntIncl(31, 33);
			p.size = hv.GetRandomFloat(0.5f, 0.6f);
			p.aux = aux;
			p.owner = owner;
			p.frame = 0.25f;

			if (p.aux == 21)
			{
				// For aux 21, face is reused as a flag so that one refract particle spawns once.
				p.face = 1;
			}

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// Three sub-steps per frame, each checking for a hit before it moves, so fast shards
			// cannot skip past targets.
			for (int i = 0; i < 3; ++i)
			{
				float frame = p.frame;
				
				// The hit check comes before the base update so it tests the position the shard
				// has this sub-step.
				HitManager.CheckHit(p);

				base.Update(p, frameTime);

				if (!p.exists) return;

				// No trails spawn in the last 0.1 of frame.
				if (p.frame > 0.1f)
				{
					if ((int)(p.frame * 30) != (int)(frame * 30))
					{
						float rot = p.rotation + hv.GetRandomFloat(-1, 1) * 0.4f;
						ParticleManager.AddAdditiveParticle(38,
							p.loc + hv.GetRandomVec2(-50, 50, 0, 50),
							new Vector2((float)Math.Cos(rot), (float)Math.Sin(rot)) * hv.GetRandomFloat(100, 200), 1, rot, p.flags, p.aux, p.owner);
					}

					if (p.aux == 31)
					{
						if ((int)(p.frame * 10) != (int)(frame * 10))
						{
							ParticleManager.AddNormalParticle(28,
							p.loc + hv.GetRandomVec2(-50, 50, -100, 0), hv.GetRandomVec2(-50, 50, -2000, 0), 0, (float)(Math.PI / 2),
								p.flags, p.aux, p.owner);
						}
					}
					else if (p.aux == 21)
					{
						if (p.face == 1)
						{
							p.face = 0;

							int newParticle = ParticleManager.AddRefractParticle(28,
							p.loc + hv.GetRandomVec2(-50, 50, -100, 0), hv.GetRandomVec2(-50, 50, -2000, 0), 0, (float)(Math.PI / 2),
								p.flags, p.aux, p.owner);

							// AddRefractParticle returns -1 when it adds no particle; the hit
							// values are copied only for a real one.
							if (newParticle > -1)
							{
								ParticleManager.particleList[7].particle[newParticle].AdoptHVals(p);
							}
						}
					}
					else if (p.aux == 33)
					{
						if ((int)(p.frame * 10) != (int)(frame * 10))
						{
							ParticleManager.AddNormalParticle(90,
								p.loc + hv.GetRandomVec2(-50, 50, -100, 0),
								hv.GetRandomVec2(-50, 50, -1000, 0),
								hv.GetRandomFloat(0.1f, 0.5f),
								hv.GetRandomFloat(0, (float)(Math.PI * 2)),
								p.flags, p.aux, p.owner);
						}
					}
				}
			}
		}

		#region Hit Metohds

		/// <summary>Gets the list of efect definitions to use when collision occurs.</summary>
		/// <param name="elem">The particle definition</param>
		/// <returns>List of hit effect definitions.</returns>
		public override int GetList(int elem)
		{
			// aux 11 and 23 use effect list 5, and every other aux uses list 4.
			if (elem == 11 || elem == 23)
			{
				return 5;
			}
			else
			{
				return 4;
			}
		}

		/// <summary>Defines if the particle uses custom hit values.</summary>
		/// <param name="p">The particle.</param>
		/// <returns>True if particle needs hit values, false otherwise.</returns>
		public override bool NeedsHVals(Particle p)
		{
			return true;
		}

		/// <summary>Populates a given particle's hit values</summary>
		/// <param name="hVals">Array of hit values.</param>
		/// <param name="p">The particle.</param>
		public override void PopulateHVals(float[] hVals, Particle p)
		{
			// An owner of -1 or a dead owner leaves hVals unchanged, so the shard has no attack
			// from its owner.
			if (p.owner > -1)
			{
				if (CharMgr.character[p.owner].exists)
				{
					Character character = CharMgr.character[p.owner];
					Bestiary.monsters.MonsterDef def =
						Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];

					float monsterAttack = GetMonsterAttackPower(character, def);

					// aux picks which hit value slot gets the owner's attack; any aux without a
					// case falls back to slot 0.
					switch (p.aux)
					{
						case 11:
							hVals[1] = monsterAttack;
							hVals[3] = monsterAttack;
							break;
						case 1:
							hVals[1] = monsterAttack;
							break;
						case 14:
							hVals[2] = monsterAttack;
							break;
						case 21:
							hVals[5] = monsterAttack;
							break;
						default:
							hVals[0] = monsterAttack;
							break;
					}
				}
			}
		}

		/// <summary>What type of big hit should the particle use.</summary>
		/// <param name="p">The particle.</param>
		/// <returns>Id of big hit.</returns>
		public override int GetBigHit(Particle p)
		{
			return 3;
		}

	#endregion

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			float frame = p.frame;
			if (frame > 0.75f) { frame = 0.75f; }

			float r = 1;
			float g = 1;
			float b = 1;

			Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
			float scale = ScrollManager.cannedDepth[0];

			switch (p.aux)
			{
				case 23:
					// flags is re-rolled in Draw for aux 11 and 23, so the sprite flickers and the
					// value later passed on as flags changes too.
					p.flags = hv.GetRandomIntIncl(43, 45);
					r = 1;
					g = 0.5f;
					b = 0.5f;
					frame *= 4;

					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						loc,
						0, new Vector2(1, 1) * p.size * 2 * scale,
						p.rotation,
						r,
						0,
						0,
						frame * 0.25f,
						0.65005004f);
					break;
				case 11:
					p.flags = hv.GetRandomIntIncl(43, 45);
					r = 1;
					g = 0.5f;
					b = 0.5f;
					frame *= 4;

					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						loc,
						0, new Vector2(1, 1) * p.size * 2 * scale,
						p.rotation,
						r,
						0,
						0,
						frame * 0.25f,
						0.65005004f);
					break;
				case 31:
					if (p.frame > 0.15f)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							loc + new Vector2(0, (0.25f - p.frame) * -p.traj.Y),
							46 + p.flags % 3,
							new Vector2(1, 0.4f) * scale,
							((p.flags % 100) - 50) * 0.005f - (float)(Math.PI / 2),
							1,
							0.75f,
							0.5f, 1,
							0.65005004f);
					}
					break;
			}

			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				loc,
				p.flags, new Vector2(1, 1) * p.size * scale, p.rotation, r, g, b, frame,
				0.65005004f);

			base.Draw(p, brite);
		}

	#endregion
	}
}
