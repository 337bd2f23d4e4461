/*
 * One typed value in a mission's field table: an ID, a data type and a payload kept in strData,
 * fData or iData depending on that type, with matching binary read and write.
 */
using System.IO;

namespace Chronicler.missions
{
	public class MissionField
	{
		public const int DATA_TYPE_FLOAT = 0;
		public const int DATA_TYPE_STRING = 1;
		public const int DATA_TYPE_INT = 2;
		public const int DATA_TYPE_LOOT = 3;
		public const int DATA_TYPE_MONSTER = 4;
		public const int DATA_TYPE_TYPE = 5;

		public int ID;
		public int dataType;

		public string strData;
		public float fData;
		public int iData;

		public MissionField(int ID, int dataType)
		{
			this.ID = ID;
			this.dataType = dataType;
		}

		/// <summary>
		/// Copies all three payloads regardless of the data type.
		/// </summary>
		public MissionField(MissionField copyField)
		{
			this.ID = copyField.ID;
			this.dataType = copyField.dataType;
			this.strData = copyField.strData;
			this.fData = copyField.fData;
			this.iData = copyField.iData;
		}

		public MissionField( BinaryReader reader )
		{
			Read( reader );
		}

		/// <summary>
		/// Writes ID, type, then only the payload the type uses. A null string is written as empty,
		/// so it reads back as empty. An unknown type writes no payload and Read reads none, which
		/// keeps the stream aligned.
		/// </summary>
		public void Write( BinaryWriter writer )
		{
			writer.Write( ID );
			writer.Write( dataType );
			switch (dataType)
			{
				case DATA_TYPE_FLOAT:
					writer.Write( fData );
					break;
				case DATA_TYPE_STRING:
				case DATA_TYPE_LOOT:
				case DATA_TYPE_MONSTER:
					writer.Write( strData != null ? strData : "" );
					break;
				case DATA_TYPE_INT:
				case DATA_TYPE_TYPE:
					writer.Write( iData );
					break;
			}
		}
		public void Read( BinaryReader reader )
		{
			ID = reader.ReadInt32();
			dataType = reader.ReadInt32();
			switch (dataType)
			{
				case DATA_TYPE_FLOAT:
					fData = reader.ReadSingle();
					break;
				case DATA_TYPE_INT:
				case DATA_TYPE_TYPE:
					iData = reader.ReadInt32();
					break;
				case DATA_TYPE_STRING:
				case DATA_TYPE_LOOT:
				case DATA_TYPE_MONSTER:
					strData = reader.ReadString();
					break;
			}
		}
	}
}
