/*
 * Keeps the static list of all missions, loads and saves it as one binary stream, and finds
 * missions by name or by unlock flag.
 */
using System;
using System.Collections.Generic;
using ProjectMage.loader;
using ProjectMage.missions;
using System.IO;

namespace Chronicler.missions
{
	public class MissionCatalog
	{
		public static List<Mission> mission;

		public static void Init()
		{
			mission = new List<Mission>();
		}

		/// <summary>
		/// Returns the first match, or -1 if none. The blank bounties all carry *no_unlock*, so a
		/// lookup for that text finds the first of them.
		/// </summary>
		internal static int GetMissionIdxUnlockedByFlag(string flag)
		{
			for (int i = 0; i < mission.Count; i++)
			{
				if (mission[i].fields.missionField[MissionFields.FIELD_UNLOCKED_BY_FLAG].strData == flag)
				{
					return i;
				}
			}
			return -1;
		}

		public static void Read(string path)
		{
			BinaryReader reader = Loader.GetReader( path );
			Read(reader);
			reader.Close();
		}

		/// <summary>
		/// Bounty records in the stream are dropped and replaced by sixteen blank bounty missions,
		/// slots 0 to 15, appended after the other missions. Area tiers are set only after the
		/// whole list is read, because SetAreaTier scans this list.
		/// </summary>
		public static void Read(BinaryReader reader)
		{
			mission = new List<Mission>();
			int missionCount = reader.ReadInt32();
			for (int i = 0; i < missionCount; i++)
			{
				Mission m = new Mission(reader);
				if (m.GetMissionType() != Mission.MISSION_TYPE_BOUNTY)
					mission.Add(m);
			}
			for (int i = 0; i < mission.Count; i++)
			{
				mission[i].SetAreaTier();
			}

			//Populate bounties with data, and add blank bounty missions to the missions array
			BountyGenerator.PopulateTemplates();

			for (int i = 0; i < 16; i++)
			{
				Mission blankBounty = new Mission();
				blankBounty.fields.missionField[MissionFields.FIELD_TYPE].iData = Mission.MISSION_TYPE_BOUNTY;
				blankBounty.fields.missionField[MissionFields.FIELD_UNLOCKED_BY_FLAG].strData = "*no_unlock*";
				blankBounty.bountySlot = i;
				mission.Add(blankBounty);
			}
		}

		/// <summary>
		/// The blank bounties are written too. Reading the result back drops them and adds sixteen
		/// fresh ones, so the count stays at sixteen.
		/// </summary>
		public static void Write(BinaryWriter writer)
		{
			writer.Write(mission.Count);
			for (int i = 0; i < mission.Count; i++)
			{
				mission[i].Write(writer);
			}
		}


		/// <summary>
		/// Returns the index of the first mission with exactly this name, or -1.
		/// </summary>
		internal static int GetMissionIdxFromStr(string v)
		{
			for (int i = 0; i < mission.Count; i++)
			{
				if (mission[i].name == v)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
