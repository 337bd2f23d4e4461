/*
 * Chooses background music and cross-fades between tracks. Init builds the track library from the
 * tracks table and hooks the media state event. Each Update works out a desired track from a chain
 * of checks, where later checks overwrite earlier ones: ambient layer, boss arena, colosseum,
 * nearby mages, gauntlet, intro or outro or camp, then game state. SetMusic records the result as
 * goalTrack, and -1 means silence. When goalTrack differs from currentTrack, the playing song
 * fades out and the new one starts at zero volume. Otherwise vol eases toward the target factor
 * volf.
 */
using System;
using System.Collections.Generic;

using Common;

using ProjectMage.config;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.map.arena;

using Tordalia.sfx;

namespace ProjectMage.sfx
{
	public class Music
	{
		public const int TRACK_CAMP = 0;
		public const int TRACK_END_ASCEND = 1;
		public const int TRACK_END_DEVOUR = 2;
		public const int TRACK_INTRO = 3;
		public const int TRACK_BOSS_FINAL = 4;
		public const int TRACK_AMB_CAVE = 5;
		public const int TRACK_AMB_IMPERFECT = 6;
		public const int TRACK_AMB_TEMPLE = 7;
		public const int TRACK_BOSS = 8;
		public const int TRACK_BOSS2 = 9;
		public const int TRACK_HUNT = 10;
		public const int TRACK_HUNT2 = 11;
		public const int TRACK_MENU = 12;
		public const int TRACK_PURSUIT = 13;
		public const int TRACK_AMB_DESERT = 14;
		public const int TRACK_AMB_MOUNTAIN = 15;
		public const int TRACK_AMB_SWAMP = 16;
		public const int TRACK_AMB_COPSE = 17;
		public const int TRACK_AMB_CAVE2 = 18;
		public const int TRACK_AMB_CHOIR = 19;

		/// <summary>
		/// Track objects keyed by track id, filled by Init.
		/// </summary>
		public static Dictionary<int, Track> library = null;
		private static Rand Rand = new Rand();

		public static bool isInited = false;
		public static bool isReady = false;

		/// <summary>
		/// currentTrack is the song handed to MediaPlayer and goalTrack the one requested; -1 means
		/// none, and Init sets both to -1.
		/// </summary>
		private static int currentTrack = 0;
		private static int goalTrack = 0;
		
		public const string MUSIC = "Music";
		public const string FILTER = "Filter";
		/// <summary>
		/// Fade level that is multiplied by the track's own volume and the bgm setting before
		/// reaching MediaPlayer.
		/// </summary>
		private static float vol = 0.0f;
		public static float ambientFrame;
		public static int debugMasterVol;
		private static float musicVol;
		/// <summary>
		/// Cached by MediaPlayer_MediaStateChanged and read by Update to decide between starting
		/// and fading.
		/// </summary>
		private static MediaState mediaState;

		/// <summary>
		/// volChangeSpeed is the fade rate per second. hipri raises the fade-in rate to 10 when
		/// nothing is current.
		/// </summary>
		private struct TrackData
		{
			public int id;
			public string name;
			public float volChangeSpeed;
			public bool hipri;

			public TrackData(int id, string name, float volChangeSpeed, bool hipri)
			{
				this.id = id;
				this.name = name;
				this.volChangeSpeed = volChangeSpeed;
				this.hipri = hipri;
			}
		}

		private static TrackData[] tracks = new TrackData[]
		{
			new TrackData(TRACK_CAMP, "camp", 0.5f, false),
			new TrackData(TRACK_END_ASCEND, "end_ascend", 1.0f, false),
			new TrackData(TRACK_END_DEVOUR, "end_devour", 1.0f, false),
			new TrackData(TRACK_INTRO, "intro", 1.0f, false),
			new TrackData(TRACK_BOSS_FINAL, "boss_final", 1.0f, true),
			new TrackData(TRACK_AMB_CAVE, "amb_cave", 1.0f, false),
			new TrackData(TRACK_AMB_IMPERFECT, "amb_imperfect", 1.0f, false),
			new TrackData(TRACK_AMB_TEMPLE, "amb_temple", 1.0f, false),
			new TrackData(TRACK_BOSS, "boss", 1.0f, true),
			new TrackData(TRACK_BOSS2, "boss2", 1.0f, true),
			new TrackData(TRACK_HUNT, "hunt", 1.0f, true),
			new TrackData(TRACK_HUNT2, "hunt2", 1.0f, true),
			new TrackData(TRACK_MENU, "menu", 1.0f, false),
			new TrackData(TRACK_PURSUIT, "pursuit", 0.1f, false),
			new TrackData(TRACK_AMB_DESERT, "amb_desert", 1.0f, false),
			new TrackData(TRACK_AMB_MOUNTAIN, "amb_mountain", 1.0f, false),
			new TrackData(TRACK_AMB_SWAMP, "amb_swamp", 1.0f, false),
			new TrackData(TRACK_AMB_COPSE, "amb_copse", 1.0f, false),
			new TrackData(TRACK_AMB_CAVE2, "amb_cave2", 1.0f, false),
			new TrackData(TRACK_AMB_CHOIR, "amb_choir", 1.0f, false)
		};

