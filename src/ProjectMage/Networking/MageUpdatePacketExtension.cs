using System.Runtime.InteropServices;
using ProjectMage.Networking;

namespace ProjectMage.CommonMonoGame.extension
{
	/// <summary>
	/// Follows a CharacterUpdatePacket of a mage (its flag 2), without a packet type of its own.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MageUpdatePacketExtension : Packet
	{
		public byte mageIdx;
		public byte magePhase;
		public byte mageCycle;
		/// <summary>
		/// 1 optional, 2 invisible to the mission.
		/// </summary>
		public byte flags;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static MageUpdatePacketExtension FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<MageUpdatePacketExtension>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(MageUpdatePacketExtension);
		}
	}
}
