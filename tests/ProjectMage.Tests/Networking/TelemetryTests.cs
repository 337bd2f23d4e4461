/*
 * Checks that telemetry events and errors go out only once the network side has its config. Each
 * test triggers events on the shared NetworkMgr and Telemetry singletons, then counts the game-log
 * lines that carry the "Telemetry " tag and a JSON fragment.
 */
using System.Linq;
using Common.gamestate;
using NetworkingCommon;
using Xunit;

namespace ProjectMage.Tests.Networking
{
	public class TelemetryTests
	{
		static int Sent(string text)
		{
			// Counts matching lines across the whole log dump, so an expected count of 1 also
			// shows the event was not sent twice.
			return GameLog.GetAllLogsDump().Count(line => line.Contains("Telemetry ") && line.Contains(text));
		}

		[Fact]
		public void EventsWaitUntilTheGameIsLoggedIn()
		{
			// A failed login gives no go-ahead, so the purchase that follows is held back through
			// Update and OnExiting.
			NetworkMgr.Instance.OnLoginComplete(NetworkResult.Failure);
			Telemetry.Instance.OnPlayerBuyItem(7193);
			Telemetry.Instance.Update(0f);
			Telemetry.Instance.OnExiting();
			Assert.Equal(0, Sent("\"item\":7193"));

			// Once the config succeeds, the next Update and OnExiting send the held event exactly
			// once.
			NetworkMgr.Instance.OnGetConfigComplete(NetworkResult.Success);
			Telemetry.Instance.Update(0f);
			Telemetry.Instance.OnExiting();
			Assert.Equal(1, Sent("\"item\":7193"));
		}

		[Fact]
		public void RepeatsOfAnErrorAreSentOnceWithTheirCount()
		{
			NetworkMgr.Instance.OnGetConfigComplete(NetworkResult.Success);
			Telemetry.Instance.Update(0f);
			// Two reports of the same error with different aux data become a single line with the
			// last aux data, "b", and a count of 2.
			NetworkMgr.Instance.LogError("tnet repeated", "a");
			NetworkMgr.Instance.LogError("tnet repeated", "b");
			NetworkMgr.Instance.LogError("tnet other", "");
			Telemetry.Instance.OnExiting();

			Assert.Equal(1, Sent("\"error\":\"tnet repeated\",\"aux_data\":\"b\",\"count\":2"));
			Assert.Equal(1, Sent("\"error\":\"tnet other\",\"aux_data\":\"\",\"count\":1"));
		}
	}
}
