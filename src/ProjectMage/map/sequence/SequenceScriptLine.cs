/*
 * Parses one space-separated script line into a command code plus an optional integer argument for
 * SequenceScript. The first token picks the command, and only setduration reads a second token.
 */
using System;

namespace ProjectMage.map.sequence
{
    public class SequenceScriptLine
    {
        public const int COMMAND_SET_DURATION = 0;
        public const int COMMAND_SET_TRIGO = 1;
        public const int COMMAND_STOP = 2;
        public const int COMMAND_IS_WOOD_DOOR = 3;
        public const int COMMAND_IS_LADDER = 4;
        public const int COMMAND_IS_STONE_DOOR = 5;
        public const int COMMAND_TAPER = 6;
        public const int COMMAND_DARKEN = 7;

        public int command;
        public int iParam;
        public string sParam;

        public SequenceScriptLine(string script)
        {
            // An empty line becomes command -1, which matches none of the constants.
            if (script == "")
            {
                command = -1;
                return;
            }

            // Splits on single spaces, so a doubled space leaves an empty token: "setduration  50"
            // reads an empty second token.
            string[] split = script.Split(' ');
            string test = split[0];

            // Keywords match exactly and are case-sensitive.
            switch (test)
            {
                case "setduration":
                    SetICommand(SequenceScriptLine.COMMAND_SET_DURATION, split);
                    break;
                case "settrigo":
                    SetCommand(SequenceScriptLine.COMMAND_SET_TRIGO);
                    break;
                case "stop":
                    SetCommand(SequenceScriptLine.COMMAND_STOP);
                    break;
                case "iswooddoor":
                    SetCommand(SequenceScriptLine.COMMAND_IS_WOOD_DOOR);
                    break;
                case "isstonedoor":
                    SetCommand(SequenceScriptLine.COMMAND_IS_STONE_DOOR);
                    break;
                case "isladder":
                    SetCommand(SequenceScriptLine.COMMAND_IS_LADDER);
                    break;
                case "taper":
                    SetCommand(SequenceScriptLine.COMMAND_TAPER);
                    break;
                case "darken":
                    SetCommand(SequenceScriptLine.COMMAND_DARKEN);
                    break;
            }
        }

        private void SetCommand(int command)
        {
            this.command = command;
        }

        private void SetICommand(int command, string[] s)
        {
            this.command = command;
            SetIParam(s);
        }

        private void SetSCommand(int command, string[] s)
        {
            this.command = command;
            SetSParam(s);
        }

        private void SetIParam(string[] s)
        {
            // With no second token, iParam keeps its default of 0.
            if (s.Length > 1)
            {
                try
                {
                    // A second token that is not a valid Int32 throws and is caught, leaving
                    // iParam at 0; the empty token in the doubled-space example fails this way.
                    iParam = Convert.ToInt32(s[1]);
                }
                catch
                {
                }
            }
        }

        private void SetSParam(string[] s)
        {
            if (s.Length > 1)
            {
                try
                {
                    sParam = s[1];
                }
                catch
                {
                }
            }
        }
    }
}
