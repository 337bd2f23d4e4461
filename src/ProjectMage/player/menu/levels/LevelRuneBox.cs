using System.Collections.Generic;
using System.Text;
using Common;
using Chronicler.dialog;
using Chronicler.missions;
using ProjectMage.character;
using ProjectMage.hud;
using ProjectMage.player.missions;
using Seltenix.UIFormat;
using Seltenix.UIFormat.UIDefs;

namespace ProjectMage.player.menu.levels
{
	/// <summary>
	/// The rune board. As the mission board (CreateMissions(true)) it lists the available missions
	/// of the chosen category; accepting a mission sets its five runes in the rune slots, a rune
	/// picked from the grid goes into the first empty slot and a picked slot is emptied. The
	/// portal then opens for the mission whose runes match the slots. As the carving board
	/// (CreateMissions(false)) it spells a co-op word with the alphabet runes, and Y offers to
	/// host or join with it. The screen's rune grids and slot rows tell the two apart by their
	/// Alphabet field.
	/// </summary>
	public class LevelRuneBox : LevelBase
	{
		public const int DATA_IDX_DESC = 0;

		/// <summary>
		/// Mission categories in category-bar order, each with its icon and the text shown when
		/// it has no mission.
		/// </summary>
		public const int CATEGORY_HUNTS = 0;
		public const int CATEGORY_SIDE_HUNTS = 1;
		public const int CATEGORY_BOUNTIES = 2;
		public const int CATEGORY_QUICKPLAY = 3;
		private static readonly int[] CATEGORY_EMPTY_STR = new int[]
		{
			LocStrings.STR_NO_HUNTS_AVAILABLE, LocStrings.STR_NO_SIDE_HUNTS_AVAILABLE,
			LocStrings.STR_NO_BOUNTIES_AVAILABLE, LocStrings.STR_NO_QP_AVAILABLE
		};

		/// <summary>
		/// The alphabet runes spell A to Z (PlayerRunes.SetCoopState).
		/// </summary>
		public const int ALPHABET_RUNES = 26;

		/// <summary>
		/// True for the mission board, false for the co-op carving board.
		/// </summary>
		public bool missions = true;

		public int missionsComponentIdx = -1;
		public int categoryComponentIdx = -1;
		public int textBoxComponentIdx = -1;
		public int runeBoxComponentIdx = -1;
		public int runeRecipeComponentIdx = -1;
		public int wordBoxComponentIdx = -1;
		public int wordRecipeComponentIdx = -1;

		public LevelRuneBox(string strScreen, Player player)
		{
			Init(strScreen, player);
			textBoxComponentIdx = GetComponentIdx("Description");
			for (int i = 0; i < screen.uiComponent.Count; i++)
			{
				UIComponent uiComponent = screen.uiComponent[i];
				switch (uiComponent.type)
				{
					case UIDefCatalog.TYPE_MISSIONS:
						missionsComponentIdx = i;
						break;
					case UIDefCatalog.TYPE_CATEGORY_BAR:
						categoryComponentIdx = i;
						break;
					case UIDefCatalog.TYPE_RUNE_BOX:
						if (uiComponent.GetBooleanData(UIDefRuneBox.FIELD_ALPHABET))
							wordBoxComponentIdx = i;
						else
							runeBoxComponentIdx = i;
						break;
					case UIDefCatalog.TYPE_RUNE_RECIPE:
						if (uiComponent.GetBooleanData(UIDefRuneRecipe.FIELD_ALPHABET))
							wordRecipeComponentIdx = i;
						else
							runeRecipeComponentIdx = i;
						break;
				}
			}
			icons = new List<int>();
			icons.Add(UIRender.ICON_JOURNAL);
			icons.Add(UIRender.ICON_SCROLL);
			icons.Add(UIRender.ICON_BESTIARY);
			icons.Add(UIRender.ICON_PERSON);
			selCategory = CATEGORY_HUNTS;
		}

