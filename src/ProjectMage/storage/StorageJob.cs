/*
 * Describes one queued save-data operation and runs it on its own thread. StorageJobMgr copies the
 * queued job with the copy constructor and calls Work, which waits for texture loading to end,
 * runs Process, then clears the manager's busy and jobWorking flags under jobSemaphore so the next
 * job can start. Process runs three passes keyed on the job code: mount the save directory, do the
 * read or write, then commit if anything was written and unmount. A character write carries a
 * snapshot of the player taken when the job is built, so later changes to the live player do not
 * reach the file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel.Design;

using Common;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.texturesheet;
using ProjectMage.config;
using ProjectMage.player.save;
using System.Threading;

namespace ProjectMage.storage {
	public class StorageJob {
		/// <summary>
		/// Job codes used as the switch keys in Process; any other value throws there.
		/// </summary>
		public const int JOB_WRITE_CHAR_SAVE = 0;
		public const int JOB_WRITE_CONFIG = 1;
		public const int JOB_READ_CHAR_SAVE = 2;
		public const int JOB_READ_CONFIG = 3;
		public const int JOB_WRITE_DELETE_CHAR = 4;
		public const int JOB_READ_LAST_CHAR = 5;
		public const int JOB_WRITE_LAST_CHAR = 6;

		public int job;
		public int playerIdx;
		/// <summary>
		/// Save slot for character jobs, or the slot index stored by the last-character write; -1
		/// when the manager is given none.
		/// </summary>
		public int dataIdx;

		/// <summary>
		/// Player snapshot used by writes; null for jobs built without a player.
		/// </summary>
		PlayerSave storagePlayerSave;

		/// <summary>
		/// Set only by the worker thread at the end of ThreadedWork, under jobSemaphore.
		/// </summary>
		public bool workComplete;

		private static Rand Rand = new Rand();

		public static String GetSaveDir() {
			return Path.Combine(PlatformMgr.Instance.GetSavePath(), "savedata");
        }
		
		/// <summary>
		/// Deep-copies the snapshot, so the job run on the worker thread owns data separate from
		/// the queued one; workComplete starts again at false.
		/// </summary>
		public StorageJob(StorageJob copyJob) {
			if (copyJob.storagePlayerSave != null) {
				storagePlayerSave = new PlayerSave(copyJob.storagePlayerSave.saveIdx, copyJob.storagePlayerSave.ID);
				storagePlayerSave.CopyFromPlayerSave(copyJob.storagePlayerSave);
			}
			workComplete = false;
			this.job = copyJob.job;
			this.playerIdx = copyJob.playerIdx;
			this.dataIdx = copyJob.dataIdx;
		}

		public StorageJob(int job, int playerIdx, int dataIdx) {
			Init(job, playerIdx, dataIdx, null);
		}

		public StorageJob(int job, int playerIdx, int dataIdx, Player player) {
			Init(job, playerIdx, dataIdx, player);
		}

		public void Init(int job, int playerIdx, int dataIdx, Player player) {
			workComplete = false;

			this.job = job;
			this.playerIdx = playerIdx;
			this.dataIdx = dataIdx;

			// Reusing Init without a player drops any earlier snapshot.
			if (player != null) {
				storagePlayerSave = new PlayerSave(dataIdx, player);
				storagePlayerSave.CopyFromPlayer(player);
			}else if(storagePlayerSave != null) {
				// No longer necessary;
				storagePlayerSave = null;
			}
			// Only logged; the job is still built.
			if (job == JOB_WRITE_CHAR_SAVE && storagePlayerSave == null) {
				ProjectMage.hud.GameConsole.WriteLine("Fatal write error: player and equipment must not be null.", true);
			}			
		}

		/// <summary>
		/// Returns at once; completion shows through workComplete and StorageJobMgr.busy.
		/// </summary>
		public void Work() {
			Thread t = new Thread(this.ThreadedWork);
			t.Start();
		}
		
		private void ThreadedWork() {
			ProjectMage.hud.GameConsole.WriteLine("Starting work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + "...", true);

			// Polls with a random 10 to 100 ms sleep until textures have finished loading.
			while (Textures.loading == true) {
				Thread.Sleep(Rand.GetRandomInt(10, 100));
			}

			StorageJobMgr.jobWorking = true;
			ReaderWriterLockSlim r = new ReaderWriterLockSlim();
			r.EnterWriteLock();
			try {
				Process();
			} catch (Exception e) {
				Console.WriteLine("Storage Job Exception! " + e.Message);
				if (job == JOB_READ_CHAR_SAVE) {
					PlayerSaveList saveList = PlayerMgr.player[playerIdx].playerSaveList;
					saveList.readComplete = true;
					saveList.readRequested = false;
					saveList.readSuccess = false;
				}
                PlatformMgr.Instance.UnMountSave(PlayerMgr.GetMainPlayer());
			} finally {
				r.ExitWriteLock();
			}

			// Give the main thread some room
			Thread.Sleep(100);

			// Update reads busy under the same lock, so it sees all three flags change together.
			lock (StorageJobMgr.jobSemaphore) {
				workComplete = true;
				StorageJobMgr.busy = false;
				StorageJobMgr.jobWorking = false;
			}

			ProjectMage.hud.GameConsole.WriteLine("Finished work thread for P[" + playerIdx + "]: " + job + ": " + dataIdx + ".", true);			
		}

		public void Process() {
			// Marks jobs that wrote data; it decides whether CommitSave runs before unmounting.
			bool committed = false;
			ProjectMage.hud.GameConsole.WriteLine("Process Job: " + job, true);

			// Mount drive for writing
			String saveDir = null;
			// Character-save and last-char jobs mount a save dir.
			switch (job) {
				case JOB_WRITE_CHAR_SAVE:
				case JOB_READ_CHAR_SAVE:
                case JOB_WRITE_DELETE_CHAR:
				case JOB_READ_LAST_CHAR:
				case JOB_WRITE_LAST_CHAR:
                    saveDir = PlatformMgr.Instance.MountSave(PlayerMgr.player[playerIdx], GetSaveDir());

                    // A null or empty mount result ends the job without unmounting; a character
                    // read is marked complete but unsuccessful.
                    if (string.IsNullOrEmpty(saveDir)) {
						// Fail
						ProjectMage.hud.GameConsole.WriteLine("Failed to mount save! Can't process storage job.", true);
						if (job == JOB_READ_CHAR_SAVE) {
							// We failed this big time. Should not activate the game that is stored in the handle!
							PlayerSaveList saveList = PlayerMgr.player[playerIdx].playerSaveList;
							saveList.readComplete = true;
							saveList.readRequested = false;
							saveList.readSuccess = false;
						}
						return;
					}
					break;
				case JOB_WRITE_CONFIG:
				case JOB_READ_CONFIG:
					break;
				default:
					ProjectMage.hud.GameConsole.WriteLine("Unhandled storage job type!", true);
					// Unknown job codes throw here, and ThreadedWork catches it.
					throw new Exception("Unhandled storage job type!");
			}

			// Do the job
			switch (job) {
				case JOB_WRITE_CHAR_SAVE:
				case JOB_WRITE_DELETE_CHAR:
                    BinaryWriter bw;
					committed = true;					
					// A delete overwrites the save file with a single zero int rather than
					// removing it.
					bool delete = (job == JOB_WRITE_DELETE_CHAR);

					GameStateManager.Saving();
                    // While input recording is on nothing is written, yet the job still counts as
                    // committed.
                    if (GameInputRecorder.IsEnabled() == false) {
                        PlatformMgr.Instance.CreateDirectory(saveDir);
                        String fn = Path.Combine(saveDir, storagePlayerSave.saveName);
                        if (delete) {
                            bw = PlatformMgr.Instance.OpenFileWriter(fn);
                            bw.Write((int)0);
                        } else {
                            // Normal writes go to the name plus n; for a file x, xn is written,
                            // then File.Replace makes it x and keeps the old x as xb, or File.Move
                            // is used when no x exists yet.
                            bw = PlatformMgr.Instance.OpenFileWriter(fn + "n");
                            storagePlayerSave.Write(bw);
                        }
                        PlatformMgr.Instance.DoneFileWrite(bw, PlayerMgr.player[playerIdx]);
						bw.Close();

                        if (!delete) {
                            if (File.Exists(fn)) {
								File.Replace(fn + "n", fn, fn + "b");
							} else {
								File.Move(fn + "n", fn);
							}							
                        }
					}

					break;

				case JOB_READ_CHAR_SAVE: {
						Player player = PlayerMgr.player[playerIdx];

						GameStateManager.Loading();
                        PlatformMgr.Instance.CreateDirectory(saveDir);

						List<String> filenames = PlatformMgr.Instance.GetSaveFiles(saveDir, playerIdx);

						// readComplete stays false while the slots are being filled.
						player.playerSaveList.readComplete = false;
						// Slots are reset under playerSaveSemaphore with a 1000 ms wait; if the
						// lock times out the reset is skipped.
						if (Monitor.TryEnter(player.playerSaveList.playerSaveSemaphore, StorageJobMgr.TIMEOUT_TICKS)) {
							try {
								for (int i = 0; i < player.playerSaveList.playerSave.Length; i++) {
									player.playerSaveList.playerSave[i] = new PlayerSave(i, player);
								}
							} finally {
								Monitor.Exit(player.playerSaveList.playerSaveSemaphore);
							}
						}

						// At most six files are read, each into the slot of its list position.
						for (int i = 0; i < filenames.Count && i < 6; i++) {
							bool fail = true;

							PlayerSave playerSave = new PlayerSave(i, player);
							// Each file is tried as named, then its b backup; the first read that
							// does not throw wins.
							for (int t = 0; t < 2; t++) {
								try {
									string filename;
									if (t == 0) {
										filename = filenames[i];
									} else {
										filename = filenames[i] + "b"; // Backup										
									}
									playerSave.Read(filename);

									fail = false;
								} catch (Exception e) {
									// This save was not legit.
									ProjectMage.hud.GameConsole.WriteLine(e.Message, true);
									continue;
								}
								break;
							}

							if (Monitor.TryEnter(player.playerSaveList.playerSaveSemaphore, StorageJobMgr.TIMEOUT_TICKS)) {
								try {
									// Only copy if we really read job
									if (job == JOB_READ_CHAR_SAVE) {
										// A slot whose file and backup both failed becomes a fresh
										// empty save.
										if (fail) {
											player.playerSaveList.playerSave[i] = new PlayerSave(i, player);                                            										
										} else {
											player.playerSaveList.playerSave[i].CopyFromPlayerSave(playerSave);
										}
									}
								} finally {
									Monitor.Exit(player.playerSaveList.playerSaveSemaphore);
								}
							}
						}
						// readSuccess is true even when some slots failed; those only show up as
						// empty saves.
						if (job == JOB_READ_CHAR_SAVE) {
							player.playerSaveList.readComplete = true;
							player.playerSaveList.readRequested = false;
							player.playerSaveList.readSuccess = true;
						}
						break;
					}
				case JOB_WRITE_CONFIG:
					committed = true;
                    // A negative playerIdx writes the config with no player.
                    ConfigMgr.WriteData(playerIdx >= 0 ? PlayerMgr.player[playerIdx] : null);
					break;
				case JOB_READ_CONFIG:
					break;
				case JOB_READ_LAST_CHAR:
					// A missing last.dat leaves lastDataIdx unchanged.
					if (File.Exists(Path.Combine(saveDir, "last.dat"))) {
						BinaryReader br = PlatformMgr.Instance.OpenFileReader(Path.Combine(saveDir, "last.dat"));
						PlayerMgr.player[playerIdx].playerSaveList.lastDataIdx = br.ReadInt32();
						br.Close();
					}
					break;
				case JOB_WRITE_LAST_CHAR:
					committed = true;					
					GameStateManager.Saving();
					PlatformMgr.Instance.CreateDirectory(saveDir);

					// last.dat holds a single int32, the slot from dataIdx, which
					// JOB_READ_LAST_CHAR reads back.
					bw = PlatformMgr.Instance.OpenFileWriter(Path.Combine(saveDir, "last.dat"));
					bw.Write(dataIdx);
					PlatformMgr.Instance.DoneFileWrite(bw, PlayerMgr.player[playerIdx]);
					bw.Close();
					break;
			}

			// Unmount drive
			switch (job) {
				case JOB_WRITE_CHAR_SAVE:
				case JOB_READ_CHAR_SAVE:
				case JOB_WRITE_DELETE_CHAR:
				case JOB_READ_LAST_CHAR:
				case JOB_WRITE_LAST_CHAR:
					// Only jobs that wrote are committed, but every mounted job is unmounted;
					// config jobs mounted nothing in the first pass and skip this one.
					if (committed) {
						PlatformMgr.Instance.CommitSave(PlayerMgr.player[playerIdx]);
					}
					PlatformMgr.Instance.UnMountSave(PlayerMgr.player[playerIdx]);                    
                    break;
				case JOB_WRITE_CONFIG:
					break;
				case JOB_READ_CONFIG:
					break;
			}
		}
	}
}
