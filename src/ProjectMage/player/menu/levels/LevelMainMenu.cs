/*
 * Title menu with new game, continue, system and exit entries built from localized strings. Update
 * waits until the save list has been read. Cancel, or a failed save read, backs out while taking a
 * second local player into account. Accept dispatches on selY to the new-game, load or settings
 * screens, or requests exit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Seltenix.UIFormat;
using Chronicler.dialog;
using ProjectMage.character;

namespace ProjectMage.player.menu.levels
{
	public class LevelMainMenu : LevelMenuListBase
	{
		private const int ITEM_NEW_GAME = 0;
		private const int ITEM_CONTINUE = 1;
		private const int ITEM_SYSTEM = 2;
		private const int ITEM_EXIT = 3;

		public LevelMainMenu(String strScreen, Player player)
		{
			Init(strScreen, player);
		}

		override public void Init(String strScreen, Player player)
		{
			// Entries are added in the same order as the ITEM_ constants that the accept switch
			// compares with selY.
			Dictionary<int, string> choices = new Dictionary<int, string>();
			choices.Add(10, DialogMgr.GetLocStr(832));
			choices.Add(14, DialogMgr.GetLocStr(566));
			choices.Add(11, DialogMgr.GetLocStr(1064));
			choices.Add(23, DialogMgr.GetLocStr(649));
			text = new List<StringBuilder>();
			text.Add(DialogMgr.GetLocString(817));
			CreateList(ITEM_NEW_GAME, choices);
			base.Init(strScreen, player);
		}

		override public void Activate()
		{

			base.Activate();

		}

		override public void Update(Character character, float frameTime)
		{
			if (!player.playerSaveList.readComplete)
				return;

			// base.Update moves the cursor; comparing against the old row decides whether to play
			// the select sound.
			int oldSelY = selY;
			base.Update(character, frameTime);

			if (CanInput())
			{
				if (selY != oldSelY)
					PlaySelect();
				// A failed save read is handled the same as pressing cancel.
				if (player.keys.keyCancel || !player.playerSaveList.readSuccess)
				{
					bool skipBringUp = true;
					bool mainSwitched = false;
					// For player 0: if player 1 has screen 5 open, it is closed and player 1
					// deactivated. Otherwise, a gamepad on player 1 keeps this menu open, with
					// only a sound and a dimmed alpha.
					if (player.ID == 0)
					{
						Player player1 = PlayerMgr.player[1];
						if (player1.menu.GetLevelByScreen(5).IsActive())
						{
							player1.menu.GetLevelByScreen(5).Deactivate();
							player1.active = false;
						}
						else if (player1.inputProfile.gamepadIdx > -1)
							mainSwitched = true;
					}
					else if (player.ID == 1)
					{
						// For player 1: if player 0 has screen 5 open, player 1 closes its own
						// screen 5, goes inactive, and does not bring screen 5 back.
						Player player0 = PlayerMgr.player[0];
						if (player0.menu.GetLevelByScreen(5).IsActive())
						{
							player.menu.GetLevelByScreen(5).Deactivate();
							player.active = false;
							alpha = 0;
							skipBringUp = false;
						}
					}
					// The normal path closes this menu, reopens screen 5 unless told to skip it,
					// and releases the player's gamepad.
					if (!mainSwitched)
					{
						Deactivate();
						PlayCancel();
						if (skipBringUp)
							player.menu.GetLevelByScreen(5).Activate();

						player.inputProfile.gamepadIdx = -1;
					}
					else
					{
						PlayCancel();
						alpha = 0.9f;
					}
				}
				else if(player.keys.keyAccept)
				{
					switch (selY)
					{
						//New Game
						case ITEM_NEW_GAME:
							{
								// A negative index means there is no free save slot, so a modal
								// notification opens and this menu freezes behind it.
								int saveIdx = player.playerSaveList.GetFreeSaveIdx();
								if (saveIdx > -1)
								{
									PlayAccept();
									Deactivate();
									player.playerSaveList.activeDataIdx = saveIdx;
									player.menu.GetLevelByScreen(28).Activate();
								}
								else
								{
									LevelModalNotification notif = (LevelModalNotification)player.menu.GetLevelByScreen(52);
									notif.SetNotification(LocStrings.GetLocStr(489), LocStrings.GetLocStr(479), 25);
									frozen = true;
									notif.Activate();
									PlayCancel();
									alpha = 0.9f;
								}
							}
							break;
						case ITEM_CONTINUE:
							{
								PlayAccept();
								Deactivate();
								player.menu.GetLevelByScreen(24).Activate();
								break;
							}
						case ITEM_SYSTEM:
							{
								PlayAccept();
								Deactivate();
								((LevelSettings)player.menu.GetLevelByScreen(54)).Activate(25);
								break;
							}
						case ITEM_EXIT:
							{
								PlayAccept();
								// Exit only sets the shared flag; the menu stays as it is.
								Game1.shouldExit = true;
								break;
							}
					}
				}
			}
		}
	}
}
