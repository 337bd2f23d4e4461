using System.Linq;
using LootHero.loot;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The camp's chest: the stockpile (50) between the carried items and the stock.
	/// </summary>
	[Collection("Game")]
	public class StockpileTests : System.IDisposable
	{
		KeptPlayer kept;

		public void Dispose()
		{
			kept?.Give();
			Camp.Leave();
		}

		static int Count(ProjectMage.player.Player p, string name, bool stock)
		{
			return p.equipment.invItem.Where(i => i.stockPiled == stock && LootCatalog.lootDef[i.lootIdx].name == name).Sum(i => i.count);
		}

		/// <summary>
		/// The cursor on the item's cell of the given list, as the arrows would put it.
		/// </summary>
		static void Select(ProjectMage.player.Player p, string name, bool stock)
		{
			GameRun.Do(() =>
			{
				LevelStockpile pile = (LevelStockpile)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_STOCKPILE);
				// the item's tab, as the category keys would pick it
				pile.selCategory = name == "iron" ? LevelStockpile.CATEGORY_MATERIAL : LevelStockpile.CATEGORY_CONSUMABLES;
				pile.CreateList();
				int component = pile.GetComponentIdx(stock ? "Stock List" : "Inv List");
				System.Collections.Generic.List<int> list = stock ? pile.stockItem : pile.invItem;
				int cell = list.FindIndex(i => LootCatalog.lootDef[p.equipment.invItem[i].lootIdx].name == name && p.equipment.invItem[i].count > 0);
				int columns = pile.screen.uiComponent[component].GetIntData(2);
				pile.selComponent = pile.selComponentIdx.IndexOf(component);
				pile.selX = cell % columns;
				pile.selY = cell / columns;
			});
		}

		[Fact]
		public void IronGoesIntoTheStockpileAndBackButThePotionsStayCarried()
		{
			ProjectMage.player.Player p = Camp.Enter();
			kept = KeptPlayer.Take(p);
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "iron");
				p.AddItem("iron", 3);
				// What the chest's trigger does on the use key.
				LevelStockpile pile = (LevelStockpile)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_STOCKPILE);
				pile.CreateList();
				pile.Activate();
			});
			GameRun.Frames(0.5);
			int potions = GameRun.Do(() => Count(p, "health_potion", false));
			// The refilled potions are not stockpiled.
			Select(p, "health_potion", false);
			UserKeys.Press(K.Space);
			Assert.Equal(potions, GameRun.Do(() => Count(p, "health_potion", false)));
			Select(p, "iron", false);
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(2, Count(p, "iron", false));
				Assert.Equal(1, Count(p, "iron", true));
			});
			Select(p, "iron", true);
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(3, Count(p, "iron", false));
				Assert.Equal(0, Count(p, "iron", true));
			});
		}
	}
}
