using System;
using System.IO;
using System.Linq;
using Bestiary.monsters;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using ProjectMage.storage;
using Xunit;
using K = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The camp's checkpoints: travel (78) from one to the other, and the replenish (51) the held
	/// use key starts.
	/// </summary>
	[Collection("Game")]
	public class CheckpointTravelTests : IDisposable
	{
		// The debug start's character has no save slot; the travel test lends it the last slot
		// and gives the slot's file back afterwards.
		const int SLOT = 5;
		byte[] slotFile;
		bool slotLent;

		static string SlotPath { get { return Path.Combine(StorageJob.GetSaveDir(), "char" + SLOT + ".slv"); } }

		KeptPlayer kept;

		public void Dispose()
		{
			kept?.Give();
			UserKeys.Hold(K.C, false);
			if (slotLent)
			{
				GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
				GameRun.Do(() => ProjectMage.player.PlayerMgr.GetMainPlayer().playerSaveList.activeDataIdx = -1);
				if (slotFile != null) File.WriteAllBytes(SlotPath, slotFile); else File.Delete(SlotPath);
			}
			Camp.Leave();
		}

		/// <summary>
		/// The character set down just west of x, standing, as if it had walked there.
		/// </summary>
		static void StandAt(ProjectMage.player.Player p, float x)
		{
			GameRun.Do(() =>
			{
				Character c = p.GetCharacter();
				c.loc = new Vector2(x - 100, c.loc.Y);
				c.face = 1;
				p.camMgr.scroll = c.loc;
			});
			GameRun.Frames(0.5);
		}

		static Character Checkpoint(string flag)
		{
			return GameRun.Do(() => CharMgr.character.First(ch => ch.exists && ch.monsterIdx > -1 && MonsterCatalog.monsterDef[ch.monsterIdx].name == "checkpoint" && ch.flag == flag));
		}

		[Fact]
		public void TravelGoesToTheOtherCheckpointOnceVisitedAndSaves()
		{
			ProjectMage.player.Player p = DialogTests.InCamp();
			kept = KeptPlayer.Take(p);
			GameRun.Do(() => p.flags.flags.RemoveAll(f => f == "cp_camp_east"));
			Character home = Checkpoint("cp_camp");
			Character east = Checkpoint("cp_camp_east");

			// Not yet visited: travel is refused with a notice.
			StandAt(p, home.loc.X);
			Assert.True(UserKeys.PressUntil(K.C, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT)), Camp.Screens(p));
			GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT).CanInput(), 3);
			UserKeys.Press(K.Down, K.Space);
			Assert.True(GameRun.Do(() => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_MODAL_NOTIFICATION) && !UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_TRAVEL)), Camp.Screens(p));
			GameRun.Do(() => p.menu.CloseAllNonHud(false));

			// The east checkpoint, used once, is known.
			StandAt(p, east.loc.X);
			Assert.True(UserKeys.PressUntil(K.C, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT)), Camp.Screens(p));
			GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT).CanInput(), 3);
			Assert.True(GameRun.Do(() => p.flags.HasFlag("cp_camp_east")));
			UserKeys.PressUntil(K.Escape, () => !UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT));

			// From the camp's checkpoint: travel lists the east one; choosing it warps there and saves.
			StandAt(p, home.loc.X);
			Assert.True(UserKeys.PressUntil(K.C, () => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT)), Camp.Screens(p));
			GameRun.WaitFor(() => p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT).CanInput(), 3);
			UserKeys.Press(K.Down, K.Space);
			Assert.True(GameRun.Do(() => UserKeys.Screen(PlayerMenu.SCREEN_LEVEL_TRAVEL)), Camp.Screens(p));
			Assert.Equal(new[] { east.ID }, GameRun.Do(() => ((LevelTravel)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_TRAVEL)).chkCharsAndRegions.Keys.ToArray()));
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
			slotFile = File.Exists(SlotPath) ? File.ReadAllBytes(SlotPath) : null;
			slotLent = true;
			GameRun.Do(() => p.playerSaveList.activeDataIdx = SLOT);
			DateTime before = DateTime.Now;
			UserKeys.Press(K.Space);
			System.Text.StringBuilder trace = new System.Text.StringBuilder();
			int n = 0;
			Assert.True(GameRun.WaitFor(() => { if (n++ % 10 == 0) trace.Append(p.GetCharacter().loc.X + "/" + GameSessionMgr.gameSession.worldWarpFrame + "/" + GameSessionMgr.gameSession.worldWarpArea + "/" + p.GetCharacter().anim.animName + " "); return Math.Abs(p.GetCharacter().loc.X - east.loc.X) < 1000 && GameSessionMgr.gameSession.worldWarpFrame <= 0; }, 10), "at " + east.loc.X + " " + trace);
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
			Assert.True(File.GetLastWriteTime(SlotPath) >= before.AddSeconds(-1), "not saved");
		}

		[Fact]
		public void HoldingUseReplenishesAPotionFromAHerbOrShowsTheMissingHerb()
		{
			ProjectMage.player.Player p = DialogTests.InCamp();
			kept = KeptPlayer.Take(p);
			// Away from the camp's stations and people; one potion short of its five.
			float free = GameRun.Do(() => Enumerable.Range(10, 90).Select(i => i * 100f).First(x =>
				GameSessionMgr.gameSession.mapMgr.triggers.GetTriggerIntersect(new Vector2(x - 100, p.GetCharacter().loc.Y)) < 0 &&
				CharMgr.character.All(ch => !ch.exists || ch.ID == p.charIdx || Math.Abs(ch.loc.X - (x - 100)) > 500)));
			StandAt(p, free);
			GameRun.Do(() =>
			{
				p.equipment.invItem.RemoveAll(i => LootCatalog.lootDef[i.lootIdx].name == "valley_herb");
				p.equipment.invItem.First(i => !i.stockPiled && LootCatalog.lootDef[i.lootIdx].name == "health_potion").count = 4;
			});
			// (on the game's thread)
			Func<int> potions = () => p.equipment.invItem.Where(i => !i.stockPiled && LootCatalog.lootDef[i.lootIdx].name == "health_potion").Sum(i => i.count);
			LevelReplenish level = GameRun.Do(() => (LevelReplenish)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_REPLENISH));

			// No herb: the missing herb is shown, nothing changes.
			UserKeys.Hold(K.C, true);
			Assert.True(GameRun.WaitFor(() => level.IsActive(), 3), GameRun.Do(() => p.GetCharacter().anim.animName + " " + p.GetCharacter().keys.resupplyFrame + " " + p.GetCharacter().keys.keyHoldB + " " + p.GetCharacter().state + " dlg " + p.dialog.active + " modal " + p.menu.IsModalActive() + " x " + p.GetCharacter().loc.X) + " " + Camp.Screens(p));
			UserKeys.Hold(K.C, false);
			Assert.Equal(LevelReplenish.MODE_NO_MATS, GameRun.Do(() => level.mode));
			Assert.Equal(4, GameRun.Do(potions));
			GameRun.WaitFor(() => !level.IsActive(), 4);

			// With a herb: the resupply plays through and the herb becomes the fifth potion.
			GameRun.Do(() => p.AddItem("valley_herb", 2));
			UserKeys.Hold(K.C, true);
			Assert.True(GameRun.WaitFor(() => level.IsActive() && level.mode == LevelReplenish.MODE_RESUPPLY, 3));
			Assert.True(GameRun.WaitFor(() => potions() > 4, 5));
			UserKeys.Hold(K.C, false);
			GameRun.Frames(0.5);
			// The potion is full again and a herb was taken for it.
			GameRun.Do(() =>
			{
				Assert.Equal(5, potions());
				Assert.True(p.equipment.GetItemCount("valley_herb") < 2);
			});
		}
	}
}
