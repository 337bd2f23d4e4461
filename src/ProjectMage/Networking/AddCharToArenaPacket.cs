/*
 * Pairs a character index with an arena index in a packed record that PacketBytes copies raw in
 * and out.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AddCharToArenaPacket : Packet
	{
		public byte packetType;
		public ushort charIdx;
		public byte arenaIdx;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AddCharToArenaPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AddCharToArenaPacket>(bytes, ref offset);
		}

		/// <summary>
		/// With no padding, the ushort sits right after the type byte: 1 + 2 + 1 = 4 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(AddCharToArenaPacket);
		}
	}
}
