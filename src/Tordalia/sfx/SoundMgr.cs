/*
 * Owns the sound banks, a shared cache of loaded SoundEffect assets indexed by path, and the
 * random source the cues use for variant and pitch choice. Read replaces all banks from a stream;
 * Load then preloads every cue sound except those in a bank titled "music", which load on first
 * play. Lookups by bank title and sound name return list indexes that the PlaySnd overloads use,
 * with -1 meaning not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;

namespace Tordalia.sfx
{
    public class SoundMgr
    {
        public List<SoundBank> soundBank;
        public Rand Rand = new Rand();
        public List<SoundEffect> soundEffect;
        public Dictionary<string, int> soundIdx;
        private ContentManager Content;
        
        public SoundMgr(ContentManager Content) 
        {
             
            this.soundBank = new List<SoundBank>();
            this.Content = Content;
            soundEffect = new List<SoundEffect>();
            soundIdx = new Dictionary<string, int>();
        }
        public void Read(System.IO.BinaryReader reader)
        {
            this.soundBank = new List<SoundBank>();
            int soundBankCount = reader.ReadInt32();
            for (int i = 0; i < soundBankCount; i++)
            {
                SoundBank sndBank = new SoundBank(reader, this);
                this.soundBank.Add(sndBank);
            }
        }
        public void Load()
        {
            for (int i = 0; i < soundBank.Count; i++)
            {
                SoundBank sndBank = soundBank[i];
                if (sndBank.title != "music")
                {
                    foreach (SoundBankSound sbSnd in sndBank.soundBankSnd)
                    {
                        foreach (SoundCue sCue in sbSnd.soundCue)
                        {
                            foreach (SoundCueSnd cueSnd in sCue.soundCueSnd)
                            {
                                cueSnd.Load();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each path is loaded at most once: success stores its index into soundEffect, and failure
        /// stores -1 so the same path keeps returning -1 without a new load. Assets are requested
        /// as "sfx\" plus the path.
        /// </summary>
        public int GetSoundIdx(string path)
        {
            if (soundIdx.ContainsKey(path))
                return soundIdx[path];
            try
            {
                SoundEffect snd = Content.Load<SoundEffect>("sfx\\" + path);
                soundEffect.Add(snd);
                soundIdx.Add(path, soundEffect.Count - 1);
                return soundEffect.Count - 1;
            }
            catch (Exception)
            {
                soundIdx.Add(path, -1);
            }
            return -1;
        }

        /// <summary>
        /// Later loads go through the new ContentManager; paths already cached keep their earlier
        /// results.
        /// </summary>
        internal void SetContent(ContentManager wavContent)
        {
            this.Content = wavContent;
        }
        internal int GetBankIdx(string bank)
        {
            for (int i = 0; i < soundBank.Count; i++)
            {
                if (soundBank[i].title == bank)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the index of the first sound with that name in the bank, or -1 for an empty
        /// name, an out-of-range bank or no match.
        /// </summary>
        internal int GetBankSoundIdx(int bank, string sound)
        {
            if (sound == "") { return -1; }
            if (bank > -1 && bank < soundBank.Count)
            {
                for (int i = 0; i < soundBank[bank].soundBankSnd.Count; i++)
                {
                    if (soundBank[bank].soundBankSnd[i].name == sound)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Only the sound index is range-checked here; bank must already be a valid index.
        /// </summary>
        internal void PlaySnd(int bank, int sound, float pan, float vol, bool onGamePad = false, int gamePadIdx = -1)
        {
            if (sound > -1 && sound < soundBank[bank].soundBankSnd.Count)
            {
                soundBank[bank].soundBankSnd[sound].Play(pan, vol, onGamePad, gamePadIdx);
            }
        }
        internal void SetPlayingSndVol(int bank, int sound, float vol)
        {
            if (sound > -1 && sound < soundBank[bank].soundBankSnd.Count)
            {
                soundBank[bank].soundBankSnd[sound].SetPlayingSndVol(vol);
            }
        }
        internal void PlaySnd(int bank, string sound, float pan, float vol, bool onGamePad = false, int gamePadIdx = -1)
        {
            int soundIdx = GetBankSoundIdx(bank, sound);
            if (soundIdx > -1 && soundIdx < soundBank[bank].soundBankSnd.Count)
            {
                soundBank[bank].soundBankSnd[soundIdx].Play(pan, vol, onGamePad, gamePadIdx);
            }
        }
        /// <summary>
        /// Resolves both names before playing, with pan and volume only; nothing happens for an
        /// unknown bank title, and an unknown sound name is stopped by the int overload's range
        /// check.
        /// </summary>
        internal void PlaySnd(string bank, string sound, float pan, float vol)
        {
            int bankIdx = GetBankIdx(bank);
            if (bankIdx > -1 && bankIdx < soundBank.Count)
            {
                PlaySnd(bankIdx, sound, pan, vol, false, -1);
            }
        }
    }
}
