using System;
using System.IO;

using ProjectMage.player;
using ProjectMage.player.save;
using ProjectMage.storage;
using Xunit;

namespace ProjectMage.Tests.Player
{
	/// <summary>
	/// Runs the storage jobs on this thread. The save path is the user's Documents folder, so HOME
	/// points at a temp folder for each test, which is deleted afterwards.
	/// </summary>
	public class SaveTests : IDisposable
	{
		private string home;
		private string oldHome;

		public SaveTests()
		{
			home = Path.Combine(Path.GetTempPath(), "tplayer-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			oldHome = Environment.GetEnvironmentVariable("HOME");
			Environment.SetEnvironmentVariable("HOME", home);
			PlayerWorld.Init();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("HOME", oldHome);
			Directory.Delete(home, true);
		}

		private static void Run(int job, int dataIdx, ProjectMage.player.Player p = null)
		{
			new StorageJob(job, 0, dataIdx, p).Process();
		}

		private static void Save(string name)
		{
			ProjectMage.player.Player p = PlayerMgr.player[0];
			p.name = name;
			Run(StorageJob.JOB_WRITE_CHAR_SAVE, 0, p);
		}

		private static PlayerSave ReadSlot0()
		{
			Run(StorageJob.JOB_READ_CHAR_SAVE, -1);
			Assert.True(PlayerMgr.player[0].playerSaveList.readSuccess);
			return PlayerMgr.player[0].playerSaveList.playerSave[0];
		}

		[Fact]
		public void WrittenCharacterReadsBackIntoItsSlot()
		{
			ProjectMage.player.Player p = PlayerMgr.player[0];
			p.cosmetic[3] = 7;
			p.flags.SetFlag("@misn_hunt", false);
			p.stats.silver = 1234;
			Save("Hero");

			PlayerSave save = ReadSlot0();
			Assert.True(save.exists);
			Assert.Equal("Hero", save.name);
			Assert.Equal(7, save.cosmetic[3]);
			Assert.True(save.flags.HasFlag("@misn_hunt"));
			Assert.Equal(1234L, save.stats.silver);
		}

		[Fact]
		public void FlippedByteFailsTheReadAndTheJobFallsBackToTheBackup()
		{
			Save("First");
			Save("Second");
			string fn = Path.Combine(StorageJob.GetSaveDir(), "char0.slv");
			Assert.True(File.Exists(fn + "b"));
			Assert.False(File.Exists(fn + "n"));

			byte[] bytes = File.ReadAllBytes(fn);
			// The first letter of the name, just past version, length and the name's length byte.
			bytes[9] ^= 0x20;
			File.WriteAllBytes(fn, bytes);
			Assert.ThrowsAny<Exception>(() => new PlayerSave(0, PlayerMgr.player[0]).Read(fn));

			Assert.Equal("First", ReadSlot0().name);
		}

		[Fact]
		public void DeleteWritesASingleZeroThatReadsAsAnEmptySlot()
		{
			Save("First");
			Save("Second");
			PlayerMgr.player[0].playerSaveList.activeDataIdx = 0;
			Run(StorageJob.JOB_WRITE_DELETE_CHAR, 0, PlayerMgr.player[0]);

			string fn = Path.Combine(StorageJob.GetSaveDir(), "char0.slv");
			Assert.Equal(new byte[4], File.ReadAllBytes(fn));
			// The backup is still there, but an empty slot is not a failed read.
			Assert.True(File.Exists(fn + "b"));
			Assert.False(ReadSlot0().exists);
			Assert.Equal(0, PlayerMgr.player[0].playerSaveList.GetFreeSaveIdx());
		}

		[Fact]
		public void LastCharWrittenIsTheOneRead()
		{
			Run(StorageJob.JOB_WRITE_LAST_CHAR, 4);
			Run(StorageJob.JOB_READ_LAST_CHAR, -1);
			Assert.Equal(4, PlayerMgr.player[0].playerSaveList.lastDataIdx);
		}
	}
}
