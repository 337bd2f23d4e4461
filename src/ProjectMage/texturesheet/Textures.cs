using System.IO;
using Common;
using Cartographer.TextureSheet;
using ProjectMage.hud;
using ProjectMage.loader;

namespace ProjectMage.texturesheet
{
	/// <summary>
	/// The registry of texture sheets: every sheet listed in Content/gfx/textures.zts, found by
	/// name and drawn through tex[index]. Each record is a sheet name and its cells (XTexture's
	/// reading constructor); the texture itself, gfx/&lt;name&gt;, loads when the sheet is first
	/// drawn, except the few sheets XTexture loads at once.
	/// </summary>
	public class Textures
	{
		public const string SHEETS_PATH = "Content/gfx/textures.zts";

		public static XTexture[] tex = new XTexture[0];

		/// <summary>
		/// True while the sheets are being read; storage jobs wait for it.
		/// </summary>
		public static bool loading;

		/// <summary>
		/// Layout: a sheet count, then per sheet its name and XTexture data.
		/// </summary>
		public static void Init(ContentManager Content)
		{
			loading = true;
			BinaryReader reader = Loader.GetReader(SHEETS_PATH);
			XTexture[] sheets = new XTexture[reader.ReadInt32()];
			for (int i = 0; i < sheets.Length; i++)
			{
				sheets[i] = new XTexture(reader, Content);
			}
			reader.Close();
			tex = sheets;
			loading = false;
		}

		/// <summary>
		/// Returns -1 when no sheet has that name.
		/// </summary>
		public static int GetTextureIdxOrNegative(string name)
		{
			for (int i = 0; i < tex.Length; i++)
			{
				if (tex[i].name == name)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A missing sheet is logged and sheet 0 stands in for it, so callers can draw through the
		/// index unchecked.
		/// </summary>
		public static int GetTextureIdx(string name)
		{
			int idx = GetTextureIdxOrNegative(name);
			if (idx < 0)
			{
				GameConsole.WriteLine("Texture sheet not found: " + name, true);
				return 0;
			}
			return idx;
		}
	}
}
