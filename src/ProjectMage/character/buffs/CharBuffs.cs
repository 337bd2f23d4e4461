/*
 * Tracks the timed buffs and debuffs on one character as a fixed array of CharBuff slots, one per
 * effect, indexed by the constants below. Each frame, Update first forces some effects on from
 * NPC, monster, mission and player state, then ticks every active slot. Other code applies effects
 * through SetBuff and removes them with Cleanse, Reset or SoftenBuff, while CharAttack cuts
 * chameleon short. Cleanse and CharAttack raise a network event unless passed false.
 * GetWeaponColor reads the slots and the equipped weapon to produce a tint.
 */
using System;
using System.Linq;
using LootHero.loot;
using Bestiary.monsters;
using Common;
using ProjectMage.gamestate;
using ProjectMage.player;

namespace ProjectMage.character.buffs
{
    public class CharBuffs
    {
        /// <summary>
        /// Owning character. Its ID, hp, indices and animation state are read throughout, and it is
        /// passed to each slot's SetBuff and Update.
        /// </summary>
        private Character c;

        /// <summary>
        /// One slot per effect, indexed by the constants below. Every slot exists from
        /// construction, and code here treats an effect as active while its duration is above zero.
        /// </summary>
        public CharBuff[] buff;

        /// <summary>
        /// Slot indices. GetWeaponColor scans BUFF_TAR_FIRE through BUFF_TAR_DARK as one contiguous
        /// range, so those five must stay consecutive.
        /// </summary>
        public const int BUFF_HEALING = 0;
        public const int DEBUFF_POISONED = 1;
        public const int DEBUFF_BURNING = 2;
        public const int DEBUFF_FROZEN = 3;
        public const int DEBUFF_ELECTRIFIED = 4;
        public const int BUFF_AMPED_WEAPON = 5;
        public const int BUFF_HAZEBURNT = 6;
        public const int BUFF_ELEM_WEAPON = 7;
        public const int DEBUFF_CONFUSED = 8;
        public const int DEBUFF_BLEEDING = 9;
        public const int DEBUFF_FUNGUSED = 10;
        public const int DEBUFF_CHILLED = 11;
        public const int DEBUFF_SHOCKED = 12;
        public const int DEBUFF_CURSED = 13;
        public const int DEBUFF_CENSER = 14;
        public const int BUFF_MP = 15;
        public const int BUFF_BLESS = 16;
        public const int BUFF_INVISIBLE = 17;
        public const int BUFF_SHADOW = 18;
        public const int BUFF_VAMPIRE = 19;
        public const int BUFF_CHAMELEON = 20;
        public const int BUFF_HEART = 21;
        public const int BUFF_INVINCIBLE = 22;
        public const int BUFF_STAMINA = 23;
        public const int BUFF_TAR_FIRE = 24;
        public const int BUFF_TAR_COLD = 25;
        public const int BUFF_TAR_POISON = 26;
        public const int BUFF_TAR_LIGHT = 27;
        public const int BUFF_TAR_DARK = 28;

        /// <summary>
        /// Array size. It must be one more than the highest index above, or the last slot would be
        /// out of range.
        /// </summary>
        public const int TOTAL_BUFFS = 29;

        public int chameleonImg;

        public CharBuffs(Character c)
        {
            this.c = c;

            buff = new CharBuff[TOTAL_BUFFS];
            for (int i = 0; i < buff.Length; i++)
            {
                // Each slot is given its own index.
                buff[i] = new CharBuff(i);
            }

            // These debuffs are threshold-based: while their build is below buildThresh,
            // SoftenBuff drains build rather than duration.
            buff[CharBuffs.DEBUFF_POISONED].threshhold = true;
            buff[CharBuffs.DEBUFF_CONFUSED].threshhold = true;
            buff[CharBuffs.DEBUFF_BLEEDING].threshhold = true;
            buff[CharBuffs.DEBUFF_SHOCKED].threshhold = true;
            buff[CharBuffs.DEBUFF_FROZEN].threshhold = true;
            buff[CharBuffs.DEBUFF_FUNGUSED].threshhold = true;
            buff[CharBuffs.DEBUFF_CURSED].threshhold = true;
            buff[CharBuffs.DEBUFF_CENSER].threshhold = true;
        }

        public void CharAttack(bool networkEvent = true)
        {
            // Attacking breaks chameleon by cutting any longer remaining time to one second, so it
            // ends shortly after rather than at once. A duration already at or under one second is
            // left alone, and no event is sent.
            if (buff[CharBuffs.BUFF_CHAMELEON].duration > 1f)
            {
                buff[CharBuffs.BUFF_CHAMELEON].duration = 1f;

                if (networkEvent == true)
                {
                    NetworkEvents.OnBuffCharAttack(c.ID);
                }
            }
        }
   
