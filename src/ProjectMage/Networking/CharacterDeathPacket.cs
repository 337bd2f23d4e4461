/*
 * Carries a character, a signed killer index, a monster index, iteration, x/y and flags, copied
 * raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterDeathPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public short killerIndex;
		public ushort monsterIndex;
		public byte iteration;
		public float x, y;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterDeathPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterDeathPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 2 + 2 + 2 + 1 + 8 + 1 = 17 bytes, with x starting at byte 8.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterDeathPacket);
		}
	}
}
