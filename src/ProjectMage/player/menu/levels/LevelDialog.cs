/*
 * Shows one dialog line from another character. SetText sets the speaker's talk timer from the
 * text length and strips a trailing CR or CRLF and leading spaces. Text wrapped in braces or
 * full-width parentheses loses them and switches to special text mode 1. The result is wrapped
 * into a single block.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Text;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hud;

namespace ProjectMage.player.menu.levels
{
  public class LevelDialog : LevelBase
  {
    public LevelDialog(string strScreen, Player player)
    {
      this.Init(strScreen, player);
      this.remotePlayerDraw = true;
    }

    public void SetText(string dialog, Character other)
    {
      // Talk time grows with length, so 60 characters give 2.0.
      other.draw.talkFrame = dialog.Length / 30.0f;
      this.specialTextMode = 0;

      // Removing one character from a trailing CRLF leaves a CR, which the next check removes.
      if (dialog.EndsWith("\r\n"))
        dialog = dialog.Substring(0, dialog.Length - 1);
      if (dialog.EndsWith("\r"))
        dialog = dialog.Substring(0, dialog.Length - 1);
      if (dialog.StartsWith(" "))
        dialog = dialog.TrimStart(new char[] { ' ' });
      
      if ((dialog.StartsWith("{") && dialog.EndsWith("}")) || 
        (dialog.StartsWith("（") && dialog.EndsWith("）")) )
      {
        //strip {}, texmode to 1
        dialog = dialog.Substring(1, dialog.Length - 2);
        this.specialTextMode = 1;
      }

      this.blockText = new List<StringBuilder[]>();
      this.blockText.Add(WordWrap.Wrap(player, dialog, 50, 1));      
    }
  }
} // namespace ProjectMage
