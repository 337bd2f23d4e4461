/*
 * Three gift kinds, implicitly numbered Good 0, Evil 1, Surprise 2.
 */
namespace ProjectMage.gamestate.chaosgifts
{
    public enum ChaosGiftType
    {
        Good,
        Evil,
        Surprise,
    }
}
