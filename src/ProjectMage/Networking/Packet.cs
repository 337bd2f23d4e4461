/*
 * ToBytes writes into a caller's buffer at a ref offset; Size reports the length.
 */
namespace ProjectMage.Networking
{
    public interface Packet
    {
        void ToBytes(byte[] bytes, ref int offset);
        int Size();
    }
}
