using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Common;
using Common.gamestate;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.storage;
using ProjectMage.hud;

namespace ProjectMage.config
{
	public class ConfigMgr
	{


		/// <summary>
		/// File containing the serialized config values as consecutive "key=value" pairs
		/// </summary>
		const string CONFIG_FILENAME = "config.ini";

		/// <summary>
		/// File containing the serialized input values as consecutive "key=mapping1,mapping2,mapping3" pairs
		/// </summary>
		const string INPUT_FILENAME = "input.ini";

		// Config keys

		/// <summary>
		/// The icons the game uses for mapping names.
		/// </summary>
		const string GAMEPAD_ICONS = "gamepadicons";

		/// <summary>
		/// The display width to use in fullscreen mode.
		/// </summary>
		const string DISPLAY_WIDTH = "display_width";

		/// <summary>
		/// The display height to use in fullscreen mode.
		/// </summary>
		const string DISPLAY_HEIGHT = "display_height";

		/// <summary>
		/// Whether we should run the game in full screen.
		/// </summary>
		const string FULLSCREEN = "fullscreen";

		/// <summary>
		/// Whether we should use vsync.
		/// </summary>
		const string VSYNC = "vsync";

		const string FRAME_RATE_LOCK = "frameratelock";

		/// <summary>
		/// the hud scale fo the game
		/// </summary>
		const string HUDSIZE = "hudsize";
		const string HUDSIZE_HANDHELD = "hudsize_handheld";

		/// <summary>
		/// the amount of hud hints shown
		/// </summary>
		const string HUDVIS = "hudvis";

		/// <summary>
		/// the scale of the menus
		/// </summary>
		const string MENUSIZE = "menusize";
		const string MENUSIZE_HANDHELD = "menusize_handheld";

		/// <summary>
		/// the current sound effects value
		/// </summary>
		const string SFX = "sfx";

		/// <summary>
		/// the current bgm value
		/// </summary>
		const string BGM = "bgm";

		/// <summary>
		/// the current language of the game
		/// </summary>
		const string LANGUAGE = "language";

		/// <summary>
		/// whether or not vibration is enabled
		/// </summary>
		const string VIBRATION = "vibration";

		/// <summary>
		/// whether or not mouse control is enabled
		/// </summary>
		const string MOUSE_CONTROL = "mouse_control";

		/// <summary>
		/// whether or not debug mode is enabled
		/// </summary>
		const string DEBUG = "debug";

		/// <summary>
		/// the current ugclist
		/// </summary>
		const string UGCLIST = "ugclist";

		/// <summary>
		/// the button configuration
		/// </summary>
		const string BUTTON_CONFIG = "buttonconfig";

		const string DISABLE_INPUT = "disableinput";

		/// <summary>
		/// whether or not video record mode is enabled
		/// </summary>
		const string VID_RECORD_MODE = "vidrecordmode";

		const string SHOW_CONSOLE = "showconsole";

		const string HDR_RENDERTARGETS = "hdrrendertargets";

		const string DISABLE_MULTIPLAYER = "disablemultiplayer";

		const string MULTIPLAYER_PASSWORD = "multiplayerpassword";

		const string BLOOD = "blood";

		const string CUSTOM_ID = "custom";

		const string ACCESSIBLE_FONT = "accessiblefont";

		const string PLAYER_MARKERS = "playermarkers";

		const string HIDE_HELM = "hidehelm";

		const string CAM_ZOOM = "camzoom";
		const string CAM_ZOOM_HANDHELD = "camzoom_handheld";

		const string SCREEN_SHAKE = "screenshake";

		/// <summary>
		/// whether or not to allow crossplay and full range voice chat
		/// </summary>
		const string CROSSPLAY = "crossplay";

		/// <summary>
		/// the char we split the key and the value with
		/// </summary>
		const char EQUALS = '=';
		static char[] EQUALSARRAY = new char[] { '=' };

		// Graphics

