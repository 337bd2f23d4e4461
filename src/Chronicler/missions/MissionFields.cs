/*
 * Holds a mission's fixed table of typed fields, one per ID from 0 to 23, sorted by ID so callers
 * can index it directly with the FIELD_ constants. Reading starts from the default table and
 * replaces entries by ID from the stream, so a record that lacks some fields still gives a full
 * table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Chronicler.missions
{
	public class MissionFields
	{
		/// <summary>
		/// After construction, index i holds the field with ID i; Mission reads the type and reward
		/// fields this way.
		/// </summary>
		public List<MissionField> missionField;

		public const int FIELD_GOLD = 0;
		public const int FIELD_ITEM_1 = 1;
		public const int FIELD_ITEM_1_MAX_COUNT = 2;
		public const int FIELD_ITEM_1_ODDS = 3;
		public const int FIELD_ITEM_2 = 4;
		public const int FIELD_ITEM_2_MAX_COUNT = 5;
		public const int FIELD_ITEM_2_ODDS = 6;
		public const int FIELD_ITEM_3 = 7;
		public const int FIELD_ITEM_3_MAX_COUNT = 8;
		public const int FIELD_ITEM_3_ODDS = 9;
		public const int FIELD_ITEM_4 = 10;
		public const int FIELD_ITEM_4_MAX_COUNT = 11;
		public const int FIELD_ITEM_4_ODDS = 12;
		public const int FIELD_ITEM_5 = 13;
		public const int FIELD_ITEM_5_MAX_COUNT = 14;
		public const int FIELD_ITEM_5_ODDS = 15;
		public const int FIELD_XP = 16;
		public const int FIELD_UNLOCKED_BY_FLAG = 17;
		public const int FIELD_COMPLETE_FLAG = 18;
		public const int FIELD_TYPE = 19;
		public const int FIELD_JOIN_STRING = 20;
		public const int FIELD_COMPLETED_HOME_FLAG = 21;
		public const int FIELD_COMPLETE_FLAG_ALT = 22;
		public const int FIELD_TARGET_PREREQ_FLAG = 23;

		/// <summary>
		/// Writes the count and each field in list order. Read matches fields by ID, so their order
		/// on disk does not matter to it.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			writer.Write(missionField.Count);
			for (int i = 0; i < missionField.Count; i++)
			{
				missionField[i].Write( writer );
			}
		}

		/// <summary>
		/// A stream field replaces the default with the same ID, taking its data type from the
		/// stream. Fields whose ID is not in the defaults are dropped, and if an ID appears twice
		/// the later one wins. Replacement keeps the unsorted position from CreateFields, so the
		/// sort after the loop is still needed.
		/// </summary>
		public void Read( BinaryReader reader )
		{
			int missionCount = reader.ReadInt32();
			CreateFields();
			for (int i = 0; i < missionCount; i++)
			{
				MissionField field = new MissionField(reader);
				for (int j = 0; j < missionField.Count; j++)
				{
					if (missionField[j].ID == field.ID)
					{
						missionField[j] = field;
					}
				}
			}
			missionField.Sort((MissionField x, MissionField y) => { return x.ID.CompareTo(y.ID); });
		}

		public MissionFields(BinaryReader reader)
		{
			Read( reader );
		}

		/// <summary>
		/// Fresh defaults: every int and float is 0 and every string is null until set.
		/// </summary>
		public MissionFields()
		{
			CreateFields();
			missionField.Sort((MissionField x, MissionField y) => { return x.ID.CompareTo(y.ID); });
		}

		/// <summary>
		/// Copies each field in the source's order without sorting; that order is already by ID
		/// when the source came from either other constructor.
		/// </summary>
		public MissionFields( MissionFields copyFields )
		{
			missionField = new List<MissionField>();
			for (int i = 0; i < copyFields.missionField.Count; i++)
			{
				MissionField field = new MissionField(copyFields.missionField[i]);
				missionField.Add(field);
			}
		}

		/// <summary>
		/// Insertion order does not follow ID order, so the sorts in Read and in the default
		/// constructor are what make indexing by ID valid. Every ID must appear exactly once.
		/// </summary>
		private void CreateFields()
		{
			// The 24 entries cover IDs 0 through 23 with no gap. A new FIELD_ constant needs an
			// entry here, and Read drops any stream field whose ID has none.
			missionField = new List<MissionField>();
			missionField.Add( new MissionField(FIELD_GOLD,MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_XP, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_TYPE, MissionField.DATA_TYPE_TYPE ) );
			missionField.Add( new MissionField(FIELD_JOIN_STRING, MissionField.DATA_TYPE_STRING ) );
			missionField.Add( new MissionField(FIELD_UNLOCKED_BY_FLAG,MissionField.DATA_TYPE_STRING) );
			missionField.Add( new MissionField(FIELD_TARGET_PREREQ_FLAG,MissionField.DATA_TYPE_STRING) );
			missionField.Add( new MissionField(FIELD_COMPLETE_FLAG, MissionField.DATA_TYPE_STRING ) );
			missionField.Add( new MissionField(FIELD_COMPLETE_FLAG_ALT, MissionField.DATA_TYPE_STRING ) );
			missionField.Add( new MissionField(FIELD_COMPLETED_HOME_FLAG, MissionField.DATA_TYPE_STRING ) );
			missionField.Add( new MissionField(FIELD_ITEM_1, MissionField.DATA_TYPE_LOOT ) );
			missionField.Add( new MissionField(FIELD_ITEM_1_MAX_COUNT, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_ITEM_1_ODDS, MissionField.DATA_TYPE_FLOAT ) );
			missionField.Add( new MissionField(FIELD_ITEM_2, MissionField.DATA_TYPE_LOOT ) );
			missionField.Add( new MissionField(FIELD_ITEM_2_MAX_COUNT, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_ITEM_2_ODDS, MissionField.DATA_TYPE_FLOAT ) );
			missionField.Add( new MissionField(FIELD_ITEM_3, MissionField.DATA_TYPE_LOOT ) );
			missionField.Add( new MissionField(FIELD_ITEM_3_MAX_COUNT, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_ITEM_3_ODDS, MissionField.DATA_TYPE_FLOAT ) );
			missionField.Add( new MissionField(FIELD_ITEM_4, MissionField.DATA_TYPE_LOOT ) );
			missionField.Add( new MissionField(FIELD_ITEM_4_MAX_COUNT, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_ITEM_4_ODDS, MissionField.DATA_TYPE_FLOAT ) );
			missionField.Add( new MissionField(FIELD_ITEM_5, MissionField.DATA_TYPE_LOOT ) );
			missionField.Add( new MissionField(FIELD_ITEM_5_MAX_COUNT, MissionField.DATA_TYPE_INT ) );
			missionField.Add( new MissionField(FIELD_ITEM_5_ODDS, MissionField.DATA_TYPE_FLOAT ) );
		}
	}
}
