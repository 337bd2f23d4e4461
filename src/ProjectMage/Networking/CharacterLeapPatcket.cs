/*
 * Carries a character index, origin and destination points and a speed, copied raw by PacketBytes;
 * the type name is spelled Patcket.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterLeapPatcket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public float origX, origY;
		public float destX, destY;
		public float speed;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterLeapPatcket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterLeapPatcket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 2 + 8 + 8 + 4 = 23 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterLeapPatcket);
		}
	}
}
