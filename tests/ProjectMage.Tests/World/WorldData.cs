using System;
using System.IO;

namespace ProjectMage.Tests.World
{
	/// <summary>
	/// Writes the world's data files in the readers' own layouts into a temp folder that is the
	/// working directory while a test runs, as the game reads them (Content/gfx, Map/data).
	/// </summary>
	internal class WorldData : IDisposable
	{
		public string dir;
		private string prevDir;

		public WorldData()
		{
			dir = Path.Combine(Path.GetTempPath(), "tworld_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Content", "gfx"));
			Directory.CreateDirectory(Path.Combine(dir, "Map", "data"));
			prevDir = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(dir);
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(prevDir);
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Content/gfx/textures.zts: plain sheets (type 0) without cells.
		/// </summary>
		public static void WriteSheets(params string[] names)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create("Content/gfx/textures.zts")))
			{
				w.Write(names.Length);
				foreach (string name in names)
				{
					w.Write(name);
					w.Write(0);
					w.Write(0);
				}
			}
		}

		public class S
		{
			public string tex = "rock";
			public float x, y;
			public string script;
		}

		/// <summary>
		/// Map/data/&lt;name&gt;.zax: cell (x, y) holds collision x * 100 + y and area y; layer l
		/// lies at depth l and holds segs[l]; each sequence is (name, script lines, moves per
		/// layer as (seg ID, end x)).
		/// </summary>
		public static string WriteMap(string name, int xUnits, int yUnits, S[][] segs, params (string name, string[] script, (int id, float x)[][] moves)[] seqs)
		{
			string path = "Map/data/" + name + ".zax";
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				w.Write(xUnits);
				w.Write(yUnits);
				for (int x = 0; x < xUnits; x++)
				{
					for (int y = 0; y < yUnits; y++)
					{
						w.Write(x * 100 + y);
						w.Write(y);
					}
				}
				w.Write(segs.Length);
				for (int l = 0; l < segs.Length; l++)
				{
					w.Write((float)l);
					w.Write(segs[l].Length);
					foreach (S s in segs[l])
					{
						w.Write(s.tex);
						w.Write(0);
						w.Write(s.x);
						w.Write(s.y);
						w.Write(0f);
						w.Write(1f);
						w.Write(1f);
						w.Write(false);
						w.Write(0);
						w.Write(0);
						w.Write(s.script != null);
						if (s.script != null)
						{
							w.Write(s.script);
						}
					}
				}
				w.Write(seqs.Length);
				foreach (var seq in seqs)
				{
					w.Write(seq.name);
					w.Write(seq.script.Length);
					foreach (string line in seq.script)
					{
						w.Write(line);
					}
					w.Write(seq.moves.Length);
					foreach (var layer in seq.moves)
					{
						w.Write(layer.Length);
						foreach (var m in layer)
						{
							w.Write(m.id);
							w.Write(0f);
							w.Write(m.x);
							w.Write(0f);
							w.Write(1f);
							w.Write(1f);
						}
					}
				}
			}
			return path;
		}
	}
}
