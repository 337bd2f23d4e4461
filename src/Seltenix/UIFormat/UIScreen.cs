/*
 * A named screen layout: a list of UIComponents plus integer flags, with a deep-copy constructor,
 * binary save and load, drawing and a size measure. Components are built with this screen as their
 * owner, both when copied and when read. The stream layout is name, component count, each
 * component, flag count, then each flag; Write and WriteShort emit that same layout, and the
 * reading constructor consumes it in that order. player and level are neither copied nor saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common;

namespace Seltenix.UIFormat
{
	public class UIScreen
	{
		public string name;
		public List<UIComponent> uiComponent;
		public List<int> uiFlag;

		public ProjectMage.player.Player player;
		public ProjectMage.player.menu.LevelBase level;

		public UIScreen()
		{
			name = "New Screen";
			uiComponent = new List<UIComponent>();
			uiFlag = new List<int>();
		}

		public UIScreen(UIScreen copyScreen)
		{
			name = copyScreen.name;
			uiComponent = new List<UIComponent>();
			for (int u = 0; u < copyScreen.uiComponent.Count; u++)
			{
				UIComponent comp = new UIComponent(copyScreen.uiComponent[u], this);
				uiComponent.Add(comp);
			}

			uiFlag = new List<int>();
			for (int i = 0; i < copyScreen.uiFlag.Count; i++)
			{
				uiFlag.Add(copyScreen.uiFlag[i]);
			}
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(name);
			writer.Write(uiComponent.Count);
			for (int u = 0; u < uiComponent.Count; u++)
			{
				uiComponent[u].Write(writer);
			}
			writer.Write(uiFlag.Count);
			for (int i = 0; i < uiFlag.Count; i++)
			{
				writer.Write(uiFlag[i]);
			}
		}

		public void WriteShort(BinaryWriter writer)
		{
			writer.Write(name);
			writer.Write(uiComponent.Count);
			for (int u = 0; u < uiComponent.Count; u++)
			{
				uiComponent[u].Write(writer);
			}
			writer.Write(uiFlag.Count);
			for (int i = 0; i < uiFlag.Count; i++)
			{
				writer.Write(uiFlag[i]);
			}
		}

		public UIScreen(BinaryReader reader)
		{
			name = reader.ReadString();
			uiComponent = new List<UIComponent>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				UIComponent comp = new UIComponent(reader, this);
				uiComponent.Add(comp);
			}

			uiFlag = new List<int>();
			count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				uiFlag.Add(reader.ReadInt32());
			}
		}

		public void Draw(Texture2D interfaceTex, Vector2 loc, float scale, float alpha)
		{
			for (int u = 0; u < uiComponent.Count; u++)
			{
				// Components with an empty name are skipped.
				if (uiComponent[u].name != "")
				{
					uiComponent[u].Draw(interfaceTex, loc, scale, alpha);
				}
			}
		}

		/// <summary>
		/// Returns the width and height of the union of component bounds, not its position; the
		/// first component seeds min and max. Bounds (10, 20, 100, 50) and (50, 0, 30, 30) give min
		/// (10, 0) and max (110, 70), so size (100, 70). An empty list gives (0, 0).
		/// </summary>
		public Vector2 GetSize()
		{
			Vector2 minVec = new Vector2();
			Vector2 maxVec = new Vector2();
			for (int u = 0; u < uiComponent.Count; u++)
			{
				Rectangle bounds = uiComponent[u].GetBounds();
				if (u == 0 || bounds.X < minVec.X)
				{
					minVec.X = bounds.X;
				}
				if (u == 0 || bounds.Y < minVec.Y)
				{
					minVec.Y = bounds.Y;
				}
				if (u == 0 || bounds.Right > maxVec.X)
				{
					maxVec.X = bounds.Right;
				}
				if (u == 0 || bounds.Bottom > maxVec.Y)
				{
					maxVec.Y = bounds.Bottom;
				}
			}
			return maxVec - minVec;
		}

	}
}
