using System.Collections.Generic;

namespace LootHero.loot
{
	/// <summary>
	/// A type of loot: the flags, subtypes and fields a def of that type can carry. The base has
	/// none; LootCatalog.category holds one per loot type, indexed by LootDef.type.
	/// </summary>
	public class LootCategory
	{
		public virtual int GetFlagCount()
		{
			return 0;
		}

		public virtual int GetSubtypeCount()
		{
			return 0;
		}

		public virtual string GetSubtypeName(int idx)
		{
			return "Undefined Subtype";
		}

		/// <summary>
		/// A new list on every call, so defs never share LootField instances.
		/// </summary>
		public virtual List<LootField> CreateFields()
		{
			return new List<LootField>();
		}

		public virtual string GetFieldName(int idx)
		{
			return "Undefined Field";
		}

		public virtual string GetFlagName(int idx)
		{
			return "Undefined Flag";
		}
	}
}
