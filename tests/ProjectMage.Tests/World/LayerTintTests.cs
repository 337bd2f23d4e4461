using System.Collections.Generic;
using System.IO;
using Common;
using SalmonMaps.map;
using Xunit;

namespace ProjectMage.Tests.World
{
	public class LayerTintTests
	{
		/// <summary>
		/// One area of layertint.zlt with every tint value, the moon and the bloom set to v.
		/// </summary>
		private static void WriteArea(BinaryWriter w, string name, float v)
		{
			w.Write(name);
			w.Write(false);
			w.Write(0f);
			w.Write(false);
			w.Write(0);
			for (int i = 0; i < 9; i++)
			{
				w.Write(false);
			}
			for (int i = 0; i < 15; i++)
			{
				w.Write(v);
			}
		}

		[Fact]
		public void AreasBlendIntoTheLayerEffectAndUnknownAreasLookPlain()
		{
			List<LayerTintData> prev = LayerTintCatalog.layerTintData;
			using (WorldData data = new WorldData())
			{
				try
				{
					using (BinaryWriter w = new BinaryWriter(File.Create("Map/data/layertint.zlt")))
					{
						w.Write(2);
						WriteArea(w, "cave", 0.2f);
						WriteArea(w, "swamp", 0.6f);
					}
					LayerTintCatalog.Read("Map/data/layertint.zlt");
					Assert.Equal("swamp", LayerTintCatalog.layerTintData[1].name);

					// Halfway from area 0 to area 1, the tint scaled by the detail factor.
					Effect effect = new Effect();
					LayerTintCatalog.SetBloomTint(effect, null, 5, 1, 0, 0.5f, 0.5f);
					Assert.Equal(0.4f, (float)effect.Parameters["r"].Value, 4);
					Assert.Equal(0.2f, (float)effect.Parameters["tint"].Value, 4);
					Assert.Equal(0.4f, LayerTintCatalog.GetMoonAlpha(1, 0, 0.5f), 4);

					// An area index past the list fades to the plain look: no moon, no tint.
					Assert.Equal(0.3f, LayerTintCatalog.GetMoonAlpha(7, 1, 0.5f), 4);
					LayerTintCatalog.SetBloomTint(effect, null, 5, 7, 7, 1f, 1f);
					Assert.Equal(1f, (float)effect.Parameters["r"].Value, 4);
					Assert.Equal(0f, (float)effect.Parameters["tint"].Value, 4);
				}
				finally
				{
					LayerTintCatalog.layerTintData = prev;
				}
			}
		}
	}
}
