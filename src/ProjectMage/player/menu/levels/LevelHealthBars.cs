/*
 * Refreshes the three HUD bars and the consumable name each frame from character and player state.
 * Each bar keeps a displayed value (pProg) that eases toward the real value, so drains and refills
 * animate. The hit-point bar also carries an overlay (deProg) whose target size depends on the
 * haze chaos phase or the hazeburnt flag. The third bar follows rage or mp depending on the
 * equipped weapon's flags and is empty otherwise. The name text is rebuilt only when the selected
 * consumable's item changes, tracked through pConsumableLootIdx.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Chronicler;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using LootHero.loot;
using ProjectMage.player;
using Steamworks;

namespace ProjectMage.player.menu.levels
{
    public class LevelHealthBars : LevelBase
    {
        const int BAR_HP = 0;
        const int BAR_MP = 1;
        const int BAR_CHARGE = 2;
        const int TOTAL_BARS = 3;

        const int TEXT_NAME = 0;
        const int CONSUMABLE_SLOT_OFFSET = 9;
        const int FLAG_WEAPON_USES_RAGE = 21;
        const int FLAG_WEAPON_USES_MP = 22;

        /// <summary>
        /// Loot index of the consumable whose name is shown; -1 means none, so the next equipped
        /// consumable always rebuilds the name.
        /// </summary>
        int pConsumableLootIdx = -1;

        public LevelHealthBars(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(String strScreen, Player player)
        {
            base.Init(strScreen, player);
            // Reset on every Init so a reinitialized HUD does not keep a stale consumable name.
            pConsumableLootIdx = -1;
        }

        public override void Update(Character character, float frameTime)
        {
            base.Update(character, frameTime);

            // init
            if (bars == null)
            {
                bars = new List<LevelBase.Bar>();
            }
            // Pads the list to three entries so the fixed bar indices below are always valid.
            while (bars.Count < TOTAL_BARS)
            {
                bars.Add(new Bar());
            }

            // hp
            float deFillSpeed = 20f;
            float max = character.stats.GetMaxHP();
            bool inChaos = new Boolean();
            // Chaos applies only when a haze phase is running in chaos mode and this instance is
            // the host or in remote co-op.
            inChaos = ((ProjectMage.gamestate.GameSessionMgr.gameSession.HazePhaseFrame > 0) &&
                (ProjectMage.gamestate.GameSessionMgr.gameSession.HazeMode == ProjectMage.gamestate.GameSession.HazePhaseMode.Chaos) &&
                (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode()));

            float deprog = 0;
            Common.Color deProgColor = new Color(0.5f, 0.6f, 1.0f, 1.0f);

            if (inChaos == true)
            {
                // In chaos the overlay target is half of max HP, e.g. max 200 gives 100. Hazeburnt
                // alone gives a quarter (50), and otherwise the target is 0.
                deprog = (max * 0.5f);
                deProgColor = new Color(0.5f, 0.0f, 0.9f, 1.0f);
            }
            else if (player.stats.hazeburnt == true)
            {
                deprog = max * 0.25f;
            }

            // The overlay moves toward its target at 20 per unit of frameTime and is clamped so it
            // never overshoots, e.g. dropping from 100 to 0 takes 5 units.
            float updateDeVal = bars[BAR_HP].deProg;
            if (updateDeVal > deprog)
            {
                updateDeVal -= frameTime * deFillSpeed;
                if (updateDeVal < deprog)
                {
                    updateDeVal = deprog;
                }
            }
            else if (updateDeVal < deprog)
            {
                updateDeVal += frameTime * deFillSpeed;
                if (updateDeVal > deprog)
                {
                    updateDeVal = deprog;
                }
            }

            // The previous displayed value is capped at the new maximum so a lowered max does not
            // leave the bar overfilled.
            bars[BAR_HP] = new Bar(character.hp,
                Math.Min(bars[BAR_HP].pProg, max), max, updateDeVal, deProgColor);

            // mp
            max = character.stats.GetMaxStamina();
            bars[BAR_MP] = new Bar(character.stamina,
                Math.Min(bars[BAR_MP].pProg, max), max);

            // ranged/charge
            bool uses_rage = false;
            bool uses_mp = false;
            // A negative entry in the weapon slot means nothing is equipped, which leaves both
            // flags false.
            if (player.equipment.equippedItem[player.equipment.GetWeaponSlotIdx()] > -1)
            {
                PlayerItem weapon = player.equipment.GetEquippedPlayerItem(player.equipment.GetWeaponSlotIdx());
                LootDef def = LootCatalog.lootDef[weapon.lootIdx];

                if (def.flags.Contains(FLAG_WEAPON_USES_RAGE))
                {
                    uses_rage = true;
                }
                if (def.flags.Contains(FLAG_WEAPON_USES_MP))
                {
                    uses_mp = true;
                }
            }

            // Rage wins when a weapon has both flags.
            if (uses_rage)
            {
                max = player.stats.GetMaxRage();
                bars[BAR_CHARGE] = new Bar(character.rage,
                Math.Min(bars[BAR_CHARGE].pProg, max), max);
            }
            else if (uses_mp)
            {
                max = player.stats.GetMaxMP(true);
                bars[BAR_CHARGE] = new Bar(character.mp,
                Math.Min(bars[BAR_CHARGE].pProg, max), max);
            }
            else
            {
                // Without a rage or mp weapon the bar shows 0 of 10 while its old displayed value
                // drains away.
                bars[BAR_CHARGE] = new Bar(0,
                bars[BAR_CHARGE].pProg, 10);
            }

            // fill speeds
            for (int i = 0; i < TOTAL_BARS; i++)
            {
                // Speed is a fifth of the bar's max per unit of frameTime when draining, and twice
                // that when filling. For max 100, a full drain takes 5 units and a full refill
                // 2.5. Each step is clamped to the real value.
                deFillSpeed = (float)bars[i].max / 5;
                float pProg = bars[i].pProg;
                if (pProg > bars[i].prog)
                {
                    pProg -= frameTime * deFillSpeed;
                    if (pProg < bars[i].prog)
                    {
                        pProg = bars[i].prog;
                    }
                }
                else if (pProg < bars[i].prog)
                {
                    pProg += frameTime * deFillSpeed * 2;
                    if (pProg > bars[i].prog)
                    {
                        pProg = bars[i].prog;
                    }
                }
                // Rebuilt with the new displayed value while keeping each bar's overlay value and
                // color.
                bars[i] = new Bar(bars[i].prog,
                        pProg, bars[i].max, bars[i].deProg, bars[i].deProgColor);
            }

            // consumables
            if (text == null)
            {
                text = new List<StringBuilder>();
            }
            if (text.Count < 1)
            {
                text.Add(new StringBuilder());
            }
            // The consumable slot for the selected tool sits 9 entries after it in equippedItem; a
            // negative entry means the slot is empty.
            if (player.equipment.equippedItem[(player.equipment.selTool + CONSUMABLE_SLOT_OFFSET)] > -1)
            {
                PlayerItem playerItem = player.equipment.invItem[player.equipment.equippedItem[(player.equipment.selTool + CONSUMABLE_SLOT_OFFSET)]];
                // The name is rebuilt only when the item changes, not every frame.
                if (playerItem.lootIdx != pConsumableLootIdx)
                {
                    pConsumableLootIdx = playerItem.lootIdx;
                    LootDef def = LootCatalog.lootDef[playerItem.lootIdx];
                    text[TEXT_NAME] = new StringBuilder(def.title[Game1.language]);
                }
            }
            else if (text[TEXT_NAME] != null)
            {
                // Clearing the name also resets the tracked index, so the next consumable is shown
                // even if it is the same item.
                text[TEXT_NAME] = null;
                pConsumableLootIdx = -1;
            }

        }
    }
}
