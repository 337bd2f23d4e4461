/*
 * Holds a per-player state update (health, position, aim, animation and a ushort bit set) and
 * serialises it by copying the struct's memory into or out of a byte buffer. The offset is then
 * advanced by the struct's sizeof.
 */
using Common;

namespace ProjectMage.Networking
{
  /// <summary>
  /// There is no StructLayout attribute, so the default sequential layout with natural alignment
  /// applies and sizeof includes padding. For example, two bytes follow consumableIdx so that
  /// animFrame starts on a 4-byte boundary.
  /// </summary>
  public struct PlayerUpdatePacket : Packet
  {
    public byte packetType;
    public byte playerIndex;

    public ushort hp;

    public float x, y;
    public float aimY;

    public float slowTime;
    public short trajx, trajy;

    public ushort anim;
    public ushort dropFrame;
    public ushort parryFrame;
    public ushort staggerFrame;

    public short consumableIdx;

    public float animFrame;

    public byte state;
    public byte animKey;
    public byte animSquence;

    public byte iteration;
    public ushort flags;

    /// <summary>
    /// These are static fields rather than instance data, so they add no bytes to the packet. Each
    /// one is a single bit to set in or test against flags.
    /// </summary>
    public static ushort FLAG_FACE = 1,
      FLAG_ETHEREAL = 2,
      FLAG_AIMING = 4,
      FLAG_BLOCKING = 8,
      FLAG_MOVINGLEFT = 16,
      FLAG_MOVINGRIGHT = 32,
      FLAG_KEYUP = 64,
      FLAG_KEYDOWN = 128,
      FLAG_CANINTERACT = 256,
      FLAG_ISINTERACTING = 512,
      FLAG_FLOATING = 1024,
      FLAG_HOLDB = 2048,
      FLAG_WEAPONSLOT = 4096, //0 main, 1 secondary
      FLAG_RIDINGZIPLINE = 8192,
      FLAG_WALKING = 16384;


    public unsafe void ToBytes(byte[] bytes, ref int offset)
    {
      fixed (byte* dst = &bytes[offset])
        *(PlayerUpdatePacket*)dst = this;
      offset += Size();
    }

    public unsafe static PlayerUpdatePacket FromBytes(byte[] bytes, ref int offset)
    {
      int size = sizeof(PlayerUpdatePacket);
      if (offset < 0 || bytes.Length - offset < size)
      {
        throw new System.IndexOutOfRangeException();
      }
      PlayerUpdatePacket packet;
      fixed (byte* src = &bytes[offset])
        packet = *(PlayerUpdatePacket*)src;

      offset += size;
      return packet;
    }

    public unsafe int Size()
    {
      return sizeof(PlayerUpdatePacket);
    }
  }

}
