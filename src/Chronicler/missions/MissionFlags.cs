/*
 * Names the mission flag numbers 0 through 12 and gives a label for each as plain English text,
 * not through the localized strings.
 */
namespace Chronicler.missions
{
	public class MissionFlags
	{
		public const int FLAG_DEFAULT_UNLOCK = 0;
		public const int FLAG_RUNE_TIER_2 = 1;
		public const int FLAG_RUNE_TIER_3 = 2;
		public const int FLAG_RUNE_TIER_4 = 3;
		public const int FLAG_RUNE_TIER_5 = 4;
		public const int FLAG_RUNE_TIER_6 = 5;
		public const int FLAG_RUNE_TIER_7 = 6;
		public const int FLAG_REPLAYABLE = 7;
		public const int FLAG_GOOD_ARCHGATE = 8;
		public const int FLAG_EVIL_ARCHGATE = 9;
		public const int FLAG_UNLOCKS_PARTIAL_COPSE = 10;
		public const int FLAG_SECRETLY_AVAILABLE = 11;
		public const int FLAG_DONT_SHOW_RUNE_UNLOCK = 12;

		/// <summary>
		/// One more than the highest flag number, so a loop from 0 to TOTAL_FLAGS - 1 reaches every
		/// flag.
		/// </summary>
		public const int TOTAL_FLAGS = 13;

		/// <summary>
		/// Any number outside 0 to 12 returns Undefined Flag.
		/// </summary>
		public static string GetFlagName(int idx)
		{
			switch (idx)
			{
				case FLAG_UNLOCKS_PARTIAL_COPSE:
					return "Unlocks Partial Copse";
				case FLAG_REPLAYABLE:
					return "Replayable";
				case FLAG_DEFAULT_UNLOCK:
					return "Default Unlock";
				case FLAG_RUNE_TIER_2:
					return "Rune Tier 2";
				case FLAG_RUNE_TIER_3:
					return "Rune Tier 3";
				case FLAG_RUNE_TIER_4:
					return "Rune Tier 4";
				case FLAG_RUNE_TIER_5:
					return "Rune Tier 5";
				case FLAG_RUNE_TIER_6:
					return "Rune Tier 6";
				case FLAG_RUNE_TIER_7:
					return "Rune Tier 7";
				case FLAG_GOOD_ARCHGATE:
					return "Good Archgate";
				case FLAG_EVIL_ARCHGATE:
					return "Evil Archgate";
				case FLAG_SECRETLY_AVAILABLE:
					return "Secretly Available";
				case FLAG_DONT_SHOW_RUNE_UNLOCK:
					return "Don't show rune unlock";
			}
			return "Undefined Flag";
		}
	}
}
