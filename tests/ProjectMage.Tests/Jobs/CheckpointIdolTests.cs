using System.Collections.Generic;
using System.Linq;
using Bestiary.monsters;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The camp's checkpoint and idol, from a character standing in the camp, with menu keys as
	/// the platform hands them on.
	/// </summary>
	[Collection("Game")]
	public class CheckpointIdolTests : System.IDisposable
	{
		MouseAway away;
		int[] classUnlocks, treeUnlocks;
		KeptPlayer kept;

		public void Dispose()
		{
			kept?.Give();
			SmithTests.Leave();
			GameRun.Do(() =>
			{
				// the player's tree as it was before the skill tree test
				if (classUnlocks != null)
				{
					ProjectMage.player.Player p = PlayerMgr.player[0];
					classUnlocks.CopyTo(p.stats.classUnlocks, 0);
					treeUnlocks.CopyTo(p.stats.treeUnlocks, 0);
					p.stats.UpdateStats();
				}
				if (away != null && Common.FrameworkImpl.input == away)
				{
					Common.FrameworkImpl.input = away.inner;
				}
			});
		}

		/// <summary>
		/// The mouse resting in the window's corner, out of the skill tree (whose cursor follows a
		/// mouse inside it while the mouse is awake, and a key press wakes it), whatever another
		/// test left the mouse doing; keys and pads as before.
		/// </summary>
		class MouseAway : Common.IInput
		{
			public Common.IInput inner;
			public Common.KeyboardState GetKeyboardState() { return inner.GetKeyboardState(); }
			public Common.MouseState GetMouseState() { return new Common.MouseState(0, 0, inner.GetMouseState().ScrollWheelValue, Common.ButtonState.Released, Common.ButtonState.Released, Common.ButtonState.Released, Common.ButtonState.Released, Common.ButtonState.Released); }
			public Common.GamePadState GetGamePadState(int index, Common.GamePadDeadZone deadZone) { return inner.GetGamePadState(index, deadZone); }
			public void SetVibration(int index, float leftMotor, float rightMotor) { inner.SetVibration(index, leftMotor, rightMotor); }
		}

		static bool Up(ProjectMage.player.Player p, int screen)
		{
			return GameRun.Do(() => p.menu.GetLevelByScreen(screen).IsActive());
		}

		[Fact]
		public void CheckpointRestRestocksAfterTravelIsRefusedWithNoOtherCheckpoint()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			GameRun.Do(() =>
			{
				Character chk = CharMgr.character.First(ch => ch.exists && ch.monsterIdx > -1 && MonsterCatalog.monsterDef[ch.monsterIdx].name == "checkpoint");
				Character c = p.GetCharacter();
				c.loc.X = chk.loc.X - 120;
				c.hp = 1;
				// Two potions left of the five carried, ten kept in the stockpile (whatever stacks another test left).
				List<PlayerItem> potions = p.equipment.invItem.Where(i => LootHero.loot.LootCatalog.lootDef[i.lootIdx].name == "health_potion").ToList();
				potions.ForEach(i => i.count = 0);
				potions.First(i => !i.stockPiled).count = 2;
				p.equipment.invItem.Add(new PlayerItem("health_potion", 10) { stockPiled = true });
				PlayerPrompts.UseCharacter(p, chk);
			});
			Assert.True(Up(p, PlayerMenu.SCREEN_LEVEL_CHECKPOINT));
			GameRun.Frames(1);
			// Travel with no other checkpoint lit: refused with a notice.
			UserKeys.Press(K.Down);
			UserKeys.Press(K.Space);
			UserKeys.Press(K.Space);
			Assert.False(Up(p, 78));
			Assert.True(Up(p, PlayerMenu.SCREEN_LEVEL_CHECKPOINT));
			// Rest.
			UserKeys.Press(K.Up, K.Space);
			GameRun.Frames(3);
			GameRun.Do(() =>
			{
				Character c = p.GetCharacter();
				Assert.False(p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT).IsActive());
				Assert.Equal(c.stats.GetMaxHP(), c.hp);
				// The rest animation's restock fills the carried potions from the stockpile.
				Assert.Equal(5, p.equipment.GetItemCount("health_potion", true));
				// (at least the three; a second carried stack another test left is refilled too)
				Assert.True(p.equipment.invItem.Where(i => i.stockPiled && LootHero.loot.LootCatalog.lootDef[i.lootIdx].name == "health_potion").Sum(i => i.count) <= 7);
			});
		}
	
		[Fact]
		public void IdolLevelUpPaysXpForAPearl()
		{
			ProjectMage.player.Player p = Camp.Enter();
			int level = 0;
			long cost = 0;
			GameRun.Do(() =>
			{
				p.stats.xp = 0;
				p.equipment.invItem.RemoveAll(i => LootHero.loot.LootCatalog.lootDef[i.lootIdx].name == "black_pearl");
				level = p.stats.level;
				cost = PlayerStats.xpToLevel[level];
				((ProjectMage.player.menu.levels.LevelIdolMain)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN)).Activate();
			});
			GameRun.Frames(0.5);
			// Level up with no xp: no confirm.
			UserKeys.Press(K.Space);
			Assert.True(Up(p, 61));
			UserKeys.Press(K.Right, K.Space);
			Assert.False(Up(p, 62));
			GameRun.Do(() => p.stats.xp = cost + 7);
			UserKeys.Press(K.Right, K.Space);
			Assert.True(Up(p, 62));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(level + 1, p.stats.level);
				Assert.Equal(7, p.stats.xp);
				Assert.Equal(1, p.equipment.GetItemCount("black_pearl"));
			});
		}

		/// <summary>
		/// Holds the tree's direction keys until the cursor has reached the node: the stick's A/D
		/// across, then the menu's arrows up or down.
		/// </summary>
		static void Steer(ProjectMage.player.menu.levels.LevelSkillTree tree, int node)
		{
			Common.Vector2 to = GameRun.Do(() => Chronicler.skilltree.SkillTree.nodes[node].loc);
			K across = to.X < GameRun.Do(() => tree.cursor.X) ? K.A : K.D;
			UserKeys.Hold(across, true);
			GameRun.WaitFor(() => Chronicler.skilltree.SkillTree.nodes[tree.selItem].loc.X == to.X, 10);
			UserKeys.Hold(across, false);
			K upDown = to.Y < GameRun.Do(() => tree.cursor.Y) ? K.Up : K.Down;
			UserKeys.Hold(upDown, true);
			GameRun.WaitFor(() => tree.selItem == node, 10);
			UserKeys.Hold(upDown, false);
			GameRun.Frames(0.5);
			Assert.Equal(node, GameRun.Do(() => tree.selItem));
		}

		[Fact]
		public void ANewClericBuysANodeBesideItsClassStartForABlackPearl()
		{
			UserKeys.ToTitle();
			GameRun.Do(() =>
			{
				classUnlocks = (int[])PlayerMgr.player[0].stats.classUnlocks.Clone();
				treeUnlocks = (int[])PlayerMgr.player[0].stats.treeUnlocks.Clone();
			});
			// A new Cleric from the creator, in the camp: its class starts on nodes 17, 308 and 48.
			UserKeys.ClearSaves();
			UserKeys.ToMainMenu();
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(28)));
			UserKeys.Type(K.Enter, '\r');
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(18)));
			NewCharacterTests.PickClass(c => c == Bestiary.cosmetics.ClassCatalog.CLASS_CLERIC);
			NewCharacterTests.VentureForth();
			NewCharacterTests.SkipIntro();
			ProjectMage.player.Player p = Camp.Enter();
			// the node right of the start 17 (it names 17 its parent)
			int node = GameRun.Do(() => Chronicler.skilltree.SkillTree.nodes.First(n => n.parent.Contains(17)).ID);
			int type = GameRun.Do(() => Chronicler.skilltree.SkillTree.nodes[node].type);
			int stat = GameRun.Do(() =>
			{
				Assert.Equal(new[] { 17, 308, 48 }, p.stats.classUnlocks);
				p.equipment.invItem.RemoveAll(i => LootHero.loot.LootCatalog.lootDef[i.lootIdx].name == "black_pearl");
				return p.stats.stat[type];
			});
			int tree = GameRun.Do(() => ProjectMage.player.menu.levels.LevelSkillTree.UseSingleNarrowTree() ? 59 : 80);
			// (the key wrapper first, so the mouse one comes off on top of it)
			UserKeys.Hold(K.C, false);
			GameRun.Do(() => { away = new MouseAway { inner = Common.FrameworkImpl.input }; Common.FrameworkImpl.input = away; });
			// The idol (Levup trigger), then its second option, the tree; the cursor to the node
			// by keys, with no pearl: refused.
			SmithTests.UseAt(p, 3600, PlayerMenu.SCREEN_LEVEL_IDOL_MAIN);
			UserKeys.Press(K.Down, K.Space);
			Assert.True(Up(p, tree));
			ProjectMage.player.menu.levels.LevelSkillTree skillTree = GameRun.Do(() => (ProjectMage.player.menu.levels.LevelSkillTree)p.menu.GetLevelByScreen(tree));
			Steer(skillTree, node);
			UserKeys.Press(K.Space);
			Assert.False(Up(p, PlayerMenu.SCREEN_LEVEL_CHOICE) || Up(p, PlayerMenu.SCREEN_LEVEL_MID_CHOICE));
			// Back at the idol with a pearl, the tree again: yes to the unlock.
			UserKeys.Press(K.Escape);
			Assert.True(Up(p, PlayerMenu.SCREEN_LEVEL_IDOL_MAIN));
			GameRun.Do(() => p.AddItem("black_pearl", 1));
			UserKeys.Press(K.Down, K.Space);
			Assert.True(Up(p, tree));
			Steer(skillTree, node);
			Assert.True(UserKeys.PressUntil(K.Space, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHOICE) || UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_MID_CHOICE), 4));
			GameRun.Frames(0.4);
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(1, p.stats.treeUnlocks[node]);
				Assert.Equal(0, p.equipment.GetItemCount("black_pearl"));
				// (node types 0..8 are the stats in their order)
				Assert.Equal(stat + 1, p.stats.stat[type]);
			});
		}
	}
}
