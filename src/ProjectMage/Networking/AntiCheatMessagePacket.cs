using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// A message of the platform's anti-cheat for another player: bufferSize bytes of buffer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct AntiCheatMessagePacket : Packet
	{
		public byte packetType;
		public ushort bufferSize;
		public fixed byte buffer[256];

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AntiCheatMessagePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AntiCheatMessagePacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(AntiCheatMessagePacket);
		}
	}
}
