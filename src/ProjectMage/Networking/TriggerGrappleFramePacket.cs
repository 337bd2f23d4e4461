/*
 * Packet naming a character by a 16-bit index, plus an iteration byte, read and written through
 * PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// Packed to 4 bytes, with type at byte 0, characterIndex at bytes 1 and 2, and iteration at
	/// byte 3.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TriggerGrappleFramePacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public byte iteration;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static TriggerGrappleFramePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<TriggerGrappleFramePacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(TriggerGrappleFramePacket);
		}
	}
}
