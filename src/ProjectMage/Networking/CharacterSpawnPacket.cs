/*
 * Carries a character's indices, position, state, animation (anim, key, animFrame), parent and
 * minion-parent indices, warpInDelay, mageIdx, iteration and flags, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterSpawnPacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		/// <summary>
		/// Unlike the ushort in CharacterAddPacket, this one is signed.
		/// </summary>
		public short monsterIndex;
		public float x, y;
		public byte state;
		public ushort anim;
		public ushort key;
		public float animFrame;
		public short parentMonsterIdx;
		public short minionParentIdx;
		public float warpInDelay;
		public byte mageIdx;
		public byte iteration;
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterSpawnPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterSpawnPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The size is 1 + 2 + 2 + 8 + 1 + 2 + 2 + 4 + 2 + 2 + 4 + 3 = 33 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(CharacterSpawnPacket);
		}
	}
}
