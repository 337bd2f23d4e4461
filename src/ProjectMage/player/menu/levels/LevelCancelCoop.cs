/*
 * Shows a yes/no dialog for cancelling the player's co-op state. Activate builds a title and a
 * word-wrapped warning for coop states 0, 1 or 2, and accepting YES resets the state to 0.
 * Choosing NO, or pressing cancel, closes the dialog without changing the state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Seltenix.UIFormat;
using ProjectMage.character;
using ProjectMage.player.menu;


namespace ProjectMage.player.menu.levels
{
    public class LevelCancelCoop : LevelBase
    {
        /// <summary>
        /// Indexes into blockText: 0 holds the wrapped warning, 1 the YES and NO options.
        /// </summary>
        public const int DATA_IDX_TEXT = 0;
        public const int DATA_IDX_OPTIONS = 1;

        public LevelCancelCoop( string strScreen, Player player )
        {
            this.Init( strScreen, player );
        }

        #region Activate/De
        public override void Activate()
        {
            // Both lists are rebuilt on every activation, so text from an earlier state does not
            // carry over.
            this.text = new List<StringBuilder>();
            this.blockText = new List<StringBuilder[]>();

            // Add layers to the blocktext list
            this.blockText.Add( new StringBuilder[0] );
            this.blockText.Add( new StringBuilder[]{
                Chronicler.dialog.DialogMgr.GetLocString( 486 )   // YES
                , Chronicler.dialog.DialogMgr.GetLocString( 769 ) // NO
            } );

            String warnText = "";
            // A state other than 0, 1 or 2 leaves text empty and the warning an empty string.
            switch (this.player.runes.coopState)
            {
                case 0:
                    this.text.Add( Chronicler.dialog.DialogMgr.GetLocString( 572 ) );
                    warnText = Chronicler.dialog.DialogMgr.GetLocStr( 648 ) + ".";
                    break;
                
                case 1:
                    this.text.Add( Chronicler.dialog.DialogMgr.GetLocString( 452 ) );
                    warnText = Chronicler.dialog.DialogMgr.GetLocStr( 451 ) + "\r\n"
                        + Chronicler.dialog.DialogMgr.GetLocStr( 488 );
                    break;

                case 2:
                    this.text.Add( Chronicler.dialog.DialogMgr.GetLocString( 937 ) );
                    warnText = Chronicler.dialog.DialogMgr.GetLocStr( 936 ) + "\r\n"
                        + Chronicler.dialog.DialogMgr.GetLocStr( 488 );
                    break;
            }
            
            // The warning is wrapped by WordWrap.Wrap with the arguments 36 and 0 and stored as
            // the block lines.
            this.blockText[LevelCancelCoop.DATA_IDX_TEXT]
                = ProjectMage.hud.WordWrap.Wrap( player, warnText, 36, 0 );
            
            base.Activate();
        }
        #endregion

        #region Update & Render
        public override void Update( ProjectMage.character.Character character, float frameTime )
        {
            // Input always goes to component 1, the options; the bounds check skips input when the
            // screen has fewer selectable components.
            this.selComponent = 1;
            if (this.selComponent < this.selComponentIdx.Count)
            {
                UIComponent uiComponent = this.screen.uiComponent[this.selComponentIdx[this.selComponent]];
                this.UpdateKeys( uiComponent, frameTime );
            }
        }

        private void UpdateKeys( UIComponent uiComponent, float frameTime )
        {
            if (this.player.keys.keyLeft || this.player.keys.keyRight)
            {
                // With two options, 1 - selX flips between 0 and 1.
                this.selX = 1 - this.selX;
                this.PlaySelect( );
            }

            if (this.player.keys.keyAccept)
            {
                this.PlayAccept( );
                // selX 0 is YES, matching the option order built in Activate.
                if (this.selX == 0)   // YES
                {
                    this.player.runes.SetCoopState( 0 );
                    this.Deactivate( );
                }
                else                    // NO
                {
                    // NO plays the cancel sound after the accept sound and closes without touching
                    // the coop state.
                    this.PlayCancel( );
                    this.Deactivate( );
                }
            }

            if (this.player.keys.keyCancel)
            {
                this.PlayCancel( );
                this.Deactivate( );
            }

        }


        #endregion
    }
}
