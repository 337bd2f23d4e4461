namespace Common.physics
{
	/// <summary>
	/// One point mass of a rope: Euler-integrated from the force gathered each step.
	/// </summary>
	public struct Mass
	{
		public float m;
		public Vector2 pos;
		public Vector2 vel;
		public Vector2 force;

		public Mass(float m)
		{
			this.m = m;
		}

		public void ApplyForce(Vector2 f)
		{
			force += f;
		}

		public void Simulate(float dt)
		{
			vel += force / m * dt;
			pos += vel * dt;
		}
	}

	/// <summary>
	/// A damped spring between two masses that pulls them toward springLength apart.
	/// </summary>
	public struct Spring
	{
		public int mass1;
		public int mass2;
		public float springConstant;
		public float springLength;
		public float frictionConstant;

		public Spring(int mass1, int mass2, float springConstant, float springLength, float frictionConstant)
		{
			this.mass1 = mass1;
			this.mass2 = mass2;
			this.springConstant = springConstant;
			this.springLength = springLength;
			this.frictionConstant = frictionConstant;
		}

		public void Solve(Mass[] masses)
		{
			ref Mass a = ref masses[mass1];
			ref Mass b = ref masses[mass2];
			Vector2 springVector = a.pos - b.pos;
			float r = springVector.Length();
			Vector2 f = Vector2.Zero;
			if (r != 0f)
			{
				f += springVector / r * (r - springLength) * -springConstant;
			}
			f += (a.vel - b.vel) * -frictionConstant;
			a.ApplyForce(f);
			b.ApplyForce(-f);
		}
	}

	/// <summary>
	/// A mass-spring rope hanging from ropeConnectionPos: a chain of masses joined by damped
	/// springs, pulled by gravitation and slowed by air friction. Mass 0 is held at the
	/// connection point. Below groundHeight (pos.Y &lt; groundHeight) a mass is pushed back,
	/// its sliding slowed and its motion into the ground absorbed.
	/// Only the first numOfMasses masses are simulated; callers may lower it without
	/// resizing the arrays. tailConnectionPos, connectionCount and doubleConnection are kept
	/// for callers that pin the far end of a rope themselves.
	/// </summary>
	public class RopeSimulation
	{
		public int numOfMasses;
		public Mass[] masses;
		public Spring[] springs;

		public Vector2 gravitation;
		public Vector2 ropeConnectionPos;
		public Vector2 tailConnectionPos;
		public int connectionCount;
		public bool doubleConnection;

		public float airFrictionConstant;
		public float groundRepulsionConstant;
		public float groundFrictionConstant;
		public float groundAbsorptionConstant;
		public float groundHeight;

		public RopeSimulation(int numOfMasses, float m, float springConstant, float springLength, float springFrictionConstant,
			Vector2 gravitation, float airFrictionConstant, float groundRepulsionConstant, float groundFrictionConstant,
			float groundAbsorptionConstant, float groundHeight)
		{
			this.numOfMasses = numOfMasses;
			this.gravitation = gravitation;
			this.airFrictionConstant = airFrictionConstant;
			this.groundRepulsionConstant = groundRepulsionConstant;
			this.groundFrictionConstant = groundFrictionConstant;
			this.groundAbsorptionConstant = groundAbsorptionConstant;
			this.groundHeight = groundHeight;

			masses = new Mass[numOfMasses];
			for (int i = 0; i < numOfMasses; i++)
			{
				masses[i] = new Mass(m);
			}
			springs = new Spring[numOfMasses - 1];
			for (int i = 0; i < springs.Length; i++)
			{
				springs[i] = new Spring(i, i + 1, springConstant, springLength, springFrictionConstant);
			}
			Reset();
		}

		/// <summary>
		/// Hangs the rope at rest from the connection point: each mass one spring length below
		/// the one before, still and with no force.
		/// </summary>
		public void Reset()
		{
			Vector2 pos = ropeConnectionPos;
			for (int i = 0; i < masses.Length; i++)
			{
				if (i > 0)
				{
					pos.Y += springs[i - 1].springLength;
				}
				masses[i].pos = pos;
				masses[i].vel = Vector2.Zero;
				masses[i].force = Vector2.Zero;
			}
		}

		/// <summary>
		/// Advances the rope by dt seconds: gathers the forces, then moves every mass and puts
		/// mass 0 back on the connection point.
		/// </summary>
		public void Operate(float dt)
		{
			for (int i = 0; i < numOfMasses; i++)
			{
				masses[i].force = Vector2.Zero;
			}
			Solve();
			for (int i = 0; i < numOfMasses; i++)
			{
				masses[i].Simulate(dt);
			}
			masses[0].pos = ropeConnectionPos;
			masses[0].vel = Vector2.Zero;
		}

		private void Solve()
		{
			for (int i = 0; i < numOfMasses - 1; i++)
			{
				springs[i].Solve(masses);
			}
			for (int i = 0; i < numOfMasses; i++)
			{
				ref Mass mass = ref masses[i];
				mass.ApplyForce(gravitation * mass.m);
				mass.ApplyForce(mass.vel * -airFrictionConstant);
				if (mass.pos.Y < groundHeight)
				{
					mass.ApplyForce(new Vector2(mass.vel.X, 0f) * -groundFrictionConstant);
					if (mass.vel.Y < 0f)
					{
						mass.ApplyForce(new Vector2(0f, mass.vel.Y) * -groundAbsorptionConstant);
					}
					mass.ApplyForce(new Vector2(0f, groundRepulsionConstant * (groundHeight - mass.pos.Y)));
				}
			}
		}

		public RopeSimulation Copy()
		{
			RopeSimulation o = (RopeSimulation)MemberwiseClone();
			o.masses = (Mass[])masses.Clone();
			o.springs = (Spring[])springs.Clone();
			return o;
		}
	}
}
