/*
 * Holds a named animation as an ordered list of key frames, starting empty.
 */
using System.Collections.Generic;

namespace Cyrira.character.def
{
	public class Animation
	{
		public string name;
		public List<KeyFrame> keyFrame;
		public Animation()
		{
			this.name = "";
			this.keyFrame = new List<KeyFrame>();
		}
	}
}
