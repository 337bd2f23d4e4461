/*
 * Carries a single key index after the type byte, and PacketBytes copies it raw.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AddPlayerKey : Packet
	{
		public byte packetType;
		public short keyIndex;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AddPlayerKey FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AddPlayerKey>(bytes, ref offset);
		}

		/// <summary>
		/// Packed, this is 1 + 2 = 3 bytes; if the buffer is short, ToBytes writes nothing and
		/// leaves offset unchanged.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(AddPlayerKey);
		}
	}
}
