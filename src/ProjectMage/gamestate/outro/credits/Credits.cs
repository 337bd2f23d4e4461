/*
 * Runs the static credits roll. Init builds the entry list only on its first call, giving each
 * entry a line index from the writeLine cursor, and resets the clock on every call. Update ends
 * the roll once: it hides the HUD screens, saves locally and starts the menu transition. Draw
 * works out a global fade and scroll time and passes them to each CreditLine. Update and Draw both
 * read the last entry, so Init must run first.
 */
using System.Collections.Generic;
using Common;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage;
using ProjectMage.hud;
using ProjectMage.player;
using ProjectMage.storage;

namespace	ProjectMage.gamestate.outro.credits
{
	public class Credits
	{
		private	static List<CreditLine>		line;
		/// <summary>
		/// Next free line index; every Add helper advances it.
		/// </summary>
		private	static int					writeLine;
		
		private	static float				frame;
		
		public	static bool					active;


		public static void Update( float frameTime )
		{
			float lastFrame = frame;
			frame += frameTime;

			// End time is the time for the last entry's index to scroll to centre, plus 10 s. For
			// example, a last index of 200 gives 48 * 200 / 50 + 10 = 202 s.
			float endFrame = CreditLine.LINE_HEIGHT * (float)line[line.Count - 1].line / CreditLine.PACE + 10f;
			
			if ( lastFrame < endFrame && frame >= endFrame ) {
				Player	mainPlayer = PlayerMgr.GetMainPlayer();
				mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Deactivate();
				mainPlayer.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Deactivate();
				
				if ( PlayerMgr.IsLocalCoopMode() ) {
					Player p2 = PlayerMgr.GetOtherPlayer( mainPlayer );
					p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_HEALTH_BARS ).Deactivate();
					p2.menu.GetLevelByScreen( ProjectMage.player.menu.PlayerMenu.SCREEN_CURRENCY ).Deactivate();
				}
				
				StorageJobMgr.SaveAllLocal();
				GameSessionMgr.gameSession.StartMenuTransition();
			}
		}
		