		/// <summary>
		/// The display width to use in fullscreen mode.
		/// </summary>
		public static int displayWidth = 1280;
		/// <summary>
		/// The display height to use in fullscreen mode.
		/// </summary>
		public static int displayHeight = 720;
		/// <summary>
		/// Whether we should run the game in full screen.
		///  0: windowed
		///  1: fullscreen
		///  2: borderless windowed
		/// </summary>
		public static int fullScreen = 0;
		/// <summary>
		/// Whether we should use vsync.
		/// </summary>
		public static int vSync = 1;
		public static int frameRateLock = 60;

		// Audio

		/// <summary>
		/// effect volume on a scale of 0 to 10
		/// </summary>
		public static int sfx = 10;

		/// <summary>
		/// music volume on a scale of 0 to 10
		/// </summary>
		public static int bgm = 10;

		// Hud

		/// <summary>
		/// Hud Scale to display (one of the HUD_SIZE_ values)
		/// </summary>
		static int hudScale = 0;
		static int hudScale_handheld = 2;

		/// <summary>
		/// Hud visibility
		/// 0: normal
		/// 
		/// </summary>
		public static int hudVis = 0;

		// Menus

		static int menuScale = 0;
		static int menuScale_handheld = 2;

		/// <summary>
		/// button configuration
		/// 0: standard
		/// 1: "japanese"
		/// </summary>
		public static int buttonConfig = 0;

		/// <summary>
		/// controls whether we're in debug mode.
		/// 0: disabled
		/// 1: enabled
		/// </summary>
		public static int debug = 0;

		/// <summary>
		/// controls whether we're using mouse control.
		/// 0: disabled
		/// 1: enabled
		/// </summary>
		public static int mouseControl = 0;

		/// <summary>
		/// controls whether we're using vibration.
		/// 0: disabled
		/// 1: enabled
		/// </summary>
		public static int vibration = 1;

		public static int showConsole = 0;

		/// <summary>
		/// The graphics icons the game will use for UI.
		/// 0: xbox
		/// 1: playstation
		/// </summary>
		public static int gamepadIcons = 2;

		/// <summary>
		/// current language being used
		/// </summary>
		public static int language = 0;

		public static int disableInput = 0;

		public static int vidRecordMode = 0;

		public static SurfaceFormat surfaceFormat = SurfaceFormat.Null;

		public static bool disableMultiplayer = false;

		public static string multiplayerPassword = "";

		public static bool newConfig = false;

		public static bool blood = true;

		public static string customId = CreateCustomId();

		public static bool accessiblefont = false;

		public static int playerMarkers = PLAYER_MARKERS_COOP_ONLY;

		public static bool hideHelm = false;

		private static int camZoom = camZoomMin;
		private static int camZoom_handheld = camZoomMin;

		public static int screenShake = 2;

		public static int crossplay = 1;

