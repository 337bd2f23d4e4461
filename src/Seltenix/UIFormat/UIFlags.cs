/*
 * Defines seventeen flag indices, 0 through 16, and turns an index into a display label. Most
 * names and labels carry an X Loc or Y Loc prefix, while Modal, Drop Shadow and Loc: Screen Player
 * do not.
 */
namespace Seltenix.UIFormat
{
    public class UIFlags
    {
        /// <summary>
        /// The values are consecutive indices, not powers of two, so OR-ing them does not keep them
        /// distinct. For example, 1 | 2 gives 3, which is FLAG_Y_LOC_MENU.
        /// </summary>
        public const int FLAG_X_LOC_CENTERED = 0;
        public const int FLAG_X_LOC_PLAYER = 1;
        public const int FLAG_Y_LOC_BARS = 2;
        public const int FLAG_Y_LOC_MENU = 3;
        public const int FLAG_Y_LOC_BOTTOM = 4;
        public const int FLAG_X_LOC_PLAYER_CENTERED = 5;
        public const int FLAG_Y_LOC_CENTERED = 6;
        public const int FLAG_Y_LOC_DIALOG = 7;
        public const int FLAG_X_LOC_DIALOG_OPTIONS = 8;
        public const int FLAG_MODAL = 9;
        public const int FLAG_Y_LOC_3_4 = 10;
        public const int FLAG_X_LOC_FORCE_CENTERED = 11;
        public const int FLAG_X_LOC_PLAYER_SIDE = 12;
        public const int FLAG_X_LOC_DEBUFF_ROW = 13;
        public const int FLAG_DROP_SHADOW = 14;
        public const int FLAG_LOC_SCREEN_PLAYER = 15;
        public const int FLAG_Y_LOC_REROLL = 16;

        /// <summary>
        /// Equals the highest index plus one, which is the number of labelled flags.
        /// </summary>
        public const int TOTAL_FLAGS = 17;

        /// <summary>
        /// Any index without a case, whether negative or 17 and above, returns "Unknown Flag"
        /// rather than throwing.
        /// </summary>
        public static string GetFlagName(int idx)
        {
            switch (idx)
            {
                case FLAG_X_LOC_CENTERED:
                    return "X Loc: Centered";
                case FLAG_X_LOC_PLAYER:
                    return "X Loc: Player";
                case FLAG_Y_LOC_BARS:
                    return "Y Loc: Bars";
                case FLAG_Y_LOC_MENU:
                    return "Y Loc: Menu";
                case FLAG_Y_LOC_BOTTOM:
                    return "Y Loc: Bottom";
                case FLAG_X_LOC_PLAYER_CENTERED:
                    return "X Loc: Player Centered";
                case FLAG_Y_LOC_CENTERED:
                    return "Y Loc: Centered";
                case FLAG_Y_LOC_DIALOG:
                    return "Y Loc: Dialog";
                case FLAG_X_LOC_DIALOG_OPTIONS:
                    return "X Loc: Dialog Options";
                case FLAG_MODAL:
                    return "Modal";
                case FLAG_Y_LOC_3_4:
                    return "Y Loc: 3/4";
                case FLAG_X_LOC_FORCE_CENTERED:
                    return "X Loc: Force Centered";
                case FLAG_X_LOC_PLAYER_SIDE:
                    return "X Loc: Player Side";
                case FLAG_X_LOC_DEBUFF_ROW:
                    return "X Loc: Debuff Row";
                case FLAG_DROP_SHADOW:
                    return "Drop Shadow";
                case FLAG_LOC_SCREEN_PLAYER:
                    return "Loc: Screen Player";
                case FLAG_Y_LOC_REROLL:
                    return "Y Loc: Reroll";
                default:
                    return "Unknown Flag";
            }
        }
    }
}
