/*
 * Checks how ConfigMgr reads and writes the running game's config.ini, and how InputProfile writes
 * and reads its key lines per player. The config test runs inside GameRun.Do, swaps the file,
 * applies it with InitGraphics, and restores both the file and the players in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProjectMage.config;
using PlayerMgr = ProjectMage.player.PlayerMgr;
using Steamworks;
using Xunit;

namespace ProjectMage.Tests.World
{
	[Collection("Game")]
	public class ConfigTests
	{
		[Fact]
		public void ConfigIsReadByItsRulesAndWriteDataReadsBack()
		{
			// On the running game: its config.ini is swapped for one with bad and out-of-range
			// lines, read as the start reads it and applied, then put back.
			Game1 game = GameRun.Game;
			GameRun.Do(() =>
			{
				string file = Path.Combine(PlatformMgr.Instance.GetSavePath(), "config", "config.ini");
				// The game's own lines are kept so that finally can write them back.
				string[] gameConfig = File.ReadAllLines(file);
				ProjectMage.player.Player[] prevPlayers = PlayerMgr.player;
				try
				{
					// Each line tests one rule: a frame lock of 30, a password with symbols, an
					// out-of-range zoom, debug, an sfx value that is not a number, and a player
					// key line.
					File.WriteAllLines(file, new[] { "fullscreen=0", "frameratelock=30", "multiplayerpassword=a b-c!9", "camzoom=-30", "camzoom_handheld=-2", "debug=1", "sfx=loud", "key_p0_jump=70|-14|0" });
					ConfigMgr.Read(null);
					game.InitGraphics();
					Assert.Equal(60, ConfigMgr.frameRateLock);
					// A 60 fps lock gives 10,000,000 / 60 = 166,666 ticks per frame, about 16.7
					// ms.
					Assert.Equal(TimeSpan.FromTicks(10000000L / 60), game.TargetElapsedTime);
					// Only the letters and digits of "a b-c!9" are kept.
					Assert.Equal("abc9", ConfigMgr.multiplayerPassword);
					// A zoom of -30 is raised to camZoomMin.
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
					// The handheld zoom, read as -2, is written back as -12.
					Assert.Contains("camzoom_handheld=-12", lines);

					ConfigMgr.sfx = 10;
					ConfigMgr.Read(null);
					// Read takes sfx from the written file, so the 10 set just before is replaced
					// by 3.
					Assert.Equal(3, ConfigMgr.sfx);
				}
				finally
				{
					// Puts the players and the config back, so later tests in the collection see
					// the game as it was.
					PlayerMgr.player = prevPlayers;
					File.WriteAllLines(file, gameConfig);
					ConfigMgr.Read(null);
					game.InitGraphics();
				}
			});
		}

		[Fact]
		public void InputProfileReadsBackWhatItWritesAndScreensBadLines()
		{
			// Sets slot 2 of player 1's jump binding to J; the null player is enough for writing
			// and reading lines.
			InputProfile written = new InputProfile(null, 1);
			written.inputMapping[InputProfile.KEY_JUMP].SetKey(2, (int)Common.Keys.J);
			written.rangedMode = InputProfile.RANGED_RELEASE;
			List<string> lines = new List<string>();
			written.WriteConfig(lines);

			InputProfile read = new InputProfile(null, 1);
			InputProfile other = new InputProfile(null, 0);
			foreach (string line in lines)
			{
				// Splits at the first '=' only, so the value keeps any '=' it holds.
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
			// Assert.Same shows the existing array is kept, not replaced.
			Assert.Same(right, read.inputMapping[InputProfile.KEY_RIGHT].keys);
		}
	}
}
