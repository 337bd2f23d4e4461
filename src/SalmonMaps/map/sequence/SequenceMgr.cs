/*
 * Keeps the map's named sequences and fans calls out to them: Read replaces the list from a
 * stream, Update and Reset visit each sequence in order, and Fire and SetToOn find sequences by
 * name.
 */
using System.Collections.Generic;
using System.IO;
using Common;
using Cartographer;
using Cartographer.TextureSheet;
using SalmonMaps.map.glows;
using SalmonMaps.map.sequence;

namespace SalmonMaps.map.sequence
{
	public class SequenceMgr
	{	
		Map map;
		public List<Sequence> sequences;

		public SequenceMgr(Map map)
		{
			this.map = map;
			sequences = new List<Sequence>();
		}

		internal void Read(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			// Replaces the list, so anything loaded earlier is dropped.
			this.sequences = new List<Sequence>();
			for (int i = 0; i < count; i++)
			{
				Sequence sequence = new Sequence();
				sequence.Read(reader);
				this.sequences.Add(sequence);
			}
		}

		internal void Update(Map map, float frameTime)
		{
			for (int i = 0; i < sequences.Count; i++)
				sequences[i].Update(map, frameTime);
		}

		internal void Reset()
		{
			for (int i = 0; i < this.sequences.Count; i++)
				this.sequences[i].Reset();
		}

		/// <summary>
		/// Activates every sequence whose name matches, not just the first; an error line reaches
		/// the console only when none match.
		/// </summary>
		internal void Fire(string trigger)
		{
			bool found = false;
			for (int i = 0; i < sequences.Count; i++)
				if (sequences[i].name == trigger)
				{
					sequences[i].Activate();
					found = true;
				}
			if (!found)
				ProjectMage.hud.GameConsole.WriteLine("ˬError: ˭sequence ˯" + trigger + "˰ not found.", true);
		}

		/// <summary>
		/// Same name matching as Fire, but passes the map given to the constructor.
		/// </summary>
		internal void SetToOn(string trigger)
		{
			bool found = false;
			for (int i = 0; i < sequences.Count; i++)
				if (sequences[i].name == trigger)
				{
					sequences[i].SetToOn(map);
					found = true;
				}
			if (!found)
				ProjectMage.hud.GameConsole.WriteLine("ˬError: ˭sequence ˯" + trigger + "˰ not found.", true);
		}
	}
}