		public static void Init(ContentManager Content)
		{
			// Subscribed on each Init call.
			MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;

			library = new Dictionary<int, Track>();
			foreach (TrackData t in tracks)
			{
				library[t.id] = new Track(t.name, false, Content, t.volChangeSpeed, t.hipri);
			}

			Update(0.0f, 0.0f);
			currentTrack = -1;
			goalTrack = -1;
			vol = 0.0f;
			debugMasterVol = 100;

			// At zero volume, the play-then-stop leaves MediaPlayer stopped with nothing audible.
			MediaPlayer.Volume = 0.0f;
			MediaPlayer.Play(library[TRACK_CAMP].song);
			MediaPlayer.Stop();

			isInited = true;
		}

		private static void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
		{
			mediaState = MediaPlayer.State;
		}

		/// <summary>
		/// Looks a name up in the tracks table; "-1" requests silence.
		/// </summary>
		public static void SetMusic(string s)
		{
			if (s == "-1")
			{
				SetMusic(-1);
			}
			for (int i = 0; i < tracks.Length; i++)
			{
				if (tracks[i].name == s)
				{
					SetMusic(tracks[i].id);
					break;
				}
			}
		}

		/// <summary>
		/// Only records the request; Update performs the switch.
		/// </summary>
		public static void SetMusic(int i)
		{
			goalTrack = i;
		}

		internal static void UpdateMusicVolume()
		{
			SetMusicVolume(vol);
		}

		internal static void SetMusicVolume(float vol)
		{
			try
			{
				// The bgm setting applies squared: bgm 5 gives (0.5)^2 = 0.25, so vol 0.8 plays at
				// 0.2. Exceptions are logged, not thrown.
				MediaPlayer.Volume = vol * (ConfigMgr.bgm / 10f) * (ConfigMgr.bgm / 10f);
			}
			catch (Exception except) { NetworkMgr.Instance.LogError("SetMusicVolume exception.", except.Message); }
		}

		public static void Update(float frameTime, float realTime)
		{
			if (!isInited) return;

			int newTrack = -1;
			float volf = 1.0f;

			int ambientLayer = -1;
			if (player.PlayerMgr.GetMainPlayer() != null)
			{
				Character mainChar = player.PlayerMgr.GetMainPlayer().GetCharacter();
				if (mainChar != null)
				{
					// Layer 20 units above the main character picks an ambient track by the
					// layer's name; names not listed leave newTrack at -1.
					ambientLayer = CharCols.GetLayer(mainChar.loc + new Vector2(0.0f, -20.0f));
				}
			}
			int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.active;
			if (ambientLayer > -1)
			{
				switch (SalmonMaps.map.LayerTintCatalog.layerTintData[ambientLayer].name)
				{
					case "Desert":
						newTrack = TRACK_AMB_DESERT; break;
					case "Mountain":
						newTrack = TRACK_AMB_MOUNTAIN; break;
					case "Mire":
					case "Underground City":
						newTrack = TRACK_AMB_SWAMP; break;
					case "Spiritwoods":
						newTrack = TRACK_AMB_COPSE; break;
					case "Cave":
					case "Swampcave":
					case "Mountain Cave":
					case "Outdoor Hub":
						newTrack = TRACK_AMB_CAVE; break;
					case "Bogfort":
					case "Outdoor Cellar":
					case "Outdoor Dungeon":
					case "Dungeon":
					case "Sunken House":
						newTrack = TRACK_AMB_CAVE2; break;
					case "Sandtemple":
					case "BlueTemple":
					case "Alien Dungeon":
					case "Inner Temple":
						newTrack = TRACK_AMB_TEMPLE; break;
					case "Spirittemple":
						newTrack = TRACK_AMB_IMPERFECT; break;
					case "Cultist Dungeon":
					case "Outdoor Cult Dungeon":
						newTrack = TRACK_AMB_CHOIR; break;
					default:
						break;
				}
			}

			if (arenaIdx > -1)
			{
				// Boss arenas default to TRACK_BOSS; listed boss names switch it, and the last
				// match in the boss list wins. If no boss has dyingFrame <= 0, including an empty
				// list, music goes silent.
				newTrack = TRACK_BOSS;
				List<int> boss = GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].boss;
				bool isBossAlive = false;
				foreach (int charIdx in boss)
				{
					Character c = CharMgr.character[charIdx];
					switch (Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].name)
					{
						case "huntsman":
						case "mummy":
						case "treeheart":
						case "bluedragon":
						case "skylord":
						case "healer":
						case "healempty":
						case "healpot":
							newTrack = TRACK_BOSS2;
							break;
						case "messiah":
							newTrack = TRACK_BOSS_FINAL;
							break;
					}

					if (c.dyingFrame <= 0.0f)
					{
						isBossAlive = true;
					}
				}
				if (!isBossAlive)
				{
					newTrack = -1;
				}
			}

