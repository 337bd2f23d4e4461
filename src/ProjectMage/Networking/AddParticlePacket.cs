/*
 * Describes one particle: list and type, position, trajectory as shorts, size, rotation, flags, an
 * aux value and an owner, all copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct AddParticlePacket : Packet
	{
		public byte packetType;
		public ushort list;
		public ushort type;
		public float locx, locy;
		public short trajx, trajy;
		public float size;
		public float rotation;
		public ushort flags;
		public int aux;
		public short owner;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static AddParticlePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<AddParticlePacket>(bytes, ref offset);
		}

		/// <summary>
		/// The twelve packed fields sum to 33 bytes, and reordering or resizing any of them shifts
		/// every later field for the reading side.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(AddParticlePacket);
		}
	}
}
