using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Chronicler.dialog
{
	/// <summary>
	/// Every localized string and every NPC dialog, read from Dialog/data/dialog.zdl: an Int32
	/// string count, each string as its English original and 13 translations (one per language
	/// slot, the slot being Game1.language), then an Int32 NPC count and each NPCDialog as
	/// NPCDialog.Read takes it. A string's index is its LocStrings number.
	/// </summary>
	public static class DialogMgr
	{
		public const string PATH = "Dialog/data/dialog.zdl";

		public static List<LocPair> locStrings;
		public static List<NPCDialog> npcDialog;

		public static void Init()
		{
			BinaryReader reader = new BinaryReader(File.Open(PATH, FileMode.Open, FileAccess.Read));
			Read(reader);
			reader.Close();
		}

		internal static void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			locStrings = new List<LocPair>();
			for (int i = 0; i < count; i++)
			{
				LocPair locPair = new LocPair(reader.ReadString());
				for (int l = 0; l < locPair.locStr.Length; l++)
				{
					locPair.locStr[l] = reader.ReadString();
				}
				locStrings.Add(locPair);
			}
			count = reader.ReadInt32();
			npcDialog = new List<NPCDialog>();
			for (int i = 0; i < count; i++)
			{
				NPCDialog dialog = new NPCDialog();
				dialog.Read(reader);
				npcDialog.Add(dialog);
			}
		}

		/// <summary>
		/// The text in the current language; a language with no text of its own shows the English
		/// one.
		/// </summary>
		public static string GetLocStr(int idx)
		{
			string str = locStrings[idx].locStr[ProjectMage.Game1.language];
			if (str == "")
			{
				return GetEnglishLocStr(idx);
			}
			return str;
		}

		/// <summary>
		/// A new StringBuilder on each call: Text.DrawText rewrites markup in the builder it is
		/// given, so a shared one would lose its "[a]"-style tokens for later callers.
		/// </summary>
		public static StringBuilder GetLocString(int idx)
		{
			return new StringBuilder(GetLocStr(idx));
		}

		public static string GetEnglishLocStr(int idx)
		{
			return locStrings[idx].locStr[0];
		}

		/// <summary>
		/// The index in npcDialog of the dialog named after the monster, or -1 if it has none.
		/// </summary>
		public static int GetNPCIdx(string name)
		{
			for (int i = 0; i < npcDialog.Count; i++)
			{
				if (npcDialog[i].name == name)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
