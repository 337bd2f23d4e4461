/*
 * Carries two parallel sets of character setup fields (level, name, stats, equipment, cosmetics),
 * plus a shared key list and flag bits, copied to and from byte buffers as raw memory. ToBytes and
 * FromBytes each advance the caller's offset by the struct size, so several packets can sit back
 * to back in one buffer, and Size reports that same count. Because the bytes are the in-memory
 * image of the struct, sender and receiver must share this exact field order and byte order.
 */
using System.Runtime.InteropServices;

namespace ProjectMage.Networking
{
  /// <summary>
  /// Pack = 1 removes all padding, so sizeof is the plain sum of the fields: 402 bytes. For
  /// example, each name buffer is 16 chars at 2 bytes each, which is 32 bytes.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public unsafe struct ConnectPacket : Packet
  {
    /// <summary>
    /// The fixed buffers below are declared with the literal 16, and MarshalAs SizeConst has no
    /// effect on sizeof. Changing this constant alone therefore leaves the raw layout unchanged.
    /// </summary>
    public const int MAX_NAME_LENGTH = 16;

    public byte packetType;

    public byte playerCount;
    public byte maxUpgrade, maxArtifactTier;
    public int level;

    public byte nameLength;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_NAME_LENGTH)]
    public fixed char name[16];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
    public fixed byte stats[9];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
    public fixed short equipment[31];
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
    public fixed byte equipmentUpgrade[31];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
    public fixed short cosmetics[11];

    public int abilityItemBits;

    public byte maxUpgrade2;
    public byte maxArtifactTier2;
    public int level2;

    public byte nameLength2;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_NAME_LENGTH)]
    public fixed char name2[16];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
    public fixed byte stats2[9];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
    public fixed short equipment2[31];
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 31)]
    public fixed byte equipment2Upgrade[31];

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
    public fixed short cosmetics2[11];

    public int abilityItemBits2;

    public byte keyCount;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public fixed short keys[32];

    public byte flags;

    /// <summary>
    /// These are single-bit values, so several can be combined with OR in flags and tested with
    /// AND.
    /// </summary>
    public const byte FLAG_P1_HAZEBURNT = 1;
    public const byte FLAG_P2_HAZEBURNT = 2;
    public const byte FLAG_HIDEHELM = 4;

    public unsafe void ToBytes(byte[] bytes, ref int offset)
    {
      int size = sizeof(ConnectPacket);
      // On a buffer that is too short, nothing is written, offset is not advanced and no exception
      // is raised, unlike FromBytes, which throws.
      if (bytes.Length - offset < size)
      {
        return;
      }
      fixed (byte* dst = &bytes[offset])
        *(ConnectPacket*)dst = this;
      offset += size;
    }

    public unsafe static ConnectPacket FromBytes(byte[] bytes, ref int offset)
    {
      int size = sizeof(ConnectPacket);
      if (offset < 0 || bytes.Length - offset < size)
      {
        throw new System.IndexOutOfRangeException();
      }
      ConnectPacket packet;
      fixed (byte* src = &bytes[offset])
        packet = *(ConnectPacket*)src;

      offset += size;
      return packet;
    }

    public unsafe int Size()
    {
      return sizeof(ConnectPacket);
    }
  }
}
