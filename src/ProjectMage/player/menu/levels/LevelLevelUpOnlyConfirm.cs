/*
 * Confirmation step for LevelLevelUpOnly. It reads the chosen newLevel from screen 61, shows the
 * total cost and the same description lines as GetLevelStr, and on accept spends the XP, grants
 * the reward items and sets the new level. Cancel and a successful accept both go through
 * ReturnLevel, which reactivates screen 61 and keeps its newLevel and selection.
 */
using Chronicler.dialog;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using ProjectMage.character;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage.particles;

namespace ProjectMage.player.menu.levels
{
    public class LevelLevelUpOnlyConfirm : LevelBase
    {
       public const int HEADER_TEXT_DATA_IDX = 0;
       public const int FOOTER_TEXT_DATA_IDX = 1;
       public const int TEXT_LINES_DATA_IDX = 0;

       public LevelLevelUpOnlyConfirm(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

       public override void Activate()
       {
           text = new List<StringBuilder>();
           text.Add(new StringBuilder(DialogMgr.GetLocStr(810)));

           LevelLevelUpOnly levelLevelUpOnly = (LevelLevelUpOnly)player.menu.GetLevelByScreen(61);
           // The cost is recomputed from the level screen's newLevel, so it always matches the
           // target chosen there.
           long xp = levelLevelUpOnly.GetRequiredXP(levelLevelUpOnly.newLevel);
           text.Add(new StringBuilder(DialogMgr.GetLocStr(574) + ": " + xp.ToString()));

           blockText = new List<StringBuilder[]>();    
           List<StringBuilder> list = LevelLevelUpOnly.GetLevelStr(player, levelLevelUpOnly.newLevel);
           blockText.Add(list.ToArray());

           base.Activate();
       }

       public override void Update(Character character, float frameTime)
        {
            UpdateKeys();
        }

       /// <summary>
       /// Activating screen 61 resets its newLevel and rebuilds its fields, so newLevel and selY
       /// are saved first, written back afterwards, and UpdateFields runs again. After an accepted
       /// level-up stats.level equals the saved newLevel, so screen 61 then shows a zero cost.
       /// </summary>
       private void ReturnLevel()
       {
           Deactivate();
           LevelLevelUpOnly levelLevelUpOnly = (LevelLevelUpOnly)player.menu.GetLevelByScreen(61);
           int newLevel = levelLevelUpOnly.newLevel;
           int selY = levelLevelUpOnly.selY;
           levelLevelUpOnly.Activate();
           levelLevelUpOnly.newLevel = newLevel;
           levelLevelUpOnly.selY = selY;
           levelLevelUpOnly.UpdateFields();
       }

        private void UpdateKeys()
        {
            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    ReturnLevel();
                }
                if (player.keys.keyAccept)
                {
                    PlayConfirm();

                    LevelLevelUpOnly levelLevelUpOnly = (LevelLevelUpOnly)player.menu.GetLevelByScreen(61);
                    long xp = levelLevelUpOnly.GetRequiredXP(levelLevelUpOnly.newLevel);
                    // The same check as on screen 61 is made again before anything is spent. If it
                    // fails, the only effect is the confirm sound.
                    if (levelLevelUpOnly.newLevel > player.stats.level && xp > 0 && xp <= player.stats.xp)
                    {
                        Character playerChar = player.GetCharacter();
                        if (playerChar != null)
                        {
                            // Particle 107 is spawned 60 units above the character locally, and
                            // the same particle is sent as a network event.
                            ParticleManager.AddAdditiveParticle(107, playerChar.loc + new Common.Vector2(0, -60),
                                new Common.Vector2(), 1, 0, 0, 0, playerChar.ID);
                            NetworkEvents.OnAddParticle(5, 107, playerChar.loc + new Common.Vector2(0, -60),
                                new Common.Vector2(), 1, 0, 0, 0, playerChar.ID);
                        }

                        // XP is subtracted and rewards are computed from the old level, so
                        // stats.level must be assigned last. One black pearl is granted per level
                        // gained, and one gray pearl per multiple of 5 passed, matching
                        // GetLevelStr.
                        player.stats.xp -= xp;

                        player.AddItem("black_pearl", levelLevelUpOnly.newLevel - player.stats.level, false);

                        int num = 0;
                        for (int i = player.stats.level + 1; i <= levelLevelUpOnly.newLevel; i++)
                        {
                            if (i % 5 == 0)
                                num++;
                        }
                        if (num > 0)
                            player.AddItem("gray_pearl", num, false);

                        player.stats.level = levelLevelUpOnly.newLevel;

                        // The network is notified only after XP, items and level have all changed.
                        NetworkEvents.OnPlayerStatsChanged(player);

                        ReturnLevel();
                    }
                }
            }
        }
    }
}
