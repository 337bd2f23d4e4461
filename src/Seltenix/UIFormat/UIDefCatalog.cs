/*
 * Maps each integer component type code to one UIDefBase object that supplies that type's default
 * fields, layout, selection and drawing. Init allocates TOTAL_TYPES slots and fills slot n with
 * the definition for code n. UIComponent then looks up category[type] for every layout query, edit
 * and draw call. These codes are what gets stored as a component's type in binary and JSON data,
 * so renumbering them changes which definition a saved component loads with.
 */
using Seltenix.UIFormat.UIDefs;

namespace Seltenix.UIFormat
{
    public class UIDefCatalog
    {
        /// <summary>
        /// Null until Init runs. Each Init call builds fresh definition objects and replaces the
        /// whole array.
        /// </summary>
        public static UIDefBase[] category;

        /// <summary>
        /// Consecutive codes from 0 to 34. Each one serves both as an array index and as the type
        /// value written with components.
        /// </summary>
        public const int TYPE_BOX = 0;
        public const int TYPE_BUTTON = 1;
        public const int TYPE_PROGRESS_BOX = 2;
        public const int TYPE_LABEL = 3;
        public const int TYPE_TOOL = 4;
        public const int TYPE_RUNE_BOX = 5;
        public const int TYPE_RUNE_RECIPE = 6;
        public const int TYPE_MISSIONS = 7;
        public const int TYPE_TEXT_BOX = 8;
        public const int TYPE_OPTION_LIST = 9;
        public const int TYPE_TEXT_LINES = 10;
        public const int TYPE_ITEM_LIST = 11;
        public const int TYPE_LOADOUT_ITEM = 12;
        public const int TYPE_PICKUP_LIST = 13;
        public const int TYPE_CRAFTING_LIST = 14;
        public const int TYPE_CRAFTING_BAR = 15;
        public const int TYPE_LOOTDEF_BOX = 16;
        public const int TYPE_UPGRADE_LIST = 17;
        public const int TYPE_UPGRADE_VALUE = 18;
        public const int TYPE_CATEGORY_BAR = 19;
        public const int TYPE_LEVEL_UP = 20;
        public const int TYPE_DROPDOWN_LIST = 21;
        public const int TYPE_IMAGE = 22;
        public const int TYPE_NUMBER = 23;
        public const int TYPE_VALUE_LIST = 24;
        public const int TYPE_CHARACTER_PREVIEW = 25;
        public const int TYPE_CHARLIST_CHAR = 26;
        public const int TYPE_ENTER_TEXT_BOX = 27;
        public const int TYPE_TIP_BAR = 28;
        public const int TYPE_MONSTER = 29;
        public const int TYPE_REPLENISH = 30;
        public const int TYPE_KEY_MAP = 31;
        public const int TYPE_SKILL_TREE = 32;
        public const int TYPE_HUD_BUTTON = 33;
        public const int TYPE_ARROW = 34;

        /// <summary>
        /// Sizes the array, so it must be one more than the highest code; if it is smaller, Init's
        /// assignment to slot 34 throws IndexOutOfRangeException.
        /// </summary>
        public const int TOTAL_TYPES = 35;

        /// <summary>
        /// Every slot from 0 to 34 is assigned, so a valid code never finds null. A code outside
        /// that range throws in UIComponent's lookups.
        /// </summary>
        public static void Init()
        {
            category = new UIDefBase[TOTAL_TYPES];
            category[TYPE_BOX] = new UIDefBox();
            category[TYPE_BUTTON] = new UIDefButton();
            category[TYPE_PROGRESS_BOX] = new UIDefProgressBox();
            category[TYPE_LABEL] = new UIDefLabel();
            category[TYPE_TOOL] = new UIDefTool();
            category[TYPE_RUNE_BOX] = new UIDefRuneBox();
            category[TYPE_RUNE_RECIPE] = new UIDefRuneRecipe();
            category[TYPE_MISSIONS] = new UIDefMissions();
            category[TYPE_TEXT_BOX] = new UIDefTextBox();
            category[TYPE_OPTION_LIST] = new UIDefOptionList();
            category[TYPE_TEXT_LINES] = new UIDefTextLines();
            category[TYPE_ITEM_LIST] = new UIDefItemList();
            category[TYPE_LOADOUT_ITEM] = new UIDefLoadoutItem();
            category[TYPE_PICKUP_LIST] = new UIDefPickupList();
            category[TYPE_CRAFTING_LIST] = new UIDefCraftingList();
            category[TYPE_CRAFTING_BAR] = new UIDefCraftingBar();
            category[TYPE_LOOTDEF_BOX] = new UIDefLootDefBox();
            category[TYPE_UPGRADE_LIST] = new UIDefUpgradeList();
            category[TYPE_UPGRADE_VALUE] = new UIDefUpgradeValue();
            category[TYPE_CATEGORY_BAR] = new UIDefCategoryBar();
            category[TYPE_LEVEL_UP] = new UIDefLevelUp();
            category[TYPE_DROPDOWN_LIST] = new UIDefDropdownList();
            category[TYPE_IMAGE] = new UIDefImage();
            category[TYPE_NUMBER] = new UIDefNumber();
            category[TYPE_VALUE_LIST] = new UIDefValueList();
            category[TYPE_CHARACTER_PREVIEW] = new UIDefCharacterPreview();
            category[TYPE_CHARLIST_CHAR] = new UIDefCharListChar();
            category[TYPE_ENTER_TEXT_BOX] = new UIDefEnterTextBox();
            category[TYPE_TIP_BAR] = new UIDefTipBar();
            category[TYPE_MONSTER] = new UIDefMonster();
            category[TYPE_REPLENISH] = new UIDefReplenish();
            category[TYPE_KEY_MAP] = new UIDefKeyMap();
            category[TYPE_SKILL_TREE] = new UIDefSkillTree();
            category[TYPE_HUD_BUTTON] = new UIDefHUDButton();
            category[TYPE_ARROW] = new UIDefArrow();
        }
    }
}
