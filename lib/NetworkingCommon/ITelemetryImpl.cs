namespace NetworkingCommon
{
	public interface ITelemetryImpl
	{
		/// <summary>
		/// Events are only sent while logged in; until then they wait.
		/// </summary>
		bool IsLoggedIn { get; set; }

		/// <summary>
		/// data's public properties are the event's fields.
		/// </summary>
		void TelemetryEvent(string name, object data);
		/// <summary>
		/// Sends the waiting events now.
		/// </summary>
		void FlushTelemetry();
	}
}
