using System;
using System.Collections.Generic;
using System.IO;
using ProjectMage.config;
using PlayerMgr = ProjectMage.player.PlayerMgr;
using Steamworks;
using Xunit;

namespace ProjectMage.Tests.World
{
	public class ConfigTests
	{
		[Fact]
		public void StartReadsConfigByItsRulesAndWriteDataReadsBack()
		{
			// The save folder lies under Documents; point Documents at a temp folder meanwhile.
			string docs = Path.Combine(Path.GetTempPath(), "tworld_docs_" + Guid.NewGuid().ToString("N"));
			string prevDocs = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
			ProjectMage.player.Player[] prevPlayers = PlayerMgr.player;
			Directory.CreateDirectory(docs);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", docs);
			SteamAPI.SetLaunchedThroughStoreForTests(true);
			try
			{
				string configDir = Path.Combine(PlatformMgr.Instance.GetSavePath(), "config");
				Assert.StartsWith(docs, configDir);
				Directory.CreateDirectory(configDir);
				string file = Path.Combine(configDir, "config.ini");
				File.WriteAllLines(file, new[] { "fullscreen=0", "frameratelock=30", "multiplayerpassword=a b-c!9", "camzoom=-30", "camzoom_handheld=-2", "debug=1", "sfx=loud", "key_p0_jump=70|-14|0" });

				using (Game1 game = new Game1(new string[0]))
				{
					// Initialize reads the config and sets the frame rate; LoadContent then stops
					// for want of data.
					Record.Exception(() => game.RunOneFrame());
					Assert.Equal(60, ConfigMgr.frameRateLock);
					Assert.Equal(TimeSpan.FromTicks(10000000L / 60), game.TargetElapsedTime);
					Assert.Equal("abc9", ConfigMgr.multiplayerPassword);
					Assert.Equal(ConfigMgr.camZoomMin, ConfigMgr.CamZoom);
					Assert.Equal(ConfigMgr.DEBUG_OFF, ConfigMgr.debug);
					Assert.Equal(10, ConfigMgr.sfx);
					// Player lines are kept for the players' input profiles.
					Assert.Equal("70|-14|0", ConfigMgr.cachedConfig["key_p0_jump"]);

					PlayerMgr.player = new ProjectMage.player.Player[0];
					ConfigMgr.sfx = 3;
					ConfigMgr.WriteData(null);
					string[] lines = File.ReadAllLines(file);
					Assert.Contains("frameratelock=60", lines);
					Assert.Contains("multiplayerpassword=abc9", lines);
					Assert.Contains("camzoom_handheld=-12", lines);

					ConfigMgr.sfx = 10;
					ConfigMgr.Read(null);
					Assert.Equal(3, ConfigMgr.sfx);
				}
			}
			finally
			{
				ConfigMgr.sfx = 10;
				ConfigMgr.multiplayerPassword = "";
				PlayerMgr.player = prevPlayers;
				SteamAPI.SetLaunchedThroughStoreForTests(false);
				Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", prevDocs);
				if (Directory.Exists(docs))
				{
					Directory.Delete(docs, true);
				}
			}
		}

		[Fact]
		public void InputProfileReadsBackWhatItWritesAndScreensBadLines()
		{
			InputProfile written = new InputProfile(null, 1);
			written.inputMapping[InputProfile.KEY_JUMP].SetKey(2, (int)Common.Keys.J);
			written.rangedMode = InputProfile.RANGED_RELEASE;
			List<string> lines = new List<string>();
			written.WriteConfig(lines);

			InputProfile read = new InputProfile(null, 1);
			InputProfile other = new InputProfile(null, 0);
			foreach (string line in lines)
			{
				string[] parts = line.Split('=', 2);
				read.ReadConfig(parts[0], parts[1]);
				other.ReadConfig(parts[0], parts[1]);
			}
			Assert.Equal(written.inputMapping[InputProfile.KEY_JUMP].keys, read.inputMapping[InputProfile.KEY_JUMP].keys);
			Assert.Equal(InputProfile.RANGED_RELEASE, read.rangedMode);
			// Action lines are per player: player 0 keeps its own jump binding.
			Assert.Equal(0, other.inputMapping[InputProfile.KEY_JUMP].keys[2]);

			// Two slots clear the third; a bad number clears all three; no '|' changes nothing.
			read.ReadConfig("key_p1_jump", "32|-14");
			Assert.Equal(new[] { 32, -14, 0 }, read.inputMapping[InputProfile.KEY_JUMP].keys);
			read.ReadConfig("key_p1_left", "x|1|2");
			Assert.Equal(new[] { 0, 0, 0 }, read.inputMapping[InputProfile.KEY_LEFT].keys);
			int[] right = read.inputMapping[InputProfile.KEY_RIGHT].keys;
			read.ReadConfig("key_p1_right", "65");
			Assert.Same(right, read.inputMapping[InputProfile.KEY_RIGHT].keys);
		}
	}
}
