/*
 * Standard MD5 initial state words A to D, typed uint to hold full 32-bit values.
 */
namespace ProjectMage.player.save
{
    internal enum Md5InitializerConstant : uint
    {
        A = 0x67452301,
        B = 0xEFCDAB89,
        C = 0x98BADCFE,
        D = 0x10325476
    }
}
