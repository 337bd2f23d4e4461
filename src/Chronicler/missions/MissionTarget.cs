/*
 * Describes one hunt target of a mission: per-language title, name and description, a monster key
 * and an alternate, a required kill count, flags, a challenge adjustment and an optional path of
 * points. Kill count and mage index are runtime progress: they are neither read, written nor
 * copied, and Mission.Reset clears them. The binary layout depends on the flags, since the path
 * block exists only when HasCustomPath is true, so flags must be read and written before it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Common;

namespace Chronicler.missions
{
	public class MissionTarget
	{
		public string[] title;
		public string[] name;
		public string target;
		public string altMonster;
		public int targetCount;
		public List<int> targetFlags;
		public string[] description;
		public int targetChallengeAdjust;
		/// <summary>
		/// Used only when a path flag from 23 to 32 is present; CheckAddPaths sizes it to
		/// GetPathNodes.
		/// </summary>
		public List<Common.Vector2> customPath;

		/// <summary>
		/// Progress during play, compared with targetCount by Mission.GetLongDescription.
		/// Mission.Reset sets targetMageIdx to -1.
		/// </summary>
		public int targetKillCount;
		public int targetMageIdx;

		/// <summary>
		/// Target flags under the names some callers use: an optional target does not complete
		/// its chapter, and a flag target stands for the mission itself rather than a monster.
		/// </summary>
		public static class eTargetFlags
		{
			public const int DontCompleteChapter = MissionTargetFlags.FLAG_OPTIONAL;
			public const int MainMission = MissionTargetFlags.FLAGS_FLAG_TARGET;
		}

		/// <summary>
		/// Every per-language array holds 13 entries. Titles get placeholder text, while names and
		/// descriptions start empty.
		/// </summary>
		public MissionTarget()
		{
			this.title = new string[13];
			this.name = new string[13];
			this.description = new string[13];
			for (int i = 0; i < title.Length; i++)
			{
				this.title[i] = "New Target";
			}
			for (int i = 0; i < name.Length; i++)
			{
				this.name[i] = "";
			}
			for (int i = 0; i < description.Length; i++)
			{
				this.description[i] = "";
			}
			target = "";
			altMonster = "";
			targetCount = 0;
			targetFlags = new List<int>();
			customPath = new List<Vector2>();
			targetChallengeAdjust = 0;
		}

		/// <summary>
		/// Description length follows the source, while title and name are fixed at 13. Runtime
		/// progress is not copied.
		/// </summary>
		public MissionTarget(MissionTarget copyTarget)
		{
			title = new string[13];
			name = new string[13];
			for (int i = 0; i < title.Length; i++)
			{
				title[i] = copyTarget.title[i];
			}
			for (int i = 0; i < name.Length; i++)
			{
				name[i] = copyTarget.name[i];
			}
			target = copyTarget.target;
			altMonster = copyTarget.altMonster;
			targetCount = copyTarget.targetCount;
			targetFlags = new List<int>();
			for (int i = 0; i < copyTarget.targetFlags.Count; i++)
			{
				targetFlags.Add(copyTarget.targetFlags[i]);
			}
			customPath = new List<Vector2>();
			for (int i = 0; i < copyTarget.customPath.Count; i++)
			{
				customPath.Add(copyTarget.customPath[i]);
			}
			description = new string[copyTarget.description.Length];
			for (int i = 0; i < description.Length; i++)
			{
				description[i] = copyTarget.description[i];
			}
			targetChallengeAdjust = copyTarget.targetChallengeAdjust;
		}

		/// <summary>
		/// Descriptions are filled with empty strings first. All 13 are then read from the end of
		/// the record, after the optional path block.
		/// </summary>
		public MissionTarget(BinaryReader reader)
        {
			title = new string[13];
			name = new string[13];
			description = new string[13];
			for (int i = 0; i < description.Length; i++)
			{
				this.description[i] = "";
			}
			for (int i = 0; i < title.Length; i++)
			{
				title[i] = reader.ReadString();
			}
			for (int i = 0; i < name.Length; i++)
			{
				name[i] = reader.ReadString();
			}
			target = reader.ReadString();
			altMonster = reader.ReadString();
			targetCount = reader.ReadInt32();
			targetChallengeAdjust = reader.ReadInt32();
			targetFlags = new List<int>();
			int targetFlagCount = reader.ReadInt32();
			for (int j = 0; j < targetFlagCount; j++)
			{
				targetFlags.Add(reader.ReadInt32());
			}
			customPath = new List<Vector2>();
			// The path block is present only when the flags just read include a path flag, so its
			// presence is never stored as a separate value.
			if (HasCustomPath())
			{
				int pathCount = reader.ReadInt32();
				for (int i = 0; i < pathCount; i++)
				{
					customPath.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
				}
			}
			for (int i = 0; i < description.Length; i++)
			{
				description[i] = reader.ReadString();
			}
		}

		/// <summary>
		/// Must mirror the BinaryReader constructor. A null altMonster or description is written as
		/// an empty string, so it reads back as empty, not null.
		/// </summary>
		internal void Write(BinaryWriter writer)
		{
			for (int i = 0; i < title.Length; i++)
			{
				writer.Write(title[i]);
			}
			for (int i = 0; i < name.Length; i++)
			{
				writer.Write(name[i]);
			}
			writer.Write(target);
			writer.Write(altMonster != null ? altMonster : "");
			writer.Write(targetCount);
			writer.Write(targetChallengeAdjust);
			writer.Write(targetFlags.Count);
			for (int j = 0; j < targetFlags.Count; j++)
			{
				writer.Write(targetFlags[j]);
			}
			if (HasCustomPath())
			{
				writer.Write(customPath.Count);
				for (int i = 0; i < customPath.Count; i++)
				{
					writer.Write(customPath[i].X);
					writer.Write(customPath[i].Y);
				}
			}
			for (int i = 0; i < description.Length; i++)
			{
				writer.Write(description[i] != null ? description[i] : "");
			}
		}

		/// <summary>
		/// True when any flag from 23 to 32 is present.
		/// </summary>
		internal bool HasCustomPath()
		{
			if (this.targetFlags.Contains(23) ||
				this.targetFlags.Contains(24) ||
				this.targetFlags.Contains(25) ||
				this.targetFlags.Contains(26) ||
				this.targetFlags.Contains(27) ||
				this.targetFlags.Contains(28) ||
				this.targetFlags.Contains(29) ||
				this.targetFlags.Contains(30) ||
				this.targetFlags.Contains(31) ||
				this.targetFlags.Contains(32))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Later checks overwrite earlier ones, so the highest path flag wins: flags 24 and 27
		/// together give 7 nodes. Flag 23 and no path flag both give 3.
		/// </summary>
		internal int GetPathNodes()
		{
			int nodes = 3;
			if (this.targetFlags.Contains(23))
			{
				nodes = 3;
			}
			if (this.targetFlags.Contains(24))
			{
				nodes = 4;
			}
			if (this.targetFlags.Contains(25))
			{
				nodes = 5;
			}
			if (this.targetFlags.Contains(26))
			{
				nodes = 6;
			}
			if (this.targetFlags.Contains(27))
			{
				nodes = 7;
			}
			if (this.targetFlags.Contains(28))
			{
				nodes = 8;
			}
			if (this.targetFlags.Contains(29))
			{
				nodes = 9;
			}
			if (this.targetFlags.Contains(30))
			{
				nodes = 10;
			}
			if (this.targetFlags.Contains(31))
			{
				nodes = 11;
			}
			if (this.targetFlags.Contains(32))
			{
				nodes = 12;
			}
			return nodes;
		}

		/// <summary>
		/// Trims extra points from the end, then pads with new points placed diagonally at 1500
		/// times their position plus one: a path with two points gains (4500, 4500). Without a path
		/// flag it still pads to three, though Write stores the path only when a path flag is set.
		/// </summary>
		internal void CheckAddPaths()
		{
			int nodes = GetPathNodes();

			while (this.customPath.Count > nodes)
			{
				this.customPath.RemoveAt(this.customPath.Count - 1);
			}
			while (this.customPath.Count < nodes)
			{
				this.customPath.Add(new Vector2(1500 + this.customPath.Count * 1500, 1500 + this.customPath.Count * 1500));
			}
		}


	}
}
