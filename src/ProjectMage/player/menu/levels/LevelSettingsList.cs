/*
 * Drives a settings screen split into four categories of rows, where each row opens a pop-up list
 * of choices. Activate snapshots the current configuration. Update sends input to UpdateKeys,
 * which either moves the cursor between the category strip, the row list and the two option
 * buttons, or, while a pop-up list is open, steps through its entries and writes the chosen index
 * into ConfigMgr or the player's input profile. GetCurrentDropdownItem and the accept handler map
 * in opposite directions between stored values and list indices. After each change, UpdateCategory
 * rebuilds the shown labels and values through PopulatePair and GetDropList. Leaving either saves
 * with ConfigMgr.Write, or compares against the snapshot and opens a choice dialog when anything
 * differs.
 */
using System;
using System.Collections.Generic;
using Common;
using Seltenix.UIFormat;
using Chronicler.dialog;
using System.Text;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.gamestate.messageposts;
using ProjectMage.loader;

namespace ProjectMage.player.menu.levels {
	/// <summary>
	/// Settings screen built on LevelBase. It reuses the base selection fields (selCategory, selX,
	/// selY, selComponent, selDropDown) and text buffers (text, blockText, dropText, icons).
	/// selDropDown below zero means no pop-up list is open.
	/// </summary>
	public class LevelSettingsList : LevelBase {
		/// <summary>
		/// Keyed first by category constant, then by row constant, holding the entries of that
		/// row's pop-up list. GetDropList replaces an entry each time it is asked for it, so the
		/// stored list always reflects the configuration at the last rebuild.
		/// </summary>
		private Dictionary<int, Dictionary<int, List<StringBuilder>>> dropMap;
		/// <summary>
		/// Category ids double as indices into icons, so their count must match the four icons
		/// added in Init; the wrap-around arithmetic in UpdateKeys divides by icons.Count.
		/// </summary>
		private const int CATEGORY_GRAPHICS = 0;
		private const int CATEGORY_AUDIO = 1;
		private const int CATEGORY_GAMEPLAY = 2;
		private const int CATEGORY_NETWORK = 3;
		
		/// <summary>
		/// Indices into screen.uiComponent found by name in Init. UpdateKeys compares them with
		/// selComponentIdx[selComponent] to decide which control the accept key acts on.
		/// </summary>
		public int categoryComponentIdx, dropComponentIdx, optionsComponentIdx;

		/// <summary>
		/// True while the platform on-screen keyboard is open for the password row; in that state
		/// UpdateKeys ignores all other input and only polls for the keyboard closing.
		/// </summary>
		private bool isEnteringPassword;

		/// <summary>
		/// Slot indices shared by text and blockText: slot 0 holds the row labels and current
		/// values of the active category, slot 1 the two option button captions.
		/// </summary>
		private const int DATA_IDX_DROPLIST = 0;
		private const int DATA_IDX_OPTIONS = 1;
		/// <summary>
		/// Maps a language pop-up index to the stored language id. Index i shows and selects id
		/// languageList[i], so the list order is the on-screen order; for example, index 7 selects
		/// id 8 and index 8 selects id 7.
		/// </summary>
		private List<int> languageList;

		/// <summary>
		/// Row indices within the graphics category. The TOTAL constant is the row count and the
		/// offset at which PopulatePair writes each row's current value after the labels.
		/// </summary>
		private const int ITEM_GRAPHICS_RESOLUTION = 0;
		private const int ITEM_GRAPHICS_FULLSCREEN = 1;
		private const int ITEM_GRAPHICS_FRAMERATELOCK = 2;
		private const int ITEM_GRAPHICS_HDR = 3;
		private const int ITEM_GRAPHICS_ACCESSIBLE_FONT = 4;
		private const int ITEM_GRAPHICS_HUD_SCALE = 5;
		private const int ITEM_GRAPHICS_MENU_SCALE = 6;
		private const int ITEM_GRAPHICS_CAM_ZOOM = 7;
		private const int ITEM_GRAPHICS_TOTAL = 8;

		private const int ITEM_AUDIO_SFX_VOL = 0;
		private const int ITEM_AUDIO_BGM_VOL = 1;
		private const int ITEM_AUDIO_TOTAL = 2;

		private const int ITEM_GAMEPLAY_BLOOD = 0;
		private const int ITEM_GAMEPLAY_PLAYER_MARKERS = 1;
		private const int ITEM_GAMEPLAY_RANGED_MODE = 2;
		private const int ITEM_GAMEPLAY_LANGUAGE = 3;
		private const int ITEM_GAMEPLAY_VIBRATION = 4;
		private const int ITEM_GAMEPLAY_HIDE_HELM = 5;
		private const int ITEM_GAMEPLAY_SCREEN_SHAKE = 6;
		private const int ITEM_GAMEPLAY_TOTAL = 7;

		private const int ITEM_NETWORK_ENABLE = 0;
		private const int ITEM_NETWORK_PASSWORD = 1;
		private const int ITEM_NETWORK_CROSSPLAY = 2;
		private const int ITEM_NETWORK_TOTAL = 3;

		/// <summary>
		/// Upper bound on password characters, enforced for physical keyboard entry and passed to
		/// the on-screen keyboard as its maximum length.
		/// </summary>
		private const int MAX_PASSWORD_LENGTH = 12;

