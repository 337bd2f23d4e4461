namespace ProjectMage.Networking
{
	/// <summary>
	/// Copies a packet struct raw to and from a buffer, as ConnectPacket does: both games share
	/// the layout, so what one writes the other reads back.
	/// </summary>
	static unsafe class PacketBytes
	{
		/// <summary>
		/// When the space is short, nothing is written and offset stays unchanged.
		/// </summary>
		public static void Write<T>(T packet, byte[] bytes, ref int offset) where T : unmanaged
		{
			if (bytes.Length - offset < sizeof(T))
			{
				return;
			}
			fixed (byte* dst = &bytes[offset])
				*(T*)dst = packet;
			offset += sizeof(T);
		}

		/// <summary>
		/// A bad offset or a short buffer throws rather than returning a partial packet.
		/// </summary>
		public static T Read<T>(byte[] bytes, ref int offset) where T : unmanaged
		{
			if (offset < 0 || bytes.Length - offset < sizeof(T))
			{
				throw new System.IndexOutOfRangeException();
			}
			T packet;
			fixed (byte* src = &bytes[offset])
				packet = *(T*)src;
			offset += sizeof(T);
			return packet;
		}
	}
}
