using System.IO;
using Common;

namespace SalmonMaps.map
{
	/// <summary>
	/// The look and sound of one map area (the layer number of the collision cells): whether it is
	/// indoors, its background, its ambient sounds, the tint the map layers are drawn with, the
	/// moon and the bloom settings.
	/// </summary>
	public class LayerTintData
	{
		public string name;
		public bool indoors;
		public float indoorf;
		public bool indoorArena;
		public MapCatalog.MapBackgrounds backgroundImg;

		public bool sndBugs;
		public bool sndInterior;
		public bool sndWindy;
		public bool sndCave;
		public bool sndAlienBugs;
		public bool sndCaveWind;
		public bool sndDesert;
		public bool sndMountain;
		public bool sndSwamp;

		public float r, g, b, tint, sat, gamma;
		public float moon;

		public float bloomBase, bloomIntensity, baseSat, bloomSat, brite;
		public Vector3 vignette;

		public LayerTintData()
		{
			name = "";
			backgroundImg = MapCatalog.MapBackgrounds.BLACK;
			r = g = b = 1f;
			sat = gamma = 1f;
			bloomBase = bloomIntensity = baseSat = bloomSat = brite = 1f;
			vignette = new Vector3(1f, 1f, 1f);
		}

		/// <summary>
		/// Layout: name, indoors, indoorf, indoorArena, background (int), the nine ambient sound
		/// flags (bugs, interior, windy, cave, alien bugs, cave wind, desert, mountain, swamp),
		/// tint r, g, b, tint, sat, gamma, moon alpha, bloom base, intensity, base saturation,
		/// bloom saturation, brightness and the vignette r, g, b.
		/// </summary>
		public LayerTintData(BinaryReader reader)
		{
			name = reader.ReadString();
			indoors = reader.ReadBoolean();
			indoorf = reader.ReadSingle();
			indoorArena = reader.ReadBoolean();
			backgroundImg = (MapCatalog.MapBackgrounds)reader.ReadInt32();

			sndBugs = reader.ReadBoolean();
			sndInterior = reader.ReadBoolean();
			sndWindy = reader.ReadBoolean();
			sndCave = reader.ReadBoolean();
			sndAlienBugs = reader.ReadBoolean();
			sndCaveWind = reader.ReadBoolean();
			sndDesert = reader.ReadBoolean();
			sndMountain = reader.ReadBoolean();
			sndSwamp = reader.ReadBoolean();

			r = reader.ReadSingle();
			g = reader.ReadSingle();
			b = reader.ReadSingle();
			tint = reader.ReadSingle();
			sat = reader.ReadSingle();
			gamma = reader.ReadSingle();
			moon = reader.ReadSingle();

			bloomBase = reader.ReadSingle();
			bloomIntensity = reader.ReadSingle();
			baseSat = reader.ReadSingle();
			bloomSat = reader.ReadSingle();
			brite = reader.ReadSingle();
			vignette = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}
	}
}
