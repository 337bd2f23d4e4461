/*
 * Names a player index, a character index and a flags byte in a packed record that PacketBytes
 * copies raw.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterActivatedPacket : Packet
	{
		public byte packetType;
		public byte playerIdx;
		public ushort characterIndex;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterActivatedPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterActivatedPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 1 + 2 + 1 = 5 bytes; the whole struct, packetType included, is copied, so
		/// FromBytes expects offset to point at the type byte.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterActivatedPacket);
		}
	}
}
