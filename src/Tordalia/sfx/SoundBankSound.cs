/*
 * Names a sound made of SoundCue entries that all play together; it reads, writes and deep-copies
 * its cues through the matching SoundCue constructors, passing the shared SoundMgr down. Playback
 * and volume changes go to every cue in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tordalia.sfx
{
    public class SoundBankSound
    {
        public string name;
        public List<SoundCue> soundCue;
        private SoundMgr soundMgr;
        public SoundBankSound(string name, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = name;
            soundCue = new List<SoundCue>();
        }
        public SoundBankSound(System.IO.BinaryReader reader, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = reader.ReadString();
            int cnt = reader.ReadInt32();
            soundCue = new List<SoundCue>();
            for (int i = 0; i < cnt; i++)
            {
                SoundCue sCue = new SoundCue(reader, soundMgr);
                soundCue.Add(sCue);
            }
        }
        /// <summary>
        /// The copy gets the source name plus " copy" and a new SoundCue for each cue, so editing
        /// it leaves the source's cues as they are.
        /// </summary>
        public SoundBankSound(SoundBankSound copySound, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.name = copySound.name + " copy";
            soundCue = new List<SoundCue>();
            for (int i = 0; i < copySound.soundCue.Count; i++)
            {
                SoundCue sCue = new SoundCue(copySound.soundCue[i], soundMgr);
                soundCue.Add(sCue);
            }
        }
        /// <summary>
        /// Writes name, cue count, then each cue, the same order the reader constructor expects.
        /// </summary>
        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(this.name);
            writer.Write(this.soundCue.Count);
            for (int i = 0; i < this.soundCue.Count; i++)
            {
                this.soundCue[i].Write(writer);
            }
        }
        /// <summary>
        /// Every cue is played, not just one, so a sound with three cues can start three instances
        /// at once.
        /// </summary>
        internal void Play(float pan, float vol, bool onGamePad = false, int gamePadIdx = -1)
        {
            for (int i = 0; i < soundCue.Count; i++)
            {
                soundCue[i].Play(pan, vol, onGamePad, gamePadIdx);
            }
        }
        internal void SetPlayingSndVol(float vol)
        {
            for (int i = 0; i < soundCue.Count; i++)
            {
                soundCue[i].SetPlayingSoundVol(vol);
            }
        }
    }

    
}
