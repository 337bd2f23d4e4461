using System;
using System.IO;
using System.Linq;
using Common.gamestate;
using NetworkingCommon;
using ProjectMage.config;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using ProjectMage.player.trophies;
using Steamworks;
using Xunit;

namespace ProjectMage.Tests.Jobs
{
	/// <summary>
	/// The system jobs on the running game: settings, key remap, bug report, export, console,
	/// achievements.
	/// </summary>
	[Collection("Game")]
	public class SystemJobsTests
	{
		static string ConfigFile()
		{
			return Path.Combine(PlatformMgr.Instance.GetSavePath(), "config", "config.ini");
		}

		[Fact]
		public void GraphicsAndLanguageSettingsApplyOnTheNextFrameAndAreWrittenToConfig()
		{
			Game1 game = GameRun.Game;
			int lockWas = GameRun.Do(() => ConfigMgr.frameRateLock);
			int languageWas = GameRun.Do(() => ConfigMgr.language);
			try
			{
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
			finally
			{
				GameRun.Do(() =>
				{
					ConfigMgr.frameRateLock = lockWas;
					ConfigMgr.vSync = 1;
					ConfigMgr.needsReinitGraphics = true;
					ConfigMgr.language = Game1.language = languageWas;
					Seltenix.hud.Text.Init(loader.Loader.Content);
					ConfigMgr.WriteData(null);
				});
				GameRun.Frames(0.2);
			}
		}

		[Fact]
		public void KeyRemapRefusesATakenKeyThenSetsAFreeOneAndWritesIt()
		{
			Game1 game = GameRun.Game;
			ProjectMage.player.Player p = GameRun.Do(() => PlayerMgr.player[0]);
			LevelKeyChange change = GameRun.Do(() =>
			{
				p.menu.GetLevelByScreen(55).Activate();
				var c = (LevelKeyChange)p.menu.GetLevelByScreen(56);
				c.Activate();
				c.Init("Jump", 6, 0);
				return c;
			});
			try
			{
				Assert.True(GameRun.WaitFor(() => change.CanInput(), 5));
				// The mistake: A is already "left"; the conflict prompt comes up and nothing changes.
				GameRun.Do(() =>
				{
					change.SendInput(65);
					Assert.True(p.menu.GetLevelByScreen(26).IsActive());
					Assert.Equal(32, p.inputProfile.inputMapping[6].keys[0]);
					p.menu.GetLevelByScreen(26).Deactivate();
					change.Activate();
					change.Init("Jump", 6, 0);
				});
				Assert.True(GameRun.WaitFor(() => change.CanInput(), 5));
				GameRun.Do(() =>
				{
					change.SendInput(74);
					Assert.Equal(74, p.inputProfile.inputMapping[6].keys[0]);
					Assert.True(((LevelKeyRemap)p.menu.GetLevelByScreen(55)).changeMade);
					ConfigMgr.WriteData(null);
				});
				Assert.Contains(File.ReadAllLines(ConfigFile()), l => l.StartsWith("key_p0_jump=74|"));
			}
			finally
			{
				GameRun.Do(() =>
				{
					PlayerMgr.ReadConfigLine("key_p0_jump", "32|-14|0");
					p.menu.GetLevelByScreen(26).Deactivate();
					p.menu.GetLevelByScreen(55).Deactivate();
					p.menu.GetLevelByScreen(56).Deactivate();
					ConfigMgr.WriteData(null);
				});
			}
			Assert.Equal(32, GameRun.Do(() => p.inputProfile.inputMapping[6].keys[0]));
		}

		[Fact]
		public void ABugReportReachesTelemetryWithTheLog()
		{
			Game1 game = GameRun.Game;
			GameRun.Do(() =>
			{
				NetworkMgr.Instance.OnGetConfigComplete(NetworkResult.Success);
				Telemetry.Instance.Update(0f);
				Telemetry.Instance.OnFileBug("tjob the door sticks");
			});
			string sent = GameLog.GetAllLogsDump().Last(l => l.Contains("Telemetry game_bug"));
			Assert.Contains("\"msg\":\"tjob the door sticks\"", sent);
			// The log goes with it from its first line, as far as the event's size allows.
			Assert.Contains("Game Version: 2.0.0.0", sent);
		}

		[Fact]
		public void ExportAllDataWritesDialogsItemsAndMonstersOnceLoaded()
		{
			Game1 game = GameRun.Game;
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
			Game1 game = GameRun.Game;
			int was = ConfigMgr.showConsole;
			try
			{
				GameRun.Do(() =>
				{
					ConfigMgr.showConsole = 1;
					GameConsole.WriteLine("tjob console line");
				});
				GameRun.Frames(0.3);
				Assert.Contains(GameLog.GetAllLogsDump(), l => l.Contains("tjob console line"));
			}
			finally
			{
				GameRun.Do(() => ConfigMgr.showConsole = was);
			}
		}

		[Fact]
		public void SettingATrophyFlagUnlocksItsAchievementForTheAccount()
		{
			Game1 game = GameRun.Game;
			ProjectMage.player.Player p = GameRun.Do(() => PlayerMgr.player[0]);
			Trophy t = TrophyMgr.trophy.First(x => x.flag == "mdc_give_hp");
			GameRun.Do(() => TrophyMgr.CheckFlag(t.flag, p, true));
			Assert.True(SteamUserStats.GetAchievement("mdc_give_hp", out bool got) && got);
			// Nothing listed for a flag no trophy names.
			Assert.DoesNotContain(TrophyMgr.trophy, x => x.flag == "cp_camp");
		}
			[Fact]
		public void EndSessionFromTheSystemScreenWarpsToTheTitleAndWritesTheSave()
		{
			Game1 game = GameRun.Game;
			DateTime start = DateTime.UtcNow.AddSeconds(-1);
			ProjectMage.player.Player p = GameRun.Do(() => PlayerMgr.player[0]);
			// Into the camp as "Press Start" and a finished intro would: the player takes the keys,
			// the intro and the medic's flags are set.
			GameRun.Do(() =>
			{
				p.menu.GetLevelByScreen(5).Deactivate();
				p.active = true;
				p.inputProfile.gamepadIdx = 0;
				PlatformMgr.Instance.AddPlayer(p);
				p.playerSaveList.activeDataIdx = p.playerSaveList.GetFreeSaveIdx();
				p.flags.SetFlag("$1ntr0", true, true);
				p.flags.SetFlag("mdc_give_hp", true, true);
				gamestate.GameSessionMgr.gameSession.StartHomeTransition();
			});
			bool inCamp = GameRun.WaitFor(() => gamestate.GameState.state == gamestate.GameState.STATE_PLAYING && !gamestate.IntroManager.active, 60);
			Assert.True(inCamp, GameRun.Do(() => "state " + gamestate.GameState.state + " intro " + gamestate.IntroManager.active + " flag " + p.flags.HasFlag("$1ntr0") + " warp " + gamestate.GameSessionMgr.gameSession.worldWarpFrame));
			// The game menu's system screen: its seventh row asks, and yes ends the session.
			GameRun.Do(() =>
			{
				var settings = (LevelSettings)p.menu.GetLevelByScreen(54);
				settings.Activate(23);
				Assert.Equal(7, settings.blockText[0].Length);
				var choice = (LevelMidChoice)p.menu.GetLevelByScreen(26);
				choice.SetChoice(2, "", "", "");
				choice.Activate();
			});
			Assert.True(GameRun.WaitFor(() => p.menu.GetLevelByScreen(26).CanInput(), 5));
			GameRun.Do(() => { p.keys.keyAccept = true; p.menu.GetLevelByScreen(26).Update(p.GetCharacter(), 0.016f); p.keys.keyAccept = false; });
			Assert.True(GameRun.WaitFor(() => gamestate.GameState.state == gamestate.GameState.STATE_MENU, 30));
			Assert.Contains(GameLog.GetAllLogsDump(), l => l.Contains("StartMenuTransition"));
			string saves = Path.Combine(PlatformMgr.Instance.GetSavePath(), "savedata");
			Assert.Contains(Directory.GetFiles(saves), f => File.GetLastWriteTimeUtc(f) >= start);
		}
	}
}
