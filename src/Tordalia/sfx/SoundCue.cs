/*
 * Groups alternative SoundCueSnd variants under a name; playing the cue picks one variant, so
 * repeated plays can vary. It is read and written as name, int count and the variants, and the
 * copy constructor builds fresh variants that take over only the source's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tordalia.sfx
{
    public class SoundCue
    {
        public List<SoundCueSnd> soundCueSnd;
        public string name;
        private SoundMgr soundMgr;
        public SoundCue(string name, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = name;
            this.soundCueSnd = new List<SoundCueSnd>();
        }
        public SoundCue(SoundCue copyCue, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = copyCue.name;
            this.soundCueSnd = new List<SoundCueSnd>();
            for (int i = 0; i < copyCue.soundCueSnd.Count; i++)
            {
                SoundCueSnd copySnd = new SoundCueSnd(copyCue.soundCueSnd[i], soundMgr);
                this.soundCueSnd.Add(copySnd);
            }
        }
        public SoundCue(System.IO.BinaryReader reader, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = reader.ReadString();
            int cnt = reader.ReadInt32();
            soundCueSnd = new List<SoundCueSnd>();
            for (int i = 0; i < cnt; i++)
            {
                SoundCueSnd cueSnd = new SoundCueSnd(reader, soundMgr);
                soundCueSnd.Add(cueSnd);
            }
        }
        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(soundCueSnd.Count);
            for (int i = 0; i < soundCueSnd.Count; i++)
            {
                soundCueSnd[i].Write(writer);
            }
        }

        /// <summary>
        /// With exactly one variant its pool index is returned; with several, an index is drawn
        /// from soundMgr.Rand over 0 to Count and that variant plays, and the method then returns
        /// -1, as it also does for an empty cue, where nothing plays.
        /// </summary>
        internal int Play(float pan, float amp, bool onGamePad = false, int gamePadIdx = -1)
        {
            if (soundCueSnd.Count == 1)
            {
                return soundCueSnd[0].Play(pan, amp, onGamePad, gamePadIdx);
            }
            else if (soundCueSnd.Count > 1)
            {
                int index = soundMgr.Rand.GetRandomInt(0, soundCueSnd.Count);
                soundCueSnd[index].Play(pan, amp, onGamePad, gamePadIdx);
            }
            return -1;
        }

        /// <summary>
        /// Volume changes reach all variants, not only the one last played.
        /// </summary>
        internal void SetPlayingSoundVol(float amp)
        {
            for (int i = 0; i < soundCueSnd.Count; i++)
            {
                soundCueSnd[i].SetPlayingSndVol(amp);
            }
        }
        
    }
}
