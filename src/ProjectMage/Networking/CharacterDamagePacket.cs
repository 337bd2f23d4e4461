/*
 * Follows the CharacterBlockedPacket fields up to poiseAtk, then adds bigHit, bludgeon, a float
 * damage, blockType and iteration, so the two records differ from there on.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterDamagePacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public byte playerIndex;
		public float locX, locY;
		public short trajX, trajY;
		public float poiseAtk;
		public byte bigHit;
		public byte bludgeon;
		public float damage;
		public byte blockType;
		public byte iteration;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterDamagePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterDamagePacket>(bytes, ref offset);
		}

		/// <summary>
		/// With no padding this is 1 + 2 + 1 + 8 + 4 + 4 + 2 + 4 + 2 = 28 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterDamagePacket);
		}
	}
}