		#region Previous States
		/// <summary>
		/// Values copied from ConfigMgr and the input profile in Activate. ConsiderRestoreValues
		/// compares against them to detect edits, and RestoreValues writes them back to discard
		/// edits.
		/// </summary>
		private int pFullscreen;
        private SurfaceFormat pSurfaceFormat;
		private int pDisplayHeight, pDisplayWidth, pFrameRateLock;
		private bool pAccessiblefont;
		private int pHudScale, pMenuScale;
		private int pSfx, pBgm;
		private bool pBlood;
		private int pPlayerMarker;
		private int pRangedMode;
		private int pVibration;
		private bool pDisableMultiplayer;
		private string pMultiplayerPassword;
		private int pCrossplay;
		private int pLanguage;
		private bool pHideHelm;
		private int pCamZoom;
		private int pScreenShake;

		/// <summary>
		/// Set when any graphics row is accepted during this visit. RestoreValues copies it into
		/// ConfigMgr.needsReinitGraphics, and ConsiderRestoreValues counts a mismatch with that
		/// field as a change.
		/// </summary>
		private bool needsReinitGraphics;

		#endregion

		public LevelSettingsList(string strScreen, Player player) {
			Init(strScreen, player);
		}

		/// <summary>
		/// Builds or rebuilds every localized piece of the screen. Update calls it again when the
		/// game language changes, so it must stay safe to rerun: each collection is recreated
		/// rather than appended to.
		/// </summary>
		public override void Init(string strScreen, Player player) {
			//Init the Language map
			languageList = new List<int>();
			languageList.Add(0);
			languageList.Add(1);
			languageList.Add(2);
			languageList.Add(3);
			languageList.Add(4);
			languageList.Add(5);
			languageList.Add(6);
			languageList.Add(8);
			languageList.Add(7);
			languageList.Add(11);

			// One empty inner dictionary per category must exist before any GetDropList call,
			// since GetDropList indexes dropMap[category] directly.
			dropMap = new Dictionary<int, Dictionary<int, List<StringBuilder>>>();
			dropMap.Add(CATEGORY_GRAPHICS, new Dictionary<int, List<StringBuilder>>());
			dropMap.Add(CATEGORY_AUDIO, new Dictionary<int, List<StringBuilder>>());
			dropMap.Add(CATEGORY_GAMEPLAY, new Dictionary<int, List<StringBuilder>>());
			dropMap.Add(CATEGORY_NETWORK, new Dictionary<int, List<StringBuilder>>());

			base.Init(strScreen, player);

			icons = new List<int>();
			icons.Add(61);//Graphics
			icons.Add(78);//Audio
			icons.Add(13);//Gameplay
			icons.Add(94);//Network

			categoryComponentIdx = GetComponentIdx("Categories");
			dropComponentIdx = GetComponentIdx("Drop List");
			optionsComponentIdx = GetComponentIdx("Options");

			// Two null slots are added first so both the droplist slot and the options slot can be
			// assigned by index. The droplist slot is filled by UpdateCategory at the end of Init.
			blockText = new List<StringBuilder[]>();
			blockText.Add(null);
			blockText.Add(null);

			blockText[DATA_IDX_OPTIONS] = new StringBuilder[] {LocStrings.GetLocString(335), LocStrings.GetLocString(479)};

			// Runs after languageList, dropMap and blockText exist, because PopulatePair reads all
			// three for the currently selected category.
			UpdateCategory();//Update dropmap
		}
		/// <summary>
		/// Resets the cursor to the first category and component, then takes the snapshot that the
		/// discard path later compares and restores. Activating again therefore moves the baseline
		/// to whatever is configured at that moment.
		/// </summary>
		public override void Activate() {
			base.Activate();
			selCategory = 0;
			selX = 0;
			selY = 0;
			selComponent = 0;
			pFullscreen = ConfigMgr.fullScreen;
            pSurfaceFormat = ConfigMgr.surfaceFormat;
			pDisplayHeight = ConfigMgr.displayHeight;
			pDisplayWidth = ConfigMgr.displayWidth;
			pFrameRateLock = ConfigMgr.frameRateLock;
			pAccessiblefont = ConfigMgr.accessiblefont;
			pHudScale = ConfigMgr.HudScale;
			pMenuScale = ConfigMgr.MenuScale;
			pSfx = ConfigMgr.sfx;
			pBgm = ConfigMgr.bgm;
			pBlood = ConfigMgr.blood;
			pPlayerMarker = ConfigMgr.playerMarkers;
			pRangedMode = this.player.inputProfile.rangedMode;
			pVibration = this.player.inputProfile.vibration;
			pDisableMultiplayer = ConfigMgr.disableMultiplayer;
			pMultiplayerPassword = ConfigMgr.multiplayerPassword;
			pCrossplay = ConfigMgr.crossplay;
			needsReinitGraphics = false;
			pLanguage = ConfigMgr.language;
			pHideHelm = ConfigMgr.hideHelm;
			pCamZoom = ConfigMgr.CamZoom;
			pScreenShake = ConfigMgr.screenShake;
		}
		/// <summary>
		/// Entry point for selecting a category from outside; UpdateCategory must follow so the
		/// rows shown match the new category.
		/// </summary>
		public void SetCategory(int category) {
			selCategory = category;
			UpdateCategory();
		}

