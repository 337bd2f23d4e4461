/*
 * Works out, once per frame, which single world interaction a player's character can take (chaos
 * gift, dropped XP, map pickup, usable character, NPC talk, map trigger or message post), places
 * the floating key prompt for it, and carries it out when the use key is pressed. Update gathers
 * every candidate with the private Get* scans, clears them all while dialogs, menus, warps, PvP or
 * dying block interaction, then takes the first candidate in a fixed priority chain. Draw later
 * reads drawActive and drawVec, which Update resets and refills each frame. The static helpers
 * carry out grabs, ripostes, consumption, ziplines, checkpoints and locked openings, and
 * UseCharacter is public so other code can call it too.
 */
using System;
using System.Collections.Generic;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using ProjectMage.hud;
using ProjectMage.player.menu;
using ProjectMage.player.menu.levels;
using ProjectMage.sfx;
using ProjectMage.map;
using ProjectMage.map.pickups;
using ProjectMage.map.triggers;
using ProjectMage.particles;
using ProjectMage.director;
using ProjectMage.storage;
using LootHero.loot;
using Bestiary.monsters;
using Chronicler.dialog;
using Chronicler.missions;
using System.Text;

namespace ProjectMage.player
{
	public class PlayerPrompts
	{
		/// <summary>
		/// Owning player, which supplies the input profile, menus, dialog, stats, camera and
		/// equipment used throughout.
		/// </summary>
		Player p;

		/// <summary>
		/// Set by Update each frame when the floating world-space prompt should be drawn. Draw only
		/// reads it.
		/// </summary>
		public bool drawActive = false;
		/// <summary>
		/// World-space anchor for the floating prompt. It holds meaning only while drawActive is
		/// true.
		/// </summary>
		public Vector2 drawVec;

		/// <summary>
		/// Sentinel lockIdx value. UseCharacter compares it to choose a different "locked"
		/// notification from the one for an ordinary key lock.
		/// </summary>
		public const int LOCK_NOKEY = 9999;

		/// <summary>
		/// Key slot passed to the input profile to get the name of the interact key shown in
		/// prompts.
		/// </summary>
		const int KEY_INTERACT = 7;

		/// <summary>
		/// Keeps the owning player, because the instance methods read its state every frame.
		/// </summary>
		public PlayerPrompts(Player p)
		{
			this.p = p;
		}

		/// <summary>
		/// Returns the display name of the interact binding. Draw renders it on its own, and Update
		/// puts it in front of localized trigger text.
		/// </summary>
		public StringBuilder InteractString()
		{
			return p.inputProfile.GetKeyName(KEY_INTERACT, false);
		}
		
		/// <summary>
		/// Runs after Update has set drawActive and drawVec for this frame. It does nothing while
		/// no interaction is available.
		/// </summary>
		public void Draw()
		{
			if (drawActive)
			{
				// Converts the world anchor into screen coordinates in ScrollManager's reference
				// resolution.
				Vector2 drawVecScreen = ScrollManager.GetScreenLoc(drawVec);
				
				Vector2 screenSize = new Vector2(Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height);
	
				// Rescales from the reference resolution to the real viewport about the screen
				// centre. For example, with a 1920x1080 reference and a 1280x720 viewport, a point
				// at reference x 1920 becomes 640 + 960 * (1280/1920) = 1280.
				drawVecScreen = screenSize/2 + (drawVecScreen - ScrollManager.screenSize/2)*(screenSize/ScrollManager.screenSize);
				
				// Text scale follows viewport height. At 1080 pixels it is 0.6, and at 720 it is
				// 720/1080 * 0.6 = 0.4, so the prompt keeps its size relative to the screen.
				Seltenix.hud.Text.DrawText(InteractString(), drawVecScreen, new Color(1f, 1f, 1f, 1f), screenSize.Y / 1080f *0.6f, Seltenix.hud.Text.ALIGN_CENTER, p, Seltenix.hud.Text.REPLACE_ICONS_GAME);
			}
		}

		/// <summary>
		/// Shared random source, used here only to scatter the XP retrieval particles.
		/// </summary>
		static Rand Rand = new Rand();

		/// <summary>
		/// Must run every frame for the player's character c. drawActive starts false and turns
		/// true only if some branch below finds a target. interactAlwaysVisible decides at the end
		/// whether the modal interact prompt level stays open.
		/// </summary>
		public void Update(Character c)
		{
			drawActive = false;

			// True when the chosen interaction shows its text in the modal prompt level instead of
			// the floating key prompt. Checked at the end of Update.
			bool interactAlwaysVisible = false;
			// Set by GetCharTalk for flagged NPCs. It lets a talk target take priority over an
			// overlapping pickup.
			bool highPriority = false;
			
			Player otherOnlinePlayer = null;
			
			// Only set in local co-op during gameplay. While it is non-null, the camera focus
			// shifts for menus and dialogs below are skipped.
			if (GameState.state == GameState.STATE_GAME && PlayerMgr.IsLocalCoopMode())
			{
				otherOnlinePlayer = PlayerMgr.GetLocalCoopPlayer();				
			}
			
			MapTriggers triggers = GameSessionMgr.gameSession.mapMgr.triggers;

			// Every candidate is gathered first as an index, or -1 or false when there is none.
			// The priority chain below then picks at most one.
			int triggerIdx = triggers.GetTriggerIntersect(c.loc);
			int talkIdx = GetCharTalk(c, ref highPriority);
			int useIdx = GetCharUse(c);
			int pickupIdx = GetCharPickup(c);
			bool xp = GetXPPile(c);
			int messagePickupIdx = GameSessionMgr.gameSession.messagePostMgr.GetMessagePickup(c);
			int chaosGiftIdx = GameSessionMgr.gameSession.chaosGiftMgr.GetGiftPickup(c);

			bool charAnimAllowsInteract = false;

			// Interaction is only allowed while the character is idle or running according to its
			// monster logic, or is in one of the sprint or portal animations.
			if (c.monsterIdx > -1)
			{
				charAnimAllowsInteract = MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.GetIdleOrRunning(c) || c.anim.animName == "sprint" || c.anim.animName == "sprintstart" || c.anim.animName == "portal";
			}

			bool isDialog = p.dialog.active;
			bool isMenu = p.menu.IsModalActive();

			// Any one of these blocking conditions discards every candidate found above, so none
			// of the branches below fire. Input handling for the inventory, pause and gesture
			// menus is still checked afterwards.
			if (GameSessionMgr.gameSession.worldWarpFrame > 0 || GameSessionMgr.gameSession.pvpMode || c.dyingFrame > 0 || !charAnimAllowsInteract || isDialog || isMenu)
			{
				//cancel character interaction
				triggerIdx = -1;
				talkIdx = -1;
				useIdx = -1;
				pickupIdx = -1;
				messagePickupIdx = -1;
				chaosGiftIdx = -1;
				xp = false;
			}

			//check triggers
			if (triggerIdx > -1)
			{
				// Filters the trigger by type. It either keeps it with the modal prompt shown
				// (interactAlwaysVisible) or drops it by setting triggerIdx to -1.
				switch (triggers.trigger[triggerIdx].type)
				{
					case MapTrigger.TYPE_MISSION: // mission location
						// A mission trigger is kept when a mission is chosen and the character is
						// not already in the portal animation. It is also kept after quickplay
						// matchmaking has been running for at least 3 portal frames, so the player
						// can step back out. Otherwise it is ignored.
						if (GameSessionMgr.gameSession.activeMission > -1 && c.anim.animName != "portal")
						{
							interactAlwaysVisible = true;
						}
						else if (GameSessionMgr.gameSession.missionState == GameSession.MISSION_ACTIVATE_QUICKPLAY && GameSessionMgr.gameSession.portalFrame >= 3)
						{
							interactAlwaysVisible = true;
						}
						else
						{
							triggerIdx = -1;
						}
						break;

					case MapTrigger.TYPE_ARENA: // arena
						// Arena triggers are dropped in restricted online play and in any co-op
						// mode.
						if (NetworkMgr.Instance.IsOnlineRestricted() || PlayerMgr.IsLocalOrRemoteCoopMode())
						{
							triggerIdx = -1;
						}
						else
						{
							interactAlwaysVisible = true;
						}
						break;

					case MapTrigger.TYPE_STOCKPILE:
					case MapTrigger.TYPE_SIDECHOICE:
					case MapTrigger.TYPE_IDOL:
					case MapTrigger.TYPE_CRAFTING:
					case MapTrigger.TYPE_UPGRADE:
					case MapTrigger.TYPE_STORAGECHEST:
					case MapTrigger.TYPE_WORDCARVE:
						interactAlwaysVisible = true;
						break;
					// These numbered trigger types are never offered as an interaction.
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16:
					case 17:
						triggerIdx = -1;
						break;
				}
			}

			// Modal prompt level shared by trigger prompts and the arena stealing prompt. It is
			// activated and deactivated below, depending on interactAlwaysVisible.
			LevelBase prompt = p.menu.GetLevelByScreen(PlayerMenu.SCREEN_INTERACT);
			
			if (!isDialog && !isMenu)
			{
				//inventory
				if (!IntroManager.active || IntroManager.phase != IntroManager.PHASE_TUTORIAL)
				{				
					// The quick loadout opens with equipMode -1. These menu shortcuts are blocked
					// during the intro tutorial phase and while a dialog or modal menu is already
					// open.
					if (c.keys.keyInv)
					{
						LevelLoadout loadout = (LevelLoadout)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LOADOUT);
						loadout.quickVersion = true;
						loadout.equipMode = -1;
						loadout.Activate();
						loadout.PlayAccept();
					}
					
					//pause menu
					if (c.keys.keyStart && GameSessionMgr.gameSession.obliteratedState == 0)
					{					
						// The pause menu is refused while obliteratedState is non-zero.
						p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GAME_MENU).Activate();
						p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GAME_MENU).PlayAccept();					
					}
					
