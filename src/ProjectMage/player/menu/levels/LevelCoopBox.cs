using System.Collections.Generic;
using System.Text;
using Chronicler.dialog;
using Seltenix.UIFormat;

namespace ProjectMage.player.menu.levels
{
	/// <summary>
	/// Host or Join prompt for the co-op word carved on the rune board. Host opens a lobby keyed by
	/// the word and Join searches for one (PlayerRunes.SetCoopState); a board with no letters stays
	/// open. Laid out like LevelCancelCoop: the text block, then the two choices, selX 0 Host and 1
	/// Join.
	/// </summary>
	public class LevelCoopBox : LevelBase
	{
		public const int DATA_IDX_TEXT = 0;
		public const int DATA_IDX_OPTIONS = 1;

		public LevelCoopBox(string strScreen, Player player)
		{
			Init(strScreen, player);
		}

		public override void Activate()
		{
			text = new List<StringBuilder>();
			text.Add(DialogMgr.GetLocString(LocStrings.STR_COOPERATION_BOARD));
			blockText = new List<StringBuilder[]>();
			blockText.Add(new StringBuilder[0]);
			blockText.Add(new StringBuilder[]
			{
				DialogMgr.GetLocString(LocStrings.STR_HOST),
				DialogMgr.GetLocString(LocStrings.STR_JOIN)
			});
			base.Activate();
			UpdateText();
		}

		/// <summary>
		/// The board's description followed by what the highlighted choice does.
		/// </summary>
		private void UpdateText()
		{
			string desc = DialogMgr.GetLocStr(selX == 0 ? LocStrings.STR_HOST_DESC : LocStrings.STR_JOIN_DESC);
			blockText[DATA_IDX_TEXT] = ProjectMage.hud.WordWrap.Wrap(player, DialogMgr.GetLocStr(LocStrings.STR_COOP_DESC) + "\r\n˱\r\n" + desc, 36, 0);
		}

		internal override int GetTipType()
		{
			return TIP_TYPE_ACCEPT_CANCEL;
		}

		public override void Update(ProjectMage.character.Character character, float frameTime)
		{
			// The cursor stays on the choice row, as on LevelCancelCoop.
			selComponent = DATA_IDX_OPTIONS;
			if (!CanInput())
			{
				return;
			}
			if (player.keys.keyLeft || player.keys.keyRight)
			{
				selX = 1 - selX;
				PlaySelect();
				UpdateText();
			}
			LevelBase runeBox = player.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
			if (player.keys.keyAccept)
			{
				if (player.runes.SetCoopState(selX == 0 ? PlayerRunes.COOP_STATE_HOSTING : PlayerRunes.COOP_STATE_JOINING))
				{
					if (selX == 0)
					{
						// the store's invite dialog: a friend it invites joins by the same word
						PlatformMgr.Instance.OpenInviteUI(player.runes.coopWord);
					}
					PlayConfirm();
					Deactivate();
					runeBox.Deactivate();
				}
				else
				{
					// No letters carved: back to the board to carve some.
					PlayCancel();
					Deactivate();
					runeBox.frozen = false;
				}
			}
			else if (player.keys.keyCancel)
			{
				PlayCancel();
				Deactivate();
				runeBox.frozen = false;
			}
		}
	}
}
