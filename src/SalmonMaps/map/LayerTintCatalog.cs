using System.Collections.Generic;
using System.IO;
using Common;
using ProjectMage.gamestate;
using ProjectMage.player;
using SalmonMaps.director.bloom;

namespace SalmonMaps.map
{
	/// <summary>
	/// The area looks of Map/data/layertint.zlt, indexed by area layer. Values blend from the
	/// previous area to the current one as the camera's layer transition runs from 0 to 1.
	/// </summary>
	public class LayerTintCatalog
	{
		public static List<LayerTintData> layerTintData;

		private static LayerTintData plain = new LayerTintData();

		public static void Init(ContentManager Content, GraphicsDevice GraphicsDevice)
		{
			layerTintData = new List<LayerTintData>();
		}

		/// <summary>
		/// Layout: a count, then the areas in layer order. The list is replaced.
		/// </summary>
		public static void Read(string path)
		{
			BinaryReader reader = ProjectMage.loader.Loader.GetReader(path);
			int count = reader.ReadInt32();
			List<LayerTintData> data = new List<LayerTintData>();
			for (int i = 0; i < count; i++)
			{
				data.Add(new LayerTintData(reader));
			}
			reader.Close();
			layerTintData = data;
		}

		private static LayerTintData Get(int layer)
		{
			if (layerTintData == null || layer < 0 || layer >= layerTintData.Count)
			{
				return plain;
			}
			return layerTintData[layer];
		}

		private static float Blend(float prev, float cur, float prog)
		{
			return prev + (cur - prev) * prog;
		}

		public static float GetMoonAlpha(int layer, int pLayer, float layerProg)
		{
			return Blend(Get(pLayer).moon, Get(layer).moon, layerProg);
		}

		/// <summary>
		/// Sets the tint parameters (r, g, b, tint, sat, gamma) of a map layer effect; detailFac
		/// scales how strongly the tint applies.
		/// </summary>
		public static void SetBloomTint(Effect bloomTintEffect, Player p, int l, int layer, int pLayer, float layerProg, float detailFac)
		{
			LayerTintData cur = Get(layer);
			LayerTintData prev = Get(pLayer);
			bloomTintEffect.Parameters["r"].SetValue(Blend(prev.r, cur.r, layerProg));
			bloomTintEffect.Parameters["g"].SetValue(Blend(prev.g, cur.g, layerProg));
			bloomTintEffect.Parameters["b"].SetValue(Blend(prev.b, cur.b, layerProg));
			bloomTintEffect.Parameters["tint"].SetValue(Blend(prev.tint, cur.tint, layerProg) * detailFac);
			bloomTintEffect.Parameters["sat"].SetValue(Blend(prev.sat, cur.sat, layerProg));
			bloomTintEffect.Parameters["gamma"].SetValue(Blend(prev.gamma, cur.gamma, layerProg));
		}

		/// <summary>
		/// Resets this frame's bloom, vignette and dot values from the areas, then lets the
		/// session scale them for intro, outro, haze, restock, warps and obliteration.
		/// </summary>
		public static void PrepareMainEffect(int layer, int pLayer, float layerProg, Player p)
		{
			LayerTintData cur = Get(layer);
			LayerTintData prev = Get(pLayer);
			BloomComponent.bloomBase = Blend(prev.bloomBase, cur.bloomBase, layerProg);
			BloomComponent.bloomIntensity = Blend(prev.bloomIntensity, cur.bloomIntensity, layerProg);
			BloomComponent.baseSat = Blend(prev.baseSat, cur.baseSat, layerProg);
			BloomComponent.bloomSat = Blend(prev.bloomSat, cur.bloomSat, layerProg);
			BloomComponent.brite = Blend(prev.brite, cur.brite, layerProg);
			BloomComponent.finalVignette = prev.vignette + (cur.vignette - prev.vignette) * layerProg;

			p.camMgr.dotsMgr.dotsAlpha = 1f;
			p.camMgr.dotsMgr.glowsAlpha = 1f;
			p.camMgr.dotsMgr.arcaneAlpha = 0f;

			GameSessionMgr.gameSession.gameSessionBloom.AdjustBloom(p);
		}
	}
}
