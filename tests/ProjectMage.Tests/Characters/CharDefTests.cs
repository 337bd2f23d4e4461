/*
 * Tests that CharDef reads a binary .zsx character file built by WriteCharDef: its texture name, a
 * frame of parent-linked parts with offsets, and animations whose key frames hold parsed script
 * lines. Each test writes into its own temp directory, which Dispose deletes, and the command
 * table saved before ScriptCommandParser.Init runs is put back afterwards. The later tests check
 * part placement through the parent chain and the rotation blend.
 */
using System;
using System.IO;
using Common;
using Cyrira.character.def;
using Cyrira.character.script;
using Xunit;

namespace ProjectMage.Tests.Characters
{
	/// <summary>
	/// Character/data/&lt;name&gt;.zsx read by CharDef, Frame, Part and KeyFrame.
	/// </summary>
	public class CharDefTests : IDisposable
	{
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the table before
		/// Init runs.
		/// </summary>
		private readonly ScriptCommandDef[] savedCommands = ScriptCommandParser.command;
		private readonly string dir = Path.Combine(Path.GetTempPath(), "tchars_" + Guid.NewGuid().ToString("N"));

		public CharDefTests()
		{
			Directory.CreateDirectory(dir);
			ScriptCommandParser.Init();
		}

		public void Dispose()
		{
			ScriptCommandParser.command = savedCommands;
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// One frame: part 0 (sprite 7) hangs off part 1 (sprite 3), which hangs off part 2, so each
		/// child comes before its parent. Every offset is (5, 0) turned a further 0.25. Each
		/// named animation has one key on frame 0 running the given script lines.
		/// </summary>
		internal static string WriteCharDef(string dir, string name, string[] script, params string[] anims)
		{
			string path = Path.Combine(dir, name + ".zsx");
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// The layout is the texture name, the frame count, that frame's part count, then
				// each part.
				w.Write("tex_" + name);
				w.Write(1);
				w.Write(3);
				WritePart(w, 7, 1f, 2f, 0.5f, 1);
				WritePart(w, 3, 0f, 0f, 0f, 2);
				WritePart(w, 9, 10f, 20f, (float)Math.PI / 2, -1);
				// Each animation is its name, the key count, the key's frame, its duration, its
				// lerp flag, the script line count and the lines.
				w.Write(anims.Length);
				foreach (string anim in anims)
				{
					w.Write(anim);
					w.Write(1);
					w.Write(0);
					w.Write(4);
					w.Write(true);
					w.Write(script.Length);
					foreach (string line in script)
					{
						w.Write(line);
					}
				}
			}
			return path;
		}

		private static void WritePart(BinaryWriter w, int idx, float x, float y, float rotation, int parent)
		{
			w.Write(idx);
			w.Write(x); w.Write(y);
			w.Write(rotation);
			w.Write(1f); w.Write(2f);
			w.Write(0);
			w.Write(parent);
			// Parent location offset (5, 0), then parent rotation offset 0.25.
			w.Write(5f); w.Write(0f);
			w.Write(0.25f);
		}

		[Fact]
		public void ReadsItsLayoutAndParsesKeyScripts()
		{
			// "dodge" is the second animation, so the key read below is animation[1].
			CharDef def = new CharDef(WriteCharDef(dir, "imp", new[] { "ethereal", "no such command" }, "idle", "dodge"));

			Assert.Equal("tex_imp", def.texName);
			Part child = def.frame[0].GetPart(0);
			Assert.Equal(3, def.frame[0].parts);
			Assert.Equal(new Vector2(1f, 2f), child.location);
			Assert.Equal(new Vector2(1f, 2f), child.scaling);
			Assert.Equal(1, child.parent);
			Assert.Equal(new Vector2(5f, 0f), child.parentLocOffset);
			Assert.Equal(0.25f, child.parentRotationOffset);
			Assert.Equal(3, def.frame[0].GetPart(1).idx);

			Assert.True(def.GetHasAnimation("dodge"));
			Assert.False(def.GetHasAnimation("backup"));

			KeyFrame key = def.animation[1].keyFrame[0];
			Assert.Equal(4, key.duration);
			Assert.True(key.lerp);
			Assert.Equal(ScriptCommandParser.COMMAND_ETHEREAL, key.GetScriptCommand(0).command);
			// An unknown script line leaves a null command in its slot.
			Assert.Null(key.GetScriptCommand(1));
		}

		[Fact]
		public void UpdateAllDrawChildrenPlacesAChildListedBeforeItsParent()
		{
			Frame frame = new CharDef(WriteCharDef(dir, "imp", new string[0], "idle")).frame[0];

			frame.UpdateAllDrawChildren(null, Vector2.Zero, 1f, null);

			// The root is turned a quarter, so part 1 sits 5 below it; part 0 is placed from there.
			Part child = frame.GetPart(0);
			// Part 1 lands at (10, 25); (5, 0) turned by π/2 + 0.25 gives part 0 the offset (−5
			// sin 0.25, 5 cos 0.25).
			Assert.Equal(10f - 5f * (float)Math.Sin(0.25), child.drawLoc.X, 4);
			Assert.Equal(25f + 5f * (float)Math.Cos(0.25), child.drawLoc.Y, 4);
			Assert.Equal((float)Math.PI / 2 + 0.5f, child.drawRotation, 4);
		}

		[Fact]
		public void LerpRotationTakesTheShortWayRound()
		{
			// 3 and −3 are about 0.283 apart through π, so halfway is 3 + 0.1416 ≈ π rather than
			// 0.
			Assert.Equal((float)Math.PI, Frame.LerpRotation(3f, -3f, 0.5f), 4);
			Assert.Equal(-(float)Math.PI, Frame.LerpRotation(-3f, 3f, 0.5f), 4);
		}
	}
}
