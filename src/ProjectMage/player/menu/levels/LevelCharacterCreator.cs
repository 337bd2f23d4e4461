/*
 * Runs the new-character screen: on activation it rolls random looks, class and crime into the
 * player's cosmetic array, keeps a committed copy in pCosmetics, and builds the label and value
 * text that the base level draws. Each frame Update animates a preview character and routes input
 * through UpdateKeys, which moves between an options list and a confirm row, opens drop-downs,
 * previews each choice live on player.cosmetic, and restores or commits the copy on cancel or
 * accept. Whenever class or crime changes, UpdatePlayerEquipment rebuilds inventory, equipped
 * slots and stats, and UpdateLoot followed by UpdateCrime rebuilds the loot lists shown for them.
 * Confirming either opens a choice dialog for a single player or, when both players use gamepads,
 * waits for or hands off to the other player for a co-op start.
 */
using System;
using System.Collections.Generic;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.storage;
using ProjectMage.hud;
using LootHero.loot;
using ProjectMage.player.cosmetics;
using Bestiary.cosmetics;
using System.Threading;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    /// <summary>
    /// Selection state (selComponent, selY, selX, selDropDown), dropText, blockText and the loot
    /// lists come from LevelBase; this class fills them and reads them back.
    /// </summary>
    public class LevelCharacterCreator : LevelBase
    {
        /// <summary>
        /// Preview figure, built with id -1 in the constructor, re-initialised on every Activate,
        /// stepped at the origin each frame, and given the "equip" animation on every equipment
        /// rebuild.
        /// </summary>
        public Character character;
        /// <summary>
        /// Found by name in the constructor; UpdateKeys compares the selected component against it
        /// to choose between options-list input and confirm-row input.
        /// </summary>
        int optionsComponentIdx;
        int confirmComponentIdx;

        /// <summary>
        /// Data index handed to UpdateDropdownScroll together with optionsComponentIdx.
        /// </summary>
        const int DATA_IDX_OPTIONS = 0;
        const int DATA_IDX_CONFIRM = 1;
        const int BASE_IDX = 14;
        /// <summary>
        /// Offset between an options row and a cosmetic slot: rows 0 to 2 are name, class and
        /// crime, and any cosmetic row selY edits player.cosmetic[selY - 3], which is why the
        /// switch labels read Cosmetic value + COSMETIC_IDX.
        /// </summary>
        const int COSMETIC_IDX = 3;

        const int DATA_IDX_LOOT_HELM = 0;
        const int DATA_IDX_LOOT_ARMOR = 1;
        const int DATA_IDX_LOOT_GLOVES = 2;
        const int DATA_IDX_LOOT_BOOTS = 3;
        const int DATA_IDX_LOOT_WEAPON = 4;
        const int DATA_IDX_LOOT_RANGED = 5;
        const int DATA_IDX_LOOT_OTHER_1 = 6;
        const int DATA_IDX_LOOT_OTHER_2 = 7;
        const int DATA_IDX_LOOT_OTHER_3 = 8;
        const int DATA_IDX_LOOT_OTHER_4 = 9;
        const int DATA_IDX_LOOT_OTHER_5 = 10;
        const int DATA_IDX_LOOT_OTHER_6 = 11;

        /// <summary>
        /// Static, so one generator is shared by every creator instance, including both local
        /// players' screens.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Working copy of the typed name; every edit also copies it into player.name and into
        /// value slot 11 of blockText.
        /// </summary>
        string name;
        /// <summary>
        /// True while the platform's on-screen keyboard is open, so later frames wait for it to
        /// close instead of opening it again.
        /// </summary>
        bool isEnteringName;
        /// <summary>
        /// Committed cosmetics. Drop-down browsing writes player.cosmetic directly for a live
        /// preview, cancel copies this array back, and accept copies the live values into it. The
        /// restore loop runs over player.cosmetic.Length, so that array must not be longer than
        /// these 11 entries.
        /// </summary>
        int[] pCosmetics = new int[11];

        /// <summary>
        /// Init has to run first, because the component lookups read the screen it loads.
        /// </summary>
        public LevelCharacterCreator(string strScreen, Player player)
        {
            Init(strScreen, player);
            optionsComponentIdx = GetComponentIdx("Options");
            confirmComponentIdx = GetComponentIdx("Confirm");
            character = new Character(-1);
        }

        /// <summary>
        /// Order matters: defaults are rolled before the snapshot is taken, value text is built
        /// before base.Activate, and the loot lists are cleared by UpdateLoot before UpdateCrime
        /// appends to them.
        /// </summary>
        public override void Activate()
        {
			// When the game language differs from pGameLanguage, the cosmetic catalogs and the
			// screen are rebuilt so names and labels come out in the current language.
			if (pGameLanguage != Game1.language)
			{
				Bestiary.cosmetics.Cosmetics.Initialize();
				Init(this.screen.name, player);
			}

            character.Init(new Vector2(), 1, "hero", player.ID);
            character.exists = false;
            // A fresh stats object is created so UpdatePlayerEquipment writes class stats into it
            // rather than into a previous character's stats.
            player.stats = new PlayerStats(player);
            name = player.name;
            // blockText[0] holds 22 entries: 0 to 10 are localized labels with a colon, 11 is the
            // name, 12 class, 13 crime, and 14 to 21 the cosmetic values that UpdateValues fills
            // in.
            blockText = new List<System.Text.StringBuilder[]>();
            blockText.Add(new System.Text.StringBuilder[] { 
                new System.Text.StringBuilder(DialogMgr.GetLocStr(829) + ":"), 
                new System.Text.StringBuilder(DialogMgr.GetLocStr(549) + ":"), 
                new System.Text.StringBuilder(DialogMgr.GetLocStr(578) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(949) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(340) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(653) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(676) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(683) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(1115) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(1116) + ":"),
                new System.Text.StringBuilder(DialogMgr.GetLocStr(658) + ":"),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""), 
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder(""),
                new System.Text.StringBuilder("")});
            // Second text row is the confirm component; selX 0 creates the character, any other
            // column cancels.
            blockText.Add(new System.Text.StringBuilder[] { DialogMgr.GetLocString(1107), DialogMgr.GetLocString(479) });
            SetDefaultValues();
            // Snapshot taken right after the random roll, so cancelling a drop-down returns to
            // these rolled values.
            for (int i = 0; i < pCosmetics.Length; i++)
            {
                pCosmetics[i] = player.cosmetic[i];
            }
            UpdateValues();

            // UpdateLoot clears and refills the lists and UpdateCrime then appends the crime item;
            // calling UpdateCrime without UpdateLoot first would add the crime entry a second
            // time.
            UpdateLoot();
            UpdateCrime();
            UpdatePlayerEquipment(player.cosmetic[(int)Player.Cosmetic.HeroClass]);

            base.Activate();

            // Selection starts on the component at position 1 of selComponentIdx rather than
            // position 0.
            selComponent = 1;

            name = player.name;
            // The name is read again after base activation and written into value slot 11.
            blockText[0][11] = new System.Text.StringBuilder(name);
            // Reserves a free save slot for this new character, not the one the other local
            // player holds (both lists are read from one save folder). It is later passed to
            // SaveLastChar.
            Player other = PlayerMgr.player[1 - player.ID];
            player.playerSaveList.activeDataIdx = player.playerSaveList.GetFreeSaveIdx(other.active ? other.playerSaveList.activeDataIdx : -1);
        }

        /// <summary>
        /// Rolls a starting look, class and crime straight into player.cosmetic; callers copy it
        /// into pCosmetics afterwards.
        /// </summary>
        public void SetDefaultValues()
        {
            player.cosmetic[(int)Player.Cosmetic.CrimeIdx] = Rand.GetRandomInt(0, 12);
            
            // Hair comes from only four fixed hair ids, one per roll result.
            switch (Rand.GetRandomInt(0, 4))
            {
                case 0: player.cosmetic[(int)Player.Cosmetic.HairIdx] = 8; break;
                case 1: player.cosmetic[(int)Player.Cosmetic.HairIdx] = 1; break;
                case 2: player.cosmetic[(int)Player.Cosmetic.HairIdx] = 10; break;
                case 3: player.cosmetic[(int)Player.Cosmetic.HairIdx] = 3; break;
            }
            // A single rolled color is shared by hair, facial hair and eyebrows so they match;
            // facial hair itself starts at index 0.
            int hairColor = Rand.GetRandomInt(0, 25);
            player.cosmetic[(int)Player.Cosmetic.HairColorIdx] = hairColor;
            player.cosmetic[(int)Player.Cosmetic.FacialHairColor] = hairColor;
            player.cosmetic[(int)Player.Cosmetic.EyebrowColor] = hairColor;
            player.cosmetic[(int)Player.Cosmetic.FacialHairIdx] = 0;
            player.cosmetic[(int)Player.Cosmetic.SexIdx] = Rand.GetRandomInt(0, 2);
            player.cosmetic[(int)Player.Cosmetic.AncestryIdx] = Rand.GetRandomInt(0, 7);
            player.cosmetic[(int)Player.Cosmetic.HeroClass] = Rand.GetRandomInt(0, 8);
            player.cosmetic[(int)Player.Cosmetic.EyeColor] = Rand.GetRandomInt(0, 7);
        }

        /// <summary>
        /// Converts each cosmetic index into its catalog entry's name for the value column. Every
        /// stored index must lie inside its catalog, or the lookup throws.
        /// </summary>
        void UpdateValues()
        {
            blockText[0][14] = SexCatalog.sex[player.cosmetic[(int)Player.Cosmetic.SexIdx]].name;
            blockText[0][15] = AncestryCatalog.ancestry[player.cosmetic[(int)Player.Cosmetic.AncestryIdx]].name;
            blockText[0][16] = EyeCatalog.color[player.cosmetic[(int)Player.Cosmetic.EyeColor]].name;
            blockText[0][17] = HairCatalog.hair[player.cosmetic[(int)Player.Cosmetic.HairIdx]].name;
            blockText[0][18] = ColorCatalog.color[player.cosmetic[(int)Player.Cosmetic.HairColorIdx]].name;
            blockText[0][19] = BeardCatalog.beard[player.cosmetic[(int)Player.Cosmetic.FacialHairIdx]].name;
            blockText[0][20] = ColorCatalog.color[player.cosmetic[(int)Player.Cosmetic.EyebrowColor]].name;
            blockText[0][21] = ColorCatalog.color[player.cosmetic[(int)Player.Cosmetic.FacialHairColor]].name;
            blockText[0][12] = ClassCatalog.cosmeticClass[player.cosmetic[(int)Player.Cosmetic.HeroClass]].name;
            // Crime names pass through WordWrap.RemoveRed, the same as the crime drop-down list,
            // so both show the same text.
            blockText[0][13] = ProjectMage.hud.WordWrap.RemoveRed(CrimeCatalog.crime[player.cosmetic[(int)Player.Cosmetic.CrimeIdx]].name);
        }

		/// <summary>
		/// Per-frame entry point; the character parameter is not used, and the preview figure is
		/// this.character.
		/// </summary>
		public override void Update(Character character, float frameTime)
		{
			if (pGameLanguage != Game1.language)
			{
				Bestiary.cosmetics.Cosmetics.Initialize();
				Init(this.screen.name, player);
			}

			if (this.character != null)
            {
                // The preview is pinned to the origin every frame before its update runs.
                this.character.loc = new Vector2();
                this.character.draw.updatePhysicsDraw = true;
                this.character.update.Update(frameTime);
            }

            // Input is handled only while selComponent points at a valid component.
            if (selComponent < selComponentIdx.Count)
            {
                Seltenix.UIFormat.UIComponent moveComponent = screen.uiComponent[selComponentIdx[selComponent]];
                UpdateKeys(moveComponent, frameTime);
                UpdateDropdownScroll(frameTime, optionsComponentIdx, DATA_IDX_OPTIONS);
            }
        }

        /// <summary>
        /// Rebuilds the three parallel display lists for the chosen class. lootItem takes the first
        /// entries of the class's first 16 lootIdx values that are not negative, up to 12: a class
        /// with 14 valid entries shows only the first 12.
        /// </summary>
        void UpdateLoot()
        {
            CosmeticClass charClass = ClassCatalog.cosmeticClass[player.cosmetic[(int)Player.Cosmetic.HeroClass]];
            if (lootItem == null) { lootItem = new List<int>(); }
            if (invCount == null) { invCount = new List<int>(); }
            if (lootCount == null) { lootCount = new List<int>(); }
            lootItem.Clear();
            invCount.Clear();
            lootCount.Clear();
            for (int i = 0; i < 16; i++)
            {
                if (charClass.lootIdx[i] > -1 &&
                    lootItem.Count < 12)
                {
                    lootItem.Add(charClass.lootIdx[i]);
                }
            }
            for (int i = 0; i < lootItem.Count; i++)
            {
                if (lootItem[i] > -1)
                {
                    LootDef lDef = LootCatalog.lootDef[lootItem[i]];
                    int amount = 1;
                    // A consumable shows its AMOUNT as a count only when it is above 1; AMOUNT 3
                    // gives 3, AMOUNT 1 and any non-consumable give -1.
                    switch (lDef.type)
                    {
                        case (int)LootDef.LootType.CONSUMABLE:
                            amount = lDef.lootField[(int)LootDef.InfoField.AMOUNT].iData;
                            break;
                    }
                    invCount.Add((amount > 1 ? amount : -1));
                    lootCount.Add(-1);
                }
                else
                {
                    invCount.Add(0);
                    lootCount.Add(0);
                }
            }
        }

        /// <summary>
        /// Appends the crime's starting item, if it has one, after the class items. It is added
        /// after the cap of 12, so the lists can reach 13 entries.
        /// </summary>
        void UpdateCrime()
        {
            Crime crime = CrimeCatalog.crime[player.cosmetic[(int)Player.Cosmetic.CrimeIdx]];
            if (crime.lootDefIdx > -1)
            {
                lootItem.Add(crime.lootDefIdx);
                invCount.Add(crime.lootCount);
                lootCount.Add(-1);
            }
        }

        /// <summary>
        /// dropText[0] gets a trailing underscore as a typing caret; it relies on the name
        /// drop-down list that accept on row 0 creates.
        /// </summary>
        void UpdateText()
        {
            blockText[0][11] = new System.Text.StringBuilder(name);
            dropText[0] = new System.Text.StringBuilder(name + "_");
        }

        /// <summary>
        /// Three input modes: the options list with no drop-down open (selDropDown below 0), an
        /// open options drop-down, and any other component, which is the confirm row.
        /// </summary>
        void UpdateKeys(Seltenix.UIFormat.UIComponent uiComponent, float frameTime)
        {
            if (selComponentIdx[selComponent] == optionsComponentIdx)
            {
                if (selDropDown < 0)
                {
                    // Cancel on the list behaves like choosing cancel: it asks whether to leave.
                    if (player.keys.keyCancel) { PlayCancel(); CancelCreate(); return; }

                    // Moving past the last row goes to row 0 of the next component, wrapping to
                    // the first; moving above row 0 goes to the last row of the previous
                    // component.
                    if (player.keys.keyDown)
                    {
                        PlaySelect();
                        selY++;
                        if (selY >= uiComponent.GetSelYMax())
                        {
                            selComponent++;
                            if (selComponent >= selComponentIdx.Count) { selComponent = 0; }
                            selY = 0;
                        }
                    }
                    if (player.keys.keyUp)
                    {
                        PlaySelect();
                        selY--;
                        if (selY < 0)
                        {
                            selComponent--;
                            if (selComponent < 0) { selComponent = (selComponentIdx.Count - 1); }
                            selY = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() - 1;
                        }
                    }

                    // The first switch fills dropText with the entries for the selected row, and
                    // the second sets the highlighted entry to the current value.
                    if (player.keys.keyAccept)
                    {
                        PlayAccept();
                        selDropDown = 0;
                        switch (selY)
                        {
                            case 0:
                                dropText = new List<System.Text.StringBuilder>();
                                dropText.Add(new System.Text.StringBuilder(player.name + "_"));
                                break;
                            case 1:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < ClassCatalog.cosmeticClass.Count; i++) { dropText.Add(ClassCatalog.cosmeticClass[i].name); }
                                break;
                            case 2:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < CrimeCatalog.crime.Count; i++) { dropText.Add(ProjectMage.hud.WordWrap.RemoveRed(CrimeCatalog.crime[i].name)); }
                                break;
                            case (int)Player.Cosmetic.SexIdx + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < SexCatalog.sex.Count; i++) { dropText.Add(SexCatalog.sex[i].name); }
                                break;
                            case (int)Player.Cosmetic.AncestryIdx + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < AncestryCatalog.ancestry.Count; i++) { dropText.Add(AncestryCatalog.ancestry[i].name); }
                                break;
                            case (int)Player.Cosmetic.EyeColor + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < EyeCatalog.color.Count; i++) { dropText.Add(EyeCatalog.color[i].name); }
                                break;
                            case (int)Player.Cosmetic.HairIdx + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                // Hair entries are listed in HairCatalog.hairIdx order, so list
                                // position i stands for hair id hairIdx[i], not hair i.
                                for (int i = 0; i < HairCatalog.hair.Count; i++) { dropText.Add(HairCatalog.hair[HairCatalog.hairIdx[i]].name); }
                                break;
                            case (int)Player.Cosmetic.HairColorIdx + COSMETIC_IDX:
                            case (int)Player.Cosmetic.EyebrowColor + COSMETIC_IDX:
                            case (int)Player.Cosmetic.FacialHairColor + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < ColorCatalog.color.Count; i++) { dropText.Add(ColorCatalog.color[i].name); }
                                break;
                            case (int)Player.Cosmetic.FacialHairIdx + COSMETIC_IDX:
                                dropText = new List<System.Text.StringBuilder>();
                                for (int i = 0; i < BeardCatalog.beard.Count; i++) { dropText.Add(BeardCatalog.beard[i].name); }
                                break;
                        }
                        switch (selY)
                        {
                            case 1: 
                                selDropDown = player.cosmetic[(int)Player.Cosmetic.HeroClass]; 
                                break;
                            case 2: 
                                selDropDown = player.cosmetic[(int)Player.Cosmetic.CrimeIdx]; 
                                break;
                            // Looks up the list position of the current hair id, falling back to
                            // 0. With hairIdx [5, 8, 1] and current hair 8, the highlight starts
                            // at 1.
                            case (int)Player.Cosmetic.HairIdx + COSMETIC_IDX: 
                                selDropDown = 0;
                                for (int i = 0; i < HairCatalog.hairIdx.Count; i++)
                                {
                                    if (HairCatalog.hairIdx[i] == player.cosmetic[selY - COSMETIC_IDX]) { selDropDown = i; }
                                }
                                break;
                            case (int)Player.Cosmetic.SexIdx + COSMETIC_IDX:
                            case (int)Player.Cosmetic.AncestryIdx + COSMETIC_IDX:
                            case (int)Player.Cosmetic.EyeColor + COSMETIC_IDX:
                            case (int)Player.Cosmetic.HairColorIdx + COSMETIC_IDX:
                            case (int)Player.Cosmetic.FacialHairIdx + COSMETIC_IDX:
                            case (int)Player.Cosmetic.EyebrowColor + COSMETIC_IDX:
                            case (int)Player.Cosmetic.FacialHairColor + COSMETIC_IDX:
                                selDropDown = player.cosmetic[selY - COSMETIC_IDX]; 
                                break;
                        }
                    }
                }
                else
                {
                    // Row 0 is the name field and uses text input instead of list navigation.
                    if (selY == 0)
                    {
                        // On platforms with an on-screen keyboard, the first frame opens it with a
                        // 16-character limit and returns; later frames do nothing until it is
                        // hidden, then take its text as the name and close the field.
                        if (PlatformMgr.Instance.HasOnScreenKeyboard())
                        {
                            if (isEnteringName)
                            {
                                if (!PlatformMgr.Instance.IsOnScreenKeyboardVisible(player))
                                {
                                    name = PlatformMgr.Instance.GetOnScreenKeyboardText(player);
                                    player.name = name;
                                    isEnteringName = false;
                                    UpdateText();
                                    PlayAccept();
                                    selDropDown = -1;
                                    return;
                                }
                            }
                            else
                            {
                                isEnteringName = true;
                                PlatformMgr.Instance.ShowOnScreenKeyboard(
                                    player, OnScreenKeyboardType.Alphanumeric, DialogMgr.GetLocStr(629), name, 
                                    DialogMgr.GetLocStr(629), 16, false);
                                return;
                            }
                        }
                        else
                        {
                            // With a physical keyboard, one key is handled per frame. Back
                            // deletes, Enter trims and closes, Escape closes without trimming, and
                            // a space or letter is appended while the name is shorter than 16.
                            // Digits and punctuation are ignored.
                            if (PlayerKeyboard.Instance.hasKey)
                            {
                                if (PlayerKeyboard.Instance.curKey == Keys.Back)
                                {
                                    if (name.Length > 0) { name = name.Substring(0, name.Length - 1); }
                                }
                                else if (PlayerKeyboard.Instance.curKey == Keys.Enter)
                                {
                                    PlayAccept();
                                    // Only Enter trims, so "Ana " becomes "Ana"; the untrimmed
                                    // name was already copied to player.name on earlier keys and
                                    // stays there after Escape.
                                    name = name.Trim();
                                    selDropDown = -1;
                                }
                                else if (PlayerKeyboard.Instance.curKey == Keys.Escape)
                                {
                                    PlayAccept();
                                    selDropDown = -1;
                                }
                                else if (PlayerKeyboard.Instance.curKey == Keys.Space ||
                                    Char.IsLetter(PlayerKeyboard.Instance.curChar))
                                {
                                    if (name.Length < 16) { name += PlayerKeyboard.Instance.curChar.ToString(); }
                                }
                                player.name = name;
                                UpdateText();
                            }
                            // The gamepad cancel also closes the field and keeps what was typed.
                            if (player.keys.keyCancel) { PlayAccept(); selDropDown = -1; return; }
                        }
                    }
                    else
                    {
                        // Previews change only player.cosmetic, so restoring the snapshot undoes
                        // them. Class and crime previews also rebuilt equipment and loot, so those
                        // rows rebuild them again from the restored values.
                        if (player.keys.keyCancel)
                        {
                            PlayCancel();
                            selDropDown = -1;
                            for (int i = 0; i < player.cosmetic.Length; i++)
                            {
                                player.cosmetic[i] = pCosmetics[i];
                            }
                            if (selY == 1 ||
                                selY == 2)
                            {
                                UpdatePlayerEquipment(player.cosmetic[(int)Player.Cosmetic.HeroClass]);
                                UpdateLoot();
                                UpdateCrime();
                            }
                            return;
                        }
                        // Accept commits the previewed values to the snapshot and only now
                        // refreshes the value text, which stays unchanged while browsing.
                        if (player.keys.keyAccept)
                        {
                            PlayAccept();
                            selDropDown = -1;
                            for (int i = 0; i < player.cosmetic.Length; i++)
                            {
                                pCosmetics[i] = player.cosmetic[i];
                            }
                            UpdateValues();
                            return;
                        }
                        // Falls back to 1 entry when no list exists. Both directions wrap: with 8
                        // entries, down from 7 gives 0 and up from 0 gives 7.
                        int dropCount = 1;
                        if (dropText != null) { dropCount = dropText.Count; }
                        int oldSel = selDropDown;
                        if (player.keys.keyDown)
                        {
                            selDropDown++;
                            if (selDropDown >= dropCount) { selDropDown = 0; }
                        }
                        if (player.keys.keyUp)
                        {
                            selDropDown--;
                            if (selDropDown < 0) { selDropDown = dropCount - 1; }
                        }
                        if (oldSel != selDropDown) { PlaySelect(); }
                        // The base level sets mouseHoverChange when the mouse moves the highlight;
                        // it is cleared here after the preview has been applied.
                        if (oldSel != selDropDown || mouseHoverChange)
                        {
                            switch (selY)
                            {
                                // A class change rebuilds equipment, stats and loot lists for the
                                // new class, keeping the crime item.
                                case 1:
                                    player.cosmetic[(int)Player.Cosmetic.HeroClass] = selDropDown;
                                    UpdatePlayerEquipment(selDropDown);
                                    UpdateLoot();
                                    UpdateCrime();
                                    break;
                                // A crime change rebuilds with the current class, because
                                // UpdatePlayerEquipment adds the crime item and chooses its slot.
                                case 2:
                                    player.cosmetic[(int)Player.Cosmetic.CrimeIdx] = selDropDown;
                                    UpdatePlayerEquipment(player.cosmetic[(int)Player.Cosmetic.HeroClass]);
                                    UpdateLoot();
                                    UpdateCrime();
                                    break;
                                // The list position is turned back into a hair id through hairIdx
                                // before it is stored.
                                case (int)Player.Cosmetic.HairIdx + COSMETIC_IDX:
                                    player.cosmetic[selY - COSMETIC_IDX] = HairCatalog.hairIdx[selDropDown];
                                    break;
                                case (int)Player.Cosmetic.SexIdx + COSMETIC_IDX:
                                case (int)Player.Cosmetic.AncestryIdx + COSMETIC_IDX:
                                case (int)Player.Cosmetic.EyeColor + COSMETIC_IDX:
                                case (int)Player.Cosmetic.HairColorIdx + COSMETIC_IDX:
                                case (int)Player.Cosmetic.FacialHairIdx + COSMETIC_IDX:
                                case (int)Player.Cosmetic.EyebrowColor + COSMETIC_IDX:
                                case (int)Player.Cosmetic.FacialHairColor + COSMETIC_IDX:
                                    player.cosmetic[selY - COSMETIC_IDX] = selDropDown;
                                    break;
                            }
                            mouseHoverChange = false;
                        }
                    }
                }
            }
            else
            {
                // Confirm-row input: up and down wrap between components as in the list, and left
                // and right wrap selX across the component's columns.
                if (player.keys.keyDown)
                {
                    PlaySelect();
                    selY++;
                    if (selY >= uiComponent.GetSelYMax())
                    {
                        selComponent++;
                        if (selComponent >= selComponentIdx.Count) { selComponent = 0; }
                        selY = 0;
                    }
                }
                if (player.keys.keyUp)
                {
                    PlaySelect();
                    selY--;
                    if (selY < 0)
                    {
                        selComponent--;
                        if (selComponent < 0) { selComponent = (selComponentIdx.Count - 1); }
                        selY = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax()-1;
                    }
                }
                if (player.keys.keyLeft)
                {
                    PlaySelect();
                    selX--;
                    if (selX < 0) { selX = screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax() - 1; }
                }
                if (player.keys.keyRight)
                {
                    PlaySelect();
                    selX++;
                    if (selX >= screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax()) { selX = 0; }
                }

                if (player.keys.keyAccept)
                {
                    PlayAccept();
                    // Column 0 creates the character; any other column asks whether to leave.
                    if (selX == 0)
                    {
					    // Co-op path, taken only when both players are active and each has a
					    // gamepad.
					    if (PlayerMgr.player[0].active && PlayerMgr.player[0].inputProfile.gamepadIdx > -1 &&
						    PlayerMgr.player[1].active && PlayerMgr.player[1].inputProfile.gamepadIdx > -1)
					    {
						    Player other = PlayerMgr.player[(1 - player.ID)];
						    // When the other player is already on the waiting screen, this player
						    // finishes second and starts the game: the other's menus close, the
						    // home transition begins, and the session switches to co-op.
						    if (other.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MENU_WAITING).IsActive())
						    {
							    other.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MENU_WAITING).Deactivate();
							    other.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_CHAR_LIST).Deactivate();
							    other.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_CHARACTER_CREATOR).Deactivate();
							    GameSessionMgr.gameSession.StartHomeTransition();

							    // The co-op transition runs under the save-list lock, waiting at
							    // most 1000 ms; if the lock is not taken in time, that block is
							    // skipped, while the last-character saves and Deactivate below
							    // still run.
							    if (Monitor.TryEnter(player.playerSaveList.playerSaveSemaphore, 1000))
							    {
								    try
								    {
									    LevelMenuWaiting coHostWaitLevel = (LevelMenuWaiting)player.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MENU_WAITING);
									    coHostWaitLevel.parentLevel = (int)PlayerMenu.SCREEN_LEVEL_CHARACTER_CREATOR;
									    GameSessionMgr.TransitionCoopPlayers();
								    }
								    finally
								    {
									    Monitor.Exit(player.playerSaveList.playerSaveSemaphore);
								    }
							    }

							    // Both players' gamepads record their save slot; this player's is
							    // the free slot reserved in Activate.
							    StorageJobMgr.SaveLastChar(player.inputProfile.gamepadIdx, player.playerSaveList.activeDataIdx);
							    StorageJobMgr.SaveLastChar(other.inputProfile.gamepadIdx, other.playerSaveList.activeDataIdx);
							    Deactivate();
						    }
						    else
						    {
							    // Otherwise this player finishes first and waits on the waiting
							    // screen, which records this screen as its parent level.
							    LevelMenuWaiting coOpWaitLevel = (LevelMenuWaiting)player.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MENU_WAITING);
							    coOpWaitLevel.parentLevel = (int)PlayerMenu.SCREEN_LEVEL_CHARACTER_CREATOR;
							    coOpWaitLevel.Activate();
						    }
					    }
					    else
                        {
						    // Single-player path: a choice dialog opens with id 0, the other
						    // player's menus close, and telemetry receives the chosen class name.
						    LevelMidChoice midChoice = (LevelMidChoice)player.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MID_CHOICE);
						    midChoice.SetChoice(0, DialogMgr.GetLocStr(1108),
							    DialogMgr.GetLocStr(1121),
                                DialogMgr.GetLocStr(834));
                            midChoice.Activate();

						    PlayerMgr.player[1-player.ID].menu.CloseAll();
						    Telemetry.Instance.OnPotentialCharacterCreation(ClassCatalog.cosmeticClass[player.cosmetic[(int)Player.Cosmetic.HeroClass]].name.ToString());
					    }

                        // Set on both creation paths; CancelCreate also sets it before opening its
                        // dialog.
                        frozen = true;
                    }
                    else
                    {
                        CancelCreate();
                    }
                }
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    CancelCreate();
                }
            }
        }

        /// <summary>
        /// Opens the same choice dialog as creation but with id 1, which marks this dialog as the
        /// one for leaving instead of creating.
        /// </summary>
        void CancelCreate()
        {
            frozen = true;
            LevelMidChoice midChoice = (LevelMidChoice)player.menu.GetLevelByScreen((int)PlayerMenu.SCREEN_LEVEL_MID_CHOICE);
            midChoice.SetChoice(1, DialogMgr.GetLocStr(484),
                DialogMgr.GetLocStr(1121),
                DialogMgr.GetLocStr(834));
            midChoice.Activate();
        }

        /// <summary>
        /// Rebuilds the player's loadout for class idx from nothing: flags cleared, every slot
        /// unequipped, inventory emptied. Then come the class items, class stats, the crime item
        /// and six gesture items, in that order.
        /// </summary>
        public void UpdatePlayerEquipment(int idx)
        {
            if (player.flags.flags.Count > 0) { player.flags.flags.Clear(); }
            for (int i = 0; i < player.equipment.equippedItem.Length; i++)
            {
                if (player.equipment.equippedItem[i] > -1) { player.equipment.equippedItem[i] = -1; }
            }
            player.equipment.invItem.Clear();

            CosmeticClass cosClass = ClassCatalog.cosmeticClass[idx];
            int defaultWeapon = -1;
            // invIdx is the inventory position of the item just added, and that position is what a
            // slot stores.
            for (int i = 0; i < cosClass.lootIdx.Length; i++)
            {
                if (cosClass.lootIdx[i] > -1)
                {
                    player.equipment.invItem.Add(new PlayerItem(cosClass.lootIdx[i]));
                    int invIdx = player.equipment.invItem.Count - 1;
                    LootDef lDef = LootCatalog.lootDef[cosClass.lootIdx[i]];
                    switch (lDef.type)
                    {
                        // A consumable's count is its AMOUNT, raised to at least 1, so AMOUNT 0
                        // gives a count of 1.
                        case (int)LootDef.LootType.CONSUMABLE:
                            player.equipment.invItem[invIdx].count = lDef.lootField[(int)LootDef.InfoField.AMOUNT].iData;
                            if (player.equipment.invItem[invIdx].count < 1)
                            {
                                player.equipment.invItem[invIdx].count = 1;
                            }
                            break;
                    }
                    // Maps class loot position to equipment slot; the order is not one-to-one, for
                    // example entry 2 goes to slot 3, entry 3 to slot 2, entry 6 to slot 21 and
                    // entry 10 to slot 20.
                    switch (i)
                    {
                        case 0: defaultWeapon = invIdx; player.equipment.equippedItem[0] = invIdx; player.equipment.equippedItem[0] = -1; break;
                        case 1: player.equipment.equippedItem[1] = invIdx; break;
                        case 2: player.equipment.equippedItem[3] = invIdx; break;
                        case 3: player.equipment.equippedItem[2] = invIdx; break;
                        case 4: player.equipment.equippedItem[4] = invIdx; break;
                        case 5: player.equipment.equippedItem[6] = invIdx; break;
                        case 6: player.equipment.equippedItem[21] = invIdx; break;
                        case 7: player.equipment.equippedItem[7] = invIdx; break;
                        case 8: player.equipment.equippedItem[8] = invIdx; break;
                        case 9: player.equipment.equippedItem[9] = invIdx; break;
                        case 10: player.equipment.equippedItem[20] = invIdx; break;
                        case 11: player.equipment.equippedItem[10] = invIdx; break;
                        case 12: player.equipment.equippedItem[11] = invIdx; break;
                        case 13: player.equipment.equippedItem[12] = invIdx; break;
                        case 14: player.equipment.equippedItem[13] = invIdx; break;
                        case 15: player.equipment.equippedItem[14] = invIdx; break;
                    }
                }
            }

            // Copies class stats over the whole stat array, so the class stat array must be at
            // least as long, then records the three class unlocks before the stats are
            // recalculated.
            for (int i = 0; i < player.stats.stat.Length; i++)
            {
                player.stats.stat[i] = cosClass.stat[i];
            }
            player.stats.classUnlocks[(int)Player.Stat.STR] = cosClass.statUnlock1;
            player.stats.classUnlocks[(int)Player.Stat.DEX] = cosClass.statUnlock2;
            player.stats.classUnlocks[(int)Player.Stat.MAG] = cosClass.statUnlock3;

            player.stats.UpdateStats();

            player.equipment.equippedItem[0] = defaultWeapon;
            player.equipment.equippedItem[0] = -1;
            character.anim.SetAnim("equip", false, true);

            // The crime item is added after the class items, so it takes the next inventory
            // position.
            Crime crime = CrimeCatalog.crime[player.cosmetic[(int)Player.Cosmetic.CrimeIdx]];
            if (crime.lootDefIdx > -1)
            {
                player.equipment.invItem.Add(new PlayerItem(crime.lootDefIdx, crime.lootCount, LootCatalog.GetBaseUpgrade(crime.lootDefIdx)));
                int slotIdx = player.equipment.invItem.Count - 1;
                LootDef lootDef = LootCatalog.lootDef[crime.lootDefIdx];
                switch (lootDef.type)
                {
                    case (int)LootDef.LootType.CRIMESCENE_EVIDENCE:
                        break;
                    case (int)LootDef.LootType.ANIMATEDITEM:
                        switch (lootDef.subType)
                        {
                            case (int)LootDef.ItemSubType.HELM:
                            case (int)LootDef.ItemSubType.ARMOR:
                            case (int)LootDef.ItemSubType.GLOVES:
                            case (int)LootDef.ItemSubType.BOOTS:
                            case (int)LootDef.ItemSubType.OFF: break;
                            // A crime potion goes into slot 7 and a crime ranged item into slot
                            // 20, replacing any class item there; the other animated-item subtypes
                            // and crime-scene evidence are only carried in the inventory.
                            case (int)LootDef.ItemSubType.POTION: 
                                player.equipment.equippedItem[7] = slotIdx; break;
                            case (int)LootDef.ItemSubType.RANGED: 
                                player.equipment.equippedItem[20] = slotIdx; break;
                            case (int)LootDef.ItemSubType.SINGLE: break;
                            case (int)LootDef.ItemSubType.SINGLE_ACTIVE: break;
                            case (int)LootDef.ItemSubType.SINGLE_COSMETIC: break;
                            case (int)LootDef.ItemSubType.WEAPON: break;
                        }
                        break;
                    case (int)LootDef.LootType.CONSUMABLE:
                        // A consumable goes into the first empty slot among 10 to 14; when all
                        // five are taken it is only carried in the inventory.
                        for (int i = 0; i < 5; i++)
                        {
                            if (player.equipment.equippedItem[10 + i] == -1)
                            {
                                player.equipment.equippedItem[10 + i] = slotIdx;
                                break;
                            }
                        }
                        break;
                }
            }

            // Six gesture items are looked up by name; a name missing from the catalog is skipped,
            // and each one added goes into slots 25 to 30 in the listed order.
            for (int i = 0; i < 6; i++)
            {
                string lootDefName = null;
                switch (i)
                {
                    case 0: lootDefName = "gesture_point"; break;
                    case 1: lootDefName = "gesture_wave"; break;
                    case 2: lootDefName = "gesture_whistle"; break;
                    case 3: lootDefName = "gesture_sit"; break;
                    case 4: lootDefName = "gesture_shrug"; break;
                    case 5: lootDefName = "gesture_shake"; break;
                }

                int lootIdx = LootCatalog.GetLootIdxOrNegative(lootDefName);
                if (lootIdx > -1)
                {
                    // Added through player.AddItem, unlike the class and crime items; a negative
                    // result leaves the gesture slot unchanged.
                    int invIdx = player.AddItem(lootIdx, 1, 0, true);

                    if (invIdx > -1)
                    {
                        player.equipment.equippedItem[25 + i] = invIdx;
                    }
                }
            }
        }
    }
}