		/// <summary>
		/// The selComponent bound check protects the selComponentIdx lookup. Dropdown scrolling is
		/// updated even on frames where CanInput is false.
		/// </summary>
		public override void Update(Character character, float frameTime) {
			if(pGameLanguage != Game1.language) {
				Init(screen.name, this.player);
			}

			if(selComponent < selComponentIdx.Count) {
				UIComponent uiComponent = screen.uiComponent[selComponentIdx[selComponent]];
				if(CanInput()) {
					UpdateKeys(uiComponent, frameTime);
				}
				UpdateDropdownScroll(frameTime, dropComponentIdx, DATA_IDX_DROPLIST);
			}
		}
		/// <summary>
		/// Handles one frame of input. Menu return is deferred through shouldReturnToMenu so the
		/// rest of the handler runs against this level's state before Deactivate is called at the
		/// end.
		/// </summary>
		private void UpdateKeys(UIComponent uiComponent, float frameTime) {
			bool shouldReturnToMenu = false;
			// While the on-screen keyboard is open, every other key path is skipped. Once it
			// closes, its text becomes the password and the row display is refreshed.
			if(isEnteringPassword) {
				//Handle On-Screen Keyboard for entering a password
				if(!PlatformMgr.Instance.IsOnScreenKeyboardVisible(this.player)) {
					ConfigMgr.multiplayerPassword = PlatformMgr.Instance.GetOnScreenKeyboardText(player);

					dropMap[CATEGORY_NETWORK][ITEM_NETWORK_PASSWORD][DATA_IDX_DROPLIST] = new StringBuilder(ConfigMgr.multiplayerPassword);
					UpdateCategory();
					isEnteringPassword = false;
				}
			} else {
				if(selDropDown < 0) {
					//regular logic for all categories when there isn't a pop-up list
					if(this.player.keys.keyCatLeft) {
						// Category stepping wraps both ways: adding icons.Count minus one before
						// the modulo keeps the value non-negative, so with four icons category 0
						// goes to 3.
						PlaySelect();
						selCategory = (selCategory + icons.Count - 1) % icons.Count;
						UpdateCategory();
					}
					if(this.player.keys.keyCatRight) {
						PlaySelect();
						selCategory = (selCategory + 1) % icons.Count;
						UpdateCategory();
					}
					if(this.player.keys.keyRight) {
						PlaySelect();
						// Components with more than one column use left/right to move within the
						// row and wrap at both ends. Single-column components instead treat
						// left/right as category switches.
						if(uiComponent.GetSelXMax() > 1) {
							selX++;
							if(selX >= uiComponent.GetSelXMax()) {
								selX = 0;
							}
						} else {
							selCategory = (selCategory + 1) % icons.Count;
							UpdateCategory();
						}
					}
					if(this.player.keys.keyLeft) {
						PlaySelect();
						if(uiComponent.GetSelXMax() > 1) {
							selX--;
							if(selX < 0) {
								selX = uiComponent.GetSelXMax() - 1;
							}
						} else {
							selCategory = (selCategory + icons.Count - 1) % icons.Count;
							UpdateCategory();
						}
					}
					// Moving down past the last row leaves the component by decrementing
					// selComponent, wrapping to the last index. The cursor lands on row 0, and
					// selX is reset to 0 if the new component has fewer columns.
					if(this.player.keys.keyDown) {
						PlaySelect();
						selY++;
						if(selY >= uiComponent.GetSelYMax()) {
							selComponent--;
							if(selComponent < 0) {
								selComponent = selComponentIdx.Count - 1;
							}
							selY = 0;
							if(screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() == 0) {
								selY = 0;
							}
							if(selX >= screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax()) {
								selX = 0;
							}
						}
					}
					// Moving up past row 0 enters the next component, wrapping to the first, and
					// lands on its last row. A component reporting zero rows would give -1, so
					// selY is forced to 0.
					if(this.player.keys.keyUp) {
						PlaySelect();
						selY--;
						if(selY < 0) {
							selComponent++;
							if(selComponent >= selComponentIdx.Count) {
								selComponent = 0;
							}
							selY = screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() - 1;
							if(screen.uiComponent[selComponentIdx[selComponent]].GetSelYMax() == 0) {
								selY = 0;
							}
							if(selX >= screen.uiComponent[selComponentIdx[selComponent]].GetSelXMax()) {
								selX = 0;
							}
						}
					}
					if(this.player.keys.keyAccept) {
						// Accept on the category strip jumps directly to the category under the
						// cursor column, since the strip's columns follow the category order.
						if(selComponentIdx[selComponent] == categoryComponentIdx) {
							PlayConfirm();
							selCategory = selX;
							UpdateCategory();
						} else if(selComponentIdx[selComponent] == dropComponentIdx) {
							// Opens the pop-up list at the index of the current value and loads
							// its entries into dropText, which the dropdown branch uses for its
							// entry count.
							PlayConfirm();
							selDropDown = GetCurrentDropdownItem(selCategory, selY);
							dropText = GetDropList(selCategory, selY);

							//Special case for editing the password
							if(selCategory == CATEGORY_NETWORK && selY == ITEM_NETWORK_PASSWORD) {
								// On platforms with an on-screen keyboard, the password row opens
								// it pre-filled with the current password. Without one, the list
								// still opens and typing is handled by the physical-keyboard block
								// below.
								if(PlatformMgr.Instance.HasOnScreenKeyboard()) {
									isEnteringPassword = true;
									PlatformMgr.Instance.ShowOnScreenKeyboard(this.player, OnScreenKeyboardType.Alphanumeric, LocStrings.GetLocString(865).ToString(), ConfigMgr.multiplayerPassword, LocStrings.GetLocString(865).ToString(), MAX_PASSWORD_LENGTH, false);
								}
							}
						} else if(selComponentIdx[selComponent] == optionsComponentIdx) {
							// Options column 0 saves everything with ConfigMgr.Write and returns.
							// Any other column takes the same path as the cancel key.
							if(selX == 0) {
								//Return to Settings LevelList and Store the new configs.
								shouldReturnToMenu = true;
								PlayConfirm();
								ConfigMgr.Write();
							} else {
								PlayCancel();
								//Restore to previous settings, and show a prompt to apply/discard
								ConsiderRestoreValues();
							}
						}
					}
					// Cancel never writes the config: it either returns at once or asks through
					// the choice dialog whether to keep the edits.
					if(this.player.keys.keyCancel) {
						PlayCancel();
						//Restore to previous settings, and show a prompt to apply/discard
						ConsiderRestoreValues();
					}

					//Logic for entering Multiplayer password via keyboard
					switch(selCategory) {
						// Physical keyboard entry for the password, active when the network
						// category's cursor row is the password row and the platform has no
						// on-screen keyboard. Backspace removes the last character; letters and
						// digits are appended while under MAX_PASSWORD_LENGTH.
						case CATEGORY_NETWORK:
							switch(selY) {
								case ITEM_NETWORK_PASSWORD:
									if(!PlatformMgr.Instance.HasOnScreenKeyboard() && PlayerKeyboard.Instance.hasKey) {
										//Check if user wants to delete the last character
										if(PlayerKeyboard.Instance.curKey == Keys.Back) {
											if(ConfigMgr.multiplayerPassword.Length > 0) {
												ConfigMgr.multiplayerPassword = ConfigMgr.multiplayerPassword.Remove(ConfigMgr.multiplayerPassword.Length - 1, 1);
											}
										} else if(Char.IsLetterOrDigit(PlayerKeyboard.Instance.curChar) && ConfigMgr.multiplayerPassword.Length < MAX_PASSWORD_LENGTH) {
											ConfigMgr.multiplayerPassword += PlayerKeyboard.Instance.curChar.ToString();
										}

										//Update the button display
										dropMap[CATEGORY_NETWORK][ITEM_NETWORK_PASSWORD][DATA_IDX_DROPLIST] = new StringBuilder(ConfigMgr.multiplayerPassword);
										UpdateCategory();
									}
									break;
							}
							
							break;
					}
					
				} else {
					// Dropdown mode. When dropText is null the count falls back to 1, so up/down
					// wraps onto index 0 instead of dividing an empty range.
					int numItems = 1;
					if(dropText != null) {
						numItems = dropText.Count;
					}
					// The previous index lets the sound and the live preview fire only when the
					// selection actually moved, or when the mouse hover changed it.
					int prevSelDropDown = selDropDown;
					if(this.player.keys.keyDown) {
						selDropDown++;
						if(selDropDown >= numItems) {
							selDropDown = 0;
						}
					}
					if(this.player.keys.keyUp) {
						selDropDown--;
						if(selDropDown < 0) {
							selDropDown = numItems - 1;
						}
					}
					if(prevSelDropDown != selDropDown) {
						PlaySelect();
					}
					// Volumes, HUD scale, menu scale and camera zoom are written while browsing so
					// their effect is visible before accepting. Other rows change only on accept,
					// and cancelling the list leaves these previewed values in place.
					if(prevSelDropDown != selDropDown || mouseHoverChange) {
						switch(selCategory) {
							case CATEGORY_AUDIO:
								switch(selY) {
									case ITEM_AUDIO_SFX_VOL:
										ConfigMgr.sfx = selDropDown;
										break;
									case ITEM_AUDIO_BGM_VOL:
										ConfigMgr.bgm = selDropDown;
										break;
								}
								break;
							case CATEGORY_GRAPHICS:
								switch(selY) {
									case ITEM_GRAPHICS_HUD_SCALE:
										// HUD list index 0..10 maps to -4..6; index 4, shown as 80
										// + 4*5 = 100%, stores 0.
										ConfigMgr.HudScale = selDropDown - 4; //Value from -4 to 6
										break;
									case ITEM_GRAPHICS_MENU_SCALE:
										ConfigMgr.MenuScale = selDropDown;
										break;
									case ITEM_GRAPHICS_CAM_ZOOM:
										// Zoom index 0..4 maps to -16..-12; GetCurrentDropdownItem
										// adds 16 back to turn the stored value into an index.
										ConfigMgr.CamZoom = -16 + selDropDown;
										break;
								}
								break;
						}
					}

					// Accept writes the value chosen from the list into the config or input
					// profile, refreshes the displayed values, plays confirm and closes the list
					// by setting selDropDown to -1.
					if(this.player.keys.keyAccept) {
						switch(selCategory) {
							case CATEGORY_GRAPHICS:
								switch(selY) {
									case ITEM_GRAPHICS_RESOLUTION:
										// The resolution list is fetched again with the current
										// fullscreen mode, and must match the one GetDropList
										// built for the index to refer to the same entry.
										List<Point> totalResol = VideoOptions.GetResolutions(null, ConfigMgr.fullScreen);
										ConfigMgr.displayWidth = totalResol[selDropDown].X;
										ConfigMgr.displayHeight = totalResol[selDropDown].Y;

										break;
									case ITEM_GRAPHICS_FULLSCREEN:
										ConfigMgr.fullScreen = selDropDown;
										break;
									case ITEM_GRAPHICS_FRAMERATELOCK:
										ConfigMgr.frameRateLock = VideoOptions.Framerates[selDropDown];
										break;
									case ITEM_GRAPHICS_HDR:
										// The HDR and accessible-font lists each have two entries,
										// so index 1 means on. This matches GetCurrentDropdownItem
										// returning 1 for HDR and for the font being enabled.
										ConfigMgr.surfaceFormat = selDropDown == 1 ? SurfaceFormat.HDR : SurfaceFormat.Color;
										break;
									case ITEM_GRAPHICS_ACCESSIBLE_FONT:
										ConfigMgr.accessiblefont = selDropDown > 0;
										break;
								}

								//Restart might be required to change resolution
								ConfigMgr.needsReinitGraphics = true;
								// Set for any accepted graphics row, including ones not listed in
								// the switch above, so leaving through the discard dialog keeps
								// the reinit request consistent.
								needsReinitGraphics = true;
								break;
							case CATEGORY_AUDIO:
								break;
							case CATEGORY_GAMEPLAY:
								switch(selY) {
									case ITEM_GAMEPLAY_BLOOD:
										// Index 0 turns blood off and any other index turns it on,
										// matching GetCurrentDropdownItem returning 0 or 1.
										ConfigMgr.blood = (selDropDown == 0 ? false : true);
										break;
									case ITEM_GAMEPLAY_PLAYER_MARKERS:
										ConfigMgr.playerMarkers = selDropDown;
										break;
									case ITEM_GAMEPLAY_RANGED_MODE:
										this.player.inputProfile.rangedMode = selDropDown;
										break;
									case ITEM_GAMEPLAY_LANGUAGE:
										// A bounds check guards languageList. The new language is
										// applied to Game1 at once and the text and message tables
										// are reloaded, so the screen changes language before
										// saving.
										if(selDropDown >= 0 && selDropDown < languageList.Count) {
											ConfigMgr.language = languageList[selDropDown];

											//Apply the new language immediately
											Game1.language = ConfigMgr.language;
											Seltenix.hud.Text.Init(Loader.Content);
											MessageDictionary.Populate();
										}
										break;
									case ITEM_GAMEPLAY_VIBRATION:
										this.player.inputProfile.vibration = selDropDown;
										break;
									case ITEM_GAMEPLAY_HIDE_HELM:
										ConfigMgr.hideHelm = selDropDown > 0;
										break;
									case ITEM_GAMEPLAY_SCREEN_SHAKE:
										ConfigMgr.screenShake = selDropDown;
										break;
								}
								break;
							case CATEGORY_NETWORK:
								switch(selY) {
									case ITEM_NETWORK_ENABLE:
										// The enable list is ordered so index 0 means disabled;
										// GetCurrentDropdownItem reverses this by returning 1 when
										// multiplayer is not disabled.
										ConfigMgr.disableMultiplayer = (selDropDown == 0 ? true : false);
										break;
									case ITEM_NETWORK_CROSSPLAY:
										// The crossplay list shows its two entries in the reverse
										// order of the other on/off rows, so index 1 stores 0 and
										// index 0 stores 1, mirroring GetCurrentDropdownItem.
										ConfigMgr.crossplay = (selDropDown == 1 ? 0 : 1);
										break;
								}
								break;
						}
						UpdateCategory();
						PlayConfirm();
						selDropDown = -1;
					}
					// Cancel closes the list without applying the highlighted entry.
					if(this.player.keys.keyCancel) {
						PlayCancel();
						selDropDown = -1;
					}
				}
			}
			// Performed last so Deactivate happens after this frame's key handling has finished
			// using this level's state.
			if(shouldReturnToMenu) {
				ReturnToPreviousMenu();
			}
		}

