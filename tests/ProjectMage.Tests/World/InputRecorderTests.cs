using System;
using System.Collections.Generic;
using System.IO;
using Common;
using ProjectMage.gamestate;
using Xunit;

namespace ProjectMage.Tests.World
{
	/// <summary>
	/// Drives the recorder as GlobalInputMgr does, one keyboard state per frame, with the save
	/// folder under a temp Documents folder.
	/// </summary>
	public class InputRecorderTests : IDisposable
	{
		private string docs = Path.Combine(Path.GetTempPath(), "tworld_rec_" + Guid.NewGuid().ToString("N"));
		private string prevDocs = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");

		public InputRecorderTests()
		{
			Directory.CreateDirectory(docs);
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", docs);
			Frame();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", prevDocs);
			if (Directory.Exists(docs))
			{
				Directory.Delete(docs, true);
			}
		}

		private static string Frame(params Keys[] keys)
		{
			KeyboardState ks = new KeyboardState(keys);
			GameInputRecorder.UpdateKeys(ref ks);
			return string.Join("+", ks.GetPressedKeys());
		}

		/// <summary>
		/// Records the frames (F1 added to the first, F1 alone after the last), then plays slot 0
		/// back with F5 and returns the replayed keys per frame until playback ends.
		/// </summary>
		private List<string> RecordAndPlay(params Keys[][] frames)
		{
			for (int i = 0; i < frames.Length; i++)
			{
				Frame(i == 0 ? new List<Keys>(frames[i]) { Keys.F1 }.ToArray() : frames[i]);
			}
			Frame(Keys.F1);
			Frame();
			Assert.True(File.Exists(Path.Combine(docs, "Salt and Sacrifice", "recordings", "0.rec")));

			List<string> played = new List<string>();
			played.Add(Frame(Keys.F5));
			while (GameInputRecorder.isPlayingBack && played.Count < 20)
			{
				played.Add(Frame(Keys.Z));
			}
			return played;
		}

		[Fact]
		public void F1RecordsToSlotZeroAndF5ReplaysThoseKeysInPlaceOfTheLiveOnes()
		{
			List<string> played = RecordAndPlay(new[] { Keys.A }, new[] { Keys.A }, new Keys[0], new[] { Keys.B });
			// The control keys are not recorded; once the records run out the live keys come back.
			Assert.Equal(new[] { "A", "A", "", "B", "Z" }, played);
			Assert.False(GameInputRecorder.IsEnabled());
		}

		[Fact]
		public void KeysFirstPressedAfterTheF1FrameReplayForAsLongAsTheyWereHeld()
		{
			List<string> played = RecordAndPlay(new Keys[0], new Keys[0], new[] { Keys.A }, new[] { Keys.A }, new Keys[0]);
			Assert.Equal(2, played.FindAll(k => k == "A").Count);
		}
	}
}
