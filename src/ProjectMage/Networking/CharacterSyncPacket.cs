using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// Starts the host's full list of characters; a CharacterAddPacket for each follows.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterSyncPacket : Packet
	{
		public byte packetType;
		/// <summary>
		/// A NetworkEvents.CharacterSyncReason.
		/// </summary>
		public byte reason;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterSyncPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterSyncPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(CharacterSyncPacket);
		}
	}
}
