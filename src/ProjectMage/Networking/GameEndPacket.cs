/*
 * Carries an ending byte and a ushort target after the type byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GameEndPacket : Packet
	{
		public byte packetType;
		public byte ending;
		public ushort target;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static GameEndPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<GameEndPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 1 + 2 = 4 bytes, written whole or not at all.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(GameEndPacket);
		}
	}
}
