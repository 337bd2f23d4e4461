/*
 * Writes three missions in the binary layout Mission(BinaryReader) reads, loads them through
 * MissionCatalog.Read from a temp path and checks what the catalog derives after reading.
 * WriteMission emits a name, 13 titles, 13 descriptions, several ints, Mission.RUNE_COUNT rune
 * values, one named string, and then a count of typed fields, each written as ID, data type and
 * value. The test expects Read to append 16 blank bounties after the file's missions. It also
 * expects each area's world-mission tier to be copied to the other missions of that area, and
 * every mission to get a full field list indexed by ID.
 */
using System.IO;
using Chronicler.missions;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class MissionCatalogTests
	{
		/// <summary>
		/// One mission as Mission(BinaryReader) takes it, with no targets and only the type, unlock
		/// flag (empty for none) and gold fields.
		/// </summary>
		private static void WriteMission(BinaryWriter w, string name, int type, int area, int tier, string unlockFlag)
		{
			w.Write(name);
			for (int l = 0; l < 13; l++)
			{
				w.Write(name + " title " + l);
			}
			for (int l = 0; l < 13; l++)
			{
				w.Write(name + " desc " + l);
			}
			w.Write(0);
			w.Write(1);
			w.Write(4);
			// Area and tier; areaTier is later matched by area, so "hunt" and "world" share area
			// 2.
			w.Write(area);
			w.Write(250);
			w.Write(tier);
			for (int i = 0; i < Mission.RUNE_COUNT; i++)
			{
				w.Write(i + 1);
			}
			w.Write(1);
			w.Write("unlock_" + name);
			// Field count: type and gold are always written, and the unlock flag only when one is
			// given, so "hunt" writes 3 and the others 2.
			w.Write(unlockFlag == "" ? 2 : 3);
			w.Write(MissionFields.FIELD_TYPE);
			w.Write(MissionField.DATA_TYPE_TYPE);
			w.Write(type);
			w.Write(MissionFields.FIELD_GOLD);
			w.Write(MissionField.DATA_TYPE_INT);
			w.Write(77);
			if (unlockFlag != "")
			{
				w.Write(MissionFields.FIELD_UNLOCKED_BY_FLAG);
				w.Write(MissionField.DATA_TYPE_STRING);
				w.Write(unlockFlag);
			}
		}

		[Fact]
		public void ReadAddsSixteenBlankBountiesAndAreaTiers()
		{
			string path = Path.GetTempFileName();
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(path)))
				{
					w.Write(3);
					WriteMission(w, "hunt", Mission.MISSION_TYPE_MAIN, 2, 0, "door_open");
					WriteMission(w, "world", Mission.MISSION_TYPE_WORLD, 2, 3, "");
					WriteMission(w, "template", Mission.MISSION_TYPE_BOUNTY_TEMPLATE, 7, 1, "");
				}
				MissionCatalog.Read(path);
			}
			finally
			{
				File.Delete(path);
			}

			// Three missions from the file plus the 16 added bounties.
			Assert.Equal(3 + 16, MissionCatalog.mission.Count);
			Mission hunt = MissionCatalog.mission[0];
			Assert.Equal("hunt title 5", hunt.GetTitle(5));
			Assert.Equal(Mission.MISSION_TYPE_MAIN, hunt.GetMissionType());
			Assert.Equal(77, hunt.fields.missionField[MissionFields.FIELD_GOLD].iData);
			// Only three fields were written, yet the list holds 24, so Read fills in the IDs that
			// are absent.
			Assert.Equal(24, hunt.fields.missionField.Count);

			// The tier comes from the world mission of the same area, also one read later.
			Assert.Equal(3, hunt.areaTier);
			Assert.Equal(3, MissionCatalog.mission[1].areaTier);
			// The template's area 7 has no world mission, so its tier reads back as 0 although it
			// wrote 1.
			Assert.Equal(0, MissionCatalog.mission[2].areaTier);

			Assert.Equal(0, MissionCatalog.GetMissionIdxUnlockedByFlag("door_open"));
			Assert.Equal(-1, MissionCatalog.GetMissionIdxUnlockedByFlag("no_such_flag"));

			for (int i = 0; i < 16; i++)
			{
				Mission bounty = MissionCatalog.mission[3 + i];
				Assert.Equal(Mission.MISSION_TYPE_BOUNTY, bounty.GetMissionType());
				// bountySlot runs 0 to 15 in order after the file's missions.
				Assert.Equal(i, bounty.bountySlot);
				Assert.Equal("*no_unlock*", bounty.fields.missionField[MissionFields.FIELD_UNLOCKED_BY_FLAG].strData);
				Assert.Equal(MissionFields.FIELD_TYPE, bounty.fields.missionField[MissionFields.FIELD_TYPE].ID);
			}
		}
	}
}
