using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// A host-controlled character's state, sent on the update channel.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CharacterUpdatePacket : Packet
	{
		public byte packetType;
		public ushort characterIndex;
		public ushort monsterIndex;
		public float x, y;
		public float slowTime;
		public short trajx, trajy;
		public short hoverx, hovery;
		public ushort hp;
		public byte state;
		public ushort anim;
		public byte animKey;
		public byte animSquence;
		public short targetIndex;
		public byte alertAndJobState;
		public byte upTier;
		public byte iteration;
		/// <summary>
		/// Bits 1 face, 2 mage (a MageUpdatePacketExtension follows), 4 hit, 8 boss, 16 can
		/// interact, 32 interacting (an InteractiveUpdatePacketExtension follows), 64 ethereal,
		/// 128/256/512 attack/strong/special cooldown, and the FLAG_ constants below.
		/// </summary>
		public ushort flags;

		public static ushort FLAG_BLOCKING = 1024,
			FLAG_MOVINGLEFT = 2048,
			FLAG_MOVINGRIGHT = 4096,
			FLAG_BACKUP = 8192,
			FLAG_KEYUP = 16384,
			FLAG_KEYDOWN = 32768;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static CharacterUpdatePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<CharacterUpdatePacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(CharacterUpdatePacket);
		}
	}
}
