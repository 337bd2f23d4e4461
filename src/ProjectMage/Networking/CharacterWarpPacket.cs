/*
 * Carries a character index, a target x/y and a duration float, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterWarpPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public float x, y;
		public float duration;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterWarpPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterWarpPacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 2 + 4 + 4 + 4 = 15 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterWarpPacket);
		}
	}
}
