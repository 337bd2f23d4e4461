/*
 * Runs the scripted arena intro as a static state machine. Init hides the health-bar and currency
 * screens, loads the arena map and seats active players at intro spawns in the wine-sit phase.
 * Update then advances the phase by elapsed time, and UpdateScroll derives each player's camera
 * scroll and zoom from that same phase and frame. The drink phase ends by setting the session warp
 * frame, and the transition phase idles until JailTransition moves players to the first player
 * spawn and starts the jail phase. The get-up phase restores the screens and sets the intro-seen
 * flag on each player.
 */
using Common;
using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player;
using SalmonMaps.map;

namespace	ProjectMage.gamestate.arenastate
{
	public class ArenaStateMgr
	{
		/// <summary>
		/// Set true by Init and cleared by Update once the get-up phase is reached.
		/// </summary>
		public	static bool		active;
		
		/// <summary>
		/// Holds one of the PHASE_ constants; frame counts seconds since the current phase began
		/// and is reset to 0 on every phase change.
		/// </summary>
		public	static int		phase;
		public	static float	frame;
		
		/// <summary>
		/// Phases advance in numeric order; Update never leaves the transition phase itself, only
		/// JailTransition moves it on to jail.
		/// </summary>
		public	const int		PHASE_WINE_SIT		= 0;
		public	const int		PHASE_WINE_DRINK	= 1;
		public	const int		PHASE_TRANSITION	= 2;
		public	const int		PHASE_JAIL			= 3;
		public	const int		PHASE_GETUP			= 4;
		// The wine can be taken (the steal prompt) while sitting.
		public	const int		PHASE_STEAL			= PHASE_WINE_SIT;
		
		/// <summary>
		/// Written to the flags of each restored player in the get-up phase.
		/// </summary>
		public	const string	ARENA_INTRO_SEEN_FLAG	= "$%^_arn"; //	seen intro scene?


		/// <summary>
		/// Must run before Update or UpdateScroll. A non-null debugMPath is used as a prefix for
		/// the arena map and layer tint files; otherwise the packaged map is read after the
		/// map-loading network event.
		/// </summary>
		public static void Init( string debugMPath = null )
		{
			GameSessionMgr.gameSession.worldWarpOutFrame = 2f;
			GameSessionMgr.gameSession.currentArea = 7;
			
			// The same two screens are activated again in the get-up phase, for the main player
			// and, in local co-op, the other player.
			Player mainPlayer = PlayerMgr.GetMainPlayer();
			mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Deactivate();
			mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Deactivate();
			
			if ( PlayerMgr.IsLocalCoopMode() ) {
				Player p2 = PlayerMgr.GetOtherPlayer( mainPlayer );
				p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Deactivate();
				p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Deactivate();
			}

			ArenaStateMgr.phase = ArenaStateMgr.PHASE_WINE_SIT;
			
			if ( debugMPath != null ) {
				GameSessionMgr.gameSession.mapMgr.ReadMap( debugMPath + "map/arena.zax", true );
				LayerTintCatalog.Read( debugMPath + "map/layertint.zlt" );
			}
			else {
				NetworkEvents.OnMapLoading();
				GameSessionMgr.gameSession.mapMgr.ReadMap( "Map/data/arena.zax", true );
			}
			
			// Every active player faces 1, but only players with an intro spawn at their own index
			// are moved there and given the winesit animation; the rest keep their location.
			for ( int p = 0; p < PlayerMgr.player.Length; p++ ) {
				if ( PlayerMgr.player[p].active ) {
					Character c = PlayerMgr.player[p].GetCharacter();

					c.face = 1;
					
					if ( GameSessionMgr.gameSession.mapMgr.introSpawn.Count > p ) {
						c.loc = GameSessionMgr.gameSession.mapMgr.introSpawn[p];
						c.anim.SetAnim( "winesit", true, true );
					}
				}
			}

			ArenaStateMgr.frame = 0f;
			ArenaStateMgr.active = true;
		}
		
