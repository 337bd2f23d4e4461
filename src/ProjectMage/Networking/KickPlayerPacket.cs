/*
 * Carries one reason byte; the KICK_REASON_ constants below give values 0 to 3 for it.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct KickPlayerPacket : Packet
	{
		public byte packetType;
		public byte reason;

		/// <summary>
		/// Constants are not instance fields, so they take no space in the layout.
		/// </summary>
		public const byte KICK_REASON_BADPACKET = 0;
		public const byte KICK_REASON_HOSTLEAVING = 1;
		public const byte KICK_REASON_INVALIDJOIN = 2;
		public const byte KICK_REASON_ITEMUSE = 3;

		public void ToBytes(byte[] bytes, ref int offset)
		{
			PacketBytes.Write(this, bytes, ref offset);
		}

		public static KickPlayerPacket FromBytes(byte[] bytes, ref int offset)
		{
			return PacketBytes.Read<KickPlayerPacket>(bytes, ref offset);
		}

		/// <summary>
		/// The size is 2 bytes: type then reason.
		/// </summary>
		public unsafe int Size()
		{
			return sizeof(KickPlayerPacket);
		}
	}
}