			if (ColosseumMgr.IsActive && ColosseumMgr.State == ColosseumMgr.ColosseumState.Combat)
			{
				newTrack = TRACK_HUNT2;
			}

			ambientFrame += realTime;

			// A mood goal track is kept when nothing else was chosen.
			if (newTrack == -1 && goalTrack > -1 && library[goalTrack].mood)
			{
				newTrack = goalTrack;
			}

			for (int i = 0; i < GameSessionMgr.gameSession.mageMgr.mage.Length; i++)
			{
				ProjectMage.gamestate.mage.Mage mage = GameSessionMgr.gameSession.mageMgr.mage[i];
				// A mage past half its cycles whose box middle lies within 1500 X and 900 Y of the
				// scroll centre triggers TRACK_PURSUIT. In a boss arena its element picks HUNT or
				// HUNT2 whatever the distance; later mages overwrite earlier ones.
				if (mage.exists && mage.cycle > mage.totalCycles / 2)
				{
					Character c = CharMgr.character[mage.charIdx];
					Bestiary.monsters.MonsterDef md = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
					Vector2 v = c.loc + new Vector2(0.0f, md.boxHeight * -0.5f) - ScrollManager.scroll;
					float hw = 1500.0f;
					float hh = 900.0f;

					if (v.X > -hw && v.X < hw && v.Y > -hh && v.Y < hh)
					{
						newTrack = TRACK_PURSUIT;
					}

					if (arenaIdx > -1)
					{
						switch (md.gameMonster.GetElem(c))
						{
							case Tordalia.gamedef.def.Elements.Burn:
							case Tordalia.gamedef.def.Elements.Winter:
							case Tordalia.gamedef.def.Elements.Electric:
							case Tordalia.gamedef.def.Elements.Aether:
							case Tordalia.gamedef.def.Elements.Life:
							case Tordalia.gamedef.def.Elements.Earth:
							case Tordalia.gamedef.def.Elements.Mind:
							case Tordalia.gamedef.def.Elements.Toxic:
							case Tordalia.gamedef.def.Elements.Flame:
							case Tordalia.gamedef.def.Elements.Rime:
							case Tordalia.gamedef.def.Elements.Lightning:
								newTrack = TRACK_HUNT; break;
							default:
								newTrack = TRACK_HUNT2; break;
						}
					}
				}
			}

			if (gamestate.arenastate.GauntletMgr.IsActive)
			{
				newTrack = TRACK_AMB_DESERT;
				// Gauntlet phase 0 escalates by highestSpawned: 3 or more gives hunt, 1 to 2
				// pursuit, 0 desert; other phases stay on desert.
				int phase = GameSessionMgr.gameSession.gauntletMgr.phase;
				if (phase == 0)
				{
					int highestSpawned = GameSessionMgr.gameSession.gauntletMgr.highestSpawned;
					if (highestSpawned >= 3)
					{
						newTrack = TRACK_HUNT;
					}
					else if (highestSpawned > 0)
					{
						newTrack = TRACK_PURSUIT;
					}
					else
					{
						newTrack = TRACK_AMB_DESERT;
					}
				}
				else
				{
					newTrack = TRACK_AMB_DESERT;
				}
			}

			// Before intro phase 6, the intro track plays only in phases 0 to 1 or if already
			// playing. Past frame 39, volf fades from 1 toward 0.4 over one frame unit (39.5 gives
			// 0.7) and holds at 0.4 after 40.
			if (IntroManager.active && IntroManager.phase < 6)
			{
				if (arenaIdx > -1)
					newTrack = TRACK_BOSS2;
				else if (IntroManager.phase < 2)
				{
					newTrack = TRACK_INTRO;
				}
				else 
				{
					if (currentTrack == TRACK_INTRO)
					{
						newTrack = TRACK_INTRO;
						if (IntroManager.frame > 40.0f)
						{
							volf = 0.4f;
						}
						else if (IntroManager.frame > 39.0f)
						{
							volf = 1.0f - (IntroManager.frame - 39.0f) * 0.6f;
						}
					}
					else
					{
						newTrack = -1;
					}
				}
			}
			else if (gamestate.outro.OutroManager.active)
			{
				// Outro keeps the menu track if it is already playing; outroType 1 picks ascend,
				// any other value devour.
				if (currentTrack == TRACK_MENU)
				{
					newTrack = TRACK_MENU;
				}
				else if (gamestate.outro.OutroManager.outroType == 1)
				{
					newTrack = TRACK_END_ASCEND;
				}
				else
				{
					newTrack = TRACK_END_DEVOUR;
				}
			}
			else if (arenaIdx <= -1 && GameSessionMgr.gameSession.currentArea == 0 && player.PlayerMgr.GetMainPlayer() != null)
			{
				// In area 0 outside arenas, any indoors value above 0 silences the camp track.
				if (player.PlayerMgr.GetMainPlayer().camMgr.indoors > 0.0f)
				{
					newTrack = -1;
				}
				else
				{
					newTrack = TRACK_CAMP;
				}
			}

