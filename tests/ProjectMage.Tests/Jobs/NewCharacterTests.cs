using System.IO;
using System.Linq;
using Bestiary.cosmetics;
using Common;
using Common.gamestate;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.storage;
using Xunit;
using static ProjectMage.Tests.Jobs.UserKeys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// Title -> main menu -> New Game -> name -> character creator -> venture forth -> intro ->
	/// camp, on keys as a user gives them.
	/// </summary>
	[Collection("Game")]
	public class NewCharacterTests : System.IDisposable
	{
		/// <summary>
		/// The shared game is left on the title, the held Use key let go.
		/// </summary>
		public void Dispose()
		{
			Hold(Keys.C, false);
			Camp.Leave();
		}

		static int[] Kit(int heroClass)
		{
			return ClassCatalog.cosmeticClass[heroClass].lootIdx.Where(i => i > -1).ToArray();
		}

		static bool Carries(int[] kit)
		{
			return kit.All(l => P0.equipment.invItem.Any(it => it.lootIdx == l));
		}

		[Fact]
		public void NewCharacterIsSavedPlaysTheIntroAndWakesInTheCamp()
		{
			Assert.NotNull(GameRun.Game);
			ToTitle();
			ClearSaves();
			ToMainMenu();

			// New Game: the name screen refuses an empty name.
			Assert.True(PressUntil(Keys.Space, () => Screen(28)));
			for (int i = 0; i < 20; i++) Type(Keys.Back, '\b');
			Type(Keys.Enter, '\r');
			PressUntil(Keys.Space, () => !Screen(28), 2);
			Assert.True(GameRun.Do(() => Screen(28)));
			Assert.True(PressUntil(Keys.Up, () => true, 1));
			Type("Ayla");
			Type(Keys.Enter, '\r');
			Assert.True(PressUntil(Keys.Space, () => Screen(18)));
			Assert.Equal("Ayla", GameRun.Do(() => P0.name));

			// The creator: the random class's kit is carried; the next class in the class list
			// swaps it for its own.
			int cls = GameRun.Do(() => P0.cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]);
			Assert.True(GameRun.Do(() => Carries(Kit(cls))));
			PickClass(c => c != cls);
			int next = (cls + 1) % GameRun.Do(() => ClassCatalog.cosmeticClass.Count);
			Assert.Equal(next, GameRun.Do(() => P0.cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]));
			Assert.True(GameRun.Do(() => Carries(Kit(next))));

			// "Venture forth": the save and the last character are written, the telemetry event
			// logged, and the intro starts on its gallop.
			VentureForth();
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy && File.Exists(Path.Combine(StorageJob.GetSaveDir(), "char0.slv")), 10));
			Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("Telemetry game_create_character"));
			Assert.Equal(IntroManager.PHASE_GALLOP, GameRun.Do(() => IntroManager.phase));

			// The saved character reads back into the list.
			GameRun.Do(() => StorageJobMgr.ReadCharSave(P0));
			Assert.True(GameRun.WaitFor(() => P0.playerSaveList.readComplete, 10));
			Assert.True(GameRun.Do(() => P0.playerSaveList.playerSave[0].exists));
			Assert.Equal("Ayla", GameRun.Do(() => P0.playerSaveList.playerSave[0].name));
			Assert.Equal(next, GameRun.Do(() => P0.playerSaveList.playerSave[0].cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]));

			// The gallop rides west; holding Use for 3 s skips to the camp, where the medic talks.
			float startX = GameRun.Do(() => GameSessionMgr.gameSession.mapMgr.playerSpawn[0].X);
			Assert.True(GameRun.WaitFor(() => P0.GetCharacter().loc.X < startX - 100, 10));
			SkipIntro();
			Assert.Contains(GameLog.GetAllLogsDump(), line => line.Contains("ReadMap Map/data/camp.zax"));
			Assert.True(GameRun.Do(() => Screen(0) && P0.flags.HasFlag("$1ntr0")));
		}

		[Fact]
		public void TheDuelistPickedInTheCreatorIsTheDuelist()
		{
			ToTitle();
			ClearSaves();
			ToMainMenu();
			Assert.True(PressUntil(Keys.Space, () => Screen(28)));
			Type(Keys.Enter, '\r');
			Assert.True(PressUntil(Keys.Space, () => Screen(18)));
			PickClass(c => c == ClassCatalog.CLASS_DUELIST);
			Assert.Equal(GameRun.Do(() => Chronicler.dialog.DialogMgr.GetLocStr(Chronicler.dialog.LocStrings.STR_CLASS_DUELIST).ToString()),
				GameRun.Do(() => P0.menu.GetLevelByScreen(18).blockText[0][12].ToString()));
		}

		/// <summary>
		/// In the creator: the class drop-down (the first list's second row), down until the class
		/// is one the caller wants, then up to "Venture forth".
		/// </summary>
		internal static void PickClass(System.Func<int, bool> wanted)
		{
			LevelBase creator = GameRun.Do(() => P0.menu.GetLevelByScreen(18));
			Assert.True(PressUntil(Keys.Down, () => creator.selComponent == 0 && creator.selY == 0));
			Assert.True(PressUntil(Keys.Down, () => creator.selY == 1));
			Assert.True(PressUntil(Keys.Space, () => creator.selDropDown > -1));
			Assert.True(PressUntil(Keys.Down, () => wanted(P0.cosmetic[(int)ProjectMage.player.Player.Cosmetic.HeroClass]), ClassCatalog.TOTAL_CLASSES));
			Assert.True(PressUntil(Keys.Space, () => creator.selDropDown == -1));
			Assert.True(PressUntil(Keys.Up, () => creator.selY == 0));
			Assert.True(PressUntil(Keys.Up, () => creator.selComponent == 1));
		}

		internal static void VentureForth()
		{
			Assert.True(PressUntil(Keys.Space, () => Screen(26)));
			Assert.True(PressUntil(Keys.Space, () => !Screen(26)));
			Assert.True(GameRun.WaitFor(() => IntroManager.active && GameState.state == GameState.STATE_PLAYING, 30));
		}

		/// <summary>
		/// Use held for 3 s skips the gallop to the camp, where the medic's talk is passed.
		/// </summary>
		internal static void SkipIntro()
		{
			Hold(Keys.C, true);
			bool skipped = GameRun.WaitFor(() => IntroManager.phase == IntroManager.PHASE_TALK, 30);
			Hold(Keys.C, false);
			Assert.True(skipped);
			Assert.True(GameRun.WaitFor(() => Screen(7), 20));
			for (int i = 0; i < 10 && GameRun.Do(() => IntroManager.active); i++)
			{
				PressUntil(Keys.Space, () => !Screen(7) || !IntroManager.active, 1);
			}
			Assert.True(GameRun.WaitFor(() => !IntroManager.active, 20));
		}
	}
}
