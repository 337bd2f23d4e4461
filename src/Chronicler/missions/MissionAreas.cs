/*
 * Translates area numbers into a localized display name and a lowercase key string, with a
 * fallback for numbers outside the nine known areas.
 */
namespace Chronicler.missions
{
public class MissionAreas
{
		public const int AREA_CAMP = 0;
		public const int AREA_VILLAGE = 1;
		public const int AREA_WASTES = 2;
		public const int AREA_SWAMP = 3;
		public const int AREA_MOUNTAIN = 4;
		public const int AREA_COPSE = 5;
		public const int AREA_NOWHERE = 6;
		public const int AREA_ARENA = 7;
		public const int AREA_ARENA_FIGHT = 8;

		/// <summary>
		/// Counts areas 0 through 8 above, so it must grow with any new area constant.
		/// </summary>
		public const int TOTAL_AREAS = 9;

		/// <summary>
		/// Both arena areas share one localized name. An unknown index gives the literal Undefined
		/// Area text, not a localized string.
		/// </summary>
		public static string GetAreaName(int idx)
		{
			switch (idx)
			{
				case AREA_CAMP:
					return Chronicler.dialog.LocStrings.GetLocStr(361);
				case AREA_VILLAGE:
					return Chronicler.dialog.LocStrings.GetLocStr(400);
				case AREA_WASTES:
					return Chronicler.dialog.LocStrings.GetLocStr(401);
				case AREA_SWAMP:
					return Chronicler.dialog.LocStrings.GetLocStr(381);
				case AREA_MOUNTAIN:
					return Chronicler.dialog.LocStrings.GetLocStr(370);
				case AREA_COPSE:
					return Chronicler.dialog.LocStrings.GetLocStr(364);
				case AREA_NOWHERE:
					return Chronicler.dialog.LocStrings.GetLocStr(378);
				case AREA_ARENA:
				case AREA_ARENA_FIGHT:
			    	return Chronicler.dialog.LocStrings.GetLocStr(352);
			}
			return "Undefined Area";
		}

		/// <summary>
		/// Unlike the display names, every area including the arena fight has its own key. An
		/// unknown index falls back to camp rather than failing.
		/// </summary>
		public static string GetAreaMapPath(int idx)
		{
			switch (idx)
			{
				case AREA_CAMP:
					return "camp";
				case AREA_VILLAGE:
					return "village";
				case AREA_WASTES:
					return "wastes";
				case AREA_SWAMP:
					return "swamp";
				case AREA_MOUNTAIN:
					return "mountain";
				case AREA_COPSE:
					return "copse";
				case AREA_NOWHERE:
					return "nowhere";
				case AREA_ARENA:
					return "arena";
				case AREA_ARENA_FIGHT:
					return "arena_fight";
			}
			return "camp";
		}
	}
}