					//open gestures menu
					if (c.keys.keyGestures && !c.keys.keyBlock)
					{
						// Gestures are not opened while block is held.
						p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GESTURES).Activate();
						p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_GESTURES).PlayAccept();
					}
				}
			}

			if (isMenu)
			{
				if (otherOnlinePlayer == null)
				{
					// Offsets the camera from the character while a menu is open. If a dialog is
					// also active, the next call replaces this focus with the dialog offset.
					p.camMgr.SetFocus(c.loc + new Vector2(-60, -120), -1 * 8, 0.1f);
				}
				if (isDialog && otherOnlinePlayer == null)
				{
					p.camMgr.SetFocus(c.loc + new Vector2(120, -120), -1 * 8, 0.1f);
				}
			}
			else if (isDialog && otherOnlinePlayer == null)
			{
				// Dialog without a menu gets its own offset.
				p.camMgr.SetFocus(c.loc + new Vector2(60, -120), -1 * 8, 0.1f);
			}

			//check character interactions

			if (chaosGiftIdx > -1)
			{
				// Start of the priority chain. A chaos gift wins over everything else, and the
				// gift manager handles the pickup after the network event is sent.
				interactAlwaysVisible = false;
				drawActive = true;
				drawVec = GameSessionMgr.gameSession.chaosGiftMgr.chaosGift[chaosGiftIdx].loc + new Vector2(0, -64);

				if (c.keys.keyUse)
				{
					NetworkEvents.OnPickupChaosGift(c.GetPlayer(), GameSessionMgr.gameSession.chaosGiftMgr.chaosGift[chaosGiftIdx], chaosGiftIdx);
					GameSessionMgr.gameSession.chaosGiftMgr.CharPickupGift(c, chaosGiftIdx);
				}
			}
			else if (xp)
			{
				// A dropped XP pile comes next. Its prompt is drawn 32 units above the pile.
				interactAlwaysVisible = false;
				drawActive = true;
				drawVec = p.stats.droppedXPVec + new Vector2(0, -32);

				if (c.keys.keyUse)
				{
					// On retrieval, the camera quake, blast and sound all play at the pile
					// position or at the character.
					p.camMgr.quake.SetQuake(0.5f, c.loc);
					BlastMgr.SetBlast(p.stats.droppedXPVec, 0.5f, 0.5f);

					Sound.PlaySnd(Sound.sfxIdx, "retrieve", c.loc);
					
					//particles
					for (int i = 0; i < 48; i++)
					{
						// 48 particles are spread over a full circle. Angles below pi go to the
						// front additive layer and the rest to the back layer. Speeds of 1900 to
						// 2300 are doubled on x, so the burst is wide and flat.
						float angle = Rand.GetRandomFloat(0, Microsoft.Xna.Framework.MathHelper.TwoPi);
						if (angle < Microsoft.Xna.Framework.MathHelper.Pi)
						{
							ParticleManager.AddAdditiveParticle(61, p.stats.droppedXPVec,
								new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Rand.GetRandomFloat(1900, 2300) * new Vector2(2f, 1f),
								0, 0, 0, 3, c.ID);
						}
						else
						{
							ParticleManager.AddBackAdditiveParticle(61, p.stats.droppedXPVec,
								new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Rand.GetRandomFloat(1900, 2300) * new Vector2(2f, 1f),
								0, 0, 0, 3, c.ID);
						}
					}

					// Setting the area to -1 makes GetXPPile return false from now on, so the pile
					// can only be collected once.
					p.stats.droppedXPArea = -1;
					p.stats.xp += p.stats.droppedXP;
				}
			}
			else if (pickupIdx > -1 && !isDialog && !isMenu &&
				(talkIdx <= -1 || !highPriority || GameSessionMgr.gameSession.bigGameMessage.messageState.messageType != BigGameMessage.TYPE_NONE))
			{
				// Pickups win over talk unless there is a talk target flagged high priority and no
				// big game message is showing.
				drawActive = true;

				drawVec = GameSessionMgr.gameSession.mapMgr.pickups.pickup[pickupIdx].loc + new Vector2(0, -100);
				interactAlwaysVisible = false;

				if (c.keys.keyUse)
				{
					//pick up objects.
					c.anim.SetAnim("pickup", true, true);
					// Keeps collecting while GetCharPickup still finds a pickup in range, so
					// overlapping pickups are all taken with one key press.
					do
					{
						MapPickup pick = GameSessionMgr.gameSession.mapMgr.pickups.pickup[pickupIdx];

						// A pickup may be bound to a character, such as a container. That
						// character's flag marks the loot as already claimed.
						Character picker = (pick.charIdx > -1) ? CharMgr.character[pick.charIdx] : null;
						string pickerFlag = (picker != null) ? CharMgr.character[pick.charIdx].flag : null;

						foreach (MapPickup.LootPickup lootPickup in pick.lootPickup)
						{
							for (int pIdx = 0; pIdx < (PlayerMgr.IsLocalCoopMode() ? 2 : 1); pIdx++)
							{
								// Each local player (two in local co-op, otherwise one) gets the
								// real item when there is no claim flag, or when that player is on
								// the current NG and does not hold the flag yet. Anyone else gets
								// one "silver_10" instead.
								if (pickerFlag == null || (PlayerMgr.player[pIdx].flags.IsCurrentNG() && !PlayerMgr.player[pIdx].flags.HasFlag(pickerFlag)))
								{
										PlayerMgr.player[pIdx].AddItem(lootPickup.lDefIdx, lootPickup.count, lootPickup.upgrade);
										
								}
								else
								{
									PlayerMgr.player[pIdx].AddItem("silver_10", 1);										
								}
							}
						}
						if (picker != null)
						{
							picker.anim.SetAnim("empty", false, true);

							if (pickerFlag != null)
							{
								// Sets the claim flag for the local players, so another collection
								// from the same source pays out silver.
								PlayerMgr.SetLocalPlayersFlags(pickerFlag, 0);
							}
						}
						GameSessionMgr.gameSession.mapMgr.pickups.RemovePickup(pickupIdx);
						pickupIdx = GetCharPickup(c);

					} while (pickupIdx > -1);
				}
			}
			else if (useIdx > -1)
			{
				// Use targets come from GetCharUse. The prompt sits above the target's top rect
				// unless one of the cases below moves it.
				Character useChar = CharMgr.character[useIdx];
				drawActive = true;

				drawVec = new Vector2(useChar.loc.X, useChar.rects.topVal.Y);
				MonsterDef def = MonsterCatalog.monsterDef[useChar.monsterIdx];

				if (def.type == MonsterDef.TYPE_NPC && def.flags.Contains(MonsterFlags.SHORT_ACTIVATION))
				{
					// Short-activation NPCs place the prompt above the player character rather
					// than above the NPC.
					drawVec = c.loc + new Vector2(0, -230);
				}

				if (useChar.zipPairIdx > -1)
				{
					// Paired ziplines place the prompt 52 units above the target's box height.
					drawVec.Y = useChar.loc.Y - def.boxHeight - 52;
				}

				if (c.keys.keyUse)
				{
					UseCharacter(p, useChar);
				}
			}
			else
			{
				//if triggers or talk to charidx > -1
				if ((triggerIdx > -1 || talkIdx > -1) &&
					!isDialog && !isMenu && GameSessionMgr.gameSession.bigGameMessage.messageState.messageType == BigGameMessage.TYPE_NONE)
				{
					// When both a talk target and a trigger are present, talk wins. It also closes
					// the modal prompt, so only the floating key prompt shows.
					if (talkIdx > -1)
					{
						Character talkChar = CharMgr.character[talkIdx];
						MonsterDef def = MonsterCatalog.monsterDef[talkChar.monsterIdx];

						drawActive = true;

						drawVec = talkChar.loc + new Vector2(0, -def.boxHeight - 40);
						if (prompt.IsActive())
						{
							prompt.Deactivate();
						}
						interactAlwaysVisible = false;
					}
					else if (!interactAlwaysVisible)
					{
						// Triggers without the modal prompt draw the floating prompt 180 units
						// above the ground found under the trigger's top centre.
						MapTrigger trig = triggers.trigger[triggerIdx];
						Vector2 loc = new Vector2(trig.rect.Center.X, CharCols.GetGround(new Vector2(trig.rect.Center.X, trig.rect.Top)) - 180);

						drawActive = true;
						drawVec = loc;
					}
					
					// The modal prompt text is only written when the prompt is first opened. Slot
					// 0 of the text list is created if it is missing before it is assigned.
					if (!prompt.IsActive() && interactAlwaysVisible)
					{
						prompt.Activate();
						if (talkIdx > -1)
						{
							if (prompt.text == null)
							{
								prompt.text = new List<StringBuilder>();
							}
							if (prompt.text.Count < 1)
							{
								prompt.text.Add(null);
							}
							Character talkChar = CharMgr.character[talkIdx];
							MonsterDef def = MonsterCatalog.monsterDef[talkChar.monsterIdx];
							prompt.text[0] = new StringBuilder("Speak with " + def.title[Game1.language]);
						}
						else
						{
							MapTrigger trig = triggers.trigger[triggerIdx];
							
							if (prompt.text == null)
							{
								prompt.text = new List<StringBuilder>();
							}
							if (prompt.text.Count < 1)
							{
								prompt.text.Add(null);
							}
							
							switch (trig.type)
							{
								case MapTrigger.TYPE_STOCKPILE:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(861));
									break;
								case MapTrigger.TYPE_IDOL:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(809));
									break;
								case MapTrigger.TYPE_CRAFTING:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(577));
									break;
								case MapTrigger.TYPE_UPGRADE:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(1102));
									break;
								case MapTrigger.TYPE_STORAGECHEST:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(626));
									break;
								case 2:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(860));
									break;
								case MapTrigger.TYPE_SIDECHOICE:
								case MapTrigger.TYPE_WORDCARVE:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(942));
									break;
								case MapTrigger.TYPE_ARENA:
									prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(573));
									break;
								case MapTrigger.TYPE_MISSION:
									if (GameSessionMgr.gameSession.missionState == GameSession.MISSION_ACTIVATE_QUICKPLAY)
									{
										prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(807));
									}
									else
									{
										prompt.text[0] = new StringBuilder(InteractString() + " " + DialogMgr.GetLocStr(630));
									}
									break;
								case 11:
								case 12:
								case 13:
								case 14:
								case 15:
								case 16:
								case 17:
									drawActive = false;
									break;
							}
						}
					}

					// The use key carries out the same target that the prompt shows: talk first,
					// otherwise the trigger.
					if (c.keys.keyUse)
					{
						if (talkIdx > -1)
						{
							p.dialog.Activate(CharMgr.character[talkIdx]);
						}
						else if (triggerIdx > -1)
						{
							// Each trigger type opens its menu level. Stockpile builds its list
							// before Activate, while the enhance, upgrade and crafting levels
							// build theirs after Activate.
							switch (triggers.trigger[triggerIdx].type)
							{
								case MapTrigger.TYPE_STOCKPILE:
									LevelStockpile stockPile = (LevelStockpile)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_STOCKPILE);
									stockPile.CreateList();
									stockPile.Activate();
									break;
								case MapTrigger.TYPE_STORAGECHEST:
									LevelEnhance enhance = (LevelEnhance)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_ENHANCE);
									enhance.Activate();
									enhance.CreateList();
									break;
								case MapTrigger.TYPE_IDOL:
									((LevelIdolMain)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_IDOL_MAIN)).Activate();
									c.anim.SetAnim("pray", false, true);
									break;
								case MapTrigger.TYPE_UPGRADE:
									LevelUpgrades upgrades = (LevelUpgrades)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_UPGRADES);
									upgrades.Activate();
									upgrades.CreateList();
									break;
								case MapTrigger.TYPE_CRAFTING:
									LevelCrafting crafting = (LevelCrafting)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CRAFTING);
									crafting.Activate();
									crafting.CreateList();
									break;
								case MapTrigger.TYPE_ARENA:
									// When online play is not allowed, the premium upsell prompt
									// is shown. The check is then made again, and the co-op box
									// opens only if it now passes. A hosting player's mission
									// runes are cleared first.
									if (!NetworkMgr.Instance.CanPlayOnline())
									{
										PlatformMgr.Instance.PromptPremiumUpsell();
									}
									if (NetworkMgr.Instance.CanPlayOnline())
									{
										if (p.runes.coopState == PlayerRunes.COOP_STATE_HOSTING)
										{
											p.runes.KillMissionRunes();
											p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_COOP_BOX).Activate();
										}
										else
										{
											p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_COOP_BOX).Activate();
										}
									}
									break;
									
								case MapTrigger.TYPE_SIDECHOICE:
									// Co-op runes are cleared before the rune box opens. In local
									// co-op, the other player's rune box is also filled with
									// missions if it is not already open. This player's box is
									// always refilled before it is activated.
									p.runes.KillCoopRunes();
									LevelRuneBox missionBox;
									if (PlayerMgr.IsLocalCoopMode())
									{
										missionBox = (LevelRuneBox)PlayerMgr.GetOtherPlayer(p).menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
										if (!missionBox.IsActive())
										{
											missionBox.CreateMissions(true);
										}
									}
									missionBox = (LevelRuneBox)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
									missionBox.CreateMissions(true);
									missionBox.Activate();
									break;
								case MapTrigger.TYPE_WORDCARVE: // prompt to view messages of kindness
									p.runes.KillCoopRunes();
									LevelRuneBox messageBox;
									if (PlayerMgr.IsLocalCoopMode())
									{
										messageBox = (LevelRuneBox)PlayerMgr.GetOtherPlayer(p).menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
										if (!messageBox.IsActive())
										{
											messageBox.CreateMissions(false);
										}
									}
									messageBox = (LevelRuneBox)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_RUNE_BOX);
									messageBox.CreateMissions(false);
									messageBox.Activate();
									break;
								case MapTrigger.TYPE_MISSION:
									// Entering a ready mission starts the portal animation and
									// records the trigger centre as the portal position. The
									// trigger index is checked against the list size first.
									if (GameSessionMgr.gameSession.missionState == GameSession.MISSION_READY_TO_ACTIVATE)
									{
										c.anim.SetAnim("portal", false, true);

										if (triggerIdx < triggers.trigger.Count)
										{
											GameSessionMgr.gameSession.portalVec = new Vector2(triggers.trigger[triggerIdx].rect.Center.X, triggers.trigger[triggerIdx].rect.Center.Y);
										}
										
										Mission mission = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
										
										if (mission.GetMissionType() == Mission.TYPE_QUICKPLAY)
										{
											EnterQuickplayPortal(mission);
										}
										else
										{
											GameSessionMgr.gameSession.missionState = GameSession.MISSION_ACTIVATE_PORTAL;
											GameSessionMgr.gameSession.portalFrame = 0;

											//if we're in a local session, begin the world transition.
											//if we're in a remote session, we'll wait until we hear back from the host.
											if (NetworkMgr.Instance.IsHost())
											{
												GameSessionMgr.gameSession.StartTransition(GameSessionMgr.gameSession.activeMission, GameSession.GameStateAction.None);
											}
											if (NetworkMgr.Instance.IsRemoteCoopMode())
											{
												NetworkEvents.OnGoToMission(GameSessionMgr.gameSession.activeMission, NetworkEvents.MissionTransitionType.Portal);
											}
										}
									}
									else if (GameSessionMgr.gameSession.missionState == GameSession.MISSION_ACTIVATE_QUICKPLAY && GameSessionMgr.gameSession.portalFrame >= 3)
									{
										//cancel matchmaking (if matchmaking) as the player has left the lobby area voluntarily.
										if (NetworkMgr.Instance.IsHost())
										{
											// Leaving during quickplay matchmaking cancels the
											// search when hosting, or leaves the lobby otherwise.
											NetworkMgr.Instance.CancelFindLobbyOrPlayer();
										}
										else
										{
											NetworkMgr.Instance.LeaveLobby(false);
										}
										
										// Returns the mission to ready so the trigger can be used
										// again. The character is then launched into fly state 200
										// units higher with zero trajectory.
										GameSessionMgr.gameSession.missionState = GameSession.MISSION_READY_TO_ACTIVATE;

										c.anim.SetAnim("fly", false, true);
										c.state = Character.STATE_FLY;
										c.traj = new Vector2();
										c.loc.Y -= 200;
									}
									break;
							}
						}
					}
				}
				//message of kindness
				else if (messagePickupIdx > -1)
				{
					// Message posts have the lowest priority. They are only reached when no
					// trigger or talk target is offered this frame.
					interactAlwaysVisible = false;
					drawActive = true;
					drawVec = GameSessionMgr.gameSession.messagePostMgr.messagePost[messagePickupIdx].loc + new Vector2(0, -64);

					if (c.keys.keyUse)
					{
						// Snaps the character onto the post, lifts it 16 units, then places it on
						// the ground found from there, before the reading animation and menu
						// start.
						c.loc = GameSessionMgr.gameSession.messagePostMgr.messagePost[messagePickupIdx].loc;
						c.loc.Y -= 16;
						c.loc.Y = CharCols.GetGround(c.loc);
						c.anim.SetAnim("readpost", false, true);

						LevelReadMessage lrm = (LevelReadMessage)p.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_READ_MESSAGE);
						lrm.SetMessage(GameSessionMgr.gameSession.messagePostMgr.messagePost[messagePickupIdx].words,
							GameSessionMgr.gameSession.messagePostMgr.messagePost[messagePickupIdx].wordCount);
						lrm.Activate();

						// The post is marked as gone once it has been read.
						GameSessionMgr.gameSession.messagePostMgr.messagePost[messagePickupIdx].exists = false;

					}
				}
			}

			//stealth hazeburn prompt
			if (ArenaStateMgr.active && ArenaStateMgr.phase == ArenaStateMgr.PHASE_STEAL && ArenaStateMgr.frame > 5)
			{
				// During the arena steal phase, after frame 5, the modal prompt shows localized
				// text 1150. interactAlwaysVisible is forced true so the cleanup below does not
				// close it.
				if (!prompt.IsActive())
				{
					prompt.Activate();
					if (prompt.text == null)
					{
						prompt.text = new List<StringBuilder>();
					}
					if (prompt.text.Count < 1)
					{
						prompt.text.Add(null);
					}
					prompt.text[0] = LocStrings.GetLocString(1150);
				}
				
				interactAlwaysVisible = true;
			}

			//disable prompt if everything is false.
			if (prompt.IsActive() && !interactAlwaysVisible)
			{
				// Closes the modal prompt on any frame where nothing asked for it to stay visible.
				prompt.Deactivate();
			}
		}

		/// <summary>
		/// Copies the equipped dagger's alternate image index into the character's consumable draw
		/// slot. Nothing changes when the dagger slot holds -1.
		/// </summary>
		public static void SetDagger(Character c, Player player)
		{
			if (player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_DAGGER] > -1)
			{
				int invItemIdx = player.equipment.equippedItem[PlayerEquipment.EQUIPMENT_DAGGER];
				PlayerItem item = player.equipment.invItem[invItemIdx];
				LootDef consDef = LootCatalog.lootDef[item.lootIdx];
				c.draw.consumableIdx = consDef.altImg;
			}
		}

		/// <summary>
		/// Starts a riposte by the player's character against other. It faces the character
		/// opposite to other, links both sides of the execution with grabbingExe and grabbedByExe,
		/// and makes both ethereal. Both ignore network updates until they are idle again. Targets
		/// taller than 200 units get the "hiriposte" animation.
		/// </summary>
		public static void Riposte(Player player, Character other)
		{
			Character c = player.GetCharacter();

			other.grabSatellite = c.ID;
			c.grabAnchor = other.ID;
			other.grabLockImAnchor = false;
			c.grabLockImAnchor = false;
			c.face = (byte)(1 - other.face);
			other.grabSatellite = -1;
			c.grabAnchor = -1;

			c.grabbingExe = other.ID;
			other.grabbedByExe = c.ID;

			c.ignoreNetworkUpdatesUntilIdle = true;
			other.ignoreNetworkUpdatesUntilIdle = true;

			if (MonsterCatalog.monsterDef[other.monsterIdx].boxHeight > 200)
			{
				c.anim.SetAnim("hiriposte", false, true);
			}
			else
			{
				c.anim.SetAnim("riposte", false, true);
			}
			c.ethereal = true;
			other.ethereal = true;
			
			SetDagger(c, player);
		}

		//other can be zipline or standard character.
		public static void UseCharacter(Player player, Character other)
		{
			// Links the two characters as anchor and satellite, remembers the anchor in
			// lastGrabAnchor, and turns the user to face opposite to the target before dispatching
			// on what the target is.
			Character c = player.GetCharacter();

			other.grabSatellite = c.ID;
			c.grabAnchor = other.ID;
			c.lastGrabAnchor = other.ID;
			other.grabLockImAnchor = false;
			c.grabLockImAnchor = false;
			c.face = (byte)(1 - other.face);

			// A staggered target is riposted and the event is sent. The method does not return
			// here, so the branches below still run for the same target.
			if (other.update.staggerFrame > 0)
			{
				Riposte(player, other);
				NetworkEvents.OnPlayerRiposte(player, other);
			}

			// Consumable targets are consumed only on the host, while a local player always sends
			// the consume event.
			if (other.canConsume && !other.warp.active)
			{
				if (NetworkMgr.Instance.IsHost())
				{
					ConsumeCharacter(player, other);
				}

				//online players send event from both sites.
				if (player.isLocal)
				{
					NetworkEvents.OnPlayerConsume(player, other);
				}
			}
			else if (other.IsPlayer())
			{
				// A non-staggered player target either plays the "_a" variant of its current
				// animation when it allows interaction, or is revived, with grabDist set to 100.
				if (other.update.staggerFrame <= 0)
				{
					if (other.anim.canInteract)
					{
						other.anim.SetAnim(other.anim.animName + "_a", false, true);

						if (other.IsRemotePlayer())
						{
							NetworkEvents.OnPlayerAcceptAnim(player, other);
						}
					}
					else
					{
						c.anim.SetAnim("revive", false, true);
						other.grabDist = 100;
					}
				}
			}
			else
			{
				// The remaining targets are handled by their monster definition type.
				MonsterDef def = MonsterCatalog.monsterDef[other.monsterIdx];

				if (def.gameMonster.mimic) //mimic chest
				{
					other.ignoreNetworkUpdatesUntilIdle = true;
					c.ignoreNetworkUpdatesUntilIdle = true;
				}

				//ziplines
				if (def.type == MonsterDef.TYPE_ZIPLINE)
				{
					// An already "activated" zipline is ridden. Otherwise, using it activates both
					// ends and sends the activation event.
					if (other.zipPairIdx > -1)
					{
						if (other.anim.animName == "activated")
						{
							UseZipline(c, other);
							NetworkEvents.OnPlayerConsume(player, other);
						}
						else
						{
							ActivateZipline(other, true);
							NetworkEvents.OnCharacterActivated(player, other.ID, false);
						}
					}
				}
				else if (def.type == MonsterDef.TYPE_NPC)
				{
					if (other.anim.canInteract)
					{
						// For short-activation NPCs inside the active arena, a dying boss opens
						// the three-option side choice menu instead of the accept animation. The
						// NPC's ID is recorded in the menu, and the method returns early.
						if (def != null && NetworkMgr.Instance.CanTalkToNpc() && def.flags.Contains(MonsterFlags.SHORT_ACTIVATION))
						{
							int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.active;
							if (arenaIdx > -1)
							{
								List<int> boss = GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].boss;
								foreach (int b in boss)
								{
									if (CharMgr.character[b].dyingFrame > 0)
									{
										c.face = other.face;
										
										LevelSideChoice lvl = (LevelSideChoice)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SIDE_CHOICE);
										List<string> sides = new List<string>();
										sides.Add(LocStrings.GetLocStr(560));
										sides.Add(LocStrings.GetLocStr(607));
										sides.Add(LocStrings.GetLocStr(617));
										lvl.SetChoice(0, sides);
										lvl.Activate();
										lvl.interactCharIdx = other.ID;
										return;
									}
								}
							}
						}
						other.anim.SetAnim(other.anim.animName + "_a", false, true);

						NetworkEvents.OnPlayerAcceptAnim(player, other);
					}
				}
				else if (def.type == MonsterDef.TYPE_PLAYER && def.flags != null && def.flags.Contains(MonsterFlags.UNSTABLE))
				{
					// Unstable player-type targets only respond while in "pitchland".
					if (other.anim.animName == "pitchland")
					{
						other.anim.SetAnim("pitchturned", false, true);
					}
				}
				//standard use.
				// CHECKPOINTS SWITCHES CHESTS CONTROL STATIONS
				else
				{
					// CanOpen fills these out values. They stay zero unless the target is a
					// checkpoint with a named mage kill requirement.
					int mageKillReq = 0;
					int mageKillCount = 0;

					bool activate = CanOpen(player, other, out mageKillReq, out mageKillCount);

					// Locked targets always show a notification: the unlocked message with the
					// key's title when activation is allowed, otherwise one of two locked
					// messages. The success message passes 3 and the failure messages pass 2 as
					// the second argument.
					if (other.lockIdx > -1)
					{
						LevelNotification note = (LevelNotification)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_NOTIFICATION);
						if (activate)
						{
							note.Activate(DialogMgr.GetLocStr(1103) + " " + LootCatalog.lootDef[other.lockIdx].title[Game1.language], 3);
						}
						else
						{
							if (other.lockIdx == LOCK_NOKEY)
							{
								note.Activate(DialogMgr.GetLocStr(618), 2);
							}
							else
							{
								note.Activate(DialogMgr.GetLocStr(814) + ".", 2);
							}
						}
					}

					if (activate)
					{

						// Taken before any animation changes below, so it tells whether the
						// checkpoint was already lit when it was used.
						bool checkpointIsSet = other.anim.animName == "checkpoint";

						// Using an automatic checkpoint saves locally, resets every other
						// automatic checkpoint, and moves the respawn point here.
						if (MonsterCatalog.monsterDef[other.monsterIdx].type == MonsterDef.TYPE_CHECK_POINT &&
							MonsterCatalog.monsterDef[other.monsterIdx].flags != null && MonsterCatalog.monsterDef[other.monsterIdx].flags.Contains(MonsterFlags.AUTOMATIC))
						{
							//checkpoints.
							StorageJobMgr.SaveAllLocal();
							ResetCheckpoints();
							GameSessionMgr.gameSession.SetCheckpoint(other.loc);
							if (checkpointIsSet)
							{
								other.anim.SetAnim("reactivate", false, true);
							}
							else
							{
								other.anim.SetAnim("activate", false, true);
								// After a first activation the flag is set true, so the branch
								// below also opens the checkpoint menu on that first use, unless
								// there is a mage kill requirement.
								checkpointIsSet = true;
							}

							if (NetworkMgr.Instance.IsRemoteCoopMode())
							{
								NetworkEvents.OnSetCheckpoint(other.loc);
							}
						}

						// Only one outcome is chosen: flagged clue animation, mage activation, the
						// menus of a lit checkpoint or switch, or a plain activate with the key
						// image shown.
						if (MonsterCatalog.monsterDef[other.monsterIdx].type == MonsterDef.TYPE_CLUE &&
							(def.flags.Contains(MonsterFlags.RUIN_CLUE) || def.flags.Contains(MonsterFlags.UNIMPORTANT_CLUE)))
						{
							other.anim.SetAnim(other.anim.animName + "_a", false, true);
						}
						else if (mageKillReq > 0)
						{
							other.anim.SetAnim("mageactivate", false, true);
						}
						else if (checkpointIsSet) //charging switches/checkpoints
						{
							// Sets the target's flag for the players, then chooses a menu by flag:
							// fast travel, charge, or the plain checkpoint menu.
							if (other.flag != null)
							{
								PlayerMgr.SetPlayersFlags(other.flag);
							}
							if (MonsterCatalog.monsterDef[other.monsterIdx].flags != null && MonsterCatalog.monsterDef[other.monsterIdx].flags.Contains(MonsterFlags.AUTOMATIC))
							{
								if (MonsterCatalog.monsterDef[other.monsterIdx].flags.Contains(MonsterFlags.FAST_TRAVEL))
								{
									LevelArenaCheckpoint travel = (LevelArenaCheckpoint)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT);
									travel.Init(other.ID, true);
									travel.Activate();
								}
								else if (MonsterCatalog.monsterDef[other.monsterIdx].flags.Contains(MonsterFlags.BLUEHEART_CHARGE))
								{
									LevelArenaCheckpoint travel = (LevelArenaCheckpoint)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_ARENA_CHECKPOINT);
									travel.Init(other.ID, false);
									travel.Activate();
								}
								else
								{
									LevelCheckpoint checkpoint = (LevelCheckpoint)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_CHECKPOINT);
									checkpoint.Activate();
									checkpoint.Init(other.ID);
								}
							}
						}
						else
						{
							other.anim.SetAnim("activate", false, true);
							NetworkEvents.OnCharacterActivated(player, other.ID, false);

							if (other.lockIdx > -1)
							{
								LootDef lDef = LootCatalog.lootDef[other.lockIdx];
								if (lDef.altImg > 0)
								{
									c.draw.consumableIdx = lDef.altImg;
								}
							}
						}
						
						// Stores the wall-clock time of this local activation on the target.
						other.lastLocalActivate = DateTime.Now;

						// Every type except clues also sends an activation event with the mage
						// activation flag.
						if (MonsterCatalog.monsterDef[other.monsterIdx].type != MonsterDef.TYPE_CLUE)
						{
							NetworkEvents.OnCharacterActivated(player, other.ID, mageKillReq > 0);
						}

						if (MonsterCatalog.monsterDef[other.monsterIdx].type == MonsterDef.TYPE_CLUE &&
							def.flags.Contains(MonsterFlags.AUTOMATIC) && player.faction.GetFaction() == PlayerFactions.BlueHeart)
						{
							// Blue Heart players get the ritual animation on every third stolen
							// haze. For example, hazeStolen 2 gives 3 % 3 == 0 and the ritual,
							// while 0 or 1 give "blueactivate".
							if ((player.faction.hazeStolen + 1) % 3 == 0)
							{
								other.anim.SetAnim("blueritual", false, true);
							}
							else
							{
								other.anim.SetAnim("blueactivate", false, true);
							}
						}
						

						// Other active characters with the same monster definition and the same
						// flag are activated too, with the same kind of animation, and each sends
						// its own event.
						if (other.flag != null)
						{
							for (int i = 0; i < CharMgr.activeChars.total; i++)
							{
								Character checker = CharMgr.character[CharMgr.activeChars.list[i]];
								if (checker.ID != other.ID && checker.monsterIdx == other.monsterIdx &&
									checker.flag == other.flag)
								{
									//requires a different animation - needs to light rather than quick-lit.
									if (other.anim.animName == "mageactivate")
									{
										checker.anim.SetAnim("mageactivate", false, true);
									}
									else
									{
										checker.anim.SetAnim("activate", false, true);
									}
									NetworkEvents.OnCharacterActivated(player, checker.ID, other.anim.animName == "mageactivate");
								}
							}
						}
					}
					else if (mageKillReq > 0)
					{
						// A checkpoint that stays shut because of too few mage kills explains what
						// is still needed.
						LevelNotification note = (LevelNotification)player.menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_NOTIFICATION);

						// Kills still needed. The message is chosen by whether any kills exist yet
						// and whether more than one remains. For example, req 3 and count 1 give
						// diff 2 and message 611, while req 1 and count 0 give 608.
						int diff = mageKillReq - mageKillCount;

						int mageMessage = 608;

						if (mageKillCount == 0)
						{
							if (mageKillReq > 1)
							{
								mageMessage = 610;
							}
							else
							{
								mageMessage = 608;
							}
						}
						else
						{
							if (diff > 1)
							{
								mageMessage = 611;
							}
							else
							{
								mageMessage = 609;
							}
						}
						// The '*' in the localized text is replaced by diff between marker
						// characters. The notification is not shown again while one is already
						// open.
						if (!note.IsActive())
						{
							note.Activate("˺" + DialogMgr.GetLocStr(935) + "˻\r\n" +
										  DialogMgr.GetLocStr(mageMessage).Replace("*", "˲" + diff.ToString() + "˳"), 3);
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether other may be opened by player, and reports the checkpoint mage kill
		/// requirement and the current count through the out parameters.
		/// </summary>
		public static bool CanOpen(Player player, Character other, out int mageKillReq, out int mageKillCount)
		{
			bool activate = true;

			mageKillReq = 0;
			mageKillCount = 0;

			MonsterDef monDef = MonsterCatalog.monsterDef[other.monsterIdx];

			// Checkpoints need PlayerMgr.GetNamedMageKills to reach the definition's mage kill
			// field.
			if (monDef.type == MonsterDef.TYPE_CHECK_POINT)
			{
				mageKillReq = monDef.monsterField[MonsterCatalog.FIELD_POINT_MAGE_KILLS].iData;
				mageKillCount = PlayerMgr.GetNamedMageKills();
				if (mageKillCount < mageKillReq)
				{
					activate = false;
				}
			}

			// When the target has a lock, the result is decided again from the keys alone, and the
			// mage kill outcome above is replaced.
			if (other.lockIdx > -1)
			{
				activate = true;
				// In co-op, each player who is on the current NG must hold the key. A player not
				// on the current NG is not checked.
				if (PlayerMgr.IsLocalOrRemoteCoopMode())
				{
					//if this player is the current case, then, check both players.
					if (player.flags.IsCurrentNG() && player.equipment.GetItemIdx(other.lockIdx) < 0)
					{
						activate = false;
					}

					//if the other player is the current case, then, both players need a key.
					Player otherPlayer = PlayerMgr.GetOtherPlayer(player);
					if (otherPlayer.flags.IsCurrentNG() && otherPlayer.equipment.GetItemIdx(other.lockIdx) < 0)
					{
						activate = false;
						GameConsole.WriteLine("Both cooperative players must have the key.", true);
					}
				}
				else if (player.equipment.GetItemIdx(other.lockIdx) < 0)
				{
					activate = false;
				}
			}

			return activate;
		}
		
		/// <summary>
		/// Finishes consumption of other by the player's character. It cleanses the character's
		/// buffs, plays "consume", or "treeconsume" for short-activation NPCs, and shows the
		/// dagger. Both characters are made ethereal.
		/// </summary>
		public static void ConsumeCharacter(Player player, Character other)
		{
			Character c = player.GetCharacter();

			c.buffs.Cleanse(true);

			c.anim.SetAnim("consume", false, true);

			MonsterDef def = MonsterCatalog.monsterDef[other.monsterIdx];

			if (def.type == MonsterDef.TYPE_NPC && def.flags.Contains(MonsterFlags.SHORT_ACTIVATION))
			{
				c.anim.SetAnim("treeconsume", false, true);
			}

			SetDagger(c, player);
			// Clearing canConsume removes the target from consume candidates in GetCharUse and
			// UseCharacter, so it cannot be consumed twice.
			other.canConsume = false;
			player.GetCharacter().ethereal = true;
			other.ethereal = true;
			c.ethereal = true;
		}

		/// <summary>
		/// Releases the grab set up by UseCharacter and starts the ride on c's zipline component.
		/// In local co-op the other player's character is passed as a second rider.
		/// </summary>
		public static void UseZipline(Character c, Character zipline)
		{
			zipline.grabSatellite = -1;
			c.grabAnchor = -1;

			Character otherRider = null;

			if (PlayerMgr.IsLocalCoopMode())
			{
				otherRider = PlayerMgr.GetOtherPlayer(c.GetPlayer()).GetCharacter();
			}

			c.zipline.Activate(zipline, otherRider);
		}

		/// <summary>
		/// Activates both ends of a zipline pair together and timestamps each. zipline.zipPairIdx
		/// must be a valid index. UseCharacter only calls this after checking it is above -1.
		/// </summary>
		public static void ActivateZipline(Character zipline, bool setFlags = false)
		{
			zipline.anim.SetAnim("activate", false, true);
			CharMgr.character[zipline.zipPairIdx].anim.SetAnim("activate", false, true);

			zipline.lastLocalActivate = DateTime.Now;
			CharMgr.character[zipline.zipPairIdx].lastLocalActivate = DateTime.Now;

			// Player flags are only set when the caller asks for it and the zipline has a flag.
			if (setFlags && zipline.flag != null)
			{
				PlayerMgr.SetPlayersFlags(zipline.flag);
			}
		}

		/// <summary>
		/// Returns every existing automatic checkpoint to "switch", so only the one just used looks
		/// lit. Those carrying definition flag 6 show "activated" instead when the players hold
		/// their flag.
		/// </summary>
		static void ResetCheckpoints()
		{
			// Starts at CHARACTER_START_IDX, so slots below it are never reset.
			for (int i = CharMgr.CHARACTER_START_IDX; i < CharMgr.MAX_CHARACTERS; i++)
			{
				if (CharMgr.character[i].exists)
				{
					Character c = CharMgr.character[i];
					if (MonsterCatalog.monsterDef[c.monsterIdx].type == MonsterDef.TYPE_CHECK_POINT &&
						MonsterCatalog.monsterDef[c.monsterIdx].flags != null && MonsterCatalog.monsterDef[c.monsterIdx].flags.Contains(MonsterFlags.AUTOMATIC))
					{

						//if persistent, don't reset.
						if (MonsterCatalog.monsterDef[c.monsterIdx].flags.Contains(6))
						{
							if (c.flag != null && PlayerMgr.HasFlag(c.flag))
							{
								c.anim.SetAnim("activated", false, true);
							}
							else
							{
								c.anim.SetAnim("switch", false, true);
							}
						}
						else
						{
							c.anim.SetAnim("switch", false, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the player's dropped XP lies in the current area and the character is within
		/// 100 units horizontally and 50 vertically of it, on open bounds.
		/// </summary>
		bool GetXPPile(Character c)
		{
			if (p.stats.droppedXPArea > -1)
			{
				float maxWidth = 100;
				float maxHeight = 50;

				if (GameSessionMgr.gameSession.currentArea == p.stats.droppedXPArea && c.loc.X > p.stats.droppedXPVec.X - maxWidth &&
					c.loc.X < p.stats.droppedXPVec.X + maxWidth && c.loc.Y > p.stats.droppedXPVec.Y - maxHeight && c.loc.Y < p.stats.droppedXPVec.Y + maxHeight)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Turns the mission's faction field into a faction and starts matchmaking for it.
		/// </summary>
		void EnterQuickplayPortal(Mission mission)
		{
			PlayerFactions pickupFaction = PlayerFactions.None;

			switch (mission.fields.missionField[Mission.FIELD_FACTION].strData)
			{
				case "dawnlight":
					pickupFaction = PlayerFactions.Dawnlight;
					break;
				case "shroud":
					pickupFaction = PlayerFactions.Shroud;
					break;
				case "blueheart":
					pickupFaction = PlayerFactions.BlueHeart;
					break;
				case "sheriff":
					pickupFaction = PlayerFactions.Sheriff;
					break;
				case "oathbound":
					pickupFaction = PlayerFactions.Oathbound;
					break;
				case "chaos":
					pickupFaction = PlayerFactions.ChaosEater;
					break;
			}

			// An unknown faction string leaves the mission state unchanged and only writes a
			// console message.
			if (pickupFaction != PlayerFactions.None)
			{
				GameSessionMgr.gameSession.missionState = GameSession.MISSION_ACTIVATE_QUICKPLAY;
				GameSessionMgr.gameSession.portalFrame = 0;

				NetworkMgr.Instance.FindLobby(pickupFaction);
			}
			else
			{
				GameConsole.WriteLine("Missing faction: " + mission.fields.missionField[Mission.FIELD_FACTION].strData, true);
			}
		}

		/// <summary>
		/// Returns the first pickup in range, not the nearest one, or -1. It tests a point 50 units
		/// ahead of the character: (face - 0.5) * 100 is -50 for face 0 and +50 for face 1.
		/// </summary>
		int GetCharPickup(Character c)
		{
			MapPickups mapPickups = GameSessionMgr.gameSession.mapMgr.pickups;
			for (int i = 0; i < mapPickups.totalPickups; i++)
			{
				float RANGE_X = 64;
				float RANGE_Y = 64;

				//pickups ahead while facing away.
				Vector2 checkFacing = c.loc + new Vector2((c.face - 0.5f) * 100, 0);

				Vector2 pickupLoc = mapPickups.pickup[i].loc;
				// Pickups bound to a character follow that character's position.
				if (mapPickups.pickup[i].charIdx > -1)
				{
					pickupLoc = CharMgr.character[mapPickups.pickup[i].charIdx].loc;
				}

				// The box spans 64 units each way horizontally, and from 64 above to 204 below the
				// pickup. For example, a character at x 1000 facing right tests x 1050, which is
				// inside the box for a pickup at 1100 (1036 to 1164).
				if (checkFacing.X > pickupLoc.X - RANGE_X && checkFacing.X < pickupLoc.X + RANGE_X &&
					checkFacing.Y > pickupLoc.Y - RANGE_Y && checkFacing.Y < pickupLoc.Y + RANGE_Y + 140) //generous basement
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the first NPC in range the character can talk to, or -1. hiPri is only ever set
		/// to true here, never reset, so the caller must start it false.
		/// </summary>
		int GetCharTalk(Character c, ref bool hiPri)
		{
			Player otherPlayer = null;

			// The co-op partner is found so that an NPC it is already talking to can be skipped.
			if (PlayerMgr.IsLocalCoopMode())
			{
				otherPlayer = PlayerMgr.GetOtherPlayer(p);
			}
			else if (PlayerMgr.IsRemoteCoopMode())
			{
				otherPlayer = PlayerMgr.GetLocalOrRemoteCoopPlayer();
			}

			// Nobody can be talked to when the network state does not allow it.
			if (NetworkMgr.Instance.CanTalkToNpc())
			{
				for (int i = 0; i < CharMgr.activeChars.total; i++)
				{
					int charIdx = CharMgr.activeChars.list[i];
					// Only existing characters with an npcIdx that are not dying are considered.
					if (charIdx != c.ID && CharMgr.character[charIdx].exists &&
						CharMgr.character[charIdx].npcIdx > -1 && CharMgr.character[charIdx].dyingFrame <= 0)
					{
						float RANGE_X = 200;
						float RANGE_Y = 90;


						Character check = CharMgr.character[charIdx];

						MonsterDef chkDef = MonsterCatalog.monsterDef[check.monsterIdx];

						// The horizontal reach is 200 units, widened to half the box width for
						// wide characters. For example, a 700-wide box gives 350.
						if (chkDef.boxWidth / 2 > 300)
						{
							RANGE_X = chkDef.boxWidth / 2;
						}

						if (c.loc.X > check.loc.X - RANGE_X && c.loc.X < check.loc.X + RANGE_X &&
							c.loc.Y > check.loc.Y - RANGE_Y && c.loc.Y < check.loc.Y + RANGE_Y)
						{
							// The character must face the NPC: face 1 when it is to the NPC's
							// left, face 0 when it is to its right.
							if ((c.loc.X < check.loc.X && c.face == 1) || (c.loc.X > check.loc.X && c.face == 0))
							{
								bool isEnemyTalking = false;

								if (otherPlayer != null)
								{
									if (otherPlayer.dialog.IsTalkingToCharIdx(charIdx))
									{
										isEnemyTalking = true;
									}
								}
								if (!isEnemyTalking)
								{
									// NPC-type targets must be idle or squatting. Any other
									// definition type with an npcIdx is returned at once.
									if (chkDef.type == MonsterDef.TYPE_NPC)
									{
										if (check.anim.animName == "idle" || check.anim.animName == "squat")
										{
											// Definition flag 2 marks the talk as high priority
											// for Update's pickup comparison.
											if (chkDef.flags != null && chkDef.flags.Contains(2))
											{
												hiPri = true;
											}
											return charIdx;
										}
									}
									else
									{
										return charIdx;
									}
								}
							}
						}
					}
				}
			}

			return -1;
		}

		/// <summary>
		/// Picks the usable character closest in horizontal distance, or -1. The switch decides
		/// whether each type is usable now and how far its reach extends. Targets marked isHuge
		/// take precedence over nearer ordinary ones.
		/// </summary>
		int GetCharUse(Character c)
		{
			int closestIdx = -1;
			float closestDist = 0;
			// Set by the first isHuge match. After that, only other isHuge candidates can replace
			// the result.
			int preferIdx = -1;

			for (int i = 0; i < CharMgr.activeChars.total; i++)
			{
				int charIdx = CharMgr.activeChars.list[i];
				if (charIdx != c.ID && CharMgr.character[charIdx].exists)
				{
					MonsterDef def = MonsterCatalog.monsterDef[CharMgr.character[charIdx].monsterIdx];
					bool colliding = false;
					bool boss = false;
					bool bossUsable = false;
					bool isHuge = false;
					
					Character check = CharMgr.character[charIdx];

					float RANGE = 0;
					float HEAVYARM_EXTRA_RANGE = 0;
					
					switch (def.type)
					{
						// Chests count only in their closed "chest" animation and when chests may
						// be used.
						case MonsterDef.TYPE_CHEST:
							if (check.anim.animName == "chest" && NetworkMgr.Instance.CanUseChest())
							{
								colliding = true;
							}
							break;
						// Switch-state checkpoints need the circle stone ability outside Luna when
						// flagged heavy armaments, and need switch use otherwise. A lit checkpoint
						// needs host or remote co-op and no invaders.
						case MonsterDef.TYPE_CHECK_POINT:
							if (check.anim.animName == "switch")
							{
								if (def.flags.Contains(MonsterFlags.HEAVY_ARMAMENTS))
								{
									if (PlayerEquipment.IsAbilityUnlocked(PlayerEquipment.ABILITY_ITEM_CIRCLE_STONE) && !GameSessionMgr.gameSession.IsLuna())
									{
										colliding = true;
									}
								}
								else if (NetworkMgr.Instance.CanUseSwitch())
								{
									colliding = true;
								}

							}
							if (check.anim.animName == "checkpoint")
							{
								if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
								{
									if (!NetworkMgr.Instance.HasInvaders())
									{
										colliding = true;
									}
								}
							}
							break;
						// Material clues need harvesting rights, or a Blue Heart main player at a
						// "haze_pile".
						case MonsterDef.TYPE_CLUE:
							if (check.anim.animName == "material")
							{
								if (NetworkMgr.Instance.CanHarvest() || (PlayerMgr.GetMainPlayer().faction.GetFaction() == PlayerFactions.BlueHeart && MonsterCatalog.monsterDef[check.monsterIdx].name == "haze_pile"))
								{
									colliding = true;
								}
							}
							// When clues may be used, flagged clues are usable only if they carry
							// a flag and no mission other than a saved game is running. Without
							// clue rights, the material result above stands.
							if (def.flags.Contains(MonsterFlags.RUIN_CLUE) || def.flags.Contains(MonsterFlags.UNIMPORTANT_CLUE))
							{
								if (NetworkMgr.Instance.CanUseClues())
								{
									colliding = false;
									if (check.flag != null)
									{
										colliding = true;
										if (GameSessionMgr.gameSession.activeMission > -1 && MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() != Mission.TYPE_SAVED_GAME)
										{
											colliding = false;
										}
									}
								}
							}
							break;
						// Several rules for player targets can each switch colliding, and later
						// ones override earlier ones.
						case MonsterDef.TYPE_PLAYER:
							if (check.IsPlayer())
							{
								if (PlayerMgr.IsLocalOrRemoteCoopMode())
								{
									if (PlayerMgr.GetOtherPlayer(p) == PlayerMgr.player[check.playerIdx] && check.dyingFrame > 1 && !IntroManager.active)
									{
										if (!p.stats.hazeburnt || !check.GetPlayer().stats.hazeburnt)
										{
											colliding = true;
										}
									}
								}
							}

							// A downed target counts only when the player's AI considers it
							// hostile.
							if (check.anim.canInteract)
							{
								if (check.anim.animName == "downed")
								{
									colliding = p.GetCharacter().charAI.GetHostile(check);
								}
								else
								{
									colliding = true;
								}
							}
							
							// A staggered hostile player is always usable, with 100 more units of
							// reach.
							if (check.IsPlayer() && check.update.staggerFrame > 0 && PlayerFaction.GetHostile(p.faction.GetFaction(), check.GetPlayer().faction.GetFaction()))
							{
								colliding = true;
								RANGE = 100;
							}

							// Unstable targets in "pitchland" can be used only with a staff
							// equipped.
							if (def.flags != null && def.flags.Contains(MonsterFlags.UNSTABLE))
							{
								LootDef weaponLoot = p.equipment.GetLoot(p.equipment.GetWeaponSlotIdx());
								if (weaponLoot != null && weaponLoot.subType == LootDef.ST_STAFF)
								{
									if (check.anim.animName == "pitchland")
									{
										colliding = true;
									}
								}
							}
							break;
						case MonsterDef.TYPE_NPC:
							if (check.anim.canInteract)
							{
								colliding = true;

								// Short-activation NPCs in an active arena are usable only when no
								// boss is alive. They are also blocked while the local co-op
								// partner has the side choice menu open.
								if (def.flags.Contains(MonsterFlags.SHORT_ACTIVATION))
								{
									bossUsable = true;

									int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.active;
									if (arenaIdx > -1)
									{
										List<int> bosses = GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].boss;
										if (bosses != null)
										{
											foreach (int b in bosses)
											{
												if (CharMgr.character[b].dyingFrame <= 0)
												{
													colliding = false;
												}
												else
												{
													boss = true;
												}
											}
										}

										if (colliding && PlayerMgr.IsLocalCoopMode() && PlayerMgr.GetOtherPlayer(p).menu.GetLevelByScreen(PlayerMenu.SCREEN_LEVEL_SIDE_CHOICE).IsActive())
										{
											colliding = false;
										}
									}
								}
							}
							break;
						// An inactive zipline switch needs switch rights and the zipline stone
						// ability. Any zipline in "activated" is usable.
						case MonsterDef.TYPE_ZIPLINE:
							if (def.flags.Contains(MonsterFlags.INACTIVE) && check.anim.animName == "switch" && NetworkMgr.Instance.CanUseSwitch() && PlayerEquipment.IsAbilityUnlocked(PlayerEquipment.ABILITY_ITEM_ZIPLINE_STONE))
							{
								colliding = true;
							}
							else if (check.anim.animName == "activated")
							{
								colliding = true;
							}
							break;
						// Other types become usable when staggered (isHuge, 100 more reach) or
						// consumable (200 more reach and 200 more height), or as a closed mimic
						// chest.
						default:
							if (check.update.staggerFrame > 0)
							{
								colliding = true;

								RANGE = 100;
								isHuge = true;
							}

							if (check.canConsume && !check.warp.active && NetworkMgr.Instance.CanConsume())
							{
								colliding = true;

								RANGE = 200;
								HEAVYARM_EXTRA_RANGE = 200;
							}

							if (def.gameMonster.mimic && check.anim.animName == "chest" && NetworkMgr.Instance.CanUseChest())
							{
								colliding = true;
							}
							break;
					}

					if (colliding)
					{
						// Half-width of the horizontal window: 100 plus half the box plus the
						// type's extra reach. For example, a 40-wide box with no extra reach gives
						// 120 each side.
						float leftSide = 100 + def.boxWidth/2 + RANGE;
						float left = -leftSide;
						float right = leftSide;
						
						// With a dying boss, the side the NPC faces away from is cut off and the
						// rest is halved. Face 0 with half-width 140 gives the window 0 to 70.
						if (boss)
						{
							if (check.face == 0)
							{
								left = 0;
							}
							else
							{
								right = 0;
							}
							left *= 0.5f;
							right *= 0.5f;
						}
						else if (bossUsable)
						{
							// Short-activation NPCs without a dying boss use a strip on one side
							// only. Face 0 with half-width 140 gives left 70 and right 140, so the
							// character must be 70 to 140 units to the right.
							if (check.face == 0)
							{
								left = right * 0.5f;
							}
							else
							{
								right = left * 0.5f;
							}
						}

						// The vertical reach is 50 units, or 250 for consumable targets.
						float HEIGHT_DIST = 50 + HEAVYARM_EXTRA_RANGE;

						if (c.loc.X > check.loc.X + left && c.loc.X < check.loc.X + right && 
							c.loc.Y > check.loc.Y - HEIGHT_DIST && c.loc.Y < check.loc.Y + HEIGHT_DIST)
						{
							// Only horizontal distance is compared when choosing the nearest
							// candidate.
							float dist = (c.loc.X > check.loc.X ? c.loc.X - check.loc.X : check.loc.X - c.loc.X);

							// An isHuge candidate replaces the current choice no matter its
							// distance, and locks further choice to isHuge ones.
							if (preferIdx <= -1 || isHuge)
							{
								if (closestIdx == -1 || dist < closestDist || isHuge)
								{
									closestIdx = charIdx;
									closestDist = dist;

									if (isHuge)
									{
										preferIdx = charIdx;
									}
								}
							}
						}
					}
				}
			}

			return closestIdx;
		}
	}
}