		/// <summary>
		/// Hands control back to the settings level at screen 54. Its selY is set after Activate to
		/// the category just viewed, so its cursor points at the matching entry.
		/// </summary>
		public void ReturnToPreviousMenu() {
			Deactivate();
			//Return to Settings LevelList
			LevelSettings levelSettings = (LevelSettings)this.player.menu.GetLevelByScreen(54);
			levelSettings.Activate();
			levelSettings.selY = selCategory;
		}

		/// <summary>
		/// Writes the Activate snapshot back into ConfigMgr and the input profile. The graphics
		/// reinit flag is set from whether a graphics row was accepted during this visit, not from
		/// the snapshot.
		/// </summary>
		public void RestoreValues() {
			ConfigMgr.fullScreen = pFullscreen;
			ConfigMgr.surfaceFormat = pSurfaceFormat;
			ConfigMgr.displayHeight = pDisplayHeight;
			ConfigMgr.displayWidth = pDisplayWidth;
			ConfigMgr.frameRateLock = pFrameRateLock;
			ConfigMgr.HudScale = pHudScale;
			ConfigMgr.MenuScale = pMenuScale;
			ConfigMgr.accessiblefont = pAccessiblefont;
			ConfigMgr.sfx = pSfx;
			ConfigMgr.bgm = pBgm;
			ConfigMgr.blood = pBlood;
			ConfigMgr.playerMarkers = pPlayerMarker;
			this.player.inputProfile.rangedMode = pRangedMode;
			this.player.inputProfile.vibration = pVibration;
			ConfigMgr.disableMultiplayer = pDisableMultiplayer;
			ConfigMgr.multiplayerPassword = pMultiplayerPassword;
			ConfigMgr.crossplay = pCrossplay;
			ConfigMgr.hideHelm = pHideHelm;
			ConfigMgr.screenShake = pScreenShake;
			ConfigMgr.CamZoom = pCamZoom;
		
			ConfigMgr.needsReinitGraphics = needsReinitGraphics;

			//Make sure to re-apply non Graphics-related changes, since the
			//player only has the option to discard them, not just the whole changes
			//made during the Settings menu.
			ConfigMgr.language = pLanguage;
			// Language is reapplied only when it actually changed, since reloading the text and
			// message tables reinitializes their content.
			if(Game1.language != ConfigMgr.language) {
				Game1.language = ConfigMgr.language;
				Seltenix.hud.Text.Init(Loader.Content);
				MessageDictionary.Populate();
			}
		}

