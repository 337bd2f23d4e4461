/*
 * Loads game content on a background thread. StartLoad stores the content manager and graphics
 * device, then starts a thread that runs Preload's fixed setup sequence and afterwards serves a
 * queue of LoadTask objects until isRunning is cleared. Other threads call Load to enqueue a task
 * and then poll its GetIsComplete, while calls made on the loader thread itself run at once. The
 * queue is locked through Monitor on the queue object, and each task's result is locked through
 * its own lock object.
 */
using System.Collections.Generic;

namespace ProjectMage.loader {
    public class Loader {
        public static bool isLoadComplete {
            get { return loadComplete; }
        }

        public interface ILoadTask {
            bool Process();
        }

        /// <summary>
        /// The loader thread writes content and isComplete under lockObj, and a polling thread
        /// reads both under the same lock through GetIsComplete.
        /// </summary>
        public class LoadTask<T> : ILoadTask where T : class {
            private object lockObj = new object();
            private string assetName;
            private T content;
            private bool isComplete;

            public LoadTask(string assetName) {
                this.assetName = assetName;
            }
            public bool Process() {
                T newContent = Content.Load<T>(assetName);
                return CompleteTask(newContent);
            }
            /// <summary>
            /// Waits at most 1 ms for the lock; if the lock is busy, result stays null and false
            /// comes back, so callers treat false as not done yet and poll again.
            /// </summary>
            public bool GetIsComplete(out T result) {
                bool isSigned = false;
                result = null;
                bool success = false;
                System.Threading.Monitor.TryEnter(lockObj, 1, ref success);
                if(success) {
                    result = content;
                    isSigned = this.isComplete;
                    System.Threading.Monitor.Exit(lockObj);
                }
                return isSigned;
            }
            /// <summary>
            /// If the lock is not taken within 1000 ms, isComplete stays false and Process reports
            /// failure, so the task is queued again and the asset is loaded once more.
            /// </summary>
            private bool CompleteTask(T result) {
                bool success = false;
                System.Threading.Monitor.TryEnter(lockObj, 1000, ref success);
                if(success) {
                    this.content = result;
                    isComplete = true;
                    System.Threading.Monitor.Exit(lockObj);
                }
                return isComplete;
            }
        }

        static System.Threading.Thread loaderThread;
        public static bool isRunning;
        static bool loadComplete;

        static Queue<ILoadTask> taskQueue = new Queue<ILoadTask>();

        public static Common.ContentManager Content;
        public static Common.GraphicsDevice GraphicsDevice;

        /// <summary>
        /// Queued tasks wait until Preload returns, so a Load from another thread during startup
        /// sits behind the whole preload sequence.
        /// </summary>
        public static void ThreadedLoad() {
            Preload();
            ProcessTasks();
        }

        /// <summary>
        /// The lock is held only around Dequeue and Enqueue, so a slow asset load never blocks
        /// callers of Load; the 1 ms sleep keeps an empty queue from spinning the thread.
        /// </summary>
        static void ProcessTasks() {
            while(isRunning) {
                while(taskQueue.Count > 0) {
                    bool success = false;
                    ILoadTask loadTask = null;
                    // On a lock timeout loadTask stays null, and the break sends the thread to
                    // sleep before it tries again.
                    System.Threading.Monitor.TryEnter(taskQueue, 1000, ref success);
                    if(success) {
                        loadTask = taskQueue.Dequeue();
                        System.Threading.Monitor.Exit(taskQueue);
                    }
                    if(loadTask == null) {
                        break;
                    }
                    // A failed task goes to the back of the queue, retrying the lock until it is
                    // taken, and the break makes the thread sleep before the next attempt.
                    if(!loadTask.Process()) {
                        bool complete = false;
                        do {
                            success = false;
                            System.Threading.Monitor.TryEnter(taskQueue, 1000, ref success);
                            if(success) {
                                taskQueue.Enqueue(loadTask);
                                complete = true;
                                System.Threading.Monitor.Exit(taskQueue);
                            }
                        } while(!complete);
                        break;
                    }
                }
                System.Threading.Thread.Sleep(1);
            }
        }

