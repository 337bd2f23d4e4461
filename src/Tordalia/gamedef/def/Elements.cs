using ProjectMage.particles.particles.magic;

namespace Tordalia.gamedef.def
{
	/// <summary>
	/// The elemental kinds by their game names, as the element ids monsters report
	/// (GameMonster.GetElem, Magic.ELEM_*).
	/// </summary>
	public class Elements
	{
		public const int Flame = Magic.ELEM_FIRE;
		public const int Burn = Magic.ELEM_RED_FIRE;
		public const int Rime = Magic.ELEM_WATER;
		public const int Winter = Magic.ELEM_ICE;
		public const int Electric = Magic.ELEM_LIT;
		public const int Lightning = Magic.ELEM_RED_LIT;
		public const int Aether = Magic.ELEM_AIR;
		public const int Earth = Magic.ELEM_EARTH;
		public const int Toxic = Magic.ELEM_POISON;
		public const int Life = Magic.ELEM_FLESH;
		public const int Mind = Magic.ELEM_MIND;
	}
}
