/*
 * Writes a four-node skill tree and one image in the binary layout SkillTree.Read takes, loads
 * them into SkillTree's static arrays, then checks the values read back and the rules GetCanUnlock
 * applies against a PlayerStats. Load asserts that the reader ended at the stream length, so the
 * writer's field order must match Read exactly. The unlock test edits classUnlocks, treeUnlocks
 * and itemClass on one PlayerStats between asserts, so each assert depends on every change made
 * before it.
 */
using System.IO;
using Chronicler.skilltree;
using ProjectMage.player;
using Xunit;

namespace ProjectMage.Tests.Menus
{
	public class SkillTreeTests
	{
		/// <summary>
		/// skilltree.zsx: node 0 a start, 1 (endurance) under 0, 2 under 1, 3 an item node (type 9,
		/// value 2) under 0; then one image.
		/// </summary>
		private static void Load()
		{
			string path = Path.GetTempFileName();
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(path)))
				{
					w.Write(4);
					// Arguments are type, value and parent; -1 marks the node with no parent.
					WriteNode(w, 0, 0, -1);
					WriteNode(w, 4, 0, 0);
					WriteNode(w, 0, 0, 1);
					WriteNode(w, 9, 2, 0);
					// One image: its img value, two more floats, the rotation, then the scale X
					// and Y, as the asserts read them.
					w.Write(1);
					w.Write(130);
					w.Write(5f);
					w.Write(6f);
					w.Write(0.5f);
					w.Write(1f);
					w.Write(2f);
				}
				using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
				{
					SkillTree.Read(reader);
					Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
				}
			}
			finally
			{
				File.Delete(path);
			}
		}

		private static void WriteNode(BinaryWriter w, int type, int value, int parent)
		{
			w.Write(type);
			w.Write(value);
			w.Write(1);
			w.Write(5);
			// loc X is 100 plus the type, so node 3, of type 9, reads back as 109.
			w.Write(100f + type);
			w.Write(200f);
			// Two parent slots, the given parent and -1, which read back as a two-element array.
			w.Write(parent);
			w.Write(-1);
			// Thirteen language strings each for the title, description and base text.
			foreach (string text in new[] { "title", "desc", "base" })
			{
				for (int l = 0; l < 13; l++)
				{
					w.Write(text + l);
				}
			}
		}

		[Fact]
		public void NodesAndImagesReadBack()
		{
			Load();
			Assert.Equal(4, SkillTree.nodes.Length);
			SkillNode node = SkillTree.nodes[3];
			Assert.Equal(3, node.ID);
			Assert.Equal(9, node.type);
			Assert.Equal(new[] { 0, -1 }, node.parent);
			Assert.Equal(109f, node.loc.X);
			Assert.Equal("base12", node.baseDesc[12]);
			SkillImg img = Assert.Single(SkillTree.imgs);
			Assert.Equal(130, img.img);
			Assert.Equal(0.5f, img.rotation);
			Assert.Equal(2f, img.scale.Y);
		}

		[Fact]
		public void UnlockNeedsALinkedNodeAndStopsAtTheCaps()
		{
			Load();
			SkillNode[] nodes = SkillTree.nodes;
			PlayerStats stats = new PlayerStats(null);
			// This setting makes node 0, the parent of node 1, count as a class start; the child
			// case below clears it to all -1.
			stats.classUnlocks = new[] { 0, -1, -1 };

			// A parent that is a class start, or that has points.
			Assert.True(SkillTree.GetCanUnlock(nodes[1], stats, false));
			// Node 2's parent, node 1, has no points yet.
			Assert.False(SkillTree.GetCanUnlock(nodes[2], stats, false));
			stats.treeUnlocks[1] = 1;
			Assert.True(SkillTree.GetCanUnlock(nodes[2], stats, false));
			// At 5 points node 1 is no longer unlockable; this is the cap case.
			stats.treeUnlocks[1] = 5;
			Assert.False(SkillTree.GetCanUnlock(nodes[1], stats, false));

			// A child with points opens its parent.
			stats.classUnlocks = new[] { -1, -1, -1 };
			stats.treeUnlocks[1] = 0;
			stats.treeUnlocks[2] = 1;
			Assert.True(SkillTree.GetCanUnlock(nodes[1], stats, false));

			// An item node wants its class at value - 1 and is taken once.
			stats.classUnlocks = new[] { 0, -1, -1 };
			// Without the fourth argument, itemClass[9] (the node's type) must be at value - 1,
			// which is 1 here; with true as the fourth argument the call succeeds while it is
			// still 0.
			Assert.False(SkillTree.GetCanUnlock(nodes[3], stats, false));
			Assert.True(SkillTree.GetCanUnlock(nodes[3], stats, false, true));
			stats.itemClass[9] = 1;
			Assert.True(SkillTree.GetCanUnlock(nodes[3], stats, false));
			stats.treeUnlocks[3] = 1;
			// With a point in it, the item node is taken and can no longer be unlocked, even with
			// the fourth argument.
			Assert.False(SkillTree.GetCanUnlock(nodes[3], stats, false, true));
		}
	}
}
