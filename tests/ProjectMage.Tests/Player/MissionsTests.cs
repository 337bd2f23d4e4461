/*
 * Builds a four-mission catalog, round-trips it through Write and Read, and checks which missions
 * each player may take as flags change.
 */
using System.Collections.Generic;
using System.IO;

using Chronicler.missions;
using ProjectMage.player;
using ProjectMage.player.missions;
using Xunit;

namespace ProjectMage.Tests.Player
{
	public class MissionsTests
	{
		/// <summary>
		/// Sets only the first of the five rune slots and fills the rest with -1.
		/// </summary>
		private static Mission Make(string name, int type, int rune, string unlockFlag, params string[] unlocks)
		{
			Mission m = new Mission();
			m.name = name;
			m.runes = new int[] { rune, -1, -1, -1, -1 };
			m.unlocks.AddRange(unlocks);
			// A new mission's fields are not yet in ID order; the catalog's reader sorts them.
			m.fields.missionField.Find(f => f.ID == MissionFields.FIELD_TYPE).iData = type;
			m.fields.missionField.Find(f => f.ID == MissionFields.FIELD_UNLOCKED_BY_FLAG).strData = unlockFlag;
			return m;
		}

		[Fact]
		public void AvailabilityFollowsUnlocksFlagsAndWhoseFlagsCount()
		{
			PlayerWorld.Init();
			MissionCatalog.mission = new List<Mission> {
				Make("start", Mission.MISSION_TYPE_MAIN, 2, "", "next"),
				Make("next", Mission.MISSION_TYPE_MAIN, 5, ""),
				Make("gated", Mission.MISSION_TYPE_SIDE, 3, "door_open"),
				Make("template", Mission.MISSION_TYPE_BOUNTY_TEMPLATE, 4, "")
			};
			MemoryStream stream = new MemoryStream();
			// Round-trips the list through the catalog's own writer and reader, so the missions
			// take the layout of a loaded catalog.
			MissionCatalog.Write(new BinaryWriter(stream));
			stream.Position = 0;
			MissionCatalog.Read(new BinaryReader(stream));

			PlayerMissions main = PlayerMgr.player[0].missions;
			main.UpdateCompletedMissions();
			// With no flags set, only "start" is offered: "next" waits on it, "gated" waits on its
			// flag, and the template is offered in neither state.
			Assert.Contains(0, main.availableMissions);
			Assert.DoesNotContain(1, main.availableMissions);
			Assert.DoesNotContain(2, main.availableMissions);
			Assert.DoesNotContain(3, main.availableMissions);
			// The runes of the available missions are unlocked. Rune 2 of "start" sizes the array
			// to 3, and later rune 5 of "next" sets index 5.
			Assert.Equal(3, main.glyphUnlock.Length);
			Assert.True(main.glyphUnlock[2]);

			// The "@misn_" flag plus a mission's name marks that mission completed, and
			// "door_open" opens "gated".
			PlayerMgr.player[0].flags.SetFlag("@misn_start", false);
			PlayerMgr.player[0].flags.SetFlag("door_open", false);
			main.UpdateCompletedMissions();
			Assert.Equal(new List<int> { 0 }, main.completedMissions);
			Assert.Contains(1, main.availableMissions);
			Assert.Contains(2, main.availableMissions);
			Assert.DoesNotContain(3, main.availableMissions);
			Assert.True(main.glyphUnlock[5]);

			// The other player's session list follows the main player; its own list its own flags.
			PlayerMissions other = PlayerMgr.player[1].missions;
			other.UpdateCompletedMissions();
			Assert.Contains(1, other.availableMissions);
			// Player 1's local list follows only its own flags, which are unset, so "next" and
			// "gated" are absent from it.
			Assert.DoesNotContain(1, other.localOnlyAvailableMissions);
			Assert.DoesNotContain(2, other.localOnlyAvailableMissions);
		}
	}
}