        public static void StartLoad(Common.ContentManager ContentManager, Common.GraphicsDevice dev) {
            isRunning = true;
            Content = ContentManager;
            GraphicsDevice = dev;
            loaderThread = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadedLoad));
            loaderThread.Start();
        }

        /// <summary>
        /// Only clears the flag; the thread leaves ProcessTasks at its next outer pass and is not
        /// joined, and a Preload still in progress runs to its end first.
        /// </summary>
        public static void OnExiting() {
            isRunning = false;
        }
        
        /// <summary>
        /// Order matters where steps share state: MapAmbient.Init reads Sound.soundMgr and
        /// Sound.sfxIdx, and LayerTintCatalog.Read follows its Init. loadComplete is set only after
        /// the last step, so isLoadComplete stays false until all of this has returned.
        /// </summary>
        public static void Preload() {
            ProjectMage.storage.StorageJobMgr.Init();

            ProjectMage.hud.GameConsole.Init();

            Cyrira.character.script.ScriptCommandParser.Init();

            Chronicler.dialog.DialogMgr.Init();

            ProjectMage.character.trigs.CharTrigMgr.Init();

            ProjectMage.particles.ParticleCatalog.Init();

            ProjectMage.sfx.Sound.Init(Content);

            Chronicler.skilltree.SkillTree.Init();

            Bestiary.monsters.MonsterCatalog.Init();

            ProjectMage.gamestate.GameSessionMgr.Init(Content);

            Seltenix.UIFormat.UICatalog.Read("UIFormat/data/menu.zns");

            SalmonMaps.map.LayerTintCatalog.Init(Content, GraphicsDevice);

            SalmonMaps.map.LayerTintCatalog.Read("Map/data/layertint.zlt");

            ProjectMage.character.CharMgr.Init();

            Chronicler.missions.MissionCatalog.Read("Missions/data/missions.zms");

            Seltenix.hud.Text.Init(Content);

            ProjectMage.director.GameDraw.Init(GraphicsDevice, Content);

            Cyrira.character.draw.CharPhysicsSetSkirtDraw.Init(GraphicsDevice);
            Cyrira.character.draw.CharPhysicsSetClothDraw.Init(GraphicsDevice);

            ProjectMage.map.ambient.MapAmbient.Init();
            
            SalmonMaps.director.RefractDraw.Init(GraphicsDevice, Content);
            SalmonMaps.director.bloom.BloomComponent.Init(GraphicsDevice, Content);
            SalmonMaps.director.Water.Init(GraphicsDevice, Content);

            ProjectMage.sfx.Sound.soundMgr.Load();

            // Appends gfx/background0 through gfx/background4 in order, so with an empty list each
            // texture's index matches its number.
            for(int i = 0; i < 5; i++) {
                ProjectMage.map.MapMgr.mapBack.Add(Content.Load<Common.Texture2D>("gfx/background" + i));
            }

            Game1.nullTex = Content.Load<Common.Texture2D>("gfx/1x1");
            Seltenix.UIFormat.UIRender.interfaceTex = Content.Load<Common.Texture2D>("gfx/interface");
            Seltenix.UIFormat.UIRender.itemsTex = Content.Load<Common.Texture2D>("gfx/items");

            ProjectMage.texturesheet.Textures.Init(Content);
            LootHero.loot.LootCatalog.Init();
            LootHero.loot.LootCatalog.Read("Loot/data/loot.zls");
            ProjectMage.particles.ParticleManager.Init();

            ProjectMage.gamestate.mage.MageRuneSet.Init();

            ProjectMage.character.def.CharDefMgr.Init();

            Bestiary.monsters.MonsterCatalog.Read("Monsters/data/monsters.zms");

            ProjectMage.player.PlayerMgr.Init();

            ProjectMage.config.ConfigMgr.WriteData(null);

            loadComplete = true;
            System.Console.WriteLine("Load complete.");
        }

        /// <summary>
        /// On the loader thread the asset loads synchronously, so the task is already complete on
        /// return; on any other thread the task is queued, retrying the lock until it is taken, and
        /// the caller polls GetIsComplete for the result.
        /// </summary>
        public static LoadTask<T> Load<T>(string assetName) where T : class {
            LoadTask<T> loadTask = new LoadTask<T>(assetName);
            if(System.Threading.Thread.CurrentThread == loaderThread) {
                loadTask.Process();
            }
            else {
                bool success = false;
                do {
                    bool isLocked = false;
                    System.Threading.Monitor.TryEnter(taskQueue, 1000, ref isLocked);
                    if(isLocked) {
                        taskQueue.Enqueue(loadTask);
                        success = true;
                        System.Threading.Monitor.Exit(taskQueue);
                    }
                } while(!success);
            }
            return loadTask;
        }

        public static void Update() {
        }

        /// <summary>
        /// Opens the path directly on disk, read-only, not through Content; a missing file throws,
        /// and the caller must dispose the returned reader.
        /// </summary>
        public static System.IO.BinaryReader GetReader(string assetName) {
            return new System.IO.BinaryReader(System.IO.File.Open(assetName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
        }
        public static System.IO.StreamReader GetStreamReader(string assetName) {
            return new System.IO.StreamReader(System.IO.File.Open(assetName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
        }
    }
}
