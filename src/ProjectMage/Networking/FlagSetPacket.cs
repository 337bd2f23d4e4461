using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// A player's flag was set: the flag's name in UTF-8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct FlagSetPacket : Packet
	{
		public byte packetType;
		/// <summary>
		/// FLAG_COOP: the receiving co-op partner sets the flag too.
		/// </summary>
		public byte flags;
		/// <summary>
		/// items[0..itemCount) are the loot a flagged character dropped; a player who already had
		/// the flag gets silverIdx instead.
		/// </summary>
		public byte itemCount;
		public short silverIdx;
		public fixed short items[32];
		public ushort flagLength;
		public fixed byte flag[256];

		public const byte FLAG_COOP = 1;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static FlagSetPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<FlagSetPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(FlagSetPacket);
		}
	}
}
