/*
 * Two on-screen keyboard modes: Default (0) and Alphanumeric (1).
 */
namespace ProjectMage
{
    public enum OnScreenKeyboardType
    {
        Default = 0,
        Alphanumeric = 1,
    }
}
