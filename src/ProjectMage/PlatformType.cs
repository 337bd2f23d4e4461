/*
 * Five platforms with explicit values 0 through 4.
 */
namespace ProjectMage
{
    public enum PlatformType
    {
        Steam = 0,
        EGS = 1,
        Xbox = 2,
        PlayStation = 3,
        NintendoSwitch = 4
    }
}
