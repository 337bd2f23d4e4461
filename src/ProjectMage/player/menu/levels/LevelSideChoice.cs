/*
 * Three-row menu for a final choice: climb or devour the character at interactCharIdx, or cancel.
 * Accepting either of the first two rows runs the matching static method, then reports the game
 * end over the network. Both static methods link the player's character to the other one through
 * grab fields, copy its facing and start the outro, with 1 for climb and 0 for devour. SetChoice
 * stores a choice mode and the option labels, and accept acts only in mode 0.
 */
using ProjectMage.character;
using System.Collections.Generic;
using System.Text;
using Seltenix.UIFormat;
using Seltenix;
using Microsoft.Xna.Framework;
using ProjectMage.particles;
using Chronicler.dialog;

namespace ProjectMage.player.menu.levels
{
    public class LevelSideChoice : LevelMenuListBase
    {
        /// <summary>
        /// Row indexes compared with selY. The first two are also passed to NetworkEvents.OnGameEnd
        /// as the ending kind.
        /// </summary>
        public const int DIVINE_CLIMB = 0;
        public const int DIVINE_DEVOUR = 1;
        private const int DIVINE_CANCEL = 2;

        public const int CHOICE_DIVINE_TREE = 0;
        
        /// <summary>
        /// Mode set by SetChoice; accept does something only while it is 0 (CHOICE_DIVINE_TREE).
        /// </summary>
        public int choice;
        /// <summary>
        /// Index into CharMgr.character. Below 0, the climb and devour rows only close the menu.
        /// </summary>
        public int interactCharIdx;

        public LevelSideChoice(string strScreen, Player player)
        {
            Init(strScreen, player);
        }

        public override void Init(string strScreen, Player player)
        {
            base.Init(strScreen, player);

            Dictionary<int, string> buttonText = new Dictionary<int, string>();
            buttonText.Add(10, DialogMgr.GetLocStr(560));
            buttonText.Add(16, DialogMgr.GetLocStr(607));
            buttonText.Add(23, DialogMgr.GetLocStr(617));

            text = new List<StringBuilder>();
            text.Add(DialogMgr.GetLocString(817));

            CreateList(0, buttonText);
        }

        public override void Activate()
        {
            base.Activate();
        }

        /// <summary>
        /// Replaces blockText with a single array holding one StringBuilder per option, in order.
        /// </summary>
        public void SetChoice(int choice, List<string> options)
        {
            this.choice = choice;
            blockText = new List<StringBuilder[]>();
            StringBuilder[] list = new StringBuilder[options.Count];
            for (int i = 0; i < options.Count; i++)
                list[i] = new StringBuilder(options[i]);
            blockText.Add(list);
        }

        public override void Update(Character character, float frameTime)
        {
            int initSelY = selY;

            base.Update(character, frameTime);

            if (CanInput())
            {
                if (selY != initSelY)
                    PlaySelect();

                if (player.keys.keyCancel)
                {
                    Deactivate();
                    PlayCancel();
                }
                else if (player.keys.keyAccept)
                {
                    // The local copy is overwritten with selY, so the switch acts on the selected
                    // row.
                    int targetChoice = choice;

                    if (targetChoice == 0)
                    {
                        targetChoice = selY;
                        switch (targetChoice)
                        {
                            case DIVINE_CLIMB:
                                Deactivate();
                                PlayAccept();
                                // The menu closes before the ending starts. Without a target, only
                                // the close and the sound happen.
                                if (interactCharIdx > -1)
                                {
                                    Character slain = CharMgr.character[interactCharIdx];
                                    LevelSideChoice.DivineClimb(player, slain);
                                    NetworkEvents.OnGameEnd(DIVINE_CLIMB, slain);
                                }
                                break;
                            case DIVINE_DEVOUR:
                                Deactivate();
                                PlayAccept();
                                if (interactCharIdx > -1)
                                {
                                    Character slain = CharMgr.character[interactCharIdx];
                                    LevelSideChoice.DivineDevour(player, slain);
                                    NetworkEvents.OnGameEnd(DIVINE_DEVOUR, slain);
                                }
                                break;
                            case DIVINE_CANCEL:
                                Deactivate();
                                PlayCancel();
                                break;
                        }
                    }
                }
            }
        }

        public static void DivineDevour(Player player, Character other)
        {
            // The other character becomes the satellite of the player's character, both lock flags
            // are cleared, and the player takes its facing. PlayerPrompts.ConsumeCharacter runs
            // before outro 0 starts.
            other.anim.SetAnim("subdued", false, true);

            Character playerChar = player.GetCharacter();
            other.grabSatellite = playerChar.ID;
            playerChar.grabAnchor = other.ID;
            playerChar.lastGrabAnchor = other.ID;
            other.grabLockImAnchor = false;
            playerChar.grabLockImAnchor = false;

            playerChar.face = other.face;

            PlayerPrompts.ConsumeCharacter(player, other);

            ProjectMage.gamestate.outro.OutroManager.Init(0);
        }

        public static void DivineClimb(Player player, Character other)
        {
            // Uses the same linking as DivineDevour, but the other character plays 'climbed' and
            // the player 'treeclimb', with no consume step, before outro 1.
            other.anim.SetAnim("climbed", false, true);

            Character playerChar = player.GetCharacter();
            other.grabSatellite = playerChar.ID;
            playerChar.grabAnchor = other.ID;
            playerChar.lastGrabAnchor = other.ID;
            other.grabLockImAnchor = false;
            playerChar.grabLockImAnchor = false;

            playerChar.face = other.face;
            playerChar.anim.SetAnim("treeclimb", false, true);

            ProjectMage.gamestate.outro.OutroManager.Init(1);
        }
    }
}
