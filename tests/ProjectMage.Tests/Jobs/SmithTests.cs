using System.Linq;
using Common.gamestate;
using LootHero.loot;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The camp's smith (crafting 12/13), upgrade bench (14/15) and enhance chest (21/22), each
	/// reached by walking to its trigger and pressing Use.
	/// </summary>
	[Collection("Game")]
	public class SmithTests : System.IDisposable
	{
		public void Dispose()
		{
			Leave();
		}

		/// <summary>
		/// Back on the title, with the game's warp out of the camp run down, so the next test does
		/// not start a game under a warp still running.
		/// </summary>
		internal static void Leave()
		{
			// no store or tree left open over the next game (a menu screen holds the warp in)
			GameRun.Do(() => PlayerMgr.player[0].menu.CloseAllNonHud(false));
			Camp.Leave();
			GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpOutFrame <= 0 && GameSessionMgr.gameSession.worldWarpFrame <= 0, 15);
		}

		/// <summary>
		/// The character at the camp trigger's x, then Use until the screen is up.
		/// </summary>
		internal static void UseAt(ProjectMage.player.Player p, float x, int screen)
		{
			GameRun.Do(() => p.GetCharacter().loc.X = x);
			GameRun.Frames(0.3);
			Assert.True(UserKeys.PressUntil(K.C, () => UserKeys.Screen(screen)), "screen " + screen + " did not open; up: " + Camp.Screens(p));
			GameRun.Frames(0.5);
		}

		internal static void Remove(ProjectMage.player.Player p, params string[] names)
		{
			p.equipment.invItem.RemoveAll(i => i.lootIdx > -1 && names.Contains(LootCatalog.lootDef[i.lootIdx].name));
		}

		internal static bool Up(int screen)
		{
			return GameRun.Do(() => UserKeys.Screen(screen));
		}

		internal static bool Logged(string telemetry, string field)
		{
			return GameRun.Do(() =>
			{
				Telemetry.Instance.OnExiting();
				return GameLog.GetAllLogsDump().Any(l => l.Contains("Telemetry " + telemetry) && l.Contains(field));
			});
		}

		[Fact]
		public void CraftingTakesTheIronAndGivesTheSwordOnlyWithEnoughIron()
		{
			ProjectMage.player.Player p = Camp.Enter();
			int sword = GameRun.Do(() => LootCatalog.GetLootIdx("iron_sword"));
			GameRun.Do(() =>
			{
				Remove(p, "iron", "iron_sword");
				p.AddItem("iron", 1);
			});
			UseAt(p, 4100, PlayerMenu.SCREEN_LEVEL_CRAFTING);
			// Only the sword takes iron: it is the grid's first cell, under the cursor.
			Assert.Equal(sword, GameRun.Do(() => ((LevelCrafting)p.menu.GetLevelByScreen(12)).lootItem[0]));
			// One iron of two: no confirm.
			UserKeys.Press(K.Space);
			Assert.False(Up(13));
			GameRun.Do(() => p.AddItem("iron", 1));
			UserKeys.Press(K.Space);
			Assert.True(Up(13));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(0, p.equipment.GetItemCount("iron"));
				Assert.Equal(1, p.equipment.GetItemCount(sword));
			});
			Assert.True(Logged("game_craft_item", "\"item\":" + sword));
		}

		[Fact]
		public void UpgradeAddsAPotionTierForTheHerbOnlyWhenTheHerbIsThere()
		{
			ProjectMage.player.Player p = Camp.Enter();
			int potion = GameRun.Do(() =>
			{
				Remove(p, "valley_herb", "focus_potion");
				p.AddItem("focus_potion", 1);
				return p.equipment.GetItemIdx("focus_potion");
			});
			UseAt(p, 5100, PlayerMenu.SCREEN_LEVEL_UPGRADES);
			// The only expandable potion is the first cell; no herb: refused.
			UserKeys.Press(K.Space);
			Assert.False(Up(PlayerMenu.SCREEN_LEVEL_UPGRADE_CONFIRM));
			GameRun.Do(() => p.AddItem("valley_herb", 1));
			UserKeys.Press(K.Space);
			Assert.True(Up(PlayerMenu.SCREEN_LEVEL_UPGRADE_CONFIRM));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(1, p.equipment.invItem[potion].upgrade);
				Assert.Equal(0, p.equipment.GetItemCount("valley_herb"));
			});
			Assert.True(Logged("game_upgrade_item", "\"upgrade\":1"));
		}

		[Fact]
		public void EnhanceRaisesTheSwordForItsGearOnlyWhenTheGearIsThere()
		{
			ProjectMage.player.Player p = Camp.Enter();
			string gear = null;
			int sword = GameRun.Do(() =>
			{
				Remove(p, "iron_sword");
				p.AddItem(LootCatalog.GetLootIdx("iron_sword"), 1, 0);
				int idx = p.equipment.invItem.FindIndex(i => LootCatalog.lootDef[i.lootIdx].name == "iron_sword");
				gear = LevelEnhance.GetLootStr(LootCatalog.GetLoot("iron_sword"), 0);
				Remove(p, gear);
				return idx;
			});
			UseAt(p, 5600, PlayerMenu.SCREEN_ENHANCE);
			// The weapons tab, then the cursor on the sword's cell, as the arrows would put it.
			UserKeys.Press(K.X, K.X, K.X, K.X);
			GameRun.Do(() =>
			{
				LevelEnhance enhance = (LevelEnhance)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_ENHANCE);
				Assert.Equal(LevelEnhance.CATEGORY_WEAPONS, enhance.selCategory);
				int cell = enhance.invItem.IndexOf(sword);
				int columns = enhance.screen.uiComponent[enhance.itemListComponentIdx].GetIntData(2);
				enhance.selX = enhance.lastItemSelX = cell % columns;
				enhance.selY = enhance.lastItemSelY = cell / columns;
			});
			UserKeys.Press(K.Space);
			Assert.False(Up(22));
			GameRun.Do(() => p.AddItem(gear, LevelEnhance.GetMatCount(0) + 1));
			UserKeys.Press(K.Space);
			Assert.True(Up(22));
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(1, p.equipment.invItem[sword].upgrade);
				Assert.Equal(1, p.equipment.GetItemCount(gear));
			});
			Assert.True(Logged("game_enhance_item", "\"upgrade\":1"));
		}
	}
}
