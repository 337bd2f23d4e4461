/*
 * Keeps a static first-in-first-out queue of StorageJobs; callers add jobs through the helper
 * methods, and Update, called each frame, starts at most one at a time. Init must run before any
 * AddJob or Update. busy is set when a job starts and cleared by that job's worker thread, both
 * under jobSemaphore, so the next job waits for the previous one to end. saving stays true from
 * the first write job started until Update next finds the queue empty.
 */
using System.Collections.Generic;
using System.Text;
using System;

using ProjectMage.config;
using ProjectMage.gamestate;
using ProjectMage.player;

namespace ProjectMage.storage {
	public class StorageJobMgr {
		public static float TIME_OUT_MAX = 2f;

		private static List<StorageJob> storageJob;
		public static bool saving;
		public static bool busy;
		public static bool jobWorking;
		public static int topJob;
		/// <summary>
		/// Reduced by frame time in Update only while positive, so it can end slightly below zero.
		/// </summary>
		public static float timeOut;

		public const int TIMEOUT_TICKS = 1000;

		/// <summary>
		/// Used only as the lock object shared with StorageJob's worker threads.
		/// </summary>
		public static StringBuilder jobSemaphore;
		private const bool THREADED = true;

		public static void Init() {
			jobSemaphore = new StringBuilder("semaphore");
			storageJob = new List<StorageJob>();
		}

		public static void SaveOneLocal(Player p, bool resetSavedTime=true) {
			// Players with a negative active slot are not saved, though the saved time still
			// updates.
			if (p.playerSaveList.activeDataIdx >= 0) {
				AddJob(StorageJob.JOB_WRITE_CHAR_SAVE, p.ID, p.playerSaveList.activeDataIdx, p);
			}
			
			// Saved locally
			if (resetSavedTime) {
				GameState.lastSavedTime = DateTime.Now;
			}
		}

		public static void SaveAllLocal() {
			SaveOneLocal(PlayerMgr.GetMainPlayer(), false);
			if (PlayerMgr.IsLocalCoopMode()) {
				SaveOneLocal(PlayerMgr.GetLocalCoopPlayer(), false);
			}

			// Everyone saved locally
			GameState.lastSavedTime = DateTime.Now;
		}

		public static void DeleteOne(Player p) {
			AddJob(StorageJob.JOB_WRITE_DELETE_CHAR, p.ID, p.playerSaveList.activeDataIdx, p);
		}

		public static void ReadCharSave(Player p) {
			// Ignored while a read is already requested, so repeated calls queue only one read;
			// the job clears readRequested when it finishes.
			if (p.playerSaveList.readRequested == false) {
				p.playerSaveList.readComplete = false;
				p.playerSaveList.readRequested = true;
				AddJob(StorageJob.JOB_READ_CHAR_SAVE, p.ID);
			}
		}

		public static void ReadLastChar(int gamepadIdx) {
			AddJob(StorageJob.JOB_READ_LAST_CHAR, GetPlayerIdx(gamepadIdx));
		}
		public static void SaveLastChar(int gamepadIdx, int lastChar) {
			AddJob(StorageJob.JOB_WRITE_LAST_CHAR, GetPlayerIdx(gamepadIdx), lastChar);
		}

		/// <summary>
		/// The player holding the gamepad, whose save storage keeps its last.dat; the main player
		/// when no player holds it.
		/// </summary>
		private static int GetPlayerIdx(int gamepadIdx) {
			for (int i = 0; i < PlayerMgr.player.Length; i++) {
				if (PlayerMgr.player[i].inputProfile.gamepadIdx == gamepadIdx) {
					return i;
				}
			}
			return PlayerMgr.GetMainPlayer().ID;
		}

		public static void AddJob(int job, int playerIdx, int dataIdx, Player player) {
			StorageJob newJob = new StorageJob(job, playerIdx, dataIdx, player);
			storageJob.Add(newJob);
		}
		public static void AddJob(int job, int playerIdx, int dataIdx) {
			StorageJob newJob = new StorageJob(job, playerIdx, dataIdx);
			storageJob.Add(newJob);			
		}
		public static void AddJob(int job, int playerIdx) {
			// Jobs without a slot use -1 as dataIdx.
			StorageJob newJob = new StorageJob(job, playerIdx, -1);
			storageJob.Add(newJob);			
		}

		public static void Update(float frameTime) {
			if (timeOut > 0) {
				timeOut -= frameTime;
			}

			lock (jobSemaphore) {
				if (busy == true) {
					return;
				}
				if (storageJob.Count > 0) {
					topJob = storageJob[0].job;
					busy = true;

					// The job runs on a copy, so the queued entry can be removed at once.
					StorageJob j = new StorageJob(storageJob[0]);
					if (j.job == StorageJob.JOB_WRITE_CHAR_SAVE || j.job == StorageJob.JOB_WRITE_CONFIG || j.job == StorageJob.JOB_WRITE_DELETE_CHAR) {
						if (saving == false) {
							saving = true;
						}
					}

					storageJob.RemoveAt(0);
					j.Work();
				} else {
					if (saving == true) {
						saving = false;
					}
				}
			}

			// A pending config change is written on the main thread each frame, apart from the job
			// queue.
			if (ConfigMgr.newConfig) {
				ConfigMgr.newConfig = false;
				ConfigMgr.Write();
			}
		}
	}
}