		/// <summary>
		/// Compares every snapshot field, plus the reinit flag, against the live values. Any
		/// difference freezes this level and opens the choice dialog at screen 26 with the loc
		/// strings passed below; with no differences it returns directly.
		/// </summary>
		private void ConsiderRestoreValues() {
			if(ConfigMgr.fullScreen != pFullscreen || ConfigMgr.surfaceFormat != pSurfaceFormat || ConfigMgr.displayHeight != pDisplayHeight || ConfigMgr.displayWidth != pDisplayWidth || ConfigMgr.frameRateLock != pFrameRateLock || ConfigMgr.accessiblefont != pAccessiblefont || ConfigMgr.HudScale != pHudScale || ConfigMgr.MenuScale != pMenuScale || ConfigMgr.sfx != pSfx || ConfigMgr.bgm != pBgm || ConfigMgr.blood != pBlood || ConfigMgr.playerMarkers != pPlayerMarker || this.player.inputProfile.rangedMode != pRangedMode || this.player.inputProfile.vibration != pVibration || ConfigMgr.disableMultiplayer != pDisableMultiplayer || ConfigMgr.multiplayerPassword != pMultiplayerPassword || ConfigMgr.crossplay != pCrossplay || ConfigMgr.needsReinitGraphics != needsReinitGraphics || ConfigMgr.language != pLanguage || ConfigMgr.screenShake != pScreenShake || ConfigMgr.hideHelm != pHideHelm || ConfigMgr.CamZoom != pCamZoom) {
				//If there are any modified changes, wait until player confirms to apply them
				frozen = true;
				LevelMidChoice levelMidChoice = (LevelMidChoice)this.player.menu.GetLevelByScreen(26);
				levelMidChoice.SetChoice(14, DialogMgr.GetLocStr(487), DialogMgr.GetLocStr(1121), DialogMgr.GetLocStr(834));
				levelMidChoice.Activate();
			} else {
				//Otherwise return directly to Settings LevelList
				ReturnToPreviousMenu();
				
			}
		}



