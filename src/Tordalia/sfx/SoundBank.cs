/*
 * Holds a titled group of SoundBankSound entries, built empty or read from a stream as a title
 * string, an int count, then that many sounds, each given the shared SoundMgr.
 */
using System.Collections.Generic;

namespace Tordalia.sfx
{
    public class SoundBank
    {
        public string title;
        public List<SoundBankSound> soundBankSnd;
        private SoundMgr soundMgr;
        public SoundBank(SoundMgr soundMgr) 
        {
            soundBankSnd = new List<SoundBankSound>();
            this.soundMgr = soundMgr;
        }
        public SoundBank(string title, SoundMgr soundMgr) 
        {
            soundBankSnd = new List<SoundBankSound>();
            this.title = title;
            this.soundMgr = soundMgr;
        }
        /// <summary>
        /// Sounds are read one after another from the same reader, so each SoundBankSound
        /// constructor must consume exactly its own record.
        /// </summary>
        public SoundBank(System.IO.BinaryReader reader, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.title = reader.ReadString();
            int cnt = reader.ReadInt32();
            soundBankSnd = new List<SoundBankSound>();
            for (int i = 0; i < cnt; i++)
            {
                SoundBankSound sbSnd = new SoundBankSound(reader, soundMgr);
                soundBankSnd.Add(sbSnd);
            }
        }
    }
}
