using System;

namespace Common
{
	public enum SoundState
	{
		Playing = 0,
		Paused = 1,
		Stopped = 2
	}

	public enum MediaState
	{
		Stopped = 0,
		Playing = 1,
		Paused = 2
	}

	/// <summary>
	/// A loaded sound sample; each CreateInstance gives one voice that plays it.
	/// </summary>
	public abstract class SoundEffect
	{
		public abstract SoundEffectInstance CreateInstance();
	}

	public abstract class SoundEffectInstance
	{
		/// <summary>
		/// 0 (silent) to 1.
		/// </summary>
		public abstract float Volume { get; set; }

		/// <summary>
		/// -1 (an octave down) to 1 (an octave up).
		/// </summary>
		public abstract float Pitch { get; set; }

		/// <summary>
		/// -1 (left) to 1 (right).
		/// </summary>
		public abstract float Pan { get; set; }

		public abstract SoundState State { get; }

		/// <summary>
		/// Plays the sound once. onGamePad asks for the pad's own speaker (pad gamePadIdx) where
		/// the platform has one.
		/// </summary>
		public abstract void Play(bool onGamePad, int gamePadIdx);
	}

	/// <summary>
	/// A music track, played through MediaPlayer.
	/// </summary>
	public class Song
	{
	}

	/// <summary>
	/// Plays one Song at a time through the platform.
	/// </summary>
	public static class MediaPlayer
	{
		public static event EventHandler<EventArgs> MediaStateChanged
		{
			add { FrameworkImpl.framework.MediaStateChanged += value; }
			remove { FrameworkImpl.framework.MediaStateChanged -= value; }
		}

		public static MediaState State
		{
			get { return FrameworkImpl.framework.MediaState; }
		}

		/// <summary>
		/// 0 (silent) to 1.
		/// </summary>
		public static float Volume
		{
			get { return FrameworkImpl.framework.MusicVolume; }
			set { FrameworkImpl.framework.MusicVolume = value; }
		}

		public static void Play(Song song)
		{
			FrameworkImpl.framework.PlaySong(song);
		}

		public static void Stop()
		{
			FrameworkImpl.framework.StopSong();
		}
	}
}
