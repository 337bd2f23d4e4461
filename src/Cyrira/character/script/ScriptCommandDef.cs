/*
 * Describes a script command by its text and by which single kind of parameter it takes: none, a
 * string or an integer.
 */
using System;

namespace Cyrira.character.script
{
    public class ScriptCommandDef
    {
        public enum ParamType
        {
            None,
            String,
            Int,
        }
        public String text;
        public ParamType paramType = ParamType.None;

        public ScriptCommandDef(string text, ParamType paramType)
        {
            this.text = text;
            this.paramType = paramType;
        }
    }
}
