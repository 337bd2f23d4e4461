/*
 * Loads the skill tree's nodes and background images from a binary data file into shared static
 * arrays, and decides whether a player may put a point into a given node. Init opens the file and
 * hands the reader to Read, which fills both arrays in a fixed order. GetCanUnlock then reads
 * those arrays together with the player's unlock counts.
 */
using System.IO;

namespace Chronicler.skilltree
{
	public class SkillTree
	{
		public static SkillNode[] nodes;
		public static SkillImg[] imgs;

        public static void Init()
        {
            BinaryReader reader = new BinaryReader(File.Open("Skilltree/data/skilltree.zsx", FileMode.Open, FileAccess.Read));
            Read(reader);
            reader.Close();
        }
        /// <summary>
        /// Both sections are a 32-bit count followed by that many records, nodes first and then
        /// images. Each node is built with its array index, so node.ID and parent references are
        /// positions in nodes.
        /// </summary>
        internal static void Read(BinaryReader reader)
        {
			int count = reader.ReadInt32();
			nodes = new SkillNode[count];
			for (int i=0; i<count; ++i)
			{
				nodes[i] = new SkillNode(reader, i);
			}
			count = reader.ReadInt32();
			imgs = new SkillImg[count];
			for (int i=0; i<count; ++i)
			{
				imgs[i] = new SkillImg(reader);
			}
        }
		
		/// <summary>
		/// A node is reachable when one of its two parents is unlocked, when any unlocked node
		/// lists it as a parent, or when it already has points. A node counts as unlocked when
		/// treeUnlocks is above zero or it is one of the three classUnlocks. Item types 9–31 allow
		/// one purchase and need itemClass of at least value-1. For example, value 3 needs
		/// itemClass 2. All other types cap at 5 points.
		/// </summary>
		public static bool GetCanUnlock(SkillNode node, ProjectMage.player.PlayerStats pStats, bool hasUnlocks, bool ignoreNodeRequirement = false)
		{
			bool canUnlock = false;
			for (int i=0; i<2; ++i)
			{
				if (node.parent[i] > -1)
				{
					if (pStats.treeUnlocks[node.parent[i]] > 0 || pStats.classUnlocks[0] == node.parent[i] || pStats.classUnlocks[1] == node.parent[i] || pStats.classUnlocks[2] == node.parent[i])
					{
						canUnlock = true;
					}
				}
			}
			if (!canUnlock)
				for (int i=0; i<nodes.Length; ++i)
				{
					if (pStats.treeUnlocks[i] > 0 || pStats.classUnlocks[0] == i || pStats.classUnlocks[1] == i || pStats.classUnlocks[2] == i)
					{
						for (int o=0; o<2; ++o)
						{
							if (nodes[i].parent[o] == node.ID)
							{
								canUnlock = true;
								break;
							}
						}
						if (canUnlock)
							break;
					}
				}
				
			if (!canUnlock)
				if (pStats.treeUnlocks[node.ID] > 0)
					canUnlock = true;
					
			// With ignoreNodeRequirement set, reachability is skipped, but the per-type limits
			// below still apply.
			if (canUnlock || ignoreNodeRequirement)
			{
				if (ignoreNodeRequirement)
					canUnlock = true;
					
				// Item node types
				if (node.type >= 9 && node.type <= 31)
				{
					if (pStats.treeUnlocks[node.ID] > 0)
						canUnlock = false;
						
					if (pStats.itemClass[node.type] < node.value-1 && !ignoreNodeRequirement)
						canUnlock = false;
				}
				else
				{
					if (pStats.treeUnlocks[node.ID] >= 5)
						canUnlock = false;
				}
			}
			
			return canUnlock;
		}
	}
}
