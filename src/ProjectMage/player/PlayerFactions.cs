/*
 * Faction values skip 1; Total takes the implicit value 10, one past Gladiator, not a member
 * count.
 */
namespace ProjectMage.player
{
    public enum PlayerFactions
    {
        Invalid = -1,
        None = 0,
        Dawnlight = 2,
        Shroud = 3,
        BlueHeart = 4,
        Sheriff = 5,
        Oathbound = 6,
        ChaosEater = 7,
        Shadow = 8,
        Gladiator = 9,
        Total,
    }
}
