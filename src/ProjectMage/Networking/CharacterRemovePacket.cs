/*
 * Carries only a character index after the type byte, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterRemovePacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterRemovePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterRemovePacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 3 bytes; when fewer remain, ToBytes writes nothing, so a caller checking offset
		/// sees no advance.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterRemovePacket);
		}
	}
}
