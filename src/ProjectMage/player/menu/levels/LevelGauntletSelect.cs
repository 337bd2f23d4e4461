/*
 * Lists gauntlet start points in steps of five tiers up to the player's current gauntlet tier,
 * followed by a final back entry. Accepting a start point records its start tier, opens the
 * mid-choice screen with the co-op matchmaking choice key and this level's checkpoint index, and
 * freezes this menu. Cancel or the back entry closes this menu and unfreezes the arena checkpoint
 * screen.
 */
using System.Text;
using Chronicler.dialog;
using ProjectMage.character;
using Common;
using ProjectMage.gamestate;
namespace ProjectMage.player.menu.levels
{
    public class LevelGauntletSelect : LevelBase
    {
        //context
        public int checkpointCharIdx;

        public LevelGauntletSelect(string strScreen, Player player)
        {
            Init(strScreen, player);          
        }
        public void Init()
        {
            text = new System.Collections.Generic.List<System.Text.StringBuilder>();
            this.text.Add(DialogMgr.GetLocString(741));
            SetDestinations();

        }
        public void SetDestinations()
        {
            if (blockText == null) { blockText = new System.Collections.Generic.List<StringBuilder[]>(); }
            if (blockText.Count < 1) { blockText.Add(null); }
            if (icons == null) { icons = new System.Collections.Generic.List<int>(); }
            icons.Clear();
            var text = new System.Collections.Generic.List<StringBuilder>();
            int tier = ProjectMage.gamestate.arenastate.GauntletMgr.GetGauntletTier();
            // There is one entry per five tiers. With tier 12, i runs 0, 5, 10, giving entries
            // numbered 1, 6 and 11. With tier 0 only the back entry remains.
            for(int i = 0; i < tier; i+=5)
            {
                string str = LocStrings.GetLocStr(1066).Replace("[n]", (i + 1).ToString());
                text.Add(new StringBuilder(str));
                icons.Add(15);
            }
            text.Add(DialogMgr.GetLocString(479));
            icons.Add(23);
            blockText[0] = text.ToArray();
        }
        public override void Update(Character character, float frameTime)
        {
            // The selection is captured before base.Update can move it, so a change can play the
            // select sound.
            int tempSelY = selY;
            base.Update(character, frameTime);
            
            if (CanInput())
            {
                if(tempSelY != selY) { this.PlaySelect(); }
                if (player.keys.keyCancel) 
                { 
                    this.PlayCancel();
                    Deactivate();
                    this.player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT).frozen = false;
                }
                else if(player.keys.keyAccept)
                {
                    this.PlayAccept();
                    // The last row is the back option that SetDestinations adds after the loop,
                    // and it acts like cancel.
                    if(selY == blockText[0].Length - 1)
                    {
                        PlayCancel();
                        Deactivate();
                        this.player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT).frozen = false;
                        return;
                    }
                    
                    int key = LevelMidChoice.CHOICE_START_MATCHMAKING_COOP;
                    // The row index maps back to its first tier, so row 2 starts at tier 10.
                    GameSessionMgr.gameSession.gauntletMgr.startTier = selY * 5;
                    LevelMidChoice level = ((LevelMidChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE));
                    level.SetChoice(key, DialogMgr.GetLocStr(1142), DialogMgr.GetLocStr(1121), DialogMgr.GetLocStr(834));
                    level.Activate();
                    // checkpointCharIdx is copied onto the choice level after it is activated,
                    // alongside the choice strings.
                    level.checkpointCharIdx = checkpointCharIdx;
                    frozen = true;
                }
            }
        }
    }
}
