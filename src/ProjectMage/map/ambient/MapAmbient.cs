/*
 * Plays looping ambience for the map layer the main player's camera is on. Init looks up nine
 * named sounds in the effects bank once, and Update, called each frame, replays every sound the
 * current layer's tint data flags each time 2.5 units of frame time have accumulated. While the
 * camera moves between layers, each sound flagged on the previous layer has its volume lowered as
 * the transition advances. The frame timer and the last transition value are per-instance state
 * carried between Update calls.
 */
namespace ProjectMage.map.ambient {
    public class MapAmbient {
        /// <summary>
        /// These are slots in sndIdx; each must be below TOTAL_SNDS, which has to equal the number
        /// of these constants.
        /// </summary>
        public const int SND_BUGS = 0;
        public const int SND_INTERIOR = 1;
        public const int SND_WINDY = 2;
        public const int SND_CAVE = 3;
        public const int SND_CAVE_WIND = 4;
        public const int SND_DESERT = 5;
        public const int SND_SWAMP = 6;
        public const int SND_MOUNTAIN = 7;
        public const int SND_ALIEN_BUGS = 8;


        /// <summary>
        /// Holds the bank indices resolved by Init and is shared by all instances; Update indexes
        /// it with the SND_ constants, so Init must run first.
        /// </summary>
        private static int[] sndIdx;
        public const int TOTAL_SNDS = 9;

        /// <summary>
        /// Time accumulated since the layer's sounds were last replayed; it is set to 2.5 when a
        /// layer change begins.
        /// </summary>
        public float frame;
        /// <summary>
        /// The camera's transition value from the previous Update, used to spot the moment a new
        /// transition starts.
        /// </summary>
        public float pLayerTransition;
        private SalmonMaps.map.Map map;

        /// <summary>
        /// Needs Sound.soundMgr and Sound.sfxIdx ready; each lookup is by name in the sfxIdx bank.
        /// </summary>
        public static void Init() {
            sndIdx = new int[TOTAL_SNDS];
            sndIdx[SND_BUGS] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "bugs");
            sndIdx[SND_INTERIOR] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "interior");
            sndIdx[SND_WINDY] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "windy");
            sndIdx[SND_CAVE] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "cave");
            sndIdx[SND_CAVE_WIND] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "cavewind");
            sndIdx[SND_DESERT] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "desert");
            sndIdx[SND_SWAMP] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "swamp");
            sndIdx[SND_MOUNTAIN] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "mountain");
            sndIdx[SND_ALIEN_BUGS] = ProjectMage.sfx.Sound.soundMgr.GetBankSoundIdx(ProjectMage.sfx.Sound.sfxIdx, "alienbugs");
        }

        public MapAmbient(SalmonMaps.map.Map map) {
            this.map = map;
        }

        public void Update(float frameTime) {
            ProjectMage.player.Player player = ProjectMage.player.PlayerMgr.GetMainPlayer();
            int curLayer = player.camMgr.curLayer;
            int prevLayer = player.camMgr.prevLayer;

            float layerFrame = player.camMgr.layerTransitionFrame;

            //crossfade layers
            if(curLayer != prevLayer) {
                // A transition has just begun when layerFrame has dropped below 1 after being at
                // least 1 on the last call. Setting frame to 2.5 makes the timer check below pass
                // on this same call (for example 2.5 + 0.016 = 2.516), so the new layer's sounds
                // start at once.
                if(layerFrame < 1 && pLayerTransition >= 1) {
                    this.frame = 2.5f;
                }
                // Fades the old layer's sounds as the transition advances: layerFrame 0.3 gives
                // volume 0.7, and layerFrame 1 gives silence. Only volume changes here; the new
                // layer's sounds are started by the timer below.
                float outVol = 1 - layerFrame;
                // Each of the nine flags is checked on its own, so a sound flagged on both layers
                // is turned down too.
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndBugs) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_BUGS], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndInterior) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_INTERIOR], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndWindy) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_WINDY], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndCave) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_CAVE], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndAlienBugs) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_ALIEN_BUGS], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndCaveWind) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_CAVE_WIND], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndDesert) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_DESERT], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndMountain) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_MOUNTAIN], outVol);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[prevLayer].sndSwamp) {
                    ProjectMage.sfx.Sound.soundMgr.SetPlayingSndVol(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_SWAMP], outVol);
                }
            }
            this.frame += frameTime;
            // Subtracting 2.5 rather than zeroing keeps the leftover time, so the replay interval
            // does not drift with frame length.
            if(frame > 2.5f) {
                frame -= 2.5f;
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndBugs) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_BUGS], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndInterior) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_INTERIOR], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndWindy) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_WINDY], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndCave) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_CAVE], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndSwamp) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_SWAMP], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndCaveWind) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_CAVE_WIND], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndDesert) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_DESERT], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndMountain) {
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_MOUNTAIN], Common.ScrollManager.scroll, false, -1);
                }
                if(SalmonMaps.map.LayerTintCatalog.layerTintData[curLayer].sndAlienBugs) {
                    // The alien bugs sound's Y is raised to at least yUnits * 48 * 0.5. With
                    // yUnits 40 and a scroll Y of 300 it plays at Y 960, while a scroll Y of 1200
                    // is used unchanged.
                    Common.Vector2 camRegion = Common.ScrollManager.scroll;
                    if(camRegion.Y < this.map.yUnits * 48 * 0.5f) {
                        camRegion.Y = this.map.yUnits * 48 * 0.5f;
                    }
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, sndIdx[SND_ALIEN_BUGS], camRegion, false, -1);
                }
            }
            // Stored after all checks so the next call compares against this frame's transition
            // value.
            this.pLayerTransition = layerFrame;
        }
    }
}
