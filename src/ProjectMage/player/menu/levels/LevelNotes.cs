/*
 * Shows a scrollable notes page. The text comes from the remote config's notes when they exist,
 * otherwise from the local notes.txt. Activate fills and wraps the text. Update swaps in remote
 * notes once they arrive, scrolls the box and, on cancel, hands over to the screen 25 level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.character;
using Common;
using ProjectMage.loader;
using ProjectMage.gamestate;
using NetworkingCommon;

namespace ProjectMage.player.menu.levels
{
    public class LevelNotes : LevelBase
    {
        const int DATA_IDX_DESC = 0;

        int descComponentIdx = -1;
        /// <summary>
        /// Stays true until remote notes have been shown; while true, Update keeps checking for
        /// them.
        /// </summary>
        private bool needsToCheckNetwork = true;

        public LevelNotes(string strScreen, Player player)
        {
            Init(strScreen, player);

            // Looked up after Init, so it is valid only from here on.
            descComponentIdx = GetComponentIdx("Notes");
        }

        public override void Activate()
        {
            // Pads both lists to one slot so index 0 can be assigned.
            if (blockText == null) blockText = new List<StringBuilder[]>();
            while (blockText.Count < 1)
                blockText.Add(null);

            if (text == null) text = new List<StringBuilder>();
            while (text.Count < 1)
                text.Add(null);

            int charsPerLine = screen.uiComponent[descComponentIdx].GetCharsPerLine();

            string msg = "";
            if (RemoteConfigMgr.Instance.Notes != null)
            {
                msg = RemoteConfigMgr.Instance.Notes;
                needsToCheckNetwork = false;
            }
            else
            {
                // Reads the file line by line, joining the lines back together with "\r\n".
                System.IO.StreamReader streamRdr = Loader.GetStreamReader("notes.txt");

                while (!streamRdr.EndOfStream)
                    msg += streamRdr.ReadLine() + "\r\n";

                streamRdr.Close();
            }

            // The text is wrapped before base.Activate runs.
            blockText[DATA_IDX_DESC] = WordWrap.Wrap(player, msg, charsPerLine, 7);
            base.Activate();
        }

        internal override int GetTipType()
        {
            return 8;
        }

        public override void Update(Character character, float frameTime)
        {
            base.Update(character, frameTime);

            if (needsToCheckNetwork)
            {
                // Remote notes that arrive after activation replace the file text once, wrapped
                // the same way.
                if (RemoteConfigMgr.Instance.Notes != null)
                {
                    // update notes section to display the network notes
                    needsToCheckNetwork = false;

                    int charsPerLine = screen.uiComponent[descComponentIdx].GetCharsPerLine();
                    blockText[DATA_IDX_DESC] = WordWrap.Wrap(player, RemoteConfigMgr.Instance.Notes, charsPerLine, 7);
                }
            }

            if (CanInput())
            {
                if (player.keys.keyCancel)
                {
                    PlayCancel();
                    Deactivate();
                    // Closing this page activates the screen 25 level in its place.
                    player.menu.GetLevelByScreen(25).Activate();
                }

                UpdateTextBoxScroll(frameTime, descComponentIdx, DATA_IDX_DESC);
            }
        }
    }
}
