using System.Collections.Generic;
using System.IO;

namespace Cyrira.character.def
{
	/// <summary>
	/// A character's skeleton: the frames of posed parts and the animations that play them, read
	/// from Character/data/&lt;name&gt;.zsx. Layout (BinaryReader):
	/// string texName;
	/// int frameCount; frameCount x Frame;
	/// int animCount; animCount x { string name; int keyCount; keyCount x KeyFrame }
	/// </summary>
	public class CharDef
	{
		public string name;
		public string texName;
		public List<Frame> frame;
		public List<Animation> animation;

		public CharDef(string path)
		{
			BinaryReader reader = ProjectMage.loader.Loader.GetReader(path);
			texName = reader.ReadString();
			int frameCount = reader.ReadInt32();
			frame = new List<Frame>(frameCount);
			for (int i = 0; i < frameCount; i++)
			{
				frame.Add(new Frame(reader));
			}
			int animCount = reader.ReadInt32();
			animation = new List<Animation>(animCount);
			for (int i = 0; i < animCount; i++)
			{
				Animation anim = new Animation();
				anim.name = reader.ReadString();
				int keyCount = reader.ReadInt32();
				for (int k = 0; k < keyCount; k++)
				{
					anim.keyFrame.Add(new KeyFrame(reader));
				}
				animation.Add(anim);
			}
			reader.Close();
		}

		public bool GetHasAnimation(string name)
		{
			for (int i = 0; i < animation.Count; i++)
			{
				if (animation[i].name == name)
				{
					return true;
				}
			}
			return false;
		}
	}
}