		/// <summary>
		/// Readies the board before it opens or before a rune is set from the network: sets up the
		/// player's rune slots and travel runes the first time, refreshes the available missions
		/// and filters them by the current category.
		/// </summary>
		public void CreateMissions(bool missions)
		{
			this.missions = missions;
			PlayerRunes runes = player.runes;
			if (runes.runeSlot == null)
			{
				runes.runeSlot = NewSlots(Mission.RUNE_COUNT);
				runes.runeSlotVec = new Vector2[Mission.RUNE_COUNT];
				runes.runeSlotSize = new float[Mission.RUNE_COUNT];
				int count = GetCellCount(runeBoxComponentIdx);
				if (player.missions.glyphUnlock.Length > count)
				{
					count = player.missions.glyphUnlock.Length;
				}
				runes.runeTravel = NewTravel(count);
			}
			if (runes.coopRuneSlot == null)
			{
				int letters = wordRecipeComponentIdx > -1 ? screen.uiComponent[wordRecipeComponentIdx].GetIntData(UIDefRuneRecipe.FIELD_COLUMNS) : Mission.RUNE_COUNT;
				runes.coopRuneSlot = NewSlots(letters);
				runes.coopRuneSlotVec = new Vector2[letters];
				runes.coopRuneSlotSize = new float[letters];
				int count = GetCellCount(wordBoxComponentIdx);
				runes.coopRuneTravel = NewTravel(count > ALPHABET_RUNES ? count : ALPHABET_RUNES);
			}
			player.missions.UpdateAvailableMissions(true);
			RefreshFilteredMissionList();
		}

		private static int[] NewSlots(int count)
		{
			int[] slots = new int[count];
			for (int i = 0; i < count; i++)
			{
				slots[i] = -1;
			}
			return slots;
		}

		/// <summary>
		/// One travel entry per rune cell, each drawing its own rune.
		/// </summary>
		private static PlayerRunes.RuneTravel[] NewTravel(int count)
		{
			PlayerRunes.RuneTravel[] travel = new PlayerRunes.RuneTravel[count];
			for (int i = 0; i < count; i++)
			{
				travel[i].img = i;
				travel[i].slot = -1;
			}
			return travel;
		}

		private int GetCellCount(int componentIdx)
		{
			if (componentIdx < 0)
			{
				return 0;
			}
			UIComponent uiComponent = screen.uiComponent[componentIdx];
			return uiComponent.GetIntData(UIDefRuneBox.FIELD_COLUMNS) * uiComponent.GetIntData(UIDefRuneBox.FIELD_ROWS);
		}

		/// <summary>
		/// Only the components of the current board take the cursor.
		/// </summary>
		public override void Activate()
		{
			base.Activate();
			List<int> boardComponents = new List<int>();
			foreach (int idx in selComponentIdx)
			{
				bool word = idx == wordBoxComponentIdx || idx == wordRecipeComponentIdx;
				bool mission = idx == missionsComponentIdx || idx == categoryComponentIdx || idx == runeBoxComponentIdx || idx == runeRecipeComponentIdx;
				if (missions ? !word : !mission)
				{
					boardComponents.Add(idx);
				}
			}
			selComponentIdx = boardComponents;
			UpdateDescription();
		}

		/// <summary>
		/// Fills the player's filtered lists with the positions, in availableMissions and
		/// localOnlyAvailableMissions, of the missions in the current category, and keeps selY
		/// on the list.
		/// </summary>
		public void RefreshFilteredMissionList()
		{
			PlayerMissions playerMissions = player.missions;
			playerMissions.filteredMissionList = new List<int>();
			for (int i = 0; i < playerMissions.availableMissions.Count; i++)
			{
				if (InCategory(MissionCatalog.mission[playerMissions.availableMissions[i]]))
				{
					playerMissions.filteredMissionList.Add(i);
				}
			}
			playerMissions.filteredLocalOnlyMissions = new List<int>();
			for (int i = 0; i < playerMissions.localOnlyAvailableMissions.Count; i++)
			{
				if (InCategory(MissionCatalog.mission[playerMissions.localOnlyAvailableMissions[i]]))
				{
					playerMissions.filteredLocalOnlyMissions.Add(i);
				}
			}
			if (IsSelected(missionsComponentIdx) && selY >= playerMissions.filteredLocalOnlyMissions.Count)
			{
				selY = 0;
			}
			UpdateDescription();
		}

		private bool InCategory(Mission mission)
		{
			int type = mission.GetMissionType();
			switch (selCategory)
			{
				case CATEGORY_HUNTS:
					return type == Mission.MISSION_TYPE_WORLD || type == Mission.MISSION_TYPE_MAIN;
				case CATEGORY_SIDE_HUNTS:
					return type == Mission.MISSION_TYPE_SIDE;
				case CATEGORY_BOUNTIES:
					return type == Mission.MISSION_TYPE_BOUNTY;
				case CATEGORY_QUICKPLAY:
					return type == Mission.MISSION_TYPE_QUICKPLAY;
			}
			return false;
		}