		/// <summary>
		/// Returns the pop-up index that represents the current stored value of a row, the inverse
		/// of the accept handler's mapping. Rows not handled here, such as the password, return -1,
		/// which PopulatePair clamps to 0.
		/// </summary>
		private int GetCurrentDropdownItem(int category, int item) {
			int dropId = -1;
			switch(category) {
				case CATEGORY_GRAPHICS:
					switch(item) {
						case ITEM_GRAPHICS_FULLSCREEN:
							return ConfigMgr.fullScreen;
						case ITEM_GRAPHICS_RESOLUTION:
							// If the current size matches no listed resolution, the last entry is
							// chosen; if several match, the last matching index wins because the
							// loop never breaks.
							List<Point> totalResol = VideoOptions.GetResolutions(null, ConfigMgr.fullScreen);
							int dropDownId = totalResol.Count - 1;
							for(int i = 0; i < totalResol.Count; i++) {
								if(ConfigMgr.displayWidth == totalResol[i].X && ConfigMgr.displayHeight == totalResol[i].Y) {
									dropDownId = i;
								}
							}
							return dropDownId;
						case ITEM_GRAPHICS_FRAMERATELOCK:
							// An unlisted frame rate lock falls back to index 0.
							int dropDownId1 = 0;
							for(int i = 0; i < VideoOptions.Framerates.Count; i++) {
								if(ConfigMgr.frameRateLock == VideoOptions.Framerates[i]) {
									dropDownId1 = i;
								}
							}
							return dropDownId1;
						case ITEM_GRAPHICS_HDR:
							if(ConfigMgr.surfaceFormat != SurfaceFormat.HDR) return 0;
							return 1;
						case ITEM_GRAPHICS_ACCESSIBLE_FONT:
							if(ConfigMgr.accessiblefont == false) return 0;
							return 1;
						case ITEM_GRAPHICS_HUD_SCALE:
							// Stored HUD scale -4..6 becomes index 0..10, the inverse of
							// subtracting 4 on selection.
							return ConfigMgr.HudScale + 4;//Value from -4 to 6
						case ITEM_GRAPHICS_MENU_SCALE:
							return ConfigMgr.MenuScale;//Values from 0 to 6
						case ITEM_GRAPHICS_CAM_ZOOM:
							return ConfigMgr.CamZoom - -16;
					}
					break;
				case CATEGORY_AUDIO:
					switch(item) {
						case ITEM_AUDIO_SFX_VOL:
							return ConfigMgr.sfx;
						case ITEM_AUDIO_BGM_VOL:
							return ConfigMgr.bgm;
					}
					break;
				case CATEGORY_NETWORK:
					switch(item) {
						case ITEM_NETWORK_ENABLE:
							if(ConfigMgr.disableMultiplayer == false) return 1;
							return 0;
						case ITEM_NETWORK_CROSSPLAY:
							if(ConfigMgr.crossplay == 0) return 1;
							return 0;
					}
					break;
				case CATEGORY_GAMEPLAY:
					switch(item) {
						case ITEM_GAMEPLAY_BLOOD:
							if(ConfigMgr.blood == false) return 0;
							return 1;
						case ITEM_GAMEPLAY_PLAYER_MARKERS:
							return ConfigMgr.playerMarkers;
						case ITEM_GAMEPLAY_RANGED_MODE:
							return this.player.inputProfile.rangedMode;
						case ITEM_GAMEPLAY_LANGUAGE:
							// A language id missing from languageList shows as index 0.
							for(int i = 0; i < languageList.Count; i++) {
								if(ConfigMgr.language == languageList[i]) {
									return i;
								}
							}
							return 0;
						case ITEM_GAMEPLAY_VIBRATION:
							return this.player.inputProfile.vibration;
						case ITEM_GAMEPLAY_HIDE_HELM:
							if(!ConfigMgr.hideHelm) return 0;
							return 1;
						case ITEM_GAMEPLAY_SCREEN_SHAKE:
							return ConfigMgr.screenShake;
					}
					break;
			}

			return dropId;
		}

