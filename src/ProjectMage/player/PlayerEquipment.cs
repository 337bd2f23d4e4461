/*
 * Keeps a player's inventory list and a slot table that maps each equipment slot to an index in
 * that list, and derives combat, defense, weight, poise and footstep values from what is equipped.
 * Most stat queries go through GetLoot or GetEquippedPlayerItem, which let an item previewed
 * through p.upgrades (switchItem or switchLootIdx) stand in for the stored one, so numbers reflect
 * a pending swap. Update runs per frame to cycle tools, tick runic cooldowns and ease key-driven
 * animation values, and the replenish methods move counts from stockpiled entries and replacement
 * items into carried consumables and materials. Write and Read serialize the list and the slot
 * table in one fixed order, and Read and CopyFrom rebuild the ability-item bitmask that
 * IsAbilityUnlocked combines across players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using LootHero.loot;
using LootHero.loot.types;
using ProjectMage.character;

namespace ProjectMage.player
{
    /// <summary>
    /// invItem and equippedItem are coupled: every non-negative value in equippedItem is an index
    /// into invItem, and most readers dereference it directly, so any code that removes or reorders
    /// invItem entries must rewrite equippedItem in the same step or slots will point at the wrong
    /// items or past the end of the list.
    /// </summary>
    public class PlayerEquipment
    {
        /// <summary>
        /// Carried and stockpiled entries share this one list and are told apart by stockPiled.
        /// RemoveItem only lowers a count to zero and leaves the entry in place, which keeps slot
        /// indices stable; only Reset, Read and CopyFrom rebuild the list.
        /// </summary>
        public List<PlayerItem> invItem;
        Player p;
        /// <summary>
        /// Created in the constructor with the player and this instance; UseItem calls its
        /// SetBuffAnim for items carrying flag 64.
        /// </summary>
        public PlayerEquipmentAnim anim;

        /// <summary>
        /// One entry per slot constant from 0 to 30; -1 means empty, any other value is an index
        /// into invItem. Reset fills every slot with -1, and Write and Read move all
        /// TOTAL_EQUIPMENT_SLOTS values in slot order.
        /// </summary>
        public int[] equippedItem;

        /// <summary>
        /// Slot indices into equippedItem. Several of these constants are also used elsewhere in
        /// this class as plain numbers (buff indices, a menu screen, a queued key, a choice id and
        /// soft-cap results), so changing a value here silently changes those uses as well.
        /// </summary>
        public const int EQUIPMENT_HELM = 0;
        public const int EQUIPMENT_ARMOR = 1;
        public const int EQUIPMENT_BOOTS = 2;
        public const int EQUIPMENT_GLOVES = 3;
        /// <summary>
        /// GetWeaponSlotIdx chooses between this slot and EQUIPMENT_WEAPON_2 from
        /// currentWeaponSlot, and PopulateHVals treats a request for this slot as a request for
        /// whichever one is active.
        /// </summary>
        public const int EQUIPMENT_WEAPON_1 = 4;
        public const int EQUIPMENT_WEAPON_2 = 5;
        public const int EQUIPMENT_RANGED = 6;
        /// <summary>
        /// GetCharmVal and GetArmorPoise read both ring slots, the amulet slot and the dagger slot
        /// as one group of four.
        /// </summary>
        public const int EQUIPMENT_RING_1 = 7;
        public const int EQUIPMENT_RING_2 = 8;
        public const int EQUIPMENT_AMULET = 9;
        /// <summary>
        /// The ten tool slots run from 10 to 19; selTool stores a tool number that is the slot
        /// minus TOOLS_IDX, so tool 1 is slot 10 and tool 10 is slot 19, and tool cycling wraps
        /// inside this range.
        /// </summary>
        public const int EQUIPMENT_TOOL_1 = 10;
        public const int EQUIPMENT_TOOL_2 = 11;
        public const int EQUIPMENT_TOOL_3 = 12;
        public const int EQUIPMENT_TOOL_4 = 13;
        public const int EQUIPMENT_TOOL_5 = 14;
        public const int EQUIPMENT_TOOL_6 = 15;
        public const int EQUIPMENT_TOOL_7 = 16;
        public const int EQUIPMENT_TOOL_8 = 17;
        public const int EQUIPMENT_TOOL_9 = 18;
        public const int EQUIPMENT_TOOL_10 = 19;
        public const int EQUIPMENT_DAGGER = 20;
        public const int EQUIPMENT_AMMUNITION = 21;
        /// <summary>
        /// GetArtifactVal sums artifact data over these three consecutive slots, so they must stay
        /// adjacent for its loop.
        /// </summary>
        public const int EQUIPMENT_ARTIFACT_1 = 22;
        public const int EQUIPMENT_ARTIFACT_2 = 23;
        public const int EQUIPMENT_ARTIFACT_3 = 24;
        public const int EQUIPMENT_GESTURE_1 = 25;
        public const int EQUIPMENT_GESTURE_2 = 26;
        public const int EQUIPMENT_GESTURE_3 = 27;
        public const int EQUIPMENT_GESTURE_4 = 28;
        public const int EQUIPMENT_GESTURE_5 = 29;
        public const int EQUIPMENT_GESTURE_6 = 30;
        /// <summary>
        /// Length of equippedItem and the number of slot values written and read; adding a slot
        /// changes the saved layout, and older data would then be read with the wrong number of
        /// slot values.
        /// </summary>
        public const int TOTAL_EQUIPMENT_SLOTS = 31;

        /// <summary>
        /// These values are not slots: they equal or exceed TOTAL_EQUIPMENT_SLOTS, so using them to
        /// index equippedItem would run past the array.
        /// </summary>
        public const int EQUIPMENT_WEAPON_OR_RANGED = 31;
        public const int EQUIPMENT_ACTIVE_WEAPON = 32;

        /// <summary>
        /// Slot names the character code uses: ammunition also pays the pulse cost of items that
        /// use ammo, and the three quick gestures are the first three gesture slots.
        /// </summary>
        public const int SLOT_AMMO = EQUIPMENT_AMMUNITION;
        public const int SLOT_PULSE = EQUIPMENT_AMMUNITION;
        public const int SLOT_WEAPON_RNG = EQUIPMENT_RANGED;
        public const int SLOT_TAUNT_UP = EQUIPMENT_GESTURE_1;
        public const int SLOT_TAUNT_DN = EQUIPMENT_GESTURE_2;
        public const int SLOT_TAUNT_3 = EQUIPMENT_GESTURE_3;

        /// <summary>
        /// Loot types kept once each; gestures are type 8.
        /// </summary>
        public enum UniqueType
        {
            gestures = LootDef.TYPE_GESTURE,
        }

        /// <summary>
        /// Charms (GetCharmVal): stamina coverage cheapens the roll, focus regain strengthens the
        /// focus potion.
        /// </summary>
        public const int WARPSTEP = 47;
        public const int PULSEBOOST = 33;

        /// <summary>
        /// Offset between a tool number and its slot. It is one below EQUIPMENT_TOOL_1 and equals
        /// EQUIPMENT_AMULET, so a selTool of 0 would read the amulet slot; Update clamps selTool to
        /// at least 1 for that reason.
        /// </summary>
        public const int TOOLS_IDX = 9;
        /// <summary>
        /// GetDefense also uses this value as the scaled-level breakpoint where the per-level
        /// defense bonus drops from 0.4 to 0.05.
        /// </summary>
        public const int COSMETIC_IDX = 100;

        /// <summary>
        /// Starts at 0, which maps to the amulet slot; Update raises it to 1 on the first frame
        /// before any tool lookup.
        /// </summary>
        public int selTool = 0;
        /// <summary>
        /// 0 selects EQUIPMENT_WEAPON_1 and any other value EQUIPMENT_WEAPON_2; ToggleWeaponSlot
        /// flips it by subtracting from 1, which alternates only while it stays 0 or 1.
        /// </summary>
        public int currentWeaponSlot = 0;
        /// <summary>
        /// Ramps toward 1 while the block key is held and back toward 0 when released, at ten units
        /// per unit of frameTime, so a full swing takes 0.1 of frameTime; rangeKeyFrame does the
        /// same for the ranged key.
        /// </summary>
        public float blockKeyFrame;
        public float rangeKeyFrame;
        /// <summary>
        /// Decays to 0 in Update at the same rate as the key ramps; toolChangeFrame is set to 1 by
        /// NextTool and PrevTool, so it marks a fresh tool change.
        /// </summary>
        public float loadoutChangeFrame;
        public float toolChangeFrame;
        /// <summary>
        /// 1 after NextTool and -1 after PrevTool, giving the direction of the last tool change.
        /// </summary>
        public int toolChangeDir;
        public int lastDescribedLootDef;
        /// <summary>
        /// Set by EquipItem and Read and consumed by Update, which clears the cached footstep sound
        /// so it is chosen again for the new weight class.
        /// </summary>
        public bool equipChanged;

        /// <summary>
        /// Holds the last in-range inventory index passed to UseItem, recorded before any
        /// requirement or flag check, so it is set even when the use is refused.
        /// </summary>
        public int useItemIdx;

        /// <summary>
        /// Bit positions in abilityItems and abilityItemBits. UpdateAbilityItems never sets
        /// ABILITY_ITEM_UNUSED, so bit 4 stays clear unless it arrives through SetAbilityItemBits.
        /// </summary>
        public const int ABILITY_ITEM_GRAPPLE = 0;
        public const int ABILITY_ITEM_ZIPLINE_STONE = 1;
        public const int ABILITY_ITEM_CIRCLE_STONE = 2;
        public const int ABILITY_ITEM_PARACHUTE = 3;
        public const int ABILITY_ITEM_UNUSED = 4;
        public const int ABILITY_ITEM_TRUE_DEVOUR = 5;
        public const int TOTAL_ABILITY_ITEMS = 6;
        public const int ABILITY_CANOPY = ABILITY_ITEM_PARACHUTE;
        /// <summary>
        /// One flag per ability item, allocated in the constructor after Reset; UpdateAbilityItems
        /// fills it from the inventory for local players, SetAbilityItemBits from a received mask
        /// for others.
        /// </summary>
        private bool[] abilityItems;
        /// <summary>
        /// Packed form of abilityItems with bit i set when abilityItems[i] is true; for example
        /// grapple and parachute give 1 | 8 = 9. IsAbilityUnlocked reads this field across players.
        /// </summary>
        public int abilityItemBits;
        /// <summary>
        /// Returned by GetMaxItemUpgrade for non-local players in place of an inventory scan;
        /// networkMaxArtifactTier plays the same role for the artifact tier.
        /// </summary>
        public int networkMaxUpgrade;
        public int networkMaxArtifactTier;

        /// <summary>
        /// Number of entries ResetWeaponBuffsAndCooldowns reads from a weapon's magicIdx array.
        /// </summary>
        public const int TOTAL_RUNIC_ABILITIES = 3;

        /// <summary>
        /// Created lazily by the first cooldown call; each entry is keyed by a loot image and magic
        /// index pair and found by a linear search.
        /// </summary>
        List<LootRunicCooldown> lootRunicCooldown;

        public const float SCALAR_MONSTER_HP = 1f;
        public const float SCALAR_PLAYER_DAMAGE = 1f;

        /// <summary>
        /// Reads the active weapon slot straight from equippedItem, so an upgrade preview does not
        /// change the result; returns -1 when the slot is empty or its loot index lies outside the
        /// catalog.
        /// </summary>
        internal int GetWeaponElem()
        {
            int elem = -1;
            int weapIdx = GetWeaponSlotIdx();
            if (equippedItem[weapIdx] > -1) {
                PlayerItem pItem = invItem[equippedItem[weapIdx]];
                if(pItem.lootIdx > -1 && pItem.lootIdx < LootCatalog.lootDef.Count) {
                    LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                    elem = LootWeapon.GetElem(lDef);
                }
            }
            return elem;
        }

        /// <summary>
        /// Starts at 1 and applies one factor per flag on the active weapon's definition, so
        /// factors stack: flags 43 and 52 together give 1.15 / 1.2 ≈ 0.958. Goes through GetLoot,
        /// so a previewed weapon counts; no weapon gives 1.
        /// </summary>
        internal float GetWeaponSpeedAdjust()
        {
            float amt = 1;
            LootDef lDef = GetLoot(GetWeaponSlotIdx());
            if(lDef != null) {
                if(lDef.flags.Contains(43)) {
                    amt *= 1.15f;
                }
                if(lDef.flags.Contains(44)) {
                    amt /= 1.1f;
                }
                if (lDef.flags.Contains(51)) {
                    amt *= 1.2f;
                }
                if (lDef.flags.Contains(52)) {
                    amt /= 1.2f;
                }
            }
            return amt;
        }

        /// <summary>
        /// Flag 48 raises and flag 49 lowers by the same factor, so both together return exactly 1
        /// (1.2 / 1.2); no weapon also gives 1.
        /// </summary>
        internal float GetWeaponStaminaBurnAdjust()
        {
            float amt = 1;
            LootDef lDef = GetLoot(GetWeaponSlotIdx());
            if (lDef != null) {
                if (lDef.flags.Contains(48)) {
                    amt *= 1.2f;
                }
                if (lDef.flags.Contains(49)) {
                    amt /= 1.2f;
                }
            }
            return amt;
        }

        /// <summary>
        /// Used by GetMeleeAtkPoise as its last multiplier; flags 46 and 47 cancel when both are
        /// present, and no weapon yields 1.
        /// </summary>
        internal float GetWeaponPoiseAdjust()
        {
            float amt = 1;
            LootDef lDef = GetLoot(GetWeaponSlotIdx());
            if (lDef != null) {
                if (lDef.flags.Contains(46)) {
                    amt *= 1.2f;
                }
                if (lDef.flags.Contains(47)) {
                    amt /= 1.2f;
                }
            }
            return amt;
        }

        /// <summary>
        /// True only when the active weapon, previewed or stored, carries flag 53.
        /// </summary>
        internal bool GetWeaponWideGlaive()
        {
            LootDef lDef = GetLoot(GetWeaponSlotIdx());
            if(lDef != null && lDef.flags.Contains(53)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both flags multiply, so a weapon with 45 and 50 slides 1.25 × 1.5 = 1.875 times as far;
        /// no weapon gives 1.
        /// </summary>
        internal float GetWeaponSlideAdjust()
        {
            float amt = 1;
            LootDef lDef = GetLoot(GetWeaponSlotIdx());
            if (lDef != null) {
                if (lDef.flags.Contains(45)) {
                    amt *= 1.25f;
                }
                if (lDef.flags.Contains(50)) {
                    amt *= 1.5f;
                }
            }
            return amt;
        }

        /// <summary>
        /// Finds the entry for the pair (lDef.img, magicIdx) and returns its cooldown; a miss
        /// appends a zero entry so later Set and Update calls find it. Keys use the loot image, so
        /// two definitions sharing an image share one cooldown.
        /// </summary>
        public float GetRunicCooldown(LootDef lDef, int magicIdx)
        {
            if(lootRunicCooldown == null) {
                lootRunicCooldown = new List<LootRunicCooldown>();
            }
            for(int i = 0; i < lootRunicCooldown.Count; i++) {
                if(lootRunicCooldown[i].lootImg == lDef.img && lootRunicCooldown[i].magicIdx == magicIdx) {
                    return lootRunicCooldown[i].cooldown;
                }
            }
            lootRunicCooldown.Add(new LootRunicCooldown(lDef.img, magicIdx, 0));
            return 0;
        }

        /// <summary>
        /// Overwrites the cooldown of an existing pair or appends a new entry with the given value.
        /// </summary>
        public void SetRunicCooldown(LootDef lDef, int magicIdx, float cooldown)
        {
            if (lootRunicCooldown == null) {
                lootRunicCooldown = new List<LootRunicCooldown>();
            }
            for (int i = 0; i < lootRunicCooldown.Count; i++) {
                if (lootRunicCooldown[i].lootImg == lDef.img && lootRunicCooldown[i].magicIdx == magicIdx) {
                    lootRunicCooldown[i].cooldown = cooldown;
                    return;
                }
            }
            lootRunicCooldown.Add(new LootRunicCooldown(lDef.img, magicIdx, cooldown));
        }

        /// <summary>
        /// Subtracts frameTime from every entry still above -1, so values keep falling past zero
        /// and stop on the first step at or below -1; for example -0.95 with frameTime 0.1 becomes
        /// -1.05 and then stays there.
        /// </summary>
        public void UpdateRunicCooldowns(float frameTime)
        {
            if (lootRunicCooldown == null) {
                lootRunicCooldown = new List<LootRunicCooldown>();
            }
            for (int i = 0; i < lootRunicCooldown.Count; i++) {
                if (lootRunicCooldown[i].cooldown > -1) {
                    lootRunicCooldown[i].cooldown -= frameTime;
                }
            }
        }

        /// <summary>
        /// Walks forward from the slot of selTool, wrapping from EQUIPMENT_TOOL_10 to
        /// EQUIPMENT_TOOL_1, and returns the tool number of the count-th occupied slot. Example:
        /// selTool 3 (slot 12) with tools in slots 12, 15 and 10 and count 2: slot 15 is first, the
        /// wrap reaches slot 10 second, so 1 is returned.
        /// </summary>
        public int GetNextToolSlotIdx(int selTool, int count)
        {
            int iCount = 0;
            int equipIdx = selTool + TOOLS_IDX;
            // An empty current slot stops cycling outright, even when other tool slots hold items.
            if (equippedItem[equipIdx] < 0) {
                return -1;
            }
            // Nine steps visit each of the other nine tool slots once and never land back on the
            // start slot, so the result is never the current tool; fewer than count occupied slots
            // yields -1.
            for(int i = 0; i < 9; i++) {
                equipIdx++;
                if(equipIdx > EQUIPMENT_TOOL_10) {
                    equipIdx = EQUIPMENT_TOOL_1;
                }
                if(equippedItem[equipIdx] > -1) {
                    iCount++;
                    if(iCount >= count) {
                        return equipIdx - TOOLS_IDX;
                    }
                }
            }
            return -1;
        }

        public int GetWeaponSlotIdx()
        {
            if(currentWeaponSlot == 0) {
                return EQUIPMENT_WEAPON_1;
            } else {
                return EQUIPMENT_WEAPON_2;
            }
        }

        /// <summary>
        /// Mirror of GetNextToolSlotIdx walking backward and wrapping from EQUIPMENT_TOOL_1 to
        /// EQUIPMENT_TOOL_10. Example: selTool 1 (slot 10) with tools in slots 10 and 17 and count
        /// 1 wraps to 19, 18, then finds 17 and returns 8.
        /// </summary>
        public int GetPrevToolSlotIdx(int selTool, int count)
        {
            int iCount = 0;
            int equipIdx = selTool + TOOLS_IDX;
            if (equippedItem[equipIdx] < 0) {
                return -1;
            }
            for (int i = 0; i < 9; i++) {
                equipIdx--;
                if (equipIdx < EQUIPMENT_TOOL_1) {
                    equipIdx = EQUIPMENT_TOOL_10;
                }
                if (equippedItem[equipIdx] > -1) {
                    iCount++;
                    if (iCount >= count) {
                        return equipIdx - TOOLS_IDX;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Order matters: tool input is applied first, then selTool is clamped and moved onto an
        /// occupied slot, so a press this frame is judged from the previous selection. Runic
        /// cooldowns tick before the animation values ease, and the equipment-change flag is
        /// consumed last.
        /// </summary>
        public void Update(float frameTime, Character character)
        {
            if (character.keys.keyDpadLeft) {
                PrevTool();
            }
            if (character.keys.keyDpadRight) {
                NextTool();
            }
            // Keeps selTool + TOOLS_IDX inside the tool slots; 0 would read slot 9, the amulet.
            if (selTool < 1) {
                selTool = 1;
            }

            UpdateRunicCooldowns(frameTime);

            // If the selected tool slot is empty, jump to the lowest occupied tool slot; when
            // every tool slot is empty selTool is left unchanged.
            int equipIdx = selTool + TOOLS_IDX;
            if (equippedItem[equipIdx] < 0) {
                for (int i = EQUIPMENT_TOOL_1; i <= EQUIPMENT_TOOL_10; i++) {
                    if (equippedItem[i] > -1) {
                        selTool = i - TOOLS_IDX;
                        break;
                    }
                }
            }

            // Both change values fall at ten per unit of frameTime and clamp at 0, so after
            // NextTool or PrevTool sets 1 the change lasts 0.1 of frameTime.
            if (loadoutChangeFrame > 0) {
                loadoutChangeFrame -= frameTime * 10;
                if (loadoutChangeFrame < 0) {
                    loadoutChangeFrame = 0;
                }
            }
            if(toolChangeFrame > 0) {
                toolChangeFrame -= frameTime * 10;
                if(toolChangeFrame < 0) {
                    toolChangeFrame = 0;
                }
            }
            // Rises while the key is held and falls when released, clamped to 0..1; for example a
            // frameTime of 0.05 moves it by 0.5 per frame.
            if (character.keys.keyBlock) {
                if(blockKeyFrame < 1) {
                    blockKeyFrame += frameTime * 10;
                    if (blockKeyFrame > 1) {
                        blockKeyFrame = 1;
                    }
                }
            } else {
                if (blockKeyFrame > 0) {
                    blockKeyFrame -= frameTime * 10;
                    if (blockKeyFrame < 0) {
                        blockKeyFrame = 0;
                    }
                }
            }
            if (character.keys.keyRanged) {
                if (rangeKeyFrame < 1) {
                    rangeKeyFrame += frameTime * 10;
                    if (rangeKeyFrame > 1) {
                        rangeKeyFrame = 1;
                    }
                }
            } else {
                if (rangeKeyFrame > 0) {
                    rangeKeyFrame -= frameTime * 10;
                    if (rangeKeyFrame < 0) {
                        rangeKeyFrame = 0;
                    }
                }
            }
            // Clearing the field makes GetStepSndIdx pick a new sound from the current weight
            // class on its next call; the same field on the character's monster definition is
            // cleared too, which requires character.monsterIdx to be a valid catalog index here.
            if (equipChanged) {
                stepSndIdx = -1;
                Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                mDef.gameMonster.stepSndIdx = -1;
                equipChanged = false;
            }
        }

        /// <summary>
        /// Moves to the next occupied tool and starts the change animation; returns false and
        /// leaves everything unchanged when no other tool is equipped.
        /// </summary>
        public bool NextTool()
        {
            int newTool = GetNextToolSlotIdx(selTool, 1);
            if(newTool > -1) {
                selTool = newTool;
                toolChangeDir = 1;
                toolChangeFrame = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Backward counterpart of NextTool; sets toolChangeDir to -1.
        /// </summary>
        public bool PrevTool()
        {
            int newTool = GetPrevToolSlotIdx(selTool, 1);
            if(newTool > -1) {
                selTool = newTool;
                toolChangeDir = -1;
                toolChangeFrame = 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flips between 0 and 1 and then clears weapon buffs and runic charge state for the newly
        /// active weapon.
        /// </summary>
        internal void ToggleWeaponSlot(Character c)
        {
            currentWeaponSlot = 1 - currentWeaponSlot;
            // reset buffs and cooldowns
            ResetWeaponBuffsAndCooldowns(c);
        }

        /// <summary>
        /// Zeroes buffs 5, 7 and 24 to 28; the last five are indexed through slot constants whose
        /// values are 24 to 28, the same five CanApplyTarBuff checks. Then, for the active weapon,
        /// it resets the character's charge state and calls GetRunicAttackCost once per valid magic
        /// index. Any exception in the second block is swallowed, so a bad loot index leaves the
        /// buffs cleared but charge state untouched.
        /// </summary>
        internal void ResetWeaponBuffsAndCooldowns(Character c)
        {
            c.buffs.buff[7].duration = 0;
            c.buffs.buff[5].duration = 0;
            c.buffs.buff[EQUIPMENT_ARTIFACT_3].duration = 0;
            c.buffs.buff[EQUIPMENT_GESTURE_1].duration = 0;
            c.buffs.buff[EQUIPMENT_GESTURE_2].duration = 0;
            c.buffs.buff[EQUIPMENT_GESTURE_3].duration = 0;
            c.buffs.buff[EQUIPMENT_GESTURE_4].duration = 0;

            try {
                PlayerItem pItem = p.equipment.GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx());
                if (pItem != null) {
                    LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                    if (lDef.magicIdx != null) {
                        for (int i = 0; i < TOTAL_RUNIC_ABILITIES; i++) {
                            int magicIdx = lDef.magicIdx[i];
                            if (magicIdx > -1) {
                                // Both fields are set on every pass with a valid index, so after
                                // the loop chargeIdx is 0 and chargeLootIdx holds magicIdx[0],
                                // whichever abilities are present.
                                c.chargeIdx = 0;
                                c.chargeLootIdx = lDef.magicIdx[0];
                                bool rageCost = false;
                                bool mpCost = false;
                                float cooldown = 0;
                                GetRunicAttackCost(lDef, magicIdx, i, ref rageCost, ref mpCost, ref cooldown);
                            }
                        }
                    }
                }
            } catch { }
        }

        /// <summary>
        /// True when the weight of equipped armor exceeds carry capacity, i.e. a weight class above
        /// 1.0; exactly equal is not overburdened.
        /// </summary>
        internal bool GetOverburdened()
        {
            if(GetWeightClass() > 1.0f) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ratio of armor weight in slots 0 to 3 to carry capacity; 30 weight with capacity 60
        /// gives 0.5. A capacity of zero yields infinity, or NaN with zero weight, under float
        /// division rather than an exception.
        /// </summary>
        internal float GetWeightClass()
        {
            float gearWeight = GetEquippedWeight();
            float cap = p.stats.GetCarryCapacity();
            return gearWeight / cap;
        }

        /// <summary>
        /// Reads the active weapon straight from equippedItem, so a preview does not change it, and
        /// returns a base stamina cost by weapon subtype, for example 18 for subtype 4. Subtypes
        /// not listed and an empty slot both give 6.
        /// </summary>
        internal float GetEquipmentStamina()
        {
            if(equippedItem[GetWeaponSlotIdx()] > -1) {
                PlayerItem pItem = invItem[equippedItem[GetWeaponSlotIdx()]];
                switch (LootCatalog.lootDef[pItem.lootIdx].subType) {
                    case 11:
                        return 10;
                    case 0:
                    case 17:
                    case 19:
                        return 10;
                    case 1:
                        return 6;
                    case 4:
                        return 18;
                    case 2:
                    case 20:
                        return 8;
                    case 3:
                        return 12;
                    case 6:
                    case 14:
                    case 22:
                        return 16;
                    case 10:
                        return 9;
                    case 8:
                    case 15:
                    case 18:
                        return 15;
                    case 13:
                    case 16:
                        return 13;
                    case 5:
                        return 14;
                    case 9:
                        return 9;
                    case 7:
                        return 9;
                }
            }
            // hands
            return 6;
        }

        /// <summary>
        /// Ranged counterpart keyed by the ranged item's subtype; subtype 5 gives 16, and unlisted
        /// subtypes or an empty ranged slot give 5.
        /// </summary>
        internal float GetRangedStamina()
        {
            if (equippedItem[EQUIPMENT_RANGED] > -1) {
                PlayerItem pItem = invItem[equippedItem[EQUIPMENT_RANGED]];
                switch (LootCatalog.lootDef[pItem.lootIdx].subType) {
                    case 0:
                        return 10;
                    case 1:
                        return 6;
                    case 2:
                        return 6;
                    case 3:
                        return 8;
                    case 4:
                        return 12;
                    case 5:
                        return 16;
                    case 6:
                        return 10;
                    case 7:
                        return 5;
                    case 8:
                        return 8;
                }
            }
            // hands
            return 5;
        }

        /// <summary>
        /// In an active colosseum the colosseum's replenish amount replaces the item's own base
        /// when one exists for this definition; otherwise the base is lootField[1] as an integer.
        /// </summary>
        internal int GetConsumeableBase(PlayerItem item)
        {
            LootDef lDef = LootCatalog.lootDef[item.lootIdx];
            int maxDefault;
            if (ColosseumMgr.IsActive && ColosseumMgr.GetReplenishAmount(lDef, out maxDefault)) {
                return maxDefault;
            }
            int def = lDef.lootField[1].iData;
            return def;
        }

        /// <summary>
        /// With the colosseum override absent and lootField[0] set, the max is the base plus the
        /// scaled upgrade times lootField[5]: base 3, upgrade 4 with a cap of 3 and step 2 gives 3
        /// + 3 × 2 = 9. Without lootField[0] the fixed value in lootField[38] is used.
        /// </summary>
        internal int GetConsumableMax(PlayerItem item)
        {
            LootDef lDef = LootCatalog.lootDef[item.lootIdx];
            int maxDefault;
            if (ColosseumMgr.IsActive && ColosseumMgr.GetReplenishAmount(lDef, out maxDefault)) {
                return maxDefault;
            }
            if (lDef.lootField[0].bData) {
                int def = lDef.lootField[1].iData;
                int baseRate = lDef.lootField[4].iData;
                return def + (GetScaledUpgrade(item.upgrade) * lDef.lootField[5].iData); 
            }
            return lDef.lootField[38].iData;
        }

        internal int CanReplenishConsumables()
        {
            // 2 means can continue next round, 1 means no because either it
            // is a main consumable and it is in inventory, or we haven't got
            // a consumable to replenish with. 0 means yes can continue now.
            int returnVal = 1;
            for (int i = 0; i < invItem.Count; i++) {
                LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                // Only carried consumables with a max enabled are considered; stockpiled copies
                // are sources, not targets.
                if (lDef.type == 3 && 
                    !invItem[i].stockPiled && 
                    lDef.lootField[0].bData) { // enableMax
                    // Flag 56 marks a consumable as refillable from a replacement item. The first
                    // short one whose replacement is carried returns 0 at once; any short one
                    // without it turns the answer into 2 while the scan goes on.
                    if (lDef.HasFlag(56)) {
                        int baseAmt = invItem[i].count;
                        int def = GetConsumeableBase(invItem[i]);
                        int max = GetConsumableMax(invItem[i]);
                        int buyAmt = max - baseAmt;
                        if (buyAmt > 0) {
                            // The replacement is found by the name in lootField[2] among carried
                            // entries with a positive count.
                            int idx = GetItemInActiveInventoryIdx(lDef.lootField[2].strData); //replCons
                            if (idx > -1) {
                                return 0;
                            } else {
                                // couldn't find it, but we might find it later. we'll say 
                                // yes we can come back.
                                returnVal = 2;
                            }
                        }
                    }
                }
            }
            return returnVal;
        }

        /// <summary>
        /// For each short refillable consumable whose replacement is carried, appends five numbers:
        /// replacement loot index, amount, replacement count, consumable loot index and amount
        /// again, so readers take the list in groups of five. Counts are not changed here.
        /// </summary>
        internal void PopulateReplenishConsumableList(List<int> numbers)
        {
            for (int i = 0; i < invItem.Count; i++) {
                LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                if (lDef.type == 3 && 
                    !invItem[i].stockPiled &&
                    lDef.lootField[0].bData &&
                    lDef.HasFlag(56)) {
                    int baseAmt = invItem[i].count;
                    int def = GetConsumeableBase(invItem[i]);
                    int max = GetConsumableMax(invItem[i]);
                    int buyAmt = max - baseAmt;
                    if (buyAmt > 0) {
                        int idx = GetItemInActiveInventoryIdx(lDef.lootField[2].strData); //replCons
                        if (idx > -1) {
                            // The amount is the shortfall capped by the replacement's count: max 5
                            // with 2 carried and a replacement stack of 2 gives 2, not 3.
                            if(buyAmt > invItem[idx].count) {
                                buyAmt = invItem[idx].count;
                            }
                            numbers.Add(invItem[idx].lootIdx);
                            numbers.Add(buyAmt);
                            numbers.Add(invItem[idx].count);
                            numbers.Add(invItem[i].lootIdx);
                            numbers.Add(buyAmt);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counterpart for consumables whose replacement is not carried: each adds one Resupply
        /// holding the replacement's catalog index, the full shortfall, 0, the consumable's loot
        /// index and the shortfall again.
        /// </summary>
        internal void PopulateReplenishConsumableFailList(List<player.menu.levels.LevelReplenish.Resupply> resupply)
        {
            for (int i = 0; i < invItem.Count; i++) {
                LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                if (lDef.type == 3 && 
                    !invItem[i].stockPiled &&
                    lDef.lootField[0].bData &&
                    lDef.HasFlag(56)) {
                    int baseAmt = invItem[i].count;
                    int def = GetConsumeableBase(invItem[i]);
                    int max = GetConsumableMax(invItem[i]);
                    int buyAmt = max - baseAmt;
                    if (buyAmt > 0) {
                        int idx = GetItemInActiveInventoryIdx(lDef.lootField[2].strData); //replCons
                        if (idx < 0) {
                            // The replacement is looked up by name in the whole catalog, and only
                            // an index above 0 produces an entry.
                            int replCons = LootCatalog.GetLootIdx(lDef.lootField[2].strData);
                            if (replCons > 0) {
                                resupply.Add(new player.menu.levels.LevelReplenish.Resupply(replCons, buyAmt, 0, invItem[i].lootIdx, buyAmt));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For every stockpiled entry with a count, tops up carried entries of the same loot to the
        /// material max in lootField[2], drawing from the pile and reporting each transfer to
        /// p.pickups. Max 10, carried 7 and pile 5 move 3, leaving the pile at 2; a pile smaller
        /// than the shortfall is emptied into the carried entry.
        /// </summary>
        internal void ReplenishMaterials()
        {
            for (int i = 0; i < invItem.Count; i++) {
                // search for stockpile idx with count
                PlayerItem pilePItem = invItem[i];
                if (pilePItem.stockPiled && pilePItem.count > 0) {
                    LootDef pileLDef = LootCatalog.lootDef[pilePItem.lootIdx];
                    for (int j = 0; j < invItem.Count; j++) {
                        // search for material with matching item count
                        PlayerItem matPItem = invItem[j];
                        if (!matPItem.stockPiled && matPItem.lootIdx == pilePItem.lootIdx) {
                            // Both entries share lootIdx, so the pile's definition serves for the
                            // carried entry too.
                            LootDef matLDef = pileLDef;
                            if (matLDef.type == 4) {
                                int maxIn = matLDef.lootField[2].iData; //maxCount
                                // Only type-4 loot with a positive max is moved; a max of 0 or
                                // less leaves both entries as they are.
                                if (maxIn > 0) {
                                    int amtReq = maxIn - matPItem.count;
                                    if (amtReq > 0) {
                                        if (amtReq <= pilePItem.count) {
                                            p.pickups.AddItem(pilePItem.lootIdx, amtReq);
                                            pilePItem.count = pilePItem.count - amtReq;
                                            matPItem.count += amtReq;
                                        } else {
                                            p.pickups.AddItem(pilePItem.lootIdx, pilePItem.count);
                                            matPItem.count = matPItem.count + pilePItem.count;
                                            pilePItem.count = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Materials are topped up first, then consumables with stockpile use enabled, so both
        /// passes see the stockpile counts left by the one before.
        /// </summary>
        internal void ReplenishMaterialsAndConsumables()
        {
            ReplenishMaterials();
            ReplenishConsumables(true);
        }

        /// <summary>
        /// Runs four passes over invItem: refill carried consumables from replacement items, top up
        /// carried consumables from stockpiled copies of the same loot, optionally raise
        /// fill-on-refresh items to base, and finally record when enough replenishable types were
        /// seen. Returns at once while the intro is active.
        /// </summary>
        internal void ReplenishConsumables(bool useStockpile)
        {
            if (gamestate.IntroManager.active) {
                return;
            }
            // Counts carried max-enabled consumables; when an entry is refilled and revisited, the
            // decrement cancels the extra increment, so each entry counts once.
            int foundReplIdx = 0;
            for (int i = 0; i < invItem.Count; i++) {
                if (!invItem[i].stockPiled) {
                    LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                    if (lDef.type == 3 && lDef.lootField[0].bData) { // enableMax
                        foundReplIdx++;
                        // Without useStockpile only flag-56 consumables refill, once each from
                        // carried stock; with it every max-enabled consumable gets two tries,
                        // first from the stockpile and then from carried stock.
                        if (lDef.HasFlag(56) || useStockpile) {
                            int max = 1;
                            if (useStockpile) {
                                max = 2;
                            }
                            bool replenish = false;
                            for (int j = 0; j < max; j++) {
                                int baseAmt = invItem[i].count;
                                // Inside this branch lDef.type is 3, so the target is
                                // GetConsumableMax for the item.
                                int def = lDef.type == 3 ? 
                                    GetConsumableMax(invItem[i]) : 
                                    lDef.lootField[2].iData; //baseCount

                                int idx = -1;
                                // Without useStockpile the replacement must be carried; with it a
                                // target of 0 or less leaves idx at -1 so nothing is drawn.
                                if (!useStockpile) {
                                    idx = GetItemInActiveInventoryIdx(lDef.lootField[2].strData); //replCons
                                } else {
                                    if (def > 0) {
                                        // trying from stockpile
                                        if (j == 0) {
                                            idx = GetItemInStockpileIdx(lDef.lootField[2].strData);
                                        } else {
                                            // then trying from active inventory
                                            idx = GetItemInActiveInventoryIdx(lDef.lootField[2].strData);
                                        }
                                    }
                                }
                                // With target 5, count 2 and a source holding 10, amtReq is 3: the
                                // consumable rises to 5 and the source drops by 3. A source
                                // holding only 1 gives its whole count instead.
                                int amtReq = def - baseAmt;
                                if (idx > -1 && amtReq > 0) {
                                    if (invItem[idx].count >= amtReq) {
                                        invItem[i].count += amtReq;
                                        p.pickups.AddItem(invItem[i].lootIdx, amtReq, invItem[idx].lootIdx, invItem[idx].stockPiled);
                                        // RemoveItem lowers the source count and leaves the entry
                                        // in place, so idx and the other indices stay valid for
                                        // the rest of the scan.
                                        RemoveItem(idx, amtReq);
                                        replenish = true;
                                    } else {
                                        if (invItem[idx].count > 0) {
                                            invItem[i].count += invItem[idx].count;
                                            p.pickups.AddItem(invItem[i].lootIdx, invItem[idx].count, invItem[idx].lootIdx, invItem[idx].stockPiled);
                                            RemoveItem(idx, invItem[idx].count);
                                            replenish = true;
                                        }
                                    }
                                }
                                // A count above the target gives the excess back: target 3 with
                                // count 5 removes 2 from the consumable and adds 2 of the
                                // replacement item by name through p.AddItem. This runs whether or
                                // not a source was found.
                                if (amtReq < 0) {
                                    int reverseAmt = amtReq * -1;
                                    RemoveItem(i, reverseAmt);
                                    p.AddItem(lDef.lootField[2].strData, reverseAmt);
                                }
                            }
                            // A refill revisits the same entry, because i-- is followed by the
                            // loop's i++. The revisits end once a pass moves nothing, which
                            // happens when the target is reached or the source runs out, since
                            // empty sources are never returned by the index lookups.
                            if (replenish) {
                                // check this item again after replenishing
                                i--;
                                foundReplIdx--;
                            }
                        }
                    }
                }
            }
            // Second pass: tops carried consumables up to lootField[38] from stockpiled copies of
            // the same loot, with the same arithmetic as ReplenishMaterials; a max of 0 or less
            // moves nothing because amtReq is then not positive.
            for (int i = 0; i < invItem.Count; i++) {
                // search for stockpile idx with count
                PlayerItem pilePItem = invItem[i];
                if (pilePItem.stockPiled && pilePItem.count > 0) {
                    LootDef pileLDef = LootCatalog.lootDef[pilePItem.lootIdx];
                    for (int j = 0; j < invItem.Count; j++) {
                        // search for consumable with matching item count
                        PlayerItem matPItem = invItem[j];
                        if (!matPItem.stockPiled && matPItem.lootIdx == pilePItem.lootIdx) {
                            LootDef matLDef = pileLDef;
                            if (matLDef.type == 3) {
                                int maxIn = matLDef.lootField[38].iData; //replMax
                                int amtReq = maxIn - matPItem.count;
                                if (amtReq > 0) {
                                    if (amtReq <= pilePItem.count) {
                                        p.pickups.AddItem(pilePItem.lootIdx, amtReq);
                                        pilePItem.count = pilePItem.count - amtReq;
                                        matPItem.count += amtReq;
                                    } else {
                                        p.pickups.AddItem(pilePItem.lootIdx, pilePItem.count);
                                        matPItem.count = matPItem.count + pilePItem.count;
                                        pilePItem.count = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only with useStockpile: a consumable with lootField[39] set and a count below its
            // base is raised to base without drawing on any source; base 3 and count 1 adds 2 and
            // reports it to p.pickups.
            if(useStockpile) {
                for(int i = 0; i < invItem.Count; i++) {
                    if(!invItem[i].stockPiled) {
                        LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                        if (lDef.type == 3 && lDef.lootField[0].bData) { // enableMax
                            if (lDef.lootField[39].bData) { // fillOnRefresh
                                int def = GetConsumeableBase(invItem[i]);
                                if (invItem[i].count < def) {
                                    int add = def - invItem[i].count;
                                    p.pickups.AddItem(invItem[i].lootIdx, add);
                                    invItem[i].count += add;
                                }
                            }
                        }

                    }
                }
            }

            // The flag is set once the number of carried max-enabled consumables reaches the
            // catalog's count of replenish types; several entries of one type each add to the
            // count.
            if (foundReplIdx >= LootCatalog.totalReplenishTypes) {
                p.flags.SetFlag("crft_all_rplnsh_fnd", true, false);
            }
        }

        /// <summary>
        /// Subtracts the amount and clamps the count at 0 but keeps the entry, so indices held in
        /// equippedItem and by callers mid-scan stay valid.
        /// </summary>
        internal void RemoveItem(int idx, int count)
        {
            invItem[idx].count -= count;
            if(invItem[idx].count <= 0) {
                invItem[idx].count = 0;
                LootDef lDef = LootCatalog.lootDef[invItem[idx].lootIdx];
                int type = lDef.type;
                switch(type) {
                    case 3:
                        // consumable
                        bool enableMax = lDef.lootField[0].bData;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the position of an item in the users inventory
        /// </summary>
        internal int GetItemIdx(string item, bool includeZeroCount = false)
        {
            // Returns the first entry whose catalog name matches, carried or stockpiled; entries
            // with a zero count are skipped unless includeZeroCount is set.
            for(int i = 0; i < invItem.Count; i++) {
                if ((includeZeroCount || invItem[i].count > 0) && LootCatalog.lootDef[invItem[i].lootIdx].name == item) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// First carried entry with a positive count whose name matches; the replenish code uses it
        /// to find a source among carried items.
        /// </summary>
        internal int GetItemInActiveInventoryIdx(string item)
        {
            for (int i = 0; i < invItem.Count; i++) {
                if (!invItem[i].stockPiled && invItem[i].count > 0 && LootCatalog.lootDef[invItem[i].lootIdx].name == item) {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// First stockpiled entry with a positive count whose name matches; ReplenishConsumables
        /// tries this before carried stock.
        /// </summary>
        internal int GetItemInStockpileIdx(string item)
        {
            for (int i = 0; i < invItem.Count; i++) {
                if (invItem[i].stockPiled && invItem[i].count > 0 && LootCatalog.lootDef[invItem[i].lootIdx].name == item) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Lookup by catalog index instead of by name, with the same zero-count rule as the name
        /// overload.
        /// </summary>
        internal int GetItemIdx(int item, bool includeZeroCount = false)
        {
            for (int i = 0; i < invItem.Count; i++) {
                if (invItem[i].lootIdx == item) {
                    if (includeZeroCount || invItem[i].count > 0) {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the count of the first matching entry, not a total, so a zero-count match ahead
        /// of a full stack returns 0. With carried set, stockpiled entries are passed over.
        /// </summary>
        internal int GetItemCount(string item, bool carried = false)
        {
            for (int i = 0; i < invItem.Count; i++) {
                if (LootCatalog.lootDef[invItem[i].lootIdx].name == item) {
                    if((carried && !invItem[i].stockPiled) || !carried) {
                        return invItem[i].count;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike the name overload, this sums every entry with the given loot index, carried and
        /// stockpiled alike.
        /// </summary>
        internal int GetItemCount(int lootIdx)
        {
            int amt = 0;
            for (int i = 0; i < invItem.Count; i++) {
                if (invItem[i].lootIdx == lootIdx && invItem[i].count > 0) {
                    amt += invItem[i].count;
                }
            }
            return amt;
        }

        /// <summary>
        /// Uses the inventory index in the selected tool slot; an empty slot passes -1, which the
        /// overload treats as nothing to use.
        /// </summary>
        internal void UseItem(Character character, bool autoAccept = false, bool airborne = false)
        {
            int itemIdx = p.equipment.equippedItem[p.equipment.selTool + TOOLS_IDX];
            UseItem(character, itemIdx, autoAccept, airborne);
        }

        /// <summary>
        /// Chooses from the item's flags which animation or menu to start. It returns true only
        /// when a choice menu was opened by flag 9, flag 54 or the lobby and aid group; flag 76
        /// opens its warning menu without setting used.
        /// </summary>
        internal bool UseItem(Character character, int itemIdx, bool autoAccept = false, bool airborne = false)
        {
            bool used = false;
            // The choice menu is fetched by screen number 11, the value of EQUIPMENT_TOOL_2, and
            // its revive fields are cleared before any branch can set them.
            player.menu.levels.LevelChoice levelChoice = (player.menu.levels.LevelChoice)p.menu.GetLevelByScreen(EQUIPMENT_TOOL_2);
            levelChoice.reviveIdx = -1; // make sure it's clear
            levelChoice.reviveChoice = -1; // make sure it's clear
            // A use counts as confirmed when the item key is down, autoAccept is set, or the
            // queued key equals 12, the value of EQUIPMENT_TOOL_3. Most flag branches return early
            // without confirmation, but flags 3 and 76 run regardless.
            bool keyUse = character.keys.keyItem || autoAccept || character.keys.queuedKey == EQUIPMENT_TOOL_3;
            // In the air only flag 3 does anything, with the airborne throw animation; the ammo
            // and tar checks are skipped and the result is always false.
            if (airborne) {
                if (itemIdx > -1 && itemIdx < p.equipment.invItem.Count) {
                    useItemIdx = itemIdx;
                    PlayerItem item = p.equipment.invItem[itemIdx];
                    LootDef lDef = LootCatalog.lootDef[item.lootIdx];
                    if (item.count > 0 && p.equipment.GetRequirementsFulfilled(lDef)) {
                        for (int i = 0; i < lDef.flags.Count; i++) {
                            int flag = lDef.flags[i];
                            switch (flag) {
                                case 3:
                                    character.anim.SetAnim("fthrowin", false, true);
                                    character.update.aimRotation = 0;
                                    character.update.goalAimRotation = 0;
                                    character.draw.aimRot = 0;
                                    character.draw.consumableIdx = lDef.altImg;
                                    break;
                            }
                        }
                    }
                }
                return used;
            }

            if (itemIdx > -1 && itemIdx < p.equipment.invItem.Count) {
                useItemIdx = itemIdx;
                PlayerItem item = p.equipment.invItem[itemIdx];
                LootDef lDef = LootCatalog.lootDef[item.lootIdx];
                if (lDef.type == 3) {
                    // Only the local player's character is checked: the equipped ammunition stack
                    // must hold at least lootField[41], so a cost of 3 with 2 ammo refuses the
                    // use. Other characters always pass, and no ammo is taken here.
                    bool lootField100 = lDef.lootField[40].bData; //requireAmmo
                    if (lootField100) {
                        int fnCost = lDef.lootField[41].iData; //requireAmmoCost
                        bool enoughAmmo = true;
                        if (character.IsLocalPlayer()) {
                            enoughAmmo = false;
                            if (p.equipment.equippedItem[EQUIPMENT_AMMUNITION] > -1) {
                                PlayerItem ammoItem = p.equipment.invItem[p.equipment.equippedItem[EQUIPMENT_AMMUNITION]];
                                if (ammoItem.count >= fnCost) {
                                    enoughAmmo = true;
                                }
                            }
                        }
                        if (!enoughAmmo) {
                            return used;
                        }
                    }
                    // Items with flag 64 are refused while CanApplyTarBuff says no.
                    if (lDef.HasFlag(64) && !p.equipment.CanApplyTarBuff()) {
                        return used;
                    }
                }
                if (item.count > 0 && p.equipment.GetRequirementsFulfilled(lDef)) {
                    // When still true after the flag loop, the item's alt image is shown on the
                    // character; the menu, warp, mail and some consumable branches clear it.
                    bool desEffect = true;
                    // Every flag of the item is visited in order, so an item listing several
                    // handled flags runs several branches, and an early return in any of them ends
                    // the whole call.
                    for (int i = 0; i < lDef.flags.Count; i++) {
                        int flag = lDef.flags[i];
                        switch (flag) {
                            case 9:
                                if (keyUse) {
                                    // A choice is offered only in mission states 2 and 3; mission
                                    // type 0 or no active mission gets one message, other types
                                    // another. Outside those states nothing opens but desEffect is
                                    // still cleared.
                                    int missionState = gamestate.GameSessionMgr.gameSession.missionState;
                                    if (missionState == 2 || missionState == 3) {
                                        int missionType = -1;
                                        if(gamestate.GameSessionMgr.gameSession.activeMission > -1) {
                                            missionType = Chronicler.missions.MissionCatalog.mission[gamestate.GameSessionMgr.gameSession.activeMission].GetMissionType();
                                        }
                                        if (missionType == 0 || missionType == -1) {
                                            levelChoice.SetChoice(0, Chronicler.dialog.DialogMgr.GetLocStr(924),
                                                Chronicler.dialog.DialogMgr.GetLocStr(1070), 
                                                Chronicler.dialog.DialogMgr.GetLocStr(479), autoAccept);
                                        } else {
                                            levelChoice.SetChoice(0, Chronicler.dialog.DialogMgr.GetLocStr(332),
                                                Chronicler.dialog.DialogMgr.GetLocStr(1070),
                                                Chronicler.dialog.DialogMgr.GetLocStr(479), autoAccept);
                                        }
                                        levelChoice.consumableIdx = lDef.altImg;
                                        levelChoice.Activate();
                                        used = true;
                                    }
                                    desEffect = false;
                                } else {
                                    return used;
                                }
                                break;
                            case 2:
                                if (keyUse) {
                                    character.anim.SetAnim("potion", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 76:
                                // Counts player flags that begin with '>' followed by the current
                                // mission's name, only for a general mission outside the first
                                // area with no intro, invaders, allies or co-op; with none found
                                // the character shrugs.
                                int warnings = 0;
                                // only during a mission outside the first area, without invaders, allies or co-op
                                if (gamestate.GameSessionMgr.gameSession.activeMission > -1 && gamestate.GameSessionMgr.gameSession.currentArea != 0 &&
                                    !gamestate.IntroManager.active && !NetworkMgr.Instance.HasInvaders() && !NetworkMgr.Instance.HasDawnlightAlly()
                                    && !PlayerMgr.IsLocalOrRemoteCoopMode()) {
                                    Chronicler.missions.Mission curMission = Chronicler.missions.MissionCatalog.mission[gamestate.GameSessionMgr.gameSession.activeMission];
                                    if (curMission.GetMissionType() == 0) {  // General Mission only
                                        string curMissionFlag = ">" + curMission.name;
                                        for (int z = 0; z < p.flags.flags.Count; z++) {
                                            if (p.flags.flags[z].StartsWith(curMissionFlag)) {
                                                ++warnings;
                                            }
                                        }
                                    }

                                }
                                if (warnings > 0) {
                                    var warpChoice = (player.menu.levels.LevelChoice)p.menu.GetLevelByScreen(EQUIPMENT_TOOL_2);
                                    // Picks between two strings by the warning count and replaces
                                    // '*' with the count wrapped in [E] and [e] markers; the menu
                                    // is fetched by the same screen number as levelChoice.
                                    warpChoice.SetChoice(EQUIPMENT_TOOL_2, 
                                        warnings > 1 ? Chronicler.dialog.LocStrings.GetLocStr(916).Replace("*", "[E]" + warnings.ToString() + "[e]") : 
                                            Chronicler.dialog.LocStrings.GetLocStr(917).Replace("*", "[E]" + warnings.ToString() + "[e]"),
                                        Chronicler.dialog.LocStrings.GetLocStr(1121),
                                        Chronicler.dialog.LocStrings.GetLocStr(834), false);
                                    warpChoice.Activate();
                                    warpChoice.consumableIdx = lDef.altImg;
                                } else {
                                    // failure
                                    character.anim.SetAnim("shrug", false, true);
                                }
                                desEffect = false;
                                break;
                            case 55:
                                if (keyUse) {
                                    character.anim.SetAnim("dropgift", false, true);
                                } else {
                                    return used;
                                }
                                desEffect = false;
                                break;
                            case 54:
                                if (keyUse) {
                                    character.anim.SetAnim("writepost", false, true);
                                } else {
                                    return used;
                                }
                                desEffect = false;
                                p.menu.GetLevelByScreen(57).Activate();
                                used = true;
                                break;
                            case 47:
                                if (keyUse) {
                                    character.anim.SetAnim("silver", false, true);
                                } else {
                                    return used;
                                }
                                desEffect = false;
                                break;
                            case 26:
                            case 27:
                            case 28:
                            case 29:
                            case 32:
                            case 57:
                            case 88:
                            case 89:
                                if (keyUse) {
                                    // Each flag maps to a choice id and a message string, and able
                                    // comes from the matching network check; every outer case is
                                    // covered by the inner switch, so the defaults are always
                                    // overwritten.
                                    int choice = 4;
                                    int gst = 883;
                                    bool able = false;
                                    switch (lDef.flags[i]) {
                                        case 88:
                                            choice = 17;
                                            gst = 1145;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.Sheriff, "", true);
                                            break;
                                        case 89:
                                            choice = 16;
                                            gst = 1146;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.Oathbound, "", true);
                                            break;
                                        case 26:
                                            choice = 4;
                                            gst = 883;
                                            able = NetworkMgr.Instance.CanRequestAid();
                                            break;
                                        case 27:
                                            choice = 5;
                                            gst = 885;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.Dawnlight, "", true);
                                            break;
                                        case 29:
                                            choice = 7;
                                            gst = 878;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.ChaosEater, "", true);
                                            break;
                                        case 28:
                                            choice = 6;
                                            gst = 890;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.Shroud, "", true);
                                            break;
                                        case 32:
                                            choice = 8;
                                            gst = 876;
                                            able = NetworkMgr.Instance.CanFindLobby(PlayerFactions.BlueHeart, "", true);
                                            break;
                                        case 57:
                                            choice = 12;
                                            gst = 884;
                                            able = NetworkMgr.Instance.CanRequestInvasion();
                                            break;
                                    }
                                    
                                    // When able, the menu opens with the mapped choice; otherwise
                                    // the character shrugs unless the hazeburnt revive path below
                                    // applies.
                                    if (able) {
                                        levelChoice.SetChoice(choice,
                                                            Chronicler.dialog.DialogMgr.GetLocStr(gst),
                                                            Chronicler.dialog.DialogMgr.GetLocStr(1121),
                                                            Chronicler.dialog.DialogMgr.GetLocStr(834), autoAccept);
                                        levelChoice.consumableIdx = lDef.altImg;
                                        levelChoice.Activate();
                                        used = true;
                                    } else if(p.stats.hazeburnt && lDef.flags[i] == 26) {
                                        // Hazeburnt but can't request aid, see if we can revive instead
                                        if(p.equipment.GetItemCount("revive_shard") > 0) {
                                            // The shard's index is its first entry with a positive
                                            // count, matching the count check above. The choice
                                            // becomes 10, the value of EQUIPMENT_TOOL_1, and the
                                            // original choice and shard index ride along in the
                                            // revive fields cleared earlier.
                                            int reviveIdx = p.equipment.GetItemIdx("revive_shard");
                                            // do normal pop up but include revive info
                                            levelChoice.SetChoice(EQUIPMENT_TOOL_1,
                                                            Chronicler.dialog.DialogMgr.GetLocStr(828),
                                                            Chronicler.dialog.DialogMgr.GetLocStr(1121),
                                                            Chronicler.dialog.DialogMgr.GetLocStr(834), autoAccept);
                                            levelChoice.reviveChoice = choice;
                                            levelChoice.reviveIdx = reviveIdx;
                                            levelChoice.consumableIdx = lDef.altImg;
                                            levelChoice.Activate();
                                            used = true;
                                        } else {
                                         p.GetCharacter().anim.SetAnim("shrug", false, true);
                                        }
                                    } else { 
                                        p.GetCharacter().anim.SetAnim("shrug", false, true);
                                    }
                                    desEffect = false;
                                } else {
                                    return used;
                                }
                                break;
                            case 30:
                                if (keyUse) {
                                    character.anim.SetAnim("candle", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 4:
                                if (keyUse) {
                                    character.anim.SetAnim("incense", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 35:
                                if (keyUse) {
                                    character.anim.SetAnim("censer", false, true);
                                    desEffect = false;
                                } else {
                                    return used;
                                }
                                break;
                            case 36:
                                if (keyUse) {
                                    character.anim.SetAnim("snuffer", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 31:
                                if (keyUse) {
                                    character.anim.SetAnim("page", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 65:
                                if (keyUse) {
                                    character.anim.SetAnim("burner", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 63:
                                if (keyUse) {
                                    // With flag 78, an ammunition stack already at its
                                    // GetConsumableMax makes the character shrug and ends the call
                                    // without using anything.
                                    if (lDef.flags.Contains(78)) {
                                        PlayerEquipment pEq = p.equipment;
                                        if (p.equipment.equippedItem[EQUIPMENT_AMMUNITION] > -1) {
                                            PlayerItem ammoItem = pEq.invItem[p.equipment.equippedItem[EQUIPMENT_AMMUNITION]];
                                            int maxConsumable = pEq.GetConsumableMax(ammoItem);
                                            if (ammoItem.count >= maxConsumable) {
                                                character.anim.SetAnim("shrug", false, true);
                                                return used;
                                            }
                                        }
                                    }
                                    character.anim.SetAnim("rageblade", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 64:
                                if (keyUse) {
                                    p.equipment.anim.SetBuffAnim(character);
                                    desEffect = false;
                                } else {
                                    return used;
                                }
                                break;
                            case 79:
                                if (keyUse) {
                                    character.anim.SetAnim("breath", false, true);
                                } else {
                                    return used;
                                }
                                break;
                            case 22:
                                if (keyUse) {
                                    bool edible = true;
                                    // Flag 24 makes the item edible only while hazeburnt; flag 86
                                    // only in co-op, in area 0, outside the intro and outside pvp.
                                    // A refused item shrugs and shows no effect.
                                    if (lDef.HasFlag(24)) {
                                        // can't eat unless you're hazeburnt
                                        if (!p.stats.hazeburnt) {
                                            edible = false;
                                            desEffect = false;
                                        }
                                    } else if (lDef.HasFlag(86)) {
                                        edible = false;
                                        // These are the same co-op conditions
                                        // GetRequirementsFulfilled applies to flag 86 outside the
                                        // store view.
                                        if (PlayerMgr.IsLocalOrRemoteCoopMode() && !gamestate.IntroManager.active && 
                                            gamestate.GameSessionMgr.gameSession.currentArea == 0 && !gamestate.GameSessionMgr.gameSession.pvpMode) {
                                            edible = true;
                                        }
                                        if(!edible) {
                                            desEffect = false;
                                        }
                                    }
                                    if (edible) {
                                        character.anim.SetAnim("edible", false, true);
                                    } else {
                                        character.anim.SetAnim("shrug", false, true);
                                    }
                                } else {
                                    return used;
                                }
                                break;
                            case 33:
                                if (keyUse) {
                                    bool crushable = true;
                                    // Flag 24 blocks crushing unless hazeburnt; unlike flag 22 a
                                    // refusal plays no shrug animation.
                                    if (lDef.HasFlag(24) && !p.stats.hazeburnt) {
                                        crushable = false;
                                        desEffect = false;
                                    }
                                    if (crushable) {
                                        character.anim.SetAnim("crush", false, true);
                                    }
                                } else {
                                    return used;
                                }
                                break;
                            // Throwing resets all three aim rotation values to 0, whether or not
                            // the use was confirmed.
                            case 3:
                                character.anim.SetAnim("throwin", false, true);
                                character.update.aimRotation = 0;
                                character.update.goalAimRotation = 0;
                                character.draw.aimRot = 0;
                                break;
                        }
                    }
                    if (desEffect) {
                        character.draw.consumableIdx = lDef.altImg;
                    }
                }
            }
            return used;
        }

        internal int GetStatBoost(int stat)
        {
            return 0;
        }

        /// <summary>
        /// Adds 5 for each flag 10 on items in slots 7, 8, 9 and 20 (both rings, the amulet and the
        /// dagger), read straight from equippedItem, then adds lootField[13] of each armor item in
        /// slots 0 to 3 through GetLoot. One ring with flag 10, a helm at 2.5 and armor at 4 give
        /// 11.5.
        /// </summary>
        internal float GetArmorPoise()
        {
            float amt = 0;
            for(int i = 0; i < 4; i++) {
                int equipIdx = 7 + i;
                if(i == 3) {
                    equipIdx = EQUIPMENT_DAGGER;
                }
                if(equippedItem[equipIdx] > -1 && equippedItem[equipIdx] < invItem.Count && invItem[equippedItem[equipIdx]].lootIdx > -1) {
                    PlayerItem item = invItem[equippedItem[equipIdx]];
                    LootDef lDef = LootCatalog.lootDef[item.lootIdx];
                    if(lDef.flags.Count > 0) {
                        for(int x = 0; x < lDef.flags.Count; x++) {
                            if (lDef.flags[x] == 10) {
                                amt += 5;
                            }
                        }
                    }
                }
            }

            // This loop goes through GetLoot, so previewed armor counts here while the first loop
            // ignores previews, and a hidden helm adds nothing.
            for (int i = 0; i <= 3; i++) {
                LootDef armorDef = GetLoot(i);
                if(armorDef != null && armorDef.type == 0) {
                    amt += armorDef.lootField[13].fData;
                }
            }
            return amt;
        }

        /// <summary>
        /// A negative magic index returns 0 and leaves the ref values as passed in.
        /// </summary>
        public float GetRunicAttackCost(LootDef weapDef, int magicDefIdx, int chargeIdx, ref bool rage, ref bool mp, ref float cooldown)
        {
            if(magicDefIdx < 0) {
                return 0;
            }
            LootDef magicDef = LootCatalog.lootDef[magicDefIdx];
            return GetRunicAttackCost(weapDef, magicDef, chargeIdx, ref rage, ref mp, ref cooldown);
        }

        /// <summary>
        /// Cost is lootField[0] of the magic definition and cooldown its lootField[3]; weapon flags
        /// 21 and 22 set rage and mp. Those two are only ever set to true, so a caller's incoming
        /// values survive when a flag is absent. With no character the call returns 0 and changes
        /// nothing.
        /// </summary>
        public float GetRunicAttackCost(LootDef weapDef, LootDef magicDef, int chargeIdx, ref bool rage, ref bool mp, ref float cooldown)
        {
            Character c = p.GetCharacter();
            if (c == null) {
                return 0;
            }
            // Evaluate Runic Ability
            float cost = magicDef.lootField[0].fData;

            cooldown = magicDef.lootField[3].iData;
            if(weapDef.flags.Contains(21)) {
                rage = true;
            }
            if(weapDef.flags.Contains(22)) {
                mp = true;
            }
            return cost;
        }

        /// <summary>
        /// Cached footstep sound index; -1 means GetStepSndIdx must choose again.
        /// </summary>
        public int stepSndIdx = -1;
        /// <summary>
        /// Upgrade cap used by GetScaledUpgrade, with maxScaledArtifactTier as the tier cap;
        /// ScaleMaxUpgrade lowers them and UnscaleMaxUpgrade restores 10 and 40.
        /// </summary>
        public int maxScaledUpgrade = 10;
        public int maxScaledArtifactTier = 40;
        /// <summary>
        /// Presence cache keyed by definition; UpdateHasItemList refreshes it and HasItem reads it,
        /// so HasItem reflects only the last refresh.
        /// </summary>
        private Dictionary<LootDef, bool> hasItem = new Dictionary<LootDef, bool>();
        
        /// <summary>
        /// Reset creates invItem and equippedItem before abilityItems and anim exist, so nothing
        /// that touches ability items may run inside Reset.
        /// </summary>
        public PlayerEquipment(Player p)
        {
            this.p = p;
            Reset();
            abilityItems = new bool[TOTAL_ABILITY_ITEMS];
            anim = new PlayerEquipmentAnim(p, this);
        }

        /// <summary>
        /// Marks the intro flag and selects weapon slot 0. It continues only when that slot holds a
        /// type-1 item of subtype 12; then subtype-12 weapons are zeroed and every other carried
        /// weapon with a count is written into the slot, so the last one in list order ends up
        /// equipped, each adding a pickup notice while the intro is active.
        /// </summary>
        internal void SetIntroLoadout()
        {
            p.flags.SetFlag("$1ntr0", true);

            p.equipment.currentWeaponSlot = 0;
            PlayerItem pItem = GetEquippedPlayerItem(p.equipment.GetWeaponSlotIdx());
            bool replaceFang = false;
            if (pItem != null) {
                LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                if (lDef.type == 1 && lDef.subType == 12) {
                    replaceFang = true;
                }
            }
            if (!replaceFang) {
                return;
            }
            for (int i = 0; i < invItem.Count; i++) {
                if (invItem[i].count > 0 && !invItem[i].stockPiled) {
                    LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                    if (lDef.type == 1) {
                        if (lDef.subType != 12) {
                            p.equipment.equippedItem[p.equipment.GetWeaponSlotIdx()] = i;
                            if(gamestate.IntroManager.active) {
                                p.pickups.AddItem(invItem[i].lootIdx, 1);
                            }
                        } else {
                            invItem[i].count = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For local players, or when p is null, rebuilds the flags from items found by name with a
        /// positive count, packs them into bits and notifies the network only when the mask changed
        /// and notifyNetwork is set. Map trophy unlocks are refreshed on every call, including for
        /// remote players.
        /// </summary>
        public void UpdateAbilityItems(bool notifyNetwork = true)
        {
            if (p == null || p.isLocal) {
                for (int i = 0; i < abilityItems.Length; i++) {
                    abilityItems[i] = false;
                }
                int ggIdx = GetItemIdx("grappling_hook");
                if (ggIdx > -1) {
                    abilityItems[ABILITY_ITEM_GRAPPLE] = true;
                }
                int zsIdx = GetItemIdx("power_stones");
                if (zsIdx > -1) {
                    abilityItems[ABILITY_ITEM_ZIPLINE_STONE] = true;
                }
                int csIdx = GetItemIdx("moon_stone");
                if (csIdx > -1) {
                    abilityItems[ABILITY_ITEM_CIRCLE_STONE] = true;
                }
                int pcIdx = GetItemIdx("parachute");
                if (pcIdx > -1) {
                    abilityItems[ABILITY_ITEM_PARACHUTE] = true;
                }
                int tdIdx = GetItemIdx("truedevour");
                if (tdIdx > -1 && invItem[tdIdx].count > 0) {
                    abilityItems[ABILITY_ITEM_TRUE_DEVOUR] = true;
                }
                int abitems = 0;
                for (int i = 0; i < abilityItems.Length; i++) {
                    if (abilityItems[i]) {
                        // Bit i mirrors abilityItems[i]: grapple plus parachute give 1 | 8 = 9.
                        abitems |= 1 << i;
                    }
                }
                if (abitems != abilityItemBits) {
                    abilityItemBits = abitems;
                    if (p != null & notifyNetwork) {
                        NetworkEvents.OnAbilityItemsChanged(p);
                    }
                }
            }

            gamestate.GameSessionMgr.gameSession.mapTrophies.UpdateUnlocks();
        }

        /// <summary>
        /// Unpacks bit i into abilityItems[i], so 9 sets grapple and parachute; bits beyond the
        /// array length are kept in abilityItemBits but set no flag.
        /// </summary>
        public void SetAbilityItemBits(int bits)
        {
            abilityItemBits = bits;
            for (int i = 0; i < abilityItems.Length; i++) {
                abilityItems[i] = ((bits & 1) != 0);
                bits >>= 1;
            }
        }

        /// <summary>
        /// Reads the flag rather than the inventory, so it reflects the last UpdateAbilityItems or
        /// SetAbilityItemBits call.
        /// </summary>
        public bool HasTrueDevour()
        {
            return abilityItems[ABILITY_ITEM_TRUE_DEVOUR];
        }

        /// <summary>
        /// True only for a character with a monster index that is in state 0, idle or running by
        /// its monster definition, alive, and neither grabbing nor grabbed.
        /// </summary>
        public bool CanSetAnimationFromMenu(Character character)
        {
            if (character.monsterIdx > -1) {
                Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                if (character.state == 0 &&
                    mDef.gameMonster.GetIdleOrRunning(character) &&
                    character.hp > 0 &&
                    (character.grabAnchor < 0) &&
                    (character.grabSatellite < 0)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Combines ability masks across players and tests one bit; the colosseum shortcut unlocks
        /// everything but true devour.
        /// </summary>
        public static bool IsAbilityUnlocked(int ability)
        {
            // colosseum mode, all abilities are unlocked except for true devour
            if(ColosseumMgr.IsActive && ability != ABILITY_ITEM_TRUE_DEVOUR) {
                return true;
            }
            // in coop, use the ability set of the host player
            // otherwise combine the ability sets of the remote NPC faction players
            int npcAbility = 16777215;
            // Both masks start as 16777215 (2^24 − 1, bits 0 to 23 set), so a player who is not
            // included leaves every ability allowed.
            int localHostPlayerAbility = 16777215;
            // As host or in remote co-op, the main player's bits apply when its flags report
            // IsCurrentNG, and the co-op partner's bits the same way; otherwise every remote
            // player with no faction is ANDed in, plus the host's second player when player2Id is
            // set.
            if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()) {
                if (PlayerMgr.GetMainPlayer().flags.IsCurrentNG()) {
                    npcAbility = PlayerMgr.GetMainPlayer().equipment.abilityItemBits;
                }
                if (PlayerMgr.IsLocalOrRemoteCoopMode() && PlayerMgr.GetLocalOrRemoteCoopPlayer().flags.IsCurrentNG()) {
                    localHostPlayerAbility = PlayerMgr.GetLocalOrRemoteCoopPlayer().equipment.abilityItemBits;
                }
            } else {
                foreach (KeyValuePair<NetworkingCommon.INetworkPlayer, NetworkMgr.RemotePlayerData> kvp in NetworkMgr.Instance.RemotePlayers) {
                    Player remotePlayer = NetworkMgr.Instance.GetRemotePlayer(kvp.Key);
                    if (remotePlayer != null && remotePlayer.faction.GetFaction() == PlayerFactions.None) {
                        npcAbility &= remotePlayer.equipment.abilityItemBits;
                        if (kvp.Key.IsHost && kvp.Value.player2Id > -1) {
                            Player remotePlayer2 = NetworkMgr.Instance.GetRemotePlayer(kvp.Key, 1);
                            if (remotePlayer2 != null) {
                                npcAbility &= remotePlayer2.equipment.abilityItemBits;
                            }
                        }
                    }
                }
            }
            // always take into account both players ability bits
            npcAbility &= localHostPlayerAbility;
            // Main bits 9 and partner bits 1 combine to 1, so only bit 0, the grapple, is
            // unlocked.
            return (npcAbility & (1 << ability)) != 0;
        }

        /// <summary>
        /// Replaces the list and slot table and empties every slot; ability flags, cooldowns and
        /// the presence cache are left alone.
        /// </summary>
        public void Reset()
        {
            invItem = new List<PlayerItem>();
            equippedItem = new int[TOTAL_EQUIPMENT_SLOTS];
            for (int i = 0; i < TOTAL_EQUIPMENT_SLOTS; i++) {
                equippedItem[i] = -1;
            }
        }

        /// <summary>
        /// Chosen once and cached until cleared: a weight class up to 0.25 picks the barefoot or
        /// light bank name, up to 0.5 the normal one, up to 0.75 the medium one, and anything
        /// heavier the heavy one; 0.6 picks "mfootstep".
        /// </summary>
        internal int GetStepSndIdx()
        {
            if(stepSndIdx < 0) {
                float weightClass = GetWeightClass();
                if(weightClass <= 0.25f) {
                    if(IsBarefoot()) {
                        stepSndIdx = sfx.Sound.soundMgr.GetBankSoundIdx(sfx.Sound.sfxIdx, "foot");
                    } else {
                        stepSndIdx = sfx.Sound.soundMgr.GetBankSoundIdx(sfx.Sound.sfxIdx, "lfootstep");
                    }
                } else if(weightClass <= 0.5f) {
                    stepSndIdx = sfx.Sound.soundMgr.GetBankSoundIdx(sfx.Sound.sfxIdx, "footstep");
                } else if(weightClass <= 0.75f) {
                    stepSndIdx = sfx.Sound.soundMgr.GetBankSoundIdx(sfx.Sound.sfxIdx, "mfootstep");
                } else {
                    stepSndIdx = sfx.Sound.soundMgr.GetBankSoundIdx(sfx.Sound.sfxIdx, "hfootstep");
                }
            }
            return stepSndIdx;
        }

        /// <summary>
        /// No boots, or boots with flag 27, count as barefoot; boots come from
        /// GetEquippedPlayerItem, so previewed boots count.
        /// </summary>
        private bool IsBarefoot()
        {
            PlayerItem pItem = GetEquippedPlayerItem(EQUIPMENT_BOOTS);
            if(pItem == null) {
                return true;
            }
            if(LootCatalog.lootDef[pItem.lootIdx].flags.Contains(27)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the item count, each item, then every slot value; Read expects exactly this order
        /// and TOTAL_EQUIPMENT_SLOTS slot values.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(invItem.Count);
            for(int i = 0; i < invItem.Count; i++) {
                invItem[i].Write(writer);
            }
            for(int i = 0; i < equippedItem.Length; i++) {
                writer.Write(equippedItem[i]);
            }
        }

        /// <summary>
        /// Stores the index without any range check and marks the change so Update refreshes the
        /// footstep sound.
        /// </summary>
        public void EquipItem(int equipType, int idx)
        {
            equippedItem[equipType] = idx;
            equipChanged = true;
        }

        /// <summary>
        /// Clears and refills invItem, replaces equippedItem with a new array, marks the change and
        /// rebuilds ability bits, notifying the network if the mask changed; references to the old
        /// slot array no longer follow updates.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            int invItemCount = reader.ReadInt32();
            invItem.Clear();
            for(int i = 0; i < invItemCount; i++) {
                PlayerItem pItem = new PlayerItem(reader);
                invItem.Add(pItem);
            }
            equippedItem = new int[TOTAL_EQUIPMENT_SLOTS];
            for(int i = 0; i < TOTAL_EQUIPMENT_SLOTS; i++) {
                equippedItem[i] = reader.ReadInt32();
            }
            equipChanged = true;
            UpdateAbilityItems();
        }
        public void RepairMissingSideHuntTokens()
        {
            // look for all the side hunt flags, make sure we have at least this many nameless messengers
            int tokenIdx = GetItemIdx("token_nameless", true);
            if (tokenIdx < 0) {
                // see how many flags we have
                int mFlagCount = 0;
                for (int i = 0; i < p.flags.flags.Count; i++) {
                    if (p.flags.flags[i].StartsWith("@misn_")) {
                        int missionIdx = Chronicler.missions.MissionCatalog.GetMissionIdxFromStr(p.flags.flags[i].Substring("@misn_".Length));
                        if (missionIdx > -1 && Chronicler.missions.MissionCatalog.mission[missionIdx].GetMissionType() == 2) {
                            mFlagCount++;
                        } 
                    }
                }
                if (mFlagCount > 0) {
                    p.AddItem("token_nameless", mFlagCount);
                }
            }
        }

        /// <summary>
        /// Copies each item through the PlayerItem copy constructor and the slot values into this
        /// instance's existing array, looping over its own length, then rebuilds ability bits
        /// without notifying the network.
        /// </summary>
        internal void CopyFrom(PlayerEquipment equipment)
        {
            invItem.Clear();
            for(int i = 0; i < equipment.invItem.Count; i++) {
                PlayerItem pItem = new PlayerItem(equipment.invItem[i]);
                invItem.Add(pItem);
            }
            for(int i = 0; i < equippedItem.Length; i++) {
                equippedItem[i] = equipment.equippedItem[i];
            }
            UpdateAbilityItems(false);
        }

        /// <summary>
        /// With an upgrade preview active and a switch item whose type and subtype fit the slot,
        /// returns the switch item in place of the stored one; otherwise the stored entry, or null
        /// for an empty or out-of-range slot. Both ring slots accept any previewed ring without the
        /// loadout check GetLoot uses.
        /// </summary>
        internal PlayerItem GetEquippedPlayerItem(int idx)
        {
            if(equippedItem[idx] > -1 && equippedItem[idx] < invItem.Count) {
                if(p.upgrades.active && p.upgrades.switchItem != null) {
                    LootDef lDef = LootCatalog.lootDef[p.upgrades.switchItem.lootIdx];

                    switch (idx) {
                        case EQUIPMENT_HELM: // helm
                            if (lDef.type == 0 && lDef.subType == 0) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_ARMOR: // armor
                            if (lDef.type == 0 && lDef.subType == 1) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_GLOVES: // gloves
                            if (lDef.type == 0 && lDef.subType == 2) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_BOOTS: // boots
                            if (lDef.type == 0 && lDef.subType == 3) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_WEAPON_1: // weapon_1
                        case EQUIPMENT_WEAPON_2: // weapon_2
                            if (lDef.type == 1) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_RANGED: // ranged
                            if (lDef.type == 2) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_RING_1: // rings
                        case 8:
                            if (lDef.type == 6 && lDef.subType == 0) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case 9: // amulet
                            if (lDef.type == 6 && lDef.subType == 1) {
                                return p.upgrades.switchItem;
                            }
                            break;
                        case EQUIPMENT_DAGGER: // dagger
                            if (lDef.type == 6 && lDef.subType == 2) {
                                return p.upgrades.switchItem;
                            }
                            break;
                    }
                }
                return invItem[equippedItem[idx]];
            } else {
                // For an empty slot only gloves can be previewed, which lets PopulateHVals see a
                // previewed glove while fighting unarmed.
                if(p.upgrades.active && p.upgrades.switchItem != null) {
                    LootDef lDef = LootCatalog.lootDef[p.upgrades.switchItem.lootIdx];

                    switch (idx) {
                        
                        case 3: // gloves
                            if (lDef.type == 0 && lDef.subType == 2) {
                                return p.upgrades.switchItem;
                            }
                            break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// switchItem wins over switchLootIdx when both exist, and only a switchItem brings
        /// selLoadout, which the ring slots use. Unlike GetEquippedPlayerItem, a fitting preview
        /// applies even to empty slots; the stored definition is returned only when no preview
        /// fits.
        /// </summary>
        internal LootDef GetLoot(int idx)
        {
            if (p.upgrades.active) {
                int switchLootIdx = -1;
                if(p.upgrades.switchLootIdx > -1) {
                    switchLootIdx = p.upgrades.switchLootIdx;
                }

                int selLoadout = -1;
                if(p.upgrades.switchItem != null) {
                    switchLootIdx = p.upgrades.switchItem.lootIdx;
                    selLoadout = p.upgrades.selLoadout;
                }

                if (switchLootIdx > -1) {
                    LootDef lDef = LootCatalog.lootDef[switchLootIdx];
                    
                    switch (idx) {
                        case EQUIPMENT_HELM: // helm
                            if (lDef.type == 0 && lDef.subType == 0) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_ARMOR: // armor
                            if (lDef.type == 0 && lDef.subType == 1) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_BOOTS: // boots
                            if (lDef.type == 0 && lDef.subType == 3) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_GLOVES: // gloves
                            if (lDef.type == 0 && lDef.subType == 2) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_WEAPON_1: // weapon_1
                        case EQUIPMENT_WEAPON_2: // weapon_2
                            if (lDef.type == 1) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_RANGED: // ranged
                            if (lDef.type == 2) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_RING_1: // ring 1
                            // With loadout 7 selected and the previewed ring already in ring 2,
                            // ring 1 reports nothing while ring 2 still returns its stored ring,
                            // so that ring is counted once.
                            if (selLoadout == EQUIPMENT_RING_1 && EquippedInSlot(EQUIPMENT_RING_2, p.upgrades.switchItem)) {
                                return null;
                            }
                            if (selLoadout == EQUIPMENT_RING_1 && lDef.type == 6 && lDef.subType == 0) {
                                return lDef;
                            }
                            // With no selLoadout (a switchLootIdx preview), only ring 1 shows the
                            // previewed ring.
                            if(selLoadout == -1 && lDef.type == 6 && lDef.subType == 0) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_RING_2: // ring 2
                            if (selLoadout == EQUIPMENT_RING_2 && EquippedInSlot(EQUIPMENT_RING_1, p.upgrades.switchItem)) {
                                return null;
                            }
                            if (selLoadout == EQUIPMENT_RING_2 && lDef.type == 6 && lDef.subType == 0) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_AMULET: // amulet
                            if (lDef.type == 6 && lDef.subType == 1) {
                                return lDef;
                            }
                            break;
                        case EQUIPMENT_DAGGER: // dagger
                            if (lDef.type == 6 && lDef.subType == 2) {
                                return lDef;
                            }
                            break;
                    }
                }
            }
            // The helm is hidden only after preview resolution, so a previewed helm still counts
            // while hideHelm is set; a hidden stored helm adds no weight, defense or poise.
            if (idx == EQUIPMENT_HELM && p.GetCharacter().draw.hideHelm) {
                return null;
            }
            if (equippedItem[idx] > -1 && equippedItem[idx] < invItem.Count) {
                PlayerItem pItem = invItem[equippedItem[idx]];
                if(pItem.lootIdx > -1 && pItem.lootIdx < LootCatalog.lootDef.Count) {
                    return LootCatalog.lootDef[pItem.lootIdx];
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the stored item in the slot with the given one; the slot's inventory index is
        /// not range-checked before use.
        /// </summary>
        private bool EquippedInSlot(int slot, PlayerItem compareItem)
        {
            if(compareItem == null) {
                return false;
            }
            if(equippedItem[slot] > -1 && invItem[equippedItem[slot]].Equals(compareItem)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes elemVal into one or two of hVals[0] to hVals[5] per flag; split flags give each
        /// index half, so elemVal 20 with flag 5 sets hVals[0] and hVals[1] to 10. A later flag
        /// overwrites an earlier write to the same index rather than adding, and hVals needs at
        /// least six entries.
        /// </summary>
        internal void PopulateElemVals(LootDef lDef, float[] hVals, float elemVal)
        {
            for (int i = 0; i < lDef.flags.Count; i++) {
                int flags = lDef.flags[i];
                
                switch (flags) {
                    case 4:
                    case 40:
                        hVals[0] = elemVal;
                        break;
                    case 0:
                    case 37: 
                        hVals[1] = elemVal;
                        break;
                    case 5:
                        hVals[1] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 13:
                    case 38:
                        hVals[2] = elemVal;
                        break;
                    case 6:
                        hVals[0] = elemVal * .5f;
                        hVals[2] = elemVal * .5f;
                        break;
                    case 3:
                        hVals[3] = elemVal;
                        break;
                    case 8:
                        hVals[3] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 15:
                    case 39:
                    case 55:
                        hVals[4] = elemVal;
                        break;
                    case 14:
                        hVals[4] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 20:
                    case 28:
                        hVals[5] = elemVal;
                        break;
                    case 18:
                    case 42:
                        hVals[5] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 9:
                        hVals[5] = elemVal * .5f;
                        hVals[1] = elemVal *.5f;
                        break;
                    case 10:
                    case 41:
                        hVals[3] =elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 2:
                        hVals[4] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 7:
                        hVals[3] = elemVal * .5f;
                        hVals[2] = elemVal * .5f;
                        break;
                    case 19:
                        hVals[3] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                    case 17:
                        hVals[3] = elemVal * .5f;
                        hVals[5] = elemVal * .5f;
                        break;
                    case 16:
                        hVals[2] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                    case 1:
                    case 54:
                        hVals[2] = elemVal * .5f;
                        hVals[5] = elemVal * .5f;
                        break;
                    case 12:
                        hVals[2] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 11:
                        hVals[5] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first flag of the ranged item, previewed or stored, that lies between 0 and
        /// 20 inclusive, or -1 with no ranged item or no such flag.
        /// </summary>
        internal int GetRangedElem()
        {
            LootDef lDef = GetLoot(EQUIPMENT_RANGED);
            if(lDef != null) {
                for (int i = 0; i < lDef.flags.Count; i++) {
                    int flags = lDef.flags[i];
                    if (flags >= 0 && flags <= 20) {
                        return lDef.flags[i];
                    }
                }
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Same mapping as PopulateElemVals but without flags 28, 37 to 42, 54 and 55, which only
        /// the melee table accepts.
        /// </summary>
        internal void PopulateRangedElemVals(LootDef lDef, float[] hVals, float elemVal)
        {
            for (int i = 0; i < lDef.flags.Count; i++) {
                int flags = lDef.flags[i];
                switch (flags) {
                    case 4:
                        hVals[0] = elemVal;
                        break;
                    case 0:
                        hVals[1] = elemVal;
                        break;
                    case 5:
                        hVals[1] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 13:
                        hVals[2] = elemVal;
                        break;
                    case 6:
                        hVals[0] = elemVal * .5f;
                        hVals[2] = elemVal * .5f;
                        break;
                    case 3:
                        hVals[3] = elemVal;
                        break;
                    case 8:
                        hVals[3] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 15:
                        hVals[4] = elemVal;
                        break;
                    case 14:
                        hVals[4] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 20:
                        hVals[5] = elemVal;
                        break;
                    case 18:
                        hVals[5] = elemVal * .5f;
                        hVals[0] = elemVal * .5f;
                        break;
                    case 9:
                        hVals[5] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 10:
                        hVals[3] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 2:
                        hVals[4] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 7:
                        hVals[3] = elemVal * .5f;
                        hVals[2] = elemVal * .5f;
                        break;
                    case 19:
                        hVals[3] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                    case 17:
                        hVals[3] = elemVal * .5f;
                        hVals[5] = elemVal * .5f;
                        break;
                    case 16:
                        hVals[2] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                    case 1:
                        hVals[2] = elemVal * .5f;
                        hVals[5] = elemVal * .5f;
                        break;
                    case 12:
                        hVals[2] = elemVal * .5f;
                        hVals[1] = elemVal * .5f;
                        break;
                    case 11:
                        hVals[5] = elemVal * .5f;
                        hVals[4] = elemVal * .5f;
                        break;
                }
            }
        }

        /// <summary>
        /// Scales hVals[1] to hVals[5] by 1 + 0.2 × the charm value for flags 16 to 20, leaving
        /// hVals[0] alone; two items with flag 17 give a charm value of 1.25, so hVals[2] is
        /// multiplied by 1.25.
        /// </summary>
        internal void ApplyCharmElemToHVals(float[] hVals)
        {
            float elemBoost = 0.2f;
            hVals[1] *= 1 + (GetCharmVal(16) * elemBoost);
            hVals[2] *= 1 + (GetCharmVal(17) * elemBoost);
            hVals[3] *= 1 + (GetCharmVal(18) * elemBoost);
            hVals[4] *= 1 + (GetCharmVal(19) * elemBoost);
            hVals[5] *= 1 + (GetCharmVal(20) * elemBoost);
        }

        /// <summary>
        /// Counts scaling fields above zero and returns 40 for none or one, 25 for two, 20 for
        /// three, 18 for four and 15 for five; the middle results come from slot constants with
        /// those values, so more scaling stats mean a lower cap.
        /// </summary>
        private int GetSoftCap(float strScale, float dexScale, float arcanaScale, float convictionScale, float luckScale)
        {
            int statCount = 0;
            if (strScale > 0) {
                statCount++;
            }
            if (dexScale > 0) {
                statCount++;
            }
            if (arcanaScale > 0) {
                statCount++;
            }
            if(luckScale > 0) {
                statCount++;
            }
            if(convictionScale > 0) {
                statCount++;
            }
            switch (statCount) {
                case 0:
                case 1:
                    return 40;
                case 2:
                    return EQUIPMENT_GESTURE_1;
                case 3:
                    return EQUIPMENT_DAGGER;
                case 4:
                    return 18;
                case 5:
                    return EQUIPMENT_TOOL_6;
                default:
                    return 40;
            }
        }

        /// <summary>
        /// Averages stats 0, 1, 5, 6 and 8 over those whose scale is positive; with no positive
        /// scale the result is 0 rather than a division by zero.
        /// </summary>
        private float GetAverageStat(float strScale, float dexScale, float arcaneScale, float convictionScale, float luckScale)
        {
            int stats = 0;
            float amt = 0;
            if (strScale > 0) {
                stats++;
                amt += p.stats.stat[0];
            }
            if (dexScale > 0) {
                stats++;
                amt += p.stats.stat[1];
            }
            if(arcaneScale > 0) {
                stats++;
                amt += p.stats.stat[5];
            }
            if(convictionScale > 0) {
                stats++;
                amt += p.stats.stat[6];
            }
            if(luckScale > 0) {
                stats++;
                amt += p.stats.stat[8];
            }
            if(stats > 0) {
                return amt / stats;
            }
            return 0;
        }

        /// <summary>
        /// Refused while any of buffs 24 to 28 is running (skipped when there is no character);
        /// otherwise allowed only when the active weapon's element is below 0, 4 or 40, and refused
        /// with no weapon.
        /// </summary>
        public bool CanApplyTarBuff()
        {
            Character character = p.GetCharacter();
            if (character != null) {
                if (character.buffs.buff[EQUIPMENT_ARTIFACT_3].duration > 0 ||
                    character.buffs.buff[EQUIPMENT_GESTURE_1].duration > 0 ||
                    character.buffs.buff[EQUIPMENT_GESTURE_2].duration > 0 ||
                    character.buffs.buff[EQUIPMENT_GESTURE_3].duration > 0 ||
                    character.buffs.buff[EQUIPMENT_GESTURE_4].duration > 0) {
                    return false;
                }
            }
            PlayerItem pItem = GetEquippedPlayerItem(GetWeaponSlotIdx());
            if (pItem != null) {
                int elem = LootWeapon.GetElem(LootCatalog.lootDef[pItem.lootIdx]);
                if (elem < 0 || elem == 4 || elem == 40) {
                    return true;
                } else {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks itemClass 27 or 28 by lootField[27] and compares it with the magic definition's
        /// lootField[2]; with no magic at magIdx the requirement is 0, so any class of 0 or more
        /// passes.
        /// </summary>
        public bool GetMagicRequirementFulfilled(LootDef lDef, int magIdx)
        {
            int magicPower = 0;
            bool lootField123 = lDef.lootField[27].bData;
            if (lDef.magicIdx[magIdx] > -1) {
                magicPower = LootCatalog.lootDef[lDef.magicIdx[magIdx]].lootField[2].iData; //markLockVal
            }
            if (lootField123) {
                if (p.stats.itemClass[27] >= magicPower) {
                    return true;
                }
            } else {
                if (p.stats.itemClass[28] >= magicPower) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Melee and ranged items compare an itemClass entry chosen by subtype with the requirement
        /// field, and armor uses class 26 or 25 by lootField[17]. Consumables are gated on session
        /// and network state unless storeView is set. Unlisted types and subtypes, such as ranged
        /// subtypes 2, 4 and 5, always pass.
        /// </summary>
        public bool GetRequirementsFulfilled(LootDef lDef, bool storeView = false)
        {
            switch (lDef.type) {
                case 1:
                    int reqWTarget = lDef.lootField[23].iData;
                    switch (lDef.subType) {
                        case 0:
                        case 17:
                        case 19:
                            return p.stats.itemClass[9] >= reqWTarget;
                        case 1:
                            return p.stats.itemClass[10] >= reqWTarget;
                        case 2:
                        case 20:
                            return p.stats.itemClass[11] >= reqWTarget;
                        case 9:
                            return p.stats.itemClass[12] >= reqWTarget;
                        case 10:
                            return p.stats.itemClass[13] >= reqWTarget;
                        case 13:
                        case 16:
                            return p.stats.itemClass[14] >= reqWTarget;
                        case 3:
                            return p.stats.itemClass[15] >= reqWTarget;
                        case 6:
                        case 14:
                        case 22:
                            return p.stats.itemClass[16] >= reqWTarget;
                        case 7:
                            return p.stats.itemClass[17] >= reqWTarget;
                        case 8:
                        case 15:
                        case 18:
                            return p.stats.itemClass[29] >= reqWTarget;
                        case 5:
                            return p.stats.itemClass[30] >= reqWTarget;
                        case 11:
                            return p.stats.itemClass[31] >= reqWTarget;
                        case 4:
                            return p.stats.itemClass[18] >= reqWTarget;
                    }
                    break;
                case 2:
                    int subType = lDef.subType;
                    int rangedRequired = lDef.lootField[20].iData;
                    switch (subType) {
                        case 1:
                            return p.stats.itemClass[24] >= rangedRequired;
                        case 3:
                            return p.stats.itemClass[19] >= rangedRequired;
                        case 7:
                            return p.stats.itemClass[21] >= rangedRequired;
                        case 0:
                            return p.stats.itemClass[22] >= rangedRequired;
                        case 6:
                            return p.stats.itemClass[23] >= rangedRequired;
                        case 8:
                            return p.stats.itemClass[20] >= rangedRequired;
                    }
                    break;
                case 0:
                    bool reqGRush = lDef.lootField[17].bData;
                    int reqShrine = lDef.lootField[16].iData;
                    if (reqGRush) {
                        return p.stats.itemClass[26] >= reqShrine;
                    } else {
                        return p.stats.itemClass[25] >= reqShrine;
                    }
                case 3:
                    // The store view skips every consumable gate below, so items show as usable in
                    // a store even when they could not be used now.
                    if (!storeView) {
                        if (lDef.flags.Contains(24) && !p.stats.hazeburnt) {
                            return false;
                        }
                        // Flags 51 to 53 are usable only by a non-host player whose faction is
                        // ChaosEater.
                        if (lDef.flags.Contains(51) ||
                            lDef.flags.Contains(52) ||
                            lDef.flags.Contains(53)) {
                            if (NetworkMgr.Instance.IsHost() || p.faction.GetFaction() != PlayerFactions.ChaosEater) {
                                return false;
                            }
                        }
                        if (lDef.flags.Contains(26)) {
                            // Flag 26 requires online play, a login and the host role, no
                            // hazeburnt state, mission state 2, and neither gauntlet nor
                            // colosseum.
                            if (!NetworkMgr.Instance.CanPlayOnline() || !NetworkMgr.Instance.IsLoggedIn || !NetworkMgr.Instance.IsHost() || p.stats.hazeburnt ||
                                gamestate.GameSessionMgr.gameSession.missionState != 2 || 
                                gamestate.arenastate.GauntletMgr.IsActive ||
                                ColosseumMgr.IsActive) {
                                return false;
                            }
                        }
                        if (lDef.flags.Contains(57)) {
                            // Flag 57 has the same conditions as flag 26 except that hazeburnt
                            // players may use it.
                            if (!NetworkMgr.Instance.CanPlayOnline() || !NetworkMgr.Instance.IsLoggedIn || !NetworkMgr.Instance.IsHost() ||
                            gamestate.GameSessionMgr.gameSession.missionState != 2 ||
                            gamestate.arenastate.GauntletMgr.IsActive ||
                            ColosseumMgr.IsActive) {
                                return false;
                            }
                        }
                        if (lDef.flags.Contains(27) || 
                            lDef.flags.Contains(28) || 
                            lDef.flags.Contains(32) || 
                            lDef.flags.Contains(29)) {
                            // These four flags also require that no remote players are present.
                            if (!NetworkMgr.Instance.CanPlayOnline() || !NetworkMgr.Instance.IsLoggedIn || !NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.RemotePlayers.Count > 0 ||
                                gamestate.GameSessionMgr.gameSession.missionState != 2 || 
                                gamestate.arenastate.GauntletMgr.IsActive || 
                                ColosseumMgr.IsActive) {
                                return false;
                            }
                        }
                        if (lDef.flags.Contains(35)) {
                            // Flag 35 needs online play and a remote Shroud player, and is refused
                            // to invaders.
                            if (!NetworkMgr.Instance.CanPlayOnline() || !NetworkMgr.Instance.HasRemotePlayerWithFaction(PlayerFactions.Shroud) || NetworkMgr.Instance.IsInvader()) {
                                return false;
                            }
                        }
                        if (lDef.flags.Contains(86)) {
                            // co op:
                            // not intro
                            // not in pvp
                            // in first area
                            if (!PlayerMgr.IsLocalOrRemoteCoopMode() || gamestate.IntroManager.active || gamestate.GameSessionMgr.gameSession.currentArea != 0 || gamestate.GameSessionMgr.gameSession.pvpMode) {
                                return false;
                            }
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// True when the ranged item, previewed or stored, carries flag 21; a null flag list counts
        /// as no flags.
        /// </summary>
        internal bool GetRangedProc()
        {
            LootDef lDef = GetLoot(EQUIPMENT_RANGED);
            if(lDef != null && lDef.flags != null) {
                if(lDef.flags.Contains(21)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills hVals with damage per damage index for the weapon or ranged slot after zeroing
        /// every entry. With no weapon and an unarmed definition in the catalog, that definition is
        /// used and a glove meeting its requirements adds 10% per point of its lootField[16], plus
        /// 2 points with flag 28.
        /// </summary>
        internal void PopulateHVals(float[] hVals, int equipType, bool runicArt = false, bool scaled = true)
        {
            if(equipType == EQUIPMENT_WEAPON_1) {
                equipType = p.equipment.GetWeaponSlotIdx();
            }
            LootDef lDef = GetLoot(equipType);
            bool isSwitch;
            int unarmedRand;
            float skillMod;
            Character c;
            for (int i = 0; i < hVals.Length; i++) {
                hVals[i] = 0f;
            }
            isSwitch = false;
            unarmedRand = 0;
            if (lDef == null && LootCatalog.unarmedIdx > -1) {
                // this is the situation where the equipment doesn't contain a weapon
                // we need to add the unarmed weapon and also add the WEP_RAND
                // benefit from the glove if there is one
                isSwitch = true;
                lDef = LootCatalog.lootDef[LootCatalog.unarmedIdx];
                PlayerItem pItem = GetEquippedPlayerItem(EQUIPMENT_GLOVES);
                if (pItem != null) {
                    LootDef gloveDef = LootCatalog.lootDef[pItem.lootIdx];
                    if (GetRequirementsFulfilled(gloveDef) == true) {
                        unarmedRand = gloveDef.lootField[16].iData;
                        if (gloveDef.flags.Contains(28)) {
                            unarmedRand += 2;
                        }
                    }
                }
                isSwitch = true;
            }

            skillMod = 1;
            // Charm 14 adds 0.1 and charm 15 adds 0.05 per unit of charm value; below 20% of max
            // HP charm 35 adds half its value.
            skillMod += GetCharmVal(14) * .1f;
            skillMod += GetCharmVal(15) * .05f;

            c = p.GetCharacter();
            if(c != null && c.hp < p.stats.GetMaxHP(scaled) * .2f) {
                skillMod += (GetCharmVal(35) * .5f);
            }

            // One artifact multiplier applies by context: field 26 for ranged, field 34 plus 0.15
            // per unit of charm 49 for runic arts, field 0 otherwise, each artifact value read as
            // a percent.
            if (equipType == EQUIPMENT_RANGED) {
                skillMod *= 1 + (GetArtifactVal(26) * .01f);
            } else {
                if(runicArt) {
                    skillMod *= 1 + ((GetArtifactVal(34) * .01f) + (GetCharmVal(49) * .15f));
                } else {
                    skillMod *= 1 + (GetArtifactVal(0) * .01f);
                }
            }

            if (lDef != null) {
                // melee
                if ((equipType == EQUIPMENT_WEAPON_1 || equipType == EQUIPMENT_WEAPON_2) && lDef.type == 1) {
                    float modAmt = 1;
                    PlayerItem pItem = GetEquippedPlayerItem(equipType);
                    if(pItem != null) {
                        // Each term adds a percentage of the running modAmt, so terms compound:
                        // lootField[12] 0.05 with upgrade 4 gives 1.2, then a strength scale of 10
                        // with a capped strength of 20 adds 10 × 0.01 × 1.2 × 20 = 2.4, giving
                        // 3.6.
                        modAmt += lDef.lootField[12].fData * modAmt * (scaled ? GetScaledUpgrade(pItem.upgrade) : pItem.upgrade);
                    }
                    int softCap = GetSoftCap(
                       lDef.lootField[8].fData,
                       lDef.lootField[9].fData,
                       lDef.lootField[10].fData,
                       lDef.lootField[22].fData,
                       lDef.lootField[11].fData);
                    modAmt += lDef.lootField[8].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(0, softCap, scaled);
                    modAmt += lDef.lootField[9].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(1, softCap, scaled);
                    modAmt += lDef.lootField[10].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(5, softCap, scaled);
                    modAmt += lDef.lootField[22].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(6, softCap, scaled);
                    modAmt += lDef.lootField[11].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(8, softCap, scaled);
                    // Unarmed gets the glove bonus, buff 16 multiplies by 1.25, and unmet
                    // requirements cut the result to a quarter.
                    if (isSwitch) {
                        modAmt *= 1 + unarmedRand * .1f;
                    }
                    if (c != null && c.buffs.buff[16].duration > 0) {
                        modAmt *= 1.25f;
                    }
                    if (GetRequirementsFulfilled(lDef) == false) {
                        modAmt *= .25f;
                    }
                    // Runic arts scale skillMod by 80 over the weapon type's goal, so a goal of
                    // 100 gives 0.8 and a goal of 40 gives 2.
                    if (runicArt) {
                        skillMod *= 80f / LootWeapon.GetTypeGoal(lDef);
                    }
                    modAmt *= skillMod;
                    // lootField[1] is the elemental percent: a total of 100 with 30% elemental
                    // gives hVals[0] = 70 × modAmt, and 30 × modAmt is spread by the element
                    // flags.
                    float totAtk = lDef.lootField[0].fData;
                    float remainder = totAtk;
                    float percentElem = lDef.lootField[1].fData * .01f;
                    remainder *= 1 - percentElem;
                    hVals[0] = remainder * modAmt;
                    if (lDef.lootField[1].fData > 0) {
                        float elemVal = totAtk * percentElem * modAmt;
                        PopulateElemVals(lDef, hVals, elemVal);
                    }
                } else if (equipType == EQUIPMENT_RANGED && lDef.type == 2) {
                    // Ranged uses lootField[19] for stat 6 instead of lootField[22] and has
                    // neither the unarmed nor the runic factor.
                    float modAmt = 1;
                    PlayerItem pItem = GetEquippedPlayerItem(equipType);
                    if (pItem != null) {
                        modAmt += lDef.lootField[12].fData * modAmt * (scaled ? GetScaledUpgrade(pItem.upgrade) : pItem.upgrade);
                    }
                    int softCap = GetSoftCap(
                       lDef.lootField[8].fData,
                       lDef.lootField[9].fData,
                       lDef.lootField[10].fData,
                       lDef.lootField[19].fData,
                       lDef.lootField[11].fData);
                    modAmt += lDef.lootField[8].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(0, softCap, scaled);
                    modAmt += lDef.lootField[9].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(1, softCap, scaled);
                    modAmt += lDef.lootField[10].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(5, softCap, scaled);
                    modAmt += lDef.lootField[19].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(6, softCap, scaled);
                    modAmt += lDef.lootField[11].fData * 0.01f * modAmt * p.stats.GetSoftCappedStat(8, softCap, scaled);
                    if (c != null && c.buffs.buff[16].duration > 0) {
                        modAmt *= 1.25f;
                    }
                    if (GetRequirementsFulfilled(lDef) == false) {
                        modAmt *= .25f;
                    }
                    modAmt *= skillMod;
                    float totAtk = lDef.lootField[0].fData;
                    float remainder = totAtk;
                    float percentElem = lDef.lootField[1].fData * .01f;
                    remainder *= 1 - percentElem;
                    hVals[0] = remainder * modAmt;
                    if (lDef.lootField[1].fData > 0) {
                        float elemVal = totAtk * percentElem * modAmt;
                        PopulateRangedElemVals(lDef, hVals, elemVal);
                    }
                }
            }
            ApplyCharmElemToHVals(hVals);

            float roughnessFactor = 1f;
            for(int i = 0; i < hVals.Length; i++) {
                hVals[i] *= roughnessFactor;
            }
        }

        /// <summary>
        /// Base poise by weapon subtype, defaulting to 10, read straight from equippedItem, then
        /// scaled by artifact field 2 as a percent and by GetWeaponPoiseAdjust, which does see
        /// previews. Subtype 4 with artifact 10 gives 16 × 1.1 = 17.6, and 21.12 with flag 46;
        /// empty hands use 8 × (1 + artifact percent).
        /// </summary>
        internal float GetMeleeAtkPoise()
        {
            int weapIdx = GetWeaponSlotIdx();
            if (equippedItem[weapIdx] > -1) {
                PlayerItem pItem = invItem[equippedItem[weapIdx]];
                LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                float poise = 10;
                switch (lDef.subType) {
                    case 9:
                        poise = 8;
                        break;
                    case 10:
                        poise = 9;
                        break;
                    case 0:
                    case 17:
                    case 19:
                        poise = 10;
                        break;
                    case 3:
                        poise = 12;
                        break;
                    case 6:
                    case 14:
                    case 22:
                        poise = 15;
                        break;
                    case 13:
                    case 16:
                        poise = 13;
                        break;
                    case 8:
                    case 15:
                    case 18:
                        poise = 15;
                        break;
                    case 5:
                        poise = 14;
                        break;
                    case 2:
                    case 20:
                        poise = 11;
                        break;
                    case 1:
                        poise = 6;
                        break;
                    case 7:
                        poise = 6;
                        break;
                    case 4:
                        poise = 16;
                        break;
                }
                poise *= 1 + (GetArtifactVal(2) * .01f);
                poise *= GetWeaponPoiseAdjust();
                return poise;
            }
            // hands
            return 8 * (1 + ((GetArtifactVal(2) * .01f)));
        }

        /// <summary>
        /// Sums lootField[6] of type-0 loot in slots 0 to 3 through GetLoot, so previews count and
        /// a hidden helm adds nothing.
        /// </summary>
        internal float GetEquippedWeight()
        {
            float weight = 0;
            for (int i = 0; i < 4; i++) {
                LootDef lDef = GetLoot(i);
                if (lDef != null) {
                    int type = lDef.type;
                    switch(type) {
                        case 0:
                            weight += lDef.lootField[6].fData; //weight
                            break;
                    }
                }
            }
            return weight;
        }

        /// <summary>
        /// Every listed subtype and the default give 10 when a ranged item is equipped; with the
        /// slot empty the result is 1.
        /// </summary>
        internal float GetRangedAtkPoise()
        {
            if(equippedItem[EQUIPMENT_RANGED] > -1) {
                PlayerItem pItem = invItem[equippedItem[EQUIPMENT_RANGED]];
                LootDef lDef = LootCatalog.lootDef[pItem.lootIdx];
                float poise = 10;
                switch (lDef.subType) {
                    case 4:
                        poise = 10;
                        break;
                    case 1:
                        poise = 10;
                        break;
                    case 2:
                        poise = 10;
                        break;
                    case 3:
                        poise = 10;
                        break;
                    case 5:
                        poise = 10;
                        break;
                    case 0:
                        poise = 10;
                        break;
                    case 7:
                        poise = 10;
                        break;
                }
                return poise;
            }
            return 1f;
        }

        /// <summary>
        /// Soft-capped stat 8 plus 10 per unit of charm 6 plus artifact field 28.
        /// </summary>
        public float GetItemFind(bool scaled)
        {
            float amt = GetArtifactVal(28);
            return p.stats.GetSoftCappedStat(8, scaled) + (GetCharmVal(6) * 10) + amt;
        }

        /// <summary>
        /// Maps armor subtype to slot: 0 to helm, 1 to armor, 3 to boots and 2 to gloves, matching
        /// the slot constants; other subtypes give -1.
        /// </summary>
        private int ArmorSubTypetoPlayerEquipment(int subtype)
        {
            switch (subtype) {
                case 0: // head
                    return 0;
                case 1: // arm
                    return 1;
                case 3: // boot
                    return 2;
                case 2: // glove
                    return 3;
            }
            return -1;
        }

        /// <summary>
        /// Sums artifactData.value[field] over the three artifact slots. When an artifact (type 6,
        /// subtype 3 to 5) is previewed, the slot equal to selLoadout uses the preview's data
        /// instead, even if that slot is empty: preview 5 in slot 23 with 3 and 4 stored in slots
        /// 22 and 24 gives 12.
        /// </summary>
        internal float GetArtifactVal(int field)
        {
            int selIdx = -1;
            if (p.upgrades.active && p.upgrades.switchItem != null) {
                LootDef lDef = LootCatalog.lootDef[p.upgrades.switchItem.lootIdx];
                if (lDef.type == 6) {
                    switch (lDef.subType) {
                        case 3:
                        case 4:
                        case 5:
                            int itemIdx = p.upgrades.switchItem.lootIdx;
                            selIdx = p.upgrades.selLoadout;
                            break;
                    }
                }
            }
            float amt = 0;
            for(int i = EQUIPMENT_ARTIFACT_1; i <= EQUIPMENT_ARTIFACT_3; i++) {
                if(selIdx == i) {
                    if(p.upgrades.switchItem.artifactData != null) {
                        amt += p.upgrades.switchItem.artifactData.value[field];
                    }
                } else {
                    if(equippedItem[i] > -1) {
                        PlayerItem pItem = invItem[equippedItem[i]];
                        if (pItem.artifactData != null) {
                            amt += pItem.artifactData.value[field];
                        }
                    }
                }
            }
            return amt;
        }

        /// <summary>
        /// Counts occurrences of the flag over both rings, the amulet and the dagger through
        /// GetLoot, each repeat on one item counting too, and maps 1 to 1, 2 to 1.25, 3 to 1.35 and
        /// 4 to 1.4. Zero, or more than four, gives 0.
        /// </summary>
        internal float GetCharmVal(int flag)
        {
            int flagCount = 0;
            for(int i = 0; i < 4; i++) {
                int reqSlot = 7 + i;
                if(i == 3) {
                    reqSlot = EQUIPMENT_DAGGER;
                }
                LootDef lDef = GetLoot(reqSlot);
                if (lDef != null && lDef.flags.Count > 0) {
                    for(int j = 0; j < lDef.flags.Count; j++) {
                        if(lDef.flags[j] == flag) {
                            switch (reqSlot) {
                                case EQUIPMENT_RING_1:
                                case EQUIPMENT_RING_2:
                                    flagCount++;
                                    break;
                                case EQUIPMENT_AMULET:
                                    flagCount++;
                                    break;
                                case EQUIPMENT_DAGGER:
                                    flagCount++;
                                    break;
                            }
                        }
                    }
                }
            }
            switch (flagCount) {
                case 1:
                    return 1;
                case 2:
                    return 1.25f;
                case 3:
                    return 1.35f;
                case 4:
                    return 1.4f;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Charm 15 adds 2.5 and charm 51 adds 3.1 per unit; the resist charm for the damage type
        /// adds 20 per unit, halved for type 0, plus the artifact field 18 to 23 that matches the
        /// type.
        /// </summary>
        internal float GetDefense(int damageType, bool scaled)
        {
            float defAmt = 0;
            defAmt += GetCharmVal(15) * 2.5f;
            defAmt += GetCharmVal(51) * 3.1f;
            float charmResistA = 20;
            switch (damageType) {
                case 1:
                    defAmt += charmResistA * GetCharmVal(1);
                    defAmt += GetArtifactVal(19);
                    break;
                case 0:
                    defAmt += charmResistA * GetCharmVal(0) * .5f;
                    defAmt += GetArtifactVal(18);
                    break;
                case 2:
                    defAmt += charmResistA * GetCharmVal(2);
                    defAmt += GetArtifactVal(20);
                    break;
                case 4:
                    defAmt += charmResistA * GetCharmVal(4);
                    defAmt += GetArtifactVal(22);
                    break;
                case 5:
                    defAmt += charmResistA * GetCharmVal(5);
                    defAmt += GetArtifactVal(23);
                    break;
                case 3:
                    defAmt += charmResistA * GetCharmVal(3);
                    defAmt += GetArtifactVal(21);
                    break;
            }

            // Each armor piece in slots 0 to 3 adds its field for the damage type times upMod.
            for (int i = 0; i < 4; i++) {
                LootDef armorDef = GetLoot(i);
                if (armorDef != null && armorDef.type == 0) {
                    // upMod is 1 plus 0.15 per upgrade, so a scaled upgrade of 4 gives 1.6, and
                    // unmet requirements quarter it.
                    float upMod = 1;
                    bool noSwitchItem = true;
                    // A switchLootIdx preview of the same armor slot uses the catalog base
                    // upgrade; a switchItem preview uses its own upgrade, scaled when asked.
                    if (p.upgrades.active && p.upgrades.switchLootIdx > -1) {
                        LootDef switchDef = LootCatalog.lootDef[p.upgrades.switchLootIdx];
                        if (switchDef.type == 0 && ArmorSubTypetoPlayerEquipment(switchDef.subType) == i) {
                            // armor
                            int baseUpgrade = LootCatalog.GetBaseUpgrade(p.upgrades.switchLootIdx);
                            upMod += baseUpgrade * .15f;
                            noSwitchItem = false;
                        }
                    } else if(p.upgrades.active && p.upgrades.switchItem != null) {
                        LootDef switchDef = LootCatalog.lootDef[p.upgrades.switchItem.lootIdx];
                        if (switchDef.type == 0 && ArmorSubTypetoPlayerEquipment(switchDef.subType) == i) {
                            // armor
                            upMod += (scaled ? GetScaledUpgrade(p.upgrades.switchItem.upgrade) : p.upgrades.switchItem.upgrade) * .15f;
                            noSwitchItem = false;
                        }
                    }
                    // Without a matching preview the stored item's upgrade applies, fetched
                    // through GetEquippedPlayerItem.
                    if (noSwitchItem) {
                        PlayerItem pItem = GetEquippedPlayerItem(i);
                        upMod += (scaled ? GetScaledUpgrade(pItem.upgrade) : pItem.upgrade) * .15f;
                    }

                    if(GetRequirementsFulfilled(armorDef) == false) {
                        upMod *= .25f;
                    }
                    switch (damageType) {
                        case 0:
                            defAmt += armorDef.lootField[0].fData * upMod;
                            break;
                        case 1:
                            defAmt += armorDef.lootField[1].fData * upMod;
                            break;
                        case 2:
                            defAmt += armorDef.lootField[2].fData * upMod;
                            break;
                        case 3:
                            defAmt += armorDef.lootField[3].fData * upMod;
                            break;
                        case 4:
                            defAmt += armorDef.lootField[4].fData * upMod;
                            break;
                        case 5:
                            defAmt += armorDef.lootField[5].fData * upMod;
                            break;
                    }
                }
            }

            Character c = p.GetCharacter();
            if(c != null && c.buffs.buff[16].duration > 0) {
                defAmt += 25;
            }
            // Below scaled level 100 each level adds 0.4, so level 50 adds 20; from 100 on it is
            // 40 plus 0.05 per level above, so level 120 adds 41.
            if(p.stats.scaledLevel < COSMETIC_IDX) {
                defAmt += p.stats.scaledLevel * .4f;
            } else {
                defAmt += 40 + ((p.stats.scaledLevel - COSMETIC_IDX) * .05f);  
            }
            return defAmt;
        }

        /// <summary>
        /// For local players, scans types 0 to 3 for the highest upgrade up to 10 and logs any
        /// upgrade above 10 instead of counting it; artifacts give a tier of upgrade / 2000, so
        /// 8500 is tier 4. Other players return the network values.
        /// </summary>
        internal int GetMaxItemUpgrade(out int maxArtifactTier)
        {
            if (p.isLocal) {
                // only really valid to query for local players
                int maxItemUpgrade = 0;
                maxArtifactTier = 0;
                for (int i = 0; i < invItem.Count; i++) {
                    if (invItem[i].lootIdx > -1) {
                        LootDef lDef = LootCatalog.lootDef[invItem[i].lootIdx];
                        switch (lDef.type) {
                            case 0:
                            case 3:
                            case 1:
                            case 2:
                                int upgrade = invItem[i].upgrade;
                                if (upgrade > maxItemUpgrade) {
                                    if (upgrade > 10) {
                                        ProjectMage.hud.GameConsole.WriteLine("Warning: item: " + invItem[i].lootIdx + " at " + i + " had upgrade " + invItem[i].upgrade, true);

                                        ProjectMage.hud.GameConsole.WriteLine(lDef.name, true);
                                    } else {
                                        maxItemUpgrade = upgrade;
                                    }
                                }
                                break;
                            case 6:
                                int tier = invItem[i].upgrade / 2000;
                                if (tier > maxArtifactTier) {
                                    maxArtifactTier = tier;
                                }
                                break;
                        }
                    }
                }
                return maxItemUpgrade;
            } else {
                maxArtifactTier = networkMaxArtifactTier;
                return networkMaxUpgrade;
            }
        }

        /// <summary>
        /// Restores the default caps and refreshes artifact data on every item that has it.
        /// </summary>
        internal void UnscaleMaxUpgrade()
        {
            maxScaledUpgrade = 10;
            maxScaledArtifactTier = 40;
            UpdateArtifactScaling();
        }

        /// <summary>
        /// Exact mode copies the targets. Otherwise the own maximum is lowered to the target when
        /// above it, then the upgrade cap becomes min(u + 1 + u / 4, 10) with integer division: own
        /// 8 against target 6 becomes 6, then 6 + 1 + 1 = 8. The tier cap is min(t + 4 + t / 4,
        /// 40), so tier 12 gives 19.
        /// </summary>
        internal void ScaleMaxUpgrade(int upgrade, int artifactTier, bool scaleExact = false)
        {
            if (scaleExact) {
                maxScaledUpgrade = upgrade;
                maxScaledArtifactTier = artifactTier;
            } else {
                int artifactTierA;
                int upgradeA = GetMaxItemUpgrade(out artifactTierA);

                if (upgradeA > upgrade) {
                    upgradeA = Math.Min(upgrade, 10);
                }
                if (artifactTierA > artifactTier) {
                    artifactTierA = Math.Min(artifactTier, 40);
                }
                // upgrade scaling
                maxScaledUpgrade = Math.Min(upgradeA + 1 + (upgradeA / 4), 10);
                // artifact scaling
                maxScaledArtifactTier = Math.Min(artifactTierA + 4 + (artifactTierA / 4), 40);
            }
            UpdateArtifactScaling();
        }

        /// <summary>
        /// Re-runs SetArtifactData on every item that has artifact data after the caps change.
        /// </summary>
        private void UpdateArtifactScaling()
        {
            for(int i = 0; i < invItem.Count; i++) {
                if(invItem[i].lootIdx > -1 && invItem[i].artifactData != null) {
                    invItem[i].SetArtifactData();
                }
            }
        }

        /// <summary>
        /// In an active colosseum the cap itself is returned whatever the item's upgrade, so
        /// upgrade 2 with cap 10 gives 10; otherwise the upgrade is clipped to the cap.
        /// </summary>
        internal int GetScaledUpgrade(int upgrade)
        {
            // check if we need scaling or not
            if (ColosseumMgr.IsActive) {
                return maxScaledUpgrade;
            } else {
                return Math.Min(upgrade, maxScaledUpgrade);
            }
        }

        /// <summary>
        /// Same rule as GetScaledUpgrade applied to artifact tiers and their cap.
        /// </summary>
        internal int GetScaledArtifactTier(int artifactTier)
        {
            if (ColosseumMgr.IsActive) {
                return maxScaledArtifactTier;
            } else {
                return Math.Min(artifactTier, maxScaledArtifactTier);
            }
        }

        /// <summary>
        /// Marks every known definition false, then true for each held with a positive count; keys
        /// are never removed. The loop runs over a copy of the keys because it writes to the
        /// dictionary.
        /// </summary>
        internal void UpdateHasItemList()
        {
            foreach(LootDef lootDef in hasItem.Keys.ToList()) {
                hasItem[lootDef] = false;
            }
            for (int i = 0; i < invItem.Count; i ++) {
                if (invItem[i].count > 0) {
                    hasItem[LootCatalog.lootDef[invItem[i].lootIdx]] = true;
                }
            }
        }

        /// <summary>
        /// Definitions never seen by UpdateHasItemList read as false.
        /// </summary>
        internal bool HasItem(LootDef lootDef)
        {
            bool hasI = false;
            hasItem.TryGetValue(lootDef, out hasI);
            return hasI;
        }

        /// <summary>
        /// A class rather than a struct, so list entries can be changed in place through
        /// lootRunicCooldown[i].cooldown.
        /// </summary>
        private class LootRunicCooldown
        {
            public int lootImg;
            public int magicIdx;
            public float cooldown;

            public LootRunicCooldown(int lootImg, int magicIdx, float cooldown) 
            {
                this.lootImg = lootImg;
                this.magicIdx = magicIdx;
                this.cooldown = cooldown;
            }
        }
    }
}