		public static void Draw()
		{
			// Scrolling starts 5 s after Init, text fades in between 2 s and 4 s, and everything
			// fades out over the 2 s after the end time.
			float creditsFrame = frame - 5f;
			
			if ( creditsFrame < 0f ) {
				creditsFrame = 0f;
			}
			
			float alpha = ( frame - 2f ) / 2f;
			
			if ( alpha < 0f ) {
				alpha = 0f;
			}
			
			if ( alpha > 1f ) {
				alpha = 1f;
			}
			
			int endLine = line[line.Count - 1].line;
			float endFrame = CreditLine.LINE_HEIGHT * (float)endLine / CreditLine.PACE + 10f;
			
			if ( frame > endFrame ) {
				alpha -= ( frame - endFrame ) / 2f;
			}
			
			if ( alpha < 0f ) {
				return;
			}
			
			// The time at which index endLine - 2 reaches centre. Entries from there on use a
			// scroll time clamped to it, so the closing divider, text and divider stop around
			// centre while earlier lines keep scrolling off.
			float cOffsetFrame = ( endLine - 2 ) * CreditLine.LINE_HEIGHT / CreditLine.PACE;

			float lastFrame = creditsFrame;
			
			if ( lastFrame > cOffsetFrame ) {
				lastFrame = cOffsetFrame;
			}

			foreach ( CreditLine c in line ) {
				c.Draw( c.line < endLine - 2 ? creditsFrame : lastFrame, alpha );
			}
		}
		
		
		public static void Init()
		{	
			if ( line == null ) {
				line = new List<CreditLine>();
				
				// Sections are separated by two blank indices; the title is followed by a 10-line
				// gap.
				int spacerLine = 2;
				
				AddHeader1( "Salt and Sacrifice" );
				AddLine( 10 );
				
				AddHeader2( "Hollowpine Works" );
				
				AddLine( "Owen Carter" );
				AddLine( "Martin Hale" );
				
				AddLine( spacerLine );
				AddHeader2( "Lanternfall Interactive" );

				AddLine( "Martin Hale" );

				AddLine( spacerLine );
				AddHeader2( "Narrative Design" );
				
				AddLine( "Peter Moss" );
				
				AddLine( spacerLine );
				AddHeader2( "Original Score" );
				
				AddLine( "Grant Ellison" );


				AddLine( spacerLine );
				AddHeader2( "QA" );
				
				AddHeader3( "Copperleaf Testing" );
				AddLine( "Leo Barrett" );

				AddLine( spacerLine );
				AddHeader2( "Marketing" );
				
				AddHeader3( "Brightwave Media" );
				AddLine( "Daniel Price" );
				AddLine( "Kyle Warren" );
				AddLine( "Evan Warren" );
				AddLine( "Louis Fenwick" );
				AddLine( "TJ Marlow" );
				AddLine( "Isaac Rowe" );

				AddLine( spacerLine );
				AddHeader2( "Trailers" );
				
				AddHeader3( "Northgate Films" );
				AddLine( "Tomas Brandt" );

				AddLine( spacerLine );
				AddHeader2( "Localization" );
				
				AddLine( "Andrés Solano Ruiz" );
				AddLine( "Lucía Ferrer Ruiz" );
				AddLine( "Wordsmith Partners" );
				AddLine( "Riverbend Translation" );
				AddLine( "Nathan Briggs" );
				AddLine( "Kenji Mori" );
				AddLine( "Seaglass Interactive" );

				AddLine( spacerLine );
				AddHeader2( "Alpha Team" );
				
				AddLine( "Carl Dunn" );
				AddLine( "Victor Lane" );
				AddLine( "Emma Holt" );
				AddLine( "Frank Delgado" );
				AddLine( "Hugo Wexler" );
				AddLine( "Colin Ashby" );
				AddLine( "Evan Warren" );
				AddLine( "Rafael Ostrander" );
				AddLine( "Orion Blackwell" );
				AddLine( "quietfalcon" );
				AddLine( "Henry Calloway" );
				AddLine( "Derek Simmons" );
				AddLine( "Wade Porter" );
				AddLine( "Shaun Mercer" );
				AddLine( "Brent Whitaker" );
				AddLine( "Neil Harrow" );
				AddLine( "Milan Petrak" );
				AddLine( "Oscar Finch" );
				AddLine( "Glen Radley" );
				AddLine( "“Spotlight\" Roy Kendall " );
				AddLine( "Ross McTavish" );
				AddLine( "Patrick O'Rourke" );
				AddLine( "Dean Kowalczyk" );
				AddLine( "Eli Takeda Vance" );
				AddLine( "Mark Sutton" );
				AddLine( "Lars Holloway" );
				AddLine( "Nina Holloway" );
				AddLine( "Simon Pryce" );
				AddLine( "Adrian Cole" );
				AddLine( "Curtis Lowell" );
				AddLine( "Miles Danner" );
				AddLine( "Reid Fulton" );
				AddLine( "Dmitri Volkov" );

				AddLine( spacerLine );
				AddHeader2( "In Memory Of" );
				
				AddLine( "Gato" );
				AddLine( "Gary Lindqvist" );
				AddLine( "Roger Bell" );
				AddLine( "Akiko Hayashi" );

				AddLine( spacerLine );
				AddHeader2( "Dev Pets" );
				
				AddLine( "Diego" );
				AddLine( "Momo" );
				AddLine( "Neko" );


				AddLine( spacerLine );
				AddHeader2( "Special Thanks" );

				AddLine( "Todd Merrick" );
				AddLine( "Claire Merrick" );
				AddLine( "Neil Harrow" );
				AddLine( "mossyrock" );
				AddLine( "Riley Carter" );
				AddLine( "Diane Bell" );
				AddLine( "Yumi Hayashi" );
				AddLine( "Carmen Reyes" );
				AddLine( "Philip Ward" );
				AddLine( "Tessa Quinn Ward" );
				AddLine( "Kevin Zhou" );
				AddLine( "Hiroshi Nakamura" );

				// Closing block: a light divider, one line of text and another divider, which is
				// the last entry and so defines endLine.
				AddLine( 1 );
				AddDivider( CreditLine.STYLE_DIVIDER_2 );
				
				AddLine( "and you!" );
				AddDivider( CreditLine.STYLE_DIVIDER_2 );
				
				// Adds only blank indices after the last entry, so it does not change endLine.
				AddLine( spacerLine );
			}
			
			// Reset on every Init, so a repeat showing starts from the top while the list is
			// reused.
			frame = 0f;
			
			active = true;
		}



		/// <summary>
		/// Takes two indices, leaving a blank row under the title.
		/// </summary>
		private static void AddHeader1( string str )
		{
			line.Add( new CreditLine( str, CreditLine.STYLE_HEADER_1, writeLine ) );
			writeLine += 2;
		}
		
		/// <summary>
		/// The header is followed on the next index by the stronger divider; AddHeader3 does the
		/// same with the lighter one.
		/// </summary>
		private static void AddHeader2( string str )
		{
			line.Add( new CreditLine( str, CreditLine.STYLE_HEADER_2, writeLine ) );
			++writeLine;
			line.Add( new CreditLine( null, CreditLine.STYLE_DIVIDER_1, writeLine ) );
			++writeLine;
		}
		
		private static void AddDivider( int type )
		{
			line.Add( new CreditLine( null, type, writeLine ) );
			++writeLine;
		}
		
		private static void AddHeader3( string str )
		{
			line.Add( new CreditLine( str, CreditLine.STYLE_HEADER_3, writeLine ) );
			++writeLine;
			line.Add( new CreditLine( null, CreditLine.STYLE_DIVIDER_2, writeLine ) );
			++writeLine;
		}
		
		private static void AddLine( string str )
		{
			line.Add( new CreditLine( str, CreditLine.STYLE_PARAGRAPH, writeLine ) );
			++writeLine;
		}
		
		/// <summary>
		/// These overloads only move the cursor and add no entry, so blank rows cost nothing to
		/// draw.
		/// </summary>
		private static void AddLine()
		{
			++writeLine;
		}

		private static void AddLine( int count )
		{
			writeLine += count;
		}
	}
}