			// Game state overrides everything above: silence while intro loading, and the menu
			// track in menus except during a world warp.
			switch (GameState.state)
			{
				case GameState.STATE_INTRO_LOADING:
					newTrack = -1;
					break;
				case GameState.STATE_MENU:
					newTrack = TRACK_MENU;
					if (GameSessionMgr.gameSession.worldWarpFrame > 0.0f)
					{
						newTrack = -1;
					}
					break;
			}

			if (newTrack == TRACK_AMB_COPSE)
			{
				SalmonMaps.map.Map map = GameSessionMgr.gameSession.mapMgr.map;
				Vector2 scroll = ScrollManager.scroll;
				float frac = 1.0f;
				// The copse track fades in with depth: scroll.Y below a quarter of yUnits * 48
				// gives 0, up to half ramps linearly. E.g. yUnits 100 gives 4800, and scroll.Y
				// 1800 gives (1800 - 1200) / 1200 = 0.5.
				if (scroll.Y < map.yUnits * 48.0f * 0.25f)
				{
					frac = 0.0f;
				}
				else if (scroll.Y < map.yUnits * 48.0f * 0.5f)
				{
					frac = (scroll.Y
						- map.yUnits * 48.0f * 0.25f)
						/ (map.yUnits * 48.0f * 0.25f);
				}
				volf *= frac;
			}

			SetMusic(newTrack);

			// Fade speed comes from the current track, or from the goal when nothing is current,
			// with a hipri goal forcing 10.
			float chSpd = 1.0f;
			if (currentTrack > -1)
				chSpd = library[currentTrack].volChangeSpeed;
			else if (goalTrack > -1)
			{
				chSpd = library[goalTrack].volChangeSpeed;
				if (library[goalTrack].hipri)
					chSpd = 10.0f;
			}

			if (goalTrack != currentTrack)
			{
				// When stopped, the goal starts at once at vol 0. When playing, vol drops by chSpd
				// per second and the switch happens on reaching 0. Other media states do nothing
				// this frame, and a goal of -1 leaves nothing started.
				switch (mediaState)
				{
					case MediaState.Stopped:
						currentTrack = goalTrack;
						if (currentTrack > -1)
						{
							vol = 0.0f;
							MediaPlayer.Play(library[currentTrack].song);
							musicVol = library[currentTrack].volume;
							SetMusicVolume(vol * musicVol);
						}
						break;
					case MediaState.Playing:
						vol -= realTime * chSpd;
						if (vol <= 0.0f)
						{
							vol = 0.0f;
							MediaPlayer.Stop();
							currentTrack = goalTrack;
							if (currentTrack > -1)
							{
								MediaPlayer.Play(library[currentTrack].song);
								musicVol = library[currentTrack].volume;
								SetMusicVolume(vol * musicVol);
							}
						}
						else
						{
							SetMusicVolume(vol * musicVol);
						}

						break;
				}
			}
			else
			{
				// With the request already current but playback stopped, the end tracks chain into
				// the menu track; any other stop clears both to -1 so a later request can start
				// afresh.
				if (mediaState != MediaState.Playing && (goalTrack == TRACK_END_ASCEND || goalTrack == TRACK_END_DEVOUR))
				{
					currentTrack = goalTrack = TRACK_MENU;
					vol = 0.0f;
					MediaPlayer.Play(library[currentTrack].song);
					musicVol = library[currentTrack].volume;
					SetMusicVolume(vol * musicVol);
				}
				else if (mediaState != MediaState.Playing)
				{
					currentTrack = goalTrack = -1;
				}

				// vol steps toward volf from either side by chSpd * realTime and is clamped at
				// volf, e.g. 0.5 * 0.1 = 0.05 per step.
				if (vol < volf)
				{
					vol += realTime * chSpd;
					if (vol > volf)
					{
						vol = volf;
					}
				}

				if (vol > volf)
				{
					vol -= realTime * chSpd;
					if (vol < volf)
					{
						vol = volf;
					}
				}

				SetMusicVolume(vol * musicVol);
			}
		}

	}
}
