using System.Collections.Generic;
using System.IO;
using Cyrira.character.script;

namespace Cyrira.character.def
{
	/// <summary>
	/// One step of an animation: shows frame frameRef for duration frames (1/30 s each). Its
	/// script lines run when the key ends; each line is parsed once here, and a line the parser
	/// does not know stays as null. Layout: int frameRef; int duration; bool lerp; int
	/// scriptCount; scriptCount x string.
	/// </summary>
	public class KeyFrame
	{
		public int frameRef;
		public int duration;
		public bool lerp;
		public List<string> script;
		public List<ScriptCommand> scriptCommand;

		public KeyFrame(BinaryReader reader)
		{
			frameRef = reader.ReadInt32();
			duration = reader.ReadInt32();
			lerp = reader.ReadBoolean();
			int scriptCount = reader.ReadInt32();
			script = new List<string>(scriptCount);
			scriptCommand = new List<ScriptCommand>(scriptCount);
			for (int i = 0; i < scriptCount; i++)
			{
				script.Add(reader.ReadString());
				scriptCommand.Add(ScriptCommandParser.ParseString(script[i]));
			}
		}

		public ScriptCommand GetScriptCommand(int idx)
		{
			return scriptCommand[idx];
		}
	}
}
