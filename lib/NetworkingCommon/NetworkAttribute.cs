namespace NetworkingCommon
{
	/// <summary>
	/// A named value on a matchmaking ticket.
	/// </summary>
	public interface INetworkAttribute
	{
		/// <summary>
		/// The matchmaker compares searchable attributes between tickets; the others only travel
		/// with the ticket.
		/// </summary>
		bool Searchable { get; }

		object GetValue();
	}

	public class NetworkAttribute<T> : INetworkAttribute
	{
		public T Value;

		public bool Searchable { get; private set; }

		public NetworkAttribute(T value, bool searchable)
		{
			Value = value;
			Searchable = searchable;
		}

		public object GetValue()
		{
			return Value;
		}
	}

	/// <summary>
	/// A further condition a matchmaking ticket puts on the tickets it may match.
	/// </summary>
	public interface ISessionCriteria
	{
	}
}
