/*
 * Carries a mission index, a transition type and a gauntlet tier, copied raw by PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GoToMissionPacket : Packet
	{
		public byte packetType;
		public short missionIdx;
		public byte transitionType;
		public short gauntletTier;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static GoToMissionPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<GoToMissionPacket>(bytes, ref offset);
		}

		/// <summary>
		/// This is 1 + 2 + 1 + 2 = 6 bytes; without Pack = 1, padding would shift gauntletTier.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(GoToMissionPacket);
		}
	}
}
