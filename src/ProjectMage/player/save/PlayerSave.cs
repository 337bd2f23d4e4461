using System;
using System.IO;

using Common;
using Bestiary.cosmetics;
using ProjectMage.character;

namespace ProjectMage.player.save
{
	/// <summary>
	/// One character save slot: a copy of what makes a character (name, looks, faction, stats,
	/// equipment, flags and bestiary), the .slv file it lives in, and a preview character for the
	/// character list.
	/// </summary>
	public class PlayerSave
	{
		/// <summary>
		/// First int of a .slv file. A deleted slot is a file holding the single int 0.
		/// </summary>
		public const int SAVE_VERSION = 1;
		public const int DIGEST_LENGTH = 16;

		public int ID;
		public int saveIdx;
		public string saveName;
		public bool exists;

		public string name;
		public int[] cosmetic;
		public PlayerFactions faction;
		public PlayerStats stats;
		public PlayerEquipment equipment;
		public PlayerFlags flags;
		public PlayerBestiary bestiary;

		private Character character;

		public PlayerSave(int saveIdx, Player p)
		{
			this.saveIdx = saveIdx;
			ID = p.ID;
			saveName = "char" + saveIdx + ".slv";
			exists = false;
			name = "";
			cosmetic = new int[Cosmetics.TOTAL_COSMETICS];
			faction = PlayerFactions.None;
			stats = new PlayerStats(p);
			equipment = new PlayerEquipment(p);
			flags = new PlayerFlags(p);
			bestiary = new PlayerBestiary(p);
		}

		public PlayerSave(int saveIdx, int ID) : this(saveIdx, PlayerMgr.player[ID])
		{
		}

		public void CopyFromPlayer(Player p)
		{
			name = p.name;
			for (int i = 0; i < cosmetic.Length; i++)
			{
				cosmetic[i] = p.cosmetic[i];
			}
			faction = p.faction.faction;
			stats.CopyFrom(p.stats);
			equipment.CopyFrom(p.equipment);
			flags.CopyFrom(p.flags);
			bestiary.CopyFrom(p.bestiary);
			exists = true;
		}

		/// <summary>
		/// The slot number and file name stay this save's own.
		/// </summary>
		public void CopyFromPlayerSave(PlayerSave other)
		{
			exists = other.exists;
			name = other.name;
			for (int i = 0; i < cosmetic.Length; i++)
			{
				cosmetic[i] = other.cosmetic[i];
			}
			faction = other.faction;
			stats.CopyFrom(other.stats);
			equipment.CopyFrom(other.equipment);
			flags.CopyFrom(other.flags);
			bestiary.CopyFrom(other.bestiary);
		}

		/// <summary>
		/// Loads this save into the player, the way Player.CopyFrom copies a player, plus the
		/// looks.
		/// </summary>
		public void CopyToPlayer(Player p, bool copyID = true)
		{
			if (copyID)
			{
				p.ID = ID;
			}
			p.name = name;
			for (int i = 0; i < cosmetic.Length; i++)
			{
				p.cosmetic[i] = cosmetic[i];
			}
			p.faction.faction = faction;
			p.stats.CopyFrom(stats);
			p.equipment.CopyFrom(equipment);
			p.flags.CopyFrom(flags);
			p.bestiary.CopyFrom(bestiary);
		}

		/// <summary>
		/// Layout: int SAVE_VERSION; int length; length bytes of data; the MD5 of the data. The
		/// data is the name, the cosmetic count and values, the faction, then stats, equipment,
		/// flags and bestiary in their own Write layouts.
		/// </summary>
		public void Write(BinaryWriter writer)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter data = new BinaryWriter(stream);
			data.Write(name);
			data.Write(cosmetic.Length);
			for (int i = 0; i < cosmetic.Length; i++)
			{
				data.Write(cosmetic[i]);
			}
			data.Write((int)faction);
			stats.Write(data);
			equipment.Write(data);
			flags.Write(data);
			bestiary.Write(data);
			data.Flush();

			byte[] bytes = stream.ToArray();
			writer.Write(SAVE_VERSION);
			writer.Write(bytes.Length);
			writer.Write(bytes);
			writer.Write(Md5.Compute(bytes));
		}

		/// <summary>
		/// A deleted slot reads as an empty one. A file of another version, cut short or whose
		/// digest does not match its data throws, so the reader falls back to the backup.
		/// </summary>
		public void Read(string filename)
		{
			BinaryReader reader = PlatformMgr.Instance.OpenFileReader(filename);
			byte[] bytes;
			try
			{
				int version = reader.ReadInt32();
				if (version == 0)
				{
					exists = false;
					return;
				}
				if (version != SAVE_VERSION)
				{
					throw new Exception("Unknown save version " + version + ": " + filename);
				}
				int length = reader.ReadInt32();
				bytes = reader.ReadBytes(length);
				byte[] digest = reader.ReadBytes(DIGEST_LENGTH);
				byte[] check = Md5.Compute(bytes);
				if (bytes.Length != length || digest.Length != DIGEST_LENGTH)
				{
					throw new Exception("Save cut short: " + filename);
				}
				for (int i = 0; i < DIGEST_LENGTH; i++)
				{
					if (digest[i] != check[i])
					{
						throw new Exception("Save digest mismatch: " + filename);
					}
				}
			}
			finally
			{
				reader.Close();
			}

			BinaryReader data = new BinaryReader(new MemoryStream(bytes));
			name = data.ReadString();
			int cosmeticCount = data.ReadInt32();
			for (int i = 0; i < cosmeticCount; i++)
			{
				int value = data.ReadInt32();
				if (i < cosmetic.Length)
				{
					cosmetic[i] = value;
				}
			}
			faction = (PlayerFactions)data.ReadInt32();
			stats.Read(data);
			equipment.Read(data);
			flags.Read(data);
			bestiary.Read(data);
			exists = true;
		}

		/// <summary>
		/// The preview character is the hero in this save's looks and gear: its playerSaveIdx
		/// makes the character drawing read them from this slot.
		/// </summary>
		public void Update(float frameTime)
		{
			if (character == null)
			{
				character = new Character(-1);
				character.Init(new Vector2(), 1, "hero", ID);
				character.playerSaveIdx = saveIdx;
				character.exists = false;
			}
			character.loc = new Vector2();
			character.draw.updatePhysicsDraw = true;
			character.update.Update(frameTime);
		}

		public void Draw(Vector2 loc, float scale)
		{
			if (character != null)
			{
				character.Draw(loc, scale);
			}
		}
	}
}
