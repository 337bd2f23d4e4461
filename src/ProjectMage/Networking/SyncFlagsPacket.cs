using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// A player's flags, in as many packets as they take: the first clears the receiver's copy, the last completes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct SyncFlagsPacket : Packet
	{
		public byte packetType;
		public byte flags;
		/// <summary>
		/// data holds byteCount bytes: flag names, each a length byte and UTF-8.
		/// </summary>
		public ushort byteCount;
		public fixed byte data[1024];

		public const byte FLAG_FIRST = 1;
		public const byte FLAG_LAST = 2;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static SyncFlagsPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<SyncFlagsPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(SyncFlagsPacket);
		}
	}
}
