/*
 * Wraps MonoGame audio objects so the game can use them through the Common sound types. A wrapped
 * sound effect hands out wrapped instances, whose volume, pitch, pan and state read and write the
 * MonoGame instance directly; a song wrapper only holds its MonoGame song.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace CommonMonoGame
{
	public class SoundEffectMonoGame : Common.SoundEffect
	{
		public SoundEffect soundEffect;

		public SoundEffectMonoGame(SoundEffect soundEffect)
		{
			this.soundEffect = soundEffect;
		}

		public override Common.SoundEffectInstance CreateInstance()
		{
			// Each call makes a new MonoGame instance, so every wrapper returned plays and is
			// adjusted on its own.
			return new SoundEffectInstanceMonoGame(soundEffect.CreateInstance());
		}
	}

	public class SoundEffectInstanceMonoGame : Common.SoundEffectInstance
	{
		public SoundEffectInstance instance;

		public SoundEffectInstanceMonoGame(SoundEffectInstance instance)
		{
			this.instance = instance;
		}

		public override float Volume
		{
			get { return instance.Volume; }
			set { instance.Volume = value; }
		}

		public override float Pitch
		{
			get { return instance.Pitch; }
			set { instance.Pitch = value; }
		}

		public override float Pan
		{
			get { return instance.Pan; }
			set { instance.Pan = value; }
		}

		public override Common.SoundState State
		{
			// The cast converts by numeric value, so Common.SoundState must list its states in
			// MonoGame's order.
			get { return (Common.SoundState)instance.State; }
		}

		/// <summary>
		/// MonoGame has no pad speakers: the sound plays on the speakers whatever onGamePad says.
		/// </summary>
		public override void Play(bool onGamePad, int gamePadIdx)
		{
			instance.Play();
		}
	}

	public class SongMonoGame : Common.Song
	{
		public Song song;

		public SongMonoGame(Song song)
		{
			this.song = song;
		}
	}
}
