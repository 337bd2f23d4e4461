/*
 * Writes a UI catalog file with two screens, loads it through UICatalog.Read and checks how
 * components are filled and how LevelBase.Init copies screens. The frame box writes four fields,
 * one with an unknown ID, yet reads back with 20 fields ordered so that each index equals its ID.
 * Init gives the level its own copy of the named screen with its back-references set, or a blank
 * "New Screen" when the name is not in the catalog.
 */
using System.IO;
using Common;
using ProjectMage.player.menu;
using Seltenix.UIFormat;
using Seltenix.UIFormat.UIDefs;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class UICatalogTests
	{
		[Fact]
		public void ComponentsTakeTypeDefaultsSortedById()
		{
			string path = Path.GetTempFileName();
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(path)))
				{
					// Screen count; then Pause with one component, a box named Frame.
					w.Write(2);
					w.Write("Pause");
					w.Write(1);
					w.Write("Frame");
					w.Write(UIDefCatalog.TYPE_BOX);
					// Field count 4, which includes the stray field.
					w.Write(4);
					WriteFloat(w, UIDefBox.FIELD_HEIGHT, 40f);
					WriteFloat(w, UIDefBox.FIELD_LOC_X, 10f);
					WriteFloat(w, UIDefBox.FIELD_WIDTH, 30f);
					// An ID the box does not have is dropped.
					w.Write(99);
					w.Write(UIDefField.DATA_TYPE_STRING);
					w.Write("stray");
					// After its components a screen lists its flags, here one flag, 9; the Empty
					// screen then writes no components and no flags.
					w.Write(1);
					w.Write(9);
					w.Write("Empty");
					w.Write(0);
					w.Write(0);
				}
				UICatalog.Read(path);
			}
			finally
			{
				File.Delete(path);
			}

			Assert.Equal(2, UICatalog.uiScreen.Count);
			UIScreen pause = UICatalog.uiScreen[0];
			Assert.Equal(new[] { 9 }, pause.uiFlag);
			UIComponent frame = pause.uiComponent[0];
			Assert.Same(pause, frame.screen);
			Assert.Equal(20, frame.field.Count);
			for (int i = 0; i < frame.field.Count; i++)
			{
				Assert.Equal(i, frame.field[i].ID);
			}
			Assert.Equal(UIDefField.DATA_TYPE_BOX_TYPE, frame.field[UIDefBox.FIELD_TYPE].dataType);
			// The accessors index by ID, so the missing Y keeps its default of 0.
			Assert.Equal(new Rectangle(10, 0, 30, 40), frame.GetRect());

			LevelBase level = new LevelBase();
			level.Init("Pause", null);
			// Init copies the screen rather than sharing the catalog's instance.
			Assert.NotSame(pause, level.screen);
			Assert.Same(level, level.screen.level);
			Assert.Same(level.screen, level.screen.uiComponent[0].screen);
			Assert.Equal(0, level.GetComponentIdx("Frame"));
			level.Init("Empty", null);
			Assert.Equal("Empty", level.screen.name);

			// A screen the catalog lacks is an empty one.
			level.Init("Nowhere", null);
			Assert.Equal("New Screen", level.screen.name);
			Assert.Empty(level.screen.uiComponent);
			Assert.Equal(-1, level.GetComponentIdx("Frame"));
		}

		private static void WriteFloat(BinaryWriter w, int id, float value)
		{
			w.Write(id);
			w.Write(UIDefField.DATA_TYPE_FLOAT);
			w.Write(value);
		}
	}
}
