/*
 * Draws the version text in the bottom-right corner while in the main menu or the in-game menu.
 * The text is rebuilt only when the gamepad, online or login status changes. Once login is
 * complete and the main player uses a gamepad, it carries a localized status label between marker
 * characters. Position and size scale from a 1080 px height, e.g. a 1440 px viewport gives scale
 * 1.33, a 66.7 px margin and text scale 0.8.
 */
using Chronicler.dialog;
using Seltenix;
using Seltenix.hud;
using ProjectMage.gamestate;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.player.menu;
using System.Text;

namespace ProjectMage
{
	internal class GameVersion
	{
		public const string Version = "2.0.0.0";
		private const string Build = "";
		public const string Variation = "";
		/// <summary>
		/// Previous-frame statuses, compared each Draw so the string is not rebuilt every frame.
		/// </summary>
		private static bool pOnlineStatus = false;
		private static bool pLoginStatus = false;
		private static bool pPlayerActive = false;
		private static StringBuilder sbVersionOnline =
		new StringBuilder(Version);
		public static void Draw()
		{
			bool gamepadActive = PlayerMgr.GetMainPlayer().active && PlayerMgr.GetMainPlayer().inputProfile.gamepadIdx > -1;
			bool onlineStatus = NetworkMgr.Instance.CanPlayOnline() && NetworkMgr.Instance.IsLoggedIn;
			bool loginStatus = NetworkMgr.Instance.IsLoginComplete;
			if (pPlayerActive != gamepadActive || onlineStatus != pOnlineStatus || loginStatus != pLoginStatus)
			{
				pOnlineStatus = onlineStatus;
				pLoginStatus = loginStatus;
				pPlayerActive = gamepadActive;
				if (pLoginStatus && pPlayerActive)
				{
					if (pOnlineStatus)
					{
						sbVersionOnline = new StringBuilder("˪" + Chronicler.dialog.LocStrings.GetLocStr(826) + "˫ 2.0.0.0" ?? "");
					}
					else
					{
						sbVersionOnline = new StringBuilder("ˬ" + Chronicler.dialog.LocStrings.GetLocStr(824) + "˭ 2.0.0.0" ?? "");
					}
				}
				else
				{
					sbVersionOnline = new StringBuilder(Version);
				}
			}
			if (GameState.state == GameState.STATE_MENU || (GameState.state == GameState.STATE_PLAYING && PlayerMgr.GetMainPlayer().menu.GetLevelByScreen(ProjectMage.player.menu.PlayerMenu.SCREEN_LEVEL_GAME_MENU).IsActive()))
			{
				var scale = Game1.Instance.GraphicsDevice.Viewport.Height / 1080f;
				Seltenix.hud.Text.DrawText(sbVersionOnline, new Common.Vector2(Game1.Instance.GraphicsDevice.Viewport.Width - 50f * scale, Game1.Instance.GraphicsDevice.Viewport.Height - 50f * scale), new Common.Color(1f, 1f, 1f, 0.7f), scale * 0.6f, 2);
			}
		}
	}
}
