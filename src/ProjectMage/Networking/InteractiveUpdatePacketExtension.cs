using System.Runtime.InteropServices;
using ProjectMage.Networking;

namespace ProjectMage.CommonMonoGame.extension
{
	/// <summary>
	/// Follows a PlayerUpdatePacket or CharacterUpdatePacket of a character that is interacting,
	/// without a packet type of its own.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct InteractiveUpdatePacketExtension : Packet
	{
		public short grabdist;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static InteractiveUpdatePacketExtension FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<InteractiveUpdatePacketExtension>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(InteractiveUpdatePacketExtension);
		}
	}
}
