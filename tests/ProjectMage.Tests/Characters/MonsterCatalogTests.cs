using System;
using System.Collections.Generic;
using System.IO;
using Bestiary.monsters;
using Bestiary.monsters.types;
using Cyrira.character.def;
using Cyrira.character.script;
using ProjectMage.character;
using ProjectMage.character.def;
using Xunit;

namespace ProjectMage.Tests.Characters
{
	/// <summary>
	/// monsters.zms read by MonsterCatalog and MonsterDef, tied to the loaded CharDefs, and the
	/// keyframe scripts a monster's character runs.
	/// </summary>
	public class MonsterCatalogTests : IDisposable
	{
		/// <summary>
		/// All of these are statics that the constructor replaces, so Dispose restores them.
		/// </summary>
		private readonly ScriptCommandDef[] savedCommands = ScriptCommandParser.command;
		private readonly CharDef[] savedCharDefs = CharDefMgr.charDefList;
		private readonly List<MonsterDef> savedMonsters = MonsterCatalog.monsterDef;
		private readonly Dictionary<string, int> savedLookup = MonsterCatalog.indexLookup;
		private readonly MonsterCategory[] savedCategory = MonsterCatalog.category;
		/// <summary>
		/// A fresh directory per instance keeps parallel runs from sharing CharDef files.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "tchars_" + Guid.NewGuid().ToString("N"));

		public MonsterCatalogTests()
		{
			Directory.CreateDirectory(dir);
			ScriptCommandParser.Init();
			MonsterCatalog.Init();
			MonsterCatalog.monsterDef = null;
			CharDef baseDef = new CharDef(CharDefTests.WriteCharDef(dir, "base", new string[0], "idle"));
			baseDef.name = "base";
			// The first script line is unknown on purpose. The three backup animations are what
			// canBackup looks for.
			CharDef batDef = new CharDef(CharDefTests.WriteCharDef(dir, "batdef", new[] { "no such command", "ethereal" }, "backupstart", "backup", "backupend"));
			batDef.name = "batdef";
			// The order fixes defIdx: 0 is base and 1 is batdef.
			CharDefMgr.charDefList = new[] { baseDef, batDef };

			using (BinaryWriter w = new BinaryWriter(new MemoryStream()))
			{
				w.Write(2);
				WriteDef(w, "bat", "batdef", () =>
				{
					// Two fields. ID 999 is unknown and must be dropped. Run speed is data type 0
					// with 2.5f.
					w.Write(2);
					w.Write(999); w.Write(1); w.Write("dropped");
					w.Write(MonsterMonster.FIELD_RUN_SPEED); w.Write(0); w.Write(2.5f);
					// One flag, 3, which the test reads back as hover.
					w.Write(1);
					w.Write(3);
				});
				// The CharDef name "missing" matches no loaded def, and the def has no fields or
				// flags.
				WriteDef(w, "ghost", "missing", () => { w.Write(0); w.Write(0); });
				// Rewind so Read starts at the count written first.
				w.BaseStream.Position = 0;
				MonsterCatalog.Read(new BinaryReader(w.BaseStream));
			}
		}

		private static void WriteDef(BinaryWriter w, string name, string charDef, Action fieldsAndFlags)
		{
			w.Write(name);
			// Titles come first, then descriptions, MAX_TRANSLATIONS of each. The test reads index
			// 19.
			for (int i = 0; i < MonsterDef.MAX_TRANSLATIONS; i++)
			{
				w.Write(name + " title " + i);
			}
			for (int i = 0; i < MonsterDef.MAX_TRANSLATIONS; i++)
			{
				w.Write(name + " desc " + i);
			}
			w.Write(1);
			w.Write(0);
			w.Write(1.5f);
			w.Write(4); w.Write(5);
			w.Write("tex");
			w.Write(charDef);
			// The last value written here, 190, is read back as shadowHeight.
			w.Write(60); w.Write(180); w.Write(0);
			w.Write(70); w.Write(190);
			fieldsAndFlags();
		}

		public void Dispose()
		{
			ScriptCommandParser.command = savedCommands;
			CharDefMgr.charDefList = savedCharDefs;
			MonsterCatalog.monsterDef = savedMonsters;
			MonsterCatalog.indexLookup = savedLookup;
			MonsterCatalog.category = savedCategory;
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ReadsDefsAndTakesAbilitiesFromTheirCharDef()
		{
			Assert.Equal(1, MonsterCatalog.indexLookup["ghost"]);

			MonsterDef bat = MonsterCatalog.monsterDef[0];
			Assert.Equal("bat title 19", bat.title[19]);
			Assert.Equal("bat desc 0", bat.description[0]);
			Assert.Equal(190, bat.shadowHeight);
			Assert.DoesNotContain(bat.monsterField, f => f.ID == 999);
			Assert.Equal(2.5f, bat.gameMonster.runSpeed);
			Assert.True(bat.gameMonster.hover);
			Assert.Equal(1, bat.gameMonster.defIdx);
			Assert.True(bat.gameMonster.canBackup);

			// An unknown CharDef name falls back to "base", which has no backup animations.
			MonsterDef ghost = MonsterCatalog.monsterDef[1];
			Assert.Equal(0, ghost.gameMonster.defIdx);
			Assert.False(ghost.gameMonster.canBackup);
		}

		[Fact]
		public void DoScriptSkipsAnUnknownLineAndRunsTheRest()
		{
			Character c = new Character(0);
			c.monsterIdx = 0;
			// This is the first keyframe of batdef's first animation, which carries the two script
			// lines written above.
			KeyFrame key = CharDefMgr.charDefList[1].animation[0].keyFrame[0];

			// The unknown line is skipped, and "ethereal" still runs.
			Assert.True(c.script.DoScript(key));
			Assert.True(c.ethereal);

			// With "ethereal" removed only the unknown line is left, and DoScript returns false.
			key.scriptCommand.RemoveAt(1);
			Assert.False(c.script.DoScript(key));
		}
	}
}
