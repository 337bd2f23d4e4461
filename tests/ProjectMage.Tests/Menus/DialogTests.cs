/*
 * Builds a small dialog file in a temp path, written field by field in the order DialogMgr.Read
 * consumes it, loads it into DialogMgr's static state and checks the localized strings and NPC
 * dialog nodes that come back. Load asserts that reading stopped exactly at the end of the stream,
 * so a field written but not read, or read but not written, fails the load. DialogMgr and
 * LocStrings hold shared static data, so each test calls Load first. The language test puts
 * Game1.language back to 0 in a finally block so later tests see the default.
 */
using System.IO;
using Chronicler.dialog;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class DialogTests
	{
		/// <summary>
		/// dialog.zdl as DialogMgr.Read takes it: two strings (the second has no French text), then
		/// the NPC "smith" with a talking node and a node of options only.
		/// </summary>
		private static BinaryReader MakeDialogFile(string path)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// String table count; each entry is a key followed by 13 language slots.
				w.Write(2);
				w.Write("Hello");
				WriteLangs(w, "Hello", "Bonjour");
				w.Write("Yes");
				// The French slot is left empty so the fallback test can see slot 1 return the
				// English text.
				WriteLangs(w, "Yes", "");

				// One NPC, named smith, with two nodes.
				w.Write(1);
				w.Write("smith");
				w.Write(2);

				w.Write("greet");
				// One line block per language slot, each a line count and then the lines; the test
				// reads slot 12 back.
				for (int l = 0; l < 13; l++)
				{
					w.Write(2);
					w.Write("line a " + l);
					w.Write("line b " + l);
				}
				w.Write(0);
				w.Write(0);
				// postGoto: after its lines the greet node goes on to the menu node, as the
				// read-back test asserts.
				w.Write("menu");
				w.Write("");
				w.Write(false);
				w.Write(false);
				w.Write(0);
				w.Write(false);
				w.Write(0);

				w.Write("menu");
				for (int l = 0; l < 13; l++)
				{
					// Zero lines in every language slot, which the test expects to come back as
					// null text arrays.
					w.Write(0);
				}
				w.Write(1);
				WriteLangs(w, "Trade", "Commerce");
				w.Write("store");
				w.Write("");
				w.Write(1);
				// A precheck string that the asserts below see split into bothPlayersRequired, an
				// item that must be absent, a mage-kill count of 3 and a required flag.
				w.Write("BOTH&!L:key&M:3&door");
				w.Write("greet");
				w.Write("");
				w.Write("met_smith");
				w.Write(true);
				w.Write(true);
				// A one-entry giveScript list; after a false comes the two-entry storeScript list.
				w.Write(1);
				w.Write("ring");
				w.Write(false);
				w.Write(2);
				w.Write("sword");
				w.Write("shield");
			}
			// Reopened for reading only after the writer's using block has closed the file.
			return new BinaryReader(File.OpenRead(path));
		}

		private static void WriteLangs(BinaryWriter w, string english, string french)
		{
			w.Write(english);
			w.Write(french);
			for (int l = 2; l < 13; l++)
			{
				w.Write("");
			}
		}

		private static void Load()
		{
			string path = Path.GetTempFileName();
			try
			{
				using (BinaryReader reader = MakeDialogFile(path))
				{
					DialogMgr.Read(reader);
					// Position equal to Length proves Read consumed every byte that was written.
					Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TextFallsBackToEnglishWhenTheLanguageHasNone()
		{
			Load();
			try
			{
				// French is slot 1: string 0 has French text, and string 1 falls back to English.
				Game1.language = (int)Language.French;
				Assert.Equal("Bonjour", LocStrings.GetLocStr(0));
				Assert.Equal("Yes", LocStrings.GetLocStr(1));
				Assert.Equal("Bonjour", DialogMgr.GetLocString(0).ToString());
			}
			finally
			{
				Game1.language = 0;
			}
		}

		[Fact]
		public void NpcDialogNodesReadBack()
		{
			Load();
			Assert.Equal(0, DialogMgr.GetNPCIdx("smith"));
			Assert.Equal(-1, DialogMgr.GetNPCIdx("nobody"));

			NPCDialog npc = DialogMgr.npcDialog[0];
			Assert.Equal(1, npc.GetNodeIdx("menu"));
			DialogNode greet = npc.nodes[0];
			// Slot 12 is the last language slot, so this proves all 13 line blocks were read in
			// order.
			Assert.Equal(new[] { "line a 12", "line b 12" }, greet.text[12].text);
			Assert.Equal("menu", greet.postGoto);

			// No lines: the node goes straight to its options.
			DialogNode menu = npc.nodes[1];
			Assert.Null(menu.text[0].text);
			Assert.Null(menu.text[12].text);
			Assert.Equal("Commerce", menu.nodeOption[0].text[1]);
			Assert.Equal("store", menu.nodeOption[0].action);
			NodePrecheck pre = menu.nodePrecheck[0];
			Assert.True(pre.bothPlayersRequired);
			Assert.Equal(new[] { "key" }, pre.mustNotHaveLoot);
			Assert.Equal(new[] { 3 }, pre.mustHaveMageKills);
			Assert.Equal(new[] { "door" }, pre.mustHaveFlag);
			Assert.Equal("met_smith", menu.postSetFlagStr);
			Assert.True(menu.postSetCoop && menu.bLeave);
			Assert.Equal(new[] { "ring" }, menu.giveScript);
			Assert.Equal(new[] { "sword", "shield" }, menu.storeScript);
		}
	}
}