		/// <summary>
		/// lastFrame keeps the time before this step so the jail phase can detect a threshold being
		/// crossed exactly once.
		/// </summary>
		internal static void Update( float frameTime )
		{
			float lastFrame = ArenaStateMgr.frame;

			ArenaStateMgr.frame += frameTime;
			
			Player	mainPlayer = PlayerMgr.GetMainPlayer();
			
			switch ( ArenaStateMgr.phase )
			{
				case ArenaStateMgr.PHASE_WINE_SIT:
					// Input is ignored for the first 5 seconds; a use press after that starts the
					// drink animation and restarts the frame count.
					if ( ArenaStateMgr.frame > 5.0f ) {
						for ( int p = 0; p < PlayerMgr.player.Length; p++ ) {
							if ( PlayerMgr.player[p].active ) {
								Character c = mainPlayer.GetCharacter();
								
								if ( c.keys.keyUse ) {
									c.anim.SetAnim( "winedrink", true, true );
									
									ArenaStateMgr.phase = ArenaStateMgr.PHASE_WINE_DRINK;
									ArenaStateMgr.frame = 0f;
								}
							}
						}
					}
					break;

				case ArenaStateMgr.PHASE_WINE_DRINK:
					// After 10 seconds of drinking, setting worldWarpFrame to 3 starts the session
					// warp, and the phase waits in transition.
					if ( ArenaStateMgr.frame > 10.0f ) {
						GameSessionMgr.gameSession.worldWarpFrame = 3f;
						ArenaStateMgr.phase = ArenaStateMgr.PHASE_TRANSITION;
						ArenaStateMgr.frame = 0f;
					}
					break;
				
				case ArenaStateMgr.PHASE_TRANSITION:
					break;


				// One or two players stand up in turn: player 0 at 3 s and player 1 at 3.5 s. The
				// test lastFrame <= stepTime < frame fires once even if one step jumps far past
				// the threshold. At 4 s the phase moves to get-up.
				case PHASE_JAIL:
					int numPlayer = 1;
					
					if ( PlayerMgr.IsLocalOrRemoteCoopMode() ) {
						numPlayer = 2;
					}
					
					for ( int p = 0; p < numPlayer; p++ ) {
						float stepTime = p * 0.5f + 3f;
						
						if ( ArenaStateMgr.frame > stepTime && lastFrame <= stepTime ) {
							Character c = PlayerMgr.player[p].GetCharacter();
							c.anim.SetAnim( "diegetup", false, true );
						}
					}
					
					if ( ArenaStateMgr.frame > 4.0f ) {
						ArenaStateMgr.phase = PHASE_GETUP;
						ArenaStateMgr.frame = 0f;
					}
					break;
					
				// Hands control back by clearing active, showing the screens again and marking the
				// intro as seen.
				case PHASE_GETUP:
					ArenaStateMgr.active = false;
					//	give control of player back
					mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Activate();
					mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Activate();
					mainPlayer.flags.SetFlag( ArenaStateMgr.ARENA_INTRO_SEEN_FLAG, true, false );
						
					if ( PlayerMgr.IsLocalCoopMode() ) {
						Player p2 = PlayerMgr.GetOtherPlayer( mainPlayer );
						p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Activate();
						p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Activate();
						p2.flags.SetFlag( ArenaStateMgr.ARENA_INTRO_SEEN_FLAG, true, false );
					}
					break;
			}
		}
		
		/// <summary>
		/// For one player, or two in co-op, centres the camera 64 units above the character and
		/// sets its zoom; the shared ScrollManager ends up with the last player's values.
		/// </summary>
		internal static void UpdateScroll( float frameTime )
		{
			int numPlayer = 1;
			
			if ( PlayerMgr.IsLocalOrRemoteCoopMode() ) {
				numPlayer = 2;
			}
			for ( int p = 0; p < numPlayer; p++ ) {
				Player player		= PlayerMgr.player[p];
				Character c			= player.GetCharacter();
	
				player.camMgr.scroll	= c.loc + new Vector2( 0f, -64f );
				ScrollManager.scroll	= player.camMgr.scroll;
				
				// -15 applies only if the phase matches no case below.
				float scrollZoom = -15f;
				
				switch ( ArenaStateMgr.phase )
				{
					case ArenaStateMgr.PHASE_WINE_SIT:
						// Zoom eases from -12 by 0.2 per second and is capped at -11 after 5 s;
						// for example, at 2.5 s it is -11.5.
						scrollZoom = -12f + ArenaStateMgr.frame * 0.2f;
						
						if ( scrollZoom > -11f ) {
							scrollZoom = -11f;
						}
						break;

					case ArenaStateMgr.PHASE_WINE_DRINK:
						scrollZoom = -11f;
						break;

					// Pulls back from -11 by 0.2 per second with no limit, e.g. -13 after 10 s;
					// the get-up case below does the same.
					case ArenaStateMgr.PHASE_TRANSITION:
						scrollZoom = -11f;
						scrollZoom -= ArenaStateMgr.frame * 0.2f;
						break;
					
					case ArenaStateMgr.PHASE_JAIL:
						scrollZoom = -11f;
						break;

					case ArenaStateMgr.PHASE_GETUP:
						scrollZoom = -11f - ArenaStateMgr.frame * 0.2f;
						break;
				}
				
				player.camMgr.zoom		= scrollZoom;
				ScrollManager.zoom		= player.camMgr.zoom;
			}
		}

		/// <summary>
		/// Puts every active player on the first player spawn, all sharing one point, facing 1 with
		/// the winejail animation, then restarts the frame in the jail phase.
		/// </summary>
		internal static void JailTransition()
		{
			GameSessionMgr.gameSession.worldWarpOutFrame = 2f;
			
			for ( int p = 0; p < PlayerMgr.player.Length; p++ ) {
				if ( PlayerMgr.player[p].active ) {
					Character c = PlayerMgr.player[p].GetCharacter();
					
					c.face = 1;
					
					if ( GameSessionMgr.gameSession.mapMgr.playerSpawn.Count > 0 ) {
						c.loc = GameSessionMgr.gameSession.mapMgr.playerSpawn[0];
						c.anim.SetAnim( "winejail", true, true );
					}
				}
			}

			ArenaStateMgr.phase = PHASE_JAIL;
			ArenaStateMgr.frame = 0f;
		}
	}
}