		public static int HudScale
		{
			get
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					return hudScale_handheld;
				}
				else
				{
					return hudScale;
				}
			}
			set
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					hudScale_handheld = value;
				}
				else
				{
					hudScale = value;
				}
			}
		}

		public static int MenuScale
		{
			get
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					return menuScale_handheld;
				}
				else
				{
					return menuScale;
				}
			}
			set
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					menuScale_handheld = value;
				}
				else
				{
					menuScale = value;
				}
			}
		}

		public static int CamZoom
		{
			get
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					return camZoom_handheld;
				}
				return camZoom;
			}
			set
			{
				if (PlatformMgr.Instance.IsHandheld())
				{
					camZoom_handheld = value;
				}
				else
				{
					camZoom = value;
				}
			}
		}
		public const int GAMEPAD_ICONS_XBOX = 0;
		public const int GAMEPAD_ICONS_PS4 = 1;
		public const int GAMEPAD_ICONS_XBOX_ONE = 2;
		public const int GAMEPAD_ICONS_PS5 = 3;
		public const int GAMEPAD_ICONS_SWITCH = 4;

		public static bool needsReinitGraphics;
		public static bool needsReinitFramerate;

		public const int HUD_VIS_ALL = 0;
		public const int HUD_VIS_MINIMAL = 1;
		public const int HUD_VIS_NONE = 2;

		public const int HUD_SIZE_100 = 0;
		public const int HUD_SIZE_105 = 1;
		public const int HUD_SIZE_110 = 2;
		public const int HUD_SIZE_115 = 3;
		public const int HUD_SIZE_120 = 4;
		public const int HUD_SIZE_125 = 5;
		public const int HUD_SIZE_130 = 6;

		public const int MOUSE_CONTROL_OFF = 0;
		public const int MOUSE_CONTROL_ON = 1;

		public const int BUTTON_CONFIG_STANDARD = 0;
		public const int BUTTON_CONFIG_JAPANESE = 1;

		static string ugcList = null;

		public const int DEBUG_OFF = 0;
		public const int DEBUG_ON = 1;

		public const int DISABLE_INPUT_NONE = 0;
		public const int DISABLE_INPUT_KEYS = 1;
		public const int DISABLE_INPUT_KEYS_AND_MOUSE = 2;
		public const int DISABLE_INPUT_GAMEPAD = 3;

		public const int FULLSCREEN_WINDOWED = 0;
		public const int FULLSCREEN_FULL = 1;
		public const int FULLSCREEN_BORDERLESS_WINDOWED = 2;

		public const int PLAYER_MARKERS_OFF = 0;
		public const int PLAYER_MARKERS_LOCAL_COOP_ONLY = 1;
		public const int PLAYER_MARKERS_COOP_ONLY = 2;
		public const int PLAYER_MARKERS_ALWAYS = 3;

		public const int camZoomMax = -12;
		public const int camZoomMin = -16;

		public const int CROSSPLAY_OFF = 0;
		public const int CROSSPLAY_ON = 1;
		public const int CROSSPLAY_CONSOLE_ONLY = 2;

		/// <summary>
		/// Read all config values from storage.
		/// </summary>
		/// <param name="dev">The graphics device for adjusting graphics config.</param>
		public static void Read(GraphicsDevice dev)
		{
			language = (int)PlatformMgr.Instance.GetDefaultLanguage();
			Game1.language = language;

			cachedConfig = new Dictionary<string, string>();

			string dir = PlatformMgr.Instance.MountSave(null, GetConfigDir());
			string filename = null;
			if (string.IsNullOrEmpty(dir))
			{
				GameConsole.WriteLine("Failed to mount config dir for reading!", true);
			}
			else
			{
				filename = Path.Combine(dir, CONFIG_FILENAME);
			}

			string[] fileContents = null;
			// Set default value.
			fullScreen = FULLSCREEN_BORDERLESS_WINDOWED;
			displayWidth = Game1.Instance.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
			displayHeight = Game1.Instance.GraphicsDevice.Adapter.CurrentDisplayMode.Height;

			if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
			{
				// Set "New Config" to true if there is none.
				fileContents = new string[] { };
				newConfig = true;
			}
			else
			{
				fileContents = File.ReadAllLines(filename);
			}

			foreach (var line in fileContents)
			{
				// Ignore lines that aren't key/value pairs.
				if (!line.Contains(EQUALS)) continue;

				try
				{
					var parts = line.Split(EQUALSARRAY, 2);
					if (parts.Length > 1)
					{
						cachedConfig.Add(parts[0], parts[1]);
					}
					switch (parts[0])
					{
						case DISPLAY_WIDTH:
							displayWidth = Convert.ToInt32(parts[1]);
							break;
						case DISPLAY_HEIGHT:
							displayHeight = Convert.ToInt32(parts[1]);
							break;
						case FULLSCREEN:
							fullScreen = Convert.ToInt32(parts[1]);
							break;
						case VSYNC:
							vSync = Convert.ToInt32(parts[1]);
							break;
						case FRAME_RATE_LOCK:
							frameRateLock = Convert.ToInt32(parts[1]);
							if (frameRateLock < 60)
							{
								frameRateLock = 60;
							}
							break;
						case SFX:
							sfx = Convert.ToInt32(parts[1]);
							break;
						case DEBUG:
							debug = DEBUG_OFF;
							break;
						case SHOW_CONSOLE:
							showConsole = Convert.ToInt32(parts[1]);
							break;
						case BLOOD:
							blood = Convert.ToInt32(parts[1]) > 0;
							break;
						case ACCESSIBLE_FONT:
							accessiblefont = Convert.ToInt32(parts[1]) > 0;
							break;
						case SCREEN_SHAKE:
							screenShake = Convert.ToInt32(parts[1]);
							break;
						case BGM:
							bgm = Convert.ToInt32(parts[1]);
							break;
						case DISABLE_INPUT:
							disableInput = Convert.ToInt32(parts[1]);
							break;
						case LANGUAGE:
							language = Convert.ToInt32(parts[1]);
							if (language < 0 || language >= 13)
							{
								language = 0;
							}
							Game1.language = language;
							break;
						case VIBRATION:
							vibration = Convert.ToInt32(parts[1]);
							break;
						case HUDSIZE:
							hudScale = Convert.ToInt32(parts[1]);
							break;
						case HUDSIZE_HANDHELD:
							hudScale_handheld = Convert.ToInt32(parts[1]);
							break;
						case HUDVIS:
							hudVis = Convert.ToInt32(parts[1]);
							break;
						case MENUSIZE:
							menuScale = Convert.ToInt32(parts[1]);
							break;
						case MENUSIZE_HANDHELD:
							menuScale_handheld = Convert.ToInt32(parts[1]);
							break;
						case MOUSE_CONTROL:
							mouseControl = Convert.ToInt32(parts[1]);
							break;
						case BUTTON_CONFIG:
							buttonConfig = Convert.ToInt32(parts[1]);
							break;
						case GAMEPAD_ICONS:
							gamepadIcons = Convert.ToInt32(parts[1]);
							break;
						case UGCLIST:
							ugcList = parts[1];
							break;
						case HDR_RENDERTARGETS:
							surfaceFormat = Convert.ToInt32(parts[1]) == 0 ? SurfaceFormat.Null : SurfaceFormat.HdrBlendable;
							break;
						case DISABLE_MULTIPLAYER:
							disableMultiplayer = Convert.ToInt32(parts[1]) > 0;
							break;
						case MULTIPLAYER_PASSWORD:
							multiplayerPassword = new Regex("[^a-zA-Z0-9]").Replace(parts[1], "");
							break;
						case CUSTOM_ID:
							customId = VerifyCustomId(parts[1]);
							break;
						case PLAYER_MARKERS:
							playerMarkers = Convert.ToInt32(parts[1]);
							break;
						case HIDE_HELM:
							hideHelm = Convert.ToInt32(parts[1]) > 0;
							break;
						case CAM_ZOOM:
							camZoom = Math.Min(camZoomMax, Math.Max(camZoomMin, Convert.ToInt32(parts[1])));
							break;
						case CAM_ZOOM_HANDHELD:
							camZoom_handheld = Math.Min(camZoomMax, Math.Max(camZoomMin, Convert.ToInt32(parts[1])));
							break;
						case CROSSPLAY:
							crossplay = Convert.ToInt32(parts[1]);
							break;
						default:
							break;
					}
				}
				catch { }
			}

			PlatformMgr.Instance.UnMountSave(null);
		}

		/// <summary>
		/// Write all config values to storage.
		/// </summary>
		public static void Write()
		{
			StorageJobMgr.timeOut = StorageJobMgr.TIME_OUT_MAX;
			StorageJobMgr.AddJob(1, -1);
		}

		public static Dictionary<string, string> cachedConfig;
		public static void WriteData(Player player)
		{
			GameStateManager.Saving();

			var output = new List<string>();
			// Graphics
			output.Add("display_width=" + displayWidth.ToString());
			output.Add("display_height=" + displayHeight.ToString());
			output.Add("fullscreen=" + fullScreen.ToString());
			output.Add("vsync=" + vSync.ToString());
			output.Add("frameratelock=" + frameRateLock.ToString());
			// Audio
			output.Add("sfx=" + sfx.ToString());
			output.Add("bgm=" + bgm.ToString());
			// Localization
			output.Add("language=" + language.ToString());
			// Input
			output.Add("vibration=" + vibration.ToString());
			// Hud
			output.Add("hudsize=" + hudScale.ToString());
			output.Add("hudsize_handheld=" + hudScale_handheld.ToString());
			output.Add("hudvis=" + hudVis.ToString());
			// Menu
			output.Add("menusize=" + menuScale.ToString());
			output.Add("menusize_handheld=" + menuScale_handheld.ToString());
			// Button Configuration
			output.Add("buttonconfig=" + buttonConfig.ToString());
			// Video Record Mode
			output.Add("vidrecordmode=" + vidRecordMode.ToString());
			output.Add("showconsole=" + showConsole.ToString());
			output.Add("hdrrendertargets=" + (surfaceFormat == SurfaceFormat.HdrBlendable ? "1" : "0"));
			output.Add("disablemultiplayer=" + (disableMultiplayer ? 1 : 0));
			output.Add("multiplayerpassword=" + multiplayerPassword);
			output.Add("blood=" + (blood ? "1" : "0"));
			output.Add("accessiblefont=" + (accessiblefont ? "1" : "0"));
			output.Add("custom=" + customId);
			output.Add("playermarkers=" + playerMarkers);
			// Disable Input
			output.Add("disableinput=" + disableInput.ToString());

			output.Add("gamepadicons=" + gamepadIcons.ToString());

			output.Add("debug=" + debug.ToString());

			output.Add("hidehelm=" + (hideHelm ? "1" : "0"));

			output.Add("camzoom=" + camZoom.ToString());
			output.Add("camzoom_handheld=" + camZoom_handheld.ToString());

			output.Add("screenshake=" + screenShake.ToString());

			output.Add("crossplay=" + crossplay.ToString());

			if (ugcList != null)
			{
				output.Add("ugclist=" + ugcList);
			}

			// Input.
			PlayerMgr.WriteInputConfig(output);

			string dir = PlatformMgr.Instance.MountSave(player, GetConfigDir());

			if (string.IsNullOrEmpty(dir))
			{
				GameConsole.WriteLine("Failed to mount config dir for writing!", true);
				return;
			}
			else if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			File.WriteAllLines(Path.Combine(dir, CONFIG_FILENAME), output.ToArray());
			PlatformMgr.Instance.CommitSave(player);
			PlatformMgr.Instance.UnMountSave(player);
		}

		private static string GetConfigDir()
		{
			return Path.Combine(PlatformMgr.Instance.GetSavePath(), "config");
		}

		internal static List<uint> GetUGCList()
		{
			List<uint> result = new List<uint>();
			return result;
		}

		internal static string CreateCustomId()
		{
			var id = Guid.NewGuid().ToString();
			var hash = id.GetHashCode();
			var bytes = System.Text.Encoding.UTF8.GetBytes(id);
			var full = new byte[8 + bytes.Length];
			Buffer.BlockCopy(BitConverter.GetBytes(hash), 0, full, 0, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, full, 4, 4);
			Buffer.BlockCopy(bytes, 0, full, 8, bytes.Length);
			return Convert.ToBase64String(full);
		}

		internal static string VerifyCustomId(string id)
		{
			try
			{
				var full = Convert.FromBase64String(id);
				var hash = BitConverter.ToInt32(full, 0);
				var length = BitConverter.ToInt32(full, 4);
				var str = System.Text.Encoding.UTF8.GetString(full, 8, length);
				if (str.GetHashCode() == hash)
				{
					return id;
				}
				else
				{
					return CreateCustomId();
				}
			}
			catch (Exception)
			{
				return CreateCustomId();
			}
		}
	}
}