		/// <summary>
		/// The catalog index of the mission on list row selY, or -1.
		/// </summary>
		private int GetSelectedMission()
		{
			PlayerMissions playerMissions = player.missions;
			if (selY < 0 || selY >= playerMissions.filteredLocalOnlyMissions.Count)
			{
				return -1;
			}
			return playerMissions.localOnlyAvailableMissions[playerMissions.filteredLocalOnlyMissions[selY]];
		}

		/// <summary>
		/// A listed mission can be set only when the session has it in the current category too;
		/// otherwise the list shows it dimmed.
		/// </summary>
		private bool IsAvailable(int missionIdx)
		{
			PlayerMissions playerMissions = player.missions;
			for (int i = 0; i < playerMissions.filteredMissionList.Count; i++)
			{
				if (playerMissions.availableMissions[playerMissions.filteredMissionList[i]] == missionIdx)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An empty category shows its "none available" text in the description box.
		/// </summary>
		private void UpdateDescription()
		{
			if (blockText == null)
			{
				blockText = new List<StringBuilder[]>();
			}
			while (blockText.Count <= DATA_IDX_DESC)
			{
				blockText.Add(null);
			}
			blockText[DATA_IDX_DESC] = null;
			if (missions && player.missions.filteredLocalOnlyMissions.Count < 1 && textBoxComponentIdx > -1)
			{
				int charsPerLine = screen.uiComponent[textBoxComponentIdx].GetCharsPerLine();
				blockText[DATA_IDX_DESC] = WordWrap.Wrap(player, LocStrings.GetLocStr(CATEGORY_EMPTY_STR[selCategory]), charsPerLine, 2);
			}
		}

		private bool IsSelected(int componentIdx)
		{
			return componentIdx > -1 && selComponentIdx != null && selComponent < selComponentIdx.Count && selComponentIdx[selComponent] == componentIdx;
		}

		internal override int GetTipType()
		{
			return missions ? TIP_TYPE_CAT_SELECT_DETAILS_CLOSE : TIP_TYPE_SELECT_CLOSE;
		}

		public override void Update(Character character, float frameTime)
		{
			UpdateTravel(player.runes.runeTravel, frameTime);
			UpdateTravel(player.runes.coopRuneTravel, frameTime);
			if (CanInput())
			{
				if (player.keys.keyCancel)
				{
					PlayCancel();
					Deactivate();
					return;
				}
				if (missions)
				{
					UpdateMissionBoard();
				}
				else
				{
					UpdateWordBoard();
				}
			}
			int prevComponent = selComponent;
			int prevX = selX;
			int prevY = selY;
			base.Update(character, frameTime);
			if (missionsComponentIdx > -1)
			{
				UpdateMissionScroll(frameTime, missionsComponentIdx, screen.uiComponent[missionsComponentIdx].GetIntData(UIDefMissions.FIELD_DATA_IDX));
			}
			if (prevComponent != selComponent || prevX != selX || prevY != selY || mouseHoverChange)
			{
				if (!mouseHoverChange)
				{
					PlaySelect();
				}
				mouseHoverChange = false;
			}
		}

		private static void UpdateTravel(PlayerRunes.RuneTravel[] travel, float frameTime)
		{
			if (travel == null)
			{
				return;
			}
			for (int i = 0; i < travel.Length; i++)
			{
				if (travel[i].active)
				{
					travel[i].Update(frameTime);
				}
			}
		}

		private void UpdateMissionBoard()
		{
			PlayerRunes runes = player.runes;
			if (player.keys.keyCatRight || player.keys.keyCatLeft)
			{
				PlaySelect();
				if (player.keys.keyCatRight)
					selCategory = (selCategory + 1) % icons.Count;
				else
					selCategory = (selCategory + icons.Count - 1) % icons.Count;
				RefreshFilteredMissionList();
			}
			else if (player.keys.keyYOption && IsSelected(missionsComponentIdx))
			{
				int missionIdx = GetSelectedMission();
				if (missionIdx > -1)
				{
					PlayAccept();
					LevelMissionDetails details = (LevelMissionDetails)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_MISSION_DETAILS);
					Deactivate();
					details.Activate();
					details.RefreshText(missionIdx);
				}
			}
			else if (player.keys.keyAccept)
			{
				if (IsSelected(categoryComponentIdx))
				{
					PlayAccept();
					selCategory = selX;
					RefreshFilteredMissionList();
				}
				else if (IsSelected(missionsComponentIdx))
				{
					int missionIdx = GetSelectedMission();
					if (missionIdx > -1 && IsAvailable(missionIdx))
					{
						PlayConfirm();
						Mission mission = MissionCatalog.mission[missionIdx];
						for (int i = 0; i < runes.runeSlot.Length; i++)
						{
							runes.AssignRune(i, mission.runes[i]);
						}
					}
					else
					{
						PlayCancel();
					}
				}
				else if (IsSelected(runeBoxComponentIdx))
				{
					int rune = selX + selY * screen.uiComponent[runeBoxComponentIdx].GetIntData(UIDefRuneBox.FIELD_COLUMNS);
					int slot = System.Array.IndexOf(runes.runeSlot, -1);
					bool locked = rune < player.missions.glyphUnlock.Length && !player.missions.glyphUnlock[rune];
					if (slot > -1 && !locked && System.Array.IndexOf(runes.runeSlot, rune) < 0)
					{
						PlayConfirm();
						runes.AssignRune(slot, rune);
					}
					else
					{
						PlayCancel();
					}
				}
				else if (IsSelected(runeRecipeComponentIdx))
				{
					if (selX < runes.runeSlot.Length && runes.runeSlot[selX] > -1)
					{
						PlayCancel();
						runes.AssignRune(selX, -1);
					}
				}
			}
		}

		private void UpdateWordBoard()
		{
			PlayerRunes runes = player.runes;
			if (player.keys.keyYOption)
			{
				PlayAccept();
				// A word already hosted or searched for, or a co-op already running, is offered
				// for cancelling instead; that prompt closes on its own, so the board closes too.
				if (runes.coopState != PlayerRunes.COOP_STATE_NONE || NetworkMgr.Instance.IsRemoteCoopMode())
				{
					Deactivate();
					player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CANCEL_COOP).Activate();
				}
				else
				{
					// Frozen until the Host/Join prompt closes.
					frozen = true;
					player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_COOP_BOX).Activate();
				}
			}
			else if (player.keys.keyAccept)
			{
				if (IsSelected(wordBoxComponentIdx))
				{
					int letter = selX + selY * screen.uiComponent[wordBoxComponentIdx].GetIntData(UIDefRuneBox.FIELD_COLUMNS);
					int slot = System.Array.IndexOf(runes.coopRuneSlot, -1);
					if (slot > -1 && letter < ALPHABET_RUNES)
					{
						PlayConfirm();
						runes.coopRuneSlot[slot] = letter;
						// The letter flies from its cell to the slot, as mission runes do.
						runes.coopRuneTravel[letter].origin = runes.coopRuneTravel[letter].boxLoc;
						runes.coopRuneTravel[letter].originSize = runes.coopRuneTravel[letter].boxSize;
						runes.coopRuneTravel[letter].destination = runes.coopRuneSlotVec[slot];
						runes.coopRuneTravel[letter].destinationSize = runes.coopRuneSlotSize[slot];
						runes.coopRuneTravel[letter].slot = slot;
						runes.coopRuneTravel[letter].frame = 1.0f;
						runes.coopRuneTravel[letter].alphabet = true;
						runes.coopRuneTravel[letter].active = true;
					}
					else
					{
						PlayCancel();
					}
				}
				else if (IsSelected(wordRecipeComponentIdx))
				{
					if (selX < runes.coopRuneSlot.Length && runes.coopRuneSlot[selX] > -1)
					{
						PlayCancel();
						runes.coopRuneSlot[selX] = -1;
					}
				}
			}
		}

		/// <summary>
		/// Draws the runes in flight over the board.
		/// </summary>
		public override void Draw()
		{
			DrawTravel(player.runes.runeTravel);
			DrawTravel(player.runes.coopRuneTravel);
		}

		private static void DrawTravel(PlayerRunes.RuneTravel[] travel)
		{
			if (travel == null)
			{
				return;
			}
			for (int i = 0; i < travel.Length; i++)
			{
				if (travel[i].active)
				{
					travel[i].Draw();
				}
			}
		}
	}
}