        /// <summary>
        /// Ends every effect, buffs and debuffs alike, by zeroing durations only. Other slot fields
        /// such as build are kept, and no network event is raised.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < buff.Length; i++)
            {
                buff[i].duration = 0f;
            }
        }

        /// <summary>
        /// Clears the eleven debuff slots only. Beneficial buffs, including the weapon and tar
        /// ones, keep running.
        /// </summary>
        public void Cleanse(bool networkEvent = true)
        {
            buff[CharBuffs.DEBUFF_POISONED].duration = 0f;
            buff[CharBuffs.DEBUFF_BURNING].duration = 0f;
            buff[CharBuffs.DEBUFF_FROZEN].duration = 0f;
            buff[CharBuffs.DEBUFF_ELECTRIFIED].duration = 0f;
            buff[CharBuffs.DEBUFF_CONFUSED].duration = 0f;
            buff[CharBuffs.DEBUFF_BLEEDING].duration = 0f;
            buff[CharBuffs.DEBUFF_FUNGUSED].duration = 0f;
            buff[CharBuffs.DEBUFF_CHILLED].duration = 0f;
            buff[CharBuffs.DEBUFF_SHOCKED].duration = 0f;
            buff[CharBuffs.DEBUFF_CURSED].duration = 0f;
            buff[CharBuffs.DEBUFF_CENSER].duration = 0f;

            if(networkEvent == true)
            {
                NetworkEvents.OnBuffCleanse(c.ID);
            }
        }

        /// <summary>
        /// Overload for the case with no extra build. The parameter named buff shadows the field,
        /// hence this.buff.
        /// </summary>
        public void SetBuff(int buff, float val, float duration)
        {
            this.buff[buff].SetBuff(val, duration, c, 0f);
        }

        public void SetBuff(int buff, float val, float duration, float addBuild)
        {
            this.buff[buff].SetBuff(val, duration, c, addBuild);
        }