		/// <summary>
		/// Rebuilds the header and the label/value block for the active category. Each call
		/// allocates a new block array of twice the category's row count, so stale rows from a
		/// larger category are dropped.
		/// </summary>
		private void UpdateCategory() {
			// text needs only the droplist slot, created once; later calls overwrite that slot.
			if(text == null) {
				text = new List<StringBuilder>();
				text.Add(null);
			}
			switch(selCategory) {
				#region ---------------CATEGORY_GRAPHICS-----------------
				case CATEGORY_GRAPHICS:
					text[DATA_IDX_DROPLIST] = LocStrings.GetLocString(946);
					// Size 16 is 2 * ITEM_GRAPHICS_TOTAL: labels at 0..7 and values at 8..15.
					// Audio uses 4, gameplay 14 and network 6 by the same rule.
					blockText[DATA_IDX_DROPLIST] = new StringBuilder[16];

					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_RESOLUTION, ITEM_GRAPHICS_TOTAL, 918);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_FULLSCREEN, ITEM_GRAPHICS_TOTAL, 614);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_FRAMERATELOCK, ITEM_GRAPHICS_TOTAL, 667);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_HDR, ITEM_GRAPHICS_TOTAL, 736);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_ACCESSIBLE_FONT, ITEM_GRAPHICS_TOTAL, 336);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_HUD_SCALE, ITEM_GRAPHICS_TOTAL, 746);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_MENU_SCALE, ITEM_GRAPHICS_TOTAL, 819);
					PopulatePair(CATEGORY_GRAPHICS, ITEM_GRAPHICS_CAM_ZOOM, ITEM_GRAPHICS_TOTAL, 1143);
					break;
				#endregion
				#region ---------------CATEGORY_AUDIO-----------------
				case CATEGORY_AUDIO:
					text[DATA_IDX_DROPLIST] = LocStrings.GetLocString(944);
					blockText[DATA_IDX_DROPLIST] = new StringBuilder[4];

					PopulatePair(CATEGORY_AUDIO, ITEM_AUDIO_SFX_VOL, ITEM_AUDIO_TOTAL, 952);
					PopulatePair(CATEGORY_AUDIO, ITEM_AUDIO_BGM_VOL, ITEM_AUDIO_TOTAL, 473);
					break;
				#endregion
				#region ---------------CATEGORY_GAMEPLAY-----------------
				case CATEGORY_GAMEPLAY:
					text[DATA_IDX_DROPLIST] = LocStrings.GetLocString(945);
					blockText[DATA_IDX_DROPLIST] = new StringBuilder[14];

					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_BLOOD, ITEM_GAMEPLAY_TOTAL, 475);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_PLAYER_MARKERS, ITEM_GAMEPLAY_TOTAL, 871);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_RANGED_MODE, ITEM_GAMEPLAY_TOTAL, 894);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_LANGUAGE, ITEM_GAMEPLAY_TOTAL, 794);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_VIBRATION, ITEM_GAMEPLAY_TOTAL, 1109);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_HIDE_HELM, ITEM_GAMEPLAY_TOTAL, 738);
					PopulatePair(CATEGORY_GAMEPLAY, ITEM_GAMEPLAY_SCREEN_SHAKE, ITEM_GAMEPLAY_TOTAL, 1147);

					break;
				#endregion
				#region ---------------CATEGORY_NETWORK-----------------
				case CATEGORY_NETWORK:
					text[DATA_IDX_DROPLIST] = LocStrings.GetLocString(948);
					blockText[DATA_IDX_DROPLIST] = new StringBuilder[6];

					PopulatePair(CATEGORY_NETWORK, ITEM_NETWORK_ENABLE, ITEM_NETWORK_TOTAL, 831);
					PopulatePair(CATEGORY_NETWORK, ITEM_NETWORK_PASSWORD, ITEM_NETWORK_TOTAL, 865);
					PopulatePair(CATEGORY_NETWORK, ITEM_NETWORK_CROSSPLAY, ITEM_NETWORK_TOTAL, 591);
					break;
				#endregion

				default:
					break;
			}
		}
		/// <summary>
		/// Writes one row: the label at the row index and the text of the current choice at the row
		/// index plus total. For example, graphics HUD scale goes to 5 and its value to 13.
		/// </summary>
		private void PopulatePair(int category, int item, int total, int itemStringIdx) {
			int dropId = GetCurrentDropdownItem(category, item);
			// Only the lower bound is handled here; the upper bound is checked once the list
			// length is known below.
			if(dropId < 0) dropId = 0;//clamp the dropdown item, in case it failed to find the matching preference in the config
			List<StringBuilder> sbList = GetDropList(category, item);
			if(dropId >= sbList.Count) dropId = sbList.Count - 1;//clamp for safety

			//Populate the text block
			blockText[DATA_IDX_DROPLIST][item] = LocStrings.GetLocString(itemStringIdx);
			blockText[DATA_IDX_DROPLIST][item + total] = sbList[dropId];
		}

		/// <summary>
		/// Rebuilds the pop-up entries for one row from the current configuration and localized
		/// strings, stores them in dropMap and returns the stored list. Rows without a case get an
		/// empty list.
		/// </summary>
		private List<StringBuilder> GetDropList(int category, int items) {
			// Creates the row key on first use; the assignment at the end then replaces the value
			// with the freshly built list.
			if(!dropMap[category].ContainsKey(items)) {
				dropMap[category].Add(items, new List<StringBuilder>());
			}
			List<StringBuilder> strList = new List<StringBuilder>();
			switch(category) {
				case CATEGORY_GRAPHICS:
					switch(items) {
						case ITEM_GRAPHICS_FULLSCREEN:
							strList.Add(LocStrings.GetLocString(1118));
							strList.Add(LocStrings.GetLocString(668));
							strList.Add(LocStrings.GetLocString(476));
							break;
						case ITEM_GRAPHICS_HDR:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_GRAPHICS_RESOLUTION:
							// Built with the current fullscreen mode, so the entries change when
							// fullscreen does and are rebuilt on each call.
							List<Point> totalResol = VideoOptions.GetResolutions(null, ConfigMgr.fullScreen);
							for(int i = 0; i < totalResol.Count; i++) {
								strList.Add(new StringBuilder(totalResol[i].X.ToString() + " x " + totalResol[i].Y.ToString()));
							}
							break;
						case ITEM_GRAPHICS_FRAMERATELOCK:
							// A frame rate of 0 is shown with a localized label instead of a
							// number; the other rates are shown as numbers.
							for(int i = 0; i < VideoOptions.Framerates.Count; i++) {
								strList.Add(VideoOptions.Framerates[i] == 0
									? LocStrings.GetLocString(857)
									: new StringBuilder(VideoOptions.Framerates[i].ToString()));
							}
							break;
						case ITEM_GRAPHICS_ACCESSIBLE_FONT:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_GRAPHICS_HUD_SCALE:
							// Eleven steps from 80% to 130% in 5% steps, matching stored HUD scale
							// values -4..6.
							for(int i = 0; i < 11; i++) {
								strList.Add(new StringBuilder(((80 + i*5)).ToString()+"%"));
							}
							break;
						case ITEM_GRAPHICS_MENU_SCALE:
							// Seven steps from 100% to 130%; the selected index is stored
							// unchanged as MenuScale.
							for(int i = 0; i < 7; i++) {
								strList.Add(new StringBuilder(((100 + i * 5)).ToString()+"%"));
							}
							break;
						case ITEM_GRAPHICS_CAM_ZOOM:
							// Five entries at +0, +6, +12, +18 and +25%, since i*6.25 is truncated
							// to an int (3 gives 18.75, shown as 18).
							for(int i = 0; i < 5; i++) {
								strList.Add(new StringBuilder("+" + ((int)(i * 6.25f)).ToString() + "%"));
							}
							break;
					}
					break;
				case CATEGORY_AUDIO:
					switch(items) {
						case ITEM_AUDIO_SFX_VOL:
						case ITEM_AUDIO_BGM_VOL:
							// Eleven entries 0%..100% in 10% steps; the index 0..10 itself is the
							// stored volume.
							for(int i = 0; i < 11; i++) {
								strList.Add(new StringBuilder((i * 10).ToString() + "%"));
							}
							break;
					}
					break;
				case CATEGORY_GAMEPLAY:
					switch(items) {
						case ITEM_GAMEPLAY_BLOOD:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_GAMEPLAY_PLAYER_MARKERS:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(813));
							strList.Add(LocStrings.GetLocString(571));
							strList.Add(LocStrings.GetLocString(338));
							break;
						case ITEM_GAMEPLAY_RANGED_MODE:
							strList.Add(LocStrings.GetLocString(893));
							strList.Add(LocStrings.GetLocString(896));
							strList.Add(LocStrings.GetLocString(895));
							break;
						case ITEM_GAMEPLAY_LANGUAGE:
							// Follows languageList order, so each entry's position matches the
							// index the accept handler looks up; ids with a case here but absent
							// from languageList produce no entry.
							foreach(int lang in languageList) {
								switch(lang) {
									case 0:
										strList.Add(LocStrings.GetLocString(797));
										break;
									case 1:
										strList.Add(LocStrings.GetLocString(798));
										break;
									case 2:
										strList.Add(LocStrings.GetLocString(800));
										break;
									case 3:
										strList.Add(LocStrings.GetLocString(799));
										break;
									case 4:
										strList.Add(LocStrings.GetLocString(806));
										break;
									case 5:
										strList.Add(LocStrings.GetLocString(804));
										break;
									case 6:
										strList.Add(LocStrings.GetLocString(801));
										break;
									case 7:
										strList.Add(LocStrings.GetLocString(795));
										break;
									case 8:
										strList.Add(LocStrings.GetLocString(802));
										break;
									case 9:
										strList.Add(LocStrings.GetLocString(805));
										break;
									case 10:
										strList.Add(LocStrings.GetLocString(803));
										break;
									case 11:
										strList.Add(LocStrings.GetLocString(796));
										break;
								}
							}
							break;
						case ITEM_GAMEPLAY_VIBRATION:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_GAMEPLAY_HIDE_HELM:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_GAMEPLAY_SCREEN_SHAKE:
							strList.Add(LocStrings.GetLocString(857));
							// Index 0 is the localized label, then 50%, 100%, 150% and 200%; the
							// index is stored directly as screenShake.
							for(int i = 1; i < 5; i++) {
								strList.Add(new StringBuilder((i*50).ToString()+"%"));
							}
							break;
					}
					break;
				case CATEGORY_NETWORK:
					switch(items) {
						case ITEM_NETWORK_ENABLE:
							strList.Add(LocStrings.GetLocString(857));
							strList.Add(LocStrings.GetLocString(859));
							break;
						case ITEM_NETWORK_PASSWORD:
							// A single entry showing the current password, so the pop-up has one
							// item and PopulatePair shows the password as the row value.
							strList.Add(new StringBuilder(ConfigMgr.multiplayerPassword));
							break;
						case ITEM_NETWORK_CROSSPLAY:
							// Listed in the reverse order of the other on/off rows, which the
							// crossplay mappings in the accept handler and GetCurrentDropdownItem
							// depend on.
							strList.Add(LocStrings.GetLocString(859));
							strList.Add(LocStrings.GetLocString(857));
							break;
					}
					break;
			}

			// Overwrites any list stored earlier for this row, including one set directly by
			// UpdateKeys for the password.
			dropMap[category][items] = strList;

			return dropMap[category][items];
		}
	}
}
