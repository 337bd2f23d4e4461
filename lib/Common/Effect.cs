using System.Collections.Generic;

namespace Common
{
	/// <summary>
	/// A shader with named parameters. Every value set is kept, so reading a parameter returns
	/// what was set last, and the platform is told of each change so it can pass it to its own
	/// shader (if it has one).
	/// </summary>
	public class Effect
	{
		public EffectParameterCollection Parameters;

		public Effect()
		{
			Parameters = new EffectParameterCollection(this);
		}

		public virtual void OnParameterSet(EffectParameter parameter)
		{
		}
	}

	/// <summary>
	/// The effect's parameters by name; a name not used before gets a new parameter with no value.
	/// </summary>
	public class EffectParameterCollection
	{
		private Effect effect;
		private Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

		public EffectParameterCollection(Effect effect)
		{
			this.effect = effect;
		}

		public EffectParameter this[string name]
		{
			get
			{
				lock (parameters)
				{
					EffectParameter parameter;
					if (!parameters.TryGetValue(name, out parameter))
					{
						parameter = new EffectParameter(effect, name);
						parameters.Add(name, parameter);
					}
					return parameter;
				}
			}
		}
	}

	public class EffectParameter
	{
		public string Name;
		/// <summary>
		/// The value last set (float, Vector2, Vector3, Matrix or Texture2D), or null.
		/// </summary>
		public object Value;
		private Effect effect;

		public EffectParameter(Effect effect, string name)
		{
			this.effect = effect;
			Name = name;
		}

		private void Set(object value)
		{
			Value = value;
			effect.OnParameterSet(this);
		}

		public void SetValue(float value)
		{
			Set(value);
		}

		public void SetValue(Vector2 value)
		{
			Set(value);
		}

		public void SetValue(Vector3 value)
		{
			Set(value);
		}

		public void SetValue(Matrix value)
		{
			Set(value);
		}

		public void SetValue(Texture2D value)
		{
			Set(value);
		}

		/// <summary>
		/// A parameter never set reads 0, as an unset shader constant does.
		/// </summary>
		public float GetValueSingle()
		{
			return Value == null ? 0f : (float)Value;
		}
	}
}
