// Stand-in for PlayFab telemetry. There is no server: an event is written to the game's log
// (Common.gamestate.GameLog) as its name and its fields in JSON, once the player is logged in.
using System.Collections.Generic;
using System.Text.Json;
using Common.gamestate;
using NetworkingCommon;

namespace NetworkingPlayFab
{
	public class TelemetryPlayFab : ITelemetryImpl
	{
		private List<string> waiting = new List<string>();

		public bool IsLoggedIn { get; set; }

		public void TelemetryEvent(string name, object data)
		{
			waiting.Add("Telemetry " + name + " " + JsonSerializer.Serialize(data, data.GetType()));
		}

		public void FlushTelemetry()
		{
			if (!IsLoggedIn)
			{
				return;
			}
			foreach (string telemetryEvent in waiting)
			{
				GameLog.WriteLog(telemetryEvent);
			}
			waiting.Clear();
		}
	}
}
