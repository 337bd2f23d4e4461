using Common;

namespace NetworkingCommon
{
	/// <summary>
	/// A message a player left on a map: messageLength word ids from message, shown at loc.
	/// </summary>
	public class TemporaryMessageEntry
	{
		public Vector2 loc;
		public int messageLength;
		public short[] message;
	}
}
