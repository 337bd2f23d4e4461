/*
 * Carries a 32-bit mission index, unlike the short missionIdx of GoToMissionPacket, copied raw by
 * PacketBytes.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct MissionCompletePacket : Packet
	{
		public byte packetType;
		public int missionIdx;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static MissionCompletePacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<MissionCompletePacket>(bytes, ref offset);
		}

		/// <summary>
		/// Under Pack = 1 this is 1 + 4 = 5 bytes.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(MissionCompletePacket);
		}
	}
}
