/*
 * Loads a song asset by name and takes its mix volume from the first cue of the same-named sound
 * in the music bank, so Sound's banks must already be resolved.
 */
using Common;

using ProjectMage.config;

using Tordalia.sfx;

namespace ProjectMage.sfx
{
	public class Track
	{
		public Song song;
		public string name;
		public bool mood;
		public float volume;
		public float volChangeSpeed;
		public bool hipri;

		public Track(string name, bool mood, ContentManager Content, float volChangeSpeed, bool hipri)
		{
			this.song = Content.Load<Song>("sfx/music/" + name);
            this.hipri = hipri;
			this.name = name;
			this.mood = mood;
			this.volChangeSpeed = volChangeSpeed;

			int idx = Sound.soundMgr.GetBankSoundIdx(Sound.musicIdx, name);
			this.volume = Sound.soundMgr.soundBank[Sound.musicIdx].soundBankSnd[idx].soundCue[0].soundCueSnd[0].volume;
		}
	}
}
