/*
 * Plays one sound asset with a set volume, pitch range and pan, loading it lazily through SoundMgr
 * by path and keeping a pool of effect instances so overlapping plays do not cut each other off.
 * soundIdx moves from unassigned (-1) to a loaded index, or to failed (-2) once a play finds no
 * asset, after which loading is not tried again.
 */
using System;
using System.Collections.Generic;
using ProjectMage.config;
using Common;

namespace Tordalia.sfx
{
    public class SoundCueSnd
    {
        public float volume;
        public float pitch;
        public float minPitch;
        public string path;
        
        private SoundMgr soundMgr;
        private int soundIdx;
        private const int SOUND_IDX_UNASSIGNED = -1;
        private const int SOUND_IDX_FAILED = -2;

        private List<SoundEffectInstance> instancePool;

        /// <summary>
        /// A leading backslash and a trailing ".xnb" are removed so the path matches the name
        /// SoundMgr passes to the content loader; "\hit.xnb" becomes "hit". Volume starts at 1 and
        /// both pitch bounds at 0, so pitch stays unchanged.
        /// </summary>
        public SoundCueSnd(string path, SoundMgr soundMgr) 
        {
            if (path.StartsWith("\\"))
                path = path.Substring(1);
            if (path.EndsWith(".xnb"))
                path = path.Substring(0, path.Length - 4);
            
            this.volume = 1;
            this.pitch = 0;
            this.minPitch = 0f;
            this.path = path;
            this.soundMgr = soundMgr;
            this.soundIdx = SOUND_IDX_UNASSIGNED;
            this.instancePool = new List<SoundEffectInstance>();
        }
        public SoundCueSnd(SoundCueSnd copySnd, SoundMgr soundMgr) 
        {
            this.soundMgr = soundMgr;
            this.path = copySnd.path;
            this.volume = copySnd.volume;
            this.pitch = copySnd.pitch;
            this.minPitch = copySnd.minPitch;
            this.instancePool = new List<SoundEffectInstance>();
            this.soundIdx = SOUND_IDX_UNASSIGNED;
        }
        public SoundCueSnd(System.IO.BinaryReader reader, SoundMgr soundMgr) 
        {
            this.volume = reader.ReadSingle();
            this.pitch = reader.ReadSingle();
            this.minPitch = reader.ReadSingle();
            this.path = reader.ReadString();
            this.soundMgr = soundMgr;
            this.soundIdx = -1;
            this.instancePool = new List<SoundEffectInstance>();
        }
        public void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(this.volume);
            writer.Write(this.pitch);
            writer.Write(this.minPitch);
            writer.Write(this.path);
        }

        internal int Play(bool onGamePad = false, int gamePadIdx = -1)
        {
            return Play(0, 1, onGamePad, gamePadIdx);
        }

        /// <summary>
        /// Acts only once an asset has been loaded, and changes every pooled instance, stopped ones
        /// included. Effective volume is volume times amp times the sfx setting over 10, e.g. 0.8 *
        /// 0.5 * (5 / 10) = 0.2.
        /// </summary>
        internal void SetPlayingSndVol(float amp)
        {
            if (soundIdx > -1)
            { 
                for (int i = 0; i < instancePool.Count; i++)
                {
                    instancePool[i].Volume = this.volume * amp * (ConfigMgr.sfx / 10f);
                }
            }
        }
        internal void Load()
        {
            if (soundIdx == SOUND_IDX_UNASSIGNED)
                this.soundIdx = soundMgr.GetSoundIdx(path);
        }
        /// <summary>
        /// Draws a pitch between minPitch and pitch, then clamps it to -0.99..0.99.
        /// </summary>
        private float GetPitch()
        {
            float retVal = this.soundMgr.Rand.GetRandomFloat(this.minPitch, this.pitch);
            if (retVal < -.99) { retVal = -.99f; }
            if (retVal > .99) { retVal = .99f; }
            return retVal;
        }

        internal int Play(float pan, float amp, bool onGamePad = false, int gamePadIdx = -1)
        {
            int retVal = -1;
            // A failed asset keeps soundIdx at -2, so it skips this lookup and falls to the
            // failure branch.
            if (soundIdx == SOUND_IDX_UNASSIGNED)
                this.soundIdx = soundMgr.GetSoundIdx(path);
            
            if (soundIdx > SOUND_IDX_UNASSIGNED)
            {
                //if it's in the pool, find an open spot and play it
                int instanceIdx = -1;
                // The first stopped instance is reused; a new one is created only when all are
                // busy, so the pool grows to the largest number of plays that overlapped.
                for (int i = 0; i < instancePool.Count; i++)
                {
                    if (instancePool[i].State == SoundState.Stopped)
                    {
                        instanceIdx = i;
                        break;
                    }
                }


                if (instanceIdx == -1)
                {
                    instancePool.Add(soundMgr.soundEffect[soundIdx].CreateInstance());
                    instanceIdx = instancePool.Count - 1;
                }
                try
                {
                    instancePool[instanceIdx].Volume = this.volume * amp * (ConfigMgr.sfx / 10f);
                    instancePool[instanceIdx].Pitch = GetPitch();
                    instancePool[instanceIdx].Pan = pan;
                    instancePool[instanceIdx].Play(onGamePad, gamePadIdx);
                }
                catch { }
                // The pool index is returned even if setting up or starting the instance threw.
                retVal = instanceIdx;
            }
            else
            {
                // A -1 from GetSoundIdx ends up here and is marked failed, so later plays log the
                // message again but never reload.
                soundIdx = SOUND_IDX_FAILED;
                ProjectMage.hud.GameConsole.WriteLine("Failed to play: " + path, true);
            }
            return retVal;
        }
    }
}
