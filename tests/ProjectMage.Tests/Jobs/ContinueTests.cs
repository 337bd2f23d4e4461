using System.IO;
using System.Linq;
using Common;
using Common.gamestate;
using ProjectMage.gamestate;
using ProjectMage.player.menu;
using ProjectMage.storage;
using Xunit;
using static ProjectMage.Tests.Jobs.UserKeys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Continue, delete and the full save list from the main menu, on characters the game's own
	/// save job wrote.
	/// </summary>
	[Collection("Game")]
	public class ContinueTests : System.IDisposable
	{
		public void Dispose()
		{
			Camp.Leave();
		}

		/// <summary>
		/// Writes the player, renamed and levelled, past the intro, into the slot, as a save does.
		/// </summary>
		static void SaveAs(int slot, string name, int level)
		{
			GameRun.Do(() =>
			{
				P0.name = name;
				P0.stats.level = level;
				P0.flags.SetFlag("$1ntr0", false);
				P0.flags.SetFlag("mdc_give_hp", false);
				P0.playerSaveList.activeDataIdx = slot;
				StorageJobMgr.SaveOneLocal(P0);
			});
			GameRun.WaitFor(() => !StorageJobMgr.busy && StorageJobMgr.saving == false, 10);
			UserKeys.Frames(10);
		}

		static int CampReads()
		{
			return GameLog.GetAllLogsDump().Count(line => line.Contains("ReadMap Map/data/camp.zax"));
		}

		[Fact]
		public void ContinueLoadsTheLastPlayedCharacterAndDeleteRemovesOne()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			int cls = GameRun.Do(() => P0.cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]);
			int kit = GameRun.Do(() => P0.equipment.invItem.Count);
			SaveAs(0, "Bran", 7);
			SaveAs(1, "Cara", 3);
			GameRun.Do(() => StorageJobMgr.SaveLastChar(P0.inputProfile.gamepadIdx, 1));
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);

			// Continue: the list starts on the last character played; the one above is loaded.
			ToMainMenu();
			LevelBase mainMenu = GameRun.Do(() => P0.menu.GetLevelByScreen(25));
			LevelBase list = GameRun.Do(() => P0.menu.GetLevelByScreen(24));
			Assert.True(PressUntil(Keys.Down, () => mainMenu.selY == 1));
			Assert.True(PressUntil(Keys.Space, () => Screen(24)));
			Assert.Equal(1, GameRun.Do(() => list.selComponent));
			Assert.Equal("Cara", GameRun.Do(() => P0.playerSaveList.playerSave[1].name));
			Assert.True(PressUntil(Keys.Up, () => list.selComponent == 0));
			Assert.True(PressUntil(Keys.Space, () => Screen(26)));
			GameRun.Do(() => { P0.name = ""; P0.stats.level = 1; });
			int campReads = CampReads();
			Assert.True(PressUntil(Keys.Space, () => !Screen(26)));
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_PLAYING && CampReads() > campReads && !StorageJobMgr.busy, 30));
			Assert.False(GameRun.Do(() => IntroManager.active));
			Assert.Equal("Bran", GameRun.Do(() => P0.name));
			Assert.Equal(7, GameRun.Do(() => P0.stats.level));
			Assert.Equal(cls, GameRun.Do(() => P0.cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]));
			Assert.True(GameRun.Do(() => P0.equipment.invItem.Count) >= kit);
			GameRun.Do(() => StorageJobMgr.ReadLastChar(P0.inputProfile.gamepadIdx));
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy && P0.playerSaveList.lastDataIdx == 0, 10));

			// Delete (the Y option) on Cara, confirmed: gone from the list and, read again, from
			// the disk.
			ToMainMenu();
			Assert.True(PressUntil(Keys.Down, () => mainMenu.selY == 1));
			Assert.True(PressUntil(Keys.Space, () => Screen(24)));
			Assert.True(PressUntil(Keys.Down, () => list.selComponent == 1));
			Assert.True(PressUntil(Keys.Tab, () => Screen(26)));
			Assert.True(PressUntil(Keys.Space, () => !Screen(26)));
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy, 10));
			Assert.False(GameRun.Do(() => P0.playerSaveList.playerSave[1].exists));
			Assert.Equal(new byte[4], File.ReadAllBytes(Path.Combine(StorageJob.GetSaveDir(), "char1.slv")));
			ToMainMenu();
			Assert.True(GameRun.Do(() => P0.playerSaveList.playerSave[0].exists && !P0.playerSaveList.playerSave[1].exists));
		}

		[Fact]
		public void ASaveWhoseDigestDoesNotMatchIsReadFromItsBackup()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			SaveAs(0, "Dara", 2);
			SaveAs(0, "Dara", 5);
			string fn = Path.Combine(StorageJob.GetSaveDir(), "char0.slv");
			Assert.True(File.Exists(fn + "b"));

			// The last byte of the digest that ends the save.
			byte[] bytes = File.ReadAllBytes(fn);
			bytes[bytes.Length - 1] ^= 0xff;
			File.WriteAllBytes(fn, bytes);

			// The title's Accept reads the list: the slot holds the backup, the earlier save.
			int from = Camp.LogCount();
			ToMainMenu();
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy && P0.playerSaveList.readComplete && GameLog.GetAllLogsDump().Skip(from).Any(line => line.Contains("Save digest mismatch")), 10));
			Assert.Equal("Dara", GameRun.Do(() => P0.playerSaveList.playerSave[0].name));
			Assert.Equal(2, GameRun.Do(() => P0.playerSaveList.playerSave[0].stats.level));
		}

		[Fact]
		public void WithAllSixSlotsTakenNewGameShowsTheNoFreeSlotNotice()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			for (int i = 0; i < 6; i++)
			{
				SaveAs(i, "Slot", 1);
			}
			ToMainMenu();
			Assert.True(PressUntil(Keys.Space, () => Screen(52)));
			Assert.False(GameRun.Do(() => Screen(28)));
		}
	}
}
