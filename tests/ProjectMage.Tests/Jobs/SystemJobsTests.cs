using System;
using System.IO;
using System.Linq;
using Chronicler.missions;
using Common.gamestate;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using ProjectMage.player.trophies;
using ProjectMage.storage;
using Steamworks;
using Xunit;
using Keys = Common.Keys;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The system jobs on the running game: settings, key remap, bug report, end session, input
	/// recorder, console, export, telemetry, the Steam client's language and Big Picture keyboard,
	/// achievements. Each test brings the game where it needs it; Dispose gives back the config
	/// values, key bindings and stand-in setting a test changes, and leaves the game on the title.
	/// </summary>
	[Collection("Game")]
	public class SystemJobsTests : IDisposable
	{
		const int JUMP = 6;
		readonly string configText;
		readonly int frameRateLock, vSync, language, camZoom, showConsole;
		readonly int[] jumpKeys;
		readonly int fullScreen, displayWidth, displayHeight;
		readonly bool newConfig;
		readonly System.Collections.Generic.Dictionary<string, string> cachedConfig;

		public SystemJobsTests()
		{
			GameRun.Game.GetType();
			configText = File.Exists(ConfigFile()) ? File.ReadAllText(ConfigFile()) : null;
			frameRateLock = ConfigMgr.frameRateLock;
			vSync = ConfigMgr.vSync;
			language = ConfigMgr.language;
			camZoom = ConfigMgr.CamZoom;
			showConsole = ConfigMgr.showConsole;
			jumpKeys = GameRun.Do(() => UserKeys.P0.inputProfile.inputMapping[JUMP].keys.ToArray());
			fullScreen = ConfigMgr.fullScreen;
			displayWidth = ConfigMgr.displayWidth;
			displayHeight = ConfigMgr.displayHeight;
			newConfig = ConfigMgr.newConfig;
			cachedConfig = ConfigMgr.cachedConfig == null ? null : new System.Collections.Generic.Dictionary<string, string>(ConfigMgr.cachedConfig);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("STEAM_STANDIN_BIG_PICTURE", null);
			if (GameRun.Do(() => GameInputRecorder.isPlayingBack))
			{
				UserKeys.Press(Keys.F6);
			}
			else if (GameRun.Do(() => GameInputRecorder.IsEnabled()))
			{
				UserKeys.Press(Keys.F2);
			}
			GameRun.WaitFor(() => !StorageJobMgr.busy, 10);
			GameRun.Do(() =>
			{
				ConfigMgr.fullScreen = fullScreen;
				ConfigMgr.displayWidth = displayWidth;
				ConfigMgr.displayHeight = displayHeight;
				ConfigMgr.newConfig = newConfig;
				ConfigMgr.cachedConfig = cachedConfig;
				ConfigMgr.frameRateLock = frameRateLock;
				ConfigMgr.vSync = vSync;
				ConfigMgr.needsReinitGraphics = true;
				ConfigMgr.CamZoom = camZoom;
				ConfigMgr.showConsole = showConsole;
				if (ConfigMgr.language != language || Game1.language != language)
				{
					ConfigMgr.language = Game1.language = language;
					Seltenix.hud.Text.Init(loader.Loader.Content);
				}
				for (int k = 0; k < jumpKeys.Length; k++)
				{
					UserKeys.P0.inputProfile.inputMapping[JUMP].SetKey(k, jumpKeys[k]);
				}
			});
			if (configText != null)
			{
				File.WriteAllText(ConfigFile(), configText);
			}
			Camp.Leave();
		}

		static string ConfigFile()
		{
			return Path.Combine(PlatformMgr.Instance.GetSavePath(), "config", "config.ini");
		}

		/// <summary>
		/// Presses the key until the condition holds, one press at a time (a menu row a press).
		/// </summary>
		static bool Step(Keys key, Func<bool> done, int most = 30)
		{
			for (int i = 0; i < most && !GameRun.Do(done); i++)
			{
				UserKeys.Press(key);
			}
			return GameRun.Do(done);
		}

		/// <summary>
		/// In play, the menu key's game menu, its System entry (54), then that screen's row.
		/// </summary>
		static void SystemRow(int row, int screen)
		{
			ProjectMage.player.Player p = UserKeys.P0;
			Assert.True(UserKeys.PressUntil(Keys.Escape, () => UserKeys.Screen(10)));
			Assert.True(Step(Keys.Down, () => p.menu.GetLevelByScreen(10).selY == 5));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(54)));
			Assert.True(Step(Keys.Down, () => p.menu.GetLevelByScreen(54).selY == row));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(screen)));
		}

		[Fact]
		public void GraphicsAndLanguageSettingsApplyOnTheNextFrameAndAreWrittenToConfig()
		{
			Game1 game = GameRun.Game;
			UserKeys.ToMainMenu();
			// As the settings list does on accept: the value, then the graphics redone next frame.
			GameRun.Do(() =>
			{
				ConfigMgr.frameRateLock = 72;
				ConfigMgr.vSync = 0;
				ConfigMgr.needsReinitGraphics = true;
				ConfigMgr.language = Game1.language = (int)Language.Korean;
				Seltenix.hud.Text.Init(loader.Loader.Content);
			});
			GameRun.Frames(0.3);
			GameRun.Do(() =>
			{
				Assert.False(ConfigMgr.needsReinitGraphics);
				Assert.Equal(TimeSpan.FromTicks(10000000L / 72), game.TargetElapsedTime);
				Assert.Equal(Microsoft.Xna.Framework.Graphics.PresentInterval.Immediate, game.GraphicsDevice.PresentationParameters.PresentationInterval);
				ConfigMgr.WriteData(null);
			});
			string[] lines = File.ReadAllLines(ConfigFile());
			Assert.Contains("frameratelock=72", lines);
			Assert.Contains("vsync=0", lines);
			Assert.Contains("language=8", lines);
		}

		[Fact]
		public void AConfigWithoutLanguageTakesTheSteamLanguageAndABadLineIsSkipped()
		{
			GameRun.Game.GetType();
			File.WriteAllLines(ConfigFile(), new[] { "frameratelock=fast", "camzoom=-13" });
			GameRun.Do(() =>
			{
				ConfigMgr.language = (int)Language.French;
				ConfigMgr.Read(Common.FrameworkImpl.GraphicsDevice);
				// The Steam client's language for the account ("english" in the stand-in).
				Assert.Equal((int)Language.English, ConfigMgr.language);
				Assert.Equal((int)Language.English, Game1.language);
				Assert.Equal(-13, ConfigMgr.CamZoom);
			});
		}

		[Fact]
		public void ARemapRefusesATakenKeyThenTheNewKeyIsSavedAndJumpsInPlay()
		{
			ProjectMage.player.Player p = Camp.Enter();
			SystemRow(4, 55);
			var remap = (LevelKeyRemap)GameRun.Do(() => p.menu.GetLevelByScreen(55));
			Assert.True(Step(Keys.Down, () => remap.selY == 7));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(56)));
			// The mistake: A is already "left"; the conflict prompt comes up and nothing changes.
			Assert.True(UserKeys.PressUntil(Keys.A, () => UserKeys.Screen(26)));
			Assert.Equal(jumpKeys[0], GameRun.Do(() => p.inputProfile.inputMapping[JUMP].keys[0]));
			Assert.True(UserKeys.PressUntil(Keys.Escape, () => !UserKeys.Screen(26) && !UserKeys.Screen(56)));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(56)));
			Assert.True(UserKeys.PressUntil(Keys.J, () => !UserKeys.Screen(56) && p.inputProfile.inputMapping[JUMP].keys[0] == (int)Keys.J));
			// Save, below the list.
			Assert.True(Step(Keys.Down, () => remap.selComponent == 1 && remap.selX == 0));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(54)));
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy, 10));
			Assert.Contains(File.ReadAllLines(ConfigFile()), l => l.StartsWith("key_p0_jump=74|"));

			GameRun.Do(() => p.menu.CloseAllNonHud(false));
			GameRun.Frames(0.5);
			float y = GameRun.Do(() => p.GetCharacter().loc.Y);
			UserKeys.Hold(Keys.J, true);
			bool jumped = GameRun.WaitFor(() => p.GetCharacter().loc.Y < y - 50, 3);
			UserKeys.Hold(Keys.J, false);
			Assert.True(jumped);
		}

		[Fact]
		public void ARecordedWalkPlaysBackAsTheSameMove()
		{
			ProjectMage.player.Player p = Camp.Enter();
			Character hero = GameRun.Do(() => p.GetCharacter());
			string file = Path.Combine(PlatformMgr.Instance.GetSavePath(), "recordings", "1.rec");
			DateTime start = DateTime.UtcNow.AddSeconds(-1);

			// F2 records into slot 1: a walk right, then F2 again saves it.
			UserKeys.Press(Keys.F2);
			Assert.True(GameRun.Do(() => GameInputRecorder.IsEnabled()));
			float x0 = GameRun.Do(() => hero.loc.X);
			UserKeys.Hold(Keys.D, true);
			UserKeys.Frames(60);
			UserKeys.Hold(Keys.D, false);
			UserKeys.Frames(30);
			UserKeys.Press(Keys.F2);
			Assert.False(GameRun.Do(() => GameInputRecorder.IsEnabled()));
			float moved = GameRun.Do(() => hero.loc.X) - x0;
			Assert.True(moved > 100, "moved " + moved);
			Assert.True(File.Exists(file) && File.GetLastWriteTimeUtc(file) >= start);

			// Back left by hand, then F6 plays slot 1: the same walk replays, whatever is held.
			UserKeys.Hold(Keys.A, true);
			UserKeys.Frames(60);
			UserKeys.Hold(Keys.A, false);
			UserKeys.Frames(30);
			float x1 = GameRun.Do(() => hero.loc.X);
			UserKeys.Press(Keys.F6);
			Assert.True(GameRun.Do(() => GameInputRecorder.isPlayingBack));
			Assert.True(GameRun.WaitFor(() => !GameInputRecorder.isPlayingBack, 20));
			float replayed = GameRun.Do(() => hero.loc.X) - x1;
			Assert.InRange(replayed, moved - 5, moved + 5);
		}

		[Fact]
		public void ABugReportReachesTelemetryWithTheLog()
		{
			GameRun.Game.GetType();
			Assert.True(GameRun.WaitFor(() => NetworkMgr.Instance.IsLoggedIn, 30));
			UserKeys.ToMainMenu();
			ProjectMage.player.Player p = UserKeys.P0;
			// The main menu's System (its third row), then its "file a bug" row: the report screen.
			Assert.True(Step(Keys.Down, () => p.menu.GetLevelByScreen(25).selY == 2));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(54)));
			Assert.True(Step(Keys.Down, () => p.menu.GetLevelByScreen(54).selY == 5));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(45)));
			// The placeholder erased, the description typed, Tab to Send.
			LevelBase bug = GameRun.Do(() => p.menu.GetLevelByScreen(45));
			Assert.True(GameRun.WaitFor(() => bug.CanInput(), 5));
			for (int i = 0; i < 40; i++)
			{
				UserKeys.Type(Keys.Back, '\b');
			}
			UserKeys.Type("tjob the door sticks");
			UserKeys.Type(Keys.Tab, '\t');
			Assert.True(GameRun.WaitFor(() => bug.selComponent == 1 && bug.selX == 0, 3));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(54)));
			string sent = GameRun.Do(() => GameLog.GetAllLogsDump().Last(l => l.Contains("Telemetry game_bug")));
			Assert.Contains("\"msg\":\"tjob the door sticks\"", sent);
			// The log goes with it from its first line, as far as the event's size allows.
			Assert.Contains("Game Version: 2.0.0.0", sent);
		}

		[Fact]
		public void EndSessionFromTheSystemScreenWarpsToTheTitleAndWritesTheSave()
		{
			ProjectMage.player.Player p = Camp.Enter();
			// The camp's character plays from save slot 0, as New Game on an empty list gives it.
			UserKeys.ClearSaves();
			GameRun.Do(() => p.playerSaveList.activeDataIdx = 0);
			DateTime start = DateTime.UtcNow.AddSeconds(-1);
			// The game menu's system screen: its seventh row asks, and yes ends the session.
			SystemRow(6, 26);
			Assert.True(UserKeys.PressUntil(Keys.Space, () => !UserKeys.Screen(26), 3));
			Assert.True(GameRun.WaitFor(() => GameState.state == GameState.STATE_MENU && (UserKeys.Screen(5) || UserKeys.Screen(25)), 30));
			Assert.Contains(Camp.LogSince(0), l => l.Contains("StartMenuTransition"));
			Assert.True(GameRun.WaitFor(() => !StorageJobMgr.busy, 10));
			Assert.Contains(Directory.GetFiles(StorageJob.GetSaveDir()), f => File.GetLastWriteTimeUtc(f) >= start);
		}

		[Fact]
		public void AMissionsEndSendsItsTelemetryWithThePathTakenEveryTenSeconds()
		{
			ProjectMage.player.Player p = Camp.Enter();
			Assert.True(GameRun.WaitFor(() => NetworkMgr.Instance.IsLoggedIn, 30));
			GameRun.Do(() => GameSessionMgr.gameSession.StartTransition(MissionCatalog.GetMissionIdxFromStr("h_village_skelbling")));
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.missionState == GameSession.MISSION_STATE_FIELD && p.GetCharacter().exists, 60));
			int from = Camp.LogCount();
			// Standing in the field past its first ten seconds of game time: one point of the path.
			double step = GameRun.Do(() => Game1.Instance.TargetElapsedTime.TotalSeconds);
			int frames = 0;
			Assert.True(GameRun.WaitFor(() => ++frames * step > 10.5, 60));
			Common.Vector2 at = GameRun.Do(() => p.GetCharacter().loc);
			GameRun.Do(() => GameSessionMgr.gameSession.StartHomeTransition());
			Assert.True(GameRun.WaitFor(() => GameSessionMgr.gameSession.worldWarpFrame <= 0 && GameSessionMgr.gameSession.currentArea == 0 && !NetworkMgr.Instance.TransitioningMaps, 60));
			string end = Camp.LogSince(from).Last(l => l.Contains("Telemetry game_end_mission"));
			using var json = System.Text.Json.JsonDocument.Parse(end.Substring(end.IndexOf('{')));
			Assert.Equal((int)Telemetry.EndMissionReason.ReturnHome, json.RootElement.GetProperty("end_reason").GetInt32());
			int[] path = json.RootElement.GetProperty("player_path").EnumerateArray().Select(v => v.GetInt32()).ToArray();
			Assert.Equal(2, path.Length);
			Assert.InRange(path[0], at.X - 200, at.X + 200);
			Assert.InRange(path[1], at.Y - 200, at.Y + 200);
		}

		[Fact]
		public void BigPicturesKeyboardEntersTheNewCharactersName()
		{
			GameRun.Game.GetType();
			UserKeys.ToTitle();
			UserKeys.ClearSaves();
			UserKeys.ToMainMenu();
			Environment.SetEnvironmentVariable("STEAM_STANDIN_BIG_PICTURE", "Bryn");
			// New Game: the name screen opens the gamepad keyboard and takes its text.
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(28)));
			var name = GameRun.Do(() => UserKeys.P0.menu.GetLevelByScreen(28));
			Assert.True(GameRun.WaitFor(() => name.selComponent == 1, 5));
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.Screen(18)));
			Assert.Equal("Bryn", GameRun.Do(() => UserKeys.P0.name));
			// The creator's name row opens it again, and its text renames the character.
			var creator = GameRun.Do(() => UserKeys.P0.menu.GetLevelByScreen(18));
			Assert.True(UserKeys.PressUntil(Keys.Down, () => creator.selComponent == 0 && creator.selY == 0));
			Environment.SetEnvironmentVariable("STEAM_STANDIN_BIG_PICTURE", "Cai");
			Assert.True(UserKeys.PressUntil(Keys.Space, () => UserKeys.P0.name == "Cai"));
		}

		[Fact]
		public void ExportAllDataWritesDialogsItemsAndMonstersOnceLoaded()
		{
			GameRun.Game.GetType();
			// Its path is a Windows drive; here it is a folder named so beside the game.
			Directory.CreateDirectory("D:");
			GameRun.Do(() => GameDataExport.ExportAllData());
			using var json = System.Text.Json.JsonDocument.Parse(File.ReadAllText("D:/dataexport.json"));
			Assert.Contains(json.RootElement.GetProperty("npcs").EnumerateArray(), n => n.ToString().Contains("Herbalist Shenna"));
			Assert.True(json.RootElement.GetProperty("items").GetArrayLength() > 0);
			Assert.Contains(json.RootElement.GetProperty("monsters").EnumerateArray(), m => m.ToString().Contains("Skelbling"));
		}

		[Fact]
		public void ShowConsoleDrawsTheConsoleLines()
		{
			GameRun.Game.GetType();
			GameRun.Do(() =>
			{
				ConfigMgr.showConsole = 1;
				GameConsole.WriteLine("tjob console line");
			});
			GameRun.Frames(0.3);
			Assert.Contains(Camp.LogSince(0), l => l.Contains("tjob console line"));
		}

		[Fact]
		public void SettingATrophyFlagUnlocksItsAchievementForTheAccount()
		{
			ProjectMage.player.Player p = Camp.Enter();
			// Meeting the elder, for a character that has not yet.
			GameRun.Do(() =>
			{
				p.flags.flags.Remove("elder_met");
				p.flags.SetFlag("elder_met");
			});
			Assert.True(SteamUserStats.GetAchievement("elder_met", out bool got) && got);
			// Nothing listed for a flag no trophy names.
			Assert.DoesNotContain(TrophyMgr.trophy, x => x.flag == "cp_camp");
		}
	}
}
