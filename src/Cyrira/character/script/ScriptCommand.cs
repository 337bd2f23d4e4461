/*
 * Holds one script instruction as a command number with an integer parameter and a string
 * parameter, each stored exactly as passed.
 */
using System;

namespace Cyrira.character.script
{
    public class ScriptCommand
    {
        public int command;
        public int iParam;
        public String sParam;

        public ScriptCommand(int command, int iParam, String sParam)
        {
            this.command = command;
            this.iParam = iParam;
            this.sParam = sParam;
        }
    }
}
