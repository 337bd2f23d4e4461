/*
 * Packet that sets a buff on a character by index, carrying val, duration, buildValue, aux,
 * maxDuration and flags through PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// Packed to 24 bytes with no padding, so reordering or retyping a field shifts every later
	/// byte and changes Size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SetBuffPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public ushort buff;
		public float val;
		public float duration;
		public float buildValue;
		public short aux;
		public float maxDuration;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static SetBuffPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<SetBuffPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(SetBuffPacket);
		}
	}
}
