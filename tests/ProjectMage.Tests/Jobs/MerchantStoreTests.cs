/*
 * Drives the camp merchant's salvage, split and reroll stores with key presses as a player gives
 * them, then checks the inventory the game leaves. Each test enters the camp, stocks the inventory
 * with a fresh artifact lamp or fire gear, and opens its store through OpenStore. OpenStore places
 * the hero beside the merchant, talks, and moves down the dialog's options by the option's index.
 * Dispose hands the shared game back through SmithTests.Leave after every test.
 */
using System.Linq;
using Bestiary.monsters;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The merchant's salvage (68/67), split (69/70) and reroll (71/72/74), each reached by
	/// talking to the merchant and picking it from the dialog's options.
	/// </summary>
	[Collection("Game")]
	public class MerchantStoreTests : System.IDisposable
	{
		// the merchant's options: Buy, Sell, Salvage, Split, Reroll, Leave
		const int SALVAGE = 2, SPLIT = 3, REROLL = 4;

		public void Dispose()
		{
			SmithTests.Leave();
		}

		/// <summary>
		/// Walks up to the merchant, Use, through the greeting to the options, down to the store
		/// and through its line until the store's screen is up.
		/// </summary>
		static void OpenStore(ProjectMage.player.Player p, int option, int screen)
		{
			GameRun.Do(() =>
			{
				// The merchant is picked out by its monster definition's name; First throws if no
				// such character exists in the map.
				Character merchant = CharMgr.character.First(ch => ch.exists && ch.monsterIdx > -1 && MonsterCatalog.monsterDef[ch.monsterIdx].name == "merchant");
				// Only the hero's X moves, to 120 units left of the merchant, before Use is
				// pressed; the short wait after lets a frame pass with the hero there.
				p.GetCharacter().loc.X = merchant.loc.X - 120;
			});
			GameRun.Frames(0.3);
			Assert.True(UserKeys.PressUntil(K.C, () => p.dialog.active));
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(PlayerMenu.SCREEN_DIALOG_OPTIONS), 10), "no options; up: " + Camp.Screens(p));
			// The option index counts Down presses from the first option, so Reroll at 4 takes
			// four presses from Buy.
			for (int i = 0; i < option; i++)
			{
				UserKeys.Press(K.Down);
			}
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(screen), 10), "store " + screen + " did not open; up: " + Camp.Screens(p));
			GameRun.Frames(0.5);
		}

		static PlayerItem Lamp(ProjectMage.player.Player p)
		{
			// Any lamp and all five materials are removed first, so the counts checked later start
			// from zero and the lamp returned is the only one.
			SmithTests.Remove(p, "artifact_lamp", "artmat_1", "artmat_2", "artmat_3", "artmat_4", "artmat_5");
			p.AddItem(LootCatalog.GetLootIdx("artifact_lamp"), 1, 0);
			return p.equipment.invItem.First(i => LootCatalog.lootDef[i.lootIdx].name == "artifact_lamp");
		}

		[Fact]
		public void SalvageBreaksTheLampIntoTheMaterialOfItsRarity()
		{
			ProjectMage.player.Player p = Camp.Enter();
			string mat = GameRun.Do(() =>
			{
				PlayerItem lamp = Lamp(p);
				// The salvage material is artmat_ plus one more than the lamp's rarity: a rarity
				// of 2 gives artmat_3.
				return "artmat_" + (1 + LootCatalog.lootDef[lamp.lootIdx].GetRarity(lamp));
			});
			OpenStore(p, SALVAGE, PlayerMenu.SCREEN_LEVEL_SALVAGE);
			// Backed out of the confirm: the lamp stays and the list takes keys again.
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_SALVAGE_CONFIRM));
			UserKeys.Press(K.Escape);
			Assert.False(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_SALVAGE_CONFIRM));
			Assert.Equal(1, GameRun.Do(() => p.equipment.GetItemCount("artifact_lamp")));
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_SALVAGE_CONFIRM));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(0, p.equipment.GetItemCount("artifact_lamp"));
				Assert.Equal(1, p.equipment.GetItemCount(mat));
			});
		}

		[Fact]
		public void SplitTurnsTierThreeFireGearIntoTierTwoAndTierOne()
		{
			ProjectMage.player.Player p = Camp.Enter();
			GameRun.Do(() =>
			{
				SmithTests.Remove(p, Enumerable.Range(1, 5).Select(n => "gear_fire" + n).ToArray());
				p.AddItem("gear_fire1", 1);
				p.AddItem("gear_fire3", 1);
			});
			OpenStore(p, SPLIT, PlayerMenu.SCREEN_LEVEL_SPLIT);
			// Tier one splits no further: only the tier-three gear is offered.
			GameRun.Do(() => Assert.Equal(new[] { "gear_fire3" }, ((LevelSplit)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SPLIT)).invItem.Select(i => LootCatalog.lootDef[p.equipment.invItem[i].lootIdx].name).ToArray()));
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_SPLIT_CONFIRM));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(0, p.equipment.GetItemCount("gear_fire3"));
				Assert.Equal(1, p.equipment.GetItemCount("gear_fire2"));
				Assert.Equal(2, p.equipment.GetItemCount("gear_fire1"));
			});
		}

		[Fact]
		public void RerollMovesTheLampToItsNextSeedForOneMaterial()
		{
			ProjectMage.player.Player p = Camp.Enter();
			string mat = null;
			int upgrade = 0;
			PlayerItem lamp = GameRun.Do(() =>
			{
				PlayerItem l = Lamp(p);
				mat = "artmat_" + (1 + LootCatalog.lootDef[l.lootIdx].GetRarity(l));
				upgrade = l.upgrade;
				return l;
			});
			OpenStore(p, REROLL, PlayerMenu.SCREEN_LEVEL_REROLL);
			// No material: no confirm.
			UserKeys.Press(K.Space);
			Assert.False(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_REROLL_CONFIRM));
			GameRun.Do(() => p.AddItem(mat, 1));
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_REROLL_CONFIRM));
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_REROLL_RESULT));
			GameRun.Do(() =>
			{
				Assert.Equal(0, p.equipment.GetItemCount(mat));
				int step = PlayerArtifactData.TIER_STEP;
				// The tier part of upgrade stays and the offset within it steps through 1 to
				// step-1, wrapping. With a step of 4: upgrade 5 goes to 4 + 1 % 3 + 1 = 6, upgrade
				// 7 to 4 + 3 % 3 + 1 = 5.
				Assert.Equal(upgrade / step * step + upgrade % step % (step - 1) + 1, lamp.upgrade);
			});
			// Passing the result screen brings the reroll list back, ready for another reroll.
			UserKeys.Press(K.Space);
			Assert.True(SmithTests.Up(PlayerMenu.SCREEN_LEVEL_REROLL));
		}
	}
}
