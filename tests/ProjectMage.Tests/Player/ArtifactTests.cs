/*
 * Loads a catalog with a single lamp artifact and checks that an artifact's bonuses can be rebuilt
 * from its upgrade value alone.
 */
using System.IO;

using LootHero.loot;
using ProjectMage.player;
using Xunit;

namespace ProjectMage.Tests.Player
{
	public class ArtifactTests
	{
		[Fact]
		public void SameSeedRebuildsTheSameBonuses()
		{
			PlayerWorld.Init();
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(1);
			LootFile.WriteDef(writer, "lamp", LootDef.TYPE_ARTIFACT, LootDef.SUBTYPE_LAMP);
			LootFile.Load(stream);

			// A new artifact rolls a seed into its upgrade; the bonuses are rebuilt from it alone.
			PlayerItem rolled = new PlayerItem(0, 1, 3 * PlayerArtifactData.TIER_STEP);
			// An upgrade of 3 * TIER_STEP has 0 below the tier, and the new item stores a seed
			// from 1 to TIER_STEP - 1 there.
			Assert.InRange(rolled.upgrade % PlayerArtifactData.TIER_STEP, 1, PlayerArtifactData.TIER_STEP - 1);
			PlayerItem loaded = new PlayerItem(0, 1, rolled.upgrade);
			Assert.Equal(rolled.artifactData.value, loaded.artifactData.value);
			Assert.Equal(rolled.artifactData.rarity, loaded.artifactData.rarity);

			int bonuses = 0;
			for (int i = 0; i < PlayerArtifactData.TOTAL_FIELDS; i++)
			{
				if (loaded.artifactData.value[i] > 0)
				{
					bonuses++;
					Assert.DoesNotContain(i, new[] { 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 28, 29, 30, 31, 32 });
				}
			}
			// An artifact gets rarity + 1 bonuses, and none of them falls on the excluded field
			// indices.
			Assert.Equal(loaded.artifactData.rarity + 1, bonuses);
		}
	}
}