        public void Update(float frameTime)
        {
            // An NPC marked hazeburnt in its dialog data gets a one-second hazeburnt buff renewed
            // each time the last one runs out, so it stays on while the flag holds.
            if (c.npcIdx > -1 && 
                Chronicler.dialog.DialogMgr.npcDialog[c.npcIdx].hazeburnt == true &&
                buff[CharBuffs.BUFF_HAZEBURNT].duration <= 0f)
            {
                SetBuff(CharBuffs.BUFF_HAZEBURNT, 1f, 1f);
            }
            
            // Catalog entry for this character's monster kind, used by the shadow, hazeburnt and
            // max hp checks below.
            MonsterDef monster = MonsterCatalog.monsterDef[c.monsterIdx];
            
            // Shadow monsters have the shadow buff topped back up to two seconds whenever it drops
            // below one, so it never lapses.
            if (monster.gameMonster.shadow && 
                buff[CharBuffs.BUFF_SHADOW].duration < 1f)
            {
                buff[CharBuffs.BUFF_SHADOW].duration = 2f;
            }

            for (int i = 0; i < buff.Length; i++)
            {
                if (buff[i].duration > 0f)
                {
                    // Once the character has no hp left, active effects are cut off instead of
                    // ticked, so none of them run their per-frame Update on a dead character.
                    if (c.hp <= 0f)
                    {
                        buff[i].duration = 0f;
                    }
                    else
                    {
                        buff[i].Update(c, frameTime);
                    }
                }
            }

            // The remaining hazeburnt triggers apply only while the character is not in its dying
            // phase. Each renews a one-second buff once the current one has ended.
            if (c.dyingFrame <= 0f)
            {
                if ((monster.gameMonster.hazeBurnt == true
                    || monster.gameMonster.refractWraith == true) &&
                    buff[CharBuffs.BUFF_HAZEBURNT].duration <= 0f)
                {
                    SetBuff(CharBuffs.BUFF_HAZEBURNT, 1f, 1f);
                }

                // For monsters of type 3, this trigger also needs a positive first monster field
                // value and the switch animation playing at that moment.
                if (monster.type == 3 &&
                    monster.monsterField[0].iData > 0 && buff[CharBuffs.BUFF_HAZEBURNT].duration <= 0f &&
                    c.anim.animName == "switch")
                {
                    SetBuff(CharBuffs.BUFF_HAZEBURNT, 1f, 1f);
                }

                if (monster.type == 5 &&
                    c.flag != null)
                {
                    if (monster.flags.Contains(1) == true
                        || monster.flags.Contains(2) == true)
                    {
                        // Requires an active mission whose type is 0. With no active mission
                        // (index -1), the check stops before the mission catalog is indexed.
                        if (buff[CharBuffs.BUFF_HAZEBURNT].duration <= 0f && GameSessionMgr.gameSession.activeMission > -1 && 
                            Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() == 0)
                        {
                            SetBuff(CharBuffs.BUFF_HAZEBURNT, 1f, 1f);
                        }
                    }
                }
            }

            if (c.playerIdx > -1)
            {
                Player player = c.GetPlayer();

                // A hazeburnt player has hp clamped to three quarters of max every frame unless
                // menu screen 8 is active. For example, a max of 200 caps hp at 150.
                if (player.stats.hazeburnt == true
                    && player.menu.GetLevelByScreen(8).IsActive() == false)
                {
                    float maxHP = monster.gameMonster.GetMaxHP(c);
                    if (c.hp > maxHP * 0.75f)
                    {
                        c.hp = maxHP * 0.75f;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the weapon tint as a base color scaled by an intensity mult. The first active tar
        /// buff in index order wins outright and returns at once, ignoring the weapon and parry.
        /// Otherwise the amped and elemental weapon buffs set the intensity, the equipped weapon's
        /// loot flags pick the color, and a parry adds a white flash.
        /// </summary>
        internal Vector3 GetWeaponColor()
        {
            // Neutral gray base, used when no tar buff is active and the weapon matches none of
            // the flags below.
            Vector3 clr = new Vector3(0.5f, 0.5f, 0.5f);
            float mult = 0f;

            for (int i = CharBuffs.BUFF_TAR_FIRE; i <= CharBuffs.BUFF_TAR_DARK; ++i)
            {
                if (buff[i].duration > 0f)
                {
                    // Intensity ramps in over the first 0.25 s and fades out over the last second.
                    // Example: with maxDuration 10 and duration 9.9, min(9.9,1)=1 is multiplied by
                    // (10-9.9)*4=0.4, so fire tints (0.8,0.2,0). At duration 0.5 the intensity is
                    // 0.5.
                    float mult2 = buff[i].duration;
                    if (mult2 > 1f)
                    {
                        mult2 = 1f;
                    }

                    if (buff[i].duration > buff[i].maxDuration - 0.25f)
                    {
                        mult2 *= (buff[i].maxDuration - buff[i].duration) * 4f;
                    }

                    if (mult2 > mult)
                    {
                        mult = mult2;
                    }

                    switch (i)
                    {
                        case CharBuffs.BUFF_TAR_FIRE:
                            clr = new Vector3(2f, 0.5f, 0f);
                            break;
                        case CharBuffs.BUFF_TAR_COLD:
                            clr = new Vector3(0f, 0.5f, 2f);
                            break;
                        case CharBuffs.BUFF_TAR_POISON:
                            clr = new Vector3(-2f, 1f, -2f);
                            break;
                        case CharBuffs.BUFF_TAR_LIGHT:
                            clr = new Vector3(2f, 2f, 0f);
                            break;
                        case CharBuffs.BUFF_TAR_DARK:
                            clr = new Vector3(0.15f, -1f, 0.15f);
                            break;
                    }

                    return new Vector3(clr.X * mult, clr.Y * mult, clr.Z * mult);
                }
            }

            // The amped and elemental weapon buffs only set intensity, and the stronger of the two
            // is kept. Each fades out over the last second and ramps in over the first 0.5 s, at
            // half the tar rate. With both inactive, mult stays 0, so the tint is black unless a
            // parry adds to it.
            for (int i = 0; i < 2; ++i)
            {
                int buffIdx = CharBuffs.BUFF_AMPED_WEAPON;
                if (i == 1)
                {
                    buffIdx = CharBuffs.BUFF_ELEM_WEAPON;
                }

                float mult2 = buff[buffIdx].duration;
                if (mult2 > 1f)
                {
                    mult2 = 1f;
                }

                if (buff[buffIdx].duration > buff[buffIdx].maxDuration - 0.5f)
                {
                    mult2 *= (buff[buffIdx].maxDuration - buff[buffIdx].duration) * 2f;
                }

                if (mult2 > mult)
                {
                    mult = mult2;
                }
            }

                    
            if (c.playerIdx > -1)
            {
                Player p = PlayerMgr.player[c.playerIdx];
                // The gray base is replaced only when a weapon is equipped (its slot holds an
                // inventory index) and it maps to a valid loot entry. In that case its first
                // matching flag, in the order below, picks the color.
                if (p.equipment.equippedItem[p.equipment.GetWeaponSlotIdx()] > -1)
                {
                    PlayerItem pItem = p.equipment.invItem[p.equipment.equippedItem[p.equipment.GetWeaponSlotIdx()]];

                    if (pItem.lootIdx > -1 && pItem.lootIdx < LootCatalog.lootDef.Count)
                    {
                        LootDef lootDef = LootCatalog.lootDef[pItem.lootIdx];
                        if (lootDef.HasFlag(0) == true)
                        {
                            clr = new Vector3(2f, 0.5f, 0f);
                        }
                        else if (lootDef.HasFlag(37) == true)
                        {
                            clr = new Vector3(1f, 0.6f, 0.2f);
                        }
                        else if (lootDef.HasFlag(13) == true)
                        {
                            clr = new Vector3(0f, 0.5f, 2f);
                        }
                        else if (lootDef.HasFlag(38) == true)
                        {
                            clr = new Vector3(0f, 0.5f, 2f);
                        }
                        else if (lootDef.HasFlag(3) == true)
                        {
                            clr = new Vector3(-2f, 1f, -2f);
                        }
                        else if (lootDef.HasFlag(42) == true)
                        {
                            clr = new Vector3(1f, 0f, 1f);
                        }
                        else if (lootDef.HasFlag(16) == true)
                        {
                            clr = new Vector3(2f, 1f, 2f);
                        }
                        else if (lootDef.HasFlag(37) == true)
                        {
                            clr = new Vector3(2f, 1f, 2f);
                        }
                        else if (lootDef.HasFlag(20) == true)
                        {
                            clr = new Vector3(0.15f, -1f, 0.15f);
                        }
                        else if (lootDef.HasFlag(41) == true)
                        {
                            clr = new Vector3(1f, 0f, 0f);
                        }
                        else if (lootDef.HasFlag(2) == true)
                        {
                            clr = new Vector3(2f, 2f, 0f);
                        }
                        else if (lootDef.HasFlag(17) == true)
                        {
                            clr = new Vector3(0.5f, 0f, 0f);
                        }
                        else if (lootDef.HasFlag(41) == true)
                        {
                            clr = new Vector3(0.5f, 0f, 0f);
                        }
                        else if (lootDef.HasFlag(5))
                        {
                            clr = new Vector3(1f, 0.8f, 0.5f);
                        }
                        else if (lootDef.HasFlag(6))
                        {
                            clr = new Vector3(0.8f, 0.5f, 0.2f);
                        }
                        else if (lootDef.HasFlag(18))
                        {
                            clr = new Vector3(0.8f, 0.2f, 0.8f);
                        }
                        else if (lootDef.HasFlag(10))
                        {
                            clr = new Vector3(0.6f, 0.1f, 0.1f);
                        }
                        else if (lootDef.HasFlag(9))
                        {
                            clr = new Vector3(2f, 0.3f, 0.4f);
                        }
                        else if (lootDef.HasFlag(54))
                        {
                            clr = new Vector3(0.5f, 0.8f, 1f);
                        }
                        else if (lootDef.HasFlag(55))
                        {
                            clr = new Vector3(1f, 1f, 0.5f);
                        }
                    }
                }
            }

            // A parry adds white to the color and raises intensity by the remaining parry time, so
            // even an otherwise dark weapon brightens. For example, a gray base with mult 0 and
            // parryFrame 0.5 yields (0.75,0.75,0.75).
            if (c.update.parryFrame > 0f)
            {
                clr += new Vector3(1f, 1f, 1f);
                mult += c.update.parryFrame;
            }

            return new Vector3(clr.X * mult, clr.Y * mult, clr.Z * mult);
        }

        /// <summary>
        /// Reduces an effect by val. A threshold debuff still building up loses build instead of
        /// time. Otherwise duration drops by val and powerUsed grows by the same fraction of power:
        /// with power 10, maxDuration 5 and val 1, powerUsed rises by 2. Duration is not clamped
        /// here and can go below zero.
        /// </summary>
        internal void SoftenBuff(int idx, float val)
        {
            if (buff[idx].threshhold
                && buff[idx].build < buff[idx].buildThresh)
            {
                buff[idx].build -= val;
            }
            else
            {
                buff[idx].duration -= val;
                buff[idx].powerUsed += buff[idx].power * (val / buff[idx].maxDuration);
            }
        }

    }
}
