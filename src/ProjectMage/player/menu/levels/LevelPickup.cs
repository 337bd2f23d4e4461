/*
 * Screen that loads its layout in the constructor and draws only through the base class.
 */
namespace ProjectMage.player.menu.levels
{
    public class LevelPickup : LevelBase
    {
        public LevelPickup(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Draw()
        {
            base.Draw();
        }

    }
}
