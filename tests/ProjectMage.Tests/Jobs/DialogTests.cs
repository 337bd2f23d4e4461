using System.Linq;
using Bestiary.monsters;
using Common.gamestate;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Talking with the camp's NPCs (screens 7 and 6) and trading with the merchant (32, 33, 63).
	/// </summary>
	[Collection("Game")]
	public class DialogTests : System.IDisposable
	{
		KeptPlayer kept;

		public void Dispose()
		{
			kept?.Give();
			Camp.Leave();
		}

		/// <summary>
		/// A character in the camp as area 0: Camp.Enter's debug start reads the camp's map but
		/// leaves the session's area at the menu's (100) after a return to the title, so the game's
		/// own way home (as a hunt's return does) brings it into area 0.
		/// </summary>
		internal static ProjectMage.player.Player InCamp()
		{
			ProjectMage.player.Player p = Camp.Enter();
			if (GameRun.Do(() => ProjectMage.gamestate.GameSessionMgr.gameSession.currentArea != 0))
			{
				GameRun.Do(() => ProjectMage.gamestate.GameSessionMgr.gameSession.StartHomeTransition());
				Assert.True(GameRun.WaitFor(() => ProjectMage.gamestate.GameSessionMgr.gameSession.currentArea == 0 && ProjectMage.gamestate.GameSessionMgr.gameSession.worldWarpFrame <= 0 && p.GetCharacter().exists, 30), "not home");
			}
			GameRun.Do(() => { p.menu.CloseAllNonHud(false); p.dialog.active = false; });
			GameRun.Frames(0.5);
			return p;
		}

		static Character Npc(string name)
		{
			return GameRun.Do(() => CharMgr.character.First(ch => ch.exists && ch.monsterIdx > -1 && MonsterCatalog.monsterDef[ch.monsterIdx].name == name));
		}

		/// <summary>
		/// What the use key does beside the NPC, once the talk screen takes keys.
		/// </summary>
		static void Talk(ProjectMage.player.Player p, Character npc)
		{
			GameRun.Do(() => p.dialog.Activate(npc));
			GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG).CanInput() || p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).CanInput(), 3);
		}

		/// <summary>
		/// Accept until the talk reaches its options or ends.
		/// </summary>
		static void TalkThrough(ProjectMage.player.Player p)
		{
			for (int i = 0; i < 8 && GameRun.Do(() => p.dialog.active && p.dialog.nodeState == PlayerDialog.NODE_STATE_TALKING); i++)
			{
				UserKeys.Press(K.Space);
			}
		}

		static int Count(ProjectMage.player.Player p, string item)
		{
			return GameRun.Do(() => p.equipment.invItem.Where(i => !i.stockPiled && LootCatalog.lootDef[i.lootIdx].name == item).Sum(i => i.count));
		}

		[Fact]
		public void TheElderSetsAFlagThenAsksForAPearlOnlyTakenWhenHeld()
		{
			ProjectMage.player.Player p = InCamp();
			kept = KeptPlayer.Take(p);
			Character elder = Npc("elder");
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "black_pearl" || LootCatalog.lootDef[i.lootIdx].name == "iron");
				p.flags.flags.RemoveAll(f => f == "elder_met" || f == "elder_pearl");
			});
			// Three lines, then the flag is set and the talk ends.
			Talk(p, elder);
			Assert.True(3 == GameRun.Do(() => DialogMgrNode(p).text[ProjectMage.Game1.language].text.Length), GameRun.Do(() => DialogMgrNode(p).name + " area " + ProjectMage.gamestate.GameSessionMgr.gameSession.currentArea + " flags " + string.Join(",", p.flags.flags) + " main " + ProjectMage.gamestate.GameSessionMgr.gameSession.mainPlayerIdx + " p " + p.ID));
			TalkThrough(p);
			GameRun.WaitFor(() => !p.dialog.active, 2);
			GameRun.Do(() =>
			{
				Assert.False(p.dialog.active);
				Assert.True(p.flags.HasFlag("elder_met"));
			});
			// Again: the precheck on the flag leads to the offer; without a pearl it is refused.
			Talk(p, elder);
			TalkThrough(p);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).CanInput(), 3), Camp.Screens(p));
			UserKeys.Press(K.Space);
			Assert.True(GameRun.Do(() => p.dialog.active && p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).IsActive()));
			// With a pearl the offer takes it and the elder gives iron.
			GameRun.Do(() => p.AddItem("black_pearl", 1));
			UserKeys.Press(K.Space);
			TalkThrough(p);
			GameRun.WaitFor(() => !p.dialog.active, 2);
			Assert.Equal(0, Count(p, "black_pearl"));
			Assert.Equal(3, Count(p, "iron"));
			Assert.True(GameRun.Do(() => p.flags.HasFlag("elder_pearl")));
		}

		/// <summary>
		/// The elder's idle can be used (the ending's side choice needs it), so behind its back the
		/// use key reaches it outside a boss fight: the game answers with the idle's "_a" animation,
		/// which its def must hold, and back in its idle it talks from the front again.
		/// </summary>
		[Fact]
		public void TheElderUsedFromBehindAnswersWithItsOwnAnimationThenTalksAgain()
		{
			ProjectMage.player.Player p = InCamp();
			kept = KeptPlayer.Take(p);
			Character elder = Npc("elder");
			Character hero = GameRun.Do(() => p.GetCharacter());
			float back = GameRun.Do(() => (elder.face == Character.FACE_RIGHT ? -0.75f : 0.75f) * (100 + MonsterCatalog.monsterDef[elder.monsterIdx].boxWidth / 2));
			GameRun.Do(() => { hero.loc = elder.loc + new Common.Vector2(back, 0); hero.face = elder.face; });
			Assert.True(UserKeys.PressUntil(K.C, () => elder.anim.animName == "idle_a", 3), GameRun.Do(() => "elder " + elder.anim.animName + " hero " + hero.loc.X + " elder " + elder.loc.X));
			Assert.True(GameRun.WaitFor(() => elder.anim.animName == "idle" && hero.grabAnchor == -1, 3), GameRun.Do(() => elder.anim.animName));
			// In front of it, facing it.
			GameRun.Do(() => { hero.loc = elder.loc - new Common.Vector2(back, 0); hero.face = 1 - elder.face; });
			Assert.True(UserKeys.PressUntil(K.C, () => p.dialog.active && UserKeys.Screen(PlayerMenu.SCREEN_DIALOG), 3), Camp.Screens(p));
			TalkThrough(p);
		}

		[Fact]
		public void TheMedicWithoutHerFlagTellsOfTheFallAndGivesAPotion()
		{
			ProjectMage.player.Player p = InCamp();
			kept = KeptPlayer.Take(p);
			Character medic = Npc("medic");
			GameRun.Do(() =>
			{
				p.flags.flags.RemoveAll(f => f == "mdc_give_hp");
				p.equipment.invItem.First(i => !i.stockPiled && LootCatalog.lootDef[i.lootIdx].name == "health_potion").count = 3;
			});
			// The camp talk's precheck (no mdc_give_hp) leads to the three lines of the fall.
			Talk(p, medic);
			Assert.Equal("hurttalk", GameRun.Do(() => DialogMgrNode(p).name));
			TalkThrough(p);
			GameRun.WaitFor(() => !p.dialog.active, 2);
			Assert.True(GameRun.Do(() => p.flags.HasFlag("mdc_give_hp")));
			Assert.Equal(4, Count(p, "health_potion"));
		}

		/// <summary>
		/// The cursor on the item's cell of the merchant's list (bought or carried), in the
		/// materials tab, as the category and arrow keys would put it.
		/// </summary>
		static void Select(ProjectMage.player.Player p, string name)
		{
			GameRun.Do(() =>
			{
				LevelBuySell shop = (LevelBuySell)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BUY_SELL);
				shop.selCategory = LevelBuySell.CATEGORY_MATERIAL;
				shop.CreateList();
				System.Collections.Generic.List<int> cells = shop.lootItem ?? shop.invItem.Select(i => p.equipment.invItem[i].lootIdx).ToList();
				int cell = cells.IndexOf(LootCatalog.GetLootIdx(name));
				int columns = shop.screen.uiComponent[shop.itemListComponentIdx].GetIntData(2);
				shop.selComponent = shop.selComponentIdx.IndexOf(shop.itemListComponentIdx);
				shop.selX = cell % columns;
				shop.selY = cell / columns;
				shop.UpdateSelected();
			});
		}

		/// <summary>
		/// Talk to the merchant and take the first of its options (Buy), up to its goods.
		/// </summary>
		static void OpenGoods(ProjectMage.player.Player p, Character merchant)
		{
			Talk(p, merchant);
			TalkThrough(p);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).CanInput(), 3), Camp.Screens(p));
			UserKeys.Press(K.Space);
			TalkThrough(p);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BUY_SELL).CanInput(), 3), Camp.Screens(p));
		}

		[Fact]
		public void TheMerchantSellsIronForSilverRefusesItWhenTooPoorAndBuysItBack()
		{
			ProjectMage.player.Player p = InCamp();
			kept = KeptPlayer.Take(p);
			Character merchant = Npc("merchant");
			int iron = GameRun.Do(() => LootCatalog.GetLootIdx("iron"));
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "iron");
				p.stats.silver = 30;
			});
			int log = Camp.LogCount();
			// Buy: the goods; iron (20) with its count and the confirm.
			OpenGoods(p, merchant);
			Select(p, "iron");
			UserKeys.Press(K.Space, K.Space, K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(10, p.stats.silver);
				Assert.Equal(1, p.equipment.GetItemCount("iron"));
			});
			// The telemetry waits for its next flush (as at the game's exit).
			GameRun.Do(() => ProjectMage.Telemetry.Instance.OnExiting());
			Assert.Contains(Camp.LogSince(log), line => line.Contains("game_buy_item") && line.Contains("\"item\":" + iron));
			// Ten silver is too little: nothing opens, nothing changes.
			Select(p, "iron");
			UserKeys.Press(K.Space);
			GameRun.Do(() =>
			{
				Assert.False(p.menu.GetLevelByScreen(63).IsActive() || p.menu.GetLevelByScreen(33).IsActive());
				Assert.Equal(10, p.stats.silver);
			});
			// Back to the merchant's menu; Sell: the iron for its sell value (8).
			UserKeys.Press(K.Escape);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_DIALOG_OPTIONS).CanInput(), 3), Camp.Screens(p));
			UserKeys.Press(K.Down, K.Space);
			TalkThrough(p);
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_BUY_SELL).CanInput(), 3), Camp.Screens(p));
			Select(p, "iron");
			UserKeys.Press(K.Space, K.Space, K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(18, p.stats.silver);
				Assert.Equal(0, p.equipment.GetItemCount("iron"));
			});
			GameRun.Do(() => ProjectMage.Telemetry.Instance.OnExiting());
			Assert.Contains(Camp.LogSince(log), line => line.Contains("game_sell_item") && line.Contains("\"item\":"));
		}

		/// <summary>
		/// Once the elder has been met the merchant sells black pearls, and Right on the count
		/// picker takes two for twice the price (the picker divides the silver by the price).
		/// </summary>
		[Fact]
		public void AfterTheElderTheMerchantSellsPearlsByTheCount()
		{
			ProjectMage.player.Player p = InCamp();
			kept = KeptPlayer.Take(p);
			int price = GameRun.Do(() => (int)LootCatalog.lootDef[LootCatalog.GetLootIdx("black_pearl")].cost);
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "black_pearl");
				p.flags.SetFlag("elder_met", true, false);
				p.stats.silver = 2 * price;
			});
			OpenGoods(p, Npc("merchant"));
			Select(p, "black_pearl");
			UserKeys.Press(K.Space, K.Right, K.Space, K.Space);
			GameRun.Do(() =>
			{
				Assert.Equal(0, p.stats.silver);
				Assert.Equal(2, p.equipment.GetItemCount("black_pearl"));
			});
		}

		static Chronicler.dialog.DialogNode DialogMgrNode(ProjectMage.player.Player p)
		{
			return Chronicler.dialog.DialogMgr.npcDialog[CharMgr.character[p.dialog.otherIdx].npcIdx].nodes[p.dialog.nodeIdx];
		}
	}
}
