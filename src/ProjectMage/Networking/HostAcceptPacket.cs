using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	/// <summary>
	/// The host lets a player in: the player's id (UTF-8) with the character and faction they play, and the host's mission, bounty seed, position and progress.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct HostAcceptPacket : Packet
	{
		public byte packetType;
		public int charIdx;
		public int faction;
		public int missionId;
		public int bountySeed;
		public float x, y;
		public int hostNamedMageKills;
		public int ngLevel;
		public ushort playerIdLength;
		public fixed byte playerId[256];

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static HostAcceptPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<HostAcceptPacket>(bytes, ref offset);
		}

		public unsafe int Size()
		{
			return sizeof(HostAcceptPacket);
		}
	}
}
