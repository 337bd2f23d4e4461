/*
 * Loads the sound project, resolves the sfx, vox and music bank indexes, and then initialises
 * music. Sounds are played positionally, with pan and volume worked out from a location against
 * the visible area in ScrollManager. A fixed set of cooldown timers counts down by real time so
 * some sounds can be rate-limited.
 */
using Common;

namespace ProjectMage.sfx
{
    /// <summary>
    /// Static class handling project sounds and their banks.
    /// </summary>
	public class Sound
	{
        public static int sfxIdx;
        public static int voxIdx;
        public static int musicIdx;

        public static Tordalia.sfx.SoundMgr soundMgr;
        
        public static float[] sndTimer;	// keep track of intervals for some sounds

		public const int TIMER_ACID = 0;
		public const int TIMER_BASS_LASER = 1;
		public const int TIMER_ZELEM = 2;
		public const int TIMER_ETHERVENT = 3;
		public const int TIMER_PICKUP = 4;
		public const int TIMER_SHINE_BASE = 5;
		public const int TIMER_CHAOS_LOOP = 6;
		public const int TIMER_TRICKLE = 7;
		public const int TIMER_SMALL_POOF = 8;
        /// <summary>
        /// Sizes sndTimer; valid indexes are the TIMER_ constants.
        /// </summary>
        public const int TOTAL_TIMERS = 9;

        public enum EffectTimers
        {
            SmallPoof = TIMER_SMALL_POOF
        }
        
        /// <summary>
        /// Initializes sound and music.
        /// </summary>
        /// <param name="Content"> The ContentManager with preloaded project resources. </param>
		public static void Init(Common.ContentManager Content)
		{
			soundMgr = new Tordalia.sfx.SoundMgr(Content);

            sndTimer = new float[TOTAL_TIMERS];
            
            // open the sound project file
            System.IO.BinaryReader br = loader.Loader.GetReader("Sfx/data/sfxproj.zxp");
            
            // read the sound project
            soundMgr.Read(br);
            
            // close up shop
            br.Close();
            
            // get bank indexes
            sfxIdx = soundMgr.GetBankIdx("sfx");
            voxIdx = soundMgr.GetBankIdx("vox");
            musicIdx = soundMgr.GetBankIdx("music");

            // Runs last because each Track reads soundMgr and musicIdx during construction.
            Music.Init(Content);
		}

        /// <summary>
        /// Timers tick down by realTime only while positive, so they may end slightly below zero.
        /// </summary>
        internal static void Update(float realTime)
        {
            if (sndTimer != null)
            {
                for (int i = 0; i < sndTimer.Length; i++)
                {
                    if (sndTimer[i] > 0.0f)
                    {
                        sndTimer[i] -= realTime;
                    }
                }
            }
        }

        /// <summary>
        /// False before Init or for an index at or beyond the array length.
        /// </summary>
        internal static bool CanPlayTimerSnd(int timerIdx)
        {
            return sndTimer != null && timerIdx < sndTimer.Length && sndTimer[timerIdx] <= 0.0f;
        }

        internal static void SetTimer(int timerIdx, float val)
        {
            if (sndTimer != null && timerIdx < sndTimer.Length)
            {
                sndTimer[timerIdx] = val;
            }
        }

		internal static void PlaySnd(int bank, int sound, Vector2 loc, bool onGamePad = false, int gamePadIdx = -1)
		{
			soundMgr.PlaySnd(bank, sound, GetPan(loc), GetVol(loc), onGamePad, gamePadIdx);
		}

		internal static void PlaySnd(int bank, string sound, Vector2 loc, bool onGamePad = false, int gamePadIdx = -1)
		{
			soundMgr.PlaySnd(bank, sound, GetPan(loc), GetVol(loc), onGamePad, gamePadIdx);
		}

		private static float GetPan(Vector2 loc)
		{
			// Pan is the offset from the screen middle over the half-width to maxReal, clamped to
			// ±1; e.g. mid 1000, max 1500 and loc 1250 give 0.5.
			float pan = (loc.X - ScrollManager.midReal.X) / (ScrollManager.maxReal.X - ScrollManager.midReal.X);
			if (pan < -1.0f)
			{
				pan = -1.0f;
			}
			if (pan > 1.0f)
			{
				pan = 1.0f;
			}

			return pan;
		}

		private static float GetVol(Vector2 loc)
		{
			if (loc.X >= ScrollManager.minReal.X && loc.Y >= ScrollManager.minReal.Y
				&& loc.X <= ScrollManager.maxReal.X && loc.Y <= ScrollManager.maxReal.Y)
			{
				return 1.0f;
			}

			// Outside the view, volume loses 1 per 1000 units past each crossed edge, summed over
			// both axes and floored at 0; e.g. 300 left and 200 below gives 0.5.
			float vol = 1.0f;
			float sfxDistance = 1000.0f;
			if (loc.X < ScrollManager.minReal.X)
			{
				vol -= (ScrollManager.minReal.X - loc.X) / sfxDistance;
			}
			if (loc.Y < ScrollManager.minReal.Y)
			{
				vol -= (ScrollManager.minReal.Y - loc.Y) / sfxDistance;
			}
			if (loc.X > ScrollManager.maxReal.X)
			{
				vol -= (loc.X - ScrollManager.maxReal.X) / sfxDistance;
			}
			if (loc.Y > ScrollManager.maxReal.Y)
			{
				vol -= (loc.Y - ScrollManager.maxReal.Y) / sfxDistance;
			}
			if (vol < 0.0f)
			{
				vol = 0.0f;
			}
			return vol;
		}
	}
}
